using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays the game's sounds: one-shots on pooled AudioSources, and sounds kept by name ("loops") that
/// fade from one volume to another and stop once they fade to 0.
/// useEffects and ignoreSave are accepted but not used.
/// </summary>
public class AudioPool : MonoBehaviour
{
    public static AudioPool ap;
    public AudioMixer master;

    class Loop
    {
        public AudioSource source;
        public float startVolume, targetVolume, fadeStart, fadeTime;
    }

    List<AudioSource> oneShots = new List<AudioSource>();
    Dictionary<string, Loop> loops = new Dictionary<string, Loop>();

    void Awake()
    {
        if (ap == null) { ap = this; }
    }

    void Update()
    {
        foreach (Loop l in loops.Values)
        {
            if (!l.source.isPlaying) continue;
            float p = l.fadeTime > 0 ? Mathf.Clamp01((Time.time - l.fadeStart) / l.fadeTime) : 1;
            l.source.volume = Mathf.Lerp(l.startVolume, l.targetVolume, p);
            if (p == 1 && l.targetVolume == 0) { l.source.Stop(); }
        }
    }

    public static void PlayOneShot(AudioClip clip, float volume = 1, float pitch = 1, bool pan = false, float x = 0, bool useEffects = false, bool ignoreSave = false)
    {
        AudioSource s = ap.oneShots.Find(o => !o.isPlaying); //Reuses a source that has finished.
        if (!s)
        {
            s = ap.gameObject.AddComponent<AudioSource>();
            ap.oneShots.Add(s);
        }
        s.clip = clip;
        s.loop = false;
        Set(s, volume, pitch, pan, x);
        s.Play();
    }

    /// <summary>
    /// One source per name. A null clip keeps the current one (so it can fade out what is playing);
    /// the clip that is already playing goes on without restarting; another clip restarts the source.
    /// </summary>
    public static void PlayLoop(AudioClip clip, string name, float volume, float targetVolume, float fadeTime = 0, bool loop = false, float pitch = 1, bool pan = false, float x = 0, bool useEffects = false, bool ignoreSave = false)
    {
        Loop l;
        if (!ap.loops.TryGetValue(name, out l))
        {
            if (!clip) return; //Nothing plays under this name, so there is nothing to fade.
            l = new Loop();
            l.source = ap.gameObject.AddComponent<AudioSource>();
            ap.loops.Add(name, l);
        }
        l.source.loop = loop;
        Set(l.source, volume, pitch, pan, x);
        if (clip && (clip != l.source.clip || !l.source.isPlaying))
        {
            l.source.clip = clip;
            l.source.Play();
        }
        l.startVolume = volume;
        l.targetVolume = targetVolume;
        l.fadeStart = Time.time;
        l.fadeTime = fadeTime;
    }

    static void Set(AudioSource s, float volume, float pitch, bool pan, float x)
    {
        s.volume = volume;
        s.pitch = pitch;
        // Panned by x across the camera's view: its left edge is -1, its right edge 1.
        s.panStereo = pan ? Mathf.Clamp((x - CameraMovement.c.transform.position.x) / (CameraMovement.c.GetSize().x / 2), -1, 1) : 0;
    }
}
