using System.Windows.Media;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// Turns image bytes (PNG, JPEG, BMP...) into a frozen image WPF can show from any thread; no bytes, no image.
    /// </summary>
    public static class BinaryImageConverter
    {
        public static ImageSource ConvertToImageSource(byte[] arrImage)
        {
            return ServiceTypical.GetThumbnail(arrImage);
        }
    }
}
