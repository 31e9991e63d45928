/*
 * Exposes a user's name, e-mail, ID and country, plus the state and city of one address, by
 * reading straight through to the two service objects given at construction. Values are read on
 * each access, so later changes to those objects show here.
 */
using JaldeFen.NET.Client.NetWS;

namespace JaldeFen.NET.Client {
    public class DXCommResult {
        private BRAVAFEN_USER _objUser;
        private BRAVAFEN_USER_ADDRESS _objUserAddress;

        /// <summary>
        /// Both references stay null, so every property read on this instance throws
        /// NullReferenceException.
        /// </summary>
        internal DXCommResult() {
            _objUser = null;
            _objUserAddress = null;
        }


        internal DXCommResult(BRAVAFEN_USER objUser, BRAVAFEN_USER_ADDRESS objUserAddress) {
            _objUser = objUser;
            _objUserAddress = objUserAddress;
        }

        public string Name {
            get {
                return _objUser.Name;
            }
        }
        public string Email {
            get {
                return _objUser.Email;
            }
        }
        public string CoutryName {
            get {
                return _objUser.Country.Name;
            }
        }
        public string StateName {
            get {
                return _objUserAddress.StateName;
            }
        }
        public string CityName {
            get {
                return _objUserAddress.CityName;
            }
        }

        public int IDUser {
            get { return _objUser.ID; }
        }
    }

}
