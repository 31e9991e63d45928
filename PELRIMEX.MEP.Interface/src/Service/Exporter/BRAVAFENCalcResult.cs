/*
 * Holds the ordered list of calculated segments that the exporters read. The list is created in
 * the constructor and has no setter, so callers fill or clear it in place.
 */
using System.Collections.Generic;
using PELRIMEX.MEP.Interface.Service.Exporter;

namespace PELRIMEX.MEP.Interface.Service.Exporter
{
    public class BRAVAFENCalcResult
    {
        private List<BRAVAFENCalcSegment> _lstResult;
        
        public BRAVAFENCalcResult()
        {
            this.InitializeValues();
        }

        private void InitializeValues()
        {
            this._lstResult = new List<BRAVAFENCalcSegment>();
        }

        public List<BRAVAFENCalcSegment> Result
        {
            get { return this._lstResult; }
        }

        public void InsertResult(BRAVAFENCalcSegment objResult)
        {
            this.Result.Add(objResult);
        }
    }
}
