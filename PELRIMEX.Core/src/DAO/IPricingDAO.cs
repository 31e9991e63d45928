using System.Collections.Generic;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Price zones and product and option prices of a library.
    /// </summary>
    public interface IPricingDAO
    {
        /// <summary>
        /// Null when the library has no prices stored.
        /// </summary>
        ILIBRARY_PRICES_INFO GetPricesInfo(ILIBRARY objLibrary);
        void LoadPriceZones(IList<IEDITABLE_PRICE_ZONE> lstPriceZones, ILIBRARY objLibrary);
        void LoadOptionPrices(IList<IEDITABLE_OPTION_PRICE> lstPrices, ILIBRARY objLibrary, IOPTION_GROUP objGroup, IOPTION objOption);
        void LoadProductPrices(IList<IEDITABLE_PRODUCT_PRICE> lstPrices, ILIBRARY objLibrary, IPRODUCT objProduct);
        void LoadOptionPriceList(IList<IEDITABLE_OPTION_PRICE> lstPrices, ILIBRARY objLibrary);
        void LoadProductPriceList(IList<IEDITABLE_PRODUCT_PRICE> lstPrices, ILIBRARY objLibrary);
        IPRODUCT_PRICE GetProductPrice(ILIBRARY objLibrary, IPRODUCT objProduct, IPRICE_ZONE objZone);
        IOPTION_PRICE GetOptionPrice(ILIBRARY objLibrary, IOPTION_GROUP objGroup, IOPTION objOption, IPRICE_ZONE objZone);
    }
}
