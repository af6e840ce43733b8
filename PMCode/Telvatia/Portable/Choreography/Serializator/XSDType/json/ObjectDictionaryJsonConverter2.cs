/*
 * Converts between JSON and a Dictionary<string, object>, writing each entry as a nested object
 * that holds a "type" string and a "value" string. ConvertidorTipoXSD2 maps each value to text and
 * back. WriteJson writes type before value, and ReadJson relies on that order because it converts
 * the value with whatever type it has read so far in the same inner object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Telvatia.Portable.Choreography.Serializator.XSDType.json;

namespace Telvatia.Portable.Choreography.Serializator.XSDType.json
{
	public class ObjectDictionaryJsonConverter2 : JsonCreationConverter<Dictionary<string, object>>
	{
		const string ELEMENT_TYPE_PROPERTY_NAME = "elementType";
		const string TYPE_PROPERTY_NAME = "type";
		const string VALUE_PROPERTY_NAME = "value";

		protected override Dictionary<string, object> Create(Type objectType, JObject jObject)
		{
			return new Dictionary<string, object>();
		}


		/// <summary>
		/// Walks the token stream by hand and builds its own dictionary without calling Create, so
		/// the reader must already sit on the outer StartObject. c counts the open outer object,
		/// and the loop ends when that object's EndObject is read. For {"n":{"type":T,"value":V}}
		/// it reads "n", scans the inner object up to its first EndObject and stores n mapped to V
		/// converted with T.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;

			Dictionary<string, object> ret = new Dictionary<string, object>();
			int c = 1;
			do
			{
				reader.Read();
			//Hacemos una máquina de estados
				switch (reader.TokenType)
				{
					case JsonToken.EndObject:
						c--;
						break;
					case JsonToken.PropertyName:
						string nombre = reader.Value as string;
						int depth = reader.Depth;
						//Leemos el objeto hasta su EndObject
						string ElementType = "";
						string ValueType = "";
						object valor = null;
					
						do
						{
							reader.Read();
							JsonToken tok = reader.TokenType;
							switch (tok)
							{
								case JsonToken.PropertyName:
									string prop = reader.Value as string;
									switch (prop)
									{
										case ELEMENT_TYPE_PROPERTY_NAME:
											reader.Read();
											ElementType = reader.Value as string;
											break;
										case TYPE_PROPERTY_NAME:
											reader.Read();
											ValueType = reader.Value as string;
											break;
										case VALUE_PROPERTY_NAME:
											reader.Read();
											// An array value is not converted, so that entry is
											// stored with null.
											if (reader.TokenType != JsonToken.StartArray)
											{
												valor = ConvertidorTipoXSD2.FromXSDType(reader.Value as string, ValueType);
											}
											break;
										default:
											break;
									}
									break;
								default:
									break;
							}
						} while (reader.TokenType != JsonToken.EndObject);
						// With a repeated key the first entry is kept and later ones are dropped.
						if (!ret.ContainsKey(nombre))
						{
							ret.Add(nombre, valor);
						}
						break;
					default:
						break;
				}
			} while (c != 0);
			return ret;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			Dictionary<string, object> dict = value as Dictionary<string, object>;

			writer.WriteStartObject();
			foreach (KeyValuePair<string, object> keyval in dict)
			{
				writer.WritePropertyName(keyval.Key);
				writer.WriteStartObject();
					string tipo = "";
					string valor = ConvertidorTipoXSD2.ToXSDType(keyval.Value, out tipo);
					writer.WritePropertyName(TYPE_PROPERTY_NAME);
					writer.WriteValue(tipo);
					writer.WritePropertyName(VALUE_PROPERTY_NAME);
					writer.WriteValue(valor);
				writer.WriteEndObject();
			}
			writer.WriteEndObject();
		}
	}
}
