using JaldeFen.NET.Client.NetWS;

namespace JaldeFen.NET.Client {
    /// <summary>
    /// Holds one option of a profile field. The PelriMex and name are read once, when the object is
    /// built, so later changes to the source object do not show here.
    /// </summary>
    public class OFCNETFieldOptionItem {
        private int _iFieldID;
        private int _iFieldOptionID;
        private string _sFieldOptionName;

        public OFCNETFieldOptionItem(BRAVAFENFieldOptionCultured objOption) {

            _iFieldID = objOption.Option.Field.ID;
            _iFieldOptionID = objOption.Option.ID;
            _sFieldOptionName = objOption.OptionName;
        }

        #region Drop down overrides

        /// <summary>
        /// Drop-down lists display items through ToString, so this is the text the user sees.
        /// </summary>
        public override string ToString() {
            return _sFieldOptionName;
        }

        #endregion Drop down overrides

        #region Properties
        public int FieldID {
            get { return _iFieldID; }
        }
        public int FieldOptionID {
            get { return _iFieldOptionID; }
        }
        public string FieldOptionName {
            get { return _sFieldOptionName; }
        }

        #endregion Properties
    }
}
