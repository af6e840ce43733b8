/*
 * Json.NET converter that stores a List<Guid> as an object with one "value" property, holding the
 * Guids joined by semicolons, and reads it back by splitting that string.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvatia.Portable.Choreography.Serializator.XSDType.json
{
    public class GuidListJsonConverter : JsonCreationConverter<List<Guid>>
    {
        private const string VALUE_PROPERTY_NAME = "value";

        protected override List<Guid> Create(Type objectType, JObject jObject)
        {
            return new List<Guid>();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            List<Guid> Ret = new List<Guid>();
            do
            {
                // Reading starts at the object's opening token, so each pass advances first; every
                // string token before EndObject is split, whatever property it belongs to.
                reader.Read();
                switch (reader.TokenType)
                {
                    case JsonToken.String:
                        // An empty string gives an empty list, which matches what WriteJson writes
                        // for an empty list, while "a;;b" gives three items with Guid.Empty in the
                        // middle.
                        string[] guids = reader.Value.ToString() == "" ? new string[0] : reader.Value.ToString().Split(';');
                        foreach (var guid in guids)
                        {
                            if (guid != "")
                            {
                                Ret.Add(new Guid(guid));
                            }
                            else
                            {
                                Ret.Add(new Guid());
                            }
                        }
                        break;
                }
            } while (reader.TokenType != JsonToken.EndObject);
            return Ret;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var idlist = (value as List<Guid>);
            writer.WriteStartObject();
            List<string> tmp = new List<string>();
            foreach (Guid gd in idlist)
            {
                tmp.Add(gd.ToString());
            }
            writer.WritePropertyName(VALUE_PROPERTY_NAME);
            // Guid.ToString writes the hyphenated format, which new Guid(string) in ReadJson
            // parses back.
            writer.WriteValue(String.Join(";", tmp.ToArray()));
            writer.WriteEndObject();
        }
    }
}
