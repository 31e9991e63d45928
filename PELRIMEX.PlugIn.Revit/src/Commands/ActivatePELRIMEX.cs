/*
 * Opens the license activation dialog over the refreshed Revit window and reports Succeeded
 * whatever the user does, since the dialog's outcome is not checked.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.Interface.UI;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.PlugIn.Revit.Classes;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    /// <summary>
    /// ReadOnly mode keeps this command from opening model transactions; it only drives a dialog.
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class ActivatePELRIMEX : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            PELRIMEXRevitInterfaceController.RefreshRevitWindow();
            // The web service key and product seed passed here tie the activation to this product.
            WindowController.ActivateLicense(PELRIMEXRevitInterfaceController.RevitHandle, ServiceMain.WebServiceKey, PELRIMEXMainApplication.GetProductSeed());
            return Result.Succeeded;
        }
    }
}
