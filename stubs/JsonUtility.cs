// Stand-in for Unity's JsonUtility, through Newtonsoft.Json with Unity's rules: public instance
// fields of [Serializable] classes, primitives, strings, enums as numbers and lists of those;
// lists are replaced, not appended to.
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
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj, bool prettyPrint) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);

        class FieldsOnly : DefaultContractResolver
        {
            /// <summary>
            /// Only public fields count here; Unity's JsonUtility also writes private
            /// SerializeField fields, arrays and Serializable structs.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType))
                    .Cast<MemberInfo>().ToList();

            static bool Serializable(Type type) =>
                type.IsPrimitive || type.IsEnum || type == typeof(string)
                || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Serializable(type.GetGenericArguments()[0]))
                || (type.IsClass && !typeof(Delegate).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false));
        }
    }
}
