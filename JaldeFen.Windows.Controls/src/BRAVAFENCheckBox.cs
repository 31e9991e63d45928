using System.Windows.Forms;

namespace JaldeFen.Windows.Controls
{
    /// <summary>
    /// CheckBox with style.
    /// </summary>
    public class BRAVAFENCheckBox : CheckBox
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BRAVAFENCheckBox()
        {
            // These are the same font and colour as the other styled controls, so check boxes line
            // up with labels.
            Font = JaldeFenStandard.DefaultFont;
            ForeColor = JaldeFenStandard.DefaultTextColor;
        }
    }
}
