/*
 * Writes a Guid list as a JSON object with one "value" property that holds the Guids joined by
 * semicolons. Reads that form back by splitting the string. ReadJson advances the reader up to the
 * closing EndObject and collects Guids from each non-empty string token it meets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Portable.Choreography.Serializator.XSDType.json
{
	public class GuidListJsonConverter : JsonCreationConverter<List<Guid>>
	{
		const string VALUE_PROPERTY_NAME = "value";
		protected override List<Guid> Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			return new List<Guid>();
		}

		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
		{
			List<Guid> lista = new List<Guid>();
			do
			{
				reader.Read();

					
				// An empty list is written as "", which is skipped here, so it reads back as an
				// empty list.
				if (reader.TokenType == Newtonsoft.Json.JsonToken.String && reader.Value.ToString() != "")
				{
					string[] values = (reader.Value.ToString()).Split(';');
					foreach (string v in values)
					{
						// An empty piece, such as the one between two adjacent semicolons, becomes
						// Guid.Empty so that the positions of the other Guids are kept.
						if(v!="")
							lista.Add(new Guid(v));
						else
							lista.Add(new Guid());
					}

				}

			} while (reader.TokenType != Newtonsoft.Json.JsonToken.EndObject);

			return lista;
		}

		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
		{
			List<Guid> dic = (value as List<Guid>);
			writer.WriteStartObject();

			List<string> values = new List<string>();
			foreach (Guid g in dic)
			{
				values.Add(g.ToString());
			}

			writer.WritePropertyName(VALUE_PROPERTY_NAME);
			writer.WriteValue(String.Join(";",values.ToArray()));

			writer.WriteEndObject();

		}
	}
}
