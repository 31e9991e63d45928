/*
 * Sends the current project's documents and then requests typical renders for them. Execute hands
 * DoGoBox to the common controller as a callback that takes the project and its product list.
 * DoGoBox shows the send dialog and starts a background worker on the returned documents. It sets
 * a wait cursor, which the worker's completion handler clears before it detaches both handlers.
 * The command returns success without waiting for the renders.
 */
using PELRIMEX.IO.File.Data;
using PELRIMEX.Interface.UI;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.Warehouse.Core;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

using System;
using PELRIMEX.Common.Interface.Services;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using PELRIMEX.Common.Interface.Models;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class Gobox : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                // DoGoBox is passed as a delegate, and its Result becomes the command's result.
                return PELRIMEXCommonController.Execute(revit, DoGoBox);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(String.Format(" *** CRITICAL ERROR: The GO BOX command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(ex);

                MessageBox.Show(string.Format("The current command has encountered an unexpected error. Please try again or contact the product support team at support@vendor.example if this error persists.\n\nDetails: {0}", ex.Message),
                                "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }

        Result DoGoBox(PELRIMEXProject objProject, List<ModelFinishedProduct> lstProducts)
        {
            var documents = WindowController.RunSendDocument(PELRIMEXRevitInterfaceController.RevitHandle, objProject);
            // A null array means the send dialog was dismissed, so no renders are requested.
            if (documents == null)
                return Result.Cancelled;
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(RequestTypicalRenderDoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RequestTypicalRenderWorkerCompleted);
            // The documents array is the worker's argument, which DoWork casts back to the same
            // array type.
            backgroundWorker.RunWorkerAsync(documents);
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            // Success is reported here while the render requests may still be running in the
            // background.
            return Result.Succeeded;
        }
        void RequestTypicalRenderDoWork(object objSender, DoWorkEventArgs args)
        {
            var documents = (PELRIMEX.Warehouse.Core.Document[])args.Argument;
            for (int index = 0; index < documents.Length; index ++)
            {
                // Null entries in the array are skipped; each other document gets one 800 by 800
                // render request by its DocumentID.
                if (documents[index] != null)
                {
                    ServiceWeb.RequestTypicalRenderFromWarehouse(documents[index].DocumentID, 800, 800);
                }
            }
        }

        void RequestTypicalRenderWorkerCompleted(Object objSender, RunWorkerCompletedEventArgs args)
        {
            Mouse.OverrideCursor = null;
            var backgroundWorker = objSender as BackgroundWorker;
            // Both handlers are detached once the worker finishes, so the worker keeps no
            // references to this command.
            backgroundWorker.DoWork -= RequestTypicalRenderDoWork;
            backgroundWorker.RunWorkerCompleted -= RequestTypicalRenderWorkerCompleted;
        }
    }
}
