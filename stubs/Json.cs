// A plain stand-in for Unity's JsonUtility, handing on to System.Text.Json with the fields that
// Unity serializes; written from the project's calls, not Unity's code.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } },
            Converters = { new ObjectReference() },
        };

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }

        static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type);
            info.Properties.Clear();
            // Every public or [SerializeField] field is written whatever its type; Unity skips
            // fields whose type is not marked [Serializable], and dictionaries.
            var fields = info.Type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));
            foreach (var field in fields)
            {
                var property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                property.Get = field.GetValue;
                property.Set = field.SetValue;
                info.Properties.Add(property);
            }
        }

        /// <summary>
        /// A reference to an engine object is its instance id, read back as the live object.
        /// </summary>
        class ObjectReference : JsonConverterFactory
        {
            public override bool CanConvert(Type type) { return typeof(Object).IsAssignableFrom(type); }

            public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options)
            {
                return (JsonConverter)Activator.CreateInstance(typeof(Reference<>).MakeGenericType(type));
            }
        }

        class Reference<T> : JsonConverter<T> where T : Object
        {
            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            {
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", value?.GetInstanceID() ?? 0);
                writer.WriteEndObject();
            }

            public override bool HandleNull { get { return true; } }

            public override T Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
            {
                var id = JsonDocument.ParseValue(ref reader).RootElement.GetProperty("instanceID").GetInt32();
                return Object.live.TryGetValue(id, out var found) ? found as T : null;
            }
        }
    }
}
