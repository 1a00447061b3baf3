// Stand-in for the Unity engine's object model: GameObject, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// There is no == overload, so a destroyed object is still not null here, unlike Unity, where
    /// it compares equal to null.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays);
        }

        public static void Destroy(Object obj)
        {
            // Only GameObjects are queued; destroying a component does nothing here, whereas Unity
            // removes it from its object.
            var go = obj as GameObject;
            if (go != null)
                Engine.destroyQueue.Add(go);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;
        [NonSerialized] internal bool destroyed;

        /// <summary>
        /// Any string is accepted; Unity throws when a tag not defined in the project is set.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.roots.Add(this);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            Engine.Refresh(this);
            return c;
        }

        // A RectTransform takes the place of the Transform, as in Unity.
        internal void Attach(Component c)
        {
            c.gameObject = this;
            var t = c as Transform;
            if (t != null)
            {
                if (transform != null)
                {
                    t.parent = transform.parent;
                    t.children = transform.children;
                    foreach (var child in t.children)
                        child.parent = t;
                    if (t.parent != null)
                        t.parent.children[t.parent.children.IndexOf(transform)] = t;
                    components.Remove(transform);
                }
                transform = t;
                components.Insert(0, t);
            }
            else
            {
                components.Add(c);
                if (c is Behaviour)
                    Engine.behaviours.Add((Behaviour)c);
            }
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T)
                    return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T)
                    list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(transform, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, List<T> list)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            foreach (var c in t.gameObject.components)
                if (c is T)
                    list.Add((T)(object)c);
            foreach (var child in t.children)
                Collect(child, list);
        }

        public void SendMessage(string methodName, object value = null)
        {
            // A message that no component receives is ignored silently; Unity's default logs an
            // error for it.
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour)
                    Engine.Call(c, methodName, value);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } internal set { owner = value; } }
        public Transform transform { get { return owner.transform; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool isEnabled = true;
        [NonSerialized] internal bool awoken, started, enabledState;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                Engine.Refresh(owner);
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = this };
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Engine.Call(this, methodName, null));
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Engine.coroutines)
                if (co.owner == this)
                    co.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new KeyValuePair<float, Action>(Time.time + time, () => Engine.Call(this, methodName, null)));
        }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // Parent rotation and scale are not applied, unlike Unity, where the world position
            // goes through the parent's full transform.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            if (parent != null)
                parent.children.Remove(this);
            else
                Engine.roots.Remove(owner);
            parent = newParent;
            if (parent != null)
                parent.children.Add(this);
            else
                Engine.roots.Add(owner);
            if (worldPositionStays)
                position = world;
            Engine.Refresh(owner);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            // Taken as the local position, ignoring the anchors and pivot that Unity measures it
            // from.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// Centred on the pivot with sizeDelta as the size; in Unity that holds only when the pivot
        /// is at the centre and the anchors meet.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object waitFor;
        internal int frame;
        internal float wakeTime;
        internal bool atEnd;

        // Runs up to the next yield that must wait; a finished inner coroutine does not hold it.
        internal void Step()
        {
            while (!done)
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
                waitFor = routine.Current;
                var inner = waitFor as IEnumerator;
                if (inner != null)
                    waitFor = owner.StartCoroutine(inner);
                var co = waitFor as Coroutine;
                if (co != null && co.done)
                    continue;
                frame = Engine.frame;
                atEnd = Engine.inEndPass;
                var seconds = waitFor as WaitForSeconds;
                if (seconds != null)
                    wakeTime = Time.time + seconds.seconds;
                return;
            }
        }

        internal bool Ready(bool endOfFrame)
        {
            if (waitFor is WaitForEndOfFrame)
                return endOfFrame && !(atEnd && frame == Engine.frame);
            if (endOfFrame)
                return false;
            if (waitFor is WaitForSeconds)
                return frame < Engine.frame && Time.time >= wakeTime;
            var co = waitFor as Coroutine;
            if (co != null)
                return co.done;
            return frame < Engine.frame;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
