/*
 * Maps a report type to its file exporter. It wraps either a cold water CSV exporter or a sewer
 * RTF exporter around the given result in a BRAVAFENCalcExporter.
 */
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.MEP.Interface.Service.Exporter;

namespace PELRIMEX.MEP.Interface.Service.Exporter
{
    public static class BRAVAFENCalcExportFactory
    {
        public static BRAVAFENCalcExporter CreateExporter(BRAVAFENCalcResult Result, ReportType type)
        {
            BRAVAFENCalcExporter exporter = null;

            if (type == ReportType.ColdWater)
            {
                BRAVAFENCalcExportColdWaterCSV objCSV = new BRAVAFENCalcExportColdWaterCSV(Result);
                exporter = new BRAVAFENCalcExporter(objCSV);
            }
            else
                if (type == ReportType.Sewer)
                {
                    BRAVAFENCalcExportSewerRTF objRTF = new BRAVAFENCalcExportSewerRTF(Result);
                    exporter = new BRAVAFENCalcExporter(objRTF);
                }

            // Any other report type leaves this null, and ReportService.ExportData then does
            // nothing.
            return exporter;
        }
    }
}
