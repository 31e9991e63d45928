/*
 * Implements ILibraryTypicalFactory by returning a ModelLibraryTypical built from the given
 * typical info and library, so core code receives editable typicals of the interface's model type.
 */
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Typicals.LibraryTypicals;
using PELRIMEX.Core.Factories;
using PELRIMEX.Requirements;
using PELRIMEX.Common.Interface.Models;

namespace PELRIMEX.Common.Interface.Factories
{
    public class LibraryTypicalFactory : ILibraryTypicalFactory, 
        R0013, R0014
    {
        #region ILibraryTypicalFactory

        public IEDITABLE_TYPICAL CreateTypicalInstance(ILibraryTypicalInfo objInfo, ILIBRARY objLibrary)
        {
            return new ModelLibraryTypical(objInfo, objLibrary);
        }
        #endregion
    }
}
