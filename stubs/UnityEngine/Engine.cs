// Stand-in for the Unity player loop: messages, coroutines, Invoke, Destroy, and the host's side
// (build/reset a scene, run frames, input for one frame, send a message, quit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Behaviour> behaviours = new List<Behaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>>();
        internal static List<GameObject> destroyQueue = new List<GameObject>();
        internal static int frame;
        internal static bool inEndPass;
        static double now, fixedNow;
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>Seconds of game time per frame.</summary>
        const float FrameTime = 1f / 60;

        /// <summary>Every error logged since the last Reset (exceptions in messages included).</summary>
        public static List<string> Errors = new List<string>();

        /// <summary>Raised by Reset, so stand-ins that keep singletons can drop them.</summary>
        public static event Action Unloading;

        /// <summary>Drops the scene and starts the clock again; PlayerPrefs are read again from the file.</summary>
        public static void Reset()
        {
            if (Unloading != null)
                Unloading();
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Errors.Clear();
            frame = 0;
            now = fixedNow = 0;
            Time.time = Time.deltaTime = 0;
            Input.Clear();
            Input.mousePosition = Vector3.zero;
            PlayerPrefs.Load();
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++)
                Frame();
        }

        public static void Frame()
        {
            frame++;
            now += FrameTime;
            Time.time = (float)now;
            Time.deltaTime = FrameTime;
            foreach (var b in behaviours.ToArray())
            {
                if (b is MonoBehaviour && b.isActiveAndEnabled && !b.started)
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }
            while (fixedNow + Time.fixedDeltaTime <= now + 1e-6)
            {
                fixedNow += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Broadcast("Update");
            StepCoroutines(false);
            var due = invokes.FindAll(i => i.Key <= Time.time);
            invokes.RemoveAll(i => i.Key <= Time.time);
            foreach (var i in due)
                Catch(i.Value);
            // OnGUI is sent once per frame, while Unity sends it for each GUI event, at least for
            // layout and repaint; LateUpdate is never sent at all.
            Broadcast("OnGUI");
            inEndPass = true;
            StepCoroutines(true);
            inEndPass = false;
            coroutines.RemoveAll(c => c.done);
            foreach (var go in destroyQueue.ToArray())
            {
                go.destroyed = true;
                // Destroyed objects get OnDisable through Refresh but never OnDestroy, which Unity
                // sends.
                Refresh(go);
                if (go.transform.parent != null)
                    go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                behaviours.RemoveAll(b => IsUnder(b.transform, go.transform));
            }
            destroyQueue.Clear();
            Input.Clear();
        }

        static bool IsUnder(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
                if (t == root)
                    return true;
            return false;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.Ready(endOfFrame))
                    Catch(co.Step);
        }

        /// <summary>Sends a message to every active and enabled script, as the engine does each frame.</summary>
        static void Broadcast(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b is MonoBehaviour && b.isActiveAndEnabled)
                    Call(b, message, null);
        }

        /// <summary>The host's side of a quit: OnApplicationQuit to every script.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
        }

        /// <summary>Every object in the scene, depth first, inactive ones included.</summary>
        public static List<GameObject> Objects(GameObject under = null)
        {
            var list = new List<GameObject>();
            if (under != null)
                Walk(under.transform, list);
            else
                foreach (var root in roots.ToArray())
                    Walk(root.transform, list);
            return list;
        }

        static void Walk(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var child in t.children)
                Walk(child, list);
        }

        public static GameObject Find(string name)
        {
            return Objects().Find(o => o.name == name);
        }

        /// <summary>Awake, OnEnable and OnDisable for the subtree, as its objects become active or not.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (var c in go.GetAll())
            {
                var b = c as Behaviour;
                if (b == null || b.gameObject == null)
                    continue;
                bool active = b.gameObject.activeInHierarchy;
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake", null);
                }
                bool on = active && b.isEnabled;
                if (on && !b.enabledState)
                {
                    b.enabledState = true;
                    Call(b, "OnEnable", null);
                }
                else if (!on && b.enabledState)
                {
                    b.enabledState = false;
                    Call(b, "OnDisable", null);
                    if (!active && b is MonoBehaviour)
                        ((MonoBehaviour)b).StopAllCoroutines();
                }
            }
        }

        static IEnumerable<Component> GetAll(this GameObject go)
        {
            var list = new List<Component>();
            foreach (var o in Objects(go))
                list.AddRange(o.components);
            return list;
        }

        /// <summary>Calls a message method by name, private ones included; an IEnumerator result runs as a coroutine.</summary>
        internal static object Call(Component target, string name, object value)
        {
            var type = target.GetType();
            MethodInfo m;
            string key = type.FullName + "." + name;
            if (!methods.TryGetValue(key, out m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length <= 1)
                            m = mi;
                methods[key] = m;
            }
            if (m == null)
                return null;
            object result = null;
            Catch(() => result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }));
            return result;
        }

        static void Catch(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                Debug.LogError(e);
            }
        }
    }
}
