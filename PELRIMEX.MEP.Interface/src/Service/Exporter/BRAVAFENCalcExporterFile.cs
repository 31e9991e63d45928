/*
 * Abstract base that holds the calculation result a concrete exporter formats; subclasses set it
 * in their constructors.
 */
using PELRIMEX.MEP.Interface.Service.Exporter;

namespace PELRIMEX.MEP.Interface.Service.Exporter
{
    public abstract class BRAVAFENCalcExporterFile
    {
        private BRAVAFENCalcResult _objResult;
        protected BRAVAFENCalcResult Result
        {
            get { return this._objResult; }
            set { this._objResult = value; }
        }
    }
}
