// Plain stand-in for Unity's engine: the base of every engine object, with Unity's "fake null"
// (a destroyed object compares equal to null), Destroy and Instantiate.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        internal bool _destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a._destroyed;
            bool bNull = ReferenceEquals(b, null) || b._destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && _destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Gives the name alone, where Unity adds the type in brackets, as "Cube
            // (UnityEngine.GameObject)".
            return name;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0);
        }

        /// <summary>Done at the end of the frame, or once the delay of game time has passed.</summary>
        public static void Destroy(Object obj, float delay)
        {
            if (obj != null)
            {
                Engine.ScheduleDestroy(obj, Time.time + delay);
            }
        }

        /// <summary>
        /// Clones the whole GameObject of the original, children included: each component is made anew
        /// through its constructor and gets the original's public and [SerializeField] fields. The
        /// clone joins the scene and wakes at once.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Component, Component>();
            GameObject clone = Clone(source, null, map);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.AddToScene(clone);
            if (original is GameObject)
            {
                return clone;
            }
            return map[(Component)original];
        }

        private static GameObject Clone(GameObject source, Transform parent, Dictionary<Component, Component> map)
        {
            // Each clone keeps the source's name, where Unity adds "(Clone)" to the name of the
            // root object it returns.
            var clone = new GameObject(source.name, false);
            clone.tag = source.tag;
            clone._activeSelf = source._activeSelf;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            clone.transform.SetParentRaw(parent);
            foreach (var component in source._components)
            {
                if (component is Transform)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                CopyFields(component, copy);
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform._children)
            {
                Clone(child.gameObject, clone.transform, map);
            }
            return clone;
        }

        private static void CopyFields(Component from, Component to)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    {
                        // References are copied as they are, so a field pointing into the original
                        // hierarchy still points there, while Unity redirects it to the matching
                        // part of the clone.
                        field.SetValue(to, field.GetValue(from));
                    }
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }
}
