/*
 * Turns a calculation result into semicolon-separated text: a fixed header row, then one line per
 * segment from that segment's ToStringExportColdWater. Export(string) wraps CSVFormat in a
 * formatter delegate, and the formatter overload puts the header in front of its output. The text
 * is returned rather than written. Because AutoSave is false, the wrapping BRAVAFENCalcExporter
 * writes it to the chosen path.
 */
using PELRIMEX.Common.Interface.Classes;
using System;
using System.Linq;
using System.Text;
using PELRIMEX.MEP.Interface.Service.Exporter;

namespace PELRIMEX.MEP.Interface.Service.Exporter
{
    public class BRAVAFENCalcExportColdWaterCSV : BRAVAFENCalcExporterFile, IEXPORTABLE<BRAVAFENCalcSegment>
    {
        /// <summary>
        /// Header labels for the CSV columns, in Portuguese as they appear in the exported file.
        /// </summary>
        protected const string SEGMENT = "Trecho";
        protected const string SUM_WEIGHT = "Soma do Peso";
        protected const string FLOW = "Vazao Estimada (l/s)";
        protected const string NOMINAL_DIAMENTER = "Diametro Nominal (mm)";
        protected const string INTERNAL_DIAMENTER = "Diametro Interno (mm)";
        protected const string SPEED = "Velocidade (m/s)";
        protected const string J = "Perda de Carga Unitaria (kPa/m)";
        protected const string DIFF_HEIGHT = "Diferenca de Cota (m)";
        protected const string TOTAL_PRESSURE = "Pressao Disponivel (kPa)";
        protected const string REAL_LENGTH = "Comprimento da Tubulacao real (m)";
        protected const string EQUIVALENT_LENGTH = "Comprimento da Tubulacao Equivalente (m)";
        protected const string HEAD_LOSS_PIPING = "Perda de Carga da Tubulacao (kPa)";
        protected const string HEAD_LOSS_OTHERS = "Perda de Carga em Registros e Outros (kPa)";
        protected const string HEAD_LOSS_TOTAL = "Perda de Carga Total (kPa)";
        protected const string AVAILABLE_PRESSURE = "Pressao Disponivel Residual (kPa)";
        protected const string REQUIRED_PRESSURE = "Pressao requerida no ponto de utilizacao (kPa)";

        public BRAVAFENCalcExportColdWaterCSV(BRAVAFENCalcResult objCalcResult)
        {
            this.Result = objCalcResult;
        }

        public bool CanExport()
        {
            // No precondition is checked, so an empty result still exports and produces only the
            // header line.
            return true;
        }

        public string Export(string sFullPath)
        {
            return this.Export(new CustomFormatter<BRAVAFENCalcResult>(this.CSVFormat), sFullPath);
        }

        /// <summary>
        /// False tells BRAVAFENCalcExporter that it must write the returned text to the file itself.
        /// </summary>
        public bool AutoSave
        {
            get { return false; }
        }

        public string Export(CustomFormatter<BRAVAFENCalcResult> exportFormatter, string sFullPath)
        {
            // A null formatter is rejected before any text is built.
            if (exportFormatter == null)
                throw new ArgumentNullException("exportFormat");

            StringBuilder sResult = new StringBuilder();

            // The column order must match the order of the fields in
            // BRAVAFENCalcSegment.ToStringExportColdWater. Otherwise the values land under the wrong
            // headings.
            string header = SEGMENT + ";" + SUM_WEIGHT + ";" +
                            FLOW + ";" + NOMINAL_DIAMENTER + ";" +
                            INTERNAL_DIAMENTER + ";" + SPEED + ";" +
                            J+ ";" + DIFF_HEIGHT + ";" +
                            TOTAL_PRESSURE + ";" +
                            REAL_LENGTH + ";" + EQUIVALENT_LENGTH + ";" +
                            HEAD_LOSS_PIPING + ";" +
                            HEAD_LOSS_OTHERS + ";" +
                            HEAD_LOSS_TOTAL + ";" +
                            AVAILABLE_PRESSURE + ";" +
                            REQUIRED_PRESSURE;
            // AppendLine ends the header with Environment.NewLine, so the first segment line
            // starts on its own row.
            sResult.AppendLine(header);

            // The formatter output already ends each segment line with a line break, so nothing is
            // appended after it.
            sResult.Append(exportFormatter(this.Result, sFullPath));

            return sResult.ToString();
        }

        public string Filter
        {
            // Used as SaveFileDialog.Filter: the display text, then the file pattern.
            get { return "CSV Files|*.csv"; }
        }

        /// <summary>
        /// Rows come from objCalcResult.Result in list order, one AppendLine each, so an empty list
        /// yields an empty string and the file holds only the header.
        /// </summary>
        private string CSVFormat(BRAVAFENCalcResult objCalcResult, string sFullPath)
        {
            StringBuilder sbResult = new StringBuilder();
            foreach (BRAVAFENCalcSegment objSegment in objCalcResult.Result)
            {
                sbResult.AppendLine(objSegment.ToStringExportColdWater());
            }
            return sbResult.ToString();
        }

        public string Export(CustomFormatter<BRAVAFENCalcSegment> exportFormatter, string sFullPath)
        {
            // This exporter offers no per-segment formatting; callers must use the result-level
            // overloads.
            throw new NotSupportedException();
        }
    }
}
