/*
 * Encrypts and decrypts byte arrays and strings with Blowfish, padding input to a multiple of
 * numerominimo bytes. Each static method builds a fresh instance; Encriptar and Desencriptar give
 * it their own key in claveLocal, while every other method falls back to the shared static Clave,
 * so SetClave must run before them. Strings go through UTF-8 and Base64 around the byte-array
 * routines.
 */
namespace Telvatia.Portable.Utils.Security.Cryptography
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class FBlowFish
    {
        public static int numerominimo = 8;

        // The key of the methods that take none, set by SetClave before they are used.
        static byte[] Clave;

        /// <summary>
        /// Null unless set by Encriptar or Desencriptar; when non-null it takes precedence over
        /// Clave.
        /// </summary>
        byte[] claveLocal;

        static UTF8Encoding enc = new UTF8Encoding();


        public static byte[] GetClave()
        {
            FBlowFish p = new FBlowFish();
            return p._GetClave();
        }

        public static void SetClave(byte[] cl)
        {
            FBlowFish p = new FBlowFish();
            p._SetClave(cl);
        }

        public static byte[] CodificaByteArray(byte[] entrada)
        {
            FBlowFish p = new FBlowFish();
            return p._CodificaByteArray(entrada);
        }

        public static byte[] Encriptar(byte[] entrada, byte[] key)
        {
            FBlowFish p = new FBlowFish();
            p.claveLocal = key;
            return p._CodificaByteArray(entrada);
        }

        public static byte[] Desencriptar(byte[] entrada, byte[] key)
        {
            FBlowFish p = new FBlowFish();
            p.claveLocal = key;
            return p._DecodificaByteArray(entrada);
        }

        public static byte[] DecodificaByteArray(byte[] entrada)
        {
            FBlowFish p = new FBlowFish();
            return p._DecodificaByteArray(entrada);
        }



        public static string CodificaString(string entrada)
        {
            FBlowFish p = new FBlowFish();
            return p._CodificaString(entrada);
        }

        public static string DecodificaString(string entrada)
        {
            FBlowFish p = new FBlowFish();
            return p._DecodificaString(entrada);
        }


        private byte[] _GetClave()
        {
            return Clave;
        }

        private void _SetClave(byte[] cl)
        {
            Clave = cl;
        }

        private byte[] _CodificaByteArray(byte[] entrada)
        {
            Blowfish _b = new Blowfish(claveLocal ?? Clave);
            // dif is always between 1 and numerominimo, so at least one byte is added: 13 bytes
            // give dif 3 and size 16, and 16 bytes give dif 8 and size 24.
            int dif = numerominimo - (entrada.Length % numerominimo);
            int size = entrada.Length + dif;

            byte[] aux = new byte[size];
            entrada.CopyTo(aux, 0);
            // The last byte records the pad length so decoding can strip it; the other pad bytes
            // stay zero.
            aux[aux.Length - 1] = (byte)dif;

            byte[] b = new byte[size];
            _b.Encrypt(aux, b, 0, 0, size);

            return b;
        }

        private byte[] _DecodificaByteArray(byte[] entrada)
        {
            Blowfish _b = new Blowfish(claveLocal ?? Clave);

            byte[] s = new byte[entrada.Length];
            _b.Decrypt(entrada, s, 0, 0, entrada.Length);

            // Reads the pad length written by encoding and keeps only the bytes before the
            // padding.
            int dif = s[s.Length - 1];

            byte[] rs = new byte[entrada.Length - dif];

            for (int x = 0; x < rs.Length; x++)
            {
                rs[x] = s[x];
            }

            return rs;
        }

        private string _CodificaString(string entrada)
        {
            byte[] entr = enc.GetBytes(entrada);
            byte[] sali = _CodificaByteArray(entr);

            return Convert.ToBase64String(sali);
        }

        private string _DecodificaString(string entrada)
        {
            // Expects Base64 text as produced by CodificaString with the same key.
            byte[] entr = Convert.FromBase64String(entrada);
            byte[] sali = _DecodificaByteArray(entr);

            return enc.GetString(sali, 0, sali.Length);
        }
    }
}
