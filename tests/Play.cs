using System.Linq;
using UnityEngine;
using Spine.Unity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example's game: a new game per test, then typed commands as a player would.
static class Play
{
    // Boots and waits until the player stands at the starting frame (and Level2's preload is done).
    public static string Start()
    {
        Program.Boot();
        return Program.Run("wait 30");
    }

    public static string Run(params string[] lines)
    {
        string status = null;
        foreach (string line in lines) status = Program.Run(line);
        return status;
    }

    // Puts the player somewhere, as a level designer's debug jump would, and lets the camera catch up.
    public static string Teleport(float x, float y, int frames = 10)
    {
        NewPlayer.p.Teleport(new Vector3(x, y, 0));
        return Program.Run("wait " + frames);
    }

    // The AudioPool source that last took this clip.
    public static AudioSource Sound(string clip)
    {
        return AudioPool.ap.GetComponentsInChildren(typeof(AudioSource), true).Cast<AudioSource>().LastOrDefault(s => s.clip && s.clip.name == clip);
    }

    public static string Anim(int track)
    {
        Spine.TrackEntry t = NewPlayer.p.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(track);
        return t == null ? null : t.Animation.Name;
    }

    public static T Get<T>(string name) where T : Component
    {
        return Object.FindObjectsOfType<T>().First(c => c.name == name);
    }
}
