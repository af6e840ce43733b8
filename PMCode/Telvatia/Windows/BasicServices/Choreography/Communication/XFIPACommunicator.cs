/*
 * A service that turns messages into bytes and back for transports. Codificar serializes to UTF-8
 * JSON, optionally compresses with gzip and optionally encrypts, and Decodificar undoes these
 * steps in reverse order. Both ends of a channel must therefore agree on the compress,
 * serialization, algorithm and key settings. ExcludedMessage filters by receiver address: a
 * connector does not transmit an excluded message, and a listener does not propagate one.
 */
using Newtonsoft.Json;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.Message;
using Telvatia.Portable.Utils.Compression;
using Telvatia.Portable.Utils.Security.Cryptography;
using Telvatia.Windows.Utils.Security.Cryptography;
using System;
using System.IO;
using System.Text;

namespace Telvatia.Windows.BasicServices.Choreography.Communication
{
    public abstract class XFIPAConnector : XFIPACommunicator
    {
        /// <summary>
        /// Implemented by each transport to send the message.
        /// </summary>
        public abstract void Transmit(XFIPAMSG xfipamsg);

        public override bool Notificar(XFIPAMSG msg)
        {
            if (!ExcludedMessage(msg))
                Transmit(msg);
            // Returns true even when the message was excluded and not sent.
            return true;
            
            
            
        }
    }

    public class XFIPAListener : XFIPACommunicator
    {
        public override void _PropagateCommand(XFIPAMSG msg)
        {
            if (!ExcludedMessage(msg))
                base._PropagateCommand(msg);
        }

    }
    public class XFIPACommunicator : BasicService,IXFIPAMSGCodificadorMensaje
    {
        #region Serialization Types
        /// <summary>
        /// Serializar always produces JSON whatever this setting holds. Deserializar uses a
        /// streaming JsonSerializer for "json" and XFIPAMSG.FromJson on the decoded text for any
        /// other value.
        /// </summary>
        public const string SerializacionXML = "xml";
        public const string SerializacionJSON = "json";
        #endregion
        #region Encrypt Types
        public const string AESAlgorithm = "aes";
        public const string BlowFishAlgorithm = "blow";
        public const string RijndaelAlgorithm = "rijndael";
        public const string NoneEncription = "none";
        #endregion

        /// <summary>
        /// Enable Compression
        /// </summary>
        public string compress { get {return _CanalComprimido.ToString();}
            // Getter returns "True" or "False". Text that cannot be parsed logs an error and turns
            // compression off.
            set {
                if (!bool.TryParse(value, out _CanalComprimido))
                {
                    Choreographer.SendErrorMessage(1, "Error configuring the " + this.ID + " Connector");
                    _CanalComprimido = false;
                }
            } 
        }

        protected bool _CanalComprimido = false;
        private Encoding enc = System.Text.Encoding.UTF8;

        private IXFIPAMSGCodificadorMensaje GetValidador()
        {
            return this;
        }

        /// <summary>
        /// An empty value excludes nothing; "*" excludes every message.
        /// </summary>
        public string ExcludeAddresses = "";

        /// <summary>
        /// Comprueba si un mensaje es excluido por los generadores o listeners dependiendo del modo de operar
        /// </summary>
        /// <param name="msg">Mensaje a Comprobar</param>
        /// <returns>True: Excluido False: Dejar el Paso</returns>
        public bool ExcludedMessage(XFIPAMSG msg)
        {
            if (ExcludeAddresses!="")
            {
                if (ExcludeAddresses == "*")
                    return true;
                else if (msg.receiver =="*")
                    return false;
                else
                {
                    // Example: receiver "a;b" is excluded only if both a and b pass
                    // ValidaIdentificadorMulticast against the exclusion list; if either fails,
                    // the message is let through. A receiver of "*" is never excluded unless the
                    // list itself is "*". A receiver that splits into no entries, such as ";",
                    // skips the loop and counts as excluded.
                    string[] receptorlist = msg.receiver.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string receptor in receptorlist)
                    {
                        if (!ChoreographerAddressValidator.ValidaIdentificadorMulticast(ExcludeAddresses, receptor))
                            return false;
                    }
                    return true;
                }
             

            }
            else
                return false;

        }


        public string serialization = SerializacionJSON;

        /// <summary>
        /// Selects Serialization Type
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private byte[] Serializar(XFIPAMSG msg)
        {
            byte[] result = null;
            switch (serialization)
            {
                // The default label sits next to the JSON case, so any unrecognized serialization
                // name also produces JSON.
                default:
                case SerializacionJSON:
                    result = enc.GetBytes(msg.ToJson());
                    break;
            }
            return result;
        }

        private XFIPAMSG Deserializar(byte[] msg)
        {
            XFIPAMSG result = null;
            switch (serialization)
            {
                case SerializacionJSON:
                    using (Stream stream = new MemoryStream(msg))
                    {
                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            using (JsonReader reader = new JsonTextReader(streamReader))
                            {
                                JsonSerializer serializer = new JsonSerializer();
                                result = serializer.Deserialize<XFIPAMSG>(reader);
                            }
                        }
                    }

                    break;

                default:
                    result = XFIPAMSG.FromJson(enc.GetString(msg, 0, msg.Length));
                    break;
            }
            return result;

        }
        private byte[] Compresion(byte[] msg)
        {
            // Compression is applied only when the flag is set, and Decompresion is governed by
            // the same flag, so both ends must match.
            if (_CanalComprimido)
            {
                return GzipDotnet.Comprimir(msg);
            }
            else
            {
                return msg;
            }
        }
        private byte[] Decompresion(byte[] msg)
        {
            if (_CanalComprimido)
            {
                return GzipDotnet.Descomprimir(msg);
            }
            else
            {
                return msg;
            }
        }

        /// <summary>
        /// Channel key, set in the configuration as encryptionkey; both ends of a channel set the same one.
        /// </summary>
        public byte[] key;
        /// <summary>
        /// The key is the UTF-8 bytes of the configured text. The getter returns null until a key
        /// is set, and setting null makes GetBytes throw ArgumentNullException.
        /// </summary>
        public string encryptionkey { get { return key == null ? null : enc.GetString(key); } set { key = enc.GetBytes(value); } }

        public string encryptionalgorithm = NoneEncription;

        /// <summary>
        /// Selecciona el algoritmo de encriptacion que se usará en el canal y lo ejecuta
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public byte[] Encriptar(byte[] msg)
        {
            // Names are matched case-sensitively, so "AES" in upper case throws
            // NotSupportedException, while "none" returns the input array unchanged. "aes" and
            // "rijndael" use the same routine.
            switch (encryptionalgorithm)
            {
                case NoneEncription:
                    break;

                case AESAlgorithm:
                case RijndaelAlgorithm:
                    return RijndaelCodificador.Encriptar(msg, key);

                case BlowFishAlgorithm:
                    return FBlowFish.Encriptar(msg, key);

                default:
                    throw new NotSupportedException("Unknown encryption algorithm: " + encryptionalgorithm);
            }
            return msg;
        }

        /// <summary>
        /// Selecciona el algoritmo de encriptacion que se usará en el canal y lo ejecuta
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public byte[] Desencriptar(byte[] msg)
        {
            // Must use the same algorithm and key as the sender's Encriptar, or the bytes will not
            // decode.
            switch (encryptionalgorithm)
            {
                case NoneEncription:
                    break;
                case AESAlgorithm:
                case RijndaelAlgorithm:
                    return RijndaelCodificador.Desencriptar(msg, key);
                case BlowFishAlgorithm:
                    return FBlowFish.Desencriptar(msg, key);
                default:
                    throw new NotSupportedException("Unknown encryption algorithm: " + encryptionalgorithm);
            }
            return msg;
        }

        /// <summary>
        /// Codifica el mensaje 
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public byte[] Codificar(XFIPAMSG msg)
        {
            // Compression comes before encryption because encrypted output is close to random and
            // would hardly shrink. Decodificar has to reverse the steps in exactly the opposite
            // order.
            byte[] resultado = Serializar(msg);
            resultado = Compresion(resultado);
            resultado = Encriptar(resultado);
            return resultado;
        }

        public XFIPAMSG Decodificar(byte[] msg)
        {
            msg = Desencriptar(msg);
            msg = Decompresion(msg);
            XFIPAMSG resultado = Deserializar(msg);
            return resultado;
        }

        public virtual bool Valida(Stream msg)
        {
            // Accepts any non-null stream with at least one byte. Reading Length on a stream that
            // cannot seek throws NotSupportedException.
            if (msg != null && msg.Length > 0)
                return true;
            else
                return false;

        }


    }
}
