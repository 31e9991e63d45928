/*
 * Code-behind for a wizard page whose text boxes select all their text when they get mouse capture
 * or keyboard focus, so that typing replaces the old value.
 */
namespace PELRIMEX.MEP.Interface.UInterfaces.RainWater
{
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for RainwaterWizardAreaPage.xaml
    /// </summary>
    public partial class RainwaterWizardAreaPage : UserControl
    {
        public RainwaterWizardAreaPage()
        {
            this.InitializeComponent();
        }

        private void TextBox_GotMouseCapture(object sender, MouseEventArgs e)
        {
            // Only a TextBox sender is handled, and any other sender is ignored.
            if (sender is TextBox tb)
            {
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
