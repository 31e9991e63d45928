/*
 * Reads product and option prices from a pricing DAO, lists pricing-enabled libraries whose price
 * metadata needs updating, and downloads price metadata into the current location. The
 * priced-with-options path starts from the product's base price in a zone and walks each selected
 * option chain, adding each option's fixed or percentage price to a running total. Both methods
 * that update metadata throw UnauthorizedAccessException when the location's Access is Read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Utils;

namespace PELRIMEX.Core.Services
{
    public class PricingServices
    {
        #region private fields

        /// <summary>
        /// Location whose Access is checked and into which metadata is downloaded.
        /// </summary>
        ILOCATION _objLocation;
        ILibraryDAO _objLibraryDAO;
        /// <summary>
        /// Source of every price, price zone and prices-info lookup.
        /// </summary>
        IPricingDAO _objDAO;

        #endregion

        #region public methods
        /// <summary>
        /// Returns a collection that represents all available pricing metadata updates
        /// </summary>
        ///<exception cref="System.UnauthorizedAccessException">Thrown when location is read-only</exception>
        /// <returns></returns>
        public ICollection<ILIBRARY> GetAvailablePricesMetadataUpdates()
        {
            // R08-8 b – user wants to get price file updates
            // R08-8 d- verify if want to make pricing update for all Licensed authors
            if (_objLocation.Access == LocationAccess.Read)
                throw new UnauthorizedAccessException("Can't download to a read only Location");

            // Walks all authors, then each author's libraries, considering only libraries with
            // IsPricingON.
            List<IEDITABLE_AUTHOR> lstAllAuthors = new List<IEDITABLE_AUTHOR>();
            _objLibraryDAO.LoadAuthors(lstAllAuthors);

            ICollection<ILIBRARY> lstAvailableUpdates = new List<ILIBRARY>();
            foreach (IEDITABLE_AUTHOR objAuthor in lstAllAuthors)            
            { 
                List<IEDITABLE_LIBRARY> lstLibraries = new List<IEDITABLE_LIBRARY>();
                _objLibraryDAO.LoadLibraries(lstLibraries, objAuthor);

                foreach(IEDITABLE_LIBRARY objLibrary in lstLibraries.Where(objInstalledLibrary => objInstalledLibrary.IsPricingON))
                { 
                    // A library is listed when it has no stored price info, or when
                    // DateTimeUtils.IsNewerOrSameDateTime returns false for the stored
                    // MetadataDateUTC against the library's PricesMetadataDateUTC.
                    ILIBRARY_PRICES_INFO objPriceInfo = _objDAO.GetPricesInfo(objLibrary);
                    if (objPriceInfo != null)
                    {
                        if (!DateTimeUtils.IsNewerOrSameDateTime(objPriceInfo.MetadataDateUTC, objLibrary.PricesMetadataDateUTC))
                            lstAvailableUpdates.Add( objLibrary );
                    }
                    else                    
                        lstAvailableUpdates.Add( objLibrary );                    
                    
                }
            }

            // Empty when no pricing-enabled library qualifies.
            return lstAvailableUpdates;
        }        
        /// <summary>
        /// Obtains all price zones for a given library
        /// </summary>
        /// <param name="lstPriceZones">The output list of price zones</param>
        /// <param name="objLibrary">The library from which to extract the price zones</param>
        public void LoadPriceZones( IList<IEDITABLE_PRICE_ZONE> lstPriceZones, ILIBRARY objLibrary )
        {
            _objDAO.LoadPriceZones( lstPriceZones, objLibrary );
        }
        public void LoadOptionPrices(IList<IEDITABLE_OPTION_PRICE> lstPrices, ILIBRARY objLibrary, IOPTION_GROUP objGroup, IOPTION objOption)
        {
            _objDAO.LoadOptionPrices( lstPrices, objLibrary, objGroup, objOption );
        }
        public void LoadProductPrices( IList<IEDITABLE_PRODUCT_PRICE> lstPrices, ILIBRARY objLibrary, IPRODUCT objProduct)
        {
            _objDAO.LoadProductPrices(lstPrices, objLibrary, objProduct);
        }
        public void LoadAllOptionPrices(IList<IEDITABLE_OPTION_PRICE> lstPrices, ILIBRARY objLibrary)
        {
            _objDAO.LoadOptionPriceList(lstPrices, objLibrary);
        }
        public void LoadAllProductPrices( IList<IEDITABLE_PRODUCT_PRICE> lstPrices, ILIBRARY objLibrary )
        {
            _objDAO.LoadProductPriceList(lstPrices, objLibrary);
        }

        /// <summary>
        /// Returns 0 when the DAO has no price record for the product in the zone.
        /// </summary>
        public double GetProductPrice( IPRODUCT objProduct, IPRICE_ZONE objZone )
        {
            IPRODUCT_PRICE objPriceInfo = _objDAO.GetProductPrice( objProduct.Library, objProduct, objZone );
            if (objPriceInfo != null)
                return objPriceInfo.Price;
            else
                return 0;
        }
        /// <summary>
        /// The i-th selected option is priced in the i-th group of the product's rule, so the list
        /// must not be longer than Rule.Groups.
        /// </summary>
        public double GetProductPrice( IPRODUCT objProduct, IPRICE_ZONE objZone, IList<ISelectedOption> lstSelectedOptions )
        {
            double dProductPrice = GetProductPrice( objProduct, objZone );
            for(int i = 0;i<lstSelectedOptions.Count;i++)
            {
                ISelectedOption objSelectedOption = lstSelectedOptions[i];                

                IOPTION_GROUP objGroup = objProduct.Rule.Groups[i];
                // Follows the chain of sub-options; after each step the group becomes the selected
                // option's sub-group, which is where its sub-option is priced.
                for (ISelectedOption objCurrentSelectedOption = objSelectedOption; objCurrentSelectedOption != null; objCurrentSelectedOption = objCurrentSelectedOption.SelectedSubOption)
                {
                    // Percentages apply to the running total: base 100, an option of +10 and a 5
                    // percent sub-option give 110, then 110 + 5.5 = 115.5.
                    dProductPrice = this.CalculateProductAndOptionPrice( dProductPrice, objProduct.Library, objGroup, objCurrentSelectedOption.Option, objZone );
                    objGroup = objCurrentSelectedOption.GetSubGroup();
                }
            }
            return dProductPrice;
        }
        /// <summary>
        /// Adds one option's price to dProductPrice: a fixed price is added as is, a percentage
        /// adds that share of dProductPrice, and a missing price record leaves it unchanged.
        /// </summary>
        double CalculateProductAndOptionPrice( double dProductPrice, ILIBRARY objLibrary, IOPTION_GROUP objGroup, IOPTION objOption, IPRICE_ZONE objZone )
        {
            double dFinalPrice = dProductPrice;
            IOPTION_PRICE objOptionPriceInfo = this.GetOptionPriceInfo( objLibrary, objGroup, objOption, objZone );
            if (objOptionPriceInfo == null)
                return dFinalPrice;
            else
            {
                if (!objOptionPriceInfo.IsPercentage)
                    return dFinalPrice = dFinalPrice + objOptionPriceInfo.Price;
                else
                    return dFinalPrice = dFinalPrice + ((dProductPrice * objOptionPriceInfo.Price) / 100);
            }
        }
        /// <summary>
        /// Returns 0 when there is no price record, the same as a zero price.
        /// </summary>
        public double GetOptionPrice( ILIBRARY objLibrary, IOPTION_GROUP objGroup, IOPTION objOption, IPRICE_ZONE objZone )
        {
            IOPTION_PRICE objOptionPriceInfo = GetOptionPriceInfo( objLibrary, objGroup, objOption, objZone );
            if (objOptionPriceInfo != null)
                return objOptionPriceInfo.Price;
            else
                return 0;
        }
        /// <summary>
        /// Returns false when there is no price record.
        /// </summary>
        public bool GetIsPercentageOptionPrice( ILIBRARY objLibrary, IOPTION_GROUP objGroup, IOPTION objOption, IPRICE_ZONE objZone )
        {
            IOPTION_PRICE objOptionPriceInfo = GetOptionPriceInfo( objLibrary, objGroup, objOption, objZone );
            if (objOptionPriceInfo != null)
                return objOptionPriceInfo.IsPercentage;
            else
                return false;
        }
        /// <summary>
        /// The single DAO lookup behind the option methods above; each of them queries the DAO
        /// again.
        /// </summary>
        public IOPTION_PRICE GetOptionPriceInfo( ILIBRARY objLibrary, IOPTION_GROUP objGroup, IOPTION objOption, IPRICE_ZONE objZone )
        {
            return _objDAO.GetOptionPrice(objLibrary, objGroup, objOption, objZone);
        }

        public bool DownloadPricingMetadata(
            string sAuthorNumber,
            string sLibraryNumber,
            ILibraryPriceMetadataDownloader objDownloader )                        
        {
            // R08-8 b – user wants to get price file updates
            if (_objLocation.Access == LocationAccess.Read)
                throw new UnauthorizedAccessException("Can't download to a read only Location");

            // Target folder is the location's extended path for the author and library under the
            // prices name.
            string sExtendedPath = ServiceManager.GetCurrentLocationLibraryExtendedPath( _objLocation, sAuthorNumber, sLibraryNumber, "prices" );
            // The result is the downloader's own success flag.
            if (!objDownloader.DownloadExtendedMetadata(_objLocation, sAuthorNumber, sLibraryNumber, sExtendedPath))
                return false;            

            return true;
        }
        #endregion

        #region constructor
        /// <summary>
        /// Internal, so only code in this assembly can create the service.
        /// </summary>
        internal PricingServices( ILOCATION objLocation, ILibraryDAO objLibraryDAO, IPricingDAO objDAO )
        {
            _objLocation = objLocation;
            _objLibraryDAO = objLibraryDAO;
            _objDAO = objDAO;
        }       
        #endregion

    }
}
