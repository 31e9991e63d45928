/*
 * Tests the cold-water report export. One calculation segment is filled with sixteen result
 * columns and wrapped in a result. The factory then gives an exporter for it, and the test checks
 * the file that exporter writes and that it refuses a segment with a column removed.
 */
using System.IO;
using PELRIMEX.MEP.Interface;
using PELRIMEX.MEP.Interface.Service.Exporter;
using Xunit;

namespace PELRIMEX.Tests.MEP
{
    public class ExporterTests
    {
        [Fact]
        public void ColdWaterResult_ExportsAsSemicolonCsv()
        {
            var segment = new BRAVAFENCalcSegment();
            // Each value is the length of its key, so the expected row can be read off the key
            // list: "Segment" gives 7, "Sum_Weight" 10, "Flow" 4 and "Nominal_Diamenter" 17.
            foreach (string sKey in new[] { "Segment", "Sum_Weight", "Flow", "Nominal_Diamenter", "Internal_Diamenter", "Speed", "J", "Diff_Height", "Total_Pressure", "Real_Length", "Equivalent_Length", "Head_Loss_Piping", "Head_Loss_Others", "Head_Loss_Total", "Available_Pressure", "Required_Pressure" })
                segment.SegmentResult[sKey] = sKey.Length.ToString();
            var result = new BRAVAFENCalcResult();
            result.InsertResult(segment);
            // GetTempFileName creates an empty file, and the finally block deletes it even when an
            // assertion throws.
            string sFile = Path.GetTempFileName();
            try
            {
                BRAVAFENCalcExporter exporter = BRAVAFENCalcExportFactory.CreateExporter(result, ReportType.ColdWater);
                Assert.Equal("CSV Files|*.csv", exporter.Filter);
                Assert.True(exporter.Export(sFile));
                string[] lines = File.ReadAllLines(sFile);
                // One header line, then one data line for the single segment.
                Assert.Equal(2, lines.Length);
                Assert.StartsWith("Trecho;Soma do Peso;Vazao Estimada (l/s);", lines[0]);
                Assert.Equal(16, lines[0].Split(';').Length);
                Assert.Equal("7;10;4;17;18;5;1;11;14;11;17;16;16;15;18;17", lines[1]);
                // A segment missing a column makes the export fail instead of shifting columns.
                segment.SegmentResult.Remove("J");
                // The same exporter is reused after the segment changed, so Export reads the
                // segment's current columns rather than a copy taken at creation.
                Assert.False(exporter.Export(sFile));
            }
            finally
            {
                File.Delete(sFile);
            }
        }
    }
}
