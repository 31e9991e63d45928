/*
 * Connects an AutoCAD extension to the host: on load it registers assembly-resolution and
 * unhandled-exception handlers, starts logging and, outside app-store installs, the updater, then
 * starts tracking documents. Each tracked document gets open and begin-close handlers and is
 * reported to the service as opened. The first tracked document also runs the one-time service
 * setup, using the product name read from the registry. The static Initialized flag on the service
 * holds that one-time state. Save commands seen through lock-mode changes are forwarded as saving
 * activity, and Terminate reports the client as closed.
 */
using System;
using System.Windows;
using System.Reflection;
using System.Windows.Threading;
using System.Security;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Media;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Microsoft.Win32;

using OblaDex.Core.Model;
using OblaDex.Core.Services;
using OblaDex.Core.Controller;
using OblaDex.Plugin.AutoCAD.Controller;
using PELRIMEX.Common.Interface.Services;

namespace OblaDex.Plugin.AutoCAD
{
    // Application startup
    public class Startup : IExtensionApplication
    {
        #region Constant
        private const string CONST_S_CAD_FILENAME_FORMAT = "{0} {1}";

        /// <summary>
        /// These identifiers and the registry root are passed to the updater, which is only set up
        /// when the install is not from the Autodesk App Store.
        /// </summary>
        private const string CONST_S_UPDATE_PRODUCT_NUMBER = "OBLADEX2015";
        private const string CONST_S_UPDATE_LANGUAGE_NUMBER = "en-US";
        private const string CONST_S_UPDATE_REG_ROOT = @"SOFTWARE\jaldefen\jaldefen OblaDex 2015 for AutoCAD";
        private const string CONST_S_PLATFORM_NUMBER = "OblaDex2015ForAutoCAD";

        /// <summary>
        /// Placeholder {0} is the full name of the requested assembly and {1} is the exception
        /// message; the assembly resolver shows this text.
        /// </summary>
        private const string CONST_S_ASSEMBLY_ERROR = "The system was unable to load the dll file [{0}]. It is required to run this application. Please try again or contact jaldefen at support@jaldefen.example.\n\nMore details: {1}";
        private const string CONST_S_ASSEMBLY_ERROR_TILE = "Could not load dll file";
        private const string CONST_S_UNHANDLED_EXCEPTION = "WARNING! An unexpected error has ocurred and the system has become unstable and will shut down now. Please contact the jaldefen support team at support@jaldefen.example.\n\nDetails: {0}";
        private const string CONST_S_UNHANDLED_EXCEPTION_TITLE = "Unexpected Error";
        #endregion
        #region Public Function
        /// <summary>
        /// AutoCAD calls this when it loads the extension. The resolver is attached before any
        /// other setup, so later calls that need a dependency placed beside this assembly can find
        /// it.
        /// </summary>
        public void Initialize()
        {
            // The flag is cleared here and set only after the first tracked document finishes
            // service setup, so that work runs once per session.
            OblaDexService.Initialized = false;
            
            //assign event to catch unresolved dll call
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            ServiceLogger.Initialize();        

            //initialize update service
            if (!OblaDexService.IsFromAutodeskAppStore())
            {
                ServiceUpdater.Initialize(
                    regRoot: CONST_S_UPDATE_REG_ROOT,
                    serialNumber: PELRIMEX.SysUpdate.PELRIMEXUpdateManager.GetCurrentSerialNumber(ActivationController.CONST_S_PRODUCT_SEED),
                    version: Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    productNumber: CONST_S_UPDATE_PRODUCT_NUMBER,                                       
                    languageNumber: CONST_S_UPDATE_LANGUAGE_NUMBER,
                    platformNumber: CONST_S_PLATFORM_NUMBER);
            }                
            
            //setup OblaDex window
            InterfaceController.RefreshAutoCADWindow();

            // The active document here is a document that was already open at load time. It raises
            // no DocumentCreated, so it is tracked here; documents created afterwards are tracked
            // from DocumentCreated.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // This is null when no drawing is open at load time; in that case the first
            // DocumentCreated runs the one-time setup instead.
            if (doc != null)
            {
                TrackDocument(doc);
            }
                        
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentLockModeChanged += callback_DocumentManager_DocumentLockModeChanged;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += ControlledApplication_DocumentCreated;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentDestroyed += ControlledApplication_DocumentDestroyed;    
        }       

        /// <summary>
        /// AutoCAD calls this when the extension unloads, and it reports the client closed under
        /// the same registry product name.
        /// </summary>
        public void Terminate()
        {
            OblaDexService.ClientClosed(GetProductName());
        }

        public static string GetProductName()
        {
            // This is the host's registry root under HKEY_LOCAL_MACHINE. The key is opened
            // read-only and is disposed by the using block.
            string bareAcadProductRoot = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.MachineRegistryProductRootKey;

            using (RegistryKey keyBareAcadRoot = Registry.LocalMachine.OpenSubKey(bareAcadProductRoot, false))
            {
                return keyBareAcadRoot.GetValue("ProductName") as string;
            }
        }
        #endregion                        
        #region Private Method
        /// <summary>
        /// Only commands that match the three names below are forwarded. Every other lock-mode
        /// change is ignored.
        /// </summary>
        void callback_DocumentManager_DocumentLockModeChanged(object sender, DocumentLockModeChangedEventArgs e)
        {
            AutoCADActivityParameter param = new AutoCADActivityParameter();
            //
            //Save
            //
            if (e.GlobalCommandName == "#QSAVE" || e.GlobalCommandName == "#SAVE")
            {
                OblaDexService.ActivitySaving(e.Document.Name);
            }
            //
            //Save As
            //
            else if (e.GlobalCommandName == "#SAVEAS")
            {
                // For save-as, the document is first reported as opened and then as saving-as,
                // with its current name as both the source and the target.
                OblaDexService.ActivityOpened(e.Document.Name, param);
                OblaDexService.ActivitySavingAs(e.Document.Name, e.Document.Name, param);
            }    
        }

        void ControlledApplication_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            TrackDocument(e.Document);
        }

        private void TrackDocument(Document doc)
        {
            // The handlers are attached to the given document only.
            doc.Database.DwgFileOpened += ControlledApplication_DocumentOpened;
            // BeginDocumentClose fires before the document closes, while the document manager can
            // still be queried.
            doc.BeginDocumentClose += ControlledApplication_DocumentClosed;
            if (!OblaDexService.Initialized)
            {
                string productName = GetProductName();

                //initailize service
                OblaDexService.Initialize(InterfaceController.CADWindow, new AutoCADController(), productName);            
                // The client is reported open only once, with the same product name that was
                // passed to Initialize.
                OblaDexService.ClientOpened(productName);
                //startup interface if needed
                InterfaceController.StartupInterface();
                OblaDexService.Initialized = true;
            }            
            AutoCADActivityParameter param = new AutoCADActivityParameter();
            OblaDexService.ActivityOpened(doc.Name, param);
        }

        /// <summary>
        /// The handler removes itself from DocumentDestroyed, so it runs at most once for each
        /// subscription.
        /// </summary>
        void ControlledApplication_DocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentDestroyed -= ControlledApplication_DocumentDestroyed;
        }

        /// <summary>
        /// DwgFileOpened belongs to the document's database, and e.FileName gives the path of the
        /// drawing that was read.
        /// </summary>
        void ControlledApplication_DocumentOpened(object sender, DatabaseIOEventArgs e)        
        {
            AutoCADActivityParameter param = new AutoCADActivityParameter();
            OblaDexService.ActivityOpened(e.FileName, param);
        }

        void ControlledApplication_DocumentClosed(object sender, DocumentBeginCloseEventArgs e)
        {
            AutoCADActivityParameter param = new AutoCADActivityParameter();
            // This reports the name of the active document as opened, not the name of the document
            // raising the close event.
            OblaDexService.ActivityOpened(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name, param);
        }

        //raised when unhandled exception is thrown up then print it into log file
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            //initialize logger
            ServiceLogger.Initialize();

            //log message
            if (e.IsTerminating)
            {
                // IsTerminating tells whether the runtime will end the process. This handler only
                // writes to the log and does not stop that from happening.
                ServiceLogger.LogMessage("***** UNHANDLED EXCEPTION has been caught. The system WILL SHUT DOWN. See details below.");
            }
            else
            {
                ServiceLogger.LogMessage("***** UNHANDLED EXCEPTION has been caught. The system will not shut down. See details below.");
            }

            //log error
            if (e.ExceptionObject is System.Exception)
            {
                // ExceptionObject is not always an Exception, since code in some languages can
                // throw other objects. Those objects are logged through ToString instead.
                ServiceLogger.LogError(e.ExceptionObject as System.Exception);
            }
            else
            {
                ServiceLogger.LogMessage(string.Format("ExceptionObject: {0}", e.ExceptionObject.ToString()));
            }                                        
        }        

        //for unresolved dll references which is required
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                //result
                string[] name = args.Name.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string assemblyName = name[0];

                //get the dll path
                string dllPath = PELRIMEX.Core.Utils.IOLongPaths.ZlpPathHelper.Combine(PELRIMEX.Core.Utils.IOLongPaths.ZlpPathHelper.GetDirectoryNameFromFilePath(Assembly.GetExecutingAssembly().Location), string.Format("{0}.dll", assemblyName));

                // Only the folder of the executing assembly is searched, for a file named after
                // the assembly, for example "<plugin folder>\Foo.Core.dll".
                if (PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.FileExists(dllPath))
                {
                    //check the dll version
                    AssemblyName expectedAssembly = new AssemblyName(args.Name);
                    AssemblyName actualAssembly = AssemblyName.GetAssemblyName(dllPath);
                    if (actualAssembly.Version >= expectedAssembly.Version)
                    {
                        //trying to load dll - if it succeeds then we've found what we needed
                        return Assembly.LoadFrom(dllPath);
                    }
                    // Returning null lets the runtime go on to its usual load failure for this
                    // request.
                    return null;
                }
                else
                {
                    return null;                    
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from parsing, reading the file's version or loading it shows this
                // dialog. Control then falls through to return null.
                System.Windows.MessageBox.Show(string.Format(CONST_S_ASSEMBLY_ERROR, args.Name, ex.Message), CONST_S_ASSEMBLY_ERROR_TILE, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            //not found
            return null;
        }
        #endregion
    }
}
