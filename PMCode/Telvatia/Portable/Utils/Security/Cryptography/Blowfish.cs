using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace Telvatia.Portable.Utils.Security.Cryptography
{
    /// <summary>
    /// Cifrado Blowfish por bloques de 8 bytes (ECB); el cifrado lo hace BouncyCastle.
    /// </summary>
    public class Blowfish
    {
        private readonly BlowfishEngine encoder = new BlowfishEngine();
        private readonly BlowfishEngine decoder = new BlowfishEngine();

        public Blowfish(byte[] key)
        {
            encoder.Init(true, new KeyParameter(key));
            decoder.Init(false, new KeyParameter(key));
        }

        /// <summary>
        /// Cifra len bytes (multiplo de 8) de entrada desde inOff, dejandolos en salida desde outOff.
        /// </summary>
        public void Encrypt(byte[] entrada, byte[] salida, int inOff, int outOff, int len)
        {
            Process(encoder, entrada, salida, inOff, outOff, len);
        }

        public void Decrypt(byte[] entrada, byte[] salida, int inOff, int outOff, int len)
        {
            Process(decoder, entrada, salida, inOff, outOff, len);
        }

        private static void Process(BlowfishEngine engine, byte[] entrada, byte[] salida, int inOff, int outOff, int len)
        {
            int block = engine.GetBlockSize();
            for (int i = 0; i + block <= len; i += block)
                engine.ProcessBlock(entrada, inOff + i, salida, outOff + i);
        }
    }
}
