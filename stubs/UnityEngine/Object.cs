// Stand-in for Unity's UnityEngine.Object: names, null-on-destroy, Instantiate (deep clone with references remapped) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = IsNull(a), bIsNull = IsNull(b);
            if (aIsNull || bIsNull)
            {
                return aIsNull && bIsNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            var found = new List<T>();
            foreach (Component c in StandIn.components)
            {
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public static void Destroy(Object obj)
        {
            StandIn.destroyQueue.Add(obj);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only a GameObject can be cloned here, whereas Unity's Instantiate also takes a
            // component, cloning its GameObject and returning the matching copy.
            var source = (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map, typeof(Component));
                }
            }
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            if (copy.activeInHierarchy)
            {
                StandIn.OnBecameActive(copy);
            }
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.activeSelfField = source.activeSelf;
            Transform sourceTransform = source.transform, copyTransform = copy.transform;
            map[sourceTransform] = copyTransform;
            copyTransform.localPosition = sourceTransform.localPosition;
            copyTransform.localRotation = sourceTransform.localRotation;
            copyTransform.localScale = sourceTransform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                // No constructor runs, so [NonSerialized] fields of the clone stay at default
                // values, whereas Unity constructs the clone and keeps their initializers.
                var clone = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in sourceTransform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentField = copyTransform;
                copyTransform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, Type stopAt)
        {
            for (Type t = source.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                // Private fields are copied too, unlike Unity, which carries over only public and
                // [SerializeField] fields.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsValueType || value is string)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, copy, map, typeof(object));
                return copy;
            }
            // Other references, such as dictionaries, are shared with the original, whereas Unity
            // does not serialize them and the clone keeps its own initial value.
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }
}
