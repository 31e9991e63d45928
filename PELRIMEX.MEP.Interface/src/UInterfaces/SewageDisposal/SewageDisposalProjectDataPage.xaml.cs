/*
 * Code-behind for the project data page. Its text boxes take focus and select all their text
 * whenever they are clicked or reached by keyboard focus.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PELRIMEX.MEP.Interface.UInterfaces.SewageDisposal
{
    /// <summary>
    /// SewageDisposalProjectDataPage.xaml 的交互逻辑
    /// </summary>
    public partial class SewageDisposalProjectDataPage : UserControl
    {
        public SewageDisposalProjectDataPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Mouse capture from a click gives the box focus and selects its content. Any other sender
        /// type is skipped.
        /// </summary>
        private void TextBox_GotMouseCapture(object sender, MouseEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                Keyboard.Focus(tb);
                tb.SelectAll();
            }
        }

        /// <summary>
        /// Repeats the select-all step for focus gained from the keyboard, such as Tab.
        /// </summary>
        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                Keyboard.Focus(tb);
                tb.SelectAll();
            }
        }
    }
}
