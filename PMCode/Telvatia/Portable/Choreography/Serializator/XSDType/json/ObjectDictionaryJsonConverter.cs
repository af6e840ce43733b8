/*
 * Reads and writes a string-keyed dictionary of arbitrary values. Each entry is written as
 * {"type": xsdName, "value": text} through ConvertidorTipoXSD, and that same shape is read back.
 * Reading replaces the base class's buffered version with a streaming walk over the reader.
 */
using Telvatia.Portable.Choreography.Serializator.XSDType;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Telvatia.Portable.Choreography.Serializator.XSDType.json
{
	public class ObjectDictionaryJsonConverter : JsonCreationConverter<Dictionary<string, Object>>
	{
		const string ELEMENT_TYPE_PROPERTY_NAME = "elementType";
		const string TYPE_PROPERTY_NAME = "type";
		const string VALUE_PROPERTY_NAME = "value";

		protected override Dictionary<string, Object> Create(Type objectType, JObject jObject)
		{
			return new Dictionary<string, Object>();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;

			Dictionary<string, Object> dic = new Dictionary<string, Object>();

			// Counts open objects: it starts at 1 for the dictionary's own object and reaches 0 at
			// that object's closing brace, which ends the loop. Inner entry objects are consumed
			// by the inner loop, so they never change it.
			int D = 1;

			do
			{
				reader.Read();
				switch (reader.TokenType)
				{
					case JsonToken.EndObject:
						D--;
						break;
					case JsonToken.PropertyName:
						//Propiedad 
						string property_name = reader.Value as string;
						//Apuntamos la profundidad en la que empieza definición del tipo object
						int depth = reader.Depth;

						string elementType = "";
						string type = "";
						Object valor = null;

						// Reads tokens up to the entry's closing brace. "type" has to come before
						// "value", because the value is converted with whatever type has been read
						// so far; WriteJson writes them in that order.
						do
						{
							reader.Read();

							if (reader.TokenType == JsonToken.PropertyName)
							{
								string value = reader.Value as string;
								switch (value)
								{
									case ELEMENT_TYPE_PROPERTY_NAME:
										//Extraigo elementType
										reader.Read();
										elementType = reader.Value as string;
										break;

									case TYPE_PROPERTY_NAME:
										reader.Read();
										type = reader.Value as string;
										break;

									case VALUE_PROPERTY_NAME:
										reader.Read();
										if (reader.TokenType != JsonToken.Null)
											valor = ConvertidorTipoXSD.FromXSDType(reader.Value as string, type);
										break;

								}
							}

						} while (reader.TokenType != JsonToken.EndObject);
						// When a key appears twice, the first value is kept.
						if (!dic.ContainsKey(property_name))
							dic.Add(property_name, valor);
						else { }
						break;

				}


			} while (D != 0);

			return dic;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			Dictionary<string, Object> dic = (value as Dictionary<string, Object>);
			writer.WriteStartObject();
			foreach (KeyValuePair<string, Object> o in dic)
			{
				writer.WritePropertyName(o.Key);
				writer.WriteStartObject();
				string type = "";
				// Every value is written as the text that Serializar returns, together with the
				// type name it reports.
				string valor = ConvertidorTipoXSD.ToXSDType(o.Value, out type);
				writer.WritePropertyName(TYPE_PROPERTY_NAME);
				writer.WriteValue(type);
				writer.WritePropertyName(VALUE_PROPERTY_NAME);
				writer.WriteValue(valor);
				writer.WriteEndObject();
			}
			writer.WriteEndObject();
		}
	}
}
