using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace GreetingCardMaker.Utils
{
    /// <summary>
    /// Moves pictures between WPF and System.Drawing, and lays one picture over another.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>The format a picture passes through on its way to System.Drawing.</summary>
        public enum ImageType
        {
            Bitmap,
            PNG
        }

        public static Bitmap BitmapSourceToBitmap(BitmapSource source, ImageType type)
        {
            BitmapEncoder encoder = type == ImageType.PNG ? (BitmapEncoder)new PngBitmapEncoder() : new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            var stream = new MemoryStream();
            encoder.Save(stream);
            return new Bitmap(stream);
        }

        public static BitmapSource BitmapToBitmapSource(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }

        public static Bitmap SetBitmapResolution(Bitmap bitmap, float dpiX, float dpiY)
        {
            bitmap.SetResolution(dpiX, dpiY);
            return bitmap;
        }

        /// <summary>The second picture drawn in the middle of the first, at its own size.</summary>
        public static Bitmap Superimpose(Bitmap background, Bitmap overlay)
        {
            var result = new Bitmap(background);
            result.SetResolution(background.HorizontalResolution, background.VerticalResolution);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.DrawImage(overlay, (result.Width - overlay.Width) / 2, (result.Height - overlay.Height) / 2);
            }
            return result;
        }
    }
}
