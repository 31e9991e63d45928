/*
 * Collects unit settings for an export or import: length and angle unit types and precisions, a
 * fractional-length flag and whether levels and elevations are respected. The constructor fills
 * both combo boxes with enum names and collapses the advanced panel. FillProjectInfo can then
 * preselect values from a project by those same names, and the read-only properties parse the
 * controls back, throwing ArgumentException with a user-facing message when input is missing or
 * invalid. The levels and elevations choice is loaded from a stored setting when the control loads
 * and is saved again from the check box handler.
 */
namespace PELRIMEX.Interface.UserControls
{
    #region Name Space Inclusions

    using System;
    using PELRIMEX.Core.Entities;
    using System.Windows;
    using System.Windows.Controls;
    using PELRIMEX.IO.File.Data;
    using PELRIMEX.Common.Interface.Services;

    #endregion

    /// <summary>
    /// Interaction logic for ExportImportAdvancedOption.xaml
    /// </summary>
    public partial class ExportImportAdvancedOption : UserControl
    {
        #region Properties

        #region OptionEnabled

        /// <summary>
        /// Wrapper for OptionEnabledProperty, which is registered at the end of the class.
        /// </summary>
        public bool OptionEnabled
        {
            get { return (bool)GetValue(OptionEnabledProperty); }
            set { SetValue(OptionEnabledProperty, value); }
        }

        #endregion

        #region LengthType

        /// <summary>
        /// Get the Length type
        /// </summary>
        public ScaleUnitType LengthType
        {
            get
            {
                // The items are the enum names set in InitializeAttributes, so parsing the
                // selected item's text maps back to the value. With no selection it throws instead
                // of using a default.
                if (cboLengthType.SelectedItem == null)
                {
                    throw new ArgumentException(CONST_S_INVALID_LENGTH_TYPE);
                }

                return (ScaleUnitType)Enum.Parse(typeof(ScaleUnitType), cboLengthType.SelectedItem.ToString());
            }
        }

        #endregion

        #region LengthPrecision

        /// <summary>
        /// Get the length precision.
        /// </summary>
        public int LengthPrecision
        {
            get
            {
                int iLengthPrecision = 0;
                // Blank text and text that int.TryParse rejects both give the "fill in" message,
                // while a parsed negative number gets the separate range message. For example,
                // "abc" fails here, "-2" fails below, and "3" returns 3.
                if (txtLengthPrecision.Text.Trim().Length == 0 || !int.TryParse(txtLengthPrecision.Text, out iLengthPrecision))
                {
                    throw new ArgumentException(CONST_S_INCORRECT_LENGTH_PRECISION);
                }

                if (iLengthPrecision < 0)
                {
                    throw new ArgumentException(CONST_S_INVALID_LENGTH_PRECISION);
                }

                return iLengthPrecision;
            }
        }

        #endregion

        #region LengthFractional

        /// <summary>
        /// Length fractional
        /// </summary>
        public bool LengthFractional
        {
            // A null, indeterminate state counts as not fractional.
            get { return chkLengthFractional.IsChecked == true; }
        }
        #endregion

        #region RespectLevelAndElevation
        public bool RespectLevelsAndElevation
        {
            get { return (chkRespectLevelsElevations.IsChecked.Value); }
        }

        #endregion

        #region AngleType
        /// <summary>
        /// Get the angle type
        /// </summary>
        public AngleUnitType AngleType
        {
            get
            {
                if (cboAngleType.SelectedItem == null)
                {
                    throw new ArgumentException(CONST_S_INVALID_ANGLE_TYPE);
                }

                // Uses the same name round trip as LengthType.
                return (AngleUnitType)Enum.Parse(typeof(AngleUnitType), cboAngleType.SelectedItem.ToString());
            }
        }

        #endregion

        #region
        /// <summary>
        /// Get the angle Precision
        /// </summary>
        public int AnglePrecision
        {
            get
            {
                int iAnglePrecision;
                // Same rules as LengthPrecision: blank or non-numeric text and negative numbers
                // throw with different messages.
                if (txtAnglePrecision.Text.Trim().Length == 0 || !int.TryParse(txtAnglePrecision.Text, out iAnglePrecision))
                {
                    throw new ArgumentException(CONST_S_INCORRECT_ANGLE_PRECISION);
                }

                if (iAnglePrecision < 0)
                {
                    throw new ArgumentException(CONST_S_INVALID_ANGLE_PRECISION);
                }

                return iAnglePrecision;
            }
        }
        #endregion

        #endregion

        #region Constructors

        public ExportImportAdvancedOption()
        {
            this.InitializeComponent();

            // Runs after InitializeComponent because it fills and hides the named controls created
            // there.
            this.InitializeAttributes();
        }

        private void InitializeAttributes()
        {
            string[] arscaleTypes = Enum.GetNames(typeof(ScaleUnitType));

            cboLengthType.ItemsSource = arscaleTypes;
            
            string[] arrAngleTypes = Enum.GetNames(typeof(AngleUnitType));
            
            cboAngleType.ItemsSource = arrAngleTypes;
            
            // The advanced panel starts hidden; btnAdvancedOptions_Click toggles it between
            // visible and collapsed.
            pnlAdvancedOptions.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Selects combo items by enum name, matching the strings the combos were filled with. A
        /// project without an angle or length unit leaves that group's controls unchanged.
        /// objPELRIMEXProject must not be null.
        /// </summary>
        public void FillProjectInfo(PELRIMEXProject objPELRIMEXProject)
        {
            if (objPELRIMEXProject.AngleUnit != null)
            {
                cboAngleType.SelectedItem = Enum.GetName(typeof(AngleUnitType), objPELRIMEXProject.AngleUnit.Type);
                txtAnglePrecision.Text = objPELRIMEXProject.AngleUnit.Precision.ToString();
            }

            if (objPELRIMEXProject.LengthUnit != null)
            {
                cboLengthType.SelectedItem = Enum.GetName(typeof(ScaleUnitType), objPELRIMEXProject.LengthUnit.Type);
                txtLengthPrecision.Text = objPELRIMEXProject.LengthUnit.Precision.ToString();
                chkLengthFractional.IsChecked = objPELRIMEXProject.LengthUnit.Fractional;
            }
        }
        #endregion

        #region Private Functions

        private void ucExportImportOption_Loaded(object sender, RoutedEventArgs e)
        {
            // External configuration set attribute
            string sRespectLevelsAndElevations =
                ServiceRegistryCommon.GetRegProperty(CONST_S_USE_LEVEL_ELEVATION);
            
            bool blnReUseLevelsAndElevationWhenAvailable = true;
            
            // A missing or unparsable stored value falls back to checked; Boolean.TryParse accepts
            // only "true" or "false" text, in any letter case.
            if (Boolean.TryParse(sRespectLevelsAndElevations, out blnReUseLevelsAndElevationWhenAvailable))
            {
                chkRespectLevelsElevations.IsChecked = blnReUseLevelsAndElevationWhenAvailable;
            }
            else
            {
                chkRespectLevelsElevations.IsChecked = true;
            }
        }
                
        private void btnAdvancedOptions_Click(object sender, RoutedEventArgs e)
        {
            if (pnlAdvancedOptions.Visibility == Visibility.Visible)
            {
                pnlAdvancedOptions.Visibility = Visibility.Collapsed;
            }
            else
            {
                pnlAdvancedOptions.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Checked events raised before the control has loaded, such as from the initial markup
        /// state, are ignored so they cannot overwrite the stored setting. After loading, the state
        /// is saved as "True" or "False" text, which the Loaded handler parses back.
        /// </summary>
        private void chkRespectLevelsElevations_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }

            ServiceRegistryCommon.SetRegProperty(CONST_S_USE_LEVEL_ELEVATION, chkRespectLevelsElevations.IsChecked.Value.ToString());
        }
        #endregion
        
        #region Constants
        private const string CONST_S_INVALID_LENGTH_TYPE = "Please select a length unit type";
        private const string CONST_S_INCORRECT_LENGTH_PRECISION = "Please fill in the length precision";
        private const string CONST_S_INVALID_ANGLE_TYPE = "Please select an angle unit type";
        private const string CONST_S_INCORRECT_ANGLE_PRECISION = "Please fill in the angle precision";
        private const string CONST_S_INVALID_LENGTH_PRECISION = "The length precision must be between 0 and 99";
        private const string CONST_S_INVALID_ANGLE_PRECISION = "The angle precision must be between 0 and 99";
        /// <summary>
        /// Key for the stored levels and elevations setting, shared by the load and save handlers.
        /// </summary>
        private const string CONST_S_USE_LEVEL_ELEVATION = "_PELRIMEXUseLevelAndOrElevation_";
        #endregion
        public static DependencyProperty OptionEnabledProperty =
            DependencyProperty.Register("OptionEnabled", typeof(bool), typeof(ExportImportAdvancedOption));
    }
}
