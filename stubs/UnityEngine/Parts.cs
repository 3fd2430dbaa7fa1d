// Stand-in for Unity's plain parts (not the real engine): they hold what is set on them and answer with it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 seconds here, whereas Unity's deltaTime is the measured length of the last
        /// frame.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine(message); }
    }

    // Editor drawing: nothing to draw on.
    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Only raises the host's quit flag, whereas Unity's Quit closes the running player and is
        /// ignored in the editor.
        /// </summary>
        public static void Quit() { Host.quitRequested = true; }
    }

    public static class Resources
    {
        // What the host registered under path; a GameObject answers a component type with its component.
        public static T Load<T>(string path) where T : Object
        {
            Host.resources.TryGetValue(path, out Object o);
            if (o is GameObject g && typeof(Component).IsAssignableFrom(typeof(T))) return g.GetComponent(typeof(T)) as T;
            return o as T;
        }
    }

    public class AnimatorControllerParameter
    {
        public string name;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        public bool logWarnings = true;
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
        Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { values[name] = value; }
        public bool GetBool(string name) { return values.TryGetValue(name, out object v) && (bool)v; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetInteger(string name, int value) { values[name] = value; }
        public int GetInteger(string name) { return values.TryGetValue(name, out object v) ? (int)v : 0; }
        // Reads back as a true bool.
        public void SetTrigger(string name) { values[name] = true; }
        /// <summary>
        /// Does nothing here, whereas Unity's Play switches the animator to the named state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Sprite : Object
    {
        public Bounds bounds;

        // Blank art of the given size, centred on 0.
        public Sprite(Vector2 size) { bounds = new Bounds(Vector3.zero, size); }
    }

    public class ParticleSystem : Component
    {
        public int emitted; // stand-in: how many particles Emit was asked for

        public void Emit(int count) { emitted += count; }
    }

    public class TextAsset : Object
    {
        public string text;

        public TextAsset(string text) { this.text = text; }
    }
}
