/*
 * A WPF dialog that either creates a new local typical from a project or edits an existing local
 * or library typical, chosen by which ShowDialog overload is called. Each overload stores the
 * project and loads the name, description, thumbnail and one row per product into the controls
 * before showing the window. Window_Loaded then copies the project's main-part fields into this
 * window's own fields, fills the unit combos and checks the row whose handle matches. Checking a
 * row's radio button overwrites those fields. On OK, ConfirmTypical validates the input and
 * applies the unit choices, converting Rotation values if the angle unit changed. It then writes
 * the main-part fields back to the project and creates or updates the typical.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;


using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Interface.Properties;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Observers;

using PELRIMEX.IO.File.Data;

using System.Globalization;
using PELRIMEX.SysUpdate;
using PELRIMEX.Core.Utils;
using PELRIMEX.Requirements;

namespace PELRIMEX.Interface.UI
{
    public partial class WindowNewTypical : Window, ILocalTypicalObserver, R0002, R0005
    {
        /// <summary>
        /// Row model for the product list: wraps one product and carries the Checked flag behind
        /// the row's main-product radio button, raising PropertyChanged so the binding follows
        /// changes made from code.
        /// </summary>
        protected class ModelPELRIMEXProduct : INotifyPropertyChanged
        {
            #region Members

            bool _bChecked;
            PELRIMEXProduct _objPELRIMEXProduct;

            #endregion

            #region Constructors

            /// <summary>
            /// Instances are created only through GetModelFromPELRIMEXProducts, one per product, in
            /// the same order, and all start unchecked.
            /// </summary>
            protected ModelPELRIMEXProduct(PELRIMEXProduct objPELRIMEXProduct)
            {
                _objPELRIMEXProduct = objPELRIMEXProduct;
                _bChecked = false;
            }

            #endregion

            #region Static Methods

            /// <summary>
            /// Returns an array of the same length and order as the input, so row i always wraps
            /// product i; an empty input gives an empty array.
            /// </summary>
            public static ModelPELRIMEXProduct[] GetModelFromPELRIMEXProducts(PELRIMEXProduct[] lstPELRIMEXProducts)
            {
                ModelPELRIMEXProduct[] lstModels = new ModelPELRIMEXProduct[lstPELRIMEXProducts.Length];
                for (int i = 0; i < lstPELRIMEXProducts.Length; i++)
                    lstModels[i] = new ModelPELRIMEXProduct(lstPELRIMEXProducts[i]);
                return lstModels;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Raises PropertyChanged only when the value actually changes, so setting the same
            /// value again causes no binding update.
            /// </summary>
            public bool Checked { get { return _bChecked; } set { if (value != _bChecked) { _bChecked = value; FirePropertyChanged("Checked"); } } }
            public PELRIMEXProduct PELRIMEXProduct { get { return _objPELRIMEXProduct; } }

            #endregion

            #region INotifyPropertyChanged Interface Implementation

            public event PropertyChangedEventHandler PropertyChanged = null;
            
            protected void FirePropertyChanged(string sPropertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }

            #endregion
        }

        #region Constants

        const string CONST_S_INVALID_ANGLE_TYPE = "Please select an Angle unit type";
        const string CONST_S_INVALID_LENGTH_TYPE = "Please select a Length unit type";
        /// <summary>
        /// The {0} placeholder receives the message of the ArgumentException caught in
        /// ConfirmTypical.
        /// </summary>
        const string CONST_S_UNIT_NOT_PROPERLY_FILLED = "Unit info not properly filled. Error message: {0}";
        const string CONST_S_UNIT_NOT_PROPERLY_FILLED_TITLE = "Unit info not properly filled";

        /// <summary>
        /// Name of the product property whose value SetRotationValue rewrites when the angle unit
        /// changes; it is matched exactly as written.
        /// </summary>
        const string CONST_S_IDSPRODUCT_PROPERTY_ROTATION = "Rotation";

        #endregion

        #region Members

        /// <summary>
        /// The project being edited; it is set only by a ShowDialog overload, and Window_Loaded
        /// skips all project work while it is still null.
        /// </summary>
        PELRIMEXProject _objProject;
        /// <summary>
        /// _objLocalTypical and _objLibraryTypical together pick the mode: both null means create,
        /// one set means edit that kind (see IsEditing).
        /// </summary>
        ModelLocalTypical _objLocalTypical;
        ModelLibraryTypical _objLibraryTypical;
        DialogAutoPositioner _objDialogPosition;
        /// <summary>
        /// These four fields hold the main-product choice while the dialog is open; they are copied
        /// from the project on load, replaced by rbMainProduct_Checked, and written back by
        /// FillMainItem only on OK.
        /// </summary>
        string _sMainPartNumber;
        string _sMainPartNumberAuthor;
        string _sMainPartNumberHandle;
        string _sMainPartNumberLibrary;
        /// <summary>
        /// Read once, when the window object is constructed, so the preselected group reflects the
        /// registry value at that moment.
        /// </summary>
        string _sLastTypicalGroupNumber = ServiceRegistryCommon.GetLastSelectedTypicalGroup();

        #endregion


        #region Constructors

        public WindowNewTypical()
        {
            // The positioner is attached before InitializeComponent, so it is in place before the
            // XAML content loads.
            _objDialogPosition = DialogAutoPositioner.AttachPositionerToWindow(this, ServiceMain.UserSettings);
            InitializeComponent();

            // Fills the group combo before any ShowDialog overload runs; the create overload
            // searches those items for the last-used group.
            StartupInterface();
        }

        #endregion

        #region Control Events

        /// <summary>
        /// The unit combos hold enum names as strings; SetUnitValues turns the selected name back
        /// into the enum with Enum.Parse.
        /// </summary>
        void FillUnitCombos()
        {
            string[] lengthTypeList = Enum.GetNames(typeof(ScaleUnitType));
            cboLengthType.ItemsSource = lengthTypeList;

            string[] angleTypeList = Enum.GetNames(typeof(AngleUnitType));
            cboAngleType.ItemsSource = angleTypeList;

            // A null unit leaves its combo without a selection, and SetUnitValues then rejects OK
            // until the user picks one.
            if (_objProject.AngleUnit != null)
                cboAngleType.SelectedItem = Enum.GetName(typeof(AngleUnitType), _objProject.AngleUnit.Type);

            if (_objProject.LengthUnit != null)
                cboLengthType.SelectedItem = Enum.GetName(typeof(ScaleUnitType), _objProject.LengthUnit.Type);
        }

        /// <summary>
        /// Create mode: the edit references are cleared, so IsEditing is false and ConfirmTypical
        /// will create a new local typical.
        /// </summary>
        public bool? ShowDialog(PELRIMEXProject objPELRIMEXProjectItems, byte[] arrThumbnail)
        {
            _objProject = objPELRIMEXProjectItems;
            _objLocalTypical = null;
            _objLibraryTypical = null;
            txtName.Text = String.Empty;
            txtDescription.Text = String.Empty;
            imgThumbnail.Source = ServiceTypical.GetThumbnail(arrThumbnail);
            lstTypicalItems.ItemsSource = ModelPELRIMEXProduct.GetModelFromPELRIMEXProducts(objPELRIMEXProjectItems.GetProducts());

            // Preselects the last-used group by a case-insensitive match on its Number, for
            // example "grp1" matches a group numbered "GRP1"; the first match wins.
            if (!string.IsNullOrEmpty(_sLastTypicalGroupNumber))
            {
                foreach (ModelLocalTypicalGroup item in cboTypicalGroup.Items.SourceCollection)
                {
                    if (item.Number.Equals(_sLastTypicalGroupNumber, StringComparison.InvariantCultureIgnoreCase))
                    {
                        cboTypicalGroup.SelectedValue = item.Number;
                        break;
                    }
                }
            }

            // With no stored group or no match, the first group is selected so ValidateData can
            // pass.
            if (cboTypicalGroup.SelectedIndex == -1)
                cboTypicalGroup.SelectedIndex = 0;

            return ShowDialog();
        }

        /// <summary>
        /// Edit mode for a local typical: only _objLocalTypical is set, and the group combo shows
        /// the typical's group when it has one.
        /// </summary>
        public bool? ShowDialog(ModelLocalTypical objTypical)
        {
            _objProject = ServiceTypical.GetProject(objTypical);
            _objLocalTypical = objTypical;

            txtName.Text = objTypical.Name;
            if (objTypical.Group != null)
                cboTypicalGroup.SelectedValue = objTypical.Group.Number;
            txtDescription.Text = objTypical.Description;
            imgThumbnail.Source = ServiceTypical.GetThumbnail(objTypical.Thumbnail);

            lstTypicalItems.ItemsSource = ModelPELRIMEXProduct.GetModelFromPELRIMEXProducts(_objProject.GetProducts());

            return ShowDialog();
        }

        /// <summary>
        /// Edit mode for a library typical: the group choice is hidden and disabled, and
        /// ValidateData then skips the group check.
        /// </summary>
        public bool? ShowDialog(ModelLibraryTypical objTypical)
        {
            _objProject = ServiceTypical.GetProject(objTypical);
            _objLibraryTypical = objTypical;

            txtName.Text = objTypical.Name;
            lblFolder.Visibility = Visibility.Collapsed;
            cboTypicalGroup.IsEnabled = false;
            txtDescription.Text = objTypical.Description;
            imgThumbnail.Source = ServiceTypical.GetThumbnail(objTypical.Thumbnail);
            lstTypicalItems.ItemsSource = ModelPELRIMEXProduct.GetModelFromPELRIMEXProducts(_objProject.GetProducts());

            return ShowDialog();
        }

        void StartupInterface()
        {
            List<ModelLocalTypicalGroup> objList = ServiceTypical.GetLocalTypicalGroups();
            cboTypicalGroup.ItemsSource = objList;
        }

        #endregion

        #region Other Methods
        
        /// <summary>
        /// Runs on OK. Any step that fails or is declined shows a message and returns with the
        /// dialog still open. Project changes made by SetUnitValues and FillMainItem are applied
        /// before the typical is created or saved.
        /// </summary>
        void ConfirmTypical()
        {
            if (!ValidateData())
            {
                System.Windows.MessageBox.Show(Properties.Resources.DialogTypicals_EmptyFieldsDetected, Properties.Resources.DialogTypicals_EmptyFieldsDetectedTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }

            // ArgumentNullException derives from ArgumentException, so the missing-unit cases in
            // SetUnitValues are caught here as well.
            try { SetUnitValues(); }
            catch (ArgumentException ex) 
            { 
                System.Windows.MessageBox.Show(this, string.Format(CONST_S_UNIT_NOT_PROPERLY_FILLED, ex.Message),CONST_S_UNIT_NOT_PROPERLY_FILLED_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning); 
                return;
            }

            // Writes the chosen main product into the project before the project is handed to the
            // create or update step below.
            FillMainItem(_objProject);
            // An empty handle means no row was chosen; the user may continue without a main item
            // or return to the dialog.
            if (string.IsNullOrEmpty(_objProject.MainPartNumberHandle))
            {
                if (System.Windows.MessageBox.Show(Properties.Resources.DialogTypicals_NoMainItemSelected, Properties.Resources.DialogTypicals_NoMainItemSelectedTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
            }

            // Both edit references are null here, so a new local typical is created in the
            // selected group with the current thumbnail.
            if (!IsEditing)
            {
                // create a new typical
                _objLocalTypical = ServiceTypical.CreateNewLocalTypical((cboTypicalGroup.SelectedItem as ModelLocalTypicalGroup), txtName.Text, txtDescription.Text, _objProject, imgThumbnail.Source as BitmapImage);
                // A null result signals failure; the service's last error message is shown, and
                // the dialog stays open.
                if (_objLocalTypical == null)
                {
                    System.Windows.MessageBox.Show(string.Format(Properties.Resources.DialogTypicals_ErrorCreatingTypical, ServiceTypical.GetLastLocalTypicalErrorMessage()), Properties.Resources.DialogTypicals_ErrorCreatingTypicalTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }
                System.Windows.MessageBox.Show(Properties.Resources.DialogTypicals_TypicalCreated, Properties.Resources.DialogTypicals_TypicalCreatedTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else if( _objLocalTypical != null) 
            {
                // modify existing local typical
                try
                {
                    // While attached, this window receives the typical's callbacks; its Error
                    // methods throw, and the catch below shows the message.
                    _objLocalTypical.AttachObserver(this);
                    _objLocalTypical.Project = _objProject;
                    _objLocalTypical.Name = txtName.Text;
                    _objLocalTypical.Group = cboTypicalGroup.SelectedItem as ModelLocalTypicalGroup;
                    _objLocalTypical.Description = txtDescription.Text;
                    _objLocalTypical.Thumbnail = ServiceTypical.GetTypicalThumbnail(imgThumbnail.Source as BitmapImage);
                    // Detaching before FireAllPropertiesChanged keeps those notifications away
                    // from this window; the catch block detaches too, so the failure path is
                    // covered.
                    _objLocalTypical.DetachObserver(this);
                    _objLocalTypical.FireAllPropertiesChanged();
                }
                catch (Exception ex)
                {
                    _objLocalTypical.DetachObserver(this);
                    System.Windows.MessageBox.Show(string.Format(Properties.Resources.DialogTypicals_ErrorSavingTypical, ex.Message), Properties.Resources.DialogTypicals_ErrorSavingTypicalTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }
            }
            else
            {
                // modify existing library typical
                try
                {
                    // Library typicals get no observer and no group; any exception from these
                    // setters is shown as a save error.
                    _objLibraryTypical.Name = txtName.Text;
                    _objLibraryTypical.Description = txtDescription.Text;
                    _objLibraryTypical.Project = _objProject;
                    _objLibraryTypical.Thumbnail = ServiceTypical.GetTypicalThumbnail(imgThumbnail.Source as BitmapImage);
                    _objLibraryTypical.FireAllPropertiesChanged();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format(Properties.Resources.DialogTypicals_ErrorSavingTypical, ex.Message), Properties.Resources.DialogTypicals_ErrorSavingTypicalTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }
            }

            // Only a successful create or update reaches this point, so the caller sees true only
            // then.
            DialogResult = true;
            Close();
        }

        void FillMainItem(PELRIMEXProject objProject)
        {
            objProject.MainPartNumber = _sMainPartNumber;
            objProject.MainPartNumberAuthor = _sMainPartNumberAuthor;
            objProject.MainPartNumberHandle = _sMainPartNumberHandle;
            objProject.MainPartNumberLibrary = _sMainPartNumberLibrary;

        }

        /// <summary>
        /// Requires a non-empty name, and a selected group except when a library typical is being
        /// edited.
        /// </summary>
        bool ValidateData()
        {
            if (String.IsNullOrEmpty(txtName.Text))
                return false;

            if (cboTypicalGroup.SelectedIndex == -1 && _objLibraryTypical == null)
                return false;

            // pass the tests
            return true;
        }

        /// <summary>
        /// Combo selections are checked before the project's unit objects. Rotation values are
        /// converted while AngleUnit.Type still holds the old unit, and only then is the new type
        /// set. Both precisions are then fixed at 4.
        /// </summary>
        void SetUnitValues()
        {
            if (cboLengthType.SelectedItem == null)
                throw new ArgumentException(CONST_S_INVALID_LENGTH_TYPE);

            if (cboAngleType.SelectedItem == null)
                throw new ArgumentException(CONST_S_INVALID_ANGLE_TYPE);

            if (_objProject.LengthUnit == null)
                throw new ArgumentNullException("LengthUnit");

            if (_objProject.AngleUnit == null)
                throw new ArgumentNullException("AngleUnit");

            SetRotationValue();

            _objProject.LengthUnit.Type = (ScaleUnitType)Enum.Parse(typeof(ScaleUnitType), cboLengthType.SelectedItem.ToString());
            _objProject.AngleUnit.Type = (AngleUnitType)Enum.Parse(typeof(AngleUnitType), cboAngleType.SelectedItem.ToString());

            _objProject.LengthUnit.Precision = 4;
            _objProject.AngleUnit.Precision = 4;

        }

        /// <summary>
        /// Converts every product's Rotation value from the project's current angle unit to the one
        /// picked in the combo, and does nothing when they match. Values are parsed and written
        /// with the invariant culture. For example, 90 in degrees becomes about 1.5708 in radians,
        /// and 3.14159 in radians becomes about 180 in degrees.
        /// </summary>
        void SetRotationValue()
        {
            if (_objProject.AngleUnit.Type == (AngleUnitType)Enum.Parse(typeof(AngleUnitType), cboAngleType.SelectedItem.ToString()))
                return;

            double dConvertedRotationValue = 0;
            double dCurrentRotationValue = 0;

            if (_objProject.AngleUnit.Type == AngleUnitType.Degrees)
            {
                foreach (PELRIMEXProduct item in _objProject.Products)
                {
                    if (item.HasProperty(CONST_S_IDSPRODUCT_PROPERTY_ROTATION))
                    {
                        // The property is removed and a new one with the same name is added in its
                        // place, carrying the converted value.
                        PELRIMEXProductProperty objRotationProperty = new PELRIMEXProductProperty(CONST_S_IDSPRODUCT_PROPERTY_ROTATION);
                        dCurrentRotationValue = Convert.ToDouble(item.GetProperty(CONST_S_IDSPRODUCT_PROPERTY_ROTATION).Value, CultureInfo.InvariantCulture.NumberFormat);
                        item.RemoveProperty(CONST_S_IDSPRODUCT_PROPERTY_ROTATION); 
                        dConvertedRotationValue = (dCurrentRotationValue * Math.PI ) / 180;
                        objRotationProperty.Value = dConvertedRotationValue.ToString(CultureInfo.InvariantCulture.NumberFormat);
                        item.AddProperty(objRotationProperty);
                    }
                }
            }
            else if (_objProject.AngleUnit.Type == AngleUnitType.Radians)
            {
                foreach (PELRIMEXProduct item in _objProject.Products)
                {
                    if (item.HasProperty(CONST_S_IDSPRODUCT_PROPERTY_ROTATION))
                    {
                        PELRIMEXProductProperty objRotationProperty = new PELRIMEXProductProperty(CONST_S_IDSPRODUCT_PROPERTY_ROTATION);
                        dCurrentRotationValue = Convert.ToDouble(item.GetProperty(CONST_S_IDSPRODUCT_PROPERTY_ROTATION).Value, CultureInfo.InvariantCulture.NumberFormat);
                        item.RemoveProperty(CONST_S_IDSPRODUCT_PROPERTY_ROTATION);
                        dConvertedRotationValue = (dCurrentRotationValue *180) / Math.PI;
                        objRotationProperty.Value = dConvertedRotationValue.ToString(CultureInfo.InvariantCulture.NumberFormat);
                        item.AddProperty(objRotationProperty);
                    }
                }
            }
        }

        #endregion

        #region UI Events

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs after the ShowDialog overload has set the project, so the project's main-part
        /// fields are captured here as the starting choice.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_objProject != null)
            {
                _sMainPartNumber = _objProject.MainPartNumber;
                _sMainPartNumberAuthor = _objProject.MainPartNumberAuthor;
                _sMainPartNumberHandle = _objProject.MainPartNumberHandle;
                _sMainPartNumberLibrary = _objProject.MainPartNumberLibrary;

                FillUnitCombos();
                ControlHelper.DoEvents();

                // Checks the row whose handle matches the stored main handle, ignoring case, and
                // unchecks every other row; with no stored handle, no row matches.
                foreach (ModelPELRIMEXProduct item in lstTypicalItems.Items)
                {
                    item.Checked = item.PELRIMEXProduct.Handle.Equals(_sMainPartNumberHandle, StringComparison.InvariantCultureIgnoreCase);
                }
            }
            txtName.Focus();
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ConfirmTypical();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The IsLoaded guard stops group selections made by ShowDialog before the window loads
        /// from being written to the registry; only later changes are remembered.
        /// </summary>
        private void cboTypicalGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;

            ModelLocalTypicalGroup objTypicalGroup = cboTypicalGroup.SelectedItem as ModelLocalTypicalGroup;
            if (objTypicalGroup != null)
                ServiceRegistryCommon.SetLastSelectedTypicalGroup(objTypicalGroup.Number);
        }

        /// <summary>
        /// Opens a WinForms file dialog owned by this window; the thumbnail changes only when the
        /// user confirms a file.
        /// </summary>
        private void btnChangeImage_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog objFileDialog = new System.Windows.Forms.OpenFileDialog();
            objFileDialog.Title = PELRIMEX.Interface.Properties.Resources.DialogTypicals_ChangeThumbnailTitle;
            objFileDialog.Filter = PELRIMEX.Interface.Properties.Resources.DialogTypicals_ChangeThumbnailFilter;
            objFileDialog.CheckFileExists = true;
            
            WindowOwner objOwner = new WindowOwner(this);
            if (objFileDialog.ShowDialog(objOwner) == System.Windows.Forms.DialogResult.OK)
            {
                imgThumbnail.Source = ServiceTypical.GetThumbnail(objFileDialog.FileName);
            }
        }

        /// <summary>
        /// The radio button sits inside a list row, so the row model is found by walking up to the
        /// enclosing ListViewItem and reading its Content.
        /// </summary>
        private void rbMainProduct_Checked(object sender, RoutedEventArgs e)
        {
            ListViewItem objListViewItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            if (objListViewItem == null)
                return;

            ModelPELRIMEXProduct objProduct = objListViewItem.Content as ModelPELRIMEXProduct;
            if (objProduct == null)
                return;

            PELRIMEXProduct objPELRIMEXProduct = objProduct.PELRIMEXProduct;
            // Only these fields change here; the project itself is updated in FillMainItem, when
            // OK is confirmed.
            _sMainPartNumber = objPELRIMEXProduct.Id;
            _sMainPartNumberAuthor = objPELRIMEXProduct.AuthorId;
            _sMainPartNumberHandle = objPELRIMEXProduct.Handle;
            _sMainPartNumberLibrary = objPELRIMEXProduct.LibraryId;
        }

        #endregion

        #region ILocalTypicalObserver Interface

        /// <summary>
        /// True in either edit mode; ConfirmTypical creates a new typical only when this is false.
        /// </summary>
        public bool IsEditing { get { return _objLocalTypical != null || _objLibraryTypical != null; } }

        /// <summary>
        /// Allows every name change; duplicates and invalid names are reported through the Error
        /// callbacks below.
        /// </summary>
        public bool CanChangeName(ALocalTypical objTypical, string sNewName)
        {
            return true;
        }

        /// <summary>
        /// These change notifications need no action, since the dialog itself made the changes.
        /// </summary>
        public void NameChanged(ALocalTypical objTypical, string sOldName)
        {
        }

        public void ThumbnailChanged(ALocalTypical objTypical, IThumbnail objOldThumbnail)
        {
        }

        public void DescriptionChanged(ALocalTypical objTypical, string sOldDescription)
        {
        }
        
        public void ProjectChanged(ALocalTypical objTypical, IProject objOldProject)
        {
        }

        /// <summary>
        /// Each Error callback throws, which stops the property assignment in ConfirmTypical; the
        /// catch there shows this text through ex.Message.
        /// </summary>
        public void ErrorTypicalNameAlreadyExists(ALocalTypical objTypical, string sName)
        {
            throw new Exception("Typical name already exists. Please enter a new one.");
        }

        public void ErrorInvalidTypicalNewDescription(ALocalTypical objTypical, string sDescription)
        {
            throw new Exception("Invalid typical description. Please specify a new one.");
        }

        public void ErrorInvalidTypicalNewName(ALocalTypical objTypical, string sName)
        {
            throw new Exception("Invalid typical name. Please specify a new one.");
        }

        public void ErrorInvalidTypicalNewThumbnail(ALocalTypical objTypical, IThumbnail objThumbnail)
        {
            throw new Exception("Invalid typical thumbnail. Please try selecting an image of type PNG, JPG or BMP.");
        }

        public void ErrorInvalidTypicalNewProject(ALocalTypical objTypical, IProject objProject)
        {
            throw new Exception("Invalid Project");
        }

        #endregion
    }
}
