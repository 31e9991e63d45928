/*
 * Watches one local typical group: CanChangeName can turn down a new name, NameChanged gets the
 * old name, and the Error calls get the refused name.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Observers
{
    public interface ILocalTypicalGroupObserver
    {
        bool CanChangeName(ALocalTypicalGroup objGroup, string sNewName);
        void NameChanged(ALocalTypicalGroup objGroup, string sOldName);
        void ErrorGroupNameAlreadyExists(ALocalTypicalGroup objGroup, string sName);
        void ErrorInvalidGroupNewName(ALocalTypicalGroup objGroup, string sName);
    }
}
