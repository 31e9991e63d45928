using System;
using System.Collections.Generic;
using System.Linq;

using PELRIMEX.Core.Errors;
using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// Application service for saved searches; every write checks the location first and then the
    /// name, so an unavailable location is reported even when the name is also bad.
    /// </summary>
    public class SmartSearchServices :
        R_RALMETEC2013_0017, R_RALMETEC2013_0018, R_RALMETEC2013_0019,
        R_RALMETEC2013_0020, R_RALMETEC2013_0021, R_RALMETEC2013_0022
    {
        #region fields

        ILOCATION _objLocation;      
        ISmartSearchDAO _objSmartSearchDAO;

        #endregion

        internal SmartSearchServices( ILOCATION objLocation, ISmartSearchDAO objSmartSearchDAO )
        { 
            _objLocation = objLocation;
            _objSmartSearchDAO = objSmartSearchDAO;
        }
        /// <summary>
        /// Only an upper bound of 500 characters is enforced; an empty name passes, and a null name
        /// throws a NullReferenceException rather than InvalidSmartSearchNameException.
        /// </summary>
        bool IsValidSearchName( string sName )
        {
            return sName.Length <= 500;
        }
        bool CanWriteToLocation( ILOCATION objLocation )
        {
            return objLocation.IsAvailable;
        }
        /// <summary>
        /// A new GUID string per call, so two saves of the same search under the same name still
        /// get distinct numbers.
        /// </summary>
        string GetNewSmartSearchNumber()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Saves a new ISmartSearch entity in the current location.
        /// </summary>
        /// <exception cref="PELRIMEX.Core.Errors.InvalidSmartSearchNameException">Throws when the smart search name is not valid.</exception>
        /// <exception cref="PELRIMEX.Core.Errors.InvalidLocationException">Throws when the current location is invalid.</exception>
        /// <param name="objSearch"> Search that will be saved.</param>
        /// <param name="sName"> The name of the new saved search</param>
        ///<returns>Returns a ISmartSearch entity.</returns>
        public ISmartSearch SaveNewSearch( ISearch objSearch, string sName )
        {       
            ISmartSearch objSmartSearch = null;
                                    
            if (CanWriteToLocation(_objLocation))
            {
                if (IsValidSearchName(sName))
                {
                    // The search is cloned so later edits to the caller's search do not change
                    // what was saved.
                    ISearch objNewSearchCopy = objSearch.Clone();

                    string sNumber = GetNewSmartSearchNumber();
                    objSmartSearch = ServiceManager.Current.EntitiesFactory.SmartSearchFactory.
                                        CreateSmartSearch(sNumber, sName, objNewSearchCopy, _objLocation);
                    // The DAO post happens only after both checks pass, so nothing is written when
                    // an exception is thrown.
                    _objSmartSearchDAO.Post(objSmartSearch);
                }
                else
                    throw new InvalidSmartSearchNameException();
            }
            else
                throw new InvalidLocationException();

            // Never null on return: every failing path throws before reaching this line.
            return objSmartSearch;
        }
        /// <summary>
        /// Saves an existing ISmartSearch entity in the current location.
        /// </summary>
        /// <exception cref="PELRIMEX.Core.Errors.InvalidSmartSearchNameException">Throws when the smart search name is not valid.</exception>
        /// <exception cref="PELRIMEX.Core.Errors.InvalidLocationException">Throws when the current location is invalid.</exception>
        /// <param name="objSmartSearch">The entity that represents local changes to be saved.</param>
        public void Post( ISmartSearch objSmartSearch )
        {
            if (CanWriteToLocation(_objLocation))
            {
                // Existing searches are re-checked by name here because the name may have been
                // edited since the search was created.
                if (IsValidSearchName(objSmartSearch.Name))                
                    _objSmartSearchDAO.Post( objSmartSearch );                
                else
                    throw new InvalidSmartSearchNameException();
            }
            else
                throw new InvalidLocationException();
        }
        /// <summary>
        /// Removes an existing ISmartSearch entity from the current location.
        /// </summary>
        /// <exception cref="PELRIMEX.Core.Errors.InvalidLocationException">Throws when the current location is invalid.</exception>
        /// <param name="objSavedSearch">The entity that represents smarts search to be deleted.</param>
        public void Remove(ISmartSearch objSavedSearch)
        {
            // Removal checks only location availability; the name is not validated.
            if (CanWriteToLocation(_objLocation))
            {
                _objSmartSearchDAO.Remove(objSavedSearch);
            }
            else
                throw new InvalidLocationException();
        }
        /// <summary>
        /// Loads a collection of Saved Searches stored in the current location.
        /// </summary>
        /// <param name="lstSmartSearches">As Parameter out will be a list of Entities ISmartSearch.</param>
        public void LoadSmartSearches( IList<ISmartSearch> lstSmartSearches )
        {
            // Results are added to the caller's list, so that list is both the input and the
            // output.
            _objSmartSearchDAO.LoadAll( lstSmartSearches );
        }
    }
}
