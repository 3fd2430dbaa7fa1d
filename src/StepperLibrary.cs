/*
 * Holds named presets of step, jump and land sounds plus particle prefabs, and gives each preset
 * live particle emitters once a player exists. Update waits until NewPlayer.p is set, then runs
 * once over every preset. For each it spawns the step emitter, and a slide emitter when a slide
 * prefab is assigned, as children of the player. It pins them to the skeleton's Base bone with
 * BoneFollower and writes the resulting ParticleSystems back into the preset.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class StepperLibrary : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Start.
    /// </summary>
    public static StepperLibrary sl;

    [System.Serializable]
    public class StepperObject
    {
        public string name;
        public List<AudioClip> stepSounds = new List<AudioClip>();
        public List<AudioClip> jumpSounds = new List<AudioClip>();
        public List<AudioClip> landSounds = new List<AudioClip>();
        public AudioClip slideSound;
        public Transform particlePrefab;
        public Transform slidePrefab;

        /// <summary>
        /// Filled at runtime by CreateParticles.
        /// </summary>
        [HideInInspector]
        public ParticleSystem stepEmitter;
        [HideInInspector]
        public ParticleSystem poofEmitter;
        [HideInInspector]
        public ParticleSystem slideEmitter;

        /// <summary>
        /// Random.Range with int bounds excludes the maximum, so every index can be picked; an
        /// empty list makes the index throw.
        /// </summary>
        public AudioClip RandomStepSound()
        {
            return stepSounds[Random.Range(0, stepSounds.Count)];
        }
        public AudioClip RandomJumpSound()
        {
            return jumpSounds[Random.Range(0, jumpSounds.Count)];
        }
        public AudioClip RandomLandSound()
        {
            return landSounds[Random.Range(0, landSounds.Count)];
        }
    }
    public List<StepperObject> stepperPresets = new List<StepperObject>();
    private bool particlesSet = false;

    private void Start()
    {
        if (!sl)
        {
            sl = this;
        }
    }

    private void Update()
    {
        if (particlesSet)
            return;
        if (!NewPlayer.p)
            return;

        for (int i = 0; i < stepperPresets.Count; i++)
        {
            // The slide prefab converts to bool through Unity's object test, so a slide emitter is
            // made only when a prefab is assigned.
            CreateParticles(stepperPresets[i], stepperPresets[i].slidePrefab);
        }

        particlesSet = true;
    }

    private void CreateParticles(StepperObject s, bool makeSlideEmitter)
    {
        //Instantiate the particlePrefab as part of instance as a child
        List<BoneFollower> followers = new List<BoneFollower>();
        List<GameObject> emitters = new List<GameObject>();
        emitters.Add(Instantiate(s.particlePrefab, NewPlayer.p.transform).gameObject);
        followers.Add(emitters[0].GetComponent<BoneFollower>());
        emitters[0].name = s.name + " Emitter";
        if (makeSlideEmitter)
        {
            emitters.Add(Instantiate(s.slidePrefab, NewPlayer.p.transform).gameObject);
            followers.Add(emitters[1].GetComponent<BoneFollower>());
            emitters[1].name = s.name + " Slide Emitter";
        }

        // followers and emitters share indices: 0 is the step emitter and 1 the slide emitter.
        for (int i = 0; i < followers.Count; i++)
        {
            //If it isn't set as a Bone Follower, set it and fill its variables from the character
            if (!followers[i])
                followers[i] = emitters[i].AddComponent<BoneFollower>();
            followers[i].skeletonRenderer = NewPlayer.p.transform.Find("Spine GameObject (PeteSkeleton)").GetComponent<SkeletonRenderer>();
            followers[i].boneName = "Base";
            // Only the bone's position is followed; rotation, depth, scale and flip are left
            // alone.
            followers[i].followBoneRotation = false;
            followers[i].followZPosition = false;
            followers[i].followLocalScale = false;
            followers[i].followSkeletonFlip = false;
        }

        //Set this prefab's values as the found emitters
        s.stepEmitter = emitters[0].GetComponent<ParticleSystem>();
        // The step prefab needs a child named Step Poof Emitter; otherwise Find returns null and
        // GetComponent throws.
        s.poofEmitter = emitters[0].transform.Find("Step Poof Emitter").GetComponent<ParticleSystem>();
        if (makeSlideEmitter)
        {
            s.slideEmitter = emitters[1].GetComponent<ParticleSystem>();
        }
    }
}
