// Stand-in for UnityEngine's runtime services: Time (the frame clock), Debug (standard output), Application,
// Screen, Input (no key unless typed), Resources and the asset types (blank placeholders: there is no art),
// audio (state only, nothing is heard), Canvas/CanvasGroup and the SerializeField attribute.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static float scale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * scale;
            time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0f; frameCount = 0; scale = 1f; }
    }

    public static class Debug
    {
        /// <summary>Where the log goes: standard output unless a host points it elsewhere.</summary>
        public static TextWriter output = Console.Out;
        public static void Log(object message) { output.WriteLine(message); }
        public static void LogError(object message) { output.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        /// <summary>The folder that holds Data/ (set by the host).</summary>
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>Set by Quit: the host's frame loop ends.</summary>
        public static bool quitting;
        public static void Quit() { quitting = true; }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height; }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static bool fullScreen = true;
        public static Resolution[] resolutions = new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse0, Mouse1, Mouse2, F1, F2, F3, F4, F5,
    }

    /// <summary>No keyboard or mouse here: a key is down only in the frame after a host presses it; a mouse button is
    /// down while a host holds it (a drag).</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static int pressedFrame = -1;
        private static readonly HashSet<int> held = new HashSet<int>();
        public static void Press(KeyCode key) { pressed.Add(key); pressedFrame = Time.frameCount + 1; }
        public static void Hold(int button, bool down) { if (down) held.Add(button); else held.Remove(button); }
        private static bool Down(KeyCode key)
        {
            if (Time.frameCount > pressedFrame) pressed.Clear();
            return pressed.Contains(key);
        }
        public static bool GetKey(KeyCode key) { return Down(key); }
        public static bool GetKeyDown(KeyCode key) { return Down(key); }
        public static bool GetMouseButton(int button) { return held.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return false; }
    }

    public class Texture : Object
    {
        public int width = 32, height = 32;
    }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public sealed class Sprite : Object
    {
        public Texture2D texture = new Texture2D();
        public Rect rect = new Rect(0f, 0f, 32f, 32f);
    }
    public class TextAsset : Object
    {
        public string text = "";
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }
    public class Font : Object { }
    public sealed class AudioClip : Object
    {
        public float length = 1f;
    }

    /// <summary>Assets by path: none ship (missing art), so each load gives blank placeholders.</summary>
    public static class Resources
    {
        /// <summary>How many blank assets LoadAll gives for a path.</summary>
        public const int LoadAllCount = 64;
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(GameObject)); }
        public static Object Load(string path, Type type)
        {
            string n = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject)) return Placeholders.Blank(n);
            if (typeof(Component).IsAssignableFrom(type)) return Placeholders.Blank(n).GetComponent(type);
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = n;
            return o;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            T[] all = new T[LoadAllCount];
            for (int i = 0; i < all.Length; i++)
            {
                all[i] = Load<T>(path);
                all[i].name += "_" + i;
            }
            return all;
        }
        public static Object[] LoadAll(string path) { return LoadAll<Object>(path); }
    }

    /// <summary>Plays nothing; keeps what a sound's state would be.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time;
        public bool loop, mute, playOnAwake;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
    /// <summary>No physics here: a pushed body keeps the force it was given and does not move.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 force;
        public void AddForce(Vector2 f) { force += f; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
