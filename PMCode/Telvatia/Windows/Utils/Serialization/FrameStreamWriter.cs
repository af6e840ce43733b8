using System;
using System.IO;

namespace Telvatia.Windows.Utils.Serialization
{

    public class FrameStreamWriter
    {
        public const int longcabecera = 5;
        public const byte STARTSTREAM = 0x00;
        public const byte STARTFRAME = 0x02;
        public const byte DATAFRAME = 0x08;
        public const byte ENDFRAME = 0x20;
        public const byte CLOSESTREAM = 0xFF;
        Stream sr;


        public static MemoryStream CreateFramedStream(params byte[][] lmsg)
        {

            MemoryStream mxs = new MemoryStream();
            FrameStreamWriter fs = new FrameStreamWriter(mxs);
            fs.InfoFrame(STARTSTREAM);
            foreach (byte[] msgg in lmsg)
            {
                fs.AddFrame(msgg);
            }
            fs.InfoFrame(CLOSESTREAM);
            mxs.Position = 0;
            return mxs;

        }
        int maxvalue = 2048;
        public FrameStreamWriter(Stream _sr)
        {
            sr = _sr;

        }

        private void WriteFrame(byte[] f, int bytes)
        {
            sr.Write(f, 0, bytes);
        }

        public void InfoFrame(byte type)
        {
            WriteFrame(new byte[] { type, 0x00, 0x00, 0x00, 0x00 }, longcabecera);
        }
        public void AddFrame(Stream sr)
        {
            InfoFrame(STARTFRAME);
            byte[] temp = new byte[maxvalue + longcabecera];
            int bytes;
            while ((bytes = sr.Read(temp, longcabecera, maxvalue)) > 0)
            {
                temp[0] = DATAFRAME;
                byte[] bytesarray = BitConverter.GetBytes(bytes);
                bytesarray.CopyTo(temp, 1);
                WriteFrame(temp, bytes + longcabecera);
            }
            InfoFrame(ENDFRAME);
        }

        public void AddFrame(byte[] val)
        {
            using (MemoryStream ms = new MemoryStream(val))
            {
                AddFrame(ms);
            }
        }

    }

}
