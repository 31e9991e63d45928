/*
 * Covers the formula sheet: parameters whose value and project value are formulas over other
 * parameters, error reporting, rule checks, CSV export, unit conversion in Revit mode and project
 * values read through host hooks. In a formula, Vn and PVn name the value and project value of the
 * n-th parameter. Tests that set static service state restore it in finally, so later tests see
 * the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Interface.Model.FSR;
using PELRIMEX.Interface.Model.FSR.Exporter;
using PELRIMEX.Interface.Model.FSR.FunctionCompiler;
using PELRIMEX.Interface.Properties;
using PELRIMEX.Interface.Services;
using Xunit;

namespace PELRIMEX.Tests.FSR
{
    public class FSRCompilerTests
    {
        /// <summary>
        /// Arguments come in pairs, value then project value, so six strings give three parameters
        /// named P1 to P3.
        /// </summary>
        static List<ParameterModel> Sheet(CompilerContextManager oContext, params string[] arrValueAndProjectValue)
        {
            List<ParameterModel> lstParameters = new List<ParameterModel>();
            for (int i = 0; i < arrValueAndProjectValue.Length; i += 2)
                lstParameters.Add(new ParameterModel { Name = "P" + (i / 2 + 1), Context = oContext });
            // Parameters are registered in the context first and their texts are assigned
            // afterwards; RebuildAll then evaluates every formula.
            oContext.SetParameters(lstParameters);
            for (int i = 0; i < lstParameters.Count; i++)
            {
                lstParameters[i].Value = arrValueAndProjectValue[2 * i];
                lstParameters[i].ProjectValue = arrValueAndProjectValue[2 * i + 1];
            }
            oContext.RebuildAll();
            return lstParameters;
        }

        [Fact]
        public void Formulas_over_values_and_project_values_are_evaluated_and_kept_by_guid()
        {
            CompilerContextManager oContext = new CompilerContextManager();
            // P1 is 10 with project value 4; P2 is 10·2 + 4 = 24 with no project value, so its
            // ProjectValueOut is null; P3's project value is (24 − 4)/4 · −2 = −10.
            List<ParameterModel> lstParameters = Sheet(oContext, "10", "4", "V1*2+PV1", "", "", "(V2-4)/PV1 * -2");
            Assert.Equal(24, lstParameters[1].ValueOut);
            Assert.Null(lstParameters[1].ProjectValueOut);
            Assert.Equal(-10, lstParameters[2].ProjectValueOut);
            // The compiled function refers to P1 by its GUID, while Value keeps the typed text.
            Assert.Contains("V{" + lstParameters[0].GUID + "}", lstParameters[1].ValueObj.Function);
            Assert.Equal("V1*2+PV1", lstParameters[1].Value);
            Assert.False(lstParameters[1].HasError);

            // Moving a parameter keeps what the formulas refer to; only the numbers shown change.
            ParameterModel oFirst = lstParameters[0], oSecond = lstParameters[1];
            // Removing P1 and adding it back places it third, so P2's text is renumbered to V3 and
            // PV3 while its result stays 24.
            oContext.RemParameterItem(oFirst);
            oContext.AddParameterItem(oFirst);
            Assert.Equal("V3*2+PV3", oSecond.Value);
            Assert.Equal(24, oSecond.ValueOut);
        }

        [Fact]
        public void Parameters_given_in_any_list_are_taken_and_evaluated()
        {
            CompilerContextManager oContext = new CompilerContextManager();
            ParameterModel[] arrParameters = { new ParameterModel { Name = "P1" }, new ParameterModel { Name = "P2" } };
            // Context is not set in the initializers; SetParameters on a plain array attaches
            // both, and P2 evaluates to 5·3 = 15.
            oContext.SetParameters(arrParameters);
            arrParameters[0].Value = "5";
            arrParameters[1].Value = "V1*3";
            oContext.RebuildAll();
            Assert.Equal(2, oContext.ParameterItems.Count);
            Assert.Equal(15, arrParameters[1].ValueOut);
        }

        [Theory]
        [InlineData("2 +", "Invalid syntax")]
        [InlineData("V1 + x", "Invalid word")]
        [InlineData("V2", "The formula cannot be calculated")]
        [InlineData("V9 + 1", "Invalid word")]
        public void Syntax_word_cycle_and_dangling_reference_errors_are_reported(string sFormula, string sError)
        {
            // P2 holds the formula under test: "2 +" is incomplete, "x" is no known word, "V2"
            // refers to itself and cannot be calculated, and V9 names no parameter in this
            // two-parameter sheet. Each leaves NaN in ValueOut.
            List<ParameterModel> lstParameters = Sheet(new CompilerContextManager(), "1", "", sFormula, "V2 + 1");
            Assert.StartsWith(sError, lstParameters[1].ValueError);
            Assert.True(double.IsNaN(lstParameters[1].ValueOut.Value));
            Assert.True(lstParameters[1].HasError);
        }

        [Fact]
        public void Rules_compare_the_project_value_with_the_value()
        {
            // Value 10 against project value 8: MAJOR is attended and MINOR_OR_EQUAL is not, as 10
            // is greater than 8.
            ParameterModel oParameter = Sheet(new CompilerContextManager(), "10", "8")[0];
            oParameter.Rule = FSRRule.MAJOR;
            Assert.Equal(FSRRuleStatus.ATTENDED, oParameter.RuleStatus);
            oParameter.Rule = FSRRule.MINOR_OR_EQUAL;
            Assert.Equal(FSRRuleStatus.NOT_ATTENDED, oParameter.RuleStatus);
            oParameter.Rule = FSRRule.EQUAL;
            // The project value becomes V1, which is 10 and equal to the value once rebuilt.
            oParameter.ProjectValue = "V1";
            oParameter.Context.RebuildAll();
            Assert.Equal(FSRRuleStatus.ATTENDED, oParameter.RuleStatus);
        }

        [Fact]
        public void Csv_export_writes_one_row_per_parameter_and_a_second_export_only_its_own_rows()
        {
            List<ParameterModel> lstParameters = Sheet(new CompilerContextManager(), "10", "4", "V1/4", "");
            FSRExporterCSV oCsv = new FSRExporterCSV(lstParameters);
            FSRExporter oExporter = new FSRExporter(oCsv);
            string sCsv = null;
            Assert.True(oExporter.ExportToString(ref sCsv));
            string sSep = Resources.CommaOrSemiColon;
            string[] arrLines = sCsv.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // A header line plus one row per parameter; each row holds name, value, unit and
            // project value, joined by the separator taken from resources.
            Assert.Equal(3, arrLines.Length);
            Assert.Equal("P1" + sSep + 10 + sSep + FSRUnits.NONE + sSep + 4, arrLines[1]);
            // P2 is 10/4 = 2.5, and its empty project value leaves a trailing separator.
            Assert.Equal("P2" + sSep + 2.5 + sSep + FSRUnits.NONE + sSep, arrLines[2]);

            // The exporter reads the same list at each export, so removed rows drop out and an
            // emptied list cannot be exported.
            lstParameters.RemoveAt(0);
            Assert.True(oExporter.ExportToString(ref sCsv));
            Assert.DoesNotContain("P1" + sSep, sCsv);
            lstParameters.Clear();
            Assert.False(oExporter.CanExport());
        }

        [Fact]
        public void In_Revit_areas_and_volumes_are_converted_from_square_and_cubic_feet()
        {
            try
            {
                FSRService.IsRevitMode = true;
                ParameterModel oParameter = new ParameterModel { Unit = FSRUnits.SQUARE_METER };
                // 3229.1729 square feet is 300 square meters, and one cubic foot is 1728 cubic
                // inches.
                Assert.Equal(300, oParameter.TransformUnit(3229.1729), 3);
                oParameter.Unit = FSRUnits.CUBIC_INCH;
                Assert.Equal(1728, oParameter.TransformUnit(1));
            }
            finally
            {
                FSRService.IsRevitMode = false;
            }
        }

        [Fact]
        public void Linked_project_values_are_read_through_the_host_hooks()
        {
            bool? bSelected = null;
            try
            {
                // The area hook records the selection flag it receives and returns 12.5 for P1;
                // the dimension hook always returns 3.
                FSRService.OnSelectArea = (ParameterModel oParam, bool bSelect, out double dArea) => { bSelected = bSelect; dArea = oParam.Name == "P1" ? 12.5 : 0; };
                FSRService.OnSelectDimension = (ParameterModel oParam, bool bSelect, out double dLength) => dLength = 3;
                List<ParameterModel> lstParameters = Sheet(new CompilerContextManager(), "100", "", "PV1/V1", "");
                lstParameters[0].SelectionType = FSRSelection.AREA;
                // The linked update calls the area hook without selecting, stores 12.5 as P1's
                // project value and re-evaluates P2 as 12.5/100 = 0.125.
                lstParameters[0].UpdateValuesIfIsLinked();
                Assert.Equal(12.5, lstParameters[0].ProjectValueOut);
                Assert.Equal(0.125, lstParameters[1].ValueOut);
                Assert.False(bSelected);
                Assert.Equal(12.5, lstParameters[0].GetProjectValueByLinkedObjects(true));
                Assert.True(bSelected);

                lstParameters[1].SelectionType = FSRSelection.DIMENSION;
                Assert.Equal(3, lstParameters[1].GetProjectValueByLinkedObjects(false));
                FSRService.OnSelectDimension = null;
                // With no dimension hook the linked value is 0.
                Assert.Equal(0, lstParameters[1].GetProjectValueByLinkedObjects(false));
            }
            finally
            {
                FSRService.OnSelectArea = null;
                FSRService.OnSelectDimension = null;
            }
        }
    }
}
