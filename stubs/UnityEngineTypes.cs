// Stand-in for the Unity engine, the host program: its value types, services, UI and audio
// components, with only the members that the Calrano scripts call. It is not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        public void Normalize()
        {
            float length = magnitude;
            this = (length > 1e-5f) ? this * (1f / length) : zero;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public static Vector2 zero { get { return new Vector2(); } }
    }

    public struct Quaternion { }

    public struct Touch { }

    public enum KeyCode { Escape }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        /// <summary>
        /// Math.Clamp throws when min is greater than max; Unity's Mathf.Clamp does not throw.
        /// </summary>
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>
    /// The state of the mouse and keys, set by the host; a key released is seen for one frame.
    /// </summary>
    public static class Input
    {
        /// <summary>
        /// Here mousePosition is a settable field; in Unity it is a read-only property.
        /// </summary>
        public static Vector3                   mousePosition;
        internal static readonly HashSet<int>   s_mouseButtons = new HashSet<int>();
        internal static readonly HashSet<KeyCode> s_keysUp     = new HashSet<KeyCode>();

        public static bool GetMouseButton(int button) { return s_mouseButtons.Contains(button); }
        public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }

        public static void SetMouseButton(int button, bool down)
        {
            if (down)
                s_mouseButtons.Add(button);
            else
                s_mouseButtons.Remove(button);
        }

        public static void ReleaseKey(KeyCode key) { s_keysUp.Add(key); }
    }

    public static class Application
    {
        /// <summary>
        /// Set by Quit, for the host to end its run.
        /// </summary>
        public static bool isQuitRequested { get; internal set; }

        /// <summary>
        /// This is always LinuxPlayer, whatever machine runs it, unlike Unity, which reports the
        /// platform the player runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>
        /// Only sets the flag; Unity's Quit ends the player and is ignored in the editor.
        /// </summary>
        public static void Quit() { isQuitRequested = true; }
    }

    /// <summary>
    /// Unity's bridge to Java on Android; this desktop stand-in never reaches it.
    /// </summary>
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args) { return default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        public T GetStatic<T>(string fieldName) { return default(T); }
    }

    /// <summary>
    /// Saved at once to a small JSON file, so a value set in one run is there in the next.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Calrano", "PlayerPrefs.json");

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(prefs));
        }

        private static Dictionary<string, string> Read()
        {
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }
    }

    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset(string text) { m_text = text; }

        public override string ToString() { return m_text; }
    }

    public static class Resources
    {
        /// <summary>
        /// The file Resources/path.* beside the program, as a TextAsset; null when there is none.
        /// </summary>
        public static Object Load(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, path + ".*") : new string[0];
            return (files.Length == 0) ? null : new TextAsset(File.ReadAllText(files[0]));
        }
    }

    public class AudioSource : Behaviour
    {
        public float    volume = 1f;
        public float    panStereo;
        public bool     loop;
        public int      playCount;                  // how many times it was played

        public void Play() { playCount++; }
        /// <summary>
        /// The delay is ignored and no sound plays; only the count rises, unlike Unity, which plays
        /// the clip after the delay.
        /// </summary>
        public void Play(ulong delay) { playCount++; }
    }

    public class Canvas : Behaviour
    {
        public float planeDistance = 100f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(params Type[] requiredComponents) { }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour { }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static float eyeTextureResolutionScale = 1f;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour { }
}
