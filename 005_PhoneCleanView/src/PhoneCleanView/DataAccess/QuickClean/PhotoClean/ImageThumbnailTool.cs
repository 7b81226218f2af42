/*
 * Builds a small square JPEG thumbnail from an image file on a connected device and returns its
 * bytes, or null on any failure. GetPhotoThumbnailData copies the whole file into memory.
 * GetThumbnailDataFromStream reads the image size with System.Drawing, then decodes the same bytes
 * again with WPF so the shorter side is at most 110 pixels. ConvertThumbnailImage crops the centre
 * square from that result and encodes it as JPEG.
 */
using IPhoneConnector;
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    /// <summary>
    /// 图片缩略图信息获取工具类。
    /// </summary>
    public static class ImageThumbnailTool
    {
        /// <summary>
        /// 获取指定图片路径的缩略图，返回图片的字节数组，若失败则返回null
        /// </summary>
        /// <param name="iphone">iphone实例</param>
        /// <param name="filePath">图片文件路径</param>
        /// <returns> 返回图片的字节数组</returns> 
        public static byte[] GetPhotoThumbnailData(IPhone iphone,string filePath)
        {
            // This stays null on every failure path, so callers get null when the file is missing,
            // has zero length, hits an IOException, or cannot be decoded.
            byte[] photoThumDataBuffer = null;
            //检查设备是否存在文件的文件夹
            if (iphone.ItemExists(filePath))
            {
                //从设备端拷贝图片出来 
                try
                {
                    using (Stream deviceFileStream = new IPhoneFile(iphone, filePath, OpenMode.READONLY))
                    {
                        if (deviceFileStream != null && deviceFileStream.Length > 0)
                        {
                            // The buffer is sized from the stream Length, so the whole device file
                            // is held in memory at once before decoding.
                            byte[] deviceFileBuffer = new byte[deviceFileStream.Length];
                            // A single Read may return fewer bytes than asked, so reading repeats
                            // until the buffer is full or the stream ends.
                            int totalRead = 0;
                            int bytesRead;
                            while (totalRead < deviceFileBuffer.Length && (bytesRead = deviceFileStream.Read(deviceFileBuffer, totalRead, deviceFileBuffer.Length - totalRead)) > 0)
                            {
                                totalRead += bytesRead;
                            }

                            // The MemoryStream is used only to probe the image size. The raw
                            // buffer is passed too, because the WPF decode later opens its own
                            // stream over the same bytes.
                            using (MemoryStream ms = new MemoryStream(deviceFileBuffer))
                            {
                                // 获取缩略图
                                photoThumDataBuffer = GetThumbnailDataFromStream(ms, deviceFileBuffer);
                            }
                            deviceFileBuffer = null;
                           
                        }
                    }
                    
                }
                catch (IOException ioEx)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("get device file fail" + ioEx.ToString());
                }
                
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("file not exist" + filePath);
               
            }


            return photoThumDataBuffer;
        }

        /// <summary>
        /// 从文件流对象中获取缩略图的字节数组。
        /// </summary>
        /// <param name="fs">输入的文件流对象。</param>
        /// <param name="buffer">输入的文件对应的字节数组。</param>
        /// <returns>返回最终获取的缩略图数据流。</returns>
        private static byte[] GetThumbnailDataFromStream(Stream fs, byte[] buffer)
        {

            byte[] config = null;
            System.Drawing.Image img = null;
            try
            {
                // This decode is used only to learn the pixel width and height. Any decode error
                // means the data is not an image that can be read, and the method returns null.
                img = System.Drawing.Image.FromStream(fs);
            }
            catch
            {
                img = null;
            }
            if (img == null)
            {
                fs.Close();
                return null;
            }

            double width = img.Width;
            double height = img.Height;
            // The System.Drawing image is released at once, since only its two dimensions are
            // needed for the second decode.
            img.Dispose();
            img = null;
            

            BitmapImage sourceImg = new BitmapImage();
            using (MemoryStream ms = new MemoryStream(buffer))
            {
                sourceImg.BeginInit();
                sourceImg.StreamSource = ms;
                // This scales the shorter side down to 110 pixels, and WPF keeps the aspect ratio.
                // Example: a 4032x3024 image sets DecodePixelHeight to 110 and decodes to about
                // 147x110. A shorter side of 110 or less is left at full size.
                if (width > height)
                {
                    if (height > 110)
                    {
                        sourceImg.DecodePixelHeight = 110;
                    }
                }
                else
                {
                    if (width > 110)
                    {
                        sourceImg.DecodePixelWidth = 110;
                    }
                }
                sourceImg.EndInit();
                config = ConvertThumbnailImage(sourceImg);
            }
            GC.Collect();
            return config;
        }

        /// <summary>
        /// 将原始的图片转换为缩略图
        /// </summary>
        /// <param name="sourceBitmap">原始图片</param>
        /// <returns>缩略图像</returns>
        private static byte[] ConvertThumbnailImage(BitmapImage sourceBitmap)
        {
            System.Windows.Int32Rect sourceRect = new System.Windows.Int32Rect();
            // This takes the largest centred square. Example: 147x110 gives X = (147-110)/2 = 18
            // (integer division), Y = 0, and a 110x110 rectangle. A square image goes to the else
            // branch with offset 0.
            if (sourceBitmap.PixelWidth > sourceBitmap.PixelHeight)
            {
                double temp = (sourceBitmap.PixelWidth - sourceBitmap.PixelHeight) / 2;
                sourceRect.X = Convert.ToInt32(temp); ;
                sourceRect.Y = 0;
                sourceRect.Width = Convert.ToInt32(sourceBitmap.PixelHeight);
                sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
            }
            else
            {
                double temp = (sourceBitmap.PixelHeight - sourceBitmap.PixelWidth) / 2;
                sourceRect.X = 0;
                sourceRect.Y = Convert.ToInt32(temp);
                sourceRect.Width = Convert.ToInt32(sourceBitmap.PixelWidth);
                sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelWidth);
            }

            // Stride is bytes per row. For a 32-bit format and a width of 110 it is 32*110/8 =
            // 440, so the pixel buffer is 110*440 = 48400 bytes.
            int stride = sourceBitmap.Format.BitsPerPixel * sourceRect.Width / 8;
            byte[] pixels = new byte[sourceRect.Height * stride];
            byte[] desPic = null;

            try
            {
                sourceBitmap.CopyPixels(sourceRect, pixels, stride, 0);

                if (pixels == null || stride == 0)
                {
                    return null;
                }
                
                // The cropped pixels are wrapped as a 96 dpi Bgra32 bitmap and encoded as JPEG
                // bytes in memory.
                BitmapSource desImage = BitmapSource.Create(sourceRect.Width, sourceRect.Height, 96, 96, PixelFormats.Bgra32, null, pixels, stride);

                if (desImage != null)
                {
                    JpegBitmapEncoder jpgEc = new JpegBitmapEncoder();
                    jpgEc.Frames.Add(BitmapFrame.Create(desImage));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        jpgEc.Save(ms);
                        desPic = ms.ToArray();
                    }
                    desImage = null;
                    jpgEc = null;
                    sourceBitmap = null;
                }
            }
            catch(Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("get photo data error:" + ex.ToString());
                desPic = null;
            }

           
           

            return desPic;
        }




    }

}
