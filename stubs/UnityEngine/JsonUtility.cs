// Stand-in for Unity's JsonUtility: JSON over the public and [SerializeField] fields, handed on to
// Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>Reads and writes the fields that Unity serializes, and no properties.</summary>
        class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                SerializedFields.Of(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        });

        public static string ToJson(object obj)
        {
            var writer = new System.IO.StringWriter();
            Serializer.Serialize(writer, obj);
            return writer.ToString();
        }

        /// <summary>Throws on text that is not JSON of that type.</summary>
        public static T FromJson<T>(string json) =>
            (T)Serializer.Deserialize(new System.IO.StringReader(json), typeof(T));
    }
}
