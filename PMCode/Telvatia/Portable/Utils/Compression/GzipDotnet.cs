using System;
using System.IO;
using Ionic.Zlib;

namespace Telvatia.Portable.Utils.Compression
{
    public class GzipDotnet
    {
        public static byte[] Comprimir(byte[] data)
        {
            var sr = new MemoryStream(data);
            MemoryStream output = new MemoryStream();
            try
            {
                Compress(sr, output);
            }
            catch (System.Exception)
            {
                throw new System.Exception("Error Compressing");
            }
            return (output.ToArray());
        }


        public static byte[] Descomprimir(byte[] data)
        {
            var sr = new MemoryStream(data);
            MemoryStream output = new MemoryStream();
            try
            {
                Decompress(sr, output);
            }
            catch (System.Exception ex)
            {
                string ms = ex.Message;
                throw new System.Exception("Error Decompressing", ex);
            }

            return output.ToArray();
        }




        private static void Decompress(Stream source, Stream destination)
        {
            using (GZipStream decompressionStream = new GZipStream(source, CompressionMode.Decompress))
            {
                Pump(decompressionStream, destination);
            }
        }

        private static void Compress(Stream source, Stream destination)
        {
            using (GZipStream compressionStream = new GZipStream(destination, CompressionMode.Compress))
            {
                Pump(source, compressionStream);
            }
        }

        private static void Pump(Stream input, Stream output)
        {
            byte[] bytes = new byte[4096];
            int n;
            while ((n = input.Read(bytes, 0, bytes.Length)) != 0)
            {
                output.Write(bytes, 0, n);
            }
        }


    }
}
