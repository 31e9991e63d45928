/*
 * Keeps process-wide report state in static fields: the report view whose list collects
 * calculation messages, the calculation result that holds segments, and a table of equipment rows
 * keyed by name. Callers run Initialize first and fill the state through AddReport,
 * AddUhcEquipment and the Result property. ExportData then picks an exporter through the factory,
 * asks the user for a target path and writes the file. ClearReports empties all three stores for
 * the next run.
 */
using PELRIMEX.MEP.Interface.Service.Exporter;
using Microsoft.Win32;
using System.Windows;

namespace PELRIMEX.MEP.Interface
{
    public class ReportService
    {
        private static ReportView _objReportView;
        private static BRAVAFENCalcResult _objResult;
        private static System.Collections.Hashtable uhcEquipment;

        /// <summary>
        /// The private constructor leaves the static members as the only way to use this type.
        /// </summary>
        private ReportService()
        {
        }

        /// <summary>
        /// Must run before AddReport, ClearReports or an export touches the view or the result,
        /// since both fields stay null until then; calling it again replaces both with empty
        /// instances.
        /// </summary>
        public static void Initialize()
        {
            ReportService._objReportView = new ReportView();
            ReportService._objResult = new BRAVAFENCalcResult();
        }

        public static ReportView CurrentReportView
        {
            get { return ReportService._objReportView; }
        }

        public static BRAVAFENCalcResult Result
        {
            get { return ReportService._objResult; }
            set { ReportService._objResult = value; }
        }

        public static System.Collections.Hashtable UHCEquipment
        {
            get {
                // Created on first access, so the table exists even when Initialize was never
                // called.
                if (uhcEquipment == null)
                {
                    uhcEquipment = new System.Collections.Hashtable();
                }
                return uhcEquipment;
            }
        }

        public static void AddReport(ReportMessageProxy objReport)
        {
            ReportService.CurrentReportView.Reports.Add(objReport);
        }

        public static void AddUhcEquipment(string name, string[] line)
        {
            // Hashtable.Add throws ArgumentException when the name is already present, so each
            // equipment name can be added only once until ClearReports runs.
            UHCEquipment.Add(name, line);
        }

        public static void ClearReports()
        {
            ReportService.CurrentReportView.Reports.Clear();
            ReportService.Result.Result.Clear();
            ReportService.UHCEquipment.Clear();
        }

        public static void ExportData(ReportType type)
        {
            BRAVAFENCalcExporter exporter = BRAVAFENCalcExportFactory.CreateExporter(Result, type);
            if (exporter != null)
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.FileName = "Report"; // Default file name
                dialog.Filter = exporter.Filter;
                dialog.FilterIndex = 1;

                // ShowDialog returns false or null when the dialog is cancelled; only true goes on
                // to the export.
                bool? result = dialog.ShowDialog();

                if (result == true)
                {
                    string sFullPathToSaveAs = dialog.FileName;

                    if (exporter.CanExport())
                    {
                        if (exporter.Export(sFullPathToSaveAs))
                            MessageBox.Show(string.Format("File:\n{0}\nsuccessfully exported!", sFullPathToSaveAs), "Calculation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show(string.Format("The sytem does not have sufficient information to export to this file extension. Please check your results and try again."), "Calculation", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }
            }
        }
    }
}
