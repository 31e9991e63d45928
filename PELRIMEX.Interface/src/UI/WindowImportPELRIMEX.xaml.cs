/*
 * Runs a modal dialog for importing a PELRIMEX file: it asks for a file, parses it, checks its
 * libraries and lets the user set unit options before confirming. Window_Loaded and the
 * choose-file button both go through ChoosePELRIMEXFile, then ReadFile, then FillProjectInfo,
 * after which the options control is filled and SetProceedStatus decides whether Proceed is
 * enabled. Proceed calls ImportFile, which copies the chosen options onto the working project and
 * closes with DialogResult true. Callers then read LoadedProject and OriginalProject, which both
 * return null whenever Proceed is disabled.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PELRIMEX.IO.File.Parser;
using Microsoft.Win32;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Interface.UserControls;
namespace PELRIMEX.Interface.UI
{
    public partial class WindowImportPELRIMEX : Window
    {
        private const string CONST_S_PELRIMEX_FILE_FILTER = "PELRIMEX files (*.pelrimex)|*.pelrimex";
        private const string CONST_S_UNIT_NOT_PROPERLY_FILLED = "Unit info not properly filled. Error message: {0}";
        private const string CONST_S_UNIT_NOT_PROPERLY_FILLED_TITLE = "Unit info not properly filled";
        private const string CONST_S_PARSER_ERROR = "There was an parse error while saving your PELRIMEX file: {0}\nPlease try again or contact our Support Team.";
        private const string CONST_S_PARSER_ERROR_TITLE = "Unexpected error";
        private const string CONST_S_UNKNOWN_ERROR = "There was an unknown error while saving your PELRIMEX file: \n{0}\nPlease try again or contact our Support Team.";
        private const string CONST_S_UNKNONW_ERROR_TITLE = "Unexpected error";
        private PELRIMEXProject _objOriginalPELRIMEXProject;
        private PELRIMEXProject _objPELRIMEXProject;
        private bool _bRequireInstalledLibrary;

        /// <summary>
        /// This marks errors raised while reading the file, so ChoosePELRIMEXFile can report them with
        /// the parse message instead of the generic one.
        /// </summary>
        private class ImportParseError : Exception
        {
            /// <summary>
            /// Keeps the parser's message as its own and the parser exception as InnerException, so
            /// the dialog can show the message and the cause stays available.
            /// </summary>
            public ImportParseError(Exception excParseError) : base(excParseError.Message, excParseError) { }
        }
        #region Constructors
        /// <summary>
        /// Library checks are required by default; the other constructor lets the caller switch
        /// them off.
        /// </summary>
        internal WindowImportPELRIMEX()
        {
            InitializeComponent();

            this.ucMissingLibraries.MsgError = CONST_S_ERROR_MSG;
            this.ucMissingLibraries.MsgWarning = CONST_S_WARNING_MSG;
            _bRequireInstalledLibrary = true;
        }
        internal WindowImportPELRIMEX(bool bRequireInstalledLibrary)
        {
            InitializeComponent();

            this.ucMissingLibraries.MsgError = CONST_S_ERROR_MSG;
            this.ucMissingLibraries.MsgWarning = CONST_S_WARNING_MSG;
            _bRequireInstalledLibrary = bRequireInstalledLibrary;

        }
        /// <summary>
        /// Field initializers run before either constructor body, so these messages are already set
        /// when the constructors hand them to ucMissingLibraries.
        /// </summary>
        private string CONST_S_ERROR_MSG = "Some libraries within this file could not be found; they were not found locally or online. Please contact the file author and ask to have the missing libraries published.";
        private string CONST_S_WARNING_MSG = "This PELRIMEX file cannot be imported because the libraries above are not installed. Please install them before proceeding.";
        #endregion

        #region events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ChoosePELRIMEXFile();
            }
            catch (Exception excException)
            {
                ServiceLogger.LogError(excException);
                MessageBox.Show(this, string.Format(CONST_S_UNKNOWN_ERROR, excException.Message), CONST_S_UNKNONW_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion
        #region methods
        private void FillProjectInfo()
        {

            // Without the library requirement the library list is hidden and never filled, and
            // SetProceedStatus then skips both library checks.
            if (!_bRequireInstalledLibrary)
            {
                this.ucMissingLibraries.HideControls();
                return;
            }
            ucMissingLibraries.Libraries = _objPELRIMEXProject.GetUsedLibraries();
            ucMissingLibraries.FillInvalidLibrariesList();
        }
        private void SetProceedStatus()
        {
            SetProceedStatus(null, null);
        }
        /// <summary>
        /// Has the routed-event signature so it can serve as a handler; the parameterless overload
        /// passes nulls, which this method never reads.
        /// </summary>
        private void SetProceedStatus(object sender, RoutedEventArgs e)
        {

            // Checks run in order and the first failing one disables Proceed: no file path, no
            // parsed project, unresolved libraries, then invalid libraries that are not all
            // installed.
            if (txtFileToLoad.Text.Length == 0)
            {
                btnProceed.IsEnabled = false;
                return;
            }
            if (_objPELRIMEXProject == null)
            {
                btnProceed.IsEnabled = false;
                return;
            }
            if (ucMissingLibraries.UnresolvedLibraries.Count > 0 && _bRequireInstalledLibrary)
            {
                btnProceed.IsEnabled = false;
                return;
            }
            // Invalid libraries block Proceed only until every one of them is installed. With 3
            // invalid and 2 installed, 3 != 2 keeps Proceed disabled; with 3 and 3 it passes on.
            if (ucMissingLibraries.InvalidLibraries.Count > 0 && _bRequireInstalledLibrary)
            {
                int iLibraryTotal = ucMissingLibraries.InvalidLibraries.Count;
                int iLibrariesInstalled = (from objLibrary in ucMissingLibraries.InvalidLibraries.ToList()
                                           where objLibrary.Installed
                                           select objLibrary).Count();

                if (iLibraryTotal != iLibrariesInstalled)
                {
                    btnProceed.IsEnabled = false;
                    return;
                }
            }
            Cursor = Cursors.Arrow;
            // The library warning is hidden only after every check has passed.
            ucMissingLibraries.lblWarning.Visibility = System.Windows.Visibility.Hidden;
            btnProceed.IsEnabled = true;
        }
        private void ChoosePELRIMEXFile()
        {
            OpenFileDialog objDlg = new OpenFileDialog();
            objDlg.CheckPathExists = true;
            objDlg.DefaultExt = "pelrimex";
            objDlg.Filter = CONST_S_PELRIMEX_FILE_FILTER;

            // A cancelled dialog returns before anything is reset, so a previously loaded project
            // and the Proceed state stay as they were.
            if (objDlg.ShowDialog(this) == false)
            {
                return;
            }
            // Clearing these first means a failed read leaves Proceed disabled and LoadedProject
            // null, since the parse-error branch returns before SetProceedStatus runs.
            btnProceed.IsEnabled = false;
            _objPELRIMEXProject = null;
            try
            {
                ReadFile(objDlg.FileName);
            }

            catch (ImportParseError excImportError)
            {
                MessageBox.Show(this, string.Format(CONST_S_PARSER_ERROR, excImportError.Message), CONST_S_PARSER_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            this.ucExportImportOptions.FillProjectInfo(_objPELRIMEXProject);
            SetProceedStatus();
        }
		private void ReadFile(string sFile)
        {
            try
            {
                // The file is parsed twice so the two fields hold separate results. The import
                // settings are applied only to _objPELRIMEXProject, and _objOriginalPELRIMEXProject keeps
                // the values as read.
                _objPELRIMEXProject = PELRIMEXParser.Read(sFile);
                // If this second read throws, the first result stays in _objPELRIMEXProject, but
                // ChoosePELRIMEXFile has already disabled Proceed, so LoadedProject still returns
                // null.
                _objOriginalPELRIMEXProject = PELRIMEXParser.Read(sFile);
                _objPELRIMEXProject.Filename = sFile;
                _objOriginalPELRIMEXProject.Filename = sFile;
            }

            catch (Exception excException)
            {
                // Any parser exception is logged and wrapped, so ChoosePELRIMEXFile can tell it
                // apart from other errors.
                ServiceLogger.LogError(excException);
                throw new ImportParseError(excException);
            }
			
            // The path box is updated only after both reads succeed, so it never shows a file that
            // failed to parse.
            txtFileToLoad.Text = sFile;
            FillProjectInfo();
        }
        private void ImportFile()
        {
            try
            {
                // An ArgumentException from these setters leaves DialogResult unset and the window
                // open, letting the user correct the options and press Proceed again.
                SetAdvancedValues();
                this.DialogResult = true;
                this.Close();
            }

            catch (ArgumentException excParse)
            {
                MessageBox.Show(this, string.Format(CONST_S_UNIT_NOT_PROPERLY_FILLED, excParse.Message),
                                CONST_S_UNIT_NOT_PROPERLY_FILLED_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Writes only to the working project, so OriginalProject keeps the unit and level settings
        /// as parsed.
        /// </summary>
        private void SetAdvancedValues()
        {
            _objPELRIMEXProject.LengthUnit.Fractional = ucExportImportOptions.LengthFractional;
            _objPELRIMEXProject.LengthUnit.Type = ucExportImportOptions.LengthType;
            _objPELRIMEXProject.LengthUnit.Precision = ucExportImportOptions.LengthPrecision;
            _objPELRIMEXProject.AngleUnit.Type = ucExportImportOptions.AngleType;
            _objPELRIMEXProject.AngleUnit.Precision = ucExportImportOptions.AnglePrecision;

            _objPELRIMEXProject.RespectLevelsAndElevations = ucExportImportOptions.RespectLevelsAndElevation;
        }

        private bool IsValidPrecisionNumber(string sPrecisionValue, out int iResult)
        { 
            // When parsing fails, for example "abc" or an empty string, TryParse returns false and
            // sets iResult to 0.
            return int.TryParse(sPrecisionValue, out iResult);
        }
        #endregion

        #region buttons
        private void btnChooseFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ChoosePELRIMEXFile();
            }
            catch (Exception excException)
            {
                ServiceLogger.LogError(excException);
                MessageBox.Show(this, string.Format(CONST_S_UNKNOWN_ERROR, excException.Message), CONST_S_UNKNONW_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void btnProceed_Click(object sender, RoutedEventArgs e)
        {
            ImportFile();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog makes ShowDialog return false
            // to the caller.
            this.DialogResult = false;
            this.Close();
        }
        private void Window_Activated(object sender, EventArgs e)
        {
        }
        private void Title_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // DragMove lets the user move the window by pressing the left mouse button on the
            // title element.
            DragMove();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so a ShowDialog call returns false as it does
            // for Cancel.
            this.Close();
        }
        #endregion
        public PELRIMEXProject LoadedProject
        {
            get
            {
                // Proceed being enabled shows that SetProceedStatus passed for the current file,
                // so while it is disabled, for example after a parse error or with libraries still
                // missing, callers get null.
                if (btnProceed.IsEnabled == false)
                    return null;
                return _objPELRIMEXProject;
            }
        }

        public PELRIMEXProject OriginalProject
        {
            get
            {
                // Uses the same Proceed gate as LoadedProject, so both properties are either null
                // together or hold the two reads of the same file.
                if (btnProceed.IsEnabled == false)
                    return null;
                return _objOriginalPELRIMEXProject;
            }
        }
    }
}
