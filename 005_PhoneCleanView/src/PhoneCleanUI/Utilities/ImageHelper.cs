using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace PhoneCleanUI.Utilities
{
    public static class ImageHelper
    {
        /// <summary>
        /// The icon image of an app from its bytes; null when there are none or they are no image.
        /// </summary>
        public static BitmapSource GetUserAppIconBitMap(byte[] iconBytes)
        {
            if (iconBytes == null || iconBytes.Length == 0)
            {
                return null;
            }
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(iconBytes);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
