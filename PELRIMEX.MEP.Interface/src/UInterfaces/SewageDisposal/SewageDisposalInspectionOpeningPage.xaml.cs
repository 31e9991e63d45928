/*
 * Code-behind for a wizard page whose text boxes select their whole content when they are clicked
 * or focused, so typing replaces the old value rather than inserting into it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PELRIMEX.MEP.Interface.UInterfaces.SewageDisposal
{
    /// <summary>
    /// SewageDisposalInspectionOpeningPage.xaml 的交互逻辑
    /// </summary>
    public partial class SewageDisposalInspectionOpeningPage : UserControl
    {
        public SewageDisposalInspectionOpeningPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On mouse capture, moves keyboard focus to the box and selects all its text. Senders that
        /// are not a TextBox are ignored.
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
        /// The same steps run when focus arrives from the keyboard, for example by tabbing into the
        /// box.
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
