/*
 * Holds the results of one calculated pipe segment as a string-to-string map and turns them into
 * one semicolon-separated line of sixteen columns. A caller fills SegmentResult with keys matching
 * the constants' strings, then calls ToStringExportColdWater. The export reads the keys in a fixed
 * order, so a reader of the line tells the values apart by column position, not by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PELRIMEX.MEP.Interface.Service.Exporter;

namespace PELRIMEX.MEP.Interface.Service.Exporter
{
    /// <summary>
    /// One calculated pipe segment, held as values keyed by field name.
    /// </summary>
    public class BRAVAFENCalcSegment
    {
        /// <summary>
        /// Each constant is the exact dictionary key for one export column. The default string
        /// comparer is case-sensitive, so a key stored as "segment" would not match SEGMENT.
        /// </summary>
        protected const string SEGMENT = "Segment";
        protected const string SUM_WEIGHT = "Sum_Weight";
        protected const string FLOW = "Flow";
        protected const string NOMINAL_DIAMENTER = "Nominal_Diamenter";
        protected const string INTERNAL_DIAMENTER = "Internal_Diamenter";
        protected const string SPEED = "Speed";
        protected const string J = "J";
        protected const string DIFF_HEIGHT = "Diff_Height";
        protected const string TOTAL_PRESSURE = "Total_Pressure";
        protected const string REAL_LENGTH = "Real_Length";
        protected const string EQUIVALENT_LENGTH = "Equivalent_Length";
        protected const string HEAD_LOSS_PIPING = "Head_Loss_Piping";
        protected const string HEAD_LOSS_OTHERS = "Head_Loss_Others";
        protected const string HEAD_LOSS_TOTAL = "Head_Loss_Total";
        protected const string AVAILABLE_PRESSURE = "Available_Pressure";
        protected const string REQUIRED_PRESSURE = "Required_Pressure";
        /// <summary>
        /// Backing map for SegmentResult. It starts empty, so the export throws until a caller has
        /// added all sixteen keys.
        /// </summary>
        private Dictionary<string, string> dicSegmentResult;

        public BRAVAFENCalcSegment()
        {
            this.InitializeValues();
        }

        private void InitializeValues()
        {
            this.dicSegmentResult = new Dictionary<string, string>();
        }

        public Dictionary<string, string> SegmentResult
        {
            get { return this.dicSegmentResult; }
            // The setter shares the caller's dictionary instead of copying it, so later changes to
            // that dictionary show up in the export. Assigning null makes the export throw a
            // NullReferenceException.
            set { this.dicSegmentResult = value; }
        }

        #region Export

        /// <summary>
        /// Every key listed below must be present, or a KeyNotFoundException is thrown. Values are
        /// written as they are stored, so a value that contains ';' shifts the columns.
        /// </summary>
        public string ToStringExportColdWater()
        {
            StringBuilder sbResult = new StringBuilder();
            // Values are joined with ';' and no separator at the end, so sixteen values give
            // fifteen separators. For example, Segment "A-B" and Sum_Weight "2.5" start the line
            // as "A-B;2.5;". Extra entries in the dictionary are ignored.
            sbResult.Append(
                dicSegmentResult[BRAVAFENCalcSegment.SEGMENT] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.SUM_WEIGHT] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.FLOW] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.NOMINAL_DIAMENTER] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.INTERNAL_DIAMENTER] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.SPEED] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.J] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.DIFF_HEIGHT] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.TOTAL_PRESSURE] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.REAL_LENGTH] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.EQUIVALENT_LENGTH] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.HEAD_LOSS_PIPING] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.HEAD_LOSS_OTHERS] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.HEAD_LOSS_TOTAL] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.AVAILABLE_PRESSURE] + ";" +
                dicSegmentResult[BRAVAFENCalcSegment.REQUIRED_PRESSURE]);
            return sbResult.ToString();
        }

        #endregion Export
    }
}
