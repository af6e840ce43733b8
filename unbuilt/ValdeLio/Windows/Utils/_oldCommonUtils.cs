/*
 * Windows helpers. ImageHelper converts between WPF image types and System.Drawing images or byte
 * arrays, renders UI elements and video frames to encoded bytes, and shrinks JPEG output toward a
 * byte budget. ProcessHelper starts, finds and kills processes and manages a per-user Run registry
 * value pointing at the entry assembly. ThreadHelper defers or offloads actions, and Email sends
 * mail over SMTP. None of the helpers share state; only Email keeps fields, which its first Send
 * reads.
 */
using System;
using System.Linq;
using System.Text;

using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Net;


using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace ValdeLio.Windows.Utils
{
    #region Clases Ayuda
    public class ImageHelper
    {

        /// <summary>
        /// Builds a JPEG encoder at the given quality and hands it to the overload that takes the
        /// element's current RenderSize.
        /// </summary>
        public static byte[] GetUIElementScreenShot(UIElement source, double scale, int quality)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = quality;
            return GetUIElementScreenShot(source, scale, quality, encoder);
        }

        /// <summary>
        /// height and width replace the element's RenderSize and go to the main overload in the
        /// order it expects.
        /// </summary>
        public static byte[] GetUIElementScreenShot(UIElement source, double scale, int quality, int height, int width)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = quality;
            return GetUIElementScreenShot(source, scale, encoder, height, width);
        }

        /// <summary>
        /// quality is unused here because benc already carries its own settings; the size comes
        /// from the element's last layout.
        /// </summary>
        public static byte[] GetUIElementScreenShot(UIElement source, double scale, int quality, BitmapEncoder benc)
        {
            double actualHeight = source.RenderSize.Height;
            double actualWidth = source.RenderSize.Width;
            return GetUIElementScreenShot(source, scale, benc, actualHeight, actualWidth);
        }

        /// <summary>
        /// Measure and Arrange lay out the element at the given size even if it is not on screen.
        /// The bitmap is that size times scale, truncated, at 96 DPI: 300x200 at scale 0.5 gives
        /// 150x100. A BitmapEncoder can be saved only once, so each call needs a fresh encoder.
        /// </summary>
        public static byte[] GetUIElementScreenShot(UIElement source, double scale, BitmapEncoder benc, double actualHeight, double actualWidth)
        {
            System.Windows.Size sz = new System.Windows.Size(actualWidth, actualHeight);
            source.Measure(sz);
            source.Arrange(new Rect(sz));

            double renderHeight = actualHeight * scale;
            double renderWidth = actualWidth * scale;

            RenderTargetBitmap renderTarget = new RenderTargetBitmap((Int32)renderWidth,
                                                                     (Int32)renderHeight,
                                                                     96,
                                                                     96,
                                                                     PixelFormats.Pbgra32);
            VisualBrush sourceBrush = new VisualBrush(source);
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            using (drawingContext)
            {
                // Scaling the drawing maps element units onto the smaller or larger bitmap, so the
                // brush fills it exactly.
                drawingContext.PushTransform(new ScaleTransform(scale, scale));
                drawingContext.DrawRectangle(sourceBrush, null, new Rect(new System.Windows.Point(0, 0), new System.Windows.Point(actualWidth, actualHeight)));
            }
            renderTarget.Render(drawingVisual);

            benc.Frames.Add(BitmapFrame.Create(renderTarget));
            byte[] returnbytes;
            using (var stream = new MemoryStream())
            {
                benc.Save(stream);
                returnbytes = stream.ToArray();
            }
            return returnbytes;
        }

        public static BitmapImage CreateBitmapImage(String path, int PreferredWidth = 0)
        {
            return CreateBitmapImage(new Uri(path, UriKind.RelativeOrAbsolute), PreferredWidth);
        }

        /// <summary>
        /// OnLoad reads the whole image during EndInit, so the source is not held open afterwards.
        /// A PreferredWidth above zero decodes at that width, with the height following the aspect
        /// ratio; zero or less keeps the full size.
        /// </summary>
        public static BitmapImage CreateBitmapImage(Uri Source, int PreferredWidth = 0)
        {
            BitmapImage myBitmapImage = new BitmapImage();

            // BitmapImage.UriSource must be in a BeginInit/EndInit block.
            myBitmapImage.BeginInit();
            if (PreferredWidth > 0)
            {
                myBitmapImage.DecodePixelWidth = PreferredWidth;
            }
            myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            myBitmapImage.UriSource = Source;
            myBitmapImage.EndInit();

            return myBitmapImage;


        }

        /// <summary>
        /// Always decodes at 200 pixels wide; null bytes, or bytes that fail to decode, return
        /// null.
        /// </summary>
        public static BitmapImage CreateBitmapImage(byte[] byteVal)
        {
            if (byteVal == null)
                return null;
            try
            {
                MemoryStream stream = new MemoryStream(byteVal);
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = stream;
                image.DecodePixelWidth = 200;
                image.EndInit();
                return image;
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return null;
            }

        }

        /// <summary>
        /// Round-trips through PNG in memory. Freeze makes the result read-only and usable from
        /// other threads.
        /// </summary>
        public static BitmapImage CreateBitmapImage(Bitmap b)
        {
            MemoryStream m = new MemoryStream();
            b.Save(m, System.Drawing.Imaging.ImageFormat.Png);
            m.Position = 0;

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = m;
            bi.EndInit();

            bi.Freeze();
            return bi;
        }
        /// <summary>
        /// Convert Bitmap into WPF image source
        /// </summary>
        /// <param name="source">Bitmap to convert</param>
        /// <returns>Converted System.Windows.Media.ImageSource, ready to be used by any WPF Controlled</returns>
        public static BitmapSource ConvertBitmap(System.Drawing.Bitmap source)
        {
            // GetHbitmap creates a GDI handle owned by the caller. The finally block deletes it
            // after WPF has copied the pixels, even when the conversion throws.
            IntPtr hBitmap = source.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                               hBitmap,
                               IntPtr.Zero,
                               Int32Rect.Empty,
                               BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);


        /// <summary>
        /// Encodes to BMP unless an encoder is given, which must be unused because it is saved once
        /// here. The result is copied into a new Bitmap so it stays valid after the stream-backed
        /// bitmap and the stream are disposed.
        /// </summary>
        public static Bitmap BitmapFromSource(BitmapSource bitmapsource, BitmapEncoder enc = null)
        {
            Bitmap bitmap;
            using (MemoryStream outStream = new MemoryStream())
            {
                if (enc == null)
                    enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                using (System.Drawing.Bitmap streamBitmap = new System.Drawing.Bitmap(outStream))
                {
                    bitmap = new System.Drawing.Bitmap(streamBitmap);
                }
            }
            return bitmap;
        }



        /// <summary>
        /// All four overloads meet here: bytes, path or stream become a System.Drawing.Bitmap,
        /// which the Image overload re-encodes as PNG into a frozen BitmapImage.
        /// </summary>
        public static ImageSource GetISfromMemoryStream(byte[] b)
        {
            return GetISfromMemoryStream(new MemoryStream(b));
        }

        public static ImageSource GetISfromMemoryStream(System.Drawing.Image b)
        {
            MemoryStream m = new MemoryStream();
            b.Save(m, System.Drawing.Imaging.ImageFormat.Png);
            m.Position = 0;

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = m;
            bi.EndInit();

            bi.Freeze();
            return bi;
        }

        public static ImageSource GetISfromMemoryStream(MemoryStream mem)
        {

            // An empty stream returns null instead of being decoded.
            if (mem.Length > 0)
            {
                using (Bitmap i = new Bitmap(mem))
                {
                    return GetISfromMemoryStream(i);
                }
            }
            else
                return null;

        }

        public static ImageSource GetISfromMemoryStream(string path)
        {
            return GetISfromMemoryStream(new MemoryStream(System.IO.File.ReadAllBytes(path)));

        }

        /// <summary>
        /// Returns PNG bytes. ToArray still works after Close on a MemoryStream.
        /// </summary>
        public static byte[] ImageToByteArray(System.Drawing.Image img)
        {
            byte[] byteArray = new byte[0];
            using (MemoryStream stream = new MemoryStream())
            {
                img.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Close();

                byteArray = stream.ToArray();
            }
            return byteArray;
        }


        public static bool ImageComparison(string firstImage, string secondImage)
        {
            using (Bitmap first = new Bitmap(firstImage))
            using (Bitmap second = new Bitmap(secondImage))
            {
                return ImageComparison(first, second);
            }
        }

        /// <summary>
        /// Compares the two images by the Base64 text of their PNG encodings.
        /// </summary>
        public static bool ImageComparison(Bitmap firstImage, Bitmap secondImage)
        {

            MemoryStream ms = new MemoryStream();
            firstImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            string hash1 = Convert.ToBase64String(ms.ToArray());

            ms.Position = 0;
            secondImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            string hash2 = Convert.ToBase64String(ms.ToArray());

            if (hash1.Equals(hash2))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the file read-only, shares reads, and skips full image-data validation. The source
        /// image is disposed once the thumbnail has been taken from it.
        /// </summary>
        public static Image getThumbnail(String file, int resolution)
        {
            Image thumbnail = null;
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true))
            using (Image image = Image.FromStream(fs, false, false))
            {
                thumbnail = getThumbnail(image, resolution);

            }
            return thumbnail;
        }

        /// <summary>
        /// The width becomes resolution and the height keeps the ratio: 800x600 at resolution 200
        /// gives ratio 0.25 and 200x150. Any exception returns null.
        /// </summary>
        public static Image getThumbnail(Image image, int resolution)
        {
            try
            {
                double ratio = (double)resolution / image.Width;
                int newHeight = (int)(ratio * image.Height);
                return image.GetThumbnailImage(resolution, newHeight, new Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero);

            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Returning false tells GetThumbnailImage never to abort.
        /// </summary>
        public static bool ThumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// Searches the scale percentage by halving steps until the JPEG size is close to the
        /// target. Trace: starting at 100, the first step is 50, so the image is tried at 50%; if
        /// still too large, 25 is subtracted (25%); if then too small, 12.5 is added (37.5%). If
        /// the image already fits, the input itself is returned; otherwise a new image the caller
        /// owns is returned.
        /// </summary>
        public static Image ScaleDownToKb(Image img, long targetKilobytes, long quality)
        {
            float scalingFactor = 100;
            float scalingFactorCoeficient = 100;
            int direccion = -1;
            long previousSize = 0;

            int max_iterations = 0;
            int heigth = img.Height;
            int width = img.Width;

            // 250000 is only the buffer's starting capacity, not a limit.
            long currentSize = GetImageFileSizeBytes(img, 250000, quality);
            if (currentSize < targetKilobytes * 1024)
                return img; // no need to scale
            while (true)
            {
                max_iterations++;
                scalingFactorCoeficient = scalingFactorCoeficient / 2;
                scalingFactor = scalingFactor + (scalingFactorCoeficient * direccion);
                float targetImageHeight = (float)((heigth * scalingFactor / 100f));
                float targetImageWidth = (float)((width * scalingFactor / 100f));

                Image ii = ScaleImage(img, (int)targetImageWidth, (int)targetImageHeight);
                currentSize = GetImageFileSizeBytes(ii, 50000, quality);

                long lTargetKilobytes = targetKilobytes * 1024;

                // Stops when the size is within 10% of the target (100 KB means 102400 bytes, so
                // roughly 92,160 to 112,640), when it matches the previous size, or on the 16th
                // attempt.
                if (((Math.Abs(lTargetKilobytes - currentSize) / (double)lTargetKilobytes) < 0.1) || currentSize == previousSize || max_iterations > 15)
                {

                    return ii;
                }
                // Rejected candidates are disposed, so only the returned image survives.
                ii.Dispose();

                if (currentSize > targetKilobytes * 1024)
                {

                    direccion = -1;

                }
                else
                {

                    direccion = 1;
                }
                previousSize = currentSize;
            }
        }

        /// <summary>
        /// Measures size by encoding into memory; estimatedSize only presizes the stream.
        /// </summary>
        public static long GetImageFileSizeBytes(Image image, int estimatedSize, long quality)
        {
            long currentSize;
            using (MemoryStream msTarget = new MemoryStream(estimatedSize))
            {
                SaveJpeg(image, msTarget, quality);
                currentSize = msTarget.Length;
            }
            return currentSize;
        }

        /// <summary>
        /// The casts need image to really be a Bitmap, or they throw InvalidCastException.
        /// </summary>
        public static void SaveJpeg(Image image, MemoryStream ms, long quality)
        {
            ((Image)(Bitmap)image).Save(ms, FindEncoder(System.Drawing.Imaging.ImageFormat.Jpeg), GetEncoderParams(quality));
        }


        public static void SaveJpeg(Image image, string filename, long quality)
        {
            ((Image)(Bitmap)image).Save(filename, FindEncoder(System.Drawing.Imaging.ImageFormat.Jpeg), GetEncoderParams(quality));
        }


        /// <summary>
        /// Returns the first installed encoder whose FormatID matches the format's GUID, or null if
        /// there is none.
        /// </summary>
        public static System.Drawing.Imaging.ImageCodecInfo FindEncoder(System.Drawing.Imaging.ImageFormat format)
        {
            if (format == null) throw new ArgumentNullException("format");
            System.Drawing.Imaging.ImageCodecInfo[] encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            foreach (System.Drawing.Imaging.ImageCodecInfo encoder in encoders)
            {
                if (encoder.FormatID.Equals(format.Guid))
                {
                    return encoder;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a single Quality parameter with the long overload that GDI+ expects for JPEG
        /// quality.
        /// </summary>
        public static System.Drawing.Imaging.EncoderParameters GetEncoderParams(long quality)
        {
            System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.Quality;
            System.Drawing.Imaging.EncoderParameters ep = new System.Drawing.Imaging.EncoderParameters(1);
            System.Drawing.Imaging.EncoderParameter eqp = new System.Drawing.Imaging.EncoderParameter(enc, quality);
            ep.Param[0] = eqp;
            return ep;
        }

        /// <summary>
        /// Stretches the whole source into outW x outH with bicubic interpolation, keeping the
        /// pixel format and DPI. The aspect ratio holds only if the caller passes proportional
        /// sizes, and Graphics.FromImage cannot draw onto indexed pixel formats.
        /// </summary>
        public static Image ScaleImage(Image img, int outW, int outH)
        {
            Bitmap bmp = new Bitmap(outW, outH, img.PixelFormat);
            bmp.SetResolution(img.HorizontalResolution, img.VerticalResolution);
            Graphics g = Graphics.FromImage(bmp);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(img, new Rectangle(0, 0, outW, outH), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
            g.Dispose();

            return (Image)bmp;
        }

        /// <summary>
        /// Draws the player's current frame into a fixed 120x90 bitmap and returns a frozen copy,
        /// usable from other threads.
        /// </summary>
        public static BitmapFrame getFramefromMediaPlayer(MediaPlayer player)
        {
            var renderTargetBitmap = new RenderTargetBitmap(120, 90, 96d, 96d, PixelFormats.Pbgra32);
            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
                drawingContext.DrawVideo(player, new System.Windows.Rect(0, 0, 120, 90));
            renderTargetBitmap.Render(drawingVisual);

            var nd = player.NaturalDuration;
            int duration = 0;
            if (nd.HasTimeSpan)
            {
                duration = (int)nd.TimeSpan.TotalSeconds;
            }

            return BitmapFrame.Create(renderTargetBitmap).GetCurrentValueAsFrozen() as BitmapFrame;
        }

        /// <summary>
        /// Opens the media muted, with scrubbing on so that seeking while paused renders a frame.
        /// The thread then blocks for waitTime seconds so loading and seeking can finish before
        /// capture. The frame is JPEG-encoded, and the returned stream sits at its end, so it must
        /// be rewound before reading.
        /// </summary>
        public static MemoryStream ImportMedia(String mediaFile, int waitTime, System.TimeSpan position)
        {
            var mediaPlayer = new MediaPlayer { Volume = 0, ScrubbingEnabled = true };
            mediaPlayer.Open(new Uri(mediaFile));
            mediaPlayer.Pause();
            mediaPlayer.Position = position;

            System.Threading.Thread.Sleep(waitTime * 1000);

            BitmapFrame frame = getFramefromMediaPlayer(mediaPlayer);

            mediaPlayer.Close();

            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(frame);

            MemoryStream strm = new System.IO.MemoryStream();
            encoder.Save(strm);

            mediaPlayer.Close();
            return strm;

        }

    }

    public class ProcessHelper
    {

        /// <summary>
        /// Arguments are joined with single spaces and not quoted, so an argument containing spaces
        /// arrives split. The shell launches the file with its own folder as the working directory.
        /// </summary>
        public static void ExecuteProcess(string file, params string[] arguments)
        {



            Process p = new Process();
            p.StartInfo.FileName = file;
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.WorkingDirectory = Path.GetDirectoryName(file);
            p.StartInfo.Arguments = string.Join(" ", arguments);
            p.Start();

        }

        /// <summary>
        /// Kills only the first process whose name and executable path both match.
        /// </summary>
        public static void KillProcess(string processname, string exepath)
        {

            Process p = isRunning(processname, exepath);
            if (p != null)
            {
                p.Kill();
            }

        }

        /// <summary>
        /// Matches by name first, then by the full path of the main module, ignoring case; exepath
        /// must be a full path. Processes whose module cannot be read are skipped by the empty
        /// catch.
        /// </summary>
        public static Process isRunning(string name, string exepath)
        {
            foreach (Process p in Process.GetProcessesByName(name))
            {
                try
                {
                    string path = Path.GetFullPath(p.MainModule.FileName);
                    if (String.Compare(exepath, path, true) == 0)
                    {
                        return p;
                    }
                }
                catch (Exception ex) { }
            }
            return null;
        }

        /// <summary>
        /// Turns the entry assembly's CodeBase URI into a local file path.
        /// </summary>
        public static string getCurrentExeFile()
        {
            return new Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath;
        }

        public static string getCurrentProcessName()
        {
            Process p = Process.GetCurrentProcess();
            return p.ProcessName;

        }

        /// <summary>
        /// Writes a per-user Run value named nombre holding the quoted executable path, but only if
        /// no value already holds that exact quoted path.
        /// </summary>
        public static void RunatStartupRegistry(string nombre)
        {

            if (isRunningatStartupRegistry() == null)
            {

                string currentProcess = new Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath;
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                rk.SetValue(nombre, "\"" + currentProcess + "\"");
                rk.Close();
            }

        }

        /// <summary>
        /// Deletes whichever value isRunningatStartupRegistry finds, whatever its name.
        /// </summary>
        public static void RemoveRunatStartupfromRegistry()
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            string registro = isRunningatStartupRegistry();
            if (registro != null)
            {
                rk.DeleteValue(registro);
            }
            rk.Close();
        }

        /// <summary>
        /// Returns the name of the first Run value equal to the quoted current executable path, or
        /// null. The match is exact, so only entries written in RunatStartupRegistry's quoted form
        /// are found.
        /// </summary>
        public static string isRunningatStartupRegistry()
        {
            string registryEntry = null;
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            string currentProcess = new Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath;
            foreach (string nam in rk.GetValueNames())
            {
                if (rk.GetValue(nam).Equals("\"" + currentProcess + "\""))
                {
                    rk.Close();
                    return nam;
                }
            }
            rk.Close();

            return registryEntry;

        }


    }

    public class ThreadHelper
    {
        /// <summary>
        /// A pool thread sleeps for the delay, then Task.Run starts a on another pool thread, so a
        /// never runs on the caller's thread.
        /// </summary>
        public static void DelayedExecution(Action a, int miliseconds)
        {
            ThreadPool.QueueUserWorkItem(o => { Thread.Sleep(miliseconds); Task.Run(a); });
        }

        /// <summary>
        /// The new thread is a foreground thread by default, so it keeps the process alive until a
        /// finishes.
        /// </summary>
        public static Thread ExecuteinThread(Action a)
        {
            Thread myThread = new Thread(new ThreadStart(a));
            myThread.Start();
            return myThread;

        }

    }

    #endregion

}

namespace ValdeLio.Windows.Utils.Net
{
    public class Email
    {
        /// <summary>
        /// Default SMTP host for the single-recipient Send.
        /// </summary>
        public string SMTPHost = "smtp-mail.outlook.com";
        // The mail account is set by the caller.
        public string user;
        public string pass;

        /// <summary>
        /// Connects on port 587 with SSL enabled and authenticates with user and pass; the trimmed
        /// user is also the sender address. Errors are printed and rethrown, and the client is
        /// disposed in finally either way.
        /// </summary>
        public void Send(string destino, string asunto, string cuerpo)
        {
            SmtpClient client = new SmtpClient(SMTPHost);
            client.Port = 587;
            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            client.UseDefaultCredentials = false;
            NetworkCredential smptCredential = new NetworkCredential(user, pass);
            client.EnableSsl = true;
            client.Credentials = smptCredential;
            try
            {
                using (MailMessage mm = new MailMessage(user.Trim(), destino.Trim()))
                {
                    mm.Subject = asunto;
                    mm.Body = cuerpo;
                    client.Send(mm);
                }

            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.Message);
                throw ex;
            }
            finally
            {
                client.Dispose();
            }


        }

        /// <summary>
        /// Sends to every address in destino through smtpserver on the client's default port, using
        /// the current Windows credentials instead of user and pass.
        /// </summary>
        public void Send(string origen, string[] destino, string asunto, string cuerpo, string smtpserver)
        {

            MailMessage email = new MailMessage();
            // set the addresses

            foreach (string d in destino)
            {
                email.To.Add(d);
            }
            email.Subject = asunto;
            email.From = new MailAddress(origen);
            email.Body = cuerpo;

            // send the e-mail message via the specified SMTP server
            SmtpClient smtpMail = new SmtpClient(smtpserver);
            smtpMail.UseDefaultCredentials = true;
            smtpMail.Send(email);
        }


    }
}
