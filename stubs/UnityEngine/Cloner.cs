// Stand-in for Unity's Object.Instantiate (not Unity): copies a whole hierarchy and its components'
// serialized fields, points references inside the copied hierarchy at the copies and keeps the others.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        public static T Clone<T>(T original, Transform parent, bool worldPositionStays, Vector3? position) where T : Object
        {
            var sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            // A source that is neither a GameObject nor a Component comes back as the same
            // instance, not a copy, unlike Unity, which also clones assets such as materials.
            if (sourceRoot == null) return original;
            var map = new Dictionary<Object, Object>();
            var copy = CopyObjects(sourceRoot, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component source) CopyFields(source, pair.Value, map);
            copy.name = sourceRoot.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) copy.transform.position = position.Value;
            if (parent == null && !worldPositionStays && !position.HasValue) copy.transform.localPosition = sourceRoot.transform.position;
            Engine.Awaken(copy);
            return (T)map[original];
        }

        private static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var isRect = source.transform is RectTransform;
            var copy = new GameObject(source.name, isRect ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var created = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(created);
                map[component] = created;
            }
            foreach (Transform child in source.transform)
            {
                var childCopy = CopyObjects(child.gameObject, map);
                childCopy.transform.parentValue = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                var engineType = type.Assembly == EngineAssembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized) continue;
                    // Private fields of game scripts are never copied, even those marked
                    // SerializeField, unlike Unity, which copies serialized private fields to the
                    // clone.
                    if (!engineType && !field.IsPublic) continue;
                    if (!engineType && !IsSerializable(field.FieldType)) continue;
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                    field.SetValue(target, CopyValue(field.GetValue(source), map, engineType));
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsArray) return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.Assembly == EngineAssembly) return type.IsValueType || type.IsSerializable;
            return !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type) && type.IsSerializable;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, bool engineType)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map, engineType), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map, engineType));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || !type.IsSerializable && engineType) return value;
            var copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
