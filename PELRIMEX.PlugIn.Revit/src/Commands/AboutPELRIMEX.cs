using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Reflection;
using System.ComponentModel;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.SysUpdate;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.PlugIn.Revit.Classes;
using PELRIMEX.Interface.UI;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    /// <summary>
    /// ReadOnly mode lets Revit run this command without any model transaction.
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class AboutPELRIMEX : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            // The Revit window is refreshed before the modal dialog uses its handle as owner.
            PELRIMEXRevitInterfaceController.RefreshRevitWindow();
            var sProductName = PELRIMEXMainApplication.GetProductName();
            Assembly assembly = Assembly.GetExecutingAssembly();
            WindowController.RunAbout(PELRIMEXRevitInterfaceController.RevitHandle, sProductName, 
                PELRIMEXUtilities.GetAssemblyVersion(assembly), PELRIMEXMainApplication.GetProductSeed(), PELRIMEXUtilities.GetAssemblyCopyright(assembly),
                PELRIMEXUpdateManager.GetCurrentSerialNumber(PELRIMEXMainApplication.GetProductSeed()), Properties.Resources.About);

            return Result.Succeeded;
        }
    }
}
