/*
 * One-pixel-high bordered panel filled with the standard text colour, used as a horizontal
 * separator line.
 */
using System.Windows.Forms;

namespace JaldeFen.Windows.Controls
{
	/// <summary>
	/// Horizontal rule line.
	/// </summary>
	public class BRAVAFENRule : Panel
	{
		public BRAVAFENRule() : base()
		{
			BorderStyle = BorderStyle.FixedSingle;
			Margin = new Padding(0, 0, 0, 0);
			Padding = new Padding(0, 0, 0, 0);
			Height = 1;
			BackColor = JaldeFenStandard.DefaultTextColor;
		}
	}
}
