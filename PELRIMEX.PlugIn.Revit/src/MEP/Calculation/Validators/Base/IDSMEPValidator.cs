/*
 * Abstract composite validator whose Validate passes the same arguments, in list order, to each
 * child validator held in _lstValidationResult. Subclasses fill that list in their constructors.
 */
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation;

namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Base
{
    public abstract class IDSMEPValidator
    {
        #region Protected Attributes

        /// <summary>
        /// Holds child validators, not results. An empty list makes Validate a no-op.
        /// </summary>
        protected List<IDSMEPValidator> _lstValidationResult;
        #endregion
        #region Constructors

        public IDSMEPValidator()
        {
            _lstValidationResult = new List<IDSMEPValidator>();
        }

        #endregion

        #region Public Methods

        public virtual void Validate(ExternalCommandData revit, IDSMEPValidation MEPValidation, Hashtable system, ElementId elementIDStart)
        {
            foreach (IDSMEPValidator oValidator in _lstValidationResult)
            {
                oValidator.Validate(revit, MEPValidation, system, elementIDStart);
            }
        }

        #endregion

    }
}
