/*
 * Defines a formula field and the parameter model built on two of them. FunctionField holds one
 * formula's stored text, its computed Output, its error text, the other fields it depends on, and
 * a highlight flag. ParameterModel pairs a Value formula with a ProjectValue formula, each a
 * FunctionField, and adds a name, a unit, a rule and a selection type. Formulas pass through the
 * shared CompilerContextManager: setters turn typed positions into GUID references and getters
 * turn them back. RuleStatus compares the two outputs under the rule, linked parameters fetch
 * their project value through FSRService callbacks, and highlighting marks the dependencies of one
 * formula across every parameter in the context.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.Common.Interface.Models;
using System;
using System.Collections.Generic;
using PELRIMEX.Interface.Model.FSR.FunctionCompiler;
using System.Globalization;
using System.Windows.Input;
using PELRIMEX.Interface.Services;
using PELRIMEX.Common.Interface.General.Command;

namespace PELRIMEX.Interface.Model.FSR
{
    /// <summary>
    /// A formula text plus its computed output, its error text and the other fields it depends on.
    /// </summary>
    public class FunctionField
    {
        /// <summary>
        /// Holds the stored form, in which references are a prefix plus a braced GUID rather than
        /// the position the user typed.
        /// </summary>
        private string _sFunction;
        /// <summary>
        /// Null means there is no result; RuleStatus and the WithUnit texts treat null as no value.
        /// </summary>
        private double? _dOutput;
        private string _sError;
        /// <summary>
        /// The fields this formula refers to; HighlightRelatedParameters marks each of them, and
        /// TranslateToContext empties the list.
        /// </summary>
        private List<FunctionField> _lstDependecies;
        /// <summary>
        /// Public field backing IsRelatedToFormula; highlighting code writes it directly on other
        /// parameters.
        /// </summary>
        public bool _bIsRelatedToFormula;
        public string Function
        {
            get
            {
                // A null formula reads as an empty string, so callers can apply string operations
                // without a null check; the setter still accepts null.
                if (this._sFunction == null)
                {
                    _sFunction = string.Empty;
                }

                return _sFunction;
            }
            set
            {
                this._sFunction = value;
            }
        }
        /// <summary>
        /// Has no change notification; ValueOut and ProjectValueOut write through here without
        /// raising PropertyChanged either.
        /// </summary>
        public double? Output
        {
            get { return _dOutput; }
            set { this._dOutput = value; }
        }
        public string Error
        {
            get
            {
                // Same lazy null-to-empty rule as Function, so HasError and bindings see an empty
                // string rather than null.
                if (this._sError == null)
                {
                    this._sError = string.Empty;
                }

                return this._sError;
            }
            set { this._sError = value; }
        }
        public List<FunctionField> Dependencies
        {
            get
            {
                // The setter may store null; the next read then creates a new empty list instead
                // of returning null.
                if (this._lstDependecies == null)
                {
                    this._lstDependecies = new List<FunctionField>();
                }

                return _lstDependecies;
            }
            set { _lstDependecies = value; }
        }
        /// <summary>
        /// Set by HighlightRelatedParameters and cleared by ClearAllHighlights, both of which reach
        /// other parameters' fields.
        /// </summary>
        public bool IsRelatedToFormula
        {
            get { return this._bIsRelatedToFormula; }
            set { this._bIsRelatedToFormula = value; }
        }
    }

    /// <summary>
    /// A named parameter whose Value and ProjectValue formulas are compared by Rule to give
    /// RuleStatus; changes are announced through FirePropertyChanged for the view.
    /// </summary>
    public class ParameterModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The identity that stored formulas use to refer to this parameter.
        /// </summary>
        private readonly Guid _oGuid;
        /// <summary>
        /// Normally the manager whose list holds this parameter; it assigns itself when the
        /// parameter is added, and Context creates one lazily otherwise.
        /// </summary>
        private CompilerContextManager _oContext;
        private string _sName;
        private FSRUnits _enUnit;
        private FSRRule _enRule;
        private FSRSelection _enSelectionType;
        private FunctionField _oValue;
        private FunctionField _oProjectValue;
        /// <summary>
        /// The objects linked to this parameter; CopyFrom copies the entries one by one.
        /// </summary>
        private List<object> _lstObjectId;

        public ParameterModel()
        {
            // The GUID is fixed at construction and never copied, so a clone gets a new identity,
            // and references to the source do not follow the clone.
            this._oGuid = Guid.NewGuid();
            // Both formula fields are created here and never replaced, so ValueOut,
            // ProjectValueOut and the error properties can read them without null checks.
            this._lstObjectId = new List<object>();
            this._oProjectValue = new FunctionField();
            this._oValue = new FunctionField();
            this._sName = "";
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public ParameterModel Clone()
        {
            // The new instance gets a fresh GUID from the constructor before CopyFrom fills in the
            // rest.
            ParameterModel oClone = new ParameterModel();

            oClone.CopyFrom(this);

            return oClone;
        }

        /// <summary>
        /// Copies from.
        /// </summary>
        /// <param name="objSource">The parameter to copy from.</param>
        public void CopyFrom(ParameterModel objSource)
        {
            // Clearing first makes the copy replace rather than append; the entries added are the
            // source's own object references.
            this.LstObjectIdLinked.Clear();
            foreach (var item in objSource.LstObjectIdLinked)
            {
                this.LstObjectIdLinked.Add(item);
            }

            // The clone shares the source's context but is not added to its list, so positional
            // references cannot reach it.
            this.Context = objSource.Context;
            this.Name = objSource.Name;
            // Unit is set before SelectionType, so the Unit setter's linked re-read uses this
            // instance's earlier selection type.
            this.Unit = objSource.Unit;
            this.Rule = objSource.Rule;
            this.SelectionType = objSource.SelectionType;
            // Copies through the display form: references are turned into positions and back into
            // GUIDs against the shared context.
            this.Value = objSource.Value;
            // ProjectValue is copied last, so any value the Unit setter fetched from linked
            // objects is replaced by the source's formula.
            this.ProjectValue = objSource.ProjectValue;
        }

        /// <summary>
        /// Gets the GUID.
        /// </summary>
        /// <value>
        /// The GUID.
        /// </value>
        public Guid GUID
        {
            get { return this._oGuid; }
        }

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        public CompilerContextManager Context
        {
            get
            {
                if (this._oContext == null)
                {
                    // A parameter with no context gets a private, empty one, where every numbered
                    // reference stays untranslated.
                    this._oContext = new CompilerContextManager();
                }

                return this._oContext;
            }
            // Assigning a context does not add the parameter to that context's list; SetParameters
            // and AddParameterItem do that.
            set { this._oContext = value; }
        }

        public string Name
        {
            get { return this._sName; }
            set
            {
                this._sName = value;
                this.FirePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Two decimals in the UI culture followed by the unit text, e.g. an output of 3.456 shows
        /// as "3.46" plus the unit; with no output or NaN only the unit text is shown.
        /// </summary>
        public string ValueWithUnit
        {
            get
            {
                string sOut = string.Format("{0}", this.UnitFriendly);

                if (this.ValueOut != null && !double.IsNaN(this.ValueOut.Value))
                {
                    sOut = this.ValueOut.Value.ToString("F2", CultureInfo.CurrentUICulture) + this.UnitFriendly;
                }

                return sOut;
            }
        }

        public FSRUnits Unit
        {
            get { return this._enUnit; }
            set
            {
                this._enUnit = value;

                // A linked project value depends on the unit, so changing the unit re-reads it
                // from the model before notifying.
                this.UpdateValuesIfIsLinked(); // Force get project value
                // Both WithUnit texts end in the unit text, so they are announced along with the
                // unit.
                this.FirePropertyChanged("Unit");
                this.FirePropertyChanged("ValueWithUnit");
                this.FirePropertyChanged("ProjectValueWithUnit");
                this.FirePropertyChanged("UnitFriendly");
            }
        }

        public string UnitFriendly
        {
            get
            {
                // The conversion also runs for NONE, whose result is then replaced by an empty
                // string.
                EnumResourceNameConverter converter = new EnumResourceNameConverter();
                string value = converter.Convert(this.Unit, typeof(FSRUnits), null, CultureInfo.CurrentUICulture).ToString();
                if (this.Unit == FSRUnits.NONE)
                {
                    return "";
                }
                return value;
            }
        }
        public FSRRule Rule
        {
            get { return this._enRule; }
            set
            {
                this._enRule = value;
                // RuleStatus is computed from Rule on each read, so it is announced whenever the
                // rule changes.
                this.FirePropertyChanged("Rule");
                this.FirePropertyChanged("RuleFriendly");
                this.FirePropertyChanged("RuleStatus");
            }
        }

        public string RuleFriendly
        {
            get
            {
                EnumResourceNameConverter converter = new EnumResourceNameConverter();
                string value = converter.Convert(this.Rule, typeof(FSRRule), null, CultureInfo.CurrentUICulture).ToString();
                if (this.Rule == FSRRule.NONE)
                {
                    return "";
                }
                return value;
            }
        }

        /// <summary>
        /// Nothing is stored; each read compares ProjectValueOut with ValueOut under the current
        /// rule.
        /// </summary>
        public FSRRuleStatus RuleStatus
        {
            get
            {
                switch (this._enRule)
                {
                    case FSRRule.NONE:
                        // With no rule, any computed project value counts as met.
                        if (this.ProjectValueOut == null)
                        {
                            return FSRRuleStatus.NOT_ATTENDED;
                        }
                        else
                        {
                            return FSRRuleStatus.ATTENDED;
                        }

                    case FSRRule.EQUAL:
                        // Nullable equality: two nulls count as equal, so an empty project value
                        // meets an empty required value.
                        if (this.ProjectValueOut == this.ValueOut)
                        {
                            return FSRRuleStatus.ATTENDED;
                        }

                        return FSRRuleStatus.NOT_ATTENDED;

                    case FSRRule.MAJOR:
                        // MAJOR is met when the project value is less than the required value; the
                        // MINOR branches mirror this.
                        if (this.ProjectValueOut < this.ValueOut && this.ProjectValueOut != null && this.ValueOut != null)
                        {
                            return FSRRuleStatus.ATTENDED;
                        }

                        return FSRRuleStatus.NOT_ATTENDED;

                    case FSRRule.MAJOR_OR_EQUAL:
                        // E.g. 5 against 5 meets this rule but not MAJOR; a comparison that
                        // involves a null output is false, so a missing value on either side gives
                        // NOT_ATTENDED.
                        if (this.ProjectValueOut <= this.ValueOut && this.ProjectValueOut != null && this.ValueOut != null)
                        {
                            return FSRRuleStatus.ATTENDED;
                        }

                        return FSRRuleStatus.NOT_ATTENDED;

                    case FSRRule.MINOR:
                        if (this.ProjectValueOut > this.ValueOut && this.ProjectValueOut != null && this.ValueOut != null)
                        {
                            return FSRRuleStatus.ATTENDED;
                        }

                        return FSRRuleStatus.NOT_ATTENDED;

                    case FSRRule.MINOR_OR_EQUAL:
                        if (this.ProjectValueOut >= this.ValueOut && this.ProjectValueOut != null && this.ValueOut != null)
                        {
                            return FSRRuleStatus.ATTENDED;
                        }

                        return FSRRuleStatus.NOT_ATTENDED;

                    // Rule values outside the six listed ones give the NONE status rather than met
                    // or not met.
                    default:
                        return FSRRuleStatus.NONE;
                }
            }
        }

        public string ProjectValueWithUnit
        {
            get
            {
                // Built in the same way as ValueWithUnit, but from the project output.
                string sOut = string.Format("{0}", this.UnitFriendly);

                if (this.ProjectValueOut != null && !double.IsNaN(this.ProjectValueOut.Value))
                {
                    sOut = this.ProjectValueOut.Value.ToString("F2", CultureInfo.CurrentUICulture) + this.UnitFriendly;
                }

                return sOut;
            }
        }

        public FSRSelection SelectionType
        {
            get { return this._enSelectionType; }
            set
            {
                this._enSelectionType = value;
                this.FirePropertyChanged("SelectionType");
                this.FirePropertyChanged("SelectionTypeButton");
                this.FirePropertyChanged("SelectionFriendly");
            }
        }

        public string SelectionFriendly
        {
            get
            {
                EnumResourceNameConverter converter = new EnumResourceNameConverter();
                return converter.Convert(this.SelectionType, typeof(FSRSelection), null, CultureInfo.CurrentUICulture).ToString();
            }
        }

        /// <summary>
        /// The setter replaces the list object itself, so code still holding the old list no longer
        /// sees this parameter's changes.
        /// </summary>
        public List<object> LstObjectIdLinked
        {
            get { return this._lstObjectId; }
            set { this._lstObjectId = value; }
        }

        public string ProjectValue
        {
            // Stored formulas hold GUID references; the getter shows them as 1-based positions,
            // and the setter converts them back.
            get { return this.Context.TranslateFromContext(this._oProjectValue); }
            set
            {
                // The field is edited in place and its Dependencies are emptied; no recompile
                // happens here, and Output and Error stay as they were. UpdateValuesIfIsLinked
                // calls RebuildAll right after it sets this property.
                this.Context.TranslateToContext(ref this._oProjectValue, value);
                this.FirePropertyChanged("ProjectValue");
                this.FirePropertyChanged("ProjectValueWithUnit");
                this.FirePropertyChanged("RuleStatus");
            }
        }

        public string Value
        {
            get { return this.Context.TranslateFromContext(this._oValue); }
            set
            {
                // Follows the same path as ProjectValue, and RuleStatus is announced because it
                // reads this field's output.
                this.Context.TranslateToContext(ref this._oValue, value);
                this.FirePropertyChanged("Value");
                this.FirePropertyChanged("ValueWithUnit");
                this.FirePropertyChanged("RuleStatus");
            }
        }

        public double? ValueOut
        {
            get { return this._oValue.Output; }
            // Writes straight into the field without raising PropertyChanged, so bindings on
            // ValueWithUnit and RuleStatus are not refreshed by this setter alone.
            set { this._oValue.Output = value; }
        }

        public double? ProjectValueOut
        {
            get { return this._oProjectValue.Output; }
            set { this._oProjectValue.Output = value; }
        }

        public string ProjectValueError
        {
            get { return this._oProjectValue.Error; }
            set
            {
                this._oProjectValue.Error = value;
                this.FirePropertyChanged("ProjectValueError");
                // HasError is derived from both error texts, so it is announced whenever either of
                // them changes.
                this.FirePropertyChanged("HasError");
            }
        }

        public string ValueError
        {
            get { return this._oValue.Error; }
            set
            {
                this._oValue.Error = value;
                this.FirePropertyChanged("ValueError");
                this.FirePropertyChanged("HasError");
            }
        }

        public bool HasError
        {
            get 
            {
                // True when either formula has error text; an empty string counts as no error.
                return !string.IsNullOrEmpty(this.ProjectValueError) || !string.IsNullOrEmpty(this.ValueError);
            }
        }

        public FunctionField ValueObj
        {
            get
            {
                // Returns the live field, not a copy; edits made through it skip translation and
                // notification.
                return this._oValue;
            }
        }

        public FunctionField ProjectValueObj
        {
            get
            {
                return this._oProjectValue;
            }
        }

        public bool IsValueRelatedToSelectedFormula
        {
            // Per-field highlight flags; IsRelatedToSelectedFormula is true when either flag is
            // set.
            get { return this._oValue.IsRelatedToFormula; }
        }

        public bool IsProjectValueRelatedToSelectedFormula
        {
            get { return this._oProjectValue.IsRelatedToFormula; }
        }

        public bool IsRelatedToSelectedFormula
        {
            get { return this.IsValueRelatedToSelectedFormula || this.IsProjectValueRelatedToSelectedFormula; }
        }

        public List<FunctionField> ProjectValueDependencies
        {
            get { return this._oProjectValue.Dependencies; }
            // Replaces the list inside the field; the ProjectValue setter empties whatever list is
            // there.
            set { this._oProjectValue.Dependencies = value; }
        }

        public List<FunctionField> ValueDependencies
        {
            get { return this._oValue.Dependencies; }
            set { this._oValue.Dependencies = value; }
        }

        public virtual ICommand icmdSelect
        {
            get
            {
                // A new RelayCommand is built on each read.
                return new RelayCommand(() => this.SelectValueOnScreen());
            }
        }

        public void SelectValueOnScreen()
        {
            // Records this parameter as the one to select on the main view model, then closes its
            // main dialog.
            FSRService.VmFSRMain.ObjParamModelToSelect = this;
            FSRService.VmFSRMain.DlgMain.Close();
        }

        /// <summary>
        /// Picks the FSRService callback that matches SelectionType; the callback writes the value
        /// through its out argument, and bSelectObjects is passed on unchanged.
        /// </summary>
        public double GetProjectValueByLinkedObjects(bool bSelectObjects)
        {
            // Stays 0 when no selection callback is set or the type is NONE, so a missing handler
            // reads as zero.
            double dVal = 0;
            switch (this.SelectionType)
            {
                case FSRSelection.AREA:
                    if (FSRService.OnSelectArea != null)
                    {
                        FSRService.OnSelectArea(this, bSelectObjects, out dVal);
                    }
                    break;

                case FSRSelection.DIMENSION:
                    if (FSRService.OnSelectDimension != null)
                    {
                        FSRService.OnSelectDimension(this, bSelectObjects, out dVal);
                    }
                    break;

                case FSRSelection.BIMFILTER:
                    // Unlike the other cases, this calls the handler without checking for null.
                    FSRService.OnSelectBimFilter(this, bSelectObjects, out dVal);
                    break;

                case FSRSelection.NONE:
                    break;

                default:
                    break;
            }

            return dVal;
        }

        public void UpdateValuesIfIsLinked()
        {
            // Only linked parameters are re-read; with NONE the project formula is left as typed.
            if (this.SelectionType != FSRSelection.NONE)
            {
                // The value is written with two decimals in the UI culture, so it is rounded
                // before being parsed again.
                this.ProjectValue = this.GetProjectValueByLinkedObjects(false).ToString("F2", CultureInfo.CurrentUICulture);
                // Recompiles every parameter in the context, because other formulas can refer to
                // this one by GUID.
                this.Context.RebuildAll();
            }
        }

        public double TransformUnit(double dInput)
        {
            // Outside Revit mode values pass through unchanged; inside it, values are treated as
            // feet, square feet or cubic feet and scaled, e.g. 10 ft * 0.3048 = 3.048 m.
            if (FSRService.IsRevitMode == false)
            {
                return dInput;
            }

            double dUnitOut = dInput;
            switch (this._enUnit)
            {
                case FSRUnits.MILIMETER:
                    // The area and volume factors are the length factor squared and cubed: 0.3048
                    // squared is 0.09290304 and 0.3048 cubed is 0.028316846592, so 100 square feet
                    // gives 9.290304.
                    dUnitOut = dInput * 304.8;
                    break;
                case FSRUnits.CENTIMETER:
                    dUnitOut = dInput * 30.48;
                    break;
                case FSRUnits.METER:
                    dUnitOut = dInput * 0.3048;
                    break;
                case FSRUnits.SQUARE_METER:
                    dUnitOut = dInput * 0.09290304;
                    break;
                case FSRUnits.CUBIC_METER:
                    dUnitOut = dInput * 0.028316846592;
                    break;
                case FSRUnits.KILOMETER:
                    dUnitOut = dInput * 0.0003048;
                    break;
                case FSRUnits.INCH:
                    // 12 inches to the foot, squared to 144 and cubed to 1728; the mile factor is
                    // 1 / 5280.
                    dUnitOut = dInput * 12;
                    break;
                case FSRUnits.SQUARE_INCH:
                    dUnitOut = dInput * 144;
                    break;
                case FSRUnits.CUBIC_INCH:
                    dUnitOut = dInput * 1728;
                    break;
                case FSRUnits.MILE:
                    dUnitOut = dInput * 0.000189393939;
                    break;
                // NONE, DEGREE, PERCENT and any unlisted unit return the input unchanged, because
                // dUnitOut starts as the input.
                case FSRUnits.NONE:
                    break;
                case FSRUnits.DEGREE:
                    break;
                case FSRUnits.PERCENT:
                    break;
            }

            return dUnitOut;
        }

        public void HighlightProjectValueRelated()
        {
            // Marks the fields that the project formula depends on; HighlightValueRelated does the
            // same for the value formula.
            this.HighlightRelatedParameters(this._oProjectValue.Dependencies);
        }

        public void HighlightValueRelated()
        {
            this.HighlightRelatedParameters(this._oValue.Dependencies);
        }

        /// <summary>
        /// Highlights the related parameters.
        /// </summary>
        private void HighlightRelatedParameters(List<FunctionField> lstDependency)
        {
            // Only one formula's dependencies are highlighted at a time, so every parameter
            // sharing the context is cleared first.
            this.ClearAllHighlights();

            // If neither of this parameter's formulas has text, nothing is marked after the
            // clearing.
            if (string.IsNullOrEmpty(this._oValue.Function) && string.IsNullOrEmpty(this._oProjectValue.Function))
            {
                return;
            }

            foreach (var item in lstDependency)
            {
                // These are usually fields of other parameters, which is why the notification
                // below goes to every parameter.
                item.IsRelatedToFormula = true;
            }

            this.FireHighlightPropertyChanged();
        }

        /// <summary>
        /// Fires the highlight property changed.
        /// </summary>
        private void FireHighlightPropertyChanged()
        {
            // Notifies every parameter, because the flags that changed belong to other parameters'
            // fields.
            foreach (ParameterModel item in this.Context.ParameterItems)
            {
                // Both flags are announced for each parameter, whether or not its own flags
                // changed.
                item.FirePropertyChanged("IsValueRelatedToSelectedFormula");
                item.FirePropertyChanged("IsProjectValueRelatedToSelectedFormula");
            }
        }

        /// <summary>
        /// Clears all highlights.
        /// </summary>
        public void ClearAllHighlights()
        {
            // Only parameters in the context's list are cleared; a parameter that shares the
            // context without being in that list keeps its flags.
            foreach (ParameterModel item in this.Context.ParameterItems)
            {
                item._oValue.IsRelatedToFormula = false;
                item._oProjectValue.IsRelatedToFormula = false;
            }
        }
    }
}
