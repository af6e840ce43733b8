using System;
using System.IO;

namespace Telvatia.Windows.Utils.Serialization
{

    public class FrameStreamReader : MemoryStream
    {
        public FrameReceivedEventHandler OnFrameReceived;
        public EndStreamEventHandler OnEndStream;
        public bool Active = false;
        public FrameStreamReader()
        {
        }

        public FrameStreamReader(Stream s)
        {
            readInputStream(s);
        }

        byte[] ReadInfoFrame(Stream sr)
        {
            return ReadDataFrame(sr, 5);
        }

        byte[] ReadDataFrame(Stream sr, int lon)
        {
            byte[] buffy = new byte[lon];
            int leidos = 0;
            while (leidos < lon)
            {
                leidos += sr.Read(buffy, leidos, buffy.Length - leidos);
            }

            return buffy;
        }

        public bool readInputStream(Stream sr)
        {
            Active = true;
            while (Active)
            {
                byte[] buffy = ReadInfoFrame(sr);
                int lon = BitConverter.ToInt32(buffy, 1);
                switch (buffy[0])
                {
                    case FrameStreamWriter.STARTSTREAM:
                        break;

                    case FrameStreamWriter.STARTFRAME:
                        break;

                    case FrameStreamWriter.DATAFRAME:
                        byte[] bytes = ReadDataFrame(sr, lon);
                        Write(bytes, 0, bytes.Length);
                        break;

                    case FrameStreamWriter.ENDFRAME:
                        OnFrameReceived?.Invoke(this.ToArray());
                        break;

                    case FrameStreamWriter.CLOSESTREAM:
                        Active = false;
                        break;

                    default:
                        break;
                }
            }
            return true;
        }
    }
}
