/*
 * Collects validation results in the order they are added and passes them to the report service
 * before opening the report window. ShowMEPReportDialog runs four steps in order: it initializes
 * the service, pushes every result into it, subscribes the paint button to
 * CalculationRevitService.PaintElements, then runs the window. Results that carry calculation
 * values also become segments of the service's shared calculation result.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using PELRIMEX.MEP.Interface;
using System.Collections;
using PELRIMEX.MEP.Interface.Service.Exporter;

namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation
{
    public class IDSMEPValidation
    {
        /// <summary>
        /// Fitting part types (Revit's PartType values) the validators compare IDSMEPConnectedObject.PartType with.
        /// </summary>
        public static class TypeFitting
        {
            /// <summary>
            /// Uses the Tee value of Revit's PartType enum as an int.
            /// </summary>
            public const int kTee = (int)PartType.Tee;
        }

        #region Fields

        private ArrayList _arrValidationResult;
        #endregion
        #region Constructors

        public IDSMEPValidation()
        {
            _arrValidationResult = new ArrayList();
        }

        #endregion

        #region Public Methods

        public void AddMessageValidation(IDSMEPValidationResult messageValidation)
        {
            _arrValidationResult.Add(messageValidation);
        }

        public int CountMessagesValidation()
        {
            return _arrValidationResult.Count;
        }

        public void ShowMEPReportDialog(System.IntPtr RevitHandle, bool enableBtnExport, ReportType type)
        {
            PELRIMEX.MEP.Interface.ReportService.Initialize();
            AddValidationResultVectorToReportService();
            PELRIMEX.MEP.Interface.MEP_Report.OnPaintClicked += CalculationRevitService.PaintElements;
            // The second argument is the inverse of enableBtnExport.
            MEPDialogController.RunMEPReportWindow(RevitHandle, !enableBtnExport, true, type);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each result always becomes one report message. Only results with calculation values also
        /// add a segment, built by copying every key and value into it.
        /// </summary>
        private void AddValidationResultVectorToReportService()
        {
            BRAVAFENCalcResult bravafenCalcResult;
            BRAVAFENCalcSegment bravafenCalcSegment;
            foreach (IDSMEPValidationResult validationResult in _arrValidationResult)
            {
                ReportMessageProxy reportMessageProxy = validationResult.CreateReportMessageProxy();
                PELRIMEX.MEP.Interface.ReportService.AddReport(reportMessageProxy);

                if (validationResult.HasCalcSegResult())
                {
                    // The service's Result is read, extended with the segment, then assigned back,
                    // so segments from earlier results in the loop are kept.
                    bravafenCalcResult = PELRIMEX.MEP.Interface.ReportService.Result;
                    bravafenCalcSegment = new BRAVAFENCalcSegment();
                    
                    foreach(string key in validationResult.CalculationResult.Keys)
                    {
                        bravafenCalcSegment.SegmentResult.Add(key, validationResult.CalculationResult[key]);
                    }
                    
                    bravafenCalcResult.InsertResult(bravafenCalcSegment);
                    PELRIMEX.MEP.Interface.ReportService.Result = bravafenCalcResult;
                }
            }
        }
        #endregion
    }
}
