// Stand-in of the Unity engine, not the engine: time, lights, cameras, sound, curves, gizmos, logging,
// the inspector attributes and the nav-mesh obstacle, with only the members that the mod calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        // The stand-in lets a caller turn play mode off.
        public static bool isPlaying { get; set; } = true;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode;
        /// <summary>
        /// Any enabled camera qualifies here; Unity's Camera.main also requires the MainCamera tag.
        /// </summary>
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.enabled);
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;
        public bool playOnAwake = true;
        // Stand-in only: every clip this source has played, in order.
        public readonly List<AudioClip> played = new List<AudioClip>();
        float playEnds = float.NegativeInfinity;

        public bool isPlaying => enabled && gameObject.activeInHierarchy && Time.time < playEnds;

        public void Play()
        {
            if (clip == null) return;
            played.Add(clip);
            playEnds = Time.time + clip.length;
        }

        public void PlayOneShot(AudioClip oneShot) => played.Add(oneShot);
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Straight lines between its keys, level outside them.
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>
        /// Unity follows each key's tangents between keys, so its values there can differ from this
        /// straight-line blend.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    // Nothing is drawn off the editor.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Debug
    {
        /// <summary>
        /// Unity writes to its own log and console; here messages go to standard error behind a
        /// Warning or Error prefix.
        /// </summary>
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour { }
}
