/*
 * Builds the sewer calculation report as a WPF FlowDocument and saves it straight to disk as RTF.
 * RTFFormat lays out a title and an intro line, then a three-column table of the equipment in
 * ReportService.UHCEquipment with its weighted total. After that come all messages in the current
 * report view, numbered, with warnings in red. Because AutoSave is true, BRAVAFENCalcExporter
 * ignores the returned empty string and relies on this class to have written the file. The content
 * comes from ReportService's static state, so equipment and messages must be added before
 * exporting.
 */
using PELRIMEX.Common.Interface.Classes;
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PELRIMEX.MEP.Interface.Service.Exporter
{
    public class BRAVAFENCalcExportSewerRTF : BRAVAFENCalcExporterFile, IEXPORTABLE<BRAVAFENCalcSegment>
    {
        /// <summary>
        /// Font sizes are in WPF device-independent units (1/96 inch), so 16 equals 12 points.
        /// </summary>
        private static double TITLE_FONT_SIZE = 16;
        private static double BODY_FONT_SIZE = 13.5;

        public BRAVAFENCalcExportSewerRTF(BRAVAFENCalcResult objCalcResult)
        {
            this.Result = objCalcResult;
        }

        public string Filter
        {
            get { return "RTF Files|*.rtf"; }
        }

        public bool AutoSave
        {
            get { return true; }
        }

        public bool CanExport()
        {
            return true;
        }

        public string Export(string sFullPath)
        {
            return this.Export(new CustomFormatter<BRAVAFENCalcResult>(this.RTFFormat), sFullPath);
        }

        public string Export(CustomFormatter<BRAVAFENCalcResult> exportFormatter, string sFullPath)
        {
            if (exportFormatter == null)
                throw new ArgumentNullException("exportFormat");

            // The formatter's return value is passed back unchanged; for RTFFormat it is an empty
            // string, because the document is saved as a side effect.
            return exportFormatter(this.Result, sFullPath);
        }

        public string Export(CustomFormatter<BRAVAFENCalcSegment> exportFormatter, string sFullPath)
        {
            throw new NotSupportedException();
        }

        private string RTFFormat(BRAVAFENCalcResult objCalcResult, string fullPath)
        {
            // The view is created by ReportService.Initialize; before that call this read returns
            // null and the message loop below throws.
            ReportView view = ReportService.CurrentReportView;

            FlowDocument document = new FlowDocument();

            AddTitle(document, "MEMÓRIA DE CÁLCULO DE ESGOTO");

            AddBodyParagraph(document, "Neste sistema estão conectados os seguintes equipamentos: ");

            // An empty body paragraph serves as a blank spacer line; the same pattern separates
            // blocks throughout the document.
            document.Blocks.Add(CreateBodyParagraph());
            double UHCSum = AddTableParagraph(document);

            // String concatenation formats the double with the current culture, e.g. 4.5 becomes
            // "4,5" under a culture that uses comma decimals.
            AddBodyParagraph(document, "Total de unidades do sistema UHC = " + UHCSum);

            document.Blocks.Add(CreateBodyParagraph());

            for (int i = 0; i < view.Reports.Count; i++)
            {
                // i + 1 numbers the messages from 1, in the order they were added to the view.
                AddBodyParagraph(document, view.Reports[i], i + 1);
            }

            this.SaveDocument(document, fullPath);

            return string.Empty;
        }

        private void SaveDocument(FlowDocument document, string fullPath)
        {
            TextRange range = new TextRange(document.ContentStart, document.ContentEnd);

            if (range.CanSave(DataFormats.Rtf))
            {
                // FileMode.Create replaces any existing file at the path.
                using (Stream stream = new FileStream(fullPath, FileMode.Create))
                {
                    range.Save(stream, DataFormats.Rtf);
                }
            }

        }

        private Paragraph CreateTitleParagraph()
        {
            Paragraph paragraph = new Paragraph();
            paragraph.TextAlignment = TextAlignment.Center;
            paragraph.FontFamily = new FontFamily("Arial");
            paragraph.FontSize = TITLE_FONT_SIZE;
            paragraph.FontWeight = FontWeights.Bold;
            paragraph.KeepTogether = true;
            // KeepWithNext keeps the title on the same page as the block that follows it.
            paragraph.KeepWithNext = true;
            return paragraph;
        }

        private Paragraph CreateBodyParagraph()
        {
            Paragraph paragraph = new Paragraph();
            paragraph.TextAlignment = TextAlignment.Justify;
            paragraph.FontFamily = new FontFamily("Arial");
            paragraph.FontSize = BODY_FONT_SIZE;
            paragraph.FontWeight = FontWeights.Normal;
            paragraph.KeepTogether = true;
            paragraph.KeepWithNext = false;
            return paragraph;
        }

        private void AddBodyParagraph(FlowDocument document, string text)
        {
            Paragraph paragraph = this.CreateBodyParagraph();
            paragraph.Inlines.Add(new Run(text));
            document.Blocks.Add(paragraph);
        }

        private void AddBodyParagraph(FlowDocument document, ReportMessageProxy msgProxy, int i)
        {
            Paragraph paragraph = this.CreateBodyParagraph();
            // Adding a string to Inlines wraps it in a Run, e.g. the second message reads "2 - "
            // followed by its description.
            paragraph.Inlines.Add(i + " - " + msgProxy.Description);
            // Only messages whose Type equals the Warning enum value turn red; all other types
            // keep the default foreground.
            if (msgProxy.Type == (int)EnumReportMessageType.Warning)
            {
                paragraph.Foreground = Brushes.Red;
            }
            document.Blocks.Add(paragraph);

            document.Blocks.Add(this.CreateBodyParagraph());
        }

        private double AddTableParagraph(FlowDocument document)
        {
            Table table = new Table();
            table.TextAlignment = TextAlignment.Center;
            table.BorderBrush = Brushes.Black;
            table.BorderThickness = new Thickness(1);

            // The three columns match the three cells that each row adds: quantity, description
            // and unit UHC.
            this.AddColumns(table, 3);
            this.AddTableTitleRow(table);
            double sum = AddTableContent(table);
            document.Blocks.Add(table);
            document.Blocks.Add(this.CreateBodyParagraph());
            return sum;
        }

        /// <summary>
        /// Each equipment array must hold at least three entries: quantity at index 0, description
        /// at 1 and unit UHC at 2. Hashtable.Values has no defined order, so the rows need not
        /// follow the order of insertion.
        /// </summary>
        private double AddTableContent(Table table)
        {
            double sum = 0;
            if (ReportService.UHCEquipment != null)
            {
                foreach (string[] line in ReportService.UHCEquipment.Values)
                {
                    TableRow tableRow = new TableRow();

                    Paragraph paragraph = this.CreateBodyParagraph();
                    paragraph.Inlines.Add(new Run(line[0]));
                    tableRow.Cells.Add(new TableCell(paragraph));

                    Paragraph paragraph2 = this.CreateBodyParagraph();
                    paragraph2.Inlines.Add(new Run(line[1]));
                    tableRow.Cells.Add(new TableCell(paragraph2));

                    Paragraph paragraph3 = this.CreateBodyParagraph();
                    paragraph3.Inlines.Add(new Run(line[2]));
                    tableRow.Cells.Add(new TableCell(paragraph3));

                    // Each data row goes into its own row group, added after the title row's
                    // group.
                    TableRowGroup tableRowGroup = new TableRowGroup();
                    tableRowGroup.Rows.Add(tableRow);
                    table.RowGroups.Add(tableRowGroup);
                    double UHC = 0;
                    int count = 0;
                    // A value that fails to parse stays 0, so that row adds nothing to the sum;
                    // parsing uses the current culture.
                    int.TryParse(line[0], out count);
                    double.TryParse(line[2], out UHC);
                    // The total weights each unit UHC by its quantity, e.g. a row with quantity 3
                    // and unit 1.5 plus a row with quantity 2 and unit 4 give 4.5 + 8 = 12.5.
                    sum += UHC * count;
                }
            }
            return sum;
        }

        private void AddColumns(Table table, int count)
        {
            for (int i = 0; i < count; i++)
            {
                table.Columns.Add(new TableColumn());
            }
        }

        private void AddTableTitleRow(Table table)
        {
            TableRow tableRow = new TableRow();

            Paragraph paragraph = this.CreateBodyParagraph();

            paragraph.FontWeight = FontWeights.Bold;
            paragraph.Inlines.Add(new Run("Quantidade"));
            paragraph.TextAlignment = TextAlignment.Center;
            tableRow.Cells.Add(new TableCell(paragraph));

            Paragraph paragraph2 = this.CreateBodyParagraph();
            paragraph2.FontWeight = FontWeights.Bold;
            paragraph2.Inlines.Add(new Run("Descrição"));
            paragraph2.TextAlignment = TextAlignment.Center;
            tableRow.Cells.Add(new TableCell(paragraph2));

            Paragraph paragraph3 = this.CreateBodyParagraph();
            paragraph3.FontWeight = FontWeights.Bold;
            paragraph3.Inlines.Add(new Run("UHC (unitário)"));
            paragraph3.TextAlignment = TextAlignment.Center;
            tableRow.Cells.Add(new TableCell(paragraph3));

            TableRowGroup tableRowGroup = new TableRowGroup();
            tableRowGroup.Rows.Add(tableRow);
            table.RowGroups.Add(tableRowGroup);
        }

        private void AddTitle(FlowDocument document, string text)
        {
            Paragraph paragraph = this.CreateTitleParagraph();
            paragraph.Inlines.Add(new Run(text));
            document.Blocks.Add(paragraph);

            // A blank body paragraph follows the title as spacing before the intro line.
            document.Blocks.Add(this.CreateBodyParagraph());
        }
    }
}
