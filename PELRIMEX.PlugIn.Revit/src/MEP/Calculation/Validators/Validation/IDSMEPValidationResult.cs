/*
 * Holds one validation message with its result type, the ids of the elements involved and optional
 * per-segment calculation values. CreateReportMessageProxy turns this into a report message for
 * the report service. Three of the four constructors start with an empty calculation dictionary;
 * only the first takes one from the caller. HasCalcSegResult reports whether any calculation
 * values are present, and the validation class uses it to decide whether to build a report
 * segment.
 */
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PELRIMEX.MEP.Interface;


namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation
{
    public class IDSMEPValidationResult
    {
        #region Fields

        private string _sMessage;
        private ResultType _kType;
        private ArrayList _arrElementId;
        /// <summary>
        /// Segment calculation values keyed by name. HasCalcSegResult reads Count, so this must not
        /// be null.
        /// </summary>
        private Dictionary<string, string> _dictCalcSegResult;
        #endregion
        #region Properties

        public Dictionary<string, string> CalculationResult
        {
            get { return _dictCalcSegResult; }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Keeps the caller's dictionary reference instead of copying it. Passing null makes
        /// HasCalcSegResult throw when it reads Count.
        /// </summary>
        public IDSMEPValidationResult(string sMessage, ResultType kType, Dictionary<string, string> dictCalcSegResult)
        {
            _dictCalcSegResult = dictCalcSegResult;
            _sMessage = sMessage;
            _kType = kType;
            _arrElementId = new ArrayList();
        }
            
        public IDSMEPValidationResult(string sMessage, ResultType kType)
        {
            _sMessage = sMessage;
            _kType = kType;
            _arrElementId = new ArrayList();
            _dictCalcSegResult = new Dictionary<string, string>();
        }

        public IDSMEPValidationResult(string sMessage, ResultType kType, ElementId oElementId)
        {
            _sMessage = sMessage;
            _kType = kType;
            _arrElementId = new ArrayList();
            _arrElementId.Add(oElementId);
            _dictCalcSegResult = new Dictionary<string, string>();
        }

        /// <summary>
        /// Uses the caller's list as is. Every item must be an ElementId, because
        /// CreateReportMessageProxy casts each one.
        /// </summary>
        public IDSMEPValidationResult(string sMessage, ResultType kType, ArrayList arrElementId)
        {
            _sMessage=sMessage;
            _kType=kType;
            _arrElementId=arrElementId;
            _dictCalcSegResult = new Dictionary<string, string>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// True as soon as the dictionary holds at least one entry.
        /// </summary>
        public bool HasCalcSegResult()
        {
            return (_dictCalcSegResult.Count > 0);
        }

        /// <summary>
        /// The report code lists element ids separated by ", ", for example ids 12 and 34
        /// give "12, 34"; no ids give an empty code.
        /// </summary>
        public ReportMessageProxy CreateReportMessageProxy()
        {
            ReportMessageProxy reportMessage = new ReportMessageProxy();
            reportMessage.Description = _sMessage;
            // The report stores the result type as its integer value.
            reportMessage.Type = (int)_kType;

            string stringIds = "";
            int iPos = 0;

            foreach (ElementId eId in _arrElementId)
            {
                // Only the last id is written without a trailing ", ", which is why the loop keeps
                // its own position counter.
                if (_arrElementId.Count == (iPos + 1))
                    stringIds += eId.ToString();
                else
                    stringIds += eId.ToString() + ", ";

                iPos++;
            }

            reportMessage.Code = stringIds;

            return reportMessage;
        }
        #endregion
    }
}
