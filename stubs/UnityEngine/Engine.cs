// Stand-in only, not part of the engine's API: the host's part of the engine. It holds the scene,
// sends the engine's messages (Awake, OnEnable, OnDisable, Start, FixedUpdate, Update) by name,
// runs coroutines and Invoke, steps particle systems, and clones prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Pending> routines = new List<Pending>();
        static readonly List<Pending> invokes = new List<Pending>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static double clock, fixedBacklog;
        const double Tolerance = 1e-4;

        sealed class Pending
        {
            public MonoBehaviour Owner;
            public IEnumerator Routine;
            public string Method;
            public double At;
            public int Frame;
        }

        /// <summary>Advances one frame of dt seconds: Start, FixedUpdate, Update, coroutines, Invoke, particles.</summary>
        public static void Step(float dt)
        {
            clock += dt;
            Time.time = (float)clock;
            Time.deltaTime = dt;
            Time.frameCount++;
            RunStarts();
            // This runs as many FixedUpdates as the backlog holds, with no upper limit, unlike
            // Unity, which caps a frame's catch-up with Time.maximumDeltaTime. With dt 0.02 and
            // fixedDeltaTime 0.02, that comes to one FixedUpdate per frame.
            for (fixedBacklog += dt; fixedBacklog >= Time.fixedDeltaTime - Tolerance; fixedBacklog -= Time.fixedDeltaTime)
                Broadcast("FixedUpdate");
            RunStarts();
            Broadcast("Update");
            foreach (var r in routines.ToArray())
                if (routines.Contains(r) && Time.frameCount > r.Frame && clock >= r.At - Tolerance) Resume(r);
            foreach (var i in invokes.ToArray())
                if (clock >= i.At - Tolerance && invokes.Remove(i)) Send(i.Owner, i.Method);
            foreach (var ps in Live<ParticleSystem>()) ps.Simulate();
        }

        /// <summary>Runs frames of dt seconds until the given time has passed.</summary>
        public static void Run(float seconds, float dt = 0.02f)
        {
            for (double end = clock + seconds - Tolerance; clock < end;) Step(dt);
        }

        /// <summary>Empties the scene and sets the clock back, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var o in objects) { o.destroyed = true; o.components.ForEach(c => c.destroyed = true); }
            objects.Clear();
            routines.Clear();
            invokes.Clear();
            clock = fixedBacklog = 0;
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.fixedDeltaTime = 0.02f;
            Application.isPlaying = true;
            Physics.gravity = new Vector3(0, -9.81f, 0);
            Random.InitState(0);
        }

        /// <summary>Keeps an object out of the scene, as a prefab: its parts get no messages until cloned.</summary>
        public static GameObject Prefab(GameObject root)
        {
            root.prefab = true;
            return root;
        }

        internal static T[] Live<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        // Sends Awake, OnEnable and OnDisable wherever an object's or a behaviour's state has changed.
        internal static void Refresh()
        {
            foreach (var go in objects.ToArray())
                foreach (var c in go.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (!go.activeInHierarchy) { Disable(c); continue; }
                    if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
                    if (!(c is Behaviour b) || c.destroyed || !go.activeInHierarchy) continue;
                    if (b.enabled && !c.enableSent) { c.enableSent = true; Send(c, "OnEnable"); }
                    else if (!b.enabled) Disable(c);
                }
            // Coroutines stop when their object is deactivated.
            routines.RemoveAll(r => !r.Owner.gameObject.activeInHierarchy);
        }

        static void Disable(Component c)
        {
            if (!c.enableSent) return;
            c.enableSent = false;
            Send(c, "OnDisable");
        }

        static void RunStarts()
        {
            foreach (var b in Live<MonoBehaviour>())
                if (b.enableSent && !b.started)
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
                }
        }

        static void Broadcast(string message)
        {
            foreach (var b in Live<MonoBehaviour>())
                if (b.started && b.enableSent) Send(b, message);
        }

        // Sends a message to every script on the object, as the engine does for collisions.
        internal static void SendToObject(GameObject target, string message, object argument)
        {
            if (!target.activeInHierarchy) return;
            foreach (var b in target.components.OfType<MonoBehaviour>().ToArray())
                if (!b.destroyed) Send(b, message, argument);
        }

        // Finds a message by name among the methods of any access, as the engine does.
        internal static object Send(Component c, string message, params object[] arguments)
        {
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = c.GetType(); method == null && t != typeof(Component); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                methods[key] = method;
            }
            try
            {
                return method?.Invoke(c, arguments.Length == 0 ? null : arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Pending { Owner = owner, Routine = routine };
            routines.Add(r);
            Resume(r);
            return new Coroutine();
        }

        static void Resume(Pending r)
        {
            if (!r.Routine.MoveNext()) { routines.Remove(r); return; }
            r.Frame = Time.frameCount;
            // Any yielded value other than WaitForSeconds, including a nested IEnumerator or
            // Coroutine, waits just one frame here. Unity instead waits for a nested routine to
            // finish.
            r.At = clock + (r.Routine.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) =>
            invokes.Add(new Pending { Owner = owner, Method = method, At = clock + delay });

        internal static void CancelInvoke(MonoBehaviour owner) => invokes.RemoveAll(i => i.Owner == owner);

        /// <summary>
        /// Destruction takes effect at once: components get OnDisable and the object leaves the
        /// scene list inside this call. Unity instead completes Object.Destroy after the current
        /// frame's Update loop.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) Destroy(child.gameObject);
                go.components.ForEach(Disable);
                go.components.ForEach(c => c.destroyed = true);
                go.transform.parentTransform?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                Disable(c);
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
            routines.RemoveAll(r => r.Owner.destroyed);
            invokes.RemoveAll(i => i.Owner.destroyed);
        }

        // Clones the object and its children with their components' fields; references to parts of
        // the original point at the clone's own parts.
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clones = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(original, null, clones);
            copy.name = original.name + "(Clone)";
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            // Every instance field is copied, private and non-serialized ones included. Unity's
            // Instantiate copies only serialized fields and leaves the others at their defaults.
            foreach (var pair in clones.ToArray())
                if (pair.Key is Component part && !(part is Transform))
                    for (var t = part.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            field.SetValue(pair.Value, CloneValue(field.GetValue(part), clones));
            Refresh();
            return copy;
        }

        static GameObject CopyHierarchy(GameObject original, Transform parent, Dictionary<Object, Object> clones)
        {
            var copy = new GameObject(original.name) { layer = original.layer, activeSelf = original.activeSelf };
            clones[original] = copy;
            clones[original.transform] = copy.transform;
            copy.transform.parentTransform = parent;
            parent?.children.Add(copy.transform);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                var part = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(part);
                clones[c] = part;
            }
            foreach (Transform child in original.transform) CopyHierarchy(child.gameObject, copy.transform, clones);
            return copy;
        }

        static object CloneValue(object value, Dictionary<Object, Object> clones)
        {
            if (value is Object o) return clones.TryGetValue(o, out var clone) ? clone : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), clones), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(CloneValue(item, clones));
                return copy;
            }
            return value;
        }
    }
}
