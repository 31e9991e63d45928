using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.IO.File.Data;
using System.ComponentModel;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Static class that provides methods for interacting with the
    /// InThisProject palette items area.
    /// This class guarantees the thread safety of those interactions so it can be called from any thread
    /// and can also be called within the same thread, it will handle its tasks in a manner
    /// that the UI Library doesn't become uresponsive.
    /// </summary>
    public static class InThisProjectManager
    {
        /// <summary>
        /// Updates the InThisProject items list with the items from
        /// an PELRIMEXProject.
        /// </summary>
        /// <param name="objProject">PELRIMEXProject to retrieve InThisProject items from</param>
        public static void SyncProject(PELRIMEXProject objProject)
        {
            // Errors from the sync are only logged in the completion handler; they never reach the
            // caller.
            DoSyncProject(objProject);
        }

        /// <summary>
        /// Adds an item to the InThisProject items list
        /// </summary>
        /// <param name="objProject">PELRIMEXProject reference. It will be updated if it already doesn't contain the part.
        /// Otherwise it will not modify it but only update the InThisProject items list.
        /// This is done so the InThisProject items list doesn't have dupliated parts and the PELRIMEXProject doesn't have an unnecessary dupliated part.</param>
        /// <param name="sHandle">Item's handle</param>
        /// <param name="sAuthorNumber">Item's author number</param>
        /// <param name="sLibraryNumber">Item's library number</param>
        /// <param name="sPartNumber">Item's part number</param>
        public static void AddItemAndSync(PELRIMEXProject objProject, string sHandle, string sAuthorNumber, string sLibraryNumber, string sPartNumber)
        {
            DoAddItemAndSync(objProject, sHandle, sAuthorNumber, sLibraryNumber, sPartNumber);
        }

        /// <summary>
        /// Adds an item to the InThisProject items list
        /// </summary>
        /// <param name="objProject">PELRIMEXProject reference. It will be updated if it already doesn't contain the part.
        /// Otherwise it will not modify it but only update the InThisProject items list.
        /// This is done so the InThisProject items list doesn't have dupliated parts and the PELRIMEXProject doesn't have an unnecessary dupliated part.</param>
        /// <param name="objProduct">Product</param>
        public static void AddItemAndSync(PELRIMEXProject objProject, PELRIMEXProduct objProduct)
        {
            DoAddItemAndSync(objProject, objProduct);
        }

        /// <summary>
        /// Adds an item to the InThisProject items list
        /// </summary>
        /// <param name="objProject">PELRIMEXProject reference. It will be updated if it already doesn't contain the part.
        /// Otherwise it will not modify it but only update the InThisProject items list.
        /// This is done so the InThisProject items list doesn't have dupliated parts and the PELRIMEXProject doesn't have an unnecessary dupliated part.</param>
        /// <param name="lstProducts">List of products</param>
        public static void AddItemAndSync(PELRIMEXProject objProject, List<PELRIMEXProduct> lstProducts)
        {
            DoAddItemAndSync(objProject, lstProducts);
        }

        /// <summary>
        /// Removes an item from the PELRIMEXProject given its handle, if it's being used on the IDGenius poject.
        /// </summary>
        /// <param name="objProject">PELRIMEXProject reference. It will be updated if it already doesn't contain the part.
        /// Otherwise it will not modify it but only update the InThisProject items list.
        /// This is done so the InThisProject items list doesn't have dupliated parts and the PELRIMEXProject doesn't have an unnecessary dupliated part.</param>
        /// <param name="sHandle">Item's handle</param>
        public static void RemoveItemAndSync(PELRIMEXProject objProject, string sHandle)
        {
            DoRemoveItemAndSync(objProject, sHandle);
        }

        /// <summary>
        /// Removes a product list from the PELRIMEXProject given their handles, if they are
        /// being used on the IDGenius poject.
        /// </summary>
        /// <param name="objProject">PELRIMEXProject reference. It will be updated if it already doesn't contain the part.
        /// Otherwise it will not modify it but only update the InThisProject items list.
        /// This is done so the InThisProject items list doesn't have dupliated parts and the PELRIMEXProject doesn't have an unnecessary dupliated part.</param>
        /// <param name="lstProductHandles">List of products to remove</param>
        public static void RemoveItemAndSync(PELRIMEXProject objProject, List<string> lstProductHandles)
        {
            DoRemoveItemAndSync(objProject, lstProductHandles);
        }

        #region Private Methods

        private static void DoSyncProject(PELRIMEXProject objProject)
        {
            // A new worker per call; the completion handler unhooks the handlers. Several syncs
            // can run at once and finish in any order.
            BackgroundWorker objSyncProjectWorker = new BackgroundWorker();
            objSyncProjectWorker.DoWork += new DoWorkEventHandler(objSyncProjectWorker_DoWork);
            objSyncProjectWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(objSyncProjectWorker_RunWorkerCompleted);
            objSyncProjectWorker.RunWorkerAsync(objProject);
        }

        private static void objSyncProjectWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            PELRIMEXProject objProject = e.Argument as PELRIMEXProject;
            if (objProject == null)
            {
                // The exception is caught by BackgroundWorker and reaches RunWorkerCompleted as
                // e.Error, where it is only logged.
                throw new ArgumentNullException("PELRIMEXProject");
            }
            WindowController.SetInThisProjectItems(objProject);
        }
        
        private static void objSyncProjectWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker objSyncProjectWorker = sender as BackgroundWorker;
            objSyncProjectWorker.DoWork -= new DoWorkEventHandler(objSyncProjectWorker_DoWork);
            objSyncProjectWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(objSyncProjectWorker_RunWorkerCompleted);

            if (e.Error != null)
            {
                ServiceLogger.LogMessage(string.Format("*** ERROR trying to sync an PELRIMEXProject with the InThisProject area, on the smart palette. See details below"));
                ServiceLogger.LogError(e.Error);
            }
        }

        private static void DoAddItemAndSync(PELRIMEXProject objProject, string sHandle, string sAuthorNumber, string sLibraryNumber, string sPartNumber)
        {
            BackgroundWorker objAddItemWorker = new BackgroundWorker();
            objAddItemWorker.DoWork += new DoWorkEventHandler(objAddItemWorker_DoWork);
            objAddItemWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(objAddItemWorker_RunWorkerCompleted);
            // The argument list layout is shared with objAddItemWorker_DoWork: [project, handle,
            // author, library, part]. Its length, 5 here against 2 for the product overload,
            // selects the branch.
            List<object> lstToPass = new List<object>();
            lstToPass.Add(objProject);
            lstToPass.Add(sHandle);
            lstToPass.Add(sAuthorNumber);
            lstToPass.Add(sLibraryNumber);
            lstToPass.Add(sPartNumber);
            objAddItemWorker.RunWorkerAsync(lstToPass);
        }

        private static void DoAddItemAndSync(PELRIMEXProject objProject, PELRIMEXProduct objProduct)
        {
            BackgroundWorker objAddItemWorker = new BackgroundWorker();
            objAddItemWorker.DoWork += new DoWorkEventHandler(objAddItemWorker_DoWork);
            objAddItemWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(objAddItemWorker_RunWorkerCompleted);
            List<object> lstToPass = new List<object>();
            lstToPass.Add(objProject);
            lstToPass.Add(objProduct);
            objAddItemWorker.RunWorkerAsync(lstToPass);
        }

        private static void DoAddItemAndSync(PELRIMEXProject objProject, List<PELRIMEXProduct> lstProducts)
        {
            BackgroundWorker objAddItemWorker = new BackgroundWorker();
            objAddItemWorker.DoWork += new DoWorkEventHandler(objAddListItemWorker_DoWork);
            objAddItemWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(objAddItemWorker_RunWorkerCompleted);
            List<object> lstToPass = new List<object>();
            lstToPass.Add(objProject);
            lstToPass.Add(lstProducts);
            objAddItemWorker.RunWorkerAsync(lstToPass);
        }


        private static void objAddItemWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> lstArguments = e.Argument as List<object>;
            PELRIMEXProject objProject = lstArguments[0] as PELRIMEXProject;

            PELRIMEXProduct objPELRIMEXProduct = null;
            // Five arguments mean raw identifiers that need a product lookup; two mean a ready
            // product.
            if (lstArguments.Count > 2)
            {
                string sHandle = lstArguments[1] as string;
                string sAuthorNumber = lstArguments[2] as string;
                string sLibraryNumber = lstArguments[3] as string;
                string sPartNumber = lstArguments[4] as string;

                if (objProject == null)
                {
                    throw new ArgumentNullException("PELRIMEXProject");
                }
                // Missing or blank identifiers drop the request silently rather than raising an
                // error.
                if (string.IsNullOrEmpty(sHandle) || sHandle.Trim().Length == 0 || string.IsNullOrEmpty(sAuthorNumber) || sAuthorNumber.Trim().Length == 0 || string.IsNullOrEmpty(sLibraryNumber) || sLibraryNumber.Trim().Length == 0 || string.IsNullOrEmpty(sPartNumber) || sPartNumber.Trim().Length == 0)
                {
                    return;
                }

                // A part that cannot be found in the cache is skipped without any error being
                // logged.
                ModelProduct objProduct = ServiceCache.SearchProduct(sAuthorNumber, sLibraryNumber, sPartNumber);
                if (objProduct == null)
                {
                    return;
                }
                objPELRIMEXProduct = objProduct.ToPELRIMEXProduct();
                objPELRIMEXProduct.SetHandle(sHandle);
            }
            else
            {
                // A null product is not checked and fails at .Handle in the overload below; that
                // error is logged.
                objPELRIMEXProduct = lstArguments[1] as PELRIMEXProduct;
            }
            
            objAddItemWorker_DoWork(objProject, objPELRIMEXProduct);
        }

        private static void objAddListItemWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> lstArguments = e.Argument as List<object>;
            PELRIMEXProject objProject = lstArguments[0] as PELRIMEXProject;
            List<PELRIMEXProduct> lstProducts = lstArguments[1] as List<PELRIMEXProduct>;

            // Products are added one at a time, each under its own lock, so a failure partway
            // leaves the earlier products added.
            foreach (PELRIMEXProduct objPELRIMEXProduct in lstProducts)
            {
                objAddItemWorker_DoWork(objProject, objPELRIMEXProduct);
            }
        }

        private static void objAddItemWorker_DoWork(PELRIMEXProject objProject, PELRIMEXProduct objPELRIMEXProduct)
        {
            int iOccurrences = 0;
            lock (_objLock)
            {
                // The same handle is never added twice; adding an existing handle does nothing.
                if (!objProject.HasProduct(objPELRIMEXProduct.Handle))
                {
                    // Check if the product was added
                    if (!objProject.AddProduct(objPELRIMEXProduct))
                    {
                        return;
                    }
                    // Calculate the occurrences of that product
                    iOccurrences = objProject.GetProductCount(objPELRIMEXProduct);
                }
                else
                {
                    return;
                }
            }

            // Only the first occurrence of a product adds a palette entry. Example: placing a part
            // that is already used twice moves the count to 3 and leaves the palette unchanged.
            if (iOccurrences == 1)
            {
                // Add the product in the InThisProject inbox
                WindowController.AddToInThisProjectItems(objPELRIMEXProduct);
            }
        }


        private static void objAddItemWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker objAddItemWorker = sender as BackgroundWorker;
            objAddItemWorker.DoWork -= new DoWorkEventHandler(objAddItemWorker_DoWork);
            objAddItemWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(objAddItemWorker_RunWorkerCompleted);

            if (e.Error != null)
            {
                ServiceLogger.LogMessage(string.Format("*** ERROR trying to add an item in the InThisProject area, on the smart palette. See details below"));
                ServiceLogger.LogError(e.Error);
            }
        }

        /// <summary>
        /// Uses the same five-entry argument layout as the add path.
        /// </summary>
        private static void DoRemoveItemAndSync(PELRIMEXProject objProject, string sHandle, string sAuthorNumber, string sLibraryNumber, string sPartNumber)
        {
            BackgroundWorker objRemoveItemWorker = new BackgroundWorker();
            objRemoveItemWorker.DoWork += new DoWorkEventHandler(objRemoveItemWorker_DoWork);
            objRemoveItemWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(objRemoveItemWorker_RunWorkerCompleted);
            List<object> lstToPass = new List<object>();
            lstToPass.Add(objProject);
            lstToPass.Add(sHandle);
            lstToPass.Add(sAuthorNumber);
            lstToPass.Add(sLibraryNumber);
            lstToPass.Add(sPartNumber);
            objRemoveItemWorker.RunWorkerAsync(lstToPass);
        }

        private static void DoRemoveItemAndSync(PELRIMEXProject objProject, string sHandle)
        {
            BackgroundWorker objRemoveItemWorker = new BackgroundWorker();
            objRemoveItemWorker.DoWork += new DoWorkEventHandler(objRemoveItemWorker_DoWork);
            objRemoveItemWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(objRemoveItemWorker_RunWorkerCompleted);
            List<object> lstToPass = new List<object>();
            lstToPass.Add(objProject);
            lstToPass.Add(sHandle);
            objRemoveItemWorker.RunWorkerAsync(lstToPass);
        }

        private static void DoRemoveItemAndSync(PELRIMEXProject objProject, List<string> lstProductHandles)
        {
            BackgroundWorker objRemoveItemWorker = new BackgroundWorker();
            objRemoveItemWorker.DoWork += new DoWorkEventHandler(objRemoveListItemWorker_DoWork);
            objRemoveItemWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(objRemoveItemWorker_RunWorkerCompleted);
            List<object> lstToPass = new List<object>();
            lstToPass.Add(objProject);
            lstToPass.Add(lstProductHandles);
            objRemoveItemWorker.RunWorkerAsync(lstToPass);
        }

        private static void objRemoveItemWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> lstArguments = e.Argument as List<object>;
            PELRIMEXProject objProject = lstArguments[0] as PELRIMEXProject;
            string sHandle = lstArguments[1] as string;
            // With only two arguments these stay empty, which selects finding the product by its
            // handle in the project.
            string sAuthorNumber = string.Empty;
            string sLibraryNumber = string.Empty;
            string sPartNumber = string.Empty;
            if (lstArguments.Count > 2)
            {
                sAuthorNumber = lstArguments[2] as string;
                sLibraryNumber = lstArguments[3] as string;
                sPartNumber = lstArguments[4] as string;
            }

            if (objProject == null)
            {
                throw new ArgumentNullException("PELRIMEXProject");
            }

            if (string.IsNullOrEmpty(sHandle) || sHandle.Trim().Length == 0)
            {
                return;
            }

            PELRIMEXProduct objPELRIMEXProduct;
            // Only the author number is checked here; blank library or part numbers are passed to
            // the search unchanged.
            if (!string.IsNullOrEmpty(sAuthorNumber) && sAuthorNumber.Trim().Length > 0)
            {
                ModelProduct objProduct = ServiceCache.SearchProduct(sAuthorNumber, sLibraryNumber, sPartNumber);
                if (objProduct == null)
                {
                    return;
                }
                objPELRIMEXProduct = objProduct.ToPELRIMEXProduct();
                objPELRIMEXProduct.SetHandle(sHandle);
            }
            else
            {
                objPELRIMEXProduct = objProject.FindByHandle(sHandle);
                if (objPELRIMEXProduct == null)
                {
                    return;
                }
            }

            objRemoveItemWorker_DoWork(objProject, objPELRIMEXProduct);
        }
        
        private static void objRemoveItemWorker_DoWork(PELRIMEXProject objProject, PELRIMEXProduct objPELRIMEXProduct)
        {
            int iOccurrences = 0;
            lock (_objLock)
            {
                // Check if the product was removed
                if (!objProject.RemoveProduct(objPELRIMEXProduct.Handle))
                {
                    return;
                }

                // Calculate the occurrences of that product
                iOccurrences = objProject.GetProductCount(objPELRIMEXProduct);
            }

            // The palette entry goes only when the last occurrence is removed. Example: removing
            // one of two uses leaves the count at 1, and the entry stays.
            if (iOccurrences == 0)
            {
                // Remove the product in the InThisProject inbox
                WindowController.RemoveFromInThisProjectItems(objPELRIMEXProduct);
            }
        }

        private static void objRemoveListItemWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> lstArguments = e.Argument as List<object>;
            PELRIMEXProject objProject = lstArguments[0] as PELRIMEXProject;
            List<string> lstHandles = lstArguments[1] as List<string>;

            PELRIMEXProduct objProduct;
            // Handles that the project does not contain are skipped silently.
            foreach (string sHandle in lstHandles)
            {
                objProduct = objProject.FindByHandle(sHandle);
                if (objProduct != null)
                {
                    objRemoveItemWorker_DoWork(objProject, objProduct);
                }
            }
        }


        private static void objRemoveItemWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker objRemoveItemWorker = sender as BackgroundWorker;
            objRemoveItemWorker.DoWork -= new DoWorkEventHandler(objRemoveItemWorker_DoWork);
            objRemoveItemWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(objRemoveItemWorker_RunWorkerCompleted);

            if (e.Error != null)
            {
                ServiceLogger.LogMessage(string.Format("*** ERROR trying to remove an item from the InThisProject area, on the smart palette. See details below"));
                ServiceLogger.LogError(e.Error);
            }
        }

        #endregion

        #region Lockers

        private static object _objLock = new object();

        #endregion
    }
}
