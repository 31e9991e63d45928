/*
 * Turns an ITEXTURE binding value into an image. It first tries the texture's image file, resolved
 * through the service manager of its author's location and decoded at the target size. Failing
 * that, it draws a rectangle filled with the texture's RGB color, and with neither it returns
 * null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// A texture's image (from its location's texture folder) decoded at TargetWidth x TargetHeight,
    /// or a brush of its color when it has no image file.
    /// </summary>
    public class TextureImageUriConverter : IValueConverter
    {
        public int TargetWidth { get; set; }
        public int TargetHeight { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ITEXTURE objTexture = value as ITEXTURE;
            if (objTexture == null) return null;
            if (objTexture.Image != null)
            {
                string sPath = ServiceManager.Current.GetManager(objTexture.Author.Location).TextureServices.GetTextureImagePath(objTexture.Image, null);
                // A null path means the file could not be resolved, so the color fallback is tried
                // instead.
                if (sPath != null)
                {
                    BitmapImage objImage = new BitmapImage();
                    objImage.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the file is not held open
                    // after the image is built.
                    objImage.CacheOption = BitmapCacheOption.OnLoad;
                    // A zero target leaves that dimension at the file's own size, while setting
                    // both decodes to exactly that box regardless of aspect ratio.
                    objImage.DecodePixelWidth = TargetWidth;
                    objImage.DecodePixelHeight = TargetHeight;
                    objImage.UriSource = new Uri(sPath);
                    objImage.EndInit();
                    return objImage;
                }
            }
            if (objTexture.Color == null) return null;
            Color objColor = Color.FromRgb((byte)objTexture.Color.Red, (byte)objTexture.Color.Green, (byte)objTexture.Color.Blue);
            // Math.Max keeps the rectangle at least 1x1, so with targets left at 0 the drawing
            // still has a size.
            return new DrawingImage(new GeometryDrawing(new SolidColorBrush(objColor), null, new RectangleGeometry(new System.Windows.Rect(0, 0, Math.Max(TargetWidth, 1), Math.Max(TargetHeight, 1)))));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
