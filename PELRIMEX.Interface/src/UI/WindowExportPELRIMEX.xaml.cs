/*
 * Shows a modal dialog that prepares a project for saving as a .pelrimex file. When the window
 * loads, it checks each library the project uses against the local cache and the web service, and
 * lists any that fail. It then opens a save-file dialog straight away. The Proceed button is
 * enabled only when a file name is chosen and every library is valid or the user has ticked the
 * acknowledgement box. On Proceed, the unit settings from the options control are copied onto the
 * project and the dialog closes with DialogResult true. The caller then reads the changed project
 * from ProjectToExport.
 */
using System;
using System.Windows;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Interface.Classes;
using System.Collections.ObjectModel;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Entities;
using PELRIMEX.Common.Interface.PELRIMEXLibraryService;

namespace PELRIMEX.Interface.UI
{
    public partial class WindowExportPELRIMEX : Window
    {
        #region Constants

        private const string CONST_S_PELRIMEX_FILE_FILTER = "PELRIMEX files (*.pelrimex)|*.pelrimex";
        private const string CONST_S_UNIT_NOT_PROPERLY_FILLED = "Unit info not properly filled. Error message: {0}";
        private const string CONST_S_UNIT_NOT_PROPERLY_FILLED_TITLE = "Unit info not properly filled";
        private const string CONST_S_PARSER_ERROR = "There was an parse error while saving your PELRIMEX file: {0}\nPlease try again or contact the Contoso support team at support@contoso.example.";
        private const string CONST_S_PARSER_ERROR_TITLE = "Parse error";
        private const string CONST_S_UNKNOWN_ERROR = "There was an unexpected error while saving your PELRIMEX file: \n{0}\nPlease try again or contact the Contoso support team at support@contoso.example.";
        private const string CONST_S_UNKNONW_ERROR_TITLE = "Unexpected error";
        #endregion

        #region Instance attributes
        
        /// <summary>
        /// The caller's own project instance. ChoosePELRIMEXFile and SetUnitValues write into it,
        /// so the caller sees their changes through ProjectToExport.
        /// </summary>
        private PELRIMEXProject _objPELRIMEXProject;

        #endregion

        #region Instance properties

        public PELRIMEXProject ProjectToExport
        {
            get { return _objPELRIMEXProject; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The grid is bound to the collection before it has any rows; because it is an
        /// ObservableCollection, rows added later in Window_Loaded still appear.
        /// </summary>
        internal WindowExportPELRIMEX(PELRIMEXProject objPELRIMEXProject)
        {
            InitializeComponent();

            _objPELRIMEXProject = objPELRIMEXProject;

            dgInvalidLibraries.ItemsSource = _lstInvalidLibraries;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Runs once from Window_Loaded. The list must be filled before CheckInvalidLibrariesList,
        /// because the panel visibility and the Proceed state both read its Count. On any failure
        /// it logs the error, shows a warning and closes with DialogResult false.
        /// </summary>
        private void StartForms()
        {
            try
            {
                FillProjectInfo();
                CheckInvalidLibrariesList();
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(@"***Error trying to read an PELRIMEX file. See details below.");
                ServiceLogger.LogError(ex);

                MessageBox.Show(this, string.Format(CONST_S_UNKNOWN_ERROR, ex.Message), CONST_S_UNKNONW_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);

                this.DialogResult = false;
                this.Close();
            }
        }

        private void FillProjectInfo()
        {
            var usedLibraries = _objPELRIMEXProject.GetUsedLibraries();

            FillInvalidLibrariesList(usedLibraries);

            ucExportImportOptions.FillProjectInfo(_objPELRIMEXProject);
        }

        /// <summary>
        /// Rows for the invalid-libraries grid. FillInvalidLibrariesList clears and refills it, and
        /// its Count decides the panel visibility and whether the acknowledgement box is needed.
        /// </summary>
        private ObservableCollection<PELRIMEXInvalidLibraryInfo> _lstInvalidLibraries = new ObservableCollection<PELRIMEXInvalidLibraryInfo>();

        /// <summary>
        /// Looks up each used library by Id in the local cache, then validates it with
        /// CheckLibrary. A library that passes adds no row; each LibrarySearchError adds exactly
        /// one row carrying that error's status.
        /// </summary>
        private void FillInvalidLibrariesList(PELRIMEXLibrary[] arrUsedLibraries)
        {
            _lstInvalidLibraries.Clear();

            foreach (PELRIMEXLibrary objPELRIMEXLibrary in arrUsedLibraries)
            {
                ILIBRARY objLibrary = ServiceCache.SearchLibraryInAllLocations(objPELRIMEXLibrary.Id);

                //The exception will be raised if not found
                try
                {
                    CheckLibrary(objLibrary);
                }
                catch (LibrarySearchError ex)
                {
                    // CheckLibrary is reached with the lookup result even when it is null;
                    // in that case the row is built with empty author, name and version.
                    _lstInvalidLibraries.Add(new PELRIMEXInvalidLibraryInfo(objLibrary?.Author?.Name, objLibrary?.Name, objLibrary != null ? objLibrary.Version : default, ex.ErrorType));
                }
            }
        }

        /// <summary>
        /// Checks if we should hide the invalid libraries registry.
        /// </summary>
        private void CheckInvalidLibrariesList()
        {
            if (_lstInvalidLibraries.Count == 0)
                this.pnlInvalidLibraries.Visibility = Visibility.Collapsed;
            else
                this.pnlInvalidLibraries.Visibility = Visibility.Visible;

            SetProceedStatus();
        }

        private void SetProceedStatus()
        {
            // Example: project set, file "a.pelrimex", two invalid libraries, box unchecked gives
            // disabled; ticking the box enables it; with zero invalid libraries the box is
            // ignored.
            this.btnProceed.IsEnabled = ((_objPELRIMEXProject != null) && (txtFileToSave.Text.Length > 0) && ((_lstInvalidLibraries.Count == 0) || (chkPossibleErrorsAgreement.IsChecked.GetValueOrDefault() == true)));
        }

        /// <summary>
        /// The dialog opens pre-filled with the project's current file name. Proceed is disabled
        /// first, then recomputed, unless the dialog ends with an empty file name.
        /// </summary>
        private void ChoosePELRIMEXFile()
        {
            Microsoft.Win32.SaveFileDialog objPELRIMEXFileDialog = new Microsoft.Win32.SaveFileDialog();
            objPELRIMEXFileDialog.CheckPathExists = true;
            objPELRIMEXFileDialog.DefaultExt = "pelrimex";
            objPELRIMEXFileDialog.Filter = CONST_S_PELRIMEX_FILE_FILTER;
            objPELRIMEXFileDialog.FileName = _objPELRIMEXProject.Filename;

            bool? bResult = objPELRIMEXFileDialog.ShowDialog(this);

            this.btnProceed.IsEnabled = false;
            
            if (bResult == true)
            {
                // On OK the chosen path goes into both the project and the text box, and
                // SetProceedStatus then checks the text box.
                _objPELRIMEXProject.Filename = txtFileToSave.Text = objPELRIMEXFileDialog.FileName;

                SetProceedStatus();
            }
            else if (objPELRIMEXFileDialog.FileName != null && objPELRIMEXFileDialog.FileName.Length > 0)
            {
                SetProceedStatus();   
            }
            else
            {
                this.btnProceed.IsEnabled = false;
            }
        }

        /// <summary>
        /// Sets the values on the project
        /// </summary>
        private void SetUnitValues()
        {
            // Copies the options control's values onto the project's length and angle units. An
            // ArgumentException thrown while copying is caught in btnProceed_Click.
            _objPELRIMEXProject.LengthUnit.Fractional = ucExportImportOptions.LengthFractional;
            _objPELRIMEXProject.LengthUnit.Type = ucExportImportOptions.LengthType;
            _objPELRIMEXProject.LengthUnit.Precision = ucExportImportOptions.LengthPrecision;
            _objPELRIMEXProject.AngleUnit.Type = ucExportImportOptions.AngleType;
            _objPELRIMEXProject.AngleUnit.Precision = ucExportImportOptions.AnglePrecision;
        }

        private bool IsValidPrecisionNumber(string sPrecisionValue, out int iResult)
        {
            // Returns false and sets iResult to 0 for text that is not a whole number, such as
            // "2.5" or null.
            return Int32.TryParse(sPrecisionValue, out iResult);
        }

        /// <summary>
        /// Returns normally only when the server has the library and its version equals the local
        /// one. A null server result throws the not-published status, and a version mismatch throws
        /// the outdated status.
        /// </summary>
        private void CheckLibrary(ILIBRARY objLine)
        {
            try
            {
                // Try to get the library in the pelrimex server. If it does not exist, the idsserver will raise a fault exception.
                ContentCommunityLibrary objLibrary = ServiceWeb.GetLibraryByNumber(objLine.Author.Number, objLine.Number);

                // If we have a null object it means the library exists but is not yet published as a community library.
                if (objLibrary == null)
                    throw new LibrarySearchError(LibraryNotPublishedStatus.SingleInstance);

                // If the library versions are different throws an exception.
                if (objLibrary.Version != objLine.Version)
                    throw new LibrarySearchError(LibraryOutdatedStatus.SingleInstance);
            }
            catch (LibrarySearchError)
            {
                // Rethrown unchanged so the not-published and outdated statuses are not replaced
                // by the general catch below.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged and reported as the search-error status.
                ServiceLogger.LogError(ex);
                // If there was a faul exception, it means the library does not exist in the public folder (or there was another web service error, but we are considering it has not been published)
                throw new LibrarySearchError(LibrarySearchErrorStatus.SingleInstance);
            }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Checking and unchecking both recompute the Proceed state, so clearing the box disables
        /// Proceed again while invalid libraries exist.
        /// </summary>
        private void chkPossibleErrorsAgreement_Checked(object sender, RoutedEventArgs e)
        {
            SetProceedStatus();
        }
        
        private void chkPossibleErrorsAgreement_Unchecked(object sender, RoutedEventArgs e)
        {
            SetProceedStatus();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Project info and the library list are filled first; the save dialog then opens right
            // away.
            StartForms();

            ChoosePELRIMEXFile();
        }
        #endregion

        private void btnChooseFile_Click(object sender, RoutedEventArgs e)
        {
            ChoosePELRIMEXFile();
        }

        /// <summary>
        /// On success the units are written and DialogResult true closes the dialog. Either failure
        /// shows a message and leaves the window open so the user can correct the values or retry.
        /// </summary>
        private void btnProceed_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetUnitValues();

                this.DialogResult = true;
                this.Close();
                
            }
            catch (ArgumentException ex)
            {
                // An ArgumentException is treated as bad unit input and shown as information
                // without logging.
                MessageBox.Show(this, string.Format(CONST_S_UNIT_NOT_PROPERLY_FILLED, ex.Message), CONST_S_UNIT_NOT_PROPERLY_FILLED_TITLE, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(string.Format(CONST_S_PARSER_ERROR, ex.Message));
                ServiceLogger.LogError(ex);

                MessageBox.Show(this, string.Format(CONST_S_PARSER_ERROR, ex.Message), CONST_S_PARSER_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
 
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel sets DialogResult false explicitly; btnClose_Click below closes without
            // setting DialogResult.
            this.DialogResult = false;
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Carries an ILibraryStatus from CheckLibrary to FillInvalidLibrariesList. Its message is
        /// the status title.
        /// </summary>
        private class LibrarySearchError : Exception
        {
            private ILibraryStatus _objErrorType;

            public LibrarySearchError(ILibraryStatus objErrorType)
                : base(objErrorType.GetStatusTitle())
            {
                _objErrorType = objErrorType;
            }

            public ILibraryStatus ErrorType
            {
                get { return _objErrorType; }
            }
        }
    }
}
