/*
 * Reads typicals that ship in libraries, each call scoped to one library: one typical by number,
 * or a set loaded into the caller's list by name, main product or product.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Typicals shipped within the libraries of a location.
    /// </summary>
    public interface ILibraryTypicalDAO
    {
        IEDITABLE_TYPICAL GetTypical(ILIBRARY objLibrary, string sNumber);
        void LoadAllTypicals(IList<IEDITABLE_TYPICAL> lstTypicals, ILIBRARY objLibrary);
        void LoadTypicalsByName(IList<IEDITABLE_TYPICAL> lstTypicals, ILIBRARY objLibrary, string sSearchedName);
        void LoadTypicalsByMainProduct(IList<IEDITABLE_TYPICAL> lstTypicals, ILIBRARY objLibrary, IPRODUCT objProduct);
        void LoadTypicalsByProduct(IList<IEDITABLE_TYPICAL> lstTypicals, ILIBRARY objLibrary, IPRODUCT objProduct);
        /// <summary>
        /// Unlike every other member, takes no library argument.
        /// </summary>
        void Refresh();
    }
}
