/*
 * Caches user-field definitions and their options from the web service for one culture.
 * ChangeCulture, also run by the constructor, empties both caches and eagerly reloads every field
 * for the culture's name. Options are fetched only when the indexer is first asked for a field ID,
 * and are then kept until the culture changes, so later lookups make no service call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JaldeFen.NET.Client
{
    internal class NETFieldsManager
    {
        #region Member Variables
        private Dictionary<int, NetWS.BRAVAFENFieldCultured> _mapFieldsByID;
        private Dictionary<int, List<NetWS.BRAVAFENFieldOptionCultured>> _mapOptionsByFieldID;
        
        private string _sCulture;
        #endregion

        #region Constructors
        public NETFieldsManager(CultureInfo objCulture)
        {
            ChangeCulture(objCulture);
        }
        #endregion

        #region Public functions
        public NetWS.BRAVAFENFieldCultured GetFieldByID(int iFieldID)
        {
            // Covers only fields loaded for the current culture; an unknown ID throws
            // KeyNotFoundException.
            return _mapFieldsByID[iFieldID];
        }
        /// <summary>
        /// Calls the service on every call and copies the returned array into a new list; caching
        /// is done by the indexer.
        /// </summary>
        private List<NetWS.BRAVAFENFieldOptionCultured> GetOptions(int iFieldID)
        {
            List<NetWS.BRAVAFENFieldOptionCultured> listOptions = new List<NetWS.BRAVAFENFieldOptionCultured>();
            NetWS.MelnoNiaSoapClient objService = Controllers.DefaultServiceConnector.GetDefaultClient();
            NetWS.BRAVAFENFieldOptionCultured[] arrOptions = objService.GetUserFieldOptions("YOUR_SERVICE_AUTH_KEY", iFieldID, _sCulture);
            foreach (NetWS.BRAVAFENFieldOptionCultured objOption in arrOptions)
            {
                listOptions.Add(objOption);
            }
            return listOptions;
        }
        public void ChangeCulture(CultureInfo objCulture)
        {
            try
            {
                // On the first call from the constructor both maps are still null, so Clear throws
                // and the catch creates them; later calls just empty them.
                _mapOptionsByFieldID.Clear();
                _mapFieldsByID.Clear();
            }
            catch (NullReferenceException)
            {
                _mapOptionsByFieldID = new Dictionary<int, List<NetWS.BRAVAFENFieldOptionCultured>>();
                _mapFieldsByID = new Dictionary<int, NetWS.BRAVAFENFieldCultured>();
            }
            // The culture's name, such as "fr-FR", is the culture argument sent to the service.
            _sCulture = objCulture.Name;
            LoadFieldListCultured();
        }
        private void LoadFieldListCultured()
        {
            _mapFieldsByID.Clear();
            NetWS.MelnoNiaSoapClient objService = Controllers.DefaultServiceConnector.GetDefaultClient();
            NetWS.BRAVAFENFieldCultured[] arrFieldList = objService.GetUserFields("YOUR_SERVICE_AUTH_KEY", _sCulture);
            foreach (NetWS.BRAVAFENFieldCultured objFieldData in arrFieldList)
            {
                // Dictionary.Add throws ArgumentException if the service returns two fields with
                // the same ID.
                _mapFieldsByID.Add(objFieldData.Field.ID, objFieldData);
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// A missing key is detected through KeyNotFoundException, which triggers a fetch whose
        /// list is stored; later calls for that ID return the same list instance, so changes a
        /// caller makes to it stay in the cache.
        /// </summary>
        public List<NetWS.BRAVAFENFieldOptionCultured> this[int iFieldID]
        {
            get
            {
                List<NetWS.BRAVAFENFieldOptionCultured> listOptions;
                try
                {
                    return _mapOptionsByFieldID[iFieldID];
                }
                catch (KeyNotFoundException)
                {
                    listOptions = GetOptions(iFieldID);
                    _mapOptionsByFieldID[iFieldID] = listOptions;
                    return listOptions;
                }
            }
        }
        public ICollection<NetWS.BRAVAFENFieldCultured> Fields
        {
            // Dictionary.Values is a live view, so it reflects a later culture change without
            // being fetched again.
            get { return _mapFieldsByID.Values; }
        }
        #endregion
    }
}
