// Stand-in for Unity's serialization rules: the fields that Unity saves, copies on Instantiate and
// reads from JSON are the public and [SerializeField] instance fields that are not readonly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Serialization
{
    /// <summary>The namespace that LTPackData names holds Unity's field-renaming attribute.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAs : Attribute
    {
        /// <summary>
        /// The old name is dropped. Unity's attribute keeps it in its oldName property.
        /// </summary>
        public FormerlySerializedAs(string oldName)
        {
        }
    }
}

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] Of(Type type)
        {
            if (!cache.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                }
                fields = list.ToArray();
                cache[type] = fields;
            }
            return fields;
        }

        static readonly object Skip = new object();

        /// <summary>Copies the serialized fields; references to objects of the copied tree point at their copies.</summary>
        public static void CopyInto(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in Of(from.GetType()))
            {
                object value = Copy(field.GetValue(from), map);
                if (value != Skip)
                {
                    field.SetValue(to, value);
                }
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null stays null in the copy. Unity's serializer has no null for fields of a
                // [Serializable] class type, so there the copy gets a new default instance
                // instead.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _:
                    return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    }
                    return newArray;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(Copy(item, map));
                }
                return list;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false))
            {
                return Skip;
            }
            object result = Activator.CreateInstance(type, true);
            CopyInto(value, result, map);
            return result;
        }
    }
}
