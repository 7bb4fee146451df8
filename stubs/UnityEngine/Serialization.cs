// Stand-in for the Unity engine's serialization as the scripts meet it: Instantiate's deep copy of
// a tree, and the loader creating null serialized fields when a component is added.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, clones);
            clone.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in clones)
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    foreach (FieldInfo field in SerializedFields(source.GetType()))
                    {
                        field.SetValue(pair.Value, Copy(field.GetValue(source), clones));
                    }
                }
            }
            clone.transform.Attach(parent);
            FrameLoop.AwakeTree(clone);
            return clone;
        }

        /// <summary>
        /// Null serialized strings, lists, arrays and serializable classes are created, as the
        /// engine's loader does.
        /// </summary>
        internal static void CreateMissingFields(object target, int depth)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                object value = null;
                if (type == typeof(string))
                {
                    value = "";
                }
                else if (type.IsArray)
                {
                    value = Array.CreateInstance(type.GetElementType(), 0);
                }
                else if (IsList(type))
                {
                    value = Activator.CreateInstance(type);
                }
                else if (IsSerializableClass(type) && depth < 7)
                {
                    // Nesting stops below depth 7 here and leaves deeper fields null, while the
                    // engine's serialization depth limit is 10 levels.
                    value = Activator.CreateInstance(type, true);
                    CreateMissingFields(value, depth + 1);
                }
                field.SetValue(target, value);
            }
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> clones)
        {
            GameObject clone = new GameObject(original.name) { _activeSelf = original.activeSelf };
            clones[original] = clone;
            clones[original.transform] = clone.transform;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            clone.transform.localScale = original.transform.localScale;
            foreach (Component component in original.Components)
            {
                if (!(component is Transform))
                {
                    Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                    clone.Attach(copy);
                    clones[component] = copy;
                }
            }
            foreach (Transform child in original.transform)
            {
                CloneTree(child.gameObject, clones).transform.Attach(clone.transform);
            }
            return clone;
        }

        /// <summary>
        /// References into the cloned tree point at the clones; lists, arrays and serializable
        /// classes are copied; assets and outside objects stay shared.
        /// </summary>
        private static object Copy(object value, Dictionary<Object, Object> clones)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return clones.TryGetValue(obj, out Object clone) ? clone : obj;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(Copy(array.GetValue(i), clones), i);
                    }
                    return arrayCopy;
                case IList list when IsList(value.GetType()):
                    IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(Copy(item, clones));
                    }
                    return listCopy;
            }
            // A [Serializable] struct fails the IsClass test, so it comes back whole. Any
            // reference it holds to an object in the cloned tree then still points at the
            // original, whereas the engine remaps those references as well.
            if (!IsSerializableClass(value.GetType()))
            {
                return value;
            }
            object copy = Activator.CreateInstance(value.GetType(), true);
            foreach (FieldInfo field in SerializedFields(value.GetType()))
            {
                field.SetValue(copy, Copy(field.GetValue(value), clones));
            }
            return copy;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !field.IsInitOnly)
                    {
                        yield return field;
                    }
                }
            }
        }

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(type)
                && ((type.Attributes & TypeAttributes.Serializable) != 0 || type.IsDefined(typeof(SerializableAttribute)) || typeof(UnityEventBase).IsAssignableFrom(type));
        }
    }
}
