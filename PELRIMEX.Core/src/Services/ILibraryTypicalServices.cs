/*
 * Finds library typicals for a product, either as the main product or as any product, and adds
 * them to the caller's list. It also loads a typical's classifications and finds one typical by
 * its three numbers.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    public interface ILibraryTypicalServices
    {
        void SearchTypicalsByMainProduct(IList<ITypical> lstTypicals, IPRODUCT objProduct);
        void SearchTypicalsByProduct(IList<ITypical> lstTypicals, IPRODUCT objProduct);
        void LoadTypicalClassifications(IList<IPRODUCT_CLASSIFICATION> lstClassifications, ILIBRARY_TYPICAL objTypical);
        ILIBRARY_TYPICAL GetTypical(string sNumber, string sLibraryNumber, string sAuthorNumber);
    }
}
