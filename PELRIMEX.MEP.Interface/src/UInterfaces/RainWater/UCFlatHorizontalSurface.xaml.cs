/*
 * Code-behind for a user control whose text boxes select all their text when they get mouse
 * capture or keyboard focus, so that a new value is typed over the old one.
 */
namespace PELRIMEX.MEP.Interface.UInterfaces.RainWater
{
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for UCFlatHorizontalSurface.xaml
    /// </summary>
    public partial class UCFlatHorizontalSurface : UserControl
    {
        public UCFlatHorizontalSurface()
        {
            this.InitializeComponent();
        }

        private void TextBox_GotMouseCapture(object sender, MouseEventArgs e)
        {
            if (sender is TextBox tb)
            {
                // Only a TextBox sender gets here, and the element returned by Keyboard.Focus is
                // not used.
                _ = Keyboard.Focus(tb);
                tb.SelectAll();
            }
        }

        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                _ = Keyboard.Focus(tb);
                tb.SelectAll();
            }
        }
    }
}
