/*
 * Represents a product together with the option chosen at each finish position of its rule, and
 * converts that selection to and from strings. The selection is held in a fixed-length array sized
 * from the rule's group count in Initialize. Each slot holds the head of a chain of selected
 * options linked through SelectedSubOption, or null when the position is empty. The Generate and
 * ToString methods walk every slot and chain to build text from option numbers, display numbers or
 * descriptions, while the static readers rebuild such an array from text, looking options up
 * through the service factories. GetPositions lazily builds a position list from the rule; the
 * display-number readers need it for each position's group.
 */
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PELRIMEX.Core.FinishedProduct
{
    public class FinishedItem : AFinshedItemAncestor
    {
        /// <summary>
        /// Separators for the readable form built by ToString: the first follows the part number,
        /// the second goes between positions, and options inside one chain are joined with nothing.
        /// </summary>
        public const string G_S_PN_DESCRIPTION_SEPARATOR = "-";
        public const string G_S_POSITION_DESCRIPTION_SEPARATOR = "|";
        public const string G_S_FINISH_DESCRIPTION_SEPARATOR = "";

        /// <summary>
        /// Separators for the keys built by the Generate methods and split by
        /// ReadFinishesFromString. The part-number separator and the chain separator are the same
        /// string, so a key that will be parsed back must be generated without the part number.
        /// </summary>
        public const string G_S_PN_KEY_SEPARATOR = "|";
        public const string G_S_FINISH_KEY_SEPARATOR = "|";
        public const string G_S_POSITION_KEY_SEPARATOR = "@*@";

        /// <summary>
        /// Title reported when the product has no rule or reading the rule throws.
        /// </summary>
        private const string CONST_S_NO_FINISH_RULE = "(no options)";

        /// <summary>
        /// Set by SetFistSelectedOption and the Changed setter and reset by Initialize; the Read
        /// methods replace the selection without touching it.
        /// </summary>
        private bool _bChanged;
        private string _sHandle;

        private IPRODUCT _objOriginalProduct;
        /// <summary>
        /// Built on the first GetPositions call and then reused.
        /// </summary>
        private IList<FinishedOptionGroupPosition> _lstPositions;
        /// <summary>
        /// Slot i holds the chain chosen for group i of the rule; its length is set by Initialize
        /// and replaced only by the Read methods.
        /// </summary>
        private FinishedSelectedOption[] _arrSelectedOptions;

        #region Static Functions

        /// <summary>
        /// Appends one position per group of the product's rule to the caller's list and returns
        /// the rule description as the title. With no rule, or if reading the rule throws, the
        /// title becomes the no-options text. Positions appended before an exception stay in the
        /// list.
        /// </summary>
        public static void LoadRuleAndPositionInfo(FinishedItem objFinishedProd, IList<FinishedOptionGroupPosition> lstProxyPositions, out string sTitle)
        {
            IOPTION_RULE objRule = objFinishedProd.Product.Rule;
            if(objRule != null)
            {
                try
                {
                    sTitle = objRule.Description;
                    foreach(IOPTION_GROUP objGroup in objRule.Groups)
                    {
                        // Each group is wrapped by the factory as a group model and then as a
                        // position, in rule order, so list index i matches selection slot i.
                        lstProxyPositions.Add(ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreatePosition(ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreateGroup(objGroup)));
                    }
                }
                catch
                {
                    sTitle = CONST_S_NO_FINISH_RULE;
                }
            }
            else
            {
                sTitle = CONST_S_NO_FINISH_RULE;
            }
        }

        /// <summary>
        /// Same as the overload above without a title; an exception silently ends the loop and
        /// keeps the positions already added.
        /// </summary>
        public static void LoadRuleAndPositionInfo(FinishedItem objFinishedProd, IList<FinishedOptionGroupPosition> lstProxyPositions)
        {
            IOPTION_RULE objRule = objFinishedProd.Product.Rule;
            if (objRule != null)
            {
                try
                {
                    foreach (IOPTION_GROUP objGroup in objRule.Groups)
                    {
                        lstProxyPositions.Add(ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreatePosition(ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreateGroup(objGroup)));
                    }
                }
                catch {/* no rule */}
            }
        }

        #endregion

        #region Ctor

        protected FinishedItem()
        {
        }

        public FinishedItem(string sHandle, IPRODUCT objProduct)
        {
            Initialize(sHandle, objProduct);
        }

        public FinishedItem(string sHandle, IPRODUCT objProduct, string sFinishValue)
        {
            // A null finish value is treated as empty, which leaves every position unselected.
            if (string.IsNullOrEmpty(sFinishValue)) sFinishValue = string.Empty;
            
            // Initialize must run first, because the reader sizes its result from the current
            // array length.
            Initialize(sHandle, objProduct);
            
            #region load the selected options if possible
            ReadFinishesFromString(sFinishValue);
            #endregion
        }

        /// <summary>
        /// Stores the product and handle and sizes the selection array to the rule's group count.
        /// If the product has no rule, or a null in the chain throws, the item gets zero positions
        /// and every later loop does nothing.
        /// </summary>
        protected void Initialize(string sHandle, IPRODUCT objProduct)
        {
            _objOriginalProduct = objProduct;
            _sHandle = sHandle;
            int iPositionCount = 0;
            try
            {
                if(_objOriginalProduct.Rule != null)
                {
                    iPositionCount = _objOriginalProduct.Rule.Groups.Count;
                }
            }
            catch (NullReferenceException) { /* no rules */}
            _arrSelectedOptions = new FinishedSelectedOption[iPositionCount];
            _bChanged = false;
        }

        #endregion
        #region Overriden Functions

        /// <summary>
        /// Part number plus display-number selection with separators; for example, part 100 with
        /// positions [A with sub-option 1, empty, B] gives "100-A1||B".
        /// </summary>
        public override string ToString()
        {
            return ToString(true, true);
        }

        /// <summary>
        /// Without separators, the same example gives "A1B", or "100A1B" with the part number. This
        /// is the concatenated form that the character-queue reader parses.
        /// </summary>
        public string ToString(bool bIncludePartNumber, bool bUseSeparator)
        {
            if (bUseSeparator)
                return ToString(bIncludePartNumber, FinishedItem.G_S_PN_DESCRIPTION_SEPARATOR, FinishedItem.G_S_POSITION_DESCRIPTION_SEPARATOR, FinishedItem.G_S_FINISH_DESCRIPTION_SEPARATOR);
            else
                return ToString(bIncludePartNumber, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// An empty position emits only the position separator. A filled position emits each chain
        /// option's display number followed by the finish separator, then removes the last one,
        /// which removes nothing while that separator is empty.
        /// </summary>
        private string ToString(bool bIncludePartNumber, string sPNSeparator, string sPositionSeparator, string sFinishSeparator)
        {
            StringBuilder sbReturn = new StringBuilder();
            if(bIncludePartNumber)
            {
                sbReturn.Append(_objOriginalProduct.PartNumber + sPNSeparator);
            }
            for(int i = 0, iTo = _arrSelectedOptions.Length; i < iTo; i++)
            {
                ISelectedOption objSelectedOption = _arrSelectedOptions[i];
                if(objSelectedOption == null) 
                {
                    sbReturn.Append(sPositionSeparator);
                    continue;
                }
                // Walks the chain from the top-level option down through each selected sub-option.
                while(objSelectedOption != null)
                {
                    sbReturn.Append(objSelectedOption.Option.DisplayNumber);
                    sbReturn.Append(sFinishSeparator);
                    objSelectedOption = objSelectedOption.SelectedSubOption;
                }
                sbReturn.Remove(sbReturn.Length - sFinishSeparator.Length, sFinishSeparator.Length);

                // The separator after a filled position is skipped for the last slot, but an empty
                // last slot still emits one, so trailing empty positions end the text with a
                // separator.
                if(i < iTo - 1)
                    sbReturn.Append(sPositionSeparator);
            }
            return sbReturn.ToString();
        }
        #endregion

        #region Positions And Key

        /// <summary>
        /// Builds the position list once from the product's rule and seeds each position's first
        /// selected option from the array, up to the shorter of the two lengths. Later calls return
        /// the cached list as it is.
        /// </summary>
        public virtual IList<FinishedOptionGroupPosition> GetPositions()
        {
            if (_lstPositions == null)
            {
                _lstPositions = new List<FinishedOptionGroupPosition>();
                LoadRuleAndPositionInfo(this, _lstPositions);

                #region load the selected options to the group positions
                if (SelectedOptions != null)
                {
                    for (int i = 0, iTo = Math.Min(_lstPositions.Count, SelectedOptions.Length); i < iTo; i++)
                    {
                        _lstPositions[i].SetFirstSelectedOption(EditableSelectedOptions[i]);
                    }
                }
                #endregion
            }
            return _lstPositions;
        }

        /// <summary>
        /// The copy is created through the factory from the handle, the same product and the
        /// option-number key without the part number. That is the layout ReadFinishesFromString
        /// parses.
        /// </summary>
        public virtual FinishedItem Clone()
        {
            return ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreateItem(Handle, _objOriginalProduct, GenerateStringIdentifier(false));
        }

        #endregion

        #region Selected Options Related

        /// <summary>
        /// A non-null option is ignored without error unless the index is in range and every
        /// earlier position is filled. Null clears a slot with no check, so an out-of-range index
        /// throws. After a write, the item is flagged as changed and notifications are raised for
        /// every property that reads the array.
        /// </summary>
        public void SetFistSelectedOption(int iPositionIndex, FinishedSelectedOption objSelectedOption)
        {
            if (objSelectedOption != null && !CanSetFirstOption(iPositionIndex)) return;

            _arrSelectedOptions[iPositionIndex] = objSelectedOption;
            _bChanged = true;
            FirePropertyChanged("SelectedOptionsDisplayNumber");
            FirePropertyChanged("SelectedOptions");
            FirePropertyChanged("EditableSelectedOptions");
            FirePropertyChanged("Changed");
        }

        /// <summary>
        /// True only when every position has a selection and, along each chain, every option whose
        /// sub-group has options also has a sub-selection. With zero positions it returns true.
        /// </summary>
        public bool IsAllFilled()
        {
            foreach (ISelectedOption selectedOption in _arrSelectedOptions)
            {
                if (selectedOption == null) return false;
                ISelectedOption selection = selectedOption;
                while (selection != null)
                {
                    if (selection.Option != null && selection.Option.SubGroup != null && selection.Option.SubGroup.Options.Count > 0)
                    { 
                        if(selection.SelectedSubOption == null)
                            return false;
                    }
                    selection = selection.SelectedSubOption;
                }
            }
            return true;
        }

        /// <summary>
        /// Enforces filling in order: with three positions, index 2 is accepted only when slots 0
        /// and 1 are non-null. Indexes outside the array are refused.
        /// </summary>
        private bool CanSetFirstOption(int iPositionIndex)
        {
            if (iPositionIndex < 0 || iPositionIndex > _arrSelectedOptions.Length - 1) return false;
            if (iPositionIndex == 0) return true;
            for (int i = 0; i < iPositionIndex; i++)
            {
                if (_arrSelectedOptions[i] == null) return false;
            }
            return true;
        }

        #region OptionSelection Related

        /// <summary>
        /// This method will generate a string identifier in the format of <c>"PartNumber|SelectedOptions"</c> for <see cref="FinishedItem"/>.
        /// </summary>
        /// <param name="bIncludePartNumber">True if the part number should be included in the return string.</param>
        public string GenerateStringIdentifier(bool bIncludePartNumber)
        {
            StringBuilder strbuilder = new StringBuilder();
            if (bIncludePartNumber)
            {
                strbuilder.Append(_objOriginalProduct.PartNumber + FinishedItem.G_S_PN_KEY_SEPARATOR);
            }
            
            // Keys use option numbers, with "|" inside a chain and "@*@" between positions; an
            // empty slot writes just "@*@". For [A with sub-option 1, empty, B] the key is
            // "A|1@*@@*@B", which splits back into the three positions "A|1", "" and "B".
            for(int i = 0, count = _arrSelectedOptions.Length; i < count; i++)
            {
                ISelectedOption objSelectedOption = _arrSelectedOptions[i];
                if (objSelectedOption == null)
                {
                    strbuilder.Append(FinishedItem.G_S_POSITION_KEY_SEPARATOR);
                }
                else
                {
                    while (objSelectedOption != null)
                    {
                        strbuilder.Append(objSelectedOption.Option.Number);
                        strbuilder.Append(G_S_FINISH_KEY_SEPARATOR);

                        objSelectedOption = objSelectedOption.SelectedSubOption;
                    }
                    // Drops the chain separator after the last option of the chain.
                    strbuilder.Remove((strbuilder.Length) - G_S_FINISH_KEY_SEPARATOR.Length, G_S_FINISH_KEY_SEPARATOR.Length);
                        
                    if (i < count - 1)
                        strbuilder.Append(G_S_POSITION_KEY_SEPARATOR);
                }
            }
            return strbuilder.ToString();
        }

        /// <summary>
        /// This method will generate a string identifier in the format of <c>"PartNumber|SelectedOptionsDisplayNumber"</c> for <see cref="FinishedItem"/>.
        /// </summary>
        /// <param name="bIncludePartNumber">True if the part number should be included in the return string.</param>
        public string GenerateDisplayNumberIdentifier(bool bIncludePartNumber)
        {
            // Same layout as GenerateStringIdentifier but with display numbers, so parsing it back
            // needs the position groups, as DoReadFinishesFromDisplayNumbers does when given "@*@"
            // and "|".
            StringBuilder strbuilder = new StringBuilder();
            if (bIncludePartNumber)
            {
                strbuilder.Append(_objOriginalProduct.PartNumber + FinishedItem.G_S_PN_KEY_SEPARATOR);
            }
            
            for (int i = 0, count = _arrSelectedOptions.Length; i < count; i++)
            {
                ISelectedOption objSelectedOption = _arrSelectedOptions[i];
                if (objSelectedOption == null)
                {
                    strbuilder.Append(FinishedItem.G_S_POSITION_KEY_SEPARATOR);
                }
                else
                {
                    while (objSelectedOption != null)
                    {
                        strbuilder.Append(objSelectedOption.Option.DisplayNumber);
                        strbuilder.Append(G_S_FINISH_KEY_SEPARATOR);

                        objSelectedOption = objSelectedOption.SelectedSubOption;
                    }
                    strbuilder.Remove((strbuilder.Length) - G_S_FINISH_KEY_SEPARATOR.Length, G_S_FINISH_KEY_SEPARATOR.Length);

                    if (i < count - 1)
                        strbuilder.Append(G_S_POSITION_KEY_SEPARATOR);
                }
            }
            return strbuilder.ToString();
        }

        /// <summary>
        /// This method will generate a string identifier in the format of
        /// <c>"PartNumber|SelectedPositions' Option Descriptions"</c> for <see cref="FinishedItem"/>.
        /// </summary>
        /// <param name="bIncludePartNumber">True if the part number should be included in the return string.</param>
        public string GenerateDescriptionIdentifier(bool bIncludePartNumber)
        {
            // Same layout again, filled with option descriptions.
            StringBuilder strbuilder = new StringBuilder();
            if (bIncludePartNumber)
            {
                strbuilder.Append(_objOriginalProduct.PartNumber + FinishedItem.G_S_PN_KEY_SEPARATOR);
            }

            for (int i = 0, count = _arrSelectedOptions.Length; i < count; i++)
            {
                ISelectedOption objSelectedOption = _arrSelectedOptions[i];
                if (objSelectedOption == null)
                {
                    strbuilder.Append(FinishedItem.G_S_POSITION_KEY_SEPARATOR);
                }
                else
                {
                    while (objSelectedOption != null)
                    {
                        strbuilder.Append(objSelectedOption.Option.Description);
                        strbuilder.Append(G_S_FINISH_KEY_SEPARATOR);

                        objSelectedOption = objSelectedOption.SelectedSubOption;
                    }
                    strbuilder.Remove((strbuilder.Length) - G_S_FINISH_KEY_SEPARATOR.Length, G_S_FINISH_KEY_SEPARATOR.Length);

                    if (i < count - 1)
                        strbuilder.Append(G_S_POSITION_KEY_SEPARATOR);
                }
            }
            return strbuilder.ToString();
        }

        /// <summary>
        /// Reads the selected options from the given <paramref name="sFinishesPortionValue"/>, whose positions and
        /// options are split by the given separators and hold the options' display numbers.
        /// </summary>
        /// <param name="sFinishesPortionValue">The string stored in the <c>"Finishes"</c> portion.</param>
        public void ReadFinishesFromDisplayNumbers(string sFinishesPortionValue, string sPositionSeparator, string sOptionSeparator)
        {
            // GetPositions supplies each position's group, so it runs here before the array is
            // replaced.
            _arrSelectedOptions = DoReadFinishesFromDisplayNumbers(_objOriginalProduct.Library, sFinishesPortionValue, GetPositions(),
            sPositionSeparator, sOptionSeparator);
        }

        public void ReadCompleteFinishedDisplayNumber(string sCompleteDisplayNumber)
        {
            // Parses a concatenated display number with no separators; on any mismatch the whole
            // selection becomes empty.
            _arrSelectedOptions = DoReadCompleteFinishedDisplayNumber(_objOriginalProduct.Library, sCompleteDisplayNumber, GetPositions());
        }

        public void ReadCompleteFinishedDisplayNumber(string sCompleteDisplayNumber, string sOptionSeparator)
        {
            // Same, but options are split by the given separator instead of being matched
            // character by character.
            _arrSelectedOptions = DoReadCompleteFinishedDisplayNumber(_objOriginalProduct.Library, sCompleteDisplayNumber, GetPositions(), sOptionSeparator);
        }

        public void ReadFinishesFromString(string sFinishesPortionValue)
        {
            // Parses an option-number key; the current array length fixes how many positions are
            // read.
            _arrSelectedOptions = ReadFinishesFromString(_objOriginalProduct.Library, sFinishesPortionValue, _arrSelectedOptions.Length);
        }

        /// <summary>
        /// Looks an option up across the library by number. Any of these gives null: empty input,
        /// an option whose lookup found nothing (its Number stays null), or a selected option
        /// without an option.
        /// </summary>
        private static FinishedSelectedOption GetNewSelectedOption(ILIBRARY objLibrary, string sOptionNumber)
        {
            if (string.IsNullOrEmpty(sOptionNumber)) return null;

            FinishedOption objOption = ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreateOption(objLibrary, sOptionNumber);
            if (objOption.Number == null) return null;

            FinishedSelectedOption objSelectedOption = ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreateSelectedOption(objOption);
            if (objSelectedOption.Option == null) return null;

            return objSelectedOption;
        }

        /// <summary>
        /// Same checks, but the display number is resolved within the given group.
        /// </summary>
        private static FinishedSelectedOption GetNewSelectedOption(ILIBRARY objLibrary, IOPTION_GROUP objGroup, string sOptionDisplayNumber)
        {
            if (string.IsNullOrEmpty(sOptionDisplayNumber)) return null;

            FinishedOption objOption = ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreateOption(objLibrary, objGroup, sOptionDisplayNumber);
            if (objOption.Number == null) return null;

            FinishedSelectedOption objSelectedOption = ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreateSelectedOption(objOption);
            if (objSelectedOption.Option == null) return null;

            return objSelectedOption;
        }

        public static FinishedSelectedOption[] ReadFinishesFromString(ILIBRARY objLibrary, string sFinishesPortionValue, int iPositionsCount)
        {
            string[] arrPositions = sFinishesPortionValue.Split(new string[] { FinishedItem.G_S_POSITION_KEY_SEPARATOR }, StringSplitOptions.None);
            FinishedSelectedOption[] arrFinishedOption = new FinishedSelectedOption[iPositionsCount];

            for (int idx = 0; idx < arrPositions.Length; idx++)
            {
                if (idx >= arrFinishedOption.Length) break;
                string sPosition = arrPositions[idx];

                string[] arrOptions = sPosition.Split(new string[] { FinishedItem.G_S_FINISH_KEY_SEPARATOR }, StringSplitOptions.None);
                if (arrOptions.Length <= 0) continue;
                FinishedSelectedOption objSelectedOption = GetNewSelectedOption(objLibrary, arrOptions[0]);
                if (objSelectedOption == null) continue;

                FinishedSelectedOption objParentOption = objSelectedOption;
                for (int iOptionIdx = 1; iOptionIdx < arrOptions.Length; iOptionIdx++)
                {
                    string sOption = arrOptions[iOptionIdx];
                    FinishedSelectedOption objLastParentOption = objParentOption;
                    // Chain options are looked up by number across the whole library, not within
                    // the parent's sub-group.
                    objParentOption = GetNewSelectedOption(objLibrary, sOption);
                    if (objParentOption == null) break;
                    if (objLastParentOption != null)
                    {
                        objLastParentOption.SetSelectedSubOption(objParentOption);
                    }
                }
                // The slot receives the chain head; sub-options hang off it through
                // SetSelectedSubOption.
                arrFinishedOption[idx] = objSelectedOption;
            }
            return arrFinishedOption;
        }

        /// <summary>
        /// Works like ReadFinishesFromString, but with caller-chosen separators and display
        /// numbers. The first option of position i is resolved in that position's group, and each
        /// following one in the sub-group of the option before it. A null list gives an empty
        /// array; otherwise the result has one slot per position.
        /// </summary>
        public static FinishedSelectedOption[] DoReadFinishesFromDisplayNumbers(ILIBRARY objLibrary, string sFinishesPortionValue,
            IList<FinishedOptionGroupPosition> lstPositions, string sPositionSeparator, string sOptionSeparator)
        {
            if (lstPositions == null) 
                return new FinishedSelectedOption[0];
            
            string[] arrPositions = sFinishesPortionValue.Split(
                new string[] { sPositionSeparator }, StringSplitOptions.None);
            int positionsCount = lstPositions.Count;
            FinishedSelectedOption[] arrFinishedOption = new FinishedSelectedOption[positionsCount];
            for (int idx = 0; idx < arrPositions.Length; idx++)
            {
                if (idx >= arrFinishedOption.Length) break;
                string sPosition = arrPositions[idx];

                string[] arrOptions = sPosition.Split(new string[] {sOptionSeparator}, StringSplitOptions.None);
                if (arrOptions.Length <= 0) continue;
                FinishedSelectedOption objSelectedOption = GetNewSelectedOption(objLibrary, lstPositions[idx].Group, arrOptions[0]);
                if (objSelectedOption == null) continue;

                FinishedSelectedOption objParentOption = objSelectedOption;
                for (int iOptionIdx = 1; iOptionIdx < arrOptions.Length; iOptionIdx++)
                {
                    string sOption = arrOptions[iOptionIdx];
                    FinishedSelectedOption objLastParentOption = objParentOption;
                    // The lookup group comes from the previous option, so a display number is only
                    // valid relative to its parent.
                    objParentOption = GetNewSelectedOption(objLibrary, objLastParentOption.GetSubGroup(), sOption);
                    if (objParentOption == null) break;
                    if (objLastParentOption != null)
                    {
                        objLastParentOption.SetSelectedSubOption(objParentOption);
                    }
                }
                arrFinishedOption[idx] = objSelectedOption;
            }
            return arrFinishedOption;
        }

        /// <summary>
        /// Reads a separator-free string by walking positions in order and, for each one,
        /// descending through sub-groups while the chosen option has one. It is all or nothing: an
        /// unmatched code, input running out while a sub-group still needs a choice, or characters
        /// left over at the end each give an all-null array with one slot per position. Null, empty
        /// or blank input gives the same result.
        /// </summary>
        public static FinishedSelectedOption[] DoReadCompleteFinishedDisplayNumber(ILIBRARY objLibrary, string sCompleteDisplayNumber,
            IList<FinishedOptionGroupPosition> lstPositions)
        {
            if (lstPositions == null) 
                return new FinishedSelectedOption[0];
            
            int positionsCount = lstPositions.Count;

            sCompleteDisplayNumber = (sCompleteDisplayNumber ?? string.Empty).Trim();
            if (sCompleteDisplayNumber == null || sCompleteDisplayNumber.Length == 0)
                return new FinishedSelectedOption[positionsCount];

            FinishedSelectedOption[] arrFinishedOption = new FinishedSelectedOption[positionsCount];
            // Shared cursor over the trimmed input; each match consumes its characters.
            Queue<char> queOptionChars = new Queue<char>(sCompleteDisplayNumber);
            for (int idx = 0; idx < positionsCount; idx++)
            {
                IOPTION_GROUP objGroup = lstPositions[idx].Group;
                FinishedSelectedOption objSelectedOption = ReadOptionByQueueDisplayCode(objLibrary, objGroup, queOptionChars);
                if (objSelectedOption != null)
                {
                    FinishedSelectedOption objParentOption = objSelectedOption;
                    while (objParentOption != null && objParentOption.GetSubGroup() != null)
                    {
                        if (queOptionChars.Count == 0)
                            return new FinishedSelectedOption[positionsCount];

                        // Sub-options are read from a copy, which becomes the remaining input only
                        // after a successful match.
                        Queue<char> queOptionCharsBackup = new Queue<char>(queOptionChars.ToArray());

                        FinishedSelectedOption objLastParentOption = objParentOption;
                        objParentOption = ReadOptionByQueueDisplayCode(objLibrary, objLastParentOption.GetSubGroup(), queOptionCharsBackup);
                        if (objParentOption != null)
                        {
                            objLastParentOption.SetSelectedSubOption(objParentOption);
                        }
                        else
                        {
                            return new FinishedSelectedOption[positionsCount];
                        }

                        queOptionChars = queOptionCharsBackup;
                    }
                    arrFinishedOption[idx] = objSelectedOption;
                }
                else
                {
                    // A top-level code that matches nothing in the position's group discards every
                    // earlier match too.
                    return new FinishedSelectedOption[positionsCount];
                }
            }

            // Leftover characters mean the string did not fit the rule, so nothing is kept.
            if (queOptionChars.Count > 0)
                return new FinishedSelectedOption[positionsCount];

            return arrFinishedOption;
        }

        /// <summary>
        /// Same algorithm, but the queue holds separator-split tokens and each option consumes
        /// exactly one token. For example, "A.1.B" with separator "." gives A with sub-option 1 in
        /// the first position and B in the second, when the groups hold those display numbers.
        /// </summary>
        public static FinishedSelectedOption[] DoReadCompleteFinishedDisplayNumber(ILIBRARY objLibrary, string sCompleteDisplayNumber,
    IList<FinishedOptionGroupPosition> lstPositions, string sOptionSeparator)
        {
            if (lstPositions == null)
                return new FinishedSelectedOption[0];

            int positionsCount = lstPositions.Count;

            sCompleteDisplayNumber = (sCompleteDisplayNumber ?? string.Empty).Trim();
            if (sCompleteDisplayNumber == null || sCompleteDisplayNumber.Length == 0)
                return new FinishedSelectedOption[positionsCount];

            FinishedSelectedOption[] arrFinishedOption = new FinishedSelectedOption[positionsCount];
            Queue<string> queOptionChars = new Queue<string>(sCompleteDisplayNumber.Split(new string[] { sOptionSeparator }, StringSplitOptions.None));
            for (int idx = 0; idx < positionsCount; idx++)
            {
                IOPTION_GROUP objGroup = lstPositions[idx].Group;
                FinishedSelectedOption objSelectedOption = ReadOptionByQueueDisplayCode(objLibrary, objGroup, queOptionChars);
                if (objSelectedOption != null)
                {
                    FinishedSelectedOption objParentOption = objSelectedOption;
                    while (objParentOption != null && objParentOption.GetSubGroup() != null)
                    {
                        if (queOptionChars.Count == 0)
                            return new FinishedSelectedOption[positionsCount];

                        Queue<string> queOptionCharsBackup = new Queue<string>(queOptionChars.ToArray());

                        FinishedSelectedOption objLastParentOption = objParentOption;
                        objParentOption = ReadOptionByQueueDisplayCode(objLibrary, objLastParentOption.GetSubGroup(), queOptionCharsBackup);
                        if (objParentOption != null)
                        {
                            objLastParentOption.SetSelectedSubOption(objParentOption);
                        }
                        else
                        {
                            return new FinishedSelectedOption[positionsCount];
                        }

                        queOptionChars = queOptionCharsBackup;
                    }
                    arrFinishedOption[idx] = objSelectedOption;
                }
                else
                {
                    return new FinishedSelectedOption[positionsCount];
                }
            }

            if (queOptionChars.Count > 0)
                return new FinishedSelectedOption[positionsCount];

            return arrFinishedOption;
        }

        /// <summary>
        /// Shortest match first: takes one character and keeps appending the next while no option
        /// in the group has that display number; for "12B" it tries "1", then "12". Characters
        /// consumed by a failed search are not put back, and running out returns null.
        /// </summary>
        private static FinishedSelectedOption ReadOptionByQueueDisplayCode(ILIBRARY objLibrary, IOPTION_GROUP objGroup, Queue<char> queueOptionChars)
        {
            if (queueOptionChars.Count == 0) return null;

            string sOptionDisplayNumber = queueOptionChars.Dequeue().ToString();
            FinishedSelectedOption objReturn = GetNewSelectedOption(objLibrary, objGroup, sOptionDisplayNumber);
            while (objReturn == null && queueOptionChars.Count > 0)
            {
                sOptionDisplayNumber += queueOptionChars.Dequeue();
                objReturn = GetNewSelectedOption(objLibrary, objGroup, sOptionDisplayNumber);
            }
            return objReturn;
        }

        /// <summary>
        /// Takes exactly one token and trims it; a blank token gives null without a lookup.
        /// </summary>
        private static FinishedSelectedOption ReadOptionByQueueDisplayCode(ILIBRARY objLibrary, IOPTION_GROUP objGroup, Queue<string> queueOptionCodes)
        {
            if (queueOptionCodes.Count == 0) return null;
            string sOptionDisplayNumber = queueOptionCodes.Dequeue().Trim();
            if (sOptionDisplayNumber.Length == 0) return null;
            return GetNewSelectedOption(objLibrary, objGroup, sOptionDisplayNumber);
        }

        #endregion

        #endregion
        #region Properties

        public string Handle { get { return _sHandle; } }
        /// <summary>
        /// The string that can be directly stored in the <c>"Finishes"</c> portion of the .agl file.
        /// </summary>
        public string SelectedOptionsDisplayNumber { get { return ToString(false, false); } }
        /// <summary>
        /// Descriptions are joined with "|" both within a chain and between positions, so [A with
        /// sub-option a, B] gives "A|a|B" and the two levels cannot be told apart.
        /// </summary>
        public string SelectedOptionDescription
        {
            get
            {
                StringBuilder sbReturn = new StringBuilder();
                for (int i = 0, iTo = _arrSelectedOptions.Length; i < iTo; i++)
                {
                    ISelectedOption objSelectedOption = _arrSelectedOptions[i];
                    if (objSelectedOption == null)
                    {
                        sbReturn.Append("|");
                        continue;
                    }
                    while (objSelectedOption != null)
                    {
                        sbReturn.Append(objSelectedOption.Option.Description);
                        sbReturn.Append("|");
                        objSelectedOption = objSelectedOption.SelectedSubOption;
                    }
                    
                    sbReturn.Remove(sbReturn.Length - "|".Length, "|".Length);

                    if (i < iTo - 1)
                        sbReturn.Append("|");
                }
                return sbReturn.ToString();
            }
        }

        public IPRODUCT Product { get { return _objOriginalProduct; } }
        /// <summary>
        /// Both properties return the selection array itself; writes through them change this item
        /// without setting Changed or raising notifications.
        /// </summary>
        public ISelectedOption[] SelectedOptions { get { return _arrSelectedOptions; } }
        public FinishedSelectedOption[] EditableSelectedOptions { get { return _arrSelectedOptions; } }
        public bool Changed
        {
            get { return _bChanged; }
            // Raises the notification on every assignment, even when the value is unchanged.
            set
            {
                _bChanged = value;
                FirePropertyChanged("Changed");
            }
        }
        #endregion
    }
}
