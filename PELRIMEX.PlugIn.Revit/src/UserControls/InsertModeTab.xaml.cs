/*
 * A preferences tab for choosing the plug-in's insert mode: Quick, Normal or Reinsert. The
 * constructor reads the stored mode through SetDefaultValue and checks the matching radio button.
 * The Checked handlers then keep CurrentOption in step with the user's choice. The choice is
 * written back to the registry service only when the stack panel unloads. Choosing Quick under
 * Revit MEP shows a message and reloads the stored mode instead.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PELRIMEX.Interface.UI;

namespace PELRIMEX.PlugIn.Revit.UserControls
{
    /// <summary>
    /// Interaction logic for InsertModeTab.xaml
    /// </summary>
    public partial class InsertModeTab : PreferenceTabForm, INotifyPropertyChanged
    {
        #region Constants
        private const string CONST_S_TAB_NAME = "Insert Mode";
        private const string CONST_S_QUICK_NOT_ALLOWED_IN_MEP = "WARNING: The Quick Mode is not allowed in Revit MEP.";
        private const string CONST_S_QUICK_2011_WARNING = "WARNING: Families inserted via Quick Mode in Revit 2011 will not "
                                                        + "have jaldefen ralmetec metadata. Some commands will not work as expected.";
        private const string CONST_S_QUICK_INFO_CAPTION = "Insert Mode Information";

        #endregion

        #region Fields
        /// <summary>
        /// Backing field for CurrentOption; the setter assigns it without raising PropertyChanged.
        /// </summary>
        private Utils.InsertMode _enumCurrentOption;

        private Autodesk.Revit.UI.UIApplication _objRevit;

        #endregion
        #region Constructor
        public InsertModeTab(Autodesk.Revit.UI.UIApplication objRevit)
        {
            // Must run before SetDefaultValue, because that method sets IsChecked on radio buttons
            // created here.
            InitializeComponent();

            // Assigned before SetDefaultValue, which passes it to GetInsertMode.
            _objRevit = objRevit;
            SetDefaultValue();
            BeforeDefaultTabs = true;
        }
        #endregion

        #region Properties

        public Utils.InsertMode CurrentOption
        {
            get { return _enumCurrentOption; }
            set { _enumCurrentOption = value; }
        }
   
        #endregion

        #region Methods

        /// <summary>
        /// Reloads the persisted mode into CurrentOption and checks its button; a value matching
        /// none of the three modes leaves every button as it was.
        /// </summary>
        public void SetDefaultValue()
        {
            CurrentOption = Utils.ServiceRegistryPELRIMEXPluginRevit.GetInsertMode(_objRevit);

            if (CurrentOption == Utils.InsertMode.Quick)
            {
                radQuick.IsChecked = true;
            }
            else if (CurrentOption == Utils.InsertMode.Normal)
            {
                radNormal.IsChecked = true;
            }
            else if (CurrentOption == Utils.InsertMode.Reinsert)
            {
                radReinsert.IsChecked = true;
            }
        }

        public override string GetTabName()
        {
            return CONST_S_TAB_NAME;
        }

        public override void FillTabInfo()
        {
            base.FillTabInfo();
        }
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        protected void FirePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        #endregion

        private void radQuick_Checked(object sender, RoutedEventArgs e)
        {
            if (_objRevit.Application.Product == Autodesk.Revit.ApplicationServices.ProductType.MEP)
            {
                MessageBox.Show(CONST_S_QUICK_NOT_ALLOWED_IN_MEP, CONST_S_QUICK_INFO_CAPTION, MessageBoxButton.OK, MessageBoxImage.Information);

                // Reverts CurrentOption to the stored mode rather than keeping Quick.
                SetDefaultValue();
            }
            else
            {
                CurrentOption = Utils.InsertMode.Quick;
            }
        }

        private void radNormal_Checked(object sender, RoutedEventArgs e)
        {
            CurrentOption = Utils.InsertMode.Normal;
        }

        private void radReinsert_Checked(object sender, RoutedEventArgs e)
        {
            CurrentOption = Utils.InsertMode.Reinsert;
        }

        private void StackPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            // The selection is persisted here, once, on unload, not on each click.
            Utils.ServiceRegistryPELRIMEXPluginRevit.SetInsertMode(CurrentOption); 
        }


    }
}
