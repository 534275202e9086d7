// Stand-in for the Unity engine (UnityEngine): maths, time, input, screen, camera, audio, sprites
// and coroutine yields, with the members the game's scripts use. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float aX, float aY) { x = aX; y = aY; }
        public static implicit operator Vector3(Vector2 aVector) => new Vector3(aVector.x, aVector.y, 0f);
        public static implicit operator Vector2(Vector3 aVector) => new Vector2(aVector.x, aVector.y);
        public override string ToString() => "(" + x + ", " + y + ")";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float aX, float aY, float aZ = 0f) { x = aX; y = aY; z = aZ; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float b) => new Vector3(a.x * b, a.y * b, a.z * b);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float aR, float aG, float aB, float aA = 1f) { r = aR; g = aG; b = aB; a = aA; }
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object aOther) => aOther is Color lColor && this == lColor;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float aX, float aY, float aWidth, float aHeight) { x = aX; y = aY; width = aWidth; height = aHeight; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        static System.Random _random = new System.Random();
        public static void InitState(int aSeed) => _random = new System.Random(aSeed);
        public static int Range(int aMin, int aMax) => aMax <= aMin ? aMin : _random.Next(aMin, aMax);
        public static float Range(float aMin, float aMax) => aMin + (float)_random.NextDouble() * (aMax - aMin);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static bool GetKey(KeyCode aKey) => Host._keys.Contains(aKey);
        public static bool GetKeyDown(KeyCode aKey) => Host._keys.Contains(aKey) && !Host._previousKeys.Contains(aKey);
        public static Vector3 mousePosition => Host.MousePosition;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static void SetResolution(int aWidth, int aHeight, bool aFullscreen) { width = aWidth; height = aHeight; }
    }

    /// <summary>An orthographic camera looking along z from its position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (GameObject lGameObject in Host.SceneObjects())
                    if (lGameObject.CompareTag("MainCamera") && lGameObject.activeInHierarchy && lGameObject.GetComponent<Camera>() is Camera lCamera && lCamera.enabled) return lCamera;
                return null;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 aPosition) => new Vector3(
            (aPosition.x - transform.position.x) / (2f * HalfWidth) + 0.5f,
            (aPosition.y - transform.position.y) / (2f * orthographicSize) + 0.5f, aPosition.z - transform.position.z);

        public Vector3 ScreenToWorldPoint(Vector3 aPosition) => new Vector3(
            transform.position.x + (aPosition.x / Screen.width - 0.5f) * 2f * HalfWidth,
            transform.position.y + (aPosition.y / Screen.height - 0.5f) * 2f * orthographicSize, aPosition.z + transform.position.z);
    }

    public static class Debug
    {
        public static void Log(object aMessage) => Console.WriteLine(aMessage);
        public static void LogError(object aMessage) => Console.WriteLine("Error: " + aMessage);
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>Raised by Quit; the host ends the run on it.</summary>
        public static Action quitting;
        public static NetworkReachability internetReachability => Host.InternetReachability;
        public static void Quit() => quitting?.Invoke();
    }

    public class Sprite : Object
    {
        public Rect rect { get; internal set; }
    }

    public class Texture2D : Object { }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string aName, int aLengthSamples, int aChannels, int aFrequency, bool aStream) =>
            new AudioClip { name = aName, length = (float)aLengthSamples / aFrequency };
    }

    /// <summary>Plays nothing aloud: it keeps time, so isPlaying ends with the clip unless it loops.</summary>
    public class AudioSource : Behaviour
    {
        bool _playing;
        float _startTime;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying => _playing && clip != null && (loop || Time.time - _startTime < clip.length);
        public void Play() { _playing = true; _startTime = Time.time; }
        public void Stop() => _playing = false;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds { center = transform.position };
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public override Bounds bounds => new Bounds
        {
            center = transform.position,
            size = sprite == null ? Vector3.zero : new Vector3(sprite.rect.width * transform.localScale.x, sprite.rect.height * transform.localScale.y)
        };
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public Vector2 offset { get; set; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal System.Collections.IEnumerator _root;
        internal readonly Stack<System.Collections.IEnumerator> _stack = new Stack<System.Collections.IEnumerator>();
        internal object _wait;
        internal int _frame;
        internal float _resumeTime;
        internal bool _done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float aSeconds) { _seconds = aSeconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> aPredicate) { _predicate = aPredicate; }
        public override bool keepWaiting => _predicate();
    }

    public sealed class AsyncOperation : YieldInstruction
    {
        internal string _scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
