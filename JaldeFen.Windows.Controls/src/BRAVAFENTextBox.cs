using System.Windows.Forms;

namespace JaldeFen.Windows.Controls
{
    /// <summary>
    /// TextBox with style.
    /// </summary>
    public class BRAVAFENTextBox : TextBox
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BRAVAFENTextBox() : base()
        {
            Font = JaldeFenStandard.DefaultFont;
            ForeColor = JaldeFenStandard.DefaultTextColor;
        }
    }
}
