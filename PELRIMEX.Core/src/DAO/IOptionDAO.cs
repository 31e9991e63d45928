/*
 * Reads a library's option data: single options, rules and groups by number, and lists of them
 * whole, by page, or by description and display number. It also gives counts, presence checks and
 * the last change date. Group lists can also be drawn from a rule, and limitations only from a
 * rule.
 */
using System;
using System.Collections.Generic;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Option rules, groups, options and limitations of a library.
    /// </summary>
    public interface IOptionDAO
    {
        IEDITABLE_OPTION GetOption(ILIBRARY objLibrary, string sOptionNumber);
        IEDITABLE_OPTION_RULE GetOptionRule(ILIBRARY objLibrary, string sNumber);
        IEDITABLE_OPTION_GROUP GetOptionGroup(ILIBRARY objLibrary, string sGroupNumber);
        void LoadOptionRules(IList<IEDITABLE_OPTION_RULE> lstRules, ILIBRARY objLibrary);
        /// <summary>
        /// One page of rules; pages start at zero.
        /// </summary>
        void LoadOptionRules(IList<IEDITABLE_OPTION_RULE> lstRules, ILIBRARY objLibrary, int iPage, int iMaxResultsCount);
        void LoadOptionRules(IList<IEDITABLE_OPTION_RULE> lstRules, ILIBRARY objLibrary, string sDescription);
        void LoadOptionList(IList<IEDITABLE_OPTION> lstOptions, ILIBRARY objLibrary, string sDisplayNumber, string sDescription);
        void LoadOptionList(IList<IEDITABLE_OPTION> lstOptions, ILIBRARY objLibrary);
        /// <summary>
        /// The group loaders take an ICollection, not the IList that the rule and option loaders
        /// take.
        /// </summary>
        void LoadOptionGroupList(ICollection<IEDITABLE_OPTION_GROUP> lstGroups, IOPTION_RULE objRule);
        void LoadOptionGroupList(ICollection<IEDITABLE_OPTION_GROUP> lstGroups, ILIBRARY objLibrary);
        void LoadOptionGroupListHollowed(ICollection<IEDITABLE_OPTION_GROUP> lstGroups, ILIBRARY objLibrary);
        int GetAllGroupsCount(ILIBRARY objLibrary);
        /// <summary>
        /// Each limitation points at positions in the rule's group list, which XmlOptionRule keeps
        /// in position order. The list takes read-only limitations, not editable ones.
        /// </summary>
        void LoadOptionLimitationList(IList<IOPTION_LIMITATION> lstLimitations, IOPTION_RULE objRule);
        int GetTotalChangesCount(ILIBRARY objLibrary);
        bool HasOptions(ILIBRARY objLibrary);
        bool HasOptionRules(ILIBRARY objLibrary);
        bool HasOptionGroups(ILIBRARY objLibrary);
        bool HasOptionLimitations(ILIBRARY objLibrary);
        DateTime GetOptionsLastModificationDate(ILIBRARY objLibrary);
    }
}
