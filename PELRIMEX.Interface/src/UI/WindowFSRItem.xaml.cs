/*
 * Dialog for adding or editing one ParameterModel. The parameterless constructor binds a new model
 * under the add title; the other binds the caller's own instance, not a copy, under the edit
 * title. After the dialog closes, the caller reads BindingParaModel and IsEditMode, and OK or
 * Cancel decides DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

using PELRIMEX.Interface.Model.FSR;

namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Interaction logic for WindowFSRItem.xaml
    /// </summary>
    public partial class WindowFSRItem : Window
    {
        private ParameterModel _objParaModel;
        private bool _bIsEditMode;

        public WindowFSRItem()
        {
            InitializeComponent();
            Title = Properties.Resources.txtTitleAddParam;
            _bIsEditMode = false;
            this._objParaModel = new ParameterModel();
            this.DataContext = _objParaModel;
        }

        public WindowFSRItem(ParameterModel objParaModel)
        {
            InitializeComponent();
            Title = Properties.Resources.txtTitleEditParam;
            _bIsEditMode = true;
            this._objParaModel = objParaModel;
            this.DataContext = _objParaModel;
        }

        public ParameterModel BindingParaModel
        {
            get
            {
                return _objParaModel;
            }
        }

        public bool IsEditMode
        {
            get
            {
                return _bIsEditMode;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the cursor in the name box once the window is shown.
            txtName.Focus();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is what the caller sees as the return value of ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
