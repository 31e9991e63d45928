/*
 * Runs the sewer calculation on the active document and reports any validation messages it
 * produces. Free editions stop at an upgrade prompt before anything is calculated. Otherwise the
 * document's values are initialized, the standard sewer run writes into a shared validation
 * object, and a report dialog appears when that object holds messages. Any exception is logged and
 * ends the command as Failed with a warning box.
 */
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.PlugIn.Revit.Controllers;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.Interface.UI;

using System;
using System.Windows.Forms;
using PELRIMEX.PlugIn.Revit.MEP.Calculation;
using PELRIMEX.MEP.Interface;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Standards;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation;

namespace PELRIMEX.PlugIn.Revit.Commands
{
	[Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
	public class Sewer : IExternalCommand
	{
		public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
		{
			try
			{
				if (PELRIMEXMainApplication.IsFree())
				{
					bool ok = WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(),
						"CMDSEWER", (h, sLicense) =>
						{
							PELRIMEX.PlugIn.Revit.Utils.PELRIMEXActivatorSetting.ActivateTrial(h, sLicense);
						});
					return Result.Cancelled;
				}
                // Calculation values are loaded from the active document before the run; the sewer
                // calculation depends on them.
                CalculationRevitService.InitializeValues(revit.Application.ActiveUIDocument);

                // A new validation object is created for each run, so its messages come only from
                // this calculation.
                IDSMEPValidation objValidation = new IDSMEPValidation();

                // The run gets both the command data and the validation object, and it records its
                // messages there rather than returning them.
                IDSMEPStandardSewer.RunSewer(revit, objValidation);

                // Validation messages are collected during the run and shown together as a warning
                // report only when any exist; the result is Succeeded either way.
                if(objValidation.CountMessagesValidation() > 0)
                {
                    objValidation.ShowMEPReportDialog(PELRIMEXRevitInterfaceController.RevitHandle, true, ReportType.Sewer);
                }
                return Result.Succeeded;

			}
			catch (Exception ex)
			{
				// Exceptions from initialization, the run or the report dialog all land here, and
				// no partial result is reported.
				ServiceLogger.LogMessage(String.Format(" *** CRITICAL ERROR: The SEWER command has encountered an unexpected error. See details below"));
				ServiceLogger.LogError(ex);

				MessageBox.Show(string.Format("The current command has encountered an unexpected error. Please try again or contact the product support team at support@vendor.example if this error persists.\n\nDetails: {0}", ex.Message),
								"Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return Result.Failed;
			}
		}
	}
}
