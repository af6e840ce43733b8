/*
 * Converts messages to UTF-8 JSON bytes and back, optionally compressing through GzipDotnet and
 * then encrypting through FBlowFish with the shared key. Decoding undoes these steps in reverse
 * order, decrypting before decompressing. Both ends must therefore agree on both flags and on the
 * key.
 */
using System.Linq;
using System.Text;
using Telvatia.Portable.Utils.Compression;
using Telvatia.Portable.Utils.Security.Cryptography;
using Telvatia.Portable.Utils.Serialization;

namespace Telvatia.Portable.Choreography.Message
{
	public class JsonXFIPAMSGCodifier : IXFIPAMSGCodificadorMensaje
	{
		public bool MensajeComprimido = false;
		public bool MensajeEncriptado = false;
		private Encoding enc = Encoding.UTF8;

		/// <summary>
		/// The key of encrypted messages, set by the caller; both ends use the same one.
		/// </summary>
		public byte[] key;

		public JsonXFIPAMSGCodifier()
		{
		}

		public JsonXFIPAMSGCodifier(bool _comprimido, bool _encriptado)
		{
			MensajeComprimido = _comprimido;
			MensajeEncriptado = _encriptado;
		}


		public byte[] Codificar(XFIPAMSG msg)
		{
			byte[] arr = msg.ToByteArray();
			if (MensajeComprimido) arr = GzipDotnet.Comprimir(arr);
			if (MensajeEncriptado) arr = FBlowFish.Encriptar(arr, key);
			return arr;
		}

		public XFIPAMSG Decodificar(byte[] _msg)
		{
			if (MensajeEncriptado) _msg = FBlowFish.Desencriptar(_msg, key);
			if (MensajeComprimido) _msg = GzipDotnet.Descomprimir(_msg);
			XFIPAMSG xm = XFIPAMSG.FromByteArray(_msg);
			return xm;
		}

		
		public XFIPAMSG Decodificar(System.IO.MemoryStream msg)
		{
			return Decodificar(msg.ToArray());
		}
		
		/// <summary>
		/// Reads the whole stream, undoes encryption and compression, and accepts the stream when
		/// its final byte is "}", the closing brace of a JSON object; any exception along the way
		/// gives false.
		/// </summary>
		public bool Valida(System.IO.Stream msg)
		{
			byte[] arr = ObjectSerializer.ReadFully(msg);
			try
			{
				if (MensajeEncriptado) arr = FBlowFish.Desencriptar(arr, key);
				if (MensajeComprimido) arr = GzipDotnet.Descomprimir(arr);
				byte[] pattern = enc.GetBytes("}");

				if (Compara(arr, pattern, (arr.Length - pattern.Length)))
					return true;
			}
			catch
			{
			}
			return false;
		}

		private bool Compara(byte[] conjunto, byte[] patron, int indice)
		{
			// Rejects windows that fall outside the array; for example, an empty array gives
			// indice -1 and therefore false.
			if (indice < 0 || indice + patron.Length > conjunto.Length)
				return false;
			else
			{
				for (int i = 0; i < patron.Length; i++)
				{
					if (conjunto[i + indice] != patron[i])
						return false;
				}
				return true;
			}
		}

	}
}
