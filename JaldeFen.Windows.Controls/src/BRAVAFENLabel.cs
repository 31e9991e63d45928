/*
 * Label that takes the standard font and text colour and zeroes its margin and padding, so it sits
 * flush against neighbouring controls.
 */
using System.Windows.Forms;

namespace JaldeFen.Windows.Controls
{
    /// <summary>
    /// Label with style.
    /// </summary>
    public class BRAVAFENLabel : Label
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BRAVAFENLabel()
        {
            Font = JaldeFenStandard.DefaultFont;
            ForeColor = JaldeFenStandard.DefaultTextColor;
            Margin = new Padding(0, 0, 0, 0);
            Padding = new Padding(0, 0, 0, 0);
        }
    }
}
