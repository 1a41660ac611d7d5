/*
 * Json.NET converter that reads polymorphic objects of base type T. It looks up the JSON's "$type"
 * value among the registered names, creates an instance of the mapped type and lets the serializer
 * fill its properties from the same JSON. Writing is not supported.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Shared.Core.Infrastructure.Json
{
    public class CustomCreationConverter<T> : JsonConverter
    {
        private readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public void RegisterCreationType(string typeName, Type type)
        {
            ArgumentValidator.ValidateNullOrWhiteSpace(nameof(typeName), typeName);
            ArgumentValidator.ValidateNull(nameof(type), type);

            // CanConvert doubles as the registration check, so only T or types assignable to T are
            // accepted.
            if (!CanConvert(type))
            {
                throw new ArgumentException($"type {type.FullName} must derive from {typeof(T).FullName}");
            }

            // Dictionary.Add throws if the same name is registered twice.
            this.types.Add(typeName, type);
        }

        public T CreateInstance(Type objectType, JObject jObject)
        {
            // Assume type information is found at $type.
            var typeName = (string)jObject["$type"];
            Type instanceType;
            // A missing "$type" gives a null name, which TryGetValue rejects with
            // ArgumentNullException rather than the JsonSerializationException below.
            if (!this.types.TryGetValue(typeName, out instanceType))
            {
                throw new JsonSerializationException($"The typeName '{typeName}' has not been registered with the converter 'CustomCreationConverter'");
            }

            // The registered type needs a public parameterless constructor for
            // Activator.CreateInstance.
            return (T)Activator.CreateInstance(instanceType);
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
        }

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            var instance = this.CreateInstance(objectType, jObject);

            // JObject.Load has already consumed the original reader, so the instance is populated
            // from a fresh reader over the loaded JObject.
            serializer.Populate(jObject.CreateReader(), instance);
            return instance;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
