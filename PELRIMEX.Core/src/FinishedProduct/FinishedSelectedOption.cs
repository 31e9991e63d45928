using System;

using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.FinishedProduct
{
    /// <summary>
    /// One link in a selection chain: an option plus the selection made in its sub-group, if any.
    /// </summary>
    public class FinishedSelectedOption : ISelectedOption
    {
        private FinishedOption _objOptionModel;
        private FinishedSelectedOption _objSelectedSubOption;

        /// <summary>
        /// initializes this selected option
        /// </summary>
        /// <param name="objOptionModel"></param>
        public FinishedSelectedOption(FinishedOption objOptionModel)
        {
            _objOptionModel = objOptionModel;
        }

        /// <summary>
        /// sets the selected sub option
        /// </summary>
        /// <param name="objSelectedSubOption">sub option selection</param>
        /// <returns></returns>
        public void SetSelectedSubOption(FinishedSelectedOption objSelectedSubOption)
        {
            _objSelectedSubOption = objSelectedSubOption;
        }

        /// <summary>
        /// retrieves the selected suboption
        /// </summary>
        /// <returns></returns>
        public FinishedSelectedOption GetSelectedSubOption()
        {
            return _objSelectedSubOption;
        }

        /// <summary>
        /// comparator of the two objects
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A null or foreign object ends in a NullReferenceException, which is caught and
            // treated as not equal.
            FinishedSelectedOption objSelectedOption = obj as FinishedSelectedOption;

            try
            {
                // Chains are equal when every level has the same option number, ignoring case, and
                // both chains end at the same depth.
                if (!_objOptionModel.Number.Equals(objSelectedOption._objOptionModel.Number, StringComparison.InvariantCultureIgnoreCase))
                    return false;

                if (_objSelectedSubOption == null && objSelectedOption._objSelectedSubOption == null)
                    return true;
                if (_objSelectedSubOption != null && objSelectedOption._objSelectedSubOption != null)
                    return _objSelectedSubOption.Equals(objSelectedOption._objSelectedSubOption);

                return false;
            }
            catch (NullReferenceException)
            {
            }

            return false;
        }

        /// <summary>
        /// Hashes the option numbers of the chain, ignoring case, to match Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            if (_objOptionModel != null && _objOptionModel.Number != null)
                hash = StringComparer.InvariantCultureIgnoreCase.GetHashCode(_objOptionModel.Number);
            if (_objSelectedSubOption != null)
                hash = unchecked(hash * 31 + _objSelectedSubOption.GetHashCode());
            return hash;
        }

        /// <summary>
        /// to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// option used in this selected option
        /// </summary>
        public FinishedOption OptionModel
        {
            get { return _objOptionModel; }
        }

        /// <summary>
        /// the sub-selected option
        /// </summary>
        public FinishedSelectedOption SelectedSubOptionModel
        {
            get { return _objSelectedSubOption; }
        }

        #region ISelectedOption Methods / Attributes

        public IOPTION_GROUP GetSubGroup()
        {
            if (_objOptionModel != null)
                return _objOptionModel.SubGroup;
            return null;
        }

        public IOPTION Option
        {
            get { return _objOptionModel; }
        }

        public ISelectedOption SelectedSubOption
        {
            get { return _objSelectedSubOption; }
        }

        #endregion ISelectedOption Methods / Attributes
    }
}
