/*
 * Code-behind for a user control whose text boxes select all of their content when clicked or
 * focused, so typing replaces the current value.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PELRIMEX.MEP.Interface.UInterfaces.RainWater
{
    /// <summary>
    /// Interaction logic for RainwaterWizardGutterDefinitionPage.xaml
    /// </summary>
    public partial class RainwaterWizardGutterDefinitionPage : UserControl
    {
        public RainwaterWizardGutterDefinitionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A mouse click captures the mouse; forcing keyboard focus before SelectAll keeps the
        /// whole text selected after the click.
        /// </summary>
        private void TextBox_GotMouseCapture(object sender, MouseEventArgs e)
        {
            TextBox control = sender as TextBox;

            if (control != null)
            {
                Keyboard.Focus(control);
                control.SelectAll();
            }

        }

        /// <summary>
        /// Handles focus arriving by keyboard, such as Tab; a sender that is not a TextBox is
        /// ignored.
        /// </summary>
        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox control = sender as TextBox;

            if (control != null)
            {
                Keyboard.Focus(control);
                control.SelectAll();
            }
        }
    }
}
