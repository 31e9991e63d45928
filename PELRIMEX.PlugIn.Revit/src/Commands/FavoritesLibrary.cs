/*
 * Ribbon command that lets a licensed user pick a saved favorite and place it in the active
 * document. Free editions get the upgrade prompt and the command is cancelled. The favorites
 * window returns either a project favorite or a product favorite. A project favorite is imported
 * as a model group, renamed and placed in the view. A product favorite is resolved to an
 * insertable graphic and handed to the insert controller. Any exception is logged and shown to the
 * user, and the command reports Failed.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.Interface.UI;
using PELRIMEX.Core.Entities;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.PlugIn.Revit.Classes;
using PELRIMEX.PlugIn.Revit.Utils;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class FavoritesLibrary : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                if (PELRIMEXMainApplication.IsFree())
                {
                    WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle,
                        PELRIMEXMainApplication.GetProductSingleName(), sFeature: "CMDFAVORITES",
                        evOnTrialClick: PELRIMEXActivatorSetting.ActivateTrial);
                    return Result.Cancelled;
                }
                
                // A null response means the window was closed without a choice, and control falls
                // through to Succeeded.
                var objResponse = WindowController.RunFavorites(PELRIMEXRevitInterfaceController.RevitHandle);

                if (objResponse != null)
                {
                    if (objResponse is PELRIMEXProjectFavorite) //We need to insert a typical
                    {
                        var objTypical = PELRIMEXProjectServices.GetProject((objResponse as PELRIMEXProjectFavorite));

                        PELRIMEXImportExportController objController = new PELRIMEXImportExportController();
                        Group objGroup = null;
                        Result enumResutl = Result.Failed;

                        var objTransaction = new Transaction(revit.Application.ActiveUIDocument.Document);

                        try
                        {
                            // The import runs before this command opens its own transaction and
                            // fills objGroup by reference; objGroup can stay null, which is why
                            // the rename below is guarded.
                            enumResutl = objController.DoImportProject(revit.Application, objTypical, true, ref objGroup);

                            objTransaction.Start(string.Format("Step 1 - Insert Favorite"));

                            #region Set Name

                            if (objGroup != null)
                            {
                                var objGroupType = objGroup.GroupType;
                                // Renaming the group type modifies the document, so it must happen
                                // inside the started transaction.
                                objGroupType.Name = objResponse.Name; //This just to differentiate the groups
                            }
                            #endregion

                            #region If we had failures inserting the typical, then no need to go further... return as it is...
                            if (enumResutl != Result.Succeeded)
                            {
                                // Committing here keeps what the import and rename already
                                // produced even though placement is skipped, and the import's
                                // result is passed back to Revit.
                                objTransaction.Commit();

                                return enumResutl;
                            }
                            #endregion

                            #region Finaly insert the typical in the view...

                            enumResutl = PELRIMEXInsertController.InsertGroup(revit.Application, objGroup);

                            #endregion

                            objTransaction.Commit();
                        }
                        finally
                        {
                            // If an exception escapes before Commit, disposing the started Revit
                            // transaction rolls back its changes; the exception then reaches the
                            // outer catch.
                            objTransaction?.Dispose();
                        }
                        
                        return enumResutl;
                    }
                    else if (objResponse is PELRIMEXProductFavorite)
                    {
                        var objProduct = (objResponse as PELRIMEXProductFavorite);

                        // The insertable graphic is resolved from the product's part number
                        // together with its library's number.
                        var objModelGraphic = PELRIMEXImportExportController.GetInsertableProduct(objProduct.Product.PartNumber,
                            objProduct.Product.Library.Number);

                        return PELRIMEXInsertController.DoInsert(revit.Application, objModelGraphic);
                    }
                }

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(
                    " *** CRITICAL ERROR: The FAVORITE command has encountered an unexpected error. See details below");
                ServiceLogger.LogError(ex);

                // The exception text is appended so the user can quote it when reporting the
                // problem.
                var sMessage =
                    $"The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@helpdesk.example if this error persists.\n\nDetails: {ex.Message}";

                MessageBox.Show(sMessage, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return Result.Failed;
            }
        }
    }
}
