using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// Turns image bytes (PNG, JPEG, BMP...) into a frozen image WPF can show from any thread; no bytes, no image.
    /// </summary>
    public static class BinaryImageConverter
    {
        public static ImageSource ConvertToImageSource(byte[] arrImage)
        {
            if (arrImage == null || arrImage.Length == 0)
                return null;
            var objImage = new BitmapImage();
            using (var objStream = new MemoryStream(arrImage))
            {
                objImage.BeginInit();
                objImage.CacheOption = BitmapCacheOption.OnLoad;
                objImage.StreamSource = objStream;
                objImage.EndInit();
            }
            objImage.Freeze();
            return objImage;
        }
    }
}
