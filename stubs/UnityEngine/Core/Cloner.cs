// Stand-in for Unity's Instantiate (UnityEngine): copies a GameObject tree and points its inner references at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Clones objects as Unity's serializer would: the serialized fields (public or [SerializeField],
    /// not [NonSerialized] or readonly) of the game's scripts, and every field of the engine stand-ins'
    /// own components, are copied; lists, arrays and [Serializable] objects are copied, not shared;
    /// references into the source tree are remapped to the clone. Other fields keep what the
    /// constructor set.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Dictionary<Type, List<(FieldInfo field, bool engine)>> fieldCache = new Dictionary<Type, List<(FieldInfo, bool)>>();

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, original.GetType(), map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = Shell(source, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
            }
            clone.name = source.name + "(Clone)";
            Transform t = clone.transform;
            if (parent == null || worldPositionStays)
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            if (parent != null)
            {
                t.SetParentRaw(parent, worldPositionStays);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            if (clone.activeInHierarchy)
            {
                Engine.Activate(clone);
            }
            return (Object)map[original];
        }

        /// <summary>The tree of GameObjects and fresh components, with no Awake yet.</summary>
        private static GameObject Shell(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(source.name) { tag = source.tag };
            clone.SetActiveRaw(source.activeSelf);
            if (source.transform is RectTransform rect)
            {
                clone.UseRectTransform();
                ((RectTransform)clone.transform).sizeDelta = rect.sizeDelta;
            }
            clone.transform.CopyLocal(source.transform);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Create(c.GetType());
                copy.gameObject = clone;
                if (c is Behaviour behaviour)
                {
                    ((Behaviour)copy).SetEnabledRaw(behaviour.enabled);
                }
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                Shell(child.gameObject, map).transform.AttachTo(clone.transform);
            }
            return clone;
        }

        private static object Create(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static void CopyFields(object source, object target, Type type, Dictionary<object, object> map)
        {
            foreach ((FieldInfo field, bool engine) in Fields(type))
            {
                if (TryCopy(field.GetValue(source), engine, map, out object value))
                {
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>The fields copied for the type: all fields of the engine stand-ins' types, the serialized ones of the others.</summary>
        private static List<(FieldInfo, bool)> Fields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out List<(FieldInfo, bool)> fields))
            {
                fields = new List<(FieldInfo, bool)>();
                Assembly engine = typeof(Object).Assembly;
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool own = t.Assembly == engine;
                        bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly;
                        if (own || serialized)
                        {
                            fields.Add((f, own));
                        }
                    }
                }
                fieldCache[type] = fields;
            }
            return fields;
        }

        /// <summary>The value for the clone; false when the clone keeps what its constructor set.</summary>
        private static bool TryCopy(object value, bool engine, Dictionary<object, object> map, out object copy)
        {
            copy = value;
            // A null field value stays null in the clone; Unity's serializer keeps no null for
            // fields of a [Serializable] class type, so there the clone would get a new instance
            // instead.
            if (value == null || value is string)
            {
                return true;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is decimal)
            {
                return true;
            }
            if (value is Object obj)
            {
                copy = map.TryGetValue(obj, out object mapped) ? mapped : obj;
                return true;
            }
            if (value is Delegate d)
            {
                copy = engine ? Remap(d, map) : null;
                return engine;
            }
            if (map.TryGetValue(value, out object done))
            {
                copy = done;
                return true;
            }
            if (type.IsValueType)
            {
                if (!IsCopied(type))
                {
                    return true;
                }
                copy = RuntimeHelpers.GetObjectValue(value);
                CopyFields(value, copy, type, map);
                return true;
            }
            if (value is Array array)
            {
                Array a = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = a;
                for (int i = 0; i < array.Length; i++)
                {
                    if (!TryCopy(array.GetValue(i), engine, map, out object element))
                    {
                        return false;
                    }
                    a.SetValue(element, i);
                }
                copy = a;
                return true;
            }
            // A list or array whose items are themselves lists or arrays is copied here as well;
            // Unity's serializer skips such nested collections, so in Unity the clone keeps the
            // field's initial value.
            if (value is IList list && type.IsGenericType)
            {
                IList l = (IList)Activator.CreateInstance(type);
                map[value] = l;
                foreach (object item in list)
                {
                    if (!TryCopy(item, engine, map, out object element))
                    {
                        return false;
                    }
                    l.Add(element);
                }
                copy = l;
                return true;
            }
            if (value is IDictionary dictionary && (engine || IsCopied(type)) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary dict = (IDictionary)Activator.CreateInstance(type);
                map[value] = dict;
                foreach (DictionaryEntry entry in dictionary)
                {
                    TryCopy(entry.Key, engine, map, out object k);
                    TryCopy(entry.Value, engine, map, out object v);
                    dict[k] = v;
                }
                copy = dict;
                return true;
            }
            if (IsCopied(type))
            {
                // The copy takes the value's runtime type, so an instance of a subclass stays a
                // subclass in the clone; Unity's serializer, outside [SerializeReference], stores
                // it as the field's declared type.
                copy = Create(type);
                // Because the copy is entered in the map, an object that two fields share stays
                // shared in the clone; Unity's serializer, outside [SerializeReference], writes
                // such an object once per field, so each field of the clone gets its own copy.
                map[value] = copy;
                CopyFields(value, copy, type, map);
                return true;
            }
            return false;
        }

        /// <summary>
        /// As Unity's serializer does for a new script: its null serialized strings, arrays, lists and
        /// [Serializable] objects (UnityEvent among them) get empty values.
        /// </summary>
        internal static void InitSerialized(object target, Type type, int depth = 0)
        {
            foreach ((FieldInfo f, bool own) in Fields(type))
            {
                Type ft = f.FieldType;
                if (own || depth > 6 || f.GetValue(target) != null)
                {
                    continue;
                }
                object value = null;
                if (ft == typeof(string))
                {
                    value = "";
                }
                else if (ft.IsArray)
                {
                    value = Array.CreateInstance(ft.GetElementType(), 0);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    value = Activator.CreateInstance(ft);
                }
                else if (IsCopied(ft) && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = Activator.CreateInstance(ft);
                    InitSerialized(value, ft, depth + 1);
                }
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>[Serializable] types of the game or of the stand-ins (not the runtime's own).</summary>
        private static bool IsCopied(Type type)
        {
            return type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly
                && !(type.Namespace ?? "").StartsWith("System");
        }

        /// <summary>The same calls, on the clone's counterparts of their targets.</summary>
        private static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate call in d.GetInvocationList())
            {
                result = Delegate.Combine(result, call.Target != null && map.TryGetValue(call.Target, out object target)
                    ? Delegate.CreateDelegate(call.GetType(), target, call.Method)
                    : call);
            }
            return result;
        }
    }
}
