/*
 * A line style with a type, a width that is 1 until set, and an RGB array that starts black {0, 0,
 * 0}. The array cannot be replaced, but its entries can be changed.
 */
namespace PELRIMEX.IO.File.Data
{
    public class PELRIMEXLineStyle
    {
        public const int DefaultWidth = 1;

        public PELRIMEXLineStyle()
        {
            Width = DefaultWidth;
            Color = new int[3];
        }

        public PELRIMEXLineStyleType Type { get; set; }
        public int Width { get; set; }

        /// <summary>
        /// Red, green and blue.
        /// </summary>
        public int[] Color { get; private set; }
    }
}
