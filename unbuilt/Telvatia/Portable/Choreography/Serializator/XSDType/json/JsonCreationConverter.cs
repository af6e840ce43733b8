/*
 * Base for Json.NET converters that choose the instance to build from the JSON itself: ReadJson
 * loads the whole object, lets the subclass's Create construct a T from it, then fills that
 * instance's members. CanConvert accepts T and any type assignable to it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvatia.Portable.Choreography.Serializator.XSDType.json
{
    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jObject);

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);
            T target = Create(objectType, jObject);
            // Load has already consumed the original reader, so a new reader over the JObject
            // feeds Populate.
            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }
    }
}
