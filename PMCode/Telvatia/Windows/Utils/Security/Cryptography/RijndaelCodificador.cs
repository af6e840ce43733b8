using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Telvatia.Windows.Utils.Security.Cryptography {
    public class RijndaelCodificador
    {
        /// <summary>
        /// Crea una clave de 16 bytes a partir de un string, si tiene más longitud se trunca
        /// </summary>
        /// <param name="k">string a convertir en una clave de 16 bytes</param>
        /// <returns>array de bytes codificado en utf8</returns>
        public static byte[] CrearClave(string k)
        {
            string clave = "1234567890123456";
            byte[] bytesClave = Encoding.UTF8.GetBytes(k);
            if (bytesClave.Length == 16)
                return bytesClave;
            else
            {
                if (bytesClave.Length > 16)
                {
                    return bytesClave.Take(16).ToArray();
                }
                return bytesClave.Concat(Encoding.UTF8.GetBytes(clave).Take(16 - bytesClave.Length)).ToArray();
            }
        }

        /// <summary>
        /// clave por defecto de la encriptacion, usado para interoperabilidad con otras aplicaciones;
        /// la fija quien la use, no hay ninguna en el código
        /// </summary>
        public static byte[] key;

        /// <summary>
        /// Encripta un dato con la clave dada
        /// </summary>
        /// <param name="data">información a encriptar</param>
        /// <param name="key">Clave 16 bytes</param>
        /// <returns>Información encriptada</returns>
        public static byte[] Encriptar ( byte[] data, byte[] key )
        {
            MemoryStream mem = new MemoryStream();
            try
            {
                RijndaelManaged RMCrypto = new RijndaelManaged();
                CryptoStream encStream = new CryptoStream( mem, RMCrypto.CreateEncryptor( key, key ), CryptoStreamMode.Write );
                BinaryWriter bw = new BinaryWriter( encStream );
                bw.Write( data );
                encStream.Flush();
                bw.Flush();
                mem.Flush();
                encStream.Close();
                bw.Close();
                mem.Close();
            }
            catch { throw; }
            return mem.ToArray();
        }



        /// <summary>
        /// Desencriptar un dato  a partir de la clave dada
        /// </summary>
        /// <param name="data">información a Desencriptar</param>
        /// <param name="key">Clave 16 bytes</param>
        /// <returns>Información desencriptada</returns>
        public static byte[] Desencriptar ( byte[] data, byte[] key )
        {
            MemoryStream mem = new MemoryStream();
            try
            {
                RijndaelManaged RMCrypto = new RijndaelManaged();
                CryptoStream encStream = new CryptoStream( mem, RMCrypto.CreateDecryptor( key, key ), CryptoStreamMode.Write );
                BinaryWriter bw = new BinaryWriter( encStream );
                bw.Write( data );
                encStream.Flush();
                bw.Flush();
                mem.Flush();
                encStream.Close();
                bw.Close();
                mem.Close();
            }
            catch { throw; }
            return mem.ToArray();
        }

        public static byte[] Encriptar ( byte[] data, byte[] key, byte[] iv )
        {
            MemoryStream mem = new MemoryStream();
            try
            {
                Rijndael RMCrypto = Rijndael.Create();
                CryptoStream encStream = new CryptoStream( mem, RMCrypto.CreateEncryptor( key, iv ), CryptoStreamMode.Write );
                BinaryWriter bw = new BinaryWriter( encStream );
                bw.Write( data );
                encStream.Flush();
                bw.Flush();
                mem.Flush();
                encStream.Close();
                bw.Close();
                mem.Close();
            }
            catch { throw; }
            return mem.ToArray();
        }

        public static byte[] Desencriptar ( byte[] data, byte[] key, byte[] iv )
        {
            MemoryStream mem = new MemoryStream();
            try
            {
                Rijndael RMCrypto = Rijndael.Create();
                CryptoStream encStream = new CryptoStream( mem, RMCrypto.CreateDecryptor( key, iv ), CryptoStreamMode.Write );
                BinaryWriter bw = new BinaryWriter( encStream );
                bw.Write( data );
                encStream.Flush();
                bw.Flush();
                mem.Flush();
                encStream.Close();
                bw.Close();
                mem.Close();
            }
            catch { throw; }
            return mem.ToArray();
        }
    }
}
