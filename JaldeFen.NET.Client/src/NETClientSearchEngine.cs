/*
 * Runs a user search on the service for one session and text, and keeps the results. Each
 * constructor creates its own client and starts with an empty list. startSearch performs the call,
 * and GetResultSearchNow hands back the list itself, not a copy.
 */
using System;
using System.Collections.Generic;
using JaldeFen.NET.Client.NetWS;
using JaldeFen.NET.Client.Controllers;

namespace JaldeFen.NET.Client {
    internal class NETClientSearchEngine {
        private string _sTextSearching;

        private MelnoNiaSoapClient _objWSNet;

        private List<BRAVAFENUserSearchResultItem> _lstObjResult;
        private String _sServiceKey;
        private String _sSessionKey;


        public NETClientSearchEngine(string sSessionKey) {
            this._sTextSearching = string.Empty;
            this._objWSNet = DefaultServiceConnector.GetDefaultClient();
            _sServiceKey = NETClientController.G_S_SERVICE_KEY;
            _sSessionKey = sSessionKey;
            _lstObjResult = new List<BRAVAFENUserSearchResultItem>();
        }
        public NETClientSearchEngine(string sSessionKey, string sText) {
            this._sTextSearching = sText;
            this._objWSNet = DefaultServiceConnector.GetDefaultClient();
            _sServiceKey = NETClientController.G_S_SERVICE_KEY;
            _sSessionKey = sSessionKey;
            _lstObjResult = new List<BRAVAFENUserSearchResultItem>();
        }

        /// <summary>
        /// Virtual, so a subclass can change what starting a search does.
        /// </summary>
        internal virtual void startSearch() {
            Search();
        }

        internal List<BRAVAFENUserSearchResultItem> GetResultSearchNow() {
            return this._lstObjResult;
        }

        private void Search() {
            // Results are appended, so calling startSearch again adds a second batch after the
            // first rather than replacing it.
            this._lstObjResult.AddRange(this._objWSNet.PerformUserSearchResult(_sServiceKey, _sSessionKey, this._sTextSearching));
        }
    }
}
