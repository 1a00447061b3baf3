// Stand-in for Unity's Instantiate: copies a hierarchy with every component and serialized field,
// pointing references into the original's hierarchy at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            foreach (var src in Engine.Objects(source))
            {
                var copy = new GameObject(src.name);
                copy.active = false;
                Engine.roots.Remove(copy);
                copy.tag = src.tag;
                if (src.transform is RectTransform)
                    copy.Attach(new RectTransform());
                map[src] = copy;
                foreach (var c in src.components)
                {
                    var cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType());
                    if (!(c is Transform))
                        copy.Attach(cc);
                    map[c] = cc;
                }
                if (root == null)
                    root = copy;
                else
                {
                    copy.transform.parent = (Transform)map[src.transform.parent];
                    copy.transform.parent.children.Add(copy.transform);
                }
            }
            foreach (var pair in map)
            {
                var c = pair.Key as Component;
                if (c == null)
                    continue;
                CopyFields(c, pair.Value, map);
                if (c is Behaviour)
                    ((Behaviour)pair.Value).isEnabled = ((Behaviour)c).isEnabled;
            }
            foreach (var pair in map)
                if (pair.Key is GameObject)
                    ((GameObject)pair.Value).active = ((GameObject)pair.Key).active;
            root.name = source.name + "(Clone)";
            if (parent != null)
            {
                root.transform.parent = parent;
                parent.children.Add(root.transform);
            }
            else
                Engine.roots.Add(root);
            if (parent == null || worldPositionStays)
                root.transform.position = source.transform.position;
            Engine.Refresh(root);
            return map[original];
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(to, Map(f.GetValue(from), map));
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object && map.TryGetValue((Object)value, out mapped))
                return mapped;
            // Each UnityEvent becomes a fresh empty one, so listeners set in the inspector are
            // lost, whereas Unity copies them into the clone.
            if (value is UnityEventBase)
                return Activator.CreateInstance(value.GetType());
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in (IList)value)
                    copy.Add(Map(item, map));
                return copy;
            }
            // Anything else is shared with the original, such as a serializable class instance,
            // which Unity copies, or a public Dictionary, which Unity does not serialize and so
            // leaves to the clone's own initializer.
            return value;
        }
    }
}
