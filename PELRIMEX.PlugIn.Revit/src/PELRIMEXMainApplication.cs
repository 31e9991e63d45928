/*
 * Loads a Revit add-in whose features depend on a product type read from the registry, then gates
 * startup on activation and an update check. OnStartup reads the product type, hooks assembly
 * resolution and unhandled-exception logging, and runs the activation wizard. It then configures
 * the updater and binds the FSRService and SiteService callbacks to Revit-side implementations.
 * Once Revit raises ApplicationInitialized, InitializeApplication starts ServiceMain, makes sure
 * the main library location is reachable, subscribes document and insert events, and builds a
 * ribbon whose panels vary by product type. Insert requests from the palette are queued and
 * carried out one item per Revit Idling pass. The product type, activation result, controlled
 * application, current document and pending idle action are static fields shared by all of these
 * handlers, and OnShutdown removes the subscriptions made here.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Interface.Localization;
using PELRIMEX.Interface.Services;
using PELRIMEX.Interface.UI;
using PELRIMEX.IO.File.Data;
using PELRIMEX.PlugIn.Revit.Classes;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.Properties;
using PELRIMEX.PlugIn.Revit.Utils;
using PELRIMEX.SysUpdate;
using PELRIMEX.SysUpdate.Interface;
using System;
using System.IO;
using System.Windows.Forms;

namespace PELRIMEX.PlugIn.Revit
{
    [TransactionAttribute(TransactionMode.Automatic)]
    public class PELRIMEXMainApplication : IExternalApplication
    {
        /// <summary>
        /// Format text for the assembly-load error box: {0} receives the requested assembly's full
        /// name and {1} the exception message, as filled in by CurrentDomain_AssemblyResolve.
        /// </summary>
        private const string CONST_S_ASSEMBLY_ERROR = "The system was unable to load the dll file [{0}]. It is required to run this application. Please try again or contact jaldefen at support@helpdesk.example.\n\nMore details: {1}";
        /// <summary>
        /// Caption used with CONST_S_ASSEMBLY_ERROR in the same message box.
        /// </summary>
        private const string CONST_S_ASSEMBLY_ERROR_TILE = "Could not load dll file";
        private const string CONST_S_UNHANDLED_EXCEPTION = "WARNING! An unexpected error has ocurred and the system has become unstable and will shut down now. Please contact the jaldefen support team at support@helpdesk.example.\n\nDetails: {0}";
        private const string CONST_S_UNHANDLED_EXCEPTION_TITLE = "Unexpected Error";
        public const string CONST_S_LITE_GIZMO = "*FREE*";
        /// <summary>
        /// Result of the activation check. It starts as FailedToActivate and is overwritten only in
        /// CheckActivationStatus. IsProfessional, IsTrial, IsFree and GetProductName all read it,
        /// so before that step IsProfessional, IsTrial and IsFree all return false.
        /// </summary>
        public static PELRIMEXActivatorResult _objResult = PELRIMEXActivatorResult.FailedToActivate;
        /// <summary>
        /// Shown by CheckActivationStatus when activation reports Free for the Full product type,
        /// right before startup fails.
        /// </summary>
        public const string CONST_S_CANNOT_RUN = "Your trial period has ended.\n\nPlease activate your application or contact jaldefen at support@helpdesk.example";
        /// <summary>
        /// Full path of this add-in's DLL. Every ribbon button passes it as the assembly path, so
        /// Revit looks for the command classes named in CreateRibbonPanel inside this file.
        /// </summary>
        internal static String AddInPath = typeof(PELRIMEXMainApplication).Assembly.Location;
        /// <summary>
        /// The Media folder next to the DLL, ending in a backslash. Icon file names are joined to
        /// it with Path.Combine and turned into absolute URIs for the button images.
        /// </summary>
        internal static String ButtonIconsFolder = Path.GetDirectoryName(typeof(PELRIMEXMainApplication).Assembly.Location) + "\\Media\\";
        /// <summary>
        /// Set in OnStartup only after a valid product type was found. Idle-task handling, ribbon
        /// creation and OnShutdown all reach Revit through this field.
        /// </summary>
        private static UIControlledApplication _objControlledApplication;
        /// <summary>
        /// Document last reported by the DocumentOpened (non-family only) or DocumentCreated
        /// handlers. It is read by the BuildThisProjectItems idle action and by
        /// CurrentProjectListener_GetProjectFromUI.
        /// </summary>
        private static Document _objCurrentDocument;
        /// <summary>
        /// Action that the next Idling pass will perform. AddIdleTask sets it while subscribing
        /// OnRevit_Idling, and RemoveIdleTask resets it to Nothing while unsubscribing.
        /// </summary>
        private static RevitIdleAction _enumIdleAction = RevitIdleAction.Nothing;
        /// <summary>
        /// Product type read once in OnStartup. It selects the activation wizard and trial days,
        /// the platform number, seed, product name, ribbon tab name and which ribbon buttons and
        /// panels are built.
        /// </summary>
        private static TypeProduct _enumTypeProduct;

        #region Revit Startup Events

        /// <summary>
        /// Method responsible to initialize Revit, OnStartup, when the DLL is attached
        /// </summary>
        public Result OnStartup(UIControlledApplication objApplication)
        {
            // Checking if the registry jaldefen ralmetec for Revit is installed
            _enumTypeProduct = TypeProduct.None;
            // The field is reset to None before the registry read, so a read that finds no product
            // type leaves it at None and the check below stops startup.
            _enumTypeProduct = PELRIMEX.PlugIn.Revit.Utils.ServiceRegistryPELRIMEXPluginRevit.GetTypeProduct();
            if (_enumTypeProduct == TypeProduct.None)
            {
                // The message has no placeholders, so string.Format returns it unchanged. The box
                // is parented to the window that is active at that moment, because the Revit
                // window controller is not set up yet.
                MessageBox.Show(
                    PELRIMEXPluginWin32Window.GetActiveWindow(),
                    string.Format(
                        "WARNING!\n\nThe application was unable to load the PRODUCT TYPE. You may need to reinstall it.\n\nIf you keep getting this error message, please contact us at support@helpdesk.example."),
                    "Unknown Product Type",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                // Returning here happens before the controlled application is stored and before
                // any event is subscribed, so nothing from this class is wired into Revit.
                return Result.Failed;
            }

            // Kept so that handlers running after OnStartup returns can subscribe to Idling,
            // create ribbon items and unsubscribe at shutdown.
            _objControlledApplication = objApplication;

            // Subscribing events
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            // Both AppDomain hooks are added before ServiceLogger.Initialize and the activation
            // check, so assemblies those calls need can already be resolved from the add-in
            // folder. Any unhandled exception is logged from then on.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //Initializing the ServiceLogger
            ServiceLogger.Initialize();

            //Check for activation
            var objResult = CheckActivationStatus();
            // A Failed or Cancelled activation result is returned as-is. Startup then ends without
            // configuring the updater or subscribing any Revit document events.
            if (objResult != Result.Succeeded)
            {
                // The activation result becomes OnStartup's own result.
                return objResult;
            }

            //Set service updater
            ServiceUpdater.Initialize(@"SOFTWARE\jaldefen\jaldefen ralmetec 2015 for Revit",
                PELRIMEXUpdateManager.GetCurrentSerialNumber(GetProductSeed()), System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                GetProductNumber(), GetProductCulture(), GetPlatformNumber());

            //First run
            PELRIMEXRevitInterfaceController.RefreshRevitWindow();
            // Updater settings are passed before this check: the serial number is looked up with
            // the product seed, and the version comes from this assembly.
            var LiveUpdateStatus = ServiceUpdater.InitialCheckForAppUpdates();
            // If an update is being installed, the add-in returns Cancelled. No document handlers
            // or service callbacks are then registered for this session.
            if (LiveUpdateStatus == LiveUpdateStatus.PerformingUpdate)
            {
                // Cancelled rather than Failed lets this case be told apart from a failed
                // activation.
                return Result.Cancelled;
            }

            // Most initialization is deferred to ApplicationInitialized. ServiceMain setup, the
            // main-location check and the ribbon therefore run only after Revit has finished
            // starting.
            _objControlledApplication.ControlledApplication.ApplicationInitialized += ControlledApplication_ApplicationInitialized;

            // To listen if there are libraries installed
            _objControlledApplication.ControlledApplication.DocumentCreated += ControlledApplication_DocumentCreatedEventArgs;
            // These two library-check handlers are separate from the DocumentCreated and
            // DocumentOpened handlers added in InitializeApplication. Once both sets are
            // subscribed, each document event runs both handlers.
            _objControlledApplication.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpenedEventArgs;

            // FSR Service overriding
            FSRService.OnCreateTable += CreationHelperUtils.CreateSchedule;
            // Each FSRService callback is bound to a Revit-side implementation for creating and
            // updating schedules, selecting linked areas, dimensions and BIM filters, and saving
            // or loading extensible storage. OnShutdown removes every one of them.
            FSRService.OnUpdateTable += CreationHelperUtils.UpdateSchedule;
            FSRService.OnSelectArea += PELRIMEXRevitDocumentUtils.GetAreaByLinkedObjects;
            FSRService.OnSelectDimension += PELRIMEXRevitDocumentUtils.GetDimensionByLinkedObjects;
            FSRService.OnSelectBimFilter += PELRIMEXRevitDocumentUtils.GetBimFilterByLinkedObjects;
            FSRService.OnSaveExstensibleStorage += PELRIMEXRevitDocumentUtils.SaveFRSParamExtensibleStorage;
            FSRService.OnLoadExstensibleStorage += PELRIMEXRevitDocumentUtils.LoadFRSParamExtensibleStorage;

            // Site Service overriding
            SiteService.OnSaveExstensibleStorage += PELRIMEXRevitDocumentUtils.SaveSiteExtensibleStorage;
            // SiteService is wired the same way: storage and apply-site requests are sent to
            // PELRIMEXRevitDocumentUtils.
            SiteService.OnLoadExstensibleStorage += PELRIMEXRevitDocumentUtils.LoadSiteExtensibleStorage;
            // The last binding before success. After this point OnShutdown is expected to undo
            // everything subscribed above.
            SiteService.OnApplySite += PELRIMEXRevitDocumentUtils.ApplySite;

            // Succeeded is returned only when the product type, activation and update checks have
            // all passed.
            return Result.Succeeded;
        }

        /// <summary>
        /// For events after Revit has been initialized
        /// </summary>
        private void ControlledApplication_ApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            // The boolean result is discarded. If initialization fails, the ribbon and the later
            // document and insert handlers are simply never set up.
            InitializeApplication();
        }

        /// <summary>
        /// For events after the document got a new created document
        /// </summary>
        private void ControlledApplication_DocumentCreatedEventArgs(object sender, DocumentCreatedEventArgs e)
        {
            // On a new document, an MEP install with no library authors asks whether to install
            // libraries.
            CheckIfHasLibraryMEP();
        }

        /// <summary>
        /// For events after the document got an opened document
        /// </summary>
        private void ControlledApplication_DocumentOpenedEventArgs(object sender, DocumentOpenedEventArgs e)
        {
            // Same library check as for created documents, run again on every opened document.
            CheckIfHasLibraryMEP();
        }

        /// <summary>
        /// Initializing our system
        /// </summary>        
        /// <returns>
        /// True if could initialize properly
        /// </returns>
        private bool InitializeApplication()
        {
            // One try block covers both ServiceMain.Initialize and the main-location loop. An
            // exception in either one logs, shows an error box and aborts initialization.
            try
            {
                //Initializing the ServiceMain
                ServiceMain.Initialize(GetProductNumber(), GetProductCulture(), GetPlatformNumber(), PELRIMEXRevitInterfaceController.GetDisplayGraphicType(), PELRIMEXRevitInterfaceController.GetGraphicPriorities());

                // Extra code for checking main location
                if (CheckMainLocation() == false)
                {
                    // Reached when the user leaves the preferences dialog without a usable
                    // location. The ribbon is not built and no further handlers are added.
                    return false;
                }

            }
            catch (Exception initializeException)
            {
                // The critical marker is logged before the exception itself, so the two entries
                // appear together in the log.
                ServiceLogger.LogMessage("***CRITICAL ERROR: ServiceMain.Initialize has failed. See details below.");
                ServiceLogger.LogError(initializeException);
                MessageBox.Show(
                    PELRIMEXRevitInterfaceController.RevitWindow,
                    string.Format("The system was unable to initialize the main service (ServiceMain.Initialize). Please contact the jaldefen support team at support@helpdesk.example.\nThis application will not load.\n\nError message: {0}", initializeException.Message),
                    "ServiceMain.Initialize has Failed",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                // On failure the temp-file cleanup, event subscriptions and ribbon below are all
                // skipped.
                return false;
            }
            //Clean Temp Family
            String FilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), PELRIMEX.PlugIn.Revit.Controllers.RALMETEC_Fields_Family.JALDEFEN_RALMETEC_TEMP_FAMILY + ".rfa");
            // Removes any leftover temporary family file from the temp folder. File.Delete does
            // not throw when the file does not exist. This call is outside the try block above.
            System.IO.File.Delete(FilePath);
            // Subscribe to events
            WindowController.OnPreparingToInsert += OnPreparingToInsert;
            // The palette raises these two events: the first before an insert starts, the second
            // with the chosen product to insert.
            WindowController.OnInsertRequested += OnInsertRequested;

            // From here on, created and opened documents update _objCurrentDocument and may open
            // the insert palette.
            _objControlledApplication.ControlledApplication.DocumentCreated += ControlledApplication_DocumentCreated;
            _objControlledApplication.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
            // Closing a document stores the content palette's position.
            _objControlledApplication.ControlledApplication.DocumentClosed += ControlledApplication_DocumentClosed;

            // Lets CurrentProjectListener ask this class for the project built from the current
            // Revit document.
            CurrentProjectListener.GetProjectFromUI += CurrentProjectListener_GetProjectFromUI;

            // Fixing Revit Translation
            BRAVAFENCultureOverride.Use(() => CreateRibbonPanel());

            // The ribbon is built inside BRAVAFENCultureOverride.Use, so labels and resources resolve
            // under the culture it sets.
            return true;
        }

        /// <summary>
        /// To check if the system has a MEP library already attached
        /// </summary>
        private static void CheckIfHasLibraryMEP()
        {
            // Checking if the system is running MEP
            if (_enumTypeProduct == TypeProduct.MEP)
            {
                // Checking if there are libraries available for use
                if (ServiceCache.MainLocation.IsAvailable && ServiceCache.MainLocation.Authors.Count == 0)
                {
                    // Asking the user to open the insert window and add the library
                    DialogResult msgShow = MessageBox.Show(
                        PELRIMEXRevitInterfaceController.RevitWindow,
                        "There are no MEP libraries installed. Do you want to install now?",
                        "Install libraries",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);

                    // Running the insert window?
                    if (msgShow == DialogResult.Yes)
                    {
                        // Required only as the out argument of RunFullInsertProduct. Its value is
                        // not read afterwards.
                        AModelProductGraphic objNotUsed;
                        // Opens the full insert window with the Revit window as owner and an empty
                        // string as the second argument, so the user can add a library.
                        WindowController.RunFullInsertProduct(PELRIMEXRevitInterfaceController.RevitHandle, "", out objNotUsed);
                    }
                }
            }
        }

        /// <summary>
        /// Simply tries to set the main location
        /// </summary>
        /// <returns>
        /// Is the main location available
        /// </returns>
        private bool CheckMainLocation()
        {
            // Checks the main location's availability. Each failed check shows the error,
            // refreshes the Revit window handle and opens Preferences. If Preferences returns
            // true, the method calls itself to check again, so it repeats until the location is
            // available or the user backs out.
            if (PELRIMEX.Common.Interface.Services.ServiceCache.MainLocation.Location.IsAvailable)
                return true;
            // We'll try looping
            MessageBox.Show(Resources.RevitInitialize_MainLocationError);
            // Refreshed before RunPreferences so that RevitHandle refers to the current Revit
            // window when it becomes the dialog owner.
            PELRIMEXRevitInterfaceController.RefreshRevitWindow();
            if (WindowController.RunPreferences(PELRIMEXRevitInterfaceController.RevitHandle) == false)
                return false;
            // Recursive re-check. The recursion depth grows by one for each time the user saves
            // preferences that still leave the location unavailable.
            return CheckMainLocation();
        }

        /// <summary>
        /// The system is shuting the application now
        /// </summary>        
        /// <param name="application">
        /// Revit integration controlapplication object
        /// </param>
        /// <returns>
        /// (success, failed) Was the application shutdown successful
        /// </returns>
        public Result OnShutdown(UIControlledApplication application)
        {
            //Clean Temp Family
            String FilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), PELRIMEX.PlugIn.Revit.Controllers.RALMETEC_Fields_Family.JALDEFEN_RALMETEC_TEMP_FAMILY + ".rfa");
            // Deletes the temporary family file again at shutdown, using the same path as
            // InitializeApplication.
            System.IO.File.Delete(FilePath);
            // From here on, OnShutdown removes the subscriptions made in OnStartup and
            // InitializeApplication, in roughly the same groups.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;

            WindowController.OnPreparingToInsert -= OnPreparingToInsert;
            WindowController.OnInsertRequested -= OnInsertRequested;

            // Removes the idle handler in case an insert or other idle task is still pending when
            // Revit closes.
            _objControlledApplication.Idling -= OnRevit_Idling;

            _objControlledApplication.ControlledApplication.DocumentCreated -= ControlledApplication_DocumentCreated;
            _objControlledApplication.ControlledApplication.DocumentOpened -= ControlledApplication_DocumentOpened;
            _objControlledApplication.ControlledApplication.DocumentClosed -= ControlledApplication_DocumentClosed;

            // Stops ApplicationInitialized from calling InitializeApplication.
            _objControlledApplication.ControlledApplication.ApplicationInitialized -= ControlledApplication_ApplicationInitialized;

            // To listen if there are libraries installed
            _objControlledApplication.ControlledApplication.DocumentCreated -= ControlledApplication_DocumentCreatedEventArgs;
            // Removes the library-check pair that OnStartup added, separate from the document
            // handlers removed above.
            _objControlledApplication.ControlledApplication.DocumentOpened -= ControlledApplication_DocumentOpenedEventArgs;

            // After this, CurrentProjectListener no longer reaches this class for the current
            // project.
            CurrentProjectListener.GetProjectFromUI -= CurrentProjectListener_GetProjectFromUI;

            // FSR Service overriding
            FSRService.OnCreateTable -= CreationHelperUtils.CreateSchedule;
            // Detaches every FSRService callback bound in OnStartup.
            FSRService.OnUpdateTable -= CreationHelperUtils.UpdateSchedule;
            FSRService.OnSelectArea -= PELRIMEXRevitDocumentUtils.GetAreaByLinkedObjects;
            FSRService.OnSelectDimension -= PELRIMEXRevitDocumentUtils.GetDimensionByLinkedObjects;
            FSRService.OnSelectBimFilter -= PELRIMEXRevitDocumentUtils.GetBimFilterByLinkedObjects;
            FSRService.OnSaveExstensibleStorage -= PELRIMEXRevitDocumentUtils.SaveFRSParamExtensibleStorage;
            FSRService.OnLoadExstensibleStorage -= PELRIMEXRevitDocumentUtils.LoadFRSParamExtensibleStorage;

            // Site Service overriding
            SiteService.OnSaveExstensibleStorage -= PELRIMEXRevitDocumentUtils.SaveSiteExtensibleStorage;
            SiteService.OnLoadExstensibleStorage -= PELRIMEXRevitDocumentUtils.LoadSiteExtensibleStorage;
            // Detaches the SiteService callbacks. This is the last of the subscriptions undone.
            SiteService.OnApplySite -= PELRIMEXRevitDocumentUtils.ApplySite;

            // Shutdown always reports success; none of the removals above is checked.
            return Result.Succeeded;
        }

        /// <summary>
        /// Method that will execute whenever a document is opened
        /// </summary>
        private void ControlledApplication_DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            // Family documents are ignored on open, so they never become the current document and
            // never trigger the palette.
            if (e.Document.IsFamilyDocument)
                return;
            // Becomes the document used for later project lookups and the BuildThisProjectItems
            // idle action.
            _objCurrentDocument = e.Document;
            // Opens the insert palette only if the user enabled auto-start.
            TryOpenInsertPalette();

        }

        /// <summary>
        /// Method that will execute whenever a document is created
        /// </summary>
        private void ControlledApplication_DocumentCreated(object sender, DocumentCreatedEventArgs e)
        {
            // Unlike the opened handler, this one does not check IsFamilyDocument, so any newly
            // created document becomes current.
            _objCurrentDocument = e.Document;
            // Same conditional palette opening as for opened documents.
            TryOpenInsertPalette();

        }

        /// <summary>
        /// Method that will execute whenever the document closed
        /// </summary>
        private void ControlledApplication_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            // Updating the saved content palette position
            PELRIMEX.Interface.UI.WindowController.SaveContentPalettePosition();
        }

        /// <summary>
        /// Method to OnCreate and OnOpen document
        /// This will listen, and if it can open the Insert Palette, it will
        /// </summary>
        private void TryOpenInsertPalette()
        {
            // Checking if client wants to load the insert palette
            if (ServiceRegistryCommon.GetAutoStartInsertPalette())
            {
                // Opening asynchronous
                PELRIMEXRevitInterfaceController.RefreshRevitWindow();
                // Opens the palette asynchronously, owned by the freshly refreshed Revit window
                // handle, so the document event handler returns without waiting for the palette.
                WindowController.RunContentPaletteAsync(PELRIMEXRevitInterfaceController.RevitHandle);
            }
        }

        /// <summary>
        /// Method used to run the pending idle task
        /// </summary>
        private void OnRevit_Idling(object sender, IdlingEventArgs e)
        {
            // Checking what we are doing
            switch (_enumIdleAction)
            {
                // Inserts one queued item per pass. The task stays while items remain in the
                // queue, and is removed once the queue is empty.
                case RevitIdleAction.InsertItem:
                    {
                        // Hiding the preparing message
                        MarqueeWindow.HideIndeterminate();

                        // First checking if we have Items to insert
                        if (ItemQueueContainer.HasItemsToInsert == false)
                        {
                            // An empty queue ends the task at once: the action is reset to Nothing
                            // and the handler is unsubscribed.
                            RemoveIdleTask();
                            return;
                        }

                        // Inserting the first 
                        UIApplication objUIApplication = sender as UIApplication;
                        // Revit passes the UIApplication as the sender of Idling. Exactly one item
                        // is dequeued and inserted per pass.
                        PELRIMEXInsertController.DoInsert(
                            objUIApplication,
                            ItemQueueContainer.DequeueItem()
                            );

                        // Keeping the task while there are more items to insert
                        if (ItemQueueContainer.HasItemsToInsert)
                        {
                            // More items remain, so Revit is asked to raise Idling again without
                            // waiting, and the early return keeps the subscription. For example,
                            // with three queued items: pass 1 inserts the first and returns here,
                            // pass 2 the second, and pass 3 inserts the last, finds the queue
                            // empty and falls through to RemoveIdleTask.
                            e.SetRaiseWithoutDelay();
                            return;
                        }
                    }
                    // Reached after the last queued item was inserted. The break leads to the
                    // RemoveIdleTask call below.
                    break;

                // Builds the project from the current document and passes it to the window
                // controller. This action runs once and is then removed.
                case RevitIdleAction.BuildThisProjectItems:
                    {
                        // Getting the current project
                        PELRIMEXProject objProject = PELRIMEXRevitDocumentUtils.GetProjectFromDocument(_objCurrentDocument);

                        // Let the UI do this
                        WindowController.SetInThisProjectItems(objProject);
                    }
                    // A one-shot action, so control continues to RemoveIdleTask.
                    break;

                // With nothing pending, the only work is hiding any marquee still showing.
                case RevitIdleAction.Nothing:
                default:
                    MarqueeWindow.HideIndeterminate();
                    // Every path that reaches the end of the switch removes the task. Only the
                    // InsertItem branch keeps it, by returning early.
                    break;
            }


            // Removing the idle state and retuning 
            RemoveIdleTask();
        }

        /// <summary>
        /// Adding an idling task to do next
        /// </summary>        
        /// <param name="enumAction">
        /// A enum with the action to trigger while or as soon as we are idle again
        /// </param>
        private void AddIdleTask(RevitIdleAction enumAction)
        {
            // The action is set before subscribing, so the first Idling pass already sees it.
            _enumIdleAction = enumAction;
            // Each call adds OnRevit_Idling to Idling; RemoveIdleTask takes it away again.
            _objControlledApplication.Idling += OnRevit_Idling;
            // Called after the subscription is in place, bringing the Revit window to the front.
            PELRIMEXRevitInterfaceController.ActivateRevitWindow();
        }

        /// <summary>
        /// Removes the current idle task
        /// </summary>
        private void RemoveIdleTask()
        {
            try
            {
                // The action is reset before unsubscribing. Any exception from either step is
                // swallowed, so removal never fails inside an Idling or other event handler.
                _enumIdleAction = RevitIdleAction.Nothing;
                // Unsubscribing stops OnRevit_Idling from running until AddIdleTask is called
                // again.
                _objControlledApplication.Idling -= OnRevit_Idling;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Determining if we are waiting 
        /// </summary>
        /// <returns>
        /// Yes or no boolean
        /// </returns>
        private bool IsWaitingInsert()
        {
            // True only while an insert idle task is pending.
            return (_enumIdleAction == RevitIdleAction.InsertItem);
        }

        #endregion

        #region DLL Logic Events

        /// <summary>
        /// Handles all dll attaching
        /// </summary>        
        /// <returns>
        /// dll file
        /// </returns>
        private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Called when the runtime cannot find an assembly on its own. Failures inside are
            // reported to the user and the method returns null.
            try
            {
                var objFields = args.Name.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var strName = objFields[0];
                var strFullPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), string.Format("{0}.dll", strName));
                // Only files that sit beside this DLL are considered. A missing file falls through
                // to return null.
                if (File.Exists(strFullPath))
                {
                    // Both names are parsed so that the version of the file on disk can be
                    // compared with the version requested.
                    System.Reflection.AssemblyName objRequested = new System.Reflection.AssemblyName(args.Name);
                    System.Reflection.AssemblyName objAvailable = System.Reflection.AssemblyName.GetAssemblyName(strFullPath);
                    return objAvailable.Version >= objRequested.Version
                        ? System.Reflection.Assembly.LoadFrom(strFullPath)
                        : null;
                }
            }
            catch (Exception exception)
            {
                // A malformed name or unreadable file shows the assembly error box, with the
                // requested name and the exception message, parented to the Revit window. The
                // method then returns null.
                MessageBox.Show(
                    PELRIMEXRevitInterfaceController.RevitWindow,
                    string.Format(CONST_S_ASSEMBLY_ERROR, args.Name, exception.Message),
                    CONST_S_ASSEMBLY_ERROR_TILE,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            // Null tells the runtime this handler could not supply the assembly.
            return null;
        }

        /// <summary>
        /// Logs any unhandled exception in the AppDomain. The logger is initialized again first, so
        /// logging works from this handler.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            //Initializing the ServiceLogger
            ServiceLogger.Initialize();

            // IsTerminating decides whether the logged header says the process will shut down or
            // keep running.
            if (e.IsTerminating)
            {
                ServiceLogger.LogMessage(
                    string.Format("***** UNHANDLED EXCEPTION has been caught. The system WILL SHUT DOWN. See details below.")
                    );
            }
            else
            {
                ServiceLogger.LogMessage(
                    string.Format("***** UNHANDLED EXCEPTION has been caught. The system will not shut down. See details below.")
                    );
            }

            // ExceptionObject does not have to be an Exception. Non-exception objects are logged
            // through ToString instead.
            if (e.ExceptionObject is Exception)
            {
                // Exceptions go through LogError; everything else is logged as plain text in the
                // branch below.
                ServiceLogger.LogError(e.ExceptionObject as Exception);
            }
            else
            {
                // Covers the case where the thrown object is not an Exception.
                ServiceLogger.LogMessage(string.Format("ExceptionObject: {0}", e.ExceptionObject.ToString()));
            }
        }

        #endregion

        #region Insert Interaction

        /// <summary>
        /// Calls when inserting a new item from the palette
        /// </summary>
        private void OnPreparingToInsert()
        {
            // Cancels Revit's running command before a palette item is placed, so the insert does
            // not run on top of another command.
            PELRIMEXRevitInterfaceController.CancelCurrentCommand();
        }

        /// <summary>
        /// Calls after insert the item from the palette
        /// </summary>
        private void OnInsertRequested(AModelProductGraphic objSelectedProductGraphic)
        {
            // Indeterminate Message
            MarqueeWindow.ShowIndeterminate(PELRIMEXRevitInterfaceController.RevitHandle, string.Format("Preparing to insert {0}...", objSelectedProductGraphic.PartNumber));

            // Adding the ProductModel to our QUEUE
            ItemQueueContainer.EnqueueItem(objSelectedProductGraphic);

            // Adding an idle task
            AddIdleTask(RevitIdleAction.InsertItem);
        }

        /// <summary>
        /// We use this to rebuild our idscontroller object
        /// </summary>
        /// <returns>
        /// Returns the actual idscontroller attached to grabbing current project
        /// </returns>
        private PELRIMEXProject CurrentProjectListener_GetProjectFromUI()
        {
            // we'll need to do this
            PELRIMEX.Common.Interface.Services.VoidDelegate method = null;
            // Filled either directly or by the delegate passed to ServiceMain.Invoke, whose
            // closure writes to this variable.
            PELRIMEXProject objProject = null;
            // On the thread that ServiceMain's dispatcher check accepts, the project is built
            // straight from the current document, with true as the second argument.
            if (PELRIMEX.Common.Interface.Services.ServiceMain.CheckDispatcherAccess())
            {
                // Reads from _objCurrentDocument, so the result reflects the last document
                // recorded by the document event handlers.
                objProject = PELRIMEXRevitDocumentUtils.GetProjectFromDocument(_objCurrentDocument, true);
            }
            else
            {
                if (method == null)
                {
                    // The delegate calls this same method again. When ServiceMain runs it, the
                    // recursive call passes the dispatcher check and takes the direct branch.
                    method = delegate
                    {
                        // Writes the project into the captured objProject, which the outer call
                        // then returns.
                        objProject = CurrentProjectListener_GetProjectFromUI();
                    };
                }
                // Control returns here after ServiceMain.Invoke. objProject holds the result only
                // if the delegate has already run by then.
                PELRIMEX.Common.Interface.Services.ServiceMain.Invoke(method);
            }
            // Null when neither branch produced a project.
            return objProject;
        }
        #endregion

        #region Activation

        /// <summary>
        /// Method responsible to check if the product is professional
        /// </summary>
        public static bool IsProfessional()
        {
            // True only for the Registred result, spelled as in the enum.
            return _objResult == PELRIMEXActivatorResult.Registred;
        }

        /// <summary>
        /// True only when activation reported Trial.
        /// </summary>
        public static bool IsTrial()
        {
            return _objResult == PELRIMEXActivatorResult.Trial;
        }

        /// <summary>
        /// True only when activation reported Free.
        /// </summary>
        public static bool IsFree()
        {
            return _objResult == PELRIMEXActivatorResult.Free;
        }

        /// <summary>
        /// Picks the activation wizard and trial length from the product type. AEC and MEP use
        /// Free_Register with the trial days from PELRIMEXActivatorSetting. Full uses
        /// Free_Trial_Register_20 with 7 trial days. Any other type returns Cancelled without
        /// running activation. Otherwise it stores the wizard result in _objResult and turns it
        /// into a startup result.
        /// </summary>
        private Result CheckActivationStatus()
        {
            // Getting the activation data
            ActivationWizardType enumWizardType = ActivationWizardType.Free_Trial_Register_20;
            // Stays 0 only when the switch returns Cancelled.
            var trialDays = 0;
            switch (_enumTypeProduct)
            {
                case TypeProduct.AEC:
                    enumWizardType = ActivationWizardType.Free_Register;
                    trialDays = PELRIMEXActivatorSetting.GetTrialDays();
                    break;
                case TypeProduct.MEP:
                    enumWizardType = ActivationWizardType.Free_Register;
                    trialDays = PELRIMEXActivatorSetting.GetTrialDays();
                    break;
                case TypeProduct.Full:
                    enumWizardType = ActivationWizardType.Free_Trial_Register_20;
                    trialDays = 7;
                    break;
                default:
                    // Cancelled here means OnStartup ends before the updater or any Revit events
                    // are set up.
                    return Result.Cancelled;
            }
            // Getting the activation data
            _objResult = PELRIMEXUpdateManager.StartProgram(PELRIMEXPluginWin32Window.GetActiveWindow(), GetProductNumber(), GetProductSeed(), GetProductSingleName(), enumWizardType, trialDays);
            // The activator settings receive the same result the rest of the add-in will read.
            PELRIMEXActivatorSetting.StartActivatorSetting(_objResult);
            switch (_objResult)
            {
                // A free result keeps AEC and MEP running. For Full it shows CONST_S_CANNOT_RUN
                // and fails startup. In both cases the wizard is scheduled for display today.
                case PELRIMEXActivatorResult.Free:
                    {
                        PELRIMEXUpdateManager.EnsureDisplayWizardToday(GetProductSeed());
                        if (_enumTypeProduct == TypeProduct.MEP || _enumTypeProduct == TypeProduct.AEC)
                            return Result.Succeeded;
                        MessageBox.Show(CONST_S_CANNOT_RUN, GetProductSingleName(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return Result.Failed;
                    }

                // A Generic result always fails startup after the wizard-display call.
                case PELRIMEXActivatorResult.Generic:
                    {
                        PELRIMEXUpdateManager.EnsureDisplayWizardToday(GetProductSeed());
                        return Result.Failed;
                    }

                // Shows the initialization error from resources, schedules the wizard and fails
                // startup.
                case PELRIMEXActivatorResult.FailedToActivate:
                    {
                        MessageBox.Show(Resources.msgActivatorInitializeError);
                        PELRIMEXUpdateManager.EnsureDisplayWizardToday(GetProductSeed());
                        return Result.Failed;
                    }
            }
            // Any other result, such as Trial or Registred, lets startup continue.
            return Result.Succeeded;
        }
        #endregion

        #region Application Product Changes

        /// <summary>
        /// Fixed culture passed to both ServiceMain and ServiceUpdater, whatever the product type.
        /// </summary>
        private string GetProductCulture()
        {
            return "en-US";
        }

        /// <summary>
        /// The same product number is used for every product type, in activation, ServiceMain and
        /// the updater.
        /// </summary>
        private string GetProductNumber()
        {
            return "JALDEFENIDC2015";
        }

        /// <summary>
        /// Platform identifier per product type, passed to ServiceMain and the updater. An
        /// unrecognized type yields an empty string.
        /// </summary>
        private string GetPlatformNumber()
        {
            switch (_enumTypeProduct)
            {
                case TypeProduct.AEC:
                    return "AEC2015ForRevit";
                case TypeProduct.MEP:
                    return "MEP2015ForRevit";
                case TypeProduct.Full:
                    return "RALMETEC2015ForRevit";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Per-type seed used for the serial-number lookup and the wizard-display calls. An
        /// unrecognized type gives an empty string.
        /// </summary>
        public static string GetProductSeed()
        {
            switch (_enumTypeProduct)
            {
                case TypeProduct.AEC:
                    return "7005";
                case TypeProduct.MEP:
                    return "7006";
                case TypeProduct.Full:
                    return "7004";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Display name used in activation and the About tooltip. An unrecognized type falls back
        /// to the Full product's name.
        /// </summary>
        public static string GetProductSingleName()
        {
            switch (_enumTypeProduct)
            {
                case TypeProduct.AEC:
                    return "jaldefen aec 2015 for Revit";
                case TypeProduct.MEP:
                    return "jaldefen mep 2015 for Revit";
                case TypeProduct.Full:
                    return "jaldefen ralmetec 2015 for Revit";
                default:
                    return "jaldefen ralmetec 2015 for Revit";
            }
        }

        /// <summary>
        /// Adds the activation state to the name. For example, a trial gives "&lt;single name&gt; -
        /// TRIAL" and a free result "&lt;single name&gt; - FREE". Registered and other results
        /// leave the name unchanged.
        /// </summary>
        public static string GetProductName()
        {
            var productName = GetProductSingleName();
            if (IsTrial())
            {
                productName = string.Format("{0} - TRIAL", productName);
            }
            else if (IsFree())
            {
                productName = string.Format("{0} - FREE", productName);
            }
            return productName;
        }
        #endregion

        #region Application Ribbon Design

        /// <summary>
        /// Name of the ribbon tab. Only the MEP name comes from resources, so it is resolved under
        /// the culture set while the ribbon is being built.
        /// </summary>
        private static string GetRibbonTabName()
        {
            switch (_enumTypeProduct)
            {
                case TypeProduct.AEC:
                    return "AEC";
                case TypeProduct.MEP:
                    return Resources.MEPHydraulicRibbonTabName;
                case TypeProduct.Full:
                    return "jaldefen";
                default:
                    return "jaldefen";
            }
        }

        /// <summary>
        /// The Full type is the only one that gets the Finishes button.
        /// </summary>
        public static bool IsFull()
        {
            return _enumTypeProduct == TypeProduct.Full;
        }

        /// <summary>
        /// AEC hides Search and Compare and adds the Project Tools panel.
        /// </summary>
        public static bool IsAEC()
        {
            return _enumTypeProduct == TypeProduct.AEC;
        }

        /// <summary>
        /// MEP hides Go Box and adds the Calculation panel.
        /// </summary>
        public static bool IsMEP()
        {
            return _enumTypeProduct == TypeProduct.MEP;
        }

        // Add Ribbon Panel
        private void CreateRibbonPanel()
        {
            // Every panel below is created inside this single tab.
            var ribbonTabName = GetRibbonTabName();
            _objControlledApplication.CreateRibbonTab(ribbonTabName);

            // Content Panel
            var contentPanel = "Content";
            // Panels appear in the order they are created: Content, Typicals, Bill of Materials,
            // Project Information, optional AEC or MEP tools, then Settings.
            var panelPlace = _objControlledApplication.CreateRibbonPanel(ribbonTabName, contentPanel);
            // Smartinsert Button
            var smartinsertButton = AddRibbonPushButton(panelPlace, Interface.Properties.Resources.txtSmartTooltip, "Smart", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.SmartInsert");
            // The tooltip resource also serves as the button's internal name, since
            // AddRibbonPushButton passes it as the first PushButtonData argument.
            smartinsertButton.ToolTip = Interface.Properties.Resources.txtSmartTooltip;
            // Each button gets a large image and a small image loaded as absolute file URIs from
            // the Media folder.
            smartinsertButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "SmartInsertLarge.png"), UriKind.Absolute));
            smartinsertButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "SmartInsert.png"), UriKind.Absolute));
            // Locator Button
            var insertproduct = AddRibbonPushButton(panelPlace, Interface.Properties.Resources.txtExploreTooltip, "Explorer", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.InsertProduct");
            insertproduct.ToolTip = Interface.Properties.Resources.txtExploreTooltip;
            insertproduct.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "InsertProductLarge.png"), UriKind.Absolute));
            insertproduct.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "InsertProduct.png"), UriKind.Absolute));
            // Finish Product Button
            if (IsFull())
            {
                // Added only for the Full product type.
                var finishProduct = AddRibbonPushButton(panelPlace, "Apply finishes", "Finishes", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.FinishProduct");
                finishProduct.ToolTip = "Apply finishes to inserted items";
                finishProduct.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "FinishesLarge.png"), UriKind.Absolute));
                finishProduct.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "Finishes.png"), UriKind.Absolute));
            }

            // Repeating Detail Panel
            var repeatingDetailPanel = "Typicals";
            var repeatingDetailPanelPlace = _objControlledApplication.CreateRibbonPanel(ribbonTabName, repeatingDetailPanel);

            // Add Typical Button
            var createtypical = AddRibbonPushButton(repeatingDetailPanelPlace, Interface.Properties.Resources.txtNewTooltip, "New", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.AddTypical");
            createtypical.ToolTip = Interface.Properties.Resources.txtNewTooltip;
            createtypical.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "AddTypicalsLarge.png"), UriKind.Absolute));
            createtypical.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "AddTypicals.png"), UriKind.Absolute));

            // Insert Typical Button
            var inserttypical = AddRibbonPushButton(repeatingDetailPanelPlace, Interface.Properties.Resources.txtInsertTooltip, "Insert", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.InsertTypical");
            inserttypical.ToolTip = Interface.Properties.Resources.txtInsertTooltip;
            inserttypical.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "InsTypicalsLarge.png"), UriKind.Absolute));
            inserttypical.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "InsTypicals.png"), UriKind.Absolute));

            // Match Typical Item
            var matchTypicalButton = new PushButtonData(Interface.Properties.Resources.txtMatchTooltip, "Match", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.SelectTypical");
            // Match, Edit and Explode are built only as PushButtonData here, with no AddItem call,
            // and are added together by AddStackedButtons as one three-item stack.
            matchTypicalButton.ToolTip = Interface.Properties.Resources.txtMatchTooltip;
            matchTypicalButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "MatchTypicalLarge.png"), UriKind.Absolute));
            matchTypicalButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "MatchTypical.png"), UriKind.Absolute));

            // Edit Typical Item
            var editTypicalButton = new PushButtonData(Interface.Properties.Resources.txtEditTooltip, "Edit", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.EditTypical");
            editTypicalButton.ToolTip = Interface.Properties.Resources.txtEditTooltip;
            editTypicalButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "EdtTypicalsLarge.png"), UriKind.Absolute));
            editTypicalButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "EdtTypicals.png"), UriKind.Absolute));

            // Explode Typical Item
            var explodetypical = new PushButtonData(Interface.Properties.Resources.txtExplodeTooltip, "Explode", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.ExplodeTypical");
            explodetypical.ToolTip = Interface.Properties.Resources.txtExplodeTooltip;
            explodetypical.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "ExpTypicalsLarge.png"), UriKind.Absolute));
            explodetypical.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "ExpTypicals.png"), UriKind.Absolute));

            // Stack Buttons
            AddStackedButtons(repeatingDetailPanelPlace, matchTypicalButton, editTypicalButton, explodetypical);

            // Bill of materials Panel
            var billOfMaterialsPanel = "Bill of Materials";
            var billOfMaterialsPanelPlace = _objControlledApplication.CreateRibbonPanel(ribbonTabName, billOfMaterialsPanel);

            // Search in Project Button
            if (!IsAEC())
            {
                // Left out for AEC.
                var searchInProjectButton = AddRibbonPushButton(billOfMaterialsPanelPlace, "Search in Project", "Search", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.SearchInProject");
                searchInProjectButton.ToolTip = "Search for items inserted in this project";
                searchInProjectButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "SearchInProjectLarge.png"), UriKind.Absolute));
                searchInProjectButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "SearchInProject.png"), UriKind.Absolute));
            }

            // Quick Schedule Button
            var quickScheduleButton = AddRibbonPushButton(billOfMaterialsPanelPlace, Interface.Properties.Resources.txtListTooltip, "List", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.QuickSchedule");
            quickScheduleButton.ToolTip = Interface.Properties.Resources.txtListTooltip;
            quickScheduleButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "QuickScheduleLarge.png"), UriKind.Absolute));
            quickScheduleButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "QuickSchedule.png"), UriKind.Absolute));

            // BOM Comparison Button
            if (!IsAEC())
            {
                // Also left out for AEC. Compares lists from two projects.
                var bomComparisonButton = AddRibbonPushButton(billOfMaterialsPanelPlace, "List Comparison", "Compare", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.BOMComparison");
                bomComparisonButton.ToolTip = "Compare lists from two different projects";
                bomComparisonButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "BOMComparisonLarge.png"), UriKind.Absolute));
                bomComparisonButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "BOMComparison.png"), UriKind.Absolute));
            }

            // Project Information Panel
            var projectInformationPanel = "Project Information";
            var projectInformationPanelPlace = _objControlledApplication.CreateRibbonPanel(ribbonTabName, projectInformationPanel);

            // Export Project Button
            var exportProjectButton = AddRibbonPushButton(projectInformationPanelPlace, Interface.Properties.Resources.txtExportTooltip, "Export", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.ExportPELRIMEX");
            exportProjectButton.ToolTip = Interface.Properties.Resources.txtExportTooltip;
            exportProjectButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "PELRIMEXExportLarge.png"), UriKind.Absolute));
            exportProjectButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "PELRIMEXExport.png"), UriKind.Absolute));

            // Import Project Button
            var importProjectButton = AddRibbonPushButton(projectInformationPanelPlace, Interface.Properties.Resources.txtImportTooltip, "Import", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.ImportPELRIMEX");
            importProjectButton.ToolTip = Interface.Properties.Resources.txtImportTooltip;
            importProjectButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "PELRIMEXImportLarge.png"), UriKind.Absolute));
            importProjectButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "PELRIMEXImport.png"), UriKind.Absolute));

            // Go Box Button
            if (!IsMEP())
            {
                // Every type except MEP gets Go Box.
                var goboxButton = AddRibbonPushButton(projectInformationPanelPlace, Interface.Properties.Resources.txtGoBoxTooltip, "Go Box", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.Gobox");
                goboxButton.ToolTip = Interface.Properties.Resources.txtGoBoxTooltip;
                goboxButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "GoboxLarge.png"), UriKind.Absolute));
                goboxButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "Gobox.png"), UriKind.Absolute));
            }

            // AEC Tool Panel
            if (IsAEC())
            {
                // This panel exists only for AEC. Its buttons match the FSR and Site services
                // whose callbacks were bound in OnStartup.
                var aecToolPanel = "Project Tools";
                var aecToolPanelPlace = _objControlledApplication.CreateRibbonPanel(ribbonTabName, aecToolPanel);
                // FSR Button
                var fsrcheck = AddRibbonPushButton(aecToolPanelPlace, Interface.Properties.Resources.txtFSRTooltip, "FSR / FAR", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.FloorSpaceRatio");
                fsrcheck.ToolTip = Interface.Properties.Resources.txtFSRTooltip;
                fsrcheck.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "IDSFSRCheckLarge.png"), UriKind.Absolute));
                fsrcheck.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "IDSFSRCheck.png"), UriKind.Absolute));
                // Site Manager Button
                var sitemanager = AddRibbonPushButton(aecToolPanelPlace, Interface.Properties.Resources.txtSiteManagerTooltip, "Site Manager", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.SiteManager");
                sitemanager.ToolTip = Interface.Properties.Resources.txtSiteManagerTooltip;
                sitemanager.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "PELRIMEXSiteManagerLarge.png"), UriKind.Absolute));
                sitemanager.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "PELRIMEXSiteManager.png"), UriKind.Absolute));
                // BIM Filter Button
                var bimfilter = AddRibbonPushButton(aecToolPanelPlace, Interface.Properties.Resources.txtBimFilterTooltip, "BIM Filter", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.BimFilter");
                bimfilter.ToolTip = Interface.Properties.Resources.txtBimFilterTooltip;
                bimfilter.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "BimFilterLarge.png"), UriKind.Absolute));
                bimfilter.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "BimFilter.png"), UriKind.Absolute));
            }

            // MEP Panel
            if (IsMEP())
            {
                // Calculation Panel
                var calculacaoPanel = "Calculation";
                // This panel exists only for MEP. The "\n" in each button text splits its label
                // over two lines.
                var calculacaoPanelPlace = _objControlledApplication.CreateRibbonPanel(ribbonTabName, calculacaoPanel);
                // Cold / hot Water
                var coldHotWaterButton = AddRibbonPushButton(calculacaoPanelPlace, "Cold / Hot Water", "Cold / Hot\nWater", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.ColdHotWater");
                // The MEP calculation tooltips come from the MEP interface resources, not the
                // common ones.
                coldHotWaterButton.ToolTip = PELRIMEX.MEP.Interface.Properties.Resources.txtColdHotWaterTooltip;
                coldHotWaterButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "WatersLarge.png"), UriKind.Absolute));
                coldHotWaterButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "Waters.png"), UriKind.Absolute));
                // Sewer
                var sewerButton = AddRibbonPushButton(calculacaoPanelPlace, "Sewer", "Sewer", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.Sewer");
                sewerButton.ToolTip = PELRIMEX.MEP.Interface.Properties.Resources.txtSewerTooltip;
                sewerButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "SewerLarge.png"), UriKind.Absolute));
                sewerButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "Sewer.png"), UriKind.Absolute));
                // Cold Water Tank
                var waterTankButton = AddRibbonPushButton(calculacaoPanelPlace, "Water Tank", "Water\nTank", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.WaterTank");
                waterTankButton.ToolTip = PELRIMEX.MEP.Interface.Properties.Resources.txtColdWaterTankTooltip;
                waterTankButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "AddColdWaterTankLarge.png"), UriKind.Absolute));
                waterTankButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "AddColdWaterTank.png"), UriKind.Absolute));
                // Rain Water
                var rainWaterButton = AddRibbonPushButton(calculacaoPanelPlace, "Rain Water", "Rain\nWater", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.RainWater");
                rainWaterButton.ToolTip = PELRIMEX.MEP.Interface.Properties.Resources.txtRainWaterTooltip;
                rainWaterButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "RainWaterLarge.png"), UriKind.Absolute));
                rainWaterButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "RainWater.png"), UriKind.Absolute));
                // Hydraulic Pump
                var hydraulicPumpButton = AddRibbonPushButton(calculacaoPanelPlace, "Hydraulic Pump", "Hydraulic\nPump", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.HydraulicPump");
                hydraulicPumpButton.ToolTip = PELRIMEX.MEP.Interface.Properties.Resources.txtHydraulicCalculationTooltip;
                hydraulicPumpButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "HydraulicPumpLarge.png"), UriKind.Absolute));
                hydraulicPumpButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "HydraulicPump.png"), UriKind.Absolute));
                // Sewage Disposal
                var sewageDisposalButton = AddRibbonPushButton(calculacaoPanelPlace, "Sewage Disposal", "Sewage\nDisposal", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.SewageDisposal");
                sewageDisposalButton.ToolTip = PELRIMEX.MEP.Interface.Properties.Resources.txtSewageDisposalTooltip;
                sewageDisposalButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "SewageDisposalLarge.png"), UriKind.Absolute));
                sewageDisposalButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "SewageDisposal.png"), UriKind.Absolute));
            }

            // Settings Panel
            var settingPanel = "Settings";
            // The last panel: a three-item stack followed by a full-size Activate button.
            var settingPanelPlace = _objControlledApplication.CreateRibbonPanel(ribbonTabName, settingPanel);

            // Check For Update Button
            PushButtonData buttonCheckForUpdate = new PushButtonData(Interface.Properties.Resources.txtUpdateTooltip, "Update", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.CheckForUpdates");
            // Like the Typicals stack, these three are only data until AddStackedButtons adds
            // them.
            buttonCheckForUpdate.ToolTip = Interface.Properties.Resources.txtUpdateTooltip;
            buttonCheckForUpdate.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "CheckForUpdatesLarge.png"), UriKind.Absolute));
            buttonCheckForUpdate.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "CheckForUpdates.png"), UriKind.Absolute));

            // Preferences Button
            PushButtonData buttonPreferences = new PushButtonData(Interface.Properties.Resources.txtPreferencesTooltip, "Preferences", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.Preferences");
            buttonPreferences.ToolTip = Interface.Properties.Resources.txtPreferencesTooltip;
            buttonPreferences.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "PreferencesLarge.png"), UriKind.Absolute));
            buttonPreferences.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "Preferences.png"), UriKind.Absolute));

            // About Button
            PushButtonData aboutButton = new PushButtonData("About", "About", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.AboutPELRIMEX");
            // The tooltip is a resource format string with the product's single name inserted.
            aboutButton.ToolTip = string.Format(Interface.Properties.Resources.txtAboutTooltip, GetProductSingleName());
            aboutButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "AboutLarge.png"), UriKind.Absolute));
            aboutButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "About.png"), UriKind.Absolute));

            // Stack Buttons
            AddStackedButtons(settingPanelPlace, buttonCheckForUpdate, buttonPreferences, aboutButton);

            // Activate Button
            var activateButton = AddRibbonPushButton(settingPanelPlace, Interface.Properties.Resources.txtActivateTooltip, "Activate", AddInPath, "PELRIMEX.PlugIn.Revit.Commands.ActivatePELRIMEX");
            // Placed after the stack, so it appears to the right of Update, Preferences and About.
            activateButton.ToolTip = Interface.Properties.Resources.txtActivateTooltip;
            activateButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "PELRIMEXActivateLarge.png"), UriKind.Absolute));
            activateButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "PELRIMEXActivate.png"), UriKind.Absolute));
        }

        // Add Ribbon Button 
        private PushButton AddRibbonPushButton(RibbonPanel ribbon, string name, string text, string assembly, string className)
        {
            // Name, label, assembly path and command class name go straight into the
            // PushButtonData.
            var pushButtonData = new PushButtonData(name, text, assembly, className);
            // AddItem returns a RibbonItem, which is cast to PushButton so the caller can set the
            // tooltip and images after the button is on the panel.
            return ribbon.AddItem(pushButtonData) as PushButton;
        }

        // Stacked Buttons (Three)
        private void AddStackedButtons(RibbonPanel pnlRibbon, PushButtonData btnItem1, PushButtonData btnItem2, PushButtonData btnItem3)
        {
            // Adds exactly three buttons as one vertical stack on the panel.
            pnlRibbon.AddStackedItems(btnItem1, btnItem2, btnItem3);
        }
        #endregion

        /// <summary>
        /// Kinds of work that OnRevit_Idling can carry out. Nothing is the resting value that
        /// RemoveIdleTask restores.
        /// </summary>
        private enum RevitIdleAction
        {
            Nothing = 0,
            /// <summary>
            /// Rebuilds the in-project item list from the current document in a single idle pass.
            /// </summary>
            BuildThisProjectItems = 1,
            /// <summary>
            /// Inserts queued palette items one per idle pass until the queue is empty.
            /// </summary>
            InsertItem = 2,
        }
    }
}
