/*
 * Holds the body of a message: a method name and a named parameter dictionary, serialised through
 * ObjectDictionaryJsonConverter so that each value carries its XSD type. Responses follow a naming
 * rule: the reply to method M is named M + "Response" and carries its result under M + "Result".
 * CrearRespuesta builds that reply and RecuperarRespuesta reads the result back.
 */
using Newtonsoft.Json;
using Telvatia.Portable.Choreography.Serializator.XSDType.json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvatia.Portable.Choreography.Message
{
	[DataContract]
	public class SOAPMSG
	{
		public const string SOAPMSG_ENVELOPE = "Envelope";
		public const string SOAPMSG_Head = "Head";
		public const string SOAPMSG_BODY = "Body";
		public const string SOAPMSG_ATRIBUTO_TIPO = "type";

		private const string SOAPError = "SOAPException";
		private const string SOAPErrorNumber = "ErrorNumber";
		private const string SOAPErrorMessage = "ErrorMessage";
		private const string SOAPErrorSource = "ErrorSource";

		public const string modificadorRespuesta = "Response";
		public const string parametroRespuesta = "Result";



		[DataMember]
		public string metodo;
		/// <summary>
		/// This field is not a [DataMember], and the class is a [DataContract], so Json.NET leaves
		/// it out of the JSON.
		/// </summary>
		public string xmlnsmetodo = "http://tempuri.org";
		
		[DataMember]
		[JsonConverter(typeof(ObjectDictionaryJsonConverter))]
		public Dictionary<string, Object> parametros = new Dictionary<string, Object>();




		public SOAPMSG()
		{
		}

		public SOAPMSG(Exception ex)
		{
			metodo = SOAPError;
			parametros = new Dictionary<string, Object>();
			// Only the exception's message is kept, under ErrorMessage.
			parametros.Add(SOAPErrorMessage, ex.Message);
		}

		public SOAPMSG(string _metodo, Dictionary<string, Object> _params)
		{
			metodo = _metodo;
			parametros = _params;
		}

		/// <summary>
		/// For example, ("Suma", 5) gives metodo "SumaResponse" and {"SumaResult": 5}; a null
		/// result leaves the empty dictionary from the field initializer.
		/// </summary>
		public SOAPMSG(string _metodo,Object result)
		{
			metodo = _metodo + modificadorRespuesta;
			if (result != null)
			{
				parametros = new Dictionary<string, object>();
				parametros.Add(_metodo + parametroRespuesta, result);
			}
		}

		public SOAPMSG CrearRespuesta(Object resultado)
		{
			return new SOAPMSG(metodo, resultado);
		}

		public Object RecuperarRespuesta()
		{
			// Assumes metodo ends in "Response": the last eight characters are dropped, so a name
			// shorter than eight characters throws ArgumentOutOfRangeException.
			string resultado = metodo.Substring(0, metodo.Length - modificadorRespuesta.Length) + parametroRespuesta;
			if (parametros.ContainsKey(resultado))
				return parametros[resultado];
			else
				return null;
		}



		public Dictionary<string, object> ClonaParametros
		{
			get
			{
				Dictionary<string, object> clon = new Dictionary<string, object>();
				foreach (string k in parametros.Keys)
				{
					clon.Add(k, parametros[k]);
				}
				return clon;
			}

		}
		public IEnumerable<string> getParameters()
		{
			return parametros.Keys;
		}

		public bool ContieneParametro(string valor)
		{
			return parametros.ContainsKey(valor);
		}


		public Dictionary<string, object> getParametros()
		{
			return parametros;
		}

		public object getParameterValue(string valor)
		{
			return parametros[valor];
		}

		public object Clone()
		{
			// The clone gets its own dictionary, so adding or removing keys leaves the original
			// alone, but the parameter values themselves are shared.
			SOAPMSG clon = this.MemberwiseClone() as SOAPMSG;
			clon.parametros = ClonaParametros;
			return clon;
		}
	}
}
