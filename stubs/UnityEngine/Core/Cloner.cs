// Part of the engine stand-in: copies serialized fields for Instantiate, as Unity's serializer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Assembly engine = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);
        }

        // Engine types keep all their state (Unity serializes it natively); game types follow Unity's rules:
        // public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.
        private static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly == engine || (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType, false))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            fieldCache[type] = result;
            return result;
        }

        private static bool Serializable(Type t, bool inner)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return !inner && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), true);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return !inner && Serializable(t.GetGenericArguments()[0], true);
            if (t.Assembly == engine) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
        }

        private static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Assembly == engine) || depth > 10) return v;
            // Delegates reached through engine types' fields are copied here, with their targets
            // remapped. Unity's serializer keeps no delegates, so a Unity clone has none of the
            // listeners added at runtime, for instance through UnityEvent.AddListener.
            if (v is Delegate d) return Remap(d, map);
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) nl.Add(Copy(item, map, depth + 1));
                return nl;
            }
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) nd[e.Key] = Copy(e.Value, map, depth + 1);
                return nd;
            }
            if (t.Assembly != engine && !Serializable(t, true)) return v;
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            // Unity's serializer copies plain [Serializable] objects by value, so two fields that
            // share one object get separate copies there. The map here keeps that sharing, and any
            // cycles, within one Instantiate.
            if (!t.IsValueType) map[v] = copy;
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        // Listeners whose target lies inside the cloned hierarchy call the clone's copy of that target.
        private static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate x in d.GetInvocationList())
            {
                Delegate y = x;
                if (x.Target is Object o && map.TryGetValue(o, out object m)) y = Delegate.CreateDelegate(x.GetType(), m, x.Method);
                result = Delegate.Combine(result, y);
            }
            return result;
        }
    }
}
