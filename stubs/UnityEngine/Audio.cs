// Stand-in for Unity's audio (not the real engine): no sound is made; sources and mixers hold their state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, panStereo;
        public bool loop;
        bool played;
        float playedAt;

        // True after Play until Stop, or until the clip has run out (length / |pitch| seconds) unless looping.
        public bool isPlaying { get { return played && clip != null && (loop || Time.time - playedAt < clip.length / Math.Abs(pitch)); } }

        public void Play()
        {
            played = true;
            playedAt = Time.time;
        }

        public void Stop() { played = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public AudioMixerSnapshot current; // stand-in: the snapshot last transitioned to
        List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

        public AudioMixer(params string[] snapshotNames)
        {
            foreach (string n in snapshotNames) snapshots.Add(new AudioMixerSnapshot { name = n, mixer = this });
        }

        public AudioMixerSnapshot FindSnapshot(string name) { return snapshots.Find(s => s.name == name); }
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer mixer;

        public void TransitionTo(float timeToReach) { mixer.current = this; }
    }
}
