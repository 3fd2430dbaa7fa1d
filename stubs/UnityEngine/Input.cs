// Stand-in for Unity's input, camera and screen (not the real engine): input is whatever the host sets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Touches are never reported and the screen is a fixed 1280 by 720; an axis the host never set
    /// reads 0 here, whereas Unity throws for an axis that is not set up.
    /// </summary>
    public enum KeyCode { A, D, S, W, X, Z, Space, Escape, LeftControl, RightControl, LeftArrow, RightArrow, UpArrow, DownArrow }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public int fingerId;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static HashSet<int> mouseHeld = new HashSet<int>(), mouseDown = new HashSet<int>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static string[] joysticks = new string[0];

        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }

        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return mouseDown.Contains(button); }
        public static string[] GetJoystickNames() { return joysticks; }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect = 16f / 9f;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get { return Host.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).SelectMany(g => g.components).OfType<Camera>().FirstOrDefault(c => c.enabled); }
        }

        // As an orthographic camera over the whole screen.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }
    }
}
