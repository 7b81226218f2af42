/*
 * Turns image bytes and GDI+ bitmaps into WPF BitmapSource objects for display. Bytes are decoded
 * either by WPF directly or through System.Drawing. In the System.Drawing path they are stretched
 * to a fixed icon size and handed to TransForm, which builds the WPF image from a GDI bitmap
 * handle and then frees that handle. The icon methods fall back to LangResManager image resources
 * when given no bytes, and they log errors rather than throw them.
 */
namespace PhoneCleanView.Utilities
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;
    using ToolsHelper.SysLog;

    public static class ImageHelper
    {
        /// <summary>
        /// Frees the GDI bitmap handle that Bitmap.GetHbitmap creates in TransForm; without this
        /// call each conversion would keep one GDI object alive.
        /// </summary>
        [DllImport("gdi32", EntryPoint="DeleteObject")]
        public static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// Decodes the bytes with WPF and returns null for null or empty input; it also returns
        /// null, after logging, for data that fails to decode.
        /// </summary>
        public static BitmapSource ConvertBytesToBitmapSource(byte[] ImageData)
        {
            if (ImageData == null || ImageData.Length == 0)
            {
                return null;
            }
            BitmapImage image = null;
            if (ImageData != null)
            {
                image = new BitmapImage();
                image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                try
                {
                    using (MemoryStream stream = new MemoryStream(ImageData))
                    {
                        image.BeginInit();
                        // OnLoad reads the whole stream during EndInit, so the image stays usable
                        // after the using block disposes the MemoryStream.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = stream;
                        image.EndInit();
                    }
                }
                catch (Exception exception)
                {
                    image = null;
                    LogMessager.WriteInfo("ImageHelper convertBytesToBitmapSource Fail:" + exception.ToString());
                }
            }
            return image;
        }

        /// <summary>
        /// Builds a 40 by 40 icon from encoded image bytes. Empty input yields the
        /// IMG_ToolBox_App_1 resource, and any failure is logged and yields null.
        /// </summary>
        public static BitmapSource GetIconBitMapSource(byte[] IconByte)
        {
            BitmapSource source = null;
            try
            {
                if ((IconByte == null) || (IconByte.Length == 0))
                {
                    return new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_ToolBox_App_1")));
                }
                MemoryStream stream = new MemoryStream(IconByte);
                // The picture is stretched to 40 by 40 whatever its proportions, so an 80 by 40
                // source is squeezed to half its width.
                Bitmap bitmap = KiResizeImage(new Bitmap(stream), 40, 40, 0);
                stream.Close();
                source = TransForm(bitmap);
                bitmap.Dispose();
            }
            catch (Exception exception)
            {
                LogMessager.WriteInfo($"Stack{exception.StackTrace},Message{exception.Message}");
            }
            return source;
        }

        /// <summary>
        /// Builds a 30 by 30 icon. Unlike GetIconBitMapSource, it returns the IMG_ToolBox_App_2
        /// resource both for empty input and when decoding or scaling throws.
        /// </summary>
        public static BitmapSource GetUserAppIconBitMap(byte[] IconByte)
        {
            BitmapSource source = null;
            try
            {
                if ((IconByte != null) && (IconByte.Length > 0))
                {
                    System.Drawing.Image image = null;
                    using (MemoryStream stream = new MemoryStream(IconByte))
                    {
                        stream.Write(IconByte, 0, IconByte.Length);
                        image = System.Drawing.Image.FromStream(stream, true);
                    }
                    // SuchAsScalingImage disposes image and TransForm disposes originalImage, so
                    // neither object may be used after its call.
                    Bitmap originalImage = SuchAsScalingImage(image, 30, 30);
                    source = TransForm(originalImage);
                    originalImage.Dispose();
                }
                else
                {
                    source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_ToolBox_App_2")));
                }
            }
            catch (Exception exception)
            {
                source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_ToolBox_App_2")));
                LogMessager.WriteInfo($"Stack{exception.StackTrace},Message{exception.Message}");
            }
            return source;
        }

        /// <summary>
        /// Stretches the whole source onto a new newW by newH bitmap with bicubic sampling; for a
        /// 128 by 64 source and a 40 by 40 target, x scales by 40/128 and y by 40/64. Mode has no
        /// effect, the source is not disposed, and any failure returns null.
        /// </summary>
        private static Bitmap KiResizeImage(Bitmap bmp, int newW, int newH, int Mode)
        {
            try
            {
                Bitmap bitmap = new Bitmap(newW, newH);
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(bmp, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                graphics.Dispose();
                return bitmap;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Stretches originalImage onto a transparent scalwidth by scalheight bitmap with
        /// high-quality settings, then disposes originalImage, so callers must not use it
        /// afterward.
        /// </summary>
        private static Bitmap SuchAsScalingImage(System.Drawing.Image originalImage, int scalwidth, int scalheight)
        {
            Bitmap image = new Bitmap(scalwidth, scalheight);
            Graphics graphics = Graphics.FromImage(image);
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.InterpolationMode = InterpolationMode.High;
            graphics.Clear(System.Drawing.Color.Transparent);
            Rectangle destRect = new Rectangle(0, 0, scalwidth, scalheight);
            graphics.DrawImage(originalImage, destRect, new Rectangle(0, 0, originalImage.Width, originalImage.Height), GraphicsUnit.Pixel);
            originalImage.Dispose();
            return image;
        }

        /// <summary>
        /// Converts a GDI+ Bitmap into a WPF BitmapSource through a GDI handle, then disposes the
        /// input bitmap and deletes the handle; on failure it logs and returns null.
        /// </summary>
        public static BitmapSource TransForm(Bitmap BitMapImg)
        {
            BitmapSource source = null;
            try
            {
                IntPtr hbitmap = BitMapImg.GetHbitmap();
                source = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                BitMapImg.Dispose();
                DeleteObject(hbitmap);
            }
            catch (Exception exception)
            {
                LogMessager.WriteInfo($"Stack{exception.StackTrace},Message{exception.Message}");
            }
            return source;
        }
    }
}
