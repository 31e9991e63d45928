/*
 * Lists what an owner supplies to an option-rule control: current limitations, change notice by
 * position index, error display, and apply enabling.
 */
using PELRIMEX.Core.Entities;
using System.Collections.Generic;

namespace PELRIMEX.Interface.UserControls
{
    public interface IOptionRuleControlOwner
    {
        IList<IOPTION_LIMITATION> GetCurrentLimitations();

        void SetChanges(int iChangedPositionIndex);

        bool HasGlobalErrors();

        void HideErrorMessage();

        void ShowErrorMessage();

        void EnableApply();
    }
}
