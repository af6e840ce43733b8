/*
 * Converts between WPF and System.Drawing images, captures UI elements as encoded bytes, builds
 * thumbnails, shrinks images toward a byte size and grabs video frames. Most conversions pass
 * through an in-memory encoded stream, usually PNG. Many of them end in a frozen BitmapImage so
 * the result can be used on other threads. All the screenshot overloads lead into one method that
 * lays the element out at a given size and renders it through a scaled VisualBrush. ScaleDownToKb
 * repeatedly calls ScaleImage and GetImageFileSizeBytes, which rely on SaveJpeg, FindEncoder and
 * GetEncoderParams, to search for a scale whose JPEG size lands near the target. The video helpers
 * open a muted MediaPlayer, seek, wait, and render one small frame to JPEG.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telvatia.Utils
{
    public class ImageHelper
    {

        /// <summary>
        /// Builds a JPEG encoder at the given quality and captures the element at its current
        /// RenderSize.
        /// </summary>
        public static byte[] GetUIElementScreenShot(UIElement source, double scale, int quality)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = quality;
            return GetUIElementScreenShot(source, scale, quality, encoder);
        }

        /// <summary>
        /// Lays the element out and renders it at the caller's height and width instead of its
        /// RenderSize; scale still multiplies both.
        /// </summary>
        public static byte[] GetUIElementScreenShot(UIElement source, double scale, int quality, int height, int width)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = quality;
            return GetUIElementScreenShot(source, scale, encoder, height, width);
        }

        /// <summary>
        /// Uses the element's current RenderSize; quality is not applied here, so the passed
        /// encoder's own settings decide the output.
        /// </summary>
        public static byte[] GetUIElementScreenShot(UIElement source, double scale, int quality, BitmapEncoder benc)
        {
            double actualHeight = source.RenderSize.Height;
            double actualWidth = source.RenderSize.Width;
            return GetUIElementScreenShot(source, scale, benc, actualHeight, actualWidth);
        }

        /// <summary>
        /// Forces a layout pass at exactly the given size, then paints the element through a
        /// VisualBrush into a bitmap sized by scale. For example, a 200 by 100 element at scale 1.5
        /// yields a 300 by 150 pixel image at 96 DPI, and fractional pixel sizes are truncated.
        /// </summary>
        public static byte[] GetUIElementScreenShot(UIElement source, double scale, BitmapEncoder benc, double actualHeight, double actualWidth)
        {
            System.Windows.Size renderSize = new System.Windows.Size(actualWidth, actualHeight);
            source.Measure(renderSize);
            source.Arrange(new Rect(renderSize));
            var rtb = new RenderTargetBitmap((int)(actualWidth * scale), (int)(actualHeight * scale), 96d, 96d, PixelFormats.Pbgra32);

            VisualBrush sourceBrush = new VisualBrush(source);
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            using (drawingContext)
            {
                // The transform maps the unscaled rectangle onto the scaled bitmap, so it must be
                // pushed before the rectangle is drawn.
                drawingContext.PushTransform(new ScaleTransform(scale, scale));
                drawingContext.DrawRectangle(sourceBrush, null, new Rect(new System.Windows.Point(0, 0), new System.Windows.Point(actualWidth, actualHeight)));
            }

            rtb.Render(drawingVisual);
            // The frame is appended to the caller's encoder, so each capture needs a fresh
            // encoder.
            benc.Frames.Add(BitmapFrame.Create(rtb));
            byte[] res = null;
            using (MemoryStream stream = new MemoryStream())
            {
                benc.Save(stream);
                res = stream.ToArray();
            }
            return res;
        }

        /// <summary>
        /// Accepts relative or absolute paths; a PreferredWidth of zero or less keeps the full
        /// decoded width.
        /// </summary>
        public static BitmapImage CreateBitmapImage(string path, int PreferredWidth = 0)
        {
            return CreateBitmapImage(new Uri(path, UriKind.RelativeOrAbsolute), PreferredWidth);
        }

        public static BitmapImage CreateBitmapImage(Uri Source, int PreferredWidth = 0)
        {
            BitmapImage myBitmapImage = new BitmapImage();
            myBitmapImage.BeginInit();
            if (PreferredWidth > 0)
                myBitmapImage.DecodePixelWidth = PreferredWidth;
            // OnLoad decodes the whole image during EndInit, so the source is not needed
            // afterwards.
            myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            myBitmapImage.UriSource = Source;
            myBitmapImage.EndInit();

            return myBitmapImage;
        }

        /// <summary>
        /// Decodes at a fixed width of 200 pixels, with the height following the aspect ratio; null
        /// input or any decode failure returns null instead of throwing.
        /// </summary>
        public static BitmapImage CreateBitmapImage(byte[] byteVal)
        {
            if (byteVal != null)
            {
                try
                {
                    System.IO.MemoryStream mem = new System.IO.MemoryStream(byteVal);

                    BitmapImage myBitmapImage = new BitmapImage();
                    myBitmapImage.BeginInit();
                    myBitmapImage.StreamSource = mem;
                    myBitmapImage.DecodePixelWidth = 200;
                    myBitmapImage.EndInit();
                    return myBitmapImage;
                }
                catch(Exception e)
                {
                    string m = e.Message;
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Round-trips through PNG, which keeps transparency, and rewinds the stream so WPF reads
        /// it from the start.
        /// </summary>
        public static BitmapImage CreateBitmapImage(Bitmap b)
        {
            MemoryStream MyMemoryStream = new MemoryStream();
            b.Save(MyMemoryStream, ImageFormat.Png);
            MyMemoryStream.Position = 0;

            BitmapImage MyBitmapImage = new BitmapImage();
            MyBitmapImage.BeginInit();
            MyBitmapImage.StreamSource = MyMemoryStream;
            MyBitmapImage.EndInit();
            // Freezing makes the image read-only and usable from threads other than the one that
            // created it.
            MyBitmapImage.Freeze();

            return MyBitmapImage;
        }

        /// <summary>
        /// Converts System.Drawing.Bitmap to System.Windows.Media.ImageSource.
        /// </summary>
        /// <param name="source">The source bitmap.</param>
        /// <returns></returns>
        public static BitmapSource ConvertBitmap(System.Drawing.Bitmap source)
        {
            // Goes through a GDI bitmap handle and copies the whole image with no resizing.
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

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Encodes the WPF image, as BMP by default, and decodes the bytes back with
        /// System.Drawing; a supplied encoder receives the frame, so pass a fresh one.
        /// </summary>
        public static Bitmap BitmapFromSource(BitmapSource bitmapsource, BitmapEncoder enc = null)
        {
            Bitmap bitmap;
            using (MemoryStream outStream = new MemoryStream())
            {
                // from System.Media.BitmapImage to System.Drawing.Bitmap 
                if (enc == null)
                    enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                using (System.Drawing.Bitmap decoded = new System.Drawing.Bitmap(outStream))
                    bitmap = new System.Drawing.Bitmap(decoded);
            }
            return bitmap;
        }

        /// <summary>
        /// Every overload ends in the Image overload: bytes or a file become a System.Drawing
        /// bitmap, which is re-encoded as PNG into a frozen BitmapImage.
        /// </summary>
        public static ImageSource GetISfromMemoryStream(byte[] b) => GetISfromMemoryStream(new System.IO.MemoryStream(b));
        public static ImageSource GetISfromMemoryStream(Image b)
        {
            MemoryStream MyMemoryStream = new MemoryStream();
            b.Save(MyMemoryStream, ImageFormat.Png);
            MyMemoryStream.Position = 0;

            BitmapImage MyBitmapImage = new BitmapImage();
            MyBitmapImage.BeginInit();
            MyBitmapImage.StreamSource = MyMemoryStream;
            MyBitmapImage.EndInit();
            MyBitmapImage.Freeze();

            return MyBitmapImage;
        }
        public static ImageSource GetISfromMemoryStream(MemoryStream mem)
        {
            // An empty stream returns null instead of reaching the Bitmap constructor.
            if (mem.Length > 0)
            {
                using (var t = new System.Drawing.Bitmap(mem))
                    return (GetISfromMemoryStream(t));
            }
            return (null);
        }
        /// <summary>
        /// Reads the whole file into memory first, so the returned image does not hold the file
        /// open.
        /// </summary>
        public static ImageSource GetISfromMemoryStream(string path) => GetISfromMemoryStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(path)));



        /// <summary>
        /// Returns the image encoded as PNG; MemoryStream.ToArray still returns the data after the
        /// stream is closed.
        /// </summary>
        public static byte[] ImageToByteArray(System.Drawing.Image img)
        {
            byte[] b = new byte[0];
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Close();
                b = ms.ToArray();
            }
            return b;
        }

        public static bool ImageComparison(string firstImage, string secondImage)
        {
            using (Bitmap first = new Bitmap(firstImage))
            using (Bitmap second = new Bitmap(secondImage))
                return ImageComparison(first, second);
        }
        /// <summary>
        /// Returns true only when both images encode to the same PNG bytes, compared as Base64
        /// text, so pixels are never compared one by one.
        /// </summary>
        public static bool ImageComparison(Bitmap firstImage, Bitmap secondImage)
        {
            bool comparisonResult = false;
            MemoryStream memoryStream = new MemoryStream();

            // Save to memory using the Png format
            firstImage.Save(memoryStream, ImageFormat.Png);

            // read to end
            byte[] bmpBytes = memoryStream.ToArray();

            string bmp1 = Convert.ToBase64String(bmpBytes);

            // rewind
            memoryStream.Position = 0;
            secondImage.Save(memoryStream, ImageFormat.Png);
            byte[] bmpBytes2 = memoryStream.ToArray();
            string bmp2 = Convert.ToBase64String(bmpBytes2);

            // compare string.
            if (bmp1.Equals(bmp2))
            {
                comparisonResult = true;
            }
            return comparisonResult;
        }

        #region Thumbnails
        /// <summary>
        /// Opens the file for shared reading and decodes it without embedded colour management or
        /// image validation; the thumbnail is made before the full-size image and the stream are
        /// disposed.
        /// </summary>
        public static Image getThumbnail(string file, int resolution)
        {
            Image img = null;
            using (System.IO.FileStream fs = new System.IO.FileStream(file,
                        System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read, 4096, true))
            {
                using (Image fullsizeImage = Image.FromStream(fs, false, false))
                {
                    img = ImageHelper.getThumbnail(fullsizeImage, resolution);
                }
            }
            return img;
        }
        /// <summary>
        /// Width becomes resolution and the height keeps the aspect ratio, truncated: a 1920 by
        /// 1080 image at resolution 320 gives a ratio of 1/6 and 180 rows. Any failure returns
        /// null.
        /// </summary>
        public static System.Drawing.Image getThumbnail(System.Drawing.Image b, int resolution)
        {
            try
            {
                double ratio = (double)resolution / (double)b.Width;
                int sizeY = (int)(ratio * b.Height);
                return b.GetThumbnailImage(resolution, sizeY,
                                      new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero);
            }
            catch (Exception) { return null; }
        }
        /// <summary>
        /// Abort callback required by GetThumbnailImage; returning false means thumbnail creation
        /// is never cancelled.
        /// </summary>
        public static bool ThumbnailCallback() { return false; }
        #endregion


        #region RextReader y scalear a KB
        /// <summary>
        /// currentKilobytes and currentKilobytes_old hold JPEG byte counts at the given quality,
        /// and the target in bytes is targetKilobytes times 1024. If the unscaled image is already
        /// under the target, the same instance is returned.
        /// </summary>
        public static Image ScaleDownToKb(Image img, long targetKilobytes, long quality)
        {

            float percentage = 100;
            float percentage_old = 100;
            int sign_dec = -1; //-1=decrease, 1=increase

            long currentKilobytes_old = 0;
            long currentKilobytes = 0;
            int count = 0;
            int h = img.Height;
            int w = img.Width;

            // check size without scale
            currentKilobytes = ImageHelper.GetImageFileSizeBytes(img, 250000, quality);
            if (currentKilobytes < (targetKilobytes * 1024))
            {
                return img;
            }



            // Bisects the scale: the step halves on each pass, and the scale moves down while the
            // JPEG is too large and up while it is too small. From 100 percent the tried scales
            // are 50, then 25 if still too large or 75 if too small, then 12.5 or 37.5, and so on.
            do
            {
                count++;
                percentage /= 2;
                percentage_old += (percentage * sign_dec);
                float sizeY = h * percentage_old / 100f; //This size doesn't always = size x*y
                float sizeX = w * percentage_old / 100f; //This size doesn't always = size x*y

                Image newImage = ScaleImage(img, (int)sizeX, (int)sizeY);
                currentKilobytes = ImageHelper.GetImageFileSizeBytes(newImage, 50000, quality);

                long targetBytes = targetKilobytes * 1024;
                // Stops when the size is within 10 percent of the target (for 100 KB, between
                // 92160 and 112640 bytes), when it matches the previous attempt, or on the 16th
                // pass, so the result can still be above the target.
                if ((Math.Abs(targetBytes - currentKilobytes) / (double)targetBytes < .1 || currentKilobytes == currentKilobytes_old) || count > 15)
                {
                    return newImage;
                }
                newImage.Dispose();
                if (currentKilobytes > targetKilobytes * 1024)
                    sign_dec = -1;
                else
                    sign_dec = 1;

                currentKilobytes_old = currentKilobytes;
            } while (true);




        }

        /// <summary>
        /// estimatedSize only sets the stream's initial buffer capacity; the returned length is the
        /// real JPEG size in bytes.
        /// </summary>
        public static long GetImageFileSizeBytes(Image image, int estimatedSize, long quality)
        {
            long lengthInBytes = 0;

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(estimatedSize))
            {
                SaveJpeg(image, ms, quality);
                lengthInBytes = ms.Length;
            }

            return lengthInBytes;
        }

        /// <summary>
        /// The image must really be a Bitmap, or the cast throws.
        /// </summary>
        public static void SaveJpeg(Image image, System.IO.MemoryStream ms, long quality)
        {
            ((Bitmap)image).Save(ms, ImageHelper.FindEncoder(ImageFormat.Jpeg), ImageHelper.GetEncoderParams(quality));
        }

        public static void SaveJpeg(Image image, string filename, long quality)
        {
            ((Bitmap)image).Save(filename, ImageHelper.FindEncoder(ImageFormat.Jpeg), ImageHelper.GetEncoderParams(quality));
        }

        /// <summary>
        /// Picks the first installed encoder whose FormatID equals the format's Guid, and returns
        /// null when GDI+ has no encoder for that format.
        /// </summary>
        public static ImageCodecInfo FindEncoder(ImageFormat format)
        {
            if (format == null)
                throw new ArgumentNullException("format");

            foreach (ImageCodecInfo info in ImageCodecInfo.GetImageEncoders())
            {
                if (info.FormatID.Equals(format.Guid))
                {
                    return info;
                }
            }

            return null;
        }

        /// <summary>
        /// Holds a single JPEG quality parameter; quality is a long so the matching
        /// EncoderParameter constructor is chosen.
        /// </summary>
        public static EncoderParameters GetEncoderParams(long quality)
        {
            EncoderParameters parameters = new EncoderParameters(1);
            EncoderParameter encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            parameters.Param[0] = encoderParameter;
            return parameters;
        }

        /// <summary>
        /// Creates a bitmap of exactly the output size with the source's pixel format (32bpp ARGB
        /// for indexed sources) and DPI, then stretches the whole source into it with bicubic
        /// interpolation; the aspect ratio is whatever outW and outH give.
        /// </summary>
        public static Image ScaleImage(Image img, int outW, int outH)
        {

            Bitmap outImg = new System.Drawing.Bitmap(outW, outH,
                (img.PixelFormat & System.Drawing.Imaging.PixelFormat.Indexed) != 0
                    ? System.Drawing.Imaging.PixelFormat.Format32bppArgb
                    : img.PixelFormat);
            outImg.SetResolution(img.HorizontalResolution, img.VerticalResolution);

            Graphics g = Graphics.FromImage(outImg);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(
                img,
                new Rectangle(0, 0, outW, outH),
                new Rectangle(0, 0, img.Width, img.Height),
                GraphicsUnit.Pixel);
            g.Dispose();
            return (outImg);
        }

        #endregion

        #region Frame

        /// <summary>
        /// Draws whatever frame the player currently shows into a 120 by 90 bitmap at 96 DPI and
        /// returns a frozen copy that can leave the calling thread.
        /// </summary>
        public static BitmapFrame getFramefromMediaPlayer(MediaPlayer player)
        {
            RenderTargetBitmap rtb = new RenderTargetBitmap(120, 90, 96d, 96d, PixelFormats.Pbgra32);
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                dc.DrawVideo(player, new System.Windows.Rect(0, 0, 120, 90));
            }
            rtb.Render(dv);

            Duration duration = player.NaturalDuration;
            int DurationInSeconds = 0;
            if (duration.HasTimeSpan)
                DurationInSeconds = (int)duration.TimeSpan.TotalSeconds;
            var r = BitmapFrame.Create(rtb).GetCurrentValueAsFrozen() as BitmapFrame;
            return r;
        }

        /// <summary>
        /// Seeks a muted, paused player to position and blocks the calling thread for waitTime
        /// seconds so the media can load and show that frame before capture; scrubbing makes a
        /// paused player render the frame at the new position.
        /// </summary>
        public static System.IO.MemoryStream ImportMedia(string mediaFile, int waitTime, TimeSpan position)
        {
            MediaPlayer player = new MediaPlayer()
            {
                Volume = 0.0,
                ScrubbingEnabled = true
            };
            player.Open(new Uri(mediaFile));
            player.Pause();
            player.Position = position;
            System.Threading.Thread.Sleep(waitTime * 1000);
            var frame = getFramefromMediaPlayer(player); // the frame is save in the memory like a thumbnail 
            player.Close();
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(frame);
            MemoryStream stream = new MemoryStream();
            // Save leaves the stream positioned at its end, so callers must rewind it before
            // reading.
            encoder.Save(stream);
            player.Close();
            return stream;


        }
        #endregion
    }
}
