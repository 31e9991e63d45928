/*
 * Holds descriptive data for one supplier and its product lines as a bindable object. The
 * constructor gives every field a non-null default: empty strings, ID -1, a resource path for the
 * image and an empty line list. Change notification goes through FirePropertyChanged, which raises
 * PropertyChanged for a given property name.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface
{
    public class SupplierProxy : INotifyPropertyChanged
    {
        private string _sName;
        private string _sImage;
        private string _sCategory;
        private string _sGUID;
        private string _sDBXModuleName;
        private string _sDBXModuleVersion;
        private string _sDBXModuleVersionDate;
        private string _sDBXModulePlatformMinVersion;
        private int _iID;
        private List<LineProxy> _lstLines;

        public SupplierProxy()
        {
            this.InitializeValues();
        }

        private void InitializeValues()
        {
            this._sName = string.Empty;
            // A relative pack URI that points at an image resource compiled into the interface
            // assembly; it stays the image until another path is assigned.
            this._sImage = "/PELRIMEX.MEP.Interface;component/Images/logo_branca.png";
            this._sCategory = string.Empty;
            this._sGUID = string.Empty;
            this._sDBXModuleName = string.Empty;
            this._sDBXModuleVersion = string.Empty;
            this._sDBXModuleVersionDate = string.Empty;
            this._sDBXModulePlatformMinVersion = string.Empty;
            // -1 is the default until an ID is assigned.
            this._iID = -1;
            this.Lines = new List<LineProxy>();
        }

        public string Name
        {
            get
            {
                return _sName;
            }
            set
            {
                this._sName = value;
            }
        }

        public string Image
        {
            get
            {
                return _sImage;
            }
            set
            {
                this._sImage = value;
            }
        }

        public string GUID
        {
            get
            {
                return this._sGUID;
            }
            set
            {
                this._sGUID = value;
            }
        }

        public string Category
        {
            get { return _sCategory; }
            set { _sCategory = value; }
        }

        public string DBXModuleName
        {
            get
            {
                return this._sDBXModuleName;
            }
            set
            {
                this._sDBXModuleName = value;
            }
        }

        public string DBXModuleVersion
        {
            get
            {
                return this._sDBXModuleVersion;
            }
            set
            {
                this._sDBXModuleVersion = value;
            }
        }

        public string DBXModuleVersionDate
        {
            get
            {
                return this._sDBXModuleVersionDate;
            }
            set
            {
                this._sDBXModuleVersionDate = value;
            }
        }

        public string DBXModulePlatformMinVersion
        {
            get
            {
                return this._sDBXModulePlatformMinVersion;
            }
            set
            {
                this._sDBXModulePlatformMinVersion = value;
            }
        }

        public int ID
        {
            get { return this._iID; }
            set { this._iID = value; }
        }

        public List<LineProxy> Lines
        {
            get { return this._lstLines; }
            // The setter stores the reference as given, so the caller's list is shared and null is
            // accepted.
            set { _lstLines = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Protected virtual, so derived types can raise or extend notification; it does nothing
        /// when no handler is attached.
        /// </summary>
        protected virtual void FirePropertyChanged(string propertyName)
        {
            // The null check skips raising the event when it has no subscribers.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
