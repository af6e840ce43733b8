/*
 * Envelope of a choreography message: sender and receiver addresses, a protocol kind, a unique ID,
 * the ID of the message it answers, optional string metadata, credentials and a SOAPMSG body. It
 * is exchanged as JSON, which ToByteArray encodes as UTF-8 and FromByteArray decodes back. Clone
 * copies the body and the metadata, so a copy can be changed without touching the original.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace Telvatia.Portable.Choreography.Message
{
	[DataContract]
	public class XFIPAMSG
	{

		/// <summary>
		/// Each instance starts with a new GUID in "N" format (32 hex digits, no hyphens);
		/// deserialising replaces it when the JSON carries an ID.
		/// </summary>
		[DataMember]
		public string IdMensaje = Guid.NewGuid().ToString("N");

		[DataMember]
		public string lenguaje = XFIPAMSG_TIPOLENGUAJE;

		[DataMember]
		public string sender;
		[DataMember]
		public string receiver;
		[DataMember]
		public XFIPAMSGTipoProtocolo protocolo;
		/// <summary>
		/// Stays empty unless the message answers another one; the reply constructor copies the
		/// request's IdMensaje here.
		/// </summary>
		[DataMember]
		public string enrespuestaa= string.Empty;
		[DataMember]
		public Dictionary<string, string> MetaData;
		[DataMember]
		public Credentials Credential;

		[DataMember]
		public SOAPMSG Contenido;

		public XFIPAMSG()
		{ }

		public XFIPAMSG(string _sender, string _receiver, XFIPAMSGTipoProtocolo _protocolo)
		{
			sender = _sender;
			receiver = _receiver;
			protocolo = _protocolo;
		}

		public XFIPAMSG(string _sender, string _receiver, XFIPAMSGTipoProtocolo _protocolo,XFIPAMSG respuesta )
		{
			sender = _sender;
			receiver = _receiver;
			protocolo = _protocolo;
			// Ties this reply to the request through the request's ID; the new message still gets
			// its own IdMensaje.
			enrespuestaa = respuesta.getIdMensaje();
		}



		public XFIPAMSG(string _sender, string _receiver, Exception ex)
		{
			sender = _sender;
			receiver = _receiver;
			// Failure messages carry the exception as a SOAPMSG that holds only the exception's
			// message.
			protocolo = XFIPAMSGTipoProtocolo.failure;
			Contenido = new SOAPMSG(ex);
		}

		public XFIPAMSG(string _sender, string _receiver, XFIPAMSGTipoProtocolo _protocolo, string metodo)
		{
			sender = _sender;
			receiver = _receiver;
			protocolo = _protocolo;
			Contenido = new SOAPMSG(metodo, new Dictionary<string, Object>());
		}

		public XFIPAMSG(string _sender, string _receiver, XFIPAMSGTipoProtocolo _protocolo,string metodo, Dictionary<string, Object> parametros)
		{
			sender = _sender;
			receiver = _receiver;
			protocolo = _protocolo;
			Contenido = new SOAPMSG(metodo, parametros);
		}

		/// <summary>
		/// A fresh ID makes FiltroRepeticion treat the message as new.
		/// </summary>
		public void ResetID()
		{
			IdMensaje = Guid.NewGuid().ToString("N");
		}


		public string getIdMensaje()
		{
			return IdMensaje;
		}


		public byte[] ToByteArray()
		{
			return Encoding.UTF8.GetBytes(this.ToJson());
		}


		public static XFIPAMSG FromByteArray(byte[] js)
		{
			return XFIPAMSG.FromJson(Encoding.UTF8.GetString(js,0,js.Length));
			
		}

		public override string ToString()
		{
			return ToJson();
		}


		/// <summary>
		/// Returns null both when no metadata exists and when the key is missing.
		/// </summary>
		public string getmetadata(string k)
		{
			if (MetaData != null && MetaData.ContainsKey(k))
			{
				return MetaData[k];
			}
			else
				return null;
		}

		/// <summary>
		/// Creates the dictionary on first use and overwrites an existing key instead of throwing.
		/// </summary>
		public void setmetadata(string k, string v)
		{
			if (MetaData == null)
			{
				MetaData = new Dictionary<string, string>();
			}
			MetaData[k] = v;
		}


		public static XFIPAMSG FromString(string s)
		{
			return FromJson(s);
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}

		public static XFIPAMSG FromJson(string js)
		{
			return (XFIPAMSG)JsonConvert.DeserializeObject<XFIPAMSG>(js);
		}

		public object Clone()
		{
			// The Credential object stays shared with the original, while the body and the
			// metadata are copied.
			XFIPAMSG clon = this.MemberwiseClone() as XFIPAMSG;
			clon.Contenido = Contenido != null ? Contenido.Clone() as SOAPMSG : null;
			clon.MetaData = MetaData != null ? new Dictionary<string, string>(MetaData) : null;
			return clon;
		}


		public const string XFIPAMSG_TIPOLENGUAJE = "XMSG-SOAP";
		public const string XFIPAMSG_RAIZ = "xmsg";
		public const string XFIPAMSG_SENDER = "sender";
		public const string XFIPAMSG_RECEIVER = "receiver";
		public const string XFIPAMSG_PROTOCOL = "protocol";
		public const string XFIPAMSG_LANGUAGE = "language";
		public const string XFIPAMSG_REPLYWITH = "reply-with";
		public const string XFIPAMSG_INREPLYTO = "in-reply-to";
		public const string XFIPAMSG_CONTENT = "content";
		public const string XFIPAMSG_IDMENSAJE = "message-id";

		public class Credentials
		{
			public string Login="";
			public string Password="";
		}
	}
}
