/*
 * Builds the user control from its XAML and adds two handlers so that a text box's whole contents
 * are selected when it gets focus. Typing then replaces the old value instead of inserting into
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;


namespace PELRIMEX.MEP.Interface.UInterfaces.ColdWaterTank
{
    /// <summary>
    /// Interaction logic for ColdWaterTankReserveTimeTypePage.xaml
    /// </summary>
    public partial class ColdWaterTankReserveTimeTypePage : UserControl
    {
        public ColdWaterTankReserveTimeTypePage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// On a mouse click, focus and select-all happen here, because the click alone would only
        /// place the caret.
        /// </summary>
        private void TextBox_GotMouseCapture(object sender, MouseEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                Keyboard.Focus(textBox);
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Covers entry by keyboard, such as tabbing, so it behaves the same way as entry by mouse.
        /// </summary>
        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                Keyboard.Focus(textBox);
                textBox.SelectAll();
            }
        }
    }
}
