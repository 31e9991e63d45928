using JaldeFen.Windows.Controls;
using System.Windows.Forms;

namespace JaldeFen.Windows.Controls
{
    /// <summary>
    /// Button with style.
    /// </summary>
    public class BRAVAFENButton : Button
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BRAVAFENButton()
        {
            // Every screen takes its look from JaldeFenStandard, so a change there moves all
            // buttons at once.
            Font = JaldeFenStandard.DefaultFont;
            ForeColor = JaldeFenStandard.DefaultTextColor;
            // The fixed height of 18 sits inside a button area of 38, leaving 20 for spacing.
            Height = JaldeFenStandard.HeightButton;
        }
    }
}
