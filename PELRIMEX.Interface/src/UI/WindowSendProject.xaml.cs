/*
 * Sends one document to a warehouse recipient. The input is copied to a private temp file, and a
 * PELRIMEX project is parsed so its units can be edited. Proceed validates the destination and
 * title, writes the unit edits into the temp file and uploads it on a BackgroundWorker through
 * WarehouseClient. The client reports each phase through the listener methods, which marshal onto
 * the Dispatcher when called off the UI thread. _bUploading blocks closing during a send; the
 * failure and finish callbacks clear it, and most of them also delete the temp file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using PELRIMEX.Warehouse.Client;
using PELRIMEX.Common.Interface;
using System.IO;
using System.ComponentModel;
using JaldeFen.NET.Client;
using JaldeFen.NET.Client.Controllers;
using PELRIMEX.Warehouse.Core;
using PELRIMEX.Common.Interface.Services;
using System.Threading;
using PELRIMEX.IO.File.Data;
using PELRIMEX.IO.File.Parser;

namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Interaction logic for WindowSendProject.xaml
    /// </summary>
    public partial class WindowSendProject : Window, IWarehouseClientListener, ISendMessageListener, ILoginRequester
    {
        /// <summary>
        /// Performs the upload and reports back through this window's listener methods; it is
        /// registered in Initialize and unregistered in Window_Closing.
        /// </summary>
        private WarehouseClient _objClient;
        /// <summary>
        /// Path of the temp copy that is parsed, edited and uploaded; Cleanup deletes the file and
        /// sets this to null.
        /// </summary>
        private string _sAttachmentTempPath;
        private DocumentType _objDocumentType;
        /// <summary>
        /// The sending user, taken from the current session in Initialize and exposed through
        /// Sender.
        /// </summary>
        private JaldeFen.NET.Client.NetWS.BRAVAFEN_USER _objUserSender;
        /// <summary>
        /// Set on the UI thread just before the worker starts, and cleared by the failure and
        /// finish callbacks or by a worker exception; while it is true, Window_Closing cancels
        /// every close.
        /// </summary>
        private bool _bUploading;

        /// <summary>
        /// Attachments of the delivered message, set only in ShowMessageSent; null until a send
        /// finishes.
        /// </summary>
        private Document[] _arrSentDocuments;
        /// <summary>
        /// The parsed project, null unless IsPELRIMEX; its unit settings are overwritten from the
        /// options control before each send.
        /// </summary>
        private PELRIMEXProject _objPELRIMEXProject;

        /// <summary>
        /// Writes the bytes to a new temp file, then initializes with that path.
        /// </summary>
        internal WindowSendProject(byte[] arrBytes, DocumentType objType)
        {
            this.Initialize(SaveToTemp(arrBytes), objType);
        }

        /// <summary>
        /// Copies the source file to a new temp file, so later unit edits and the deletion in
        /// Cleanup touch only the copy, never the caller's file.
        /// </summary>
        internal WindowSendProject(string sTempFilePath, DocumentType objType)
        {
            this.Initialize(SaveToTemp(sTempFilePath), objType);
        }

        /// <summary>
        /// Stores the path and type, builds the controls, then parses the project;
        /// InitializeComponent has to come first because ucExportImportOptions is created by it.
        /// </summary>
        private void Initialize(string sTempFilePath, DocumentType objDocumentType)
        {
            _sAttachmentTempPath = sTempFilePath;
            _objDocumentType = objDocumentType;

            DialogAutoPositioner.AttachPositionerToWindow(this, ServiceMain.UserSettings);

            InitializeComponent();

            // Only PELRIMEX files are parsed here; for other document types _objPELRIMEXProject
            // stays null and SavePELRIMEXChanges returns early.
            if (this.IsPELRIMEX)
            {
                // A parse failure here throws out of the constructor, so no window is returned.
                _objPELRIMEXProject = PELRIMEXParser.Read(_sAttachmentTempPath);
                this.ucExportImportOptions.FillProjectInfo(_objPELRIMEXProject);
            }

            _objUserSender = JaldeFen.NET.Client.NETClientController.Current.SessionInfo.User;

            _objClient = new WarehouseClient(ServiceLogger.Logger);
            // Registered under both listener interfaces; Window_Closing removes both, and only
            // when no upload is running.
            _objClient.AddListener((IWarehouseClientListener)this);
            _objClient.AddListener((ISendMessageListener)this);

            // txtFrom's bindings resolve against this window's public properties, such as Sender.
            txtFrom.DataContext = this;
        }

        /// <summary>
        /// Runs on Proceed. It checks the destination, then the title, and returns after showing a
        /// message if either fails; the message body may be empty. Only the synchronous steps are
        /// inside the try; outcomes of the upload itself arrive later through the listener
        /// callbacks or RunWorkerCompleted.
        /// </summary>
        private void SendProject()
        {
            string sDestinationEmail = this.txtDestinationEmail.Text.Trim();
            // The destination check calls the web service on the UI thread, so the window does not
            // respond until it answers.
            if (!IsValidDestination(sDestinationEmail))
            {
                ShowInvalidDestination();
                return;
            }

            string sTitle = this.txtTitle.Text.Trim();
            if (!IsValidTitle(sTitle))
            {
                ShowInvalidTitle();
                return;
            }

            string sMessage = this.txtMessage.Text.Trim();

            try
            {
                // Unit edits are written into the temp file before the upload starts, so the
                // uploaded file carries them.
                SavePELRIMEXChanges();

                SetupUIToSendMessage();
                DoSendToWarehouse(sDestinationEmail, sTitle, sMessage);
            }
            catch (Exception exc)
            {
                // A failure before the worker starts clears the flag first, so the close requested
                // below is not cancelled by Window_Closing.
                _bUploading = false;

                ServiceLogger.LogMessage(String.Format("**** ERROR trying to send a document to {0}, title {1}. See details below.", sDestinationEmail, sTitle));
                ServiceLogger.LogError(exc);

                Cleanup();
                ShowUnknownError(exc);
                // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
                // return false.
                DialogResult = false;
            }
        }

        /// <summary>
        /// Copies the length fractional, type and precision and the angle type and precision from
        /// the options control into the parsed project, then rewrites the temp file. Documents that
        /// are not PELRIMEX are left as they are.
        /// </summary>
        private void SavePELRIMEXChanges()
        {
            if (!IsPELRIMEX)
                return;

            _objPELRIMEXProject.LengthUnit.Fractional = this.ucExportImportOptions.LengthFractional;
            _objPELRIMEXProject.LengthUnit.Type = this.ucExportImportOptions.LengthType;
            _objPELRIMEXProject.LengthUnit.Precision = this.ucExportImportOptions.LengthPrecision;

            _objPELRIMEXProject.AngleUnit.Type = this.ucExportImportOptions.AngleType;
            _objPELRIMEXProject.AngleUnit.Precision = this.ucExportImportOptions.AnglePrecision;

            PELRIMEXParser.Write(_objPELRIMEXProject, _sAttachmentTempPath);
        }

        /// <summary>
        /// Sets _bUploading on the UI thread before starting, so closing is blocked at once.
        /// SendToWarehouse runs on the worker thread with this window passed in, and its listener
        /// calls arrive on that thread, which is why those methods check the Dispatcher.
        /// RunWorkerCompleted runs back on the UI thread because the worker was created there, so
        /// ShowUnknownError can touch the controls directly.
        /// </summary>
        private void DoSendToWarehouse(string sDestinationEmail, string sTitle, string sMessage)
        {
            _bUploading = true;

            var windowOwner = new WindowOwner(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            var worker = new BackgroundWorker();
            // The lambda captures the validated strings and reads _sAttachmentTempPath when the
            // worker runs.
            worker.DoWork += (sender, e) => _objClient.SendToWarehouse(ServiceMain.WebServiceKey, this, sDestinationEmail, sTitle, sMessage, _sAttachmentTempPath, _objDocumentType);
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // An exception thrown out of SendToWarehouse clears _bUploading and is shown here;
                // the temp file is kept.
                if (e.Error != null) { _bUploading = false; ShowUnknownError(e.Error); }
            };
            worker.RunWorkerAsync();
        }

        #region Cleanup / temporary attached file

        /// <summary>
        /// Deletes the temp file and nulls the path, so a second call finds nothing to delete and
        /// does nothing.
        /// </summary>
        private void Cleanup()
        {
            if (!String.IsNullOrEmpty(_sAttachmentTempPath))
            {
                System.IO.File.Delete(_sAttachmentTempPath);
                _sAttachmentTempPath = null;
            }
        }

        /// <summary>
        /// GetTempFileName creates an empty file with a unique name; that file is deleted and
        /// recreated with the bytes. The path is stored here and again by Initialize.
        /// </summary>
        private string SaveToTemp(byte[] arrBytes)
        {
            string sTempFile = System.IO.Path.GetTempFileName();
            _sAttachmentTempPath = sTempFile;
            System.IO.File.Delete(_sAttachmentTempPath);
            System.IO.File.WriteAllBytes(_sAttachmentTempPath, arrBytes);

            return sTempFile;
        }

        /// <summary>
        /// Works like the byte overload, but here the delete matters: File.Copy without overwrite
        /// throws when the destination exists, and GetTempFileName has already created it.
        /// </summary>
        private string SaveToTemp(string sSourceFile)
        {
            string sTempFile = System.IO.Path.GetTempFileName();
            _sAttachmentTempPath = sTempFile;
            System.IO.File.Delete(_sAttachmentTempPath);
            System.IO.File.Copy(sSourceFile, _sAttachmentTempPath);

            return sTempFile;
        }

        #endregion

        #region Validators

        /// <summary>
        /// For another validations I have decided not to create another
        /// classes hope this will not turn out to be a change for worse.
        /// Instead, validations (which as for know, is not much) are done
        /// directly within this method.
        /// </summary>
        /// <param name="sTitle"></param>
        /// <returns></returns>
        private bool IsValidTitle(string sTitle)
        {
            // The caller trims first, so a title of only spaces arrives empty and is rejected.
            return !String.IsNullOrEmpty(sTitle);
        }

        /// <summary>
        /// This method only check if the email is registered to a BRAVAFEN Desk NET user.
        /// This is accomplished by an call to VerifyEmailAddress
        /// </summary>
        /// <param name="sDestinationEmail"></param>
        /// <returns></returns>
        private bool IsValidDestination(string sDestinationEmail)
        {
            // A non-null user means the address is registered. Any exception from the lookup, such
            // as a network failure, is also treated as an invalid destination, so the user sees
            // the same invalid-destination message.
            try
            {
                JaldeFen.NET.Client.NetWS.BRAVAFEN_USER objBRAVAFENUser = DefaultServiceConnector.GetDefaultClient().VerifyEmailAddress(ServiceMain.WebServiceKey, sDestinationEmail);
                return objBRAVAFENUser != null;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region User Interface Management

        /// <summary>
        /// Shows progress, hides Proceed and locks the three inputs; Cancel stays visible, but
        /// Window_Closing refuses to close while _bUploading is set.
        /// </summary>
        private void SetupUIToSendMessage()
        {
            this.pnlProgressBar.Visibility = Visibility.Visible;
            this.btnProceed.Visibility = Visibility.Hidden;
            this.txtDestinationEmail.IsEnabled = false;
            this.txtTitle.IsEnabled = false;
            this.txtMessage.IsEnabled = false;
        }

        /// <summary>
        /// With true, re-enables the inputs and Proceed for another try. With false, Proceed stays
        /// hidden and the inputs keep their state, so only Cancel is left; the callers that pass
        /// false have already deleted the temp file.
        /// </summary>
        private void SetupUIForAnotherTry(bool bAllowChange)
        {
            if (bAllowChange)
            {
                this.txtDestinationEmail.IsEnabled = true;
                this.txtTitle.IsEnabled = true;
                this.txtMessage.IsEnabled = true;
            }
            this.pnlProgressBar.Visibility = Visibility.Hidden;
            this.btnProceed.Visibility = bAllowChange ? Visibility.Visible : Visibility.Hidden;
        }

        private void ShowInvalidDestination()
        {
            MessageBox.Show(this, WindowSendProjectData.SendProjectResources.InvalidDestination_NotMelnoNiaUser_Message, WindowSendProjectData.SendProjectResources.WarehouseSendProject_Error_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            SetupUIForAnotherTry(true);
        }

        private void ShowInvalidTitle()
        {
            MessageBox.Show(this, WindowSendProjectData.SendProjectResources.InvalidTitle_Message, WindowSendProjectData.SendProjectResources.WarehouseSendProject_Error_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            SetupUIForAnotherTry(true);
        }

        /// <summary>
        /// Stores the attachments, fills the bar and closes after the user dismisses the message.
        /// When called from the worker thread, Dispatcher.Invoke blocks that thread until the
        /// window has closed. Close succeeds because MessageSendFinished clears _bUploading before
        /// calling this.
        /// </summary>
        private void ShowMessageSent(Message objMessage)
        {
            if (this.Dispatcher.CheckAccess())
            {
                _arrSentDocuments = objMessage.Attachments;

                UpdateProgressMessage(WindowSendProjectData.SendProjectResources.MessageSendFinished_Title, 100);
                MessageBox.Show(this, WindowSendProjectData.SendProjectResources.MessageSendFinished, WindowSendProjectData.SendProjectResources.MessageSendFinished_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                Close();
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (EmptyMethodHandler)(() =>
                {
                    _arrSentDocuments = objMessage.Attachments;

                    UpdateProgressMessage(WindowSendProjectData.SendProjectResources.MessageSendFinished_Title, 100);
                    MessageBox.Show(this, WindowSendProjectData.SendProjectResources.MessageSendFinished, WindowSendProjectData.SendProjectResources.MessageSendFinished_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    Close();
                }));
            }
        }

        /// <summary>
        /// The exception is not displayed; the user gets a generic message and the form is reset
        /// for another try.
        /// </summary>
        private void ShowUnknownError(Exception excErro)
        {
            MessageBox.Show(this, WindowSendProjectData.SendProjectResources.WarehouseSendProject_UnkownError_Message, WindowSendProjectData.SendProjectResources.WarehouseSendProject_Error_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            SetupUIForAnotherTry(true);
        }

        /// <summary>
        /// Logs and shows a server-side error, then leaves only Cancel active; both branches do the
        /// same work on the UI thread.
        /// </summary>
        private void ShowErrorMessage(string sMessage)
        {
            if (this.Dispatcher.CheckAccess())
            {
                ServiceLogger.LogMessage(sMessage);

                MessageBox.Show(this, sMessage, WindowSendProjectData.SendProjectResources.WarehouseSendProject_Error_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                SetupUIForAnotherTry(false);
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (EmptyMethodHandler)(() =>
                {
                    ServiceLogger.LogMessage(sMessage);

                    MessageBox.Show(this, sMessage, WindowSendProjectData.SendProjectResources.WarehouseSendProject_Error_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    SetupUIForAnotherTry(false);
                }));
            }
        }

        /// <summary>
        /// Works like ShowErrorMessage, but the document ID goes into the log line only, not into
        /// the message shown.
        /// </summary>
        private void ShowProjectErrorMessage(Document objProject, string sMessage)
        {
            if (this.Dispatcher.CheckAccess())
            {
                ServiceLogger.LogMessage(sMessage + ": " + objProject.DocumentID); 

                MessageBox.Show(this, sMessage, WindowSendProjectData.SendProjectResources.WarehouseSendProject_Error_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                SetupUIForAnotherTry(false);
            }
            else 
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (EmptyMethodHandler)(() =>
                {
                    ServiceLogger.LogMessage(sMessage + ": " + objProject.DocumentID);

                    MessageBox.Show(this, sMessage, WindowSendProjectData.SendProjectResources.WarehouseSendProject_Error_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    SetupUIForAnotherTry(false);
                }));
            }
        }

        /// <summary>
        /// Sets the bar and label, then calls Windows Forms DoEvents to pump pending window
        /// messages. From another thread the update runs through a synchronous Dispatcher.Invoke,
        /// so the caller waits for it.
        /// </summary>
        private void UpdateProgressMessage(string sTitle, int iValue)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.barSendingProgress.Value = iValue;
                this.lblProgress.Content = sTitle;
                System.Windows.Forms.Application.DoEvents();
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (EmptyMethodHandler)(() =>
                {
                    this.barSendingProgress.Value = iValue;
                    this.lblProgress.Content = sTitle;
                    System.Windows.Forms.Application.DoEvents();
                }));
            }
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtDestinationEmail.Focus();
        }

        /// <summary>
        /// While an upload runs, every close is cancelled and the listeners stay registered;
        /// otherwise both registrations are removed.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_bUploading)
            {
                e.Cancel = true;
                return;
            }

            _objClient.RemoveListener((IWarehouseClientListener)this);
            _objClient.RemoveListener((ISendMessageListener)this);
        }

        private void btnProceed_Click(object sender, RoutedEventArgs e)
        {
            SendProject();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Title_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            DragMove();
        }

        #region ISAWarehouseSendProjectListener Members

        public JaldeFen.NET.Client.NetWS.BRAVAFEN_USER Sender
        {
            get { return _objUserSender; }
        }

        public Document[] SentDocuments
        {
            get { return _arrSentDocuments; }
        }

        /// <summary>
        /// True only for PELRIMEX_FILE; it decides whether the project is parsed and whether unit
        /// edits are saved.
        /// </summary>
        public bool IsPELRIMEX
        {
            get
            {
                return _objDocumentType == DocumentType.PELRIMEX_FILE;
            }
        }

        /// <summary>
        /// Clears the flag so the window can close, but keeps the temp file and does not reset the
        /// form, so the progress panel stays up and Cancel is the only way out.
        /// </summary>
        public void InvalidRequester()
        {
            if (this.Dispatcher.CheckAccess())
            {
                _bUploading = false;

                MessageBox.Show(this, WindowSendProjectData.SendProjectResources.WarehouseInvalidRequester_Message, WindowSendProjectData.SendProjectResources.WarehouseInvalidRequester_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
            else 
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (EmptyMethodHandler)(() =>
                {
                    _bUploading = false;

                    MessageBox.Show(this, WindowSendProjectData.SendProjectResources.WarehouseInvalidRequester_Message, WindowSendProjectData.SendProjectResources.WarehouseInvalidRequester_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                }));
            }
        }

        /// <summary>
        /// Shows the reason supplied by the caller and resets the form for another try; the temp
        /// file is kept, so Proceed can send it again.
        /// </summary>
        public void WarehouseServerNotAvailable(string sReason)
        {
            if (this.Dispatcher.CheckAccess())
            {
                _bUploading = false;

                MessageBox.Show(this, sReason, WindowSendProjectData.SendProjectResources.WarehouseServerNotAvailable_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                SetupUIForAnotherTry(true);
            }
            else 
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (EmptyMethodHandler)(() =>
                    {
                        _bUploading = false;

                        MessageBox.Show(this, sReason, WindowSendProjectData.SendProjectResources.WarehouseServerNotAvailable_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        SetupUIForAnotherTry(true);
                    }));
            }
        }

        /// <summary>
        /// Handled like InvalidRequester: the flag is cleared, and the temp file and form state are
        /// left as they are.
        /// </summary>
        public void WarehouseWrongCoreVersion()
        {
            if (this.Dispatcher.CheckAccess())
            {
                _bUploading = false;
                MessageBox.Show(this, WindowSendProjectData.SendProjectResources.WarehouseWrongCoreVersion_Message, WindowSendProjectData.SendProjectResources.WarehouseWrongCoreVersion_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
            else 
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (EmptyMethodHandler)(() =>
                {
                    _bUploading = false;

                    MessageBox.Show(this, WindowSendProjectData.SendProjectResources.WarehouseWrongCoreVersion_Message, WindowSendProjectData.SendProjectResources.WarehouseWrongCoreVersion_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                }));
            }
        }

        /// <summary>
        /// The server rejected an address that passed the local check; the temp file is deleted and
        /// only Cancel remains.
        /// </summary>
        public void InvalidDestination(string sDestinationEmail)
        {
            _bUploading = false;
            Cleanup();
            ShowErrorMessage(WindowSendProjectData.SendProjectResources.InvalidDestination_ServerError_Message);
        }

        public void MessageSendFailed(Document objProject)
        {
            _bUploading = false;
            Cleanup();
            ShowProjectErrorMessage(objProject, WindowSendProjectData.SendProjectResources.MessageSendFailed);
        }

        /// <summary>
        /// _bUploading is cleared before ShowMessageSent calls Close; otherwise Window_Closing
        /// would cancel that close.
        /// </summary>
        public void MessageSendFinished(PELRIMEX.Warehouse.Core.Message objMessage)
        {
            _bUploading = false;
            Cleanup();
            ShowMessageSent(objMessage);
        }

        /// <summary>
        /// Start callbacks reset the bar to 0 and finish callbacks set it to 100, so the bar shows
        /// progress within the current phase only.
        /// </summary>
        public void MessageSendStarted(Document objProject)
        {
            UpdateProgressMessage(WindowSendProjectData.SendProjectResources.MessageSendStarted, 0);
        }

        /// <summary>
        /// Takes no document, so the generic ShowErrorMessage is used instead of
        /// ShowProjectErrorMessage.
        /// </summary>
        public void DocumentInitializationFailed()
        {
            _bUploading = false;
            Cleanup();
            ShowErrorMessage(WindowSendProjectData.SendProjectResources.ProjectInitializationFailed);
        }

        public void DocumentInitializationFinished(Document objProject)
        {
            UpdateProgressMessage(WindowSendProjectData.SendProjectResources.ProjectInitializationFinished, 100);
        }

        public void DocumentInitializationStarted()
        {
            UpdateProgressMessage(WindowSendProjectData.SendProjectResources.ProjectInitializationStarted, 0);
        }

        public void UpdateProjectInfoFailed(Document objProject)
        {
            _bUploading = false;
            Cleanup();
            ShowProjectErrorMessage(objProject, WindowSendProjectData.SendProjectResources.UpdateProjectInfoFailed);
        }

        public void UpdateProjectInfoFinished(Document objProject)
        {
            UpdateProgressMessage(WindowSendProjectData.SendProjectResources.UpdateProjectInfoFinished, 100);
        }

        public void UpdateProjectInfoStarted(Document objProject)
        {
            UpdateProgressMessage(WindowSendProjectData.SendProjectResources.UpdateProjectInfoStarted, 0);
        }

        public void UploadFailed(Document objProject)
        {
            _bUploading = false;
            Cleanup();
            ShowProjectErrorMessage(objProject, WindowSendProjectData.SendProjectResources.UploadFailed);
        }

        public void UploadFinished(Document objProject)
        {
            UpdateProgressMessage(WindowSendProjectData.SendProjectResources.UploadFinished, 100);
        }

        public void UploadProgressChanged(Document objProject, int iPctUploaded)
        {
            // Clamps the percentage to 0 to 100: 130 shows as 100, and -5 shows as 0.
            UpdateProgressMessage(WindowSendProjectData.SendProjectResources.UploadProgressChanged, Math.Max(Math.Min(100, iPctUploaded), 0));
        }

        public void UploadStarted(Document objProject)
        {
            UpdateProgressMessage(WindowSendProjectData.SendProjectResources.UploadStarted, 0);
        }

        #endregion

        #region  ILoginRequester Members

        /// <summary>
        /// Called by the client, possibly on the worker thread. Off the UI thread the login runs
        /// through Dispatcher.Invoke. The finally block sets the flag even if DoRequestLogin
        /// throws, and the loop polls it every 50 ms before returning the session, or null when the
        /// login was not completed.
        /// </summary>
        public LoginSession RequestLogin()
        {   
            if (this.Dispatcher.CheckAccess())
            {
                return DoRequestLogin();
            }
            else 
            {
                bool bFinishedRequesting = false;
                LoginSession objResult = null;
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (EmptyMethodHandler)(() =>
                {
                    try
                    {
                        objResult = DoRequestLogin();
                    }
                    finally 
                    {
                        bFinishedRequesting = true;
                    }
                }));

                while (!bFinishedRequesting)
                {
                    Thread.Sleep(50);
                }

                return objResult;
            }
        }

        /// <summary>
        /// Shows the login dialog only when there is no controller or no session, and returns null
        /// if that dialog doesn't end with OK. Otherwise it wraps the session key and the user's
        /// ID, email and name in a LoginSession.
        /// </summary>
        private LoginSession DoRequestLogin()
        {
            if (NETClientController.Current == null || NETClientController.Current.SessionInfo == null)
            {
                var windowOwner = new WindowOwner(new System.Windows.Interop.WindowInteropHelper(this).Handle);
                if (NETInterfaceController.DoLogin(windowOwner, ServiceLogger.Logger) != System.Windows.Forms.DialogResult.OK) return null;
            }

            var objUser = NETClientController.Current.SessionInfo.User;
            return new LoginSession(NETClientController.Current.SessionInfo.Key, new WarehouseUser(objUser.ID, objUser.Email, objUser.Name));
        }

        #endregion

        /// <summary>
        /// A parameterless delegate type; Dispatcher.Invoke takes a Delegate, so each lambda is
        /// cast to this type to give it one.
        /// </summary>
        private delegate void EmptyMethodHandler();
    }
}
