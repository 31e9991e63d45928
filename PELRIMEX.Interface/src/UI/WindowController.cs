using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;

using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.DataSources.Listeners;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;
using PELRIMEX.Core.Utils.IOLongPaths;
using PELRIMEX.Interface.Localization;
using PELRIMEX.Interface.Model.FSR;
using PELRIMEX.Interface.Services;
using PELRIMEX.Interface.UI.Metro;
using PELRIMEX.Interface.UI.ViewModel;
using PELRIMEX.IO.File.Data;
using PELRIMEX.IO.File.Parser;
using PELRIMEX.Warehouse.Core;

using JaldeFen.NET.Client;
using JaldeFen.Utilities.Logger;

namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Provides a quick API for presenting/displaying top-level windows to advanced
    /// Interface API users (i.e. PRO users)
    /// </summary>
    public static class WindowController
    {
        #region Constants

        private const Int32 CONST_I_TYPICAL_RENDER_QUALITY = 800;
        private const String CONST_S_WAITING_SET_LAST_SELECTION = "Configuring environment...";
        private const String CONST_S_UNEXPECTED_ERROR = "WARNING: an unexpected error has occurred. The system was able to detect it but you may need to repeat your last action. If the problem continues, please contact the support team at support@helpdesk.example.\n\nMessage: {0}";

        #endregion

        #region Private Variables

        /// <summary>
        /// Only one wait window is tracked; WaitForSetLastSelection overwrites this field on every
        /// call.
        /// </summary>
        private static MarqueeWindow _objWaitForSetLastSelection;

        #endregion

        #region Public Methods

        /// <summary>
        /// Blocks the calling dialog until the cache has finished setting the last selection,
        /// showing an indeterminate progress window meanwhile. It returns at once when no such
        /// operation is running.
        /// </summary>
        public static void WaitForSetLastSelection()
        {
            if (!ServiceCache.IsSettingLastSelection())
                return;

            var objWaitLastSelectionWorker = new BackgroundWorker();
            objWaitLastSelectionWorker.DoWork += objWaitLastSelectionWorker_DoWork;
            objWaitLastSelectionWorker.RunWorkerCompleted += objWaitLastSelectionWorker_RunWorkerCompleted;

            // The worker is started inside the same invoked block before ShowDialog, so completion
            // cannot be handled before the marquee window exists. ShowDialog then blocks the
            // caller until the completion handler closes the window.
            ServiceMain.Invoke(new VoidDelegate(() =>
            {
                _objWaitForSetLastSelection = new MarqueeWindow(CONST_S_WAITING_SET_LAST_SELECTION);
                _objWaitForSetLastSelection.SetAsIndeterminateProgressBar();

                objWaitLastSelectionWorker.RunWorkerAsync();
                _objWaitForSetLastSelection.ShowDialog();
            } ));
        }

        private static void objWaitLastSelectionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ServiceCache.WaitForLastSelection();
        }

        private static void objWaitLastSelectionWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The handlers are detached from the finished worker so that it holds no references to
            // these static methods once it completes.
            var objWaitLastSelectionWorker = sender as BackgroundWorker;
            if (objWaitLastSelectionWorker != null)
            {
                objWaitLastSelectionWorker.DoWork -= objWaitLastSelectionWorker_DoWork;
                objWaitLastSelectionWorker.RunWorkerCompleted -= objWaitLastSelectionWorker_RunWorkerCompleted;
            }

            // Close is marshalled through ServiceMain.Invoke because the marquee window belongs to
            // the UI thread, while this handler may be raised elsewhere.
            ServiceMain.Invoke(new VoidDelegate(() => _objWaitForSetLastSelection.Close()));
        }

        /// <summary>
        /// Runs the full level of insert product and waits until the window is closed.
        /// </summary>
        /// <param name="iParentHwnd">The window handle of the parent window.</param>
        /// <param name="objInsertableGraphic">The inserted graphic.</param>
        /// <returns><code>true</code> if one or more items were inserted, <code>false</code> otherwise.</returns>
        public static Boolean RunFullInsertProduct(IntPtr iParentHwnd, out AModelProductGraphic objInsertableGraphic)
        {
            return RunFullInsertProduct(iParentHwnd, String.Empty, out objInsertableGraphic);
        }

        /// <summary>
        /// Runs the full level of insert product and waits until the window is closed.
        /// </summary>
        /// <param name="iParentHwnd">The window handle of the parent window.</param>
        /// <param name="sSearchTerm">The search term.</param>
        /// <param name="objInsertableGraphic">The inserted graphic.</param>
        /// <returns><code>true</code> if one or more items were inserted, <code>false</code> otherwise.</returns>
        public static Boolean RunFullInsertProduct(IntPtr iParentHwnd, String sSearchTerm, out AModelProductGraphic objInsertableGraphic)
        {
            try
            {
                WaitForSetLastSelection();

                WindowInsertProducts dlgInsertProduct = new WindowInsertProducts(MetroDataManager.Current.DisplayType);

                // Setting the Win32 owner before ShowDialog keeps the WPF window above the host
                // window and modal to it, since the host is not a WPF window.
                WindowInteropHelper winIOP = new WindowInteropHelper(dlgInsertProduct);
                winIOP.Owner = iParentHwnd;

                // The search term is passed to the window's own ShowDialog overload. Only an
                // explicit true result hands back the selected graphic; null or false returns
                // false with a null graphic.
                Boolean? bRes = dlgInsertProduct.ShowDialog(sSearchTerm);
                if (bRes.HasValue && bRes.Value)
                {
                    objInsertableGraphic = dlgInsertProduct.SelectedProductGraphic;
                    return true;
                }
                else
                {
                    objInsertableGraphic = null;
                    return false;
                }
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunFullInsertProduct()", e);
                objInsertableGraphic = null;
                return false;
            }
        }

        /// <summary>
        /// Runs the content-palette level of insert product and waits until the window is closed.
        /// </summary>
        /// <param name="iParentHwnd">The window handle of the parent window.</param>
        /// <param name="objInsertableGraphic">The inserted graphic.</param>
        /// <returns><code>true</code> if one or more items were inserted, <code>false</code> otherwise.</returns>
        public static Boolean RunContentPalette(IntPtr iParentHwnd, out AModelProductGraphic objInsertableGraphic)
        {
            return RunContentPalette(iParentHwnd, String.Empty, out objInsertableGraphic);
        }

        /// <summary>
        /// Runs the content-palette level of insert product and waits until the window is closed.
        /// </summary>
        /// <param name="iParentHwnd">The window handle of the parent window.</param>
        /// <param name="sSearchTerm">The search term.</param>
        /// <param name="objInsertableGraphic">The inserted graphic.</param>
        /// <returns><code>true</code> if one or more items were inserted, <code>false</code> otherwise.</returns>
        public static Boolean RunContentPalette(IntPtr iParentHwnd, String sSearchTerm, out AModelProductGraphic objInsertableGraphic)
        {
            try
            {
                WaitForSetLastSelection();

                // Quando ainda não temos nenhuma opção salva (se há sessão empresarial aberta) pedimos 
                // para o usuário se logar para sinalizar que o ele quer utilizar a fonte de dados empresarial 
                CheckLoginForDataManager(iParentHwnd);

                AModelProductGraphic objResult = null;
                MetroWindowInsert dlgInsertProduct = new MetroWindowInsert(sSearchTerm);
                // The palette reports the chosen graphic through this event; setting DialogResult
                // to true before closing is what makes ShowDialog below return true. Closing any
                // other way leaves objResult null and the method returns false.
                dlgInsertProduct.OnInsertRequested += objGraphic =>
                {
                    objResult = objGraphic;
                    dlgInsertProduct.DialogResult = true;
                    dlgInsertProduct.Close();
                };

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgInsertProduct);
                winIOP.Owner = iParentHwnd;

                Boolean? bRes = dlgInsertProduct.ShowDialog(sSearchTerm);
                if (bRes.HasValue && bRes.Value)
                {
                    objInsertableGraphic = objResult;
                    return true;
                }
                else
                {
                    objInsertableGraphic = null;
                    return false;
                }
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunContentPalette()", e);
                objInsertableGraphic = null;
                return false;
            }
        }

        public static void RunFullInsertProductAsync(IntPtr iParentHwnd)
        {
            RunFullInsertProductAsync(iParentHwnd, String.Empty);
        }

        public static void RunFullInsertProductAsync(IntPtr iParentHwnd, String sSearchTerm)
        {
            try
            {
                WaitForSetLastSelection();

                WindowInsertProducts dlgInsertProduct = new WindowInsertProducts(MetroDataManager.Current.DisplayType);
                // The full insert window is shown modally, but insertions are forwarded one by one
                // through OnInsertRequested, so the window can insert several items before it is
                // closed.
                dlgInsertProduct.OnInsertRequested += dlgInsertProduct_OnInsertRequested;

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgInsertProduct);
                winIOP.Owner = iParentHwnd;

                dlgInsertProduct.ShowDialog(sSearchTerm);
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunFullInsertProductAsync()", e);
            }
        }

        private static MetroWindowInsert _dlgContentPalette;

        public static void RunContentPaletteAsync(IntPtr iParentHwnd)
        {
            RunContentPaletteAsync(iParentHwnd, String.Empty);
        }

        public static void RunContentPaletteAsync(IntPtr iParentHwnd, String sSearchTerm)
        {
            try
            {
                // Only one palette instance exists at a time; a second request activates the open
                // one and ignores sSearchTerm.
                if (_dlgContentPalette != null)
                    _dlgContentPalette.Activate();
                else
                {
                    WaitForSetLastSelection();

                    // Quando ainda não temos nenhuma opção salva (se há sessão empresarial aberta) pedimos 
                    // para o usuário se logar para sinalizar que o ele quer utilizar a fonte de dados empresarial 
                    CheckLoginForDataManager(iParentHwnd);

                    _dlgContentPalette = new MetroWindowInsert(sSearchTerm);

                    WindowInteropHelper winIOP = new WindowInteropHelper(_dlgContentPalette);
                    winIOP.Owner = iParentHwnd;

                    // Closed clears the static reference, which lets a later call build a new
                    // palette.
                    _dlgContentPalette.Closed += ContentPalette_Closed;
                    _dlgContentPalette.OnPreparingToInsert += () => dlgInsertProduct_OnPreparingToInsert();
                    _dlgContentPalette.OnInsertRequested += objGraphic => dlgInsertProduct_OnInsertRequested(objGraphic);

                    // The palette is modeless, so this call returns at once and insert requests
                    // arrive later through the static OnInsertRequested event.
                    _dlgContentPalette.Show();

                    // A modeless WPF window owned by a Win32 host receives no keyboard input
                    // without this call, since the host's message loop does not route keys to it.
                    System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(_dlgContentPalette);
                }
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunContentPaletteAsync()", e);
            }
        }

        /// <summary>
        /// Quando ainda não temos nenhuma opção salva (se há sessão empresarial aberta) pedimos 
        /// para o usuário se logar para sinalizar que o ele quer utilizar a fonte de dados empresarial 
        /// </summary>
        /// <param name="iParentHwnd"></param>
        private static void CheckLoginForDataManager(IntPtr iParentHwnd)
        {
            //Quando ainda não temos nenhuma opção salva (se há sessão empresarial aberta) pedimos 
            //para o usuário se logar para sinalizar que o ele quer utilizar a fonte de dados empresarial 
            if (PreferencesListener.OnlineDataSourceStreategyRequired)
            {
                if (JaldeFen.NET.Client.NETClientController.Current == null || JaldeFen.NET.Client.NETClientController.Current.SessionInfo == null)
                {
                    WindowOwner objWindowOwner = null;
                    if (iParentHwnd != IntPtr.Zero)
                        objWindowOwner = new WindowOwner(iParentHwnd);
                    // Solicitar que a pessoa faça login
                    NETInterfaceController.DoLogin(objWindowOwner, ServiceLogger.Logger);
                    // Verificar se o login foi de fato efetuado, para atualizar o DataManager na sequência
                    MelnoNiaLoginListener.Check();
                }
            }
        }

        public static void ActivateAndOpenPalette()
        {
            if (_dlgContentPalette != null)
                _dlgContentPalette.ActivateAndOpen();
        }

        private static void ContentPalette_Closed(object sender, EventArgs e)
        {
            // The handler is detached before the field is cleared, so the closed window no longer
            // holds a reference back to this class.
            _dlgContentPalette.Closed -= ContentPalette_Closed;
            _dlgContentPalette = null;
        }

        /// <summary>
        /// Hosts subscribe to this public field to learn that the palette is about to insert. With
        /// no subscriber the notification is ignored.
        /// </summary>
        public static Action OnPreparingToInsert;
        private static void dlgInsertProduct_OnPreparingToInsert()
        {
            if (OnPreparingToInsert != null)
                OnPreparingToInsert.Invoke();
        }

        /// <summary>
        /// Receives the graphic chosen in either non-modal insert window. A subscriber's exception
        /// is caught below and shown to the user, so it does not escape into the window's event
        /// code.
        /// </summary>
        public static Action<AModelProductGraphic> OnInsertRequested;
        private static void dlgInsertProduct_OnInsertRequested(AModelProductGraphic objSelectedProductGraphic)
        {
            try
            {
                if (OnInsertRequested != null)
                    OnInsertRequested.Invoke(objSelectedProductGraphic);
            }
            catch (Exception excUnexpected)
            {
                HandleUnexpectedError("WindowController.dlgInsertProduct_OnInsertRequested()", excUnexpected);
            }
        }

        private static void dlgInsertProduct_OnInsertRequested(Object objSender, AModelProductGraphic objSelectedProductGraphic)
        {
            dlgInsertProduct_OnInsertRequested(objSelectedProductGraphic);
        }

        /// <summary>
        /// Runs the select options window (finishes) and waits until the window is closed.
        /// </summary>
        /// <param name="iParentHwnd">The window handle of the parent window.</param>
        /// <param name="lstFinishedProducts">An empty list of finished products and the list finished products in the project.</param>
        /// <returns><code>true</code> if one or more items were inserted, <code>false</code> otherwise.</returns>
        public static Boolean RunOldSelectOptionsWindow(IntPtr iParentHwnd, PELRIMEXProject objSelectionProject, ref List<ModelFinishedProduct> lstFinishedProducts)
        {
            try
            {
                WindowOldSelectOptions dlgSelect = new WindowOldSelectOptions(lstFinishedProducts, objSelectionProject);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgSelect);
                winIOP.Owner = iParentHwnd;

                Boolean? bRes = dlgSelect.ShowDialog();
                if (bRes.HasValue && bRes.Value)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunOldSelectOptionsWindow()", e);
                return false;
            }
        }

        public static Boolean RunSelectOptionsWindow(IntPtr iParentHwnd, ref List<ModelFinishedProduct> lstFinishedProducts)
        {
            // A new empty project stands in for the selection project for callers that have none;
            // the new options window does not use it.
            return RunSelectOptionsWindow(iParentHwnd, new PELRIMEXProject(), ref lstFinishedProducts);
        }

        public static Boolean RunSelectOptionsWindow(IntPtr iParentHwnd, PELRIMEXProject objSelectionProject, ref List<ModelFinishedProduct> lstFinishedProducts)
        {
            try
            {
                // A registry setting switches to the old options window, which takes the selection
                // project; the new window is given only the product list.
                if (ServiceRegistryCommon.GetUseOldOptionsSystem())
                    return RunOldSelectOptionsWindow(iParentHwnd, objSelectionProject, ref lstFinishedProducts);

                WindowSelectOptions dlgSelect = new WindowSelectOptions(lstFinishedProducts);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgSelect);
                winIOP.Owner = iParentHwnd;

                Boolean? bRes = dlgSelect.ShowDialog();
                if (bRes.HasValue && bRes.Value)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunSelectOptionsWindow()", e);
                return false;
            }
        }

        /// <summary>
        /// Runs the import PELRIMEX window and waits until the window is closed.
        /// </summary>
        /// <param name="iParentHwnd">The window handle of the parent window.</param>
        /// <param name="objImportedProject">Set to the selected project or <code>null</code> if the user cancelled the operation.</param>
        /// <returns><code>true</code> if the user selects a PELRIMEX project to import, <code>false</code> otherwise.</returns>
        public static Boolean RunImportPELRIMEX(IntPtr iParentHwnd, out PELRIMEXProject objImportedProject)
        {
            return RunImportPELRIMEX(iParentHwnd, out objImportedProject, true);
        }

        /// <summary>
        /// Runs the import PELRIMEX window and waits until the window is closed.
        /// </summary>
        /// <param name="iParentHwnd">The window handle of the parent window.</param>
        /// <param name="objImportedProject">Set to the selected project or <code>null</code> if the user cancelled the operation.</param>
        /// <returns><code>true</code> if the user selects a PELRIMEX project to import, <code>false</code> otherwise.</returns>
        public static Boolean RunImportPELRIMEX(IntPtr iParentHwnd, out PELRIMEXProject objImportedProject, Boolean bRequireInstalledLibrary)
        {
            try
            {
                WindowImportPELRIMEX dlgImportPELRIMEX = new WindowImportPELRIMEX(bRequireInstalledLibrary);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgImportPELRIMEX);
                winIOP.Owner = iParentHwnd;

                Boolean? bRes = dlgImportPELRIMEX.ShowDialog();
                if (bRes.HasValue && bRes.Value)
                {
                    objImportedProject = dlgImportPELRIMEX.LoadedProject;
                    return true;
                }
                else
                {
                    objImportedProject = null;
                    return false;
                }
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunImportPELRIMEX()", e);
                objImportedProject = null;
                return false;
            }
        }

        /// <summary>
        /// Runs the export PELRIMEX window and waits until the window is closed.
        /// </summary>
        /// <param name="iParentHwnd">The window handle of the parent window.</param>
        /// <param name="objProjectToExport">The current project to be exported.</param>
        /// <param name="objProjectExported">Set to the exported project or <code>null</code> if the user cancelled the operation.</param>
        /// <returns><code>true</code> if the user exported the project, <code>false</code> otherwise.</returns>
        public static Boolean RunExportPELRIMEX(IntPtr iParentHwnd, PELRIMEXProject objProjectToExport, out PELRIMEXProject objProjectExported)
        {
            try
            {
                WindowExportPELRIMEX dlgExportPELRIMEX = new WindowExportPELRIMEX(objProjectToExport);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgExportPELRIMEX);
                winIOP.Owner = iParentHwnd;

                Boolean? bRes = dlgExportPELRIMEX.ShowDialog();
                if (bRes.HasValue && bRes.Value)
                {
                    objProjectExported = dlgExportPELRIMEX.ProjectToExport;
                    return true;
                }
                else
                {
                    objProjectExported = null;
                    return false;
                }
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunExportPELRIMEX()", e);
                objProjectExported = null;
                return false;
            }
        }

        /// <summary>
        /// Runs the quick schedule window and waits until the window is closed.
        /// </summary>
        /// <param name="iParentHwnd">The window handle of the parent window.</param>
        /// <param name="objBaseProject">BOM project with the selected options</param>
        /// <param name="sProjectFileName">Name of the PELRIMEX file of the project. If the project was imported from a .PELRIMEX and the filename if blank, the name of the file open will be used.</param>
        /// <returns><code>true</code> if the user exported the project, <code>false</code> otherwise.</returns>
        public static Boolean RunQuickSchedule(IntPtr iParentHwnd, PELRIMEXProject objBaseProject, String sProjectFileName, Boolean bEnableIDQuote)
        {
            try
            {
                var dlgQuick = new WindowQuickSchedule(objBaseProject, sProjectFileName, bEnableIDQuote);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgQuick);
                winIOP.Owner = iParentHwnd;

                Boolean? bRes = dlgQuick.ShowDialog();
                return bRes.HasValue && bRes.Value;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunQuickSchedule()", e);
                return false;
            }
        }

        /// <summary>
        /// Runs the about window and waits until the window is closed.
        /// </summary>
        /// <param name="iParentHwnd">The window handle of the parent window.</param>
        /// <param name="sProductName">The product name.</param>
        /// <param name="sVersion">The product version.</param>
        /// <param name="sProductSeed">The seed indicating the product name.</param>
        /// <param name="sCopyright">The product copyright text.</param>
        /// <param name="sSerial">The product serial</param>
        /// <param name="imgSide">The big image to be shown on the right side</param>
        /// <param name="mapExtraLogFiles">The dictionary of extra logger instances (i.e. "Client" and the client logger).</param>
        public static void RunAbout(IntPtr iParentHwnd, String sProductName, String sVersion, String sProductSeed, String sCopyright, String sSerial, Image imgSide, Dictionary<String, OFCILogger> mapExtraLogFiles = null)
        {
            try
            {
                WindowOwner objWindowOwner = null;
                if (iParentHwnd != IntPtr.Zero)
                    objWindowOwner = new WindowOwner(iParentHwnd);

                WindowAbout dlgAbout = new WindowAbout(sProductName, sVersion, sCopyright, sProductSeed, sSerial, imgSide, mapExtraLogFiles);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgAbout);
                winIOP.Owner = iParentHwnd;

                dlgAbout.ShowDialog();
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunAbout()", e);
            }
        }

        /// <summary>
        /// Runs the preferences window and waits until the window is closed.
        /// </summary>
        /// <param name="iParentHwnd">The window handle of the parent window.</param>
        /// <returns><code>true</code> os the users choose new options and closed the window by pressing OK, <code>false</code> otherwise.</returns>
        public static Boolean RunPreferences(IntPtr iParentHwnd)
        {
            try
            {
                WindowPreferences dlgPreferences = new WindowPreferences(null, null);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgPreferences);
                winIOP.Owner = iParentHwnd;

                Boolean? bRes = dlgPreferences.ShowDialog();
                return bRes.HasValue && bRes.Value;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunPreferences()", e);
                return false;
            }
        }

        public static Boolean RunPreferences(IntPtr iParentHwnd, IList<PreferenceTabForm> lstExtraTabs)
        {
            try
            {
                WindowPreferences dlgPreferences = new WindowPreferences(lstExtraTabs, null);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgPreferences);
                winIOP.Owner = iParentHwnd;

                Boolean? bRes = dlgPreferences.ShowDialog();
                return bRes.HasValue && bRes.Value;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunPreferences()", e);
                return false;
            }
        }

        public static Boolean RunPreferences(IntPtr iParentHwnd, IList<PreferenceTabForm> lstExtraTabs, PreferenceTabForm ucInitialTab)
        {
            try
            {
                WindowPreferences dlgPreferences = new WindowPreferences(lstExtraTabs, ucInitialTab);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgPreferences);
                winIOP.Owner = iParentHwnd;

                Boolean? bRes = dlgPreferences.ShowDialog();
                return bRes.HasValue && bRes.Value;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunPreferences()", e);
                return false;
            }
        }

        public static Document[] RunSendDocument(IntPtr iParentHwnd, PELRIMEXProject objProject)
        {
            // The project is serialized to bytes and sent as a typical document through the
            // byte-array overload.
            return RunSendDocument(iParentHwnd, PELRIMEXParser.ToByteArray(objProject), DocumentType.PELRIMEX);
        }

        public static Document[] RunSendDocument(IntPtr iParentHwnd, Byte[] arrBytes, DocumentType objDocumentType)
        {
            try
            {
                Document[] arrSentDocuments = null;

                // Sending needs an online session. If none exists the user is asked to log in, and
                // anything other than OK returns null without opening the send window.
                if (JaldeFen.NET.Client.NETClientController.Current == null || JaldeFen.NET.Client.NETClientController.Current.SessionInfo == null)
                {
                    WindowOwner objWindowOwner = null;
                    if (iParentHwnd != IntPtr.Zero)
                        objWindowOwner = new WindowOwner(iParentHwnd);
                    // Solicitar que a pessoa faça login
                    if (NETInterfaceController.DoLogin(objWindowOwner, ServiceLogger.Logger) != DialogResult.OK)
                    {
                        return null;
                    }
                }

                WindowSendProject dlgSendProject = new WindowSendProject(arrBytes, objDocumentType);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgSendProject);
                winIOP.Owner = iParentHwnd;

                dlgSendProject.ShowDialog();
                // The window's SentDocuments are read whatever the dialog result; null means
                // nothing was sent and the method returns null.
                arrSentDocuments = dlgSendProject.SentDocuments;

                if (arrSentDocuments != null)
                {
                    // Only typical documents have their render requested, at 800 by 800 pixels, so
                    // it is already cached when the user later loads that typical.
                    foreach (Document objSentDocument in arrSentDocuments)
                    {
                        if (objSentDocument.Type != DocumentType.PELRIMEX)
                            continue;

                        // Começar a baixar o typical render em thread separada, pois ele ficará gravado no cache e quando
                        // o usuário tentar carregar o typical ele não vai esperar pelo download do render, que demora um pouco
                        ServiceWeb.RequestTypicalRenderFromWarehouse(objSentDocument.DocumentID, CONST_I_TYPICAL_RENDER_QUALITY, CONST_I_TYPICAL_RENDER_QUALITY);
                    }
                }

                return arrSentDocuments;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunSendDocument()", e);
                return null;
            }
        }

        public static Document[] RunSendDocument(IntPtr iParentHwnd, String sFilePath, DocumentType objDocumentType)
        {
            try
            {
                Document[] arrSentDocuments = null;

                if (JaldeFen.NET.Client.NETClientController.Current == null || JaldeFen.NET.Client.NETClientController.Current.SessionInfo == null)
                {
                    WindowOwner objWindowOwner = null;
                    if (iParentHwnd != IntPtr.Zero)
                        objWindowOwner = new WindowOwner(iParentHwnd);
                    // Solicitar que a pessoa faça login
                    if (NETInterfaceController.DoLogin(objWindowOwner, ServiceLogger.Logger) != DialogResult.OK)
                    {
                        return null;
                    }
                }

                WindowSendProject dlgSendProject = new WindowSendProject(sFilePath, objDocumentType);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgSendProject);
                winIOP.Owner = iParentHwnd;

                dlgSendProject.ShowDialog();
                arrSentDocuments = dlgSendProject.SentDocuments;

                if (arrSentDocuments != null)
                {
                    foreach (Document objSentDocument in arrSentDocuments)
                    {
                        if (objSentDocument.Type != DocumentType.PELRIMEX)
                            continue;

                        // Começar a baixar o typical render em thread separada, pois ele ficará gravado no cache e quando
                        // o usuário tentar carregar o typical ele não vai esperar pelo download do render, que demora um pouco
                        ServiceWeb.RequestTypicalRenderFromWarehouse(objSentDocument.DocumentID, CONST_I_TYPICAL_RENDER_QUALITY, CONST_I_TYPICAL_RENDER_QUALITY);
                    }
                }

                return arrSentDocuments;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunSendDocument()", e);
                return null;
            }
        }

        public static IIDSFavorite RunFavorites(IntPtr iParentHwnd)
        {
            try
            {
                WindowFavorites dlgFavorites = new WindowFavorites();

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgFavorites);
                winIOP.Owner = iParentHwnd;

                // Checked through DialogResult, so any close other than a confirmed choice returns
                // null.
                dlgFavorites.ShowDialog();
                if (dlgFavorites.DialogResult == true)
                    return dlgFavorites.SelectedFavorite;
                else
                    return null;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunFavorites()", e);
                return null;
            }
        }

        /// <summary>
        /// Shows a window telling the user that something is not allowed on Interface Basic and that he should upgrade to the Interface Professional version to use the feature.
        /// </summary>
        /// <param name="iParentHwnd">The windows handle for the parent window.</param>
        /// <param name="sProductName">The commercial name of the Interface Professional version.</param>
        /// <param name="sFeature">The name of the feature that is not allowed in Interface Basic.</param>
        public static bool ShowUpgradeToPROMessage(IntPtr iParentHwnd, String sProductName, String sFeature)
        {
            return ShowUpgradeToPROMessage(iParentHwnd, sProductName, sFeature, null);
        }

        /// <summary>
        /// Shows a window telling the user that something is not allowed on Interface Basic and that he should upgrade to the Interface Professional version to use the feature.
        /// </summary>
        /// <param name="iParentHwnd">The windows handle for the parent window.</param>
        /// <param name="sProductName">The commercial name of the Interface Professional version.</param>
        /// <param name="sFeature">The name of the feature that is not allowed in Interface Basic.</param>
        /// <param name="evOnTrialClick">OnClick event handler for the Trial button.</param>
        /// <returns><code>false</code>: the feature stays refused for this call, whether the user closed the offer or asked for the trial.</returns>
        public static bool ShowUpgradeToPROMessage(IntPtr iParentHwnd, 
                                                   String sProductName, 
                                                   String sFeature, 
                                                   Action<IntPtr, String> evOnTrialClick)
        {
            // The window is built and shown inside a culture override so its texts use that
            // culture; no try block is used here, so errors reach the caller.
            BRAVAFENCultureOverride.Use(() =>
            {
                WindowUpgradeToPro dlgUpgradeToPro = new WindowUpgradeToPro(sProductName, sFeature, evOnTrialClick);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgUpgradeToPro);
                winIOP.Owner = iParentHwnd;

                dlgUpgradeToPro.ShowDialog();
            });
            return false;
        }

        /// <summary>
		/// Identifies the product license (after the installation procedure was already completed). Shows a Mini Activator form to the user.
		/// </summary>
		/// <param name="iParentHwnd">The handle of the parent window.</param>
		/// <param name="sServiceKey">Only available after the product license has been created</param>
		/// <param name="sProductSeed">The seed indicating the product name.</param>
		/// <returns>Resulting content indicating the validation process for the Product/Plugin License.</returns>
        public static SysUpdate.Interface.PELRIMEXActivatorResult ActivateLicense(IntPtr iParentHwnd, String sServiceKey, String sProductSeed)
        {
            // The handle is wrapped as a Windows Forms owner because the activation manager takes
            // an IWin32Window rather than a raw handle.
            return SysUpdate.PELRIMEXUpdateManager.ActivateLicense(GetParent(iParentHwnd), sServiceKey, sProductSeed);
        }

        #endregion

        #region Level Window

        public static event WindowLevels.BOMStarting OnWindowLevelsBOMClicked;
        public static event WindowLevels.ADDStarting OnWindowLevelsADDClicked;
        public static event WindowLevels.DELETEStarting OnWindowLevelsDELETEClicked;
        public static event WindowLevels.SELECTStarting OnWindowLevelsSELECTClicked;
        public static event WindowLevels.ZOOMLEVELStarting OnWindowLevelsZOOMLEVELClicked;
        public static event WindowLevels.CHANGEStarting OnWindowLevelsCHANGE;

        public static Boolean RunLevels(IntPtr iParentHwnd, PELRIMEXProject objProject)
        {
            try
            {
                Boolean? bResult = false;

                // All level events are attached only for the life of this dialog and removed in
                // finally, so the window keeps no handler references after it closes, even on
                // error. The events are read when the dialog is created, so subscribers added
                // later do not reach an open dialog.
                BRAVAFENCultureOverride.Use(() =>
                {
                    WindowLevels dlgLevels = new WindowLevels(objProject, iParentHwnd);

                    try
                    {
                        dlgLevels.OnBOMClicked += OnWindowLevelsBOMClicked;
                        dlgLevels.OnADDClicked += OnWindowLevelsADDClicked;
                        dlgLevels.OnDELETEClicked += OnWindowLevelsDELETEClicked;
                        dlgLevels.OnSELECTClicked += OnWindowLevelsSELECTClicked;
                        dlgLevels.OnZOOMLEVELClicked += OnWindowLevelsZOOMLEVELClicked;
                        dlgLevels.OnCHANGE += OnWindowLevelsCHANGE;

                        WindowInteropHelper winIOP;
                        winIOP = new WindowInteropHelper(dlgLevels);
                        winIOP.Owner = iParentHwnd;

                        bResult = dlgLevels.ShowDialog();
                    }
                    finally
                    {
                        dlgLevels.OnBOMClicked -= OnWindowLevelsBOMClicked;
                        dlgLevels.OnADDClicked -= OnWindowLevelsADDClicked;
                        dlgLevels.OnDELETEClicked -= OnWindowLevelsDELETEClicked;
                        dlgLevels.OnSELECTClicked -= OnWindowLevelsSELECTClicked;
                        dlgLevels.OnZOOMLEVELClicked -= OnWindowLevelsZOOMLEVELClicked;
                        dlgLevels.OnCHANGE -= OnWindowLevelsCHANGE;
                    }
                });

                return bResult.HasValue && bResult.Value;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunLevels()", e);
                return false;
            }
        }

        #endregion
        #region Project Item Finder Window

        public static event WindowProjectItemFinder.HighlightStarting OnProjectItemFinderHighlightClicked;
        public static event WindowProjectItemFinder.EraseStarting OnWindowProjectItemFinderEraseClicked;
        public static event WindowProjectItemFinder.BOMStarting OnWindowProjectItemFinderBOMClicked;
        public static event WindowProjectItemFinder.ReplaceStarting OnWindowProjectItemFinderReplaceClicked;
        public static event WindowProjectItemFinder.FinishesChanged OnWindowProjectItemFinderFinishesChanged;
        public static event WindowProjectItemFinder.GroupChanged OnWindowProjectItemFinderGroupChanged;

        public static Boolean RunProjectItemFinder(IntPtr iParentHwnd, PELRIMEXProject objProject)
        {
            return RunProjectItemFinder(iParentHwnd, objProject, new DefaultItemFinderController());
        }

        public static Boolean RunProjectItemFinder(IntPtr iParentHwnd, PELRIMEXProject objProject, IProjectItemFinderController objProjectItemFinderController)
        {
            try
            {
                WindowProjectItemFinder dlgProjectItemFinder = new WindowProjectItemFinder(objProject, iParentHwnd, objProjectItemFinderController);

                // The finder's finishes, export and send buttons call this class's own dialogs, so
                // they nest as modal dialogs above the finder. All handlers are detached in
                // finally as in RunLevels.
                try
                {
                    dlgProjectItemFinder.OnFinishesClicked += RunSelectOptionsWindow;
                    dlgProjectItemFinder.OnExportClicked += RunExportPELRIMEX;
                    dlgProjectItemFinder.OnGoBoxClicked += RunSendDocument;
                    dlgProjectItemFinder.OnHighlightClicked += OnProjectItemFinderHighlightClicked;
                    dlgProjectItemFinder.OnEraseClicked += OnWindowProjectItemFinderEraseClicked;
                    dlgProjectItemFinder.OnBOMClicked += OnWindowProjectItemFinderBOMClicked;
                    dlgProjectItemFinder.OnReplaceClicked += OnWindowProjectItemFinderReplaceClicked;
                    dlgProjectItemFinder.OnFinishesChanged += OnWindowProjectItemFinderFinishesChanged;
                    dlgProjectItemFinder.OnGroupChanged += OnWindowProjectItemFinderGroupChanged;

                    WindowInteropHelper winIOP = new WindowInteropHelper(dlgProjectItemFinder);
                    winIOP.Owner = iParentHwnd;

                    Boolean? bRes = dlgProjectItemFinder.ShowDialog();
                    if (bRes.HasValue && bRes.Value)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                finally
                {
                    dlgProjectItemFinder.OnFinishesClicked -= RunSelectOptionsWindow;
                    dlgProjectItemFinder.OnExportClicked -= RunExportPELRIMEX;
                    dlgProjectItemFinder.OnGoBoxClicked -= RunSendDocument;
                    dlgProjectItemFinder.OnHighlightClicked -= OnProjectItemFinderHighlightClicked;
                    dlgProjectItemFinder.OnEraseClicked -= OnWindowProjectItemFinderEraseClicked;
                    dlgProjectItemFinder.OnBOMClicked -= OnWindowProjectItemFinderBOMClicked;
                    dlgProjectItemFinder.OnReplaceClicked -= OnWindowProjectItemFinderReplaceClicked;
                    dlgProjectItemFinder.OnFinishesChanged -= OnWindowProjectItemFinderFinishesChanged;
                    dlgProjectItemFinder.OnGroupChanged -= OnWindowProjectItemFinderGroupChanged;
                }
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunProjectItemFinder()", e);
                return false;
            }
        }

        public static String RunGroup(IntPtr iParentHwnd)
        {
            return RunGroup(iParentHwnd, new List<string>());
        }

        public static String RunGroup(IntPtr iParentHwnd, List<string> lstGroups)
        {
            return RunGroup(iParentHwnd, lstGroups, String.Empty);
        }

        /// <summary>
        /// Unlike most methods here this has no try block, so exceptions reach the caller. An empty
        /// string means the user cancelled.
        /// </summary>
        public static String RunGroup(IntPtr iParentHwnd, List<string> lstGroups, string sDefault)
        {
            WindowGroup dlgGroup = new WindowGroup(lstGroups, sDefault);

            WindowInteropHelper winIOP = new WindowInteropHelper(dlgGroup);
            winIOP.Owner = iParentHwnd;

            Boolean? bRes = dlgGroup.ShowDialog();
            if (bRes.HasValue && bRes.Value)
            {
                return dlgGroup.SelectedGroup;
            }
            else
            {
                return String.Empty;
            }
        }

        #endregion

        public static Boolean RunListsComparison(IntPtr iParentHwnd, PELRIMEXProject objProject)
        {
            try
            {
                WindowListComparison dlgEntryList = new WindowListComparison(objProject, iParentHwnd);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgEntryList);
                winIOP.Owner = iParentHwnd;

                Boolean? bRes = dlgEntryList.ShowDialog();
                if (bRes.HasValue && bRes.Value)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunListsComparison()", e);
                return false;
            }
        }

        #region Site - Selector

        public static Boolean RunSiteManager(IntPtr iParentHwnd)
        {
            // The flag is reset before the loop so that a value left over from an earlier session
            // cannot reopen the manager at once.
            SiteService.SelectingElements = false;

            try
            {
                Boolean? bResult = false;

                BRAVAFENCultureOverride.Use(() =>
                {
                    WindowSiteManager dlgSiteManager;
                    // The site manager closes when the user wants to pick elements in the drawing
                    // and is reopened afterwards while SelectingElements stays true. A new window
                    // is built each pass because a closed WPF window cannot be shown again.
                    do
                    {
                        dlgSiteManager = new WindowSiteManager();

                        WindowInteropHelper winIOP = new WindowInteropHelper(dlgSiteManager);
                        winIOP.Owner = iParentHwnd;

                        bResult = dlgSiteManager.ShowDialog();
                    } while (SiteService.SelectingElements);
                });

                // Only the result of the last dialog pass counts; results of the earlier passes
                // that closed for element selection are dropped.
                return bResult.HasValue && bResult.Value;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunSiteManager()", e);
                return false;
            }
        }

        #endregion

        #region FSR

        public static Boolean RunFSR(IntPtr iParentHwnd)
        {
            WindowFSR dlgFSR = null;

            // A fresh view model is created per call, so state from an earlier FSR session does
            // not leak into this one; it is shared with the dialogs through FSRService.
            FSRService.VmFSRMain = new FSRMainVM();

            try
            {
                BRAVAFENCultureOverride.Use(() =>
                    {
                        // The dialog can close in order to let the user select linked objects in
                        // the drawing; when DoSelectAfterCloses is set, the count is refreshed and
                        // the dialog is reopened. The loop ends only when the dialog closes
                        // without that request.
                        do
                        {
                            dlgFSR = new WindowFSR();
                            FSRService.VmFSRMain.DlgMain = dlgFSR;

                            // Somente inserir os parametros FSR na primeira vez em que o dialogo é aberto
                            if (FSRService.VmFSRMain.ObjParamModelToSelect == null)
                            {
                                FSRService.VmFSRMain.LoadParameters();

                                if (FSRService.VmFSRMain.LstParameterItems.Count() == 0)
                                    dlgFSR.GenerateFSRParametersFromServiceWeb();
                            }

                            // ObjParamModelToSelect is cleared on every pass so that the null
                            // check above loads parameters only once per RunFSR call. The view
                            // model is recreated on each RunFSR call, so the first pass of every
                            // call loads them again.
                            FSRService.VmFSRMain.ObjParamModelToSelect = null;

                            WindowInteropHelper winIOP = new WindowInteropHelper(dlgFSR);
                            winIOP.Owner = iParentHwnd;

                            dlgFSR.ShowDialog();

                            // Uma vez configurado o FSR para um Typical no projeto, podemos aqui, disparar um 
                            // Select on the LinkedWithProductIds Objects - SelectByHandle -, para identificar 
                            // a quantidade de itens que foram selecionados.

                            if (FSRService.VmFSRMain.DoSelectAfterCloses)
                            {
                                // This assumes ObjParamModelToSelect was set by the dialog
                                // whenever DoSelectAfterCloses is true; if it is null this throws
                                // and the whole FSR session is reported as an unexpected error.
                                Double dCountTypical = FSRService.VmFSRMain.ObjParamModelToSelect.GetProjectValueByLinkedObjects(true);
                                // The count is stored as text with two decimals in the current UI
                                // culture. Example: 12.5 is shown as 12.50 in an English culture
                                // and 12,50 in a Portuguese one.
                                FSRService.VmFSRMain.ObjParamModelToSelect.ProjectValue = dCountTypical.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture);

                                // Update do Parameter em todos os Ambientes .RVTS
                                FSRService.VmFSRMain.ObjParamModelToSelect.Context.RebuildAll();
                            }
                        } while (FSRService.VmFSRMain.DoSelectAfterCloses);

                    });

                // This returns true whenever no exception occurs, regardless of how the user
                // closed the dialog.
                return true;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunFSR()", e);
                return false;
            }
        }

        #endregion

        #region Bim Filter

        public static Boolean RunBimFilterWindow(IntPtr iParentHwnd)
        {
            try
            {
                // Criar a Janela e o Dados Binding - Desacoplado do Form Navigator
                WindowBimFilter dlgBimWindow = new WindowBimFilter();
                // The view model gets a reference to the window through DlgCurrentBimFilter; this
                // method returns true whenever the dialog closes without an error.
                MainWinBimFilVM objDataContext = new MainWinBimFilVM(DialogMode.Normal);

                // Binding
                objDataContext.DlgCurrentBimFilter = dlgBimWindow;

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgBimWindow);
                winIOP.Owner = iParentHwnd;

                dlgBimWindow.ShowDialog();

                return true;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunBimFilterWindow()", e);
                return false;
            }
        }

        #endregion 

        #region Exceptions Handlers

        /// <summary>
        /// Every dialog wrapper routes errors here: it logs the caller name and the exception, then
        /// shows a topmost message box so it is not hidden behind the host window. The format
        /// string takes only the exception message as {0}.
        /// </summary>
        private static void HandleUnexpectedError(String sMethodCaller, Exception excUnexpected)
        {
            ServiceLogger.LogMessage(String.Format("*** UNEXPECTED ERROR while calling the method {0}. See details below", sMethodCaller));
            ServiceLogger.LogError(excUnexpected);
            TopMostMessageBox.Show(String.Format(CONST_S_UNEXPECTED_ERROR, excUnexpected.Message), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        #region Private helpers

        private static System.Windows.Forms.IWin32Window GetParent(IntPtr iParentHwnd)
        {
            // The handle is wrapped without a zero check, unlike the login paths which pass a null
            // owner for a zero handle.
            return new WindowOwner(iParentHwnd);
        }

        #endregion

        public static System.Windows.Controls.ComboBoxItem RunSelectComboItem(String sTitle, String sComments, IntPtr iParentHwnd, Object[,] items, String itemDefault)
        {
            System.Windows.Controls.ComboBoxItem objSelectedItem;

            DialogComboSelection dlgSelected = new DialogComboSelection(sTitle, sComments, items, itemDefault);

            WindowInteropHelper winIOP = new WindowInteropHelper(dlgSelected);
            winIOP.Owner = iParentHwnd;

            Boolean? bRes = dlgSelected.ShowDialog();
            // The HasValue check is redundant after comparing to true; a cancelled or null result
            // returns null.
            if (bRes == true && bRes.HasValue)
            {
                objSelectedItem = dlgSelected.objSelectedItem;
            }
            else
            {
                objSelectedItem = null;
            }

            return objSelectedItem;
        }

        public static System.Windows.Controls.ComboBoxItem RunSelectComboItem(String sTitle, String sComments, IntPtr iParentHwnd, System.Collections.IList items, String itemDefault)
        {
            System.Windows.Controls.ComboBoxItem objSelectedItem;

            DialogComboSelection dlgSelected = new DialogComboSelection(sTitle, sComments, items, itemDefault);

            WindowInteropHelper winIOP = new WindowInteropHelper(dlgSelected);
            winIOP.Owner = iParentHwnd;

            Boolean? bRes = dlgSelected.ShowDialog();
            if (bRes == true && bRes.HasValue)
            {
                objSelectedItem = dlgSelected.objSelectedItem;
            }
            else
            {
                objSelectedItem = null;
            }

            return objSelectedItem;
        }

        public static Boolean RunSelectViewsAndPhases(IntPtr iParentHwnd, ref IList<ModelView> lstViews, ref IList<ModelPhase> lstPhases)
        {
            WindowViewsAndPhases dlgViewsAndPhases = new WindowViewsAndPhases(lstViews, lstPhases);
            WindowInteropHelper winIOP = new WindowInteropHelper(dlgViewsAndPhases);
            winIOP.Owner = iParentHwnd;

            // On confirm the caller's lists are cleared and then replaced by the dialog's lists;
            // the cleared lists are the same objects the caller passed in, so other references to
            // them see them empty.
            Boolean? bRes = dlgViewsAndPhases.ShowDialog();
            if (bRes == true && bRes.HasValue)
            {
                lstViews.Clear();
                lstPhases.Clear();
                lstViews = dlgViewsAndPhases.SelectedViews;
                lstPhases = dlgViewsAndPhases.SelectedPhases;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Nothing happens when no palette is open.
        /// </summary>
        public static void SaveContentPalettePosition()
        {
            if (_dlgContentPalette == null)
                return;

            _dlgContentPalette.SavePosition();
        }

        public static void SetInThisProjectItems(PELRIMEXProject objProject)
        {
            CurrentProjectListener.ChangeCurrentProject(objProject);
        }

        public static void AddToInThisProjectItems(PELRIMEXProduct objPELRIMEXProduct)
        {
            CurrentProjectListener.ItemAdded(objPELRIMEXProduct);
        }

        public static void RemoveFromInThisProjectItems(PELRIMEXProduct objPELRIMEXProduct)
        {
            CurrentProjectListener.ItemRemoved(objPELRIMEXProduct);
        }

        #region Typical

        /// <summary>
        /// Show the selection dialog for Site or Excel
        /// </summary>
        /// <param name="iParentHwnd"></param>
        /// <returns></returns>
        public static PELRIMEXProject RunTypicals(IntPtr iParentHwnd)
        {
            try
            {
                WindowTypicals dlgTypicals = new WindowTypicals();

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgTypicals);
                winIOP.Owner = iParentHwnd;

                // .Value throws if ShowDialog returns null; that exception is caught below and
                // reported as an unexpected error rather than treated as a cancel.
                if (dlgTypicals.ShowDialog().Value)
                    return dlgTypicals.SelectedTypical.GetPELRIMEXProject();
                else
                    return null;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.RunTypicals()", e);
                return null;
            }
        }

        /// <summary>
        /// Show the new Typical dialog
        /// </summary>
        /// <param name="iParentHwnd"></param>
        /// <param name="objProject"></param>
        /// <returns></returns>
        public static Boolean AddNewTypical(IntPtr iParentHwnd, PELRIMEXProject objProject)
        {
            byte[] arrPreviewImage = null;
            return AddNewTypical(iParentHwnd, objProject, arrPreviewImage);
        }

        /// <summary>
        /// Show the new Typical dialog
        /// </summary>
        /// <param name="iParentHwnd"></param>
        /// <param name="objProject"></param>
        /// <param name="sTempImagePath"></param>
        /// <returns></returns>
        public static Boolean AddNewTypical(IntPtr iParentHwnd, PELRIMEXProject objProject, String sTempImagePath)
        {
            byte[] arrPreviewImage = null;
            try
            {
                // The preview image is read and then the temporary file is deleted, so this
                // overload consumes the file. Any read or delete failure is swallowed and the
                // dialog still opens, without a preview if the read failed.
                if (ZlpIOHelper.FileExists(sTempImagePath))
                {
                    arrPreviewImage = File.ReadAllBytes(sTempImagePath);
                    ZlpIOHelper.DeleteFile(sTempImagePath);
                }
            }
            catch { }
            // arrPreviewImage stays null when the path is missing or unreadable, which makes this
            // the same as calling the overload without an image.
            return AddNewTypical(iParentHwnd, objProject, arrPreviewImage);
        }

        /// <summary>
        /// Show the new Typical dialog
        /// </summary>
        /// <param name="iParentHwnd"></param>
        /// <param name="objProject"></param>
        /// <param name="arrPreviewImage"></param>
        /// <returns></returns>
        public static Boolean AddNewTypical(IntPtr iParentHwnd, PELRIMEXProject objProject, byte[] arrPreviewImage)
        {
            try
            {
                WindowNewTypical dlgNewTypical = new WindowNewTypical();

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgNewTypical);
                winIOP.Owner = iParentHwnd;

                // Author and library names are filled in on the caller's project objects before
                // the dialog opens, so they stay filled after this call even if the user cancels.
                // Only empty names are looked up; names already set are kept.
                foreach (PELRIMEXProduct objProduct in objProject.Products)
                {
                    if (String.IsNullOrEmpty(objProduct.Author.Name))
                        objProduct.Author.Name = AuthorServices.FindAuthorName(objProduct.AuthorId);

                    if (String.IsNullOrEmpty(objProduct.Library.Name))
                    {
                        // If the library is not found in any location its name stays empty and the
                        // dialog receives the product as is.
                        ILIBRARY objLibrary = ServiceCache.SearchLibraryInAllLocations(objProduct.LibraryId);
                        if (objLibrary != null)
                            objProduct.Library.Name = objLibrary.Name;
                    }
                }

                // The result of the dialog is returned directly; a null result would throw in
                // .Value and end up in the catch, returning false.
                return dlgNewTypical.ShowDialog(objProject, arrPreviewImage).Value;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.AddNewTypical()", e);
                return false;
            }
        }

        /// <summary>
        /// Show the edit Typical dialog
        /// </summary>
        /// <param name="iParentHwnd"></param>
        /// <param name="objTypical"></param>
        /// <returns></returns>
        public static Boolean EditTypical(IntPtr iParentHwnd, ModelLocalTypical objTypical)
        {
            try
            {
                WindowNewTypical dlgNewTypical = new WindowNewTypical();

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgNewTypical);
                winIOP.Owner = iParentHwnd;

                return dlgNewTypical.ShowDialog(objTypical).Value;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.EditTypical()", e);
                return false;
            }
        }

        /// <summary>
        /// Show the edit Typical dialog
        /// </summary>
        /// <param name="iParentHwnd"></param>
        /// <param name="objTypical"></param>
        /// <returns></returns>
        public static Boolean EditTypical(IntPtr iParentHwnd, ModelLibraryTypical objTypical)
        {
            try
            {
                WindowNewTypical dlgNewTypical = new WindowNewTypical();

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgNewTypical);
                winIOP.Owner = iParentHwnd;

                return dlgNewTypical.ShowDialog(objTypical).Value;
            }
            catch (Exception e)
            {
                HandleUnexpectedError("WindowController.EditTypical()", e);
                return false;
            }
        }

        /// <summary>
        /// Cria uma janela onde a lista de typicals usados no projeto é listada e essa janela permite definir se o typical é escondeor ou configurar os FSR accessories.
        /// </summary>
        /// <param name="iParentHwnd"></param>
        /// <param name="mapProductHandleXTypicals"></param>
        /// <returns></returns>
        public static bool RunTypicalStructure(IntPtr iParentHwnd, List<PELRIMEXProduct> lstSelectedProducts, ref Dictionary<String, ATypicalMainInfo> mapProductHandleXTypicals)
        {
            try
            {
                // Converter o dicionário de typicals para uma lista de tipo não dependente do System.IO.FILE
                // Feito para que a classe Models não chame a camada File e nem a Client
                List<ModelProductXTypical> lstProductsXTypicals = new List<ModelProductXTypical>();

                // Preencher a lista de typicals para serem apresentados na tela
                try
                {
                    // The AppStarting cursor covers the cache lookups, which can be slow for many
                    // products; the finally block restores it even if a lookup throws.
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.AppStarting;
                    foreach (PELRIMEXProduct objProduct in lstSelectedProducts)
                    {
                        // Encontrar esse objeto na lista em construção para adicionar o Handle nele, caso não encontre criar um novo item
                        var lstFoundItems = lstProductsXTypicals.Where(objItem => objItem.EqualsProduct(objProduct));
                        if (lstFoundItems.Count() == 0)
                        {
                            // A product not found in the cache gets no row, and so none of its
                            // handles can be given a typical in this dialog; after confirm they
                            // are absent from the map.
                            ModelProduct objModelProduct = ServiceCache.SearchProduct(objProduct.LibraryId, objProduct.Id);

                            if (objModelProduct != null)
                            {
                                PELRIMEXProject objTypicalProject = null;
                                // Only the first handle seen for a product is used to seed the
                                // preselected typical number; later handles of the same product
                                // are added without reading their own map entries.
                                if (mapProductHandleXTypicals.ContainsKey(objProduct.Handle))
                                    objTypicalProject = mapProductHandleXTypicals[objProduct.Handle].Project;

                                ModelProductXTypical objProductXTypical = null;
                                if (objTypicalProject == null)
                                    objProductXTypical = new ModelProductXTypical(objProduct.Handle, objModelProduct);
                                else
                                    objProductXTypical = new ModelProductXTypical(objProduct.Handle, objModelProduct, objTypicalProject.Number);

                                lstProductsXTypicals.Add(objProductXTypical);
                            }
                        }
                        else
                        {
                            ModelProductXTypical objProductXTypical = lstFoundItems.First();
                            objProductXTypical.AddHandle(objProduct.Handle);
                        }
                    }
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }

                WindowTypicalStructure dlgTypicalStructure = new WindowTypicalStructure(lstProductsXTypicals);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgTypicalStructure);
                winIOP.Owner = iParentHwnd;

                // ShowDialog returns a nullable bool and .Value throws if it is null; WPF always
                // sets a value once a modal dialog closes, so here false means the user cancelled
                // and the map is left as it was.
                if (!dlgTypicalStructure.ShowDialog().Value)
                    return false;

                // Alterou a lista de Typicals utilizados
                mapProductHandleXTypicals.Clear();
                lstProductsXTypicals = dlgTypicalStructure.ProductsXTypicals;

                foreach (PELRIMEXProduct objProduct in lstSelectedProducts)
                {
                    // One ModelProductXTypical can hold several handles (see AddHandle above), so
                    // each selected product is looked up by its own handle and gets its own map
                    // entry pointing at the shared typical choice.
                    var lstFoundItems = lstProductsXTypicals.Where(objItem => objItem.HasHandle(objProduct.Handle));

                    if (lstFoundItems.Count() > 0)
                    {

                        ModelProductXTypical objProductXTypical = lstFoundItems.First();
                        if (objProductXTypical.SelectedTypical != null)
                        {
                            // Se for um typical vindo de uma biblioteca na web
                            if (objProductXTypical.SelectedTypical is ModelLibraryTypical)
                            {
                                var objTypicalMainInfo = new LibraryTypicalMainInfo();
                                ModelLibraryTypical objLibraryTypical = objProductXTypical.SelectedTypical as ModelLibraryTypical;
                                objTypicalMainInfo.Project = objLibraryTypical.GetPELRIMEXProject();
                                objTypicalMainInfo.AuthorNumber = objLibraryTypical.Library.Author.Number;
                                objTypicalMainInfo.LibraryNumber = objLibraryTypical.Library.Number;
                                // Dictionary.Add throws on a duplicate key; if the same handle
                                // appears twice in lstSelectedProducts this falls to the catch
                                // below and the map is left partly rebuilt.
                                mapProductHandleXTypicals.Add(objProduct.Handle, objTypicalMainInfo);
                            }
                            // Se foi o typical local
                            else if (objProductXTypical.SelectedTypical is ModelLocalTypical)
                            {
                                var objTypicalMainInfo = new LocalTypicalMainInfo();
                                ModelLocalTypical objLocalTypical = objProductXTypical.SelectedTypical as ModelLocalTypical;
                                objTypicalMainInfo.Project = objLocalTypical.GetPELRIMEXProject();
                                mapProductHandleXTypicals.Add(objProduct.Handle, objTypicalMainInfo);
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception excUnexpected)
            {
                HandleUnexpectedError("WindowController.RunTypicalStructure()", excUnexpected);
                return false;
            }
        }

        /// <summary>
        /// Cria uma janela onde a lista de typicals usados no projeto é listada e essa janela permite definir se o typical é escondeor ou configurar os FSR accessories.
        /// </summary>
        /// <param name="iParentHwnd"></param>
        /// <param name="mapHandleXTypicals"></param>
        /// <returns></returns>
        public static bool NewEditTypical(IntPtr iParentHwnd, ref Dictionary<String, LibraryTypicalMainInfo> mapHandleXTypicals)
        {
            try
            {
                // Converter o dicionário de typicals para uma lista de tipo não dependente do System.IO.FILE
                // Feito para que a classe Models não chame a camada File e nem a Client
                List<ModelProjectTypical> lstTypicals = new List<ModelProjectTypical>();
                // Each handle becomes one typical row; the third argument differs from
                // RunTypicalEdit, which uses the two-argument constructor.
                foreach (var kvpItem in mapHandleXTypicals)
                {
                    lstTypicals.Add(new ModelProjectTypical(kvpItem.Key, kvpItem.Value, false));
                }

                WindowEditTypical dlgEditTypical = new WindowEditTypical(iParentHwnd, lstTypicals);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgEditTypical);
                winIOP.Owner = iParentHwnd;

                // Cancelling leaves the caller's dictionary untouched; only a confirmed dialog
                // clears and rebuilds it.
                if (!dlgEditTypical.ShowDialog().Value)
                    return false;

                // Alterou a lista de Typicals utilizados
                mapHandleXTypicals.Clear();
                // The dialog groups typicals into items, each holding several typicals; the map is
                // flattened back to one entry per handle. A handle repeated across groups makes
                // Add throw and the error is reported below.
                foreach (var objTypicalItem in dlgEditTypical.TypicalList)
                {
                    foreach (ModelProjectTypical objProjectTypical in objTypicalItem.Typicals)
                    {
                        var objTypicalMainInfo = new LibraryTypicalMainInfo();
                        objTypicalMainInfo.Project = objProjectTypical.Project;
                        objTypicalMainInfo.AuthorNumber = objProjectTypical.AuthorNumber;
                        objTypicalMainInfo.LibraryNumber = objProjectTypical.LibraryNumber;

                        mapHandleXTypicals.Add(objProjectTypical.Handle, objTypicalMainInfo);
                    }
                }

                return true;
            }
            catch (Exception excUnexpected)
            {
                HandleUnexpectedError("WindowController.NewEditTypical()", excUnexpected);
                return false;
            }
        }

        /// <summary>
        /// Cria uma janela onde a lista de typicals usados no projeto é listada e essa janela permite definir se o typical é escondeor ou configurar os FSR accessories.
        /// </summary>
        /// <param name="iParentHwnd"></param>
        /// <param name="mapHandleXTypicals"></param>
        /// <returns></returns>
        [Obsolete("Este é o método antigo de edição de typicals inseridos, que mostra os itens com checkboxes. Usar o NewTypicalEdit no lugar", false)]
        public static bool RunTypicalEdit(IntPtr iParentHwnd, ref Dictionary<String, LibraryTypicalMainInfo> mapHandleXTypicals)
        {
            try
            {
                // Converter o dicionário de typicals para uma lista de tipo não dependente do System.IO.FILE
                // Feito para que a classe Models não chame a camada File e nem a Client
                List<ModelProjectTypical> lstTypicals = new List<ModelProjectTypical>();
                foreach (var kvpItem in mapHandleXTypicals)
                {
                    // The old accessories dialog works on a flat list, so the map is rebuilt
                    // one-to-one from dlgTypicalStructure.Typicals after confirm.
                    lstTypicals.Add(new ModelProjectTypical(kvpItem.Key, kvpItem.Value));
                }

                WindowTypicalStructureAccessories dlgTypicalStructure = new WindowTypicalStructureAccessories(lstTypicals);

                WindowInteropHelper winIOP = new WindowInteropHelper(dlgTypicalStructure);
                winIOP.Owner = iParentHwnd;

                // As in the other typical dialogs, a null dialog result would throw here and be
                // reported as an unexpected error.
                if (!dlgTypicalStructure.ShowDialog().Value)
                    return false;

                // Alterou a lista de Typicals utilizados
                mapHandleXTypicals.Clear();
                foreach (ModelProjectTypical objProjectTypical in dlgTypicalStructure.Typicals)
                {
                    var objTypicalMainInfo = new LibraryTypicalMainInfo();
                    objTypicalMainInfo.Project = objProjectTypical.Project;
                    objTypicalMainInfo.AuthorNumber = objProjectTypical.AuthorNumber;
                    objTypicalMainInfo.LibraryNumber = objProjectTypical.LibraryNumber;

                    // Add throws if two returned typicals share a handle; the map would then be
                    // left cleared and partly refilled.
                    mapHandleXTypicals.Add(objProjectTypical.Handle, objTypicalMainInfo);
                }

                return true;
            }
            catch (Exception excUnexpected)
            {
                HandleUnexpectedError("WindowController.RunTypicalEdit()", excUnexpected);
                return false;
            }
        }
        #endregion
    }
}
