/*
 * Builds an editable typical from its info and the library that holds it.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Factories
{
    public interface ILibraryTypicalFactory
    {
        IEDITABLE_TYPICAL CreateTypicalInstance(ILibraryTypicalInfo objInfo, ILIBRARY objLibrary);
    }
}
