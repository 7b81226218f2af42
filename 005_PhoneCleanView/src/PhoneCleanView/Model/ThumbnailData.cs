/*
 * Crops a bitmap to a centered square and keeps its raw pixels so a thumbnail can be rebuilt
 * later. The constructor first computes the crop rectangle, then the row stride, then copies the
 * pixels. Each step reads the field set by the step before, so this order must be kept.
 * GenerateThumbnail turns the stored bytes back into a BitmapSource in 32-bit BGRA format and
 * returns null if that fails.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PhoneCleanView.Model
{
    public class ThumbnailData
    {
        public const int ThumbnailWidth = 128;

        private byte[] _imageBytes;
        private Int32Rect _sourceRect;
        private int _stride;


        public ThumbnailData(BitmapImage sourceBitmap)
        {
            if (sourceBitmap == null) { throw new ArgumentNullException(); }
            // Only sources at most ThumbnailWidth pixels wide are accepted; wider ones throw.
            if (sourceBitmap.PixelWidth > ThumbnailWidth) { throw new ArgumentException(); }
            CreateCropedSquareRect(sourceBitmap);
            GetStride(sourceBitmap);
            GetPixelData(sourceBitmap);
        }

        #region Property

        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set { _imageBytes = value; }
        }

        public Int32Rect SourceRect
        {
            get { return _sourceRect; }
            set { _sourceRect = value; }
        }

        public int Stride
        {
            get { return _stride; }
            set { _stride = value; }
        }

        #endregion

        #region Private Method

        private void GetPixelData(BitmapImage sourceBitmap)
        {

            // The buffer holds exactly Height rows of Stride bytes. For example, a 96x96 crop at
            // 32 bits per pixel needs 96*384 = 36864 bytes.
            _imageBytes = new byte[_sourceRect.Height * _stride];
            sourceBitmap.CopyPixels(_sourceRect, _imageBytes, _stride, 0);
        }

        private void GetStride(BitmapImage sourceBitmap)
        {
            // Gives the bytes per row of the crop, not of the whole source. At 32 bits per pixel
            // and width 96 this is 32*96/8 = 384.
            _stride = sourceBitmap.Format.BitsPerPixel * _sourceRect.Width / 8;
        }

        private void CreateCropedSquareRect(BitmapImage sourceBitmap)
        {
            _sourceRect = new Int32Rect();
            double tmp;
            //非正方形的源
            if (sourceBitmap.PixelWidth > sourceBitmap.PixelHeight)
            {
                // For a landscape source, the side of the square is the height, and the crop
                // shifts right by half the extra width. A 128x96 source gives X = (128-96)/2 = 16,
                // which keeps columns 16 to 111. Integer division drops an odd leftover pixel.
                tmp = (sourceBitmap.PixelWidth - sourceBitmap.PixelHeight) / 2;
                _sourceRect.X = Convert.ToInt32(tmp);
                _sourceRect.Y = 0;
                _sourceRect.Width = Convert.ToInt32(sourceBitmap.PixelHeight);
                _sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
            }
            else
            {
                // Portrait sources keep their full width and shift down instead. A square source
                // gives Y = 0, so the whole image is used.
                tmp = (sourceBitmap.PixelHeight - sourceBitmap.PixelWidth) / 2;
                _sourceRect.X = 0;
                _sourceRect.Y = Convert.ToInt32(tmp);
                _sourceRect.Width = Convert.ToInt32(sourceBitmap.PixelWidth);
                _sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelWidth);
            }
        }
        #endregion

        public BitmapSource GenerateThumbnail()
        {
            // Refuses to build an image before pixel data has been copied.
            if (_imageBytes == null || _stride == 0 || _sourceRect == null) { throw new ArgumentException(); }
            try
            {
                return BitmapSource.Create(_sourceRect.Width, _sourceRect.Height, 0, 0, PixelFormats.Bgra32, null, _imageBytes, _stride);
            }
            catch
            {
                // Any failure while creating the bitmap returns null instead of throwing.
                return null;
            }
        }
    }
}
