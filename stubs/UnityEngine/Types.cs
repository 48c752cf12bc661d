// Stand-in for the Unity engine, not Unity's code: its value types, static helpers and plain
// components, with the members that the game scripts, the player and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Unscale(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        /// <summary>The upper bound is left out.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        /// <summary>
        /// Here max is never returned, while Unity's float Range can return it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>A fixed portrait screen.</summary>
    public static class Screen
    {
        public static int width => 720;
        public static int height => 1280;
    }

    public enum KeyCode { Space, A, D, O }

    /// <summary>Set by the host frame by frame.</summary>
    public static class Input
    {
        internal static bool down, up;
        internal static Vector3 position;
        internal static List<KeyCode> keys = new List<KeyCode>();
        public static Vector3 mousePosition => position;
        public static bool GetMouseButtonDown(int button) => down;
        public static bool GetMouseButtonUp(int button) => up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// This is true only in the frame the key was sent, like GetKeyDown, while Unity's GetKey
        /// stays true as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        internal static void Clear()
        {
            down = up = false;
            keys.Clear();
        }
    }

    public class Camera : Component
    {
        public static Camera main => (Camera)Host.components.FirstOrDefault(c => c is Camera && c.Live);
    }

    public class Canvas : Component
    {
        public float scaleFactor = 1;
    }

    public class Sprite : Object { }

    public class Texture : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        Material own;
        public Material material => own ??= new Material();
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying never turns false again here, while Unity clears it when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
    }
}
