/*
 * Holds one line's descriptive data, its supplier and its list of styles, with identity fixed by
 * GUID alone. Two instances with equal GUID strings are Equal and hash alike, and StyleProxy
 * relies on this when it folds its parent line into its own equality and hash. SortLineByName
 * orders lines by Name for list sorting. Setters store values directly; PropertyChanged is raised
 * only through FirePropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface
{
    public class LineProxy : INotifyPropertyChanged
    {
        private SupplierProxy _objSupplier;
        private string _sName;
        private string _sDescription;
        private string _sGUID;
        private string _sVersion;
        private string _sVersionDate;
        private int _nGroupCategory;
        private int _iID;
        private bool _bIsXMLBased;
        private string _sXMLPath;
        private int _iSysType;
        private List<StyleProxy> _lstStyles;

        public LineProxy()
        {
            InitializeValues();
        }

        /// <summary>
        /// Gives a starting value to every field except Description, which stays null. ID and
        /// GroupCategory start at -1, IsXMLBased starts true, and Styles starts as an empty list
        /// owned by this instance.
        /// </summary>
        private void InitializeValues()
        {
            Supplier = new SupplierProxy();
            Name = string.Empty;
            GUID = string.Empty;
            Version = string.Empty;
            VersionDate = string.Empty;
            GroupCategory = -1;
            ID = -1;
            IsXMLBased = true;
            XMLPath = string.Empty;
            SysType = 0;
            Styles = new List<StyleProxy>();
        }

        public SupplierProxy Supplier
        {
            get { return _objSupplier; }
            set { _objSupplier = value; }
        }

        public string Name
        {
            get { return _sName; }
            set { _sName = value; }
        }

        public string Description
        {
            get { return _sDescription; }
            set { _sDescription = value; }
        }

        public string GUID
        {
            get { return _sGUID; }
            set { _sGUID = value; }
        }

        public string Version
        {
            get { return _sVersion; }
            set { _sVersion = value; }
        }

        public string VersionDate
        {
            get { return _sVersionDate; }
            set { _sVersionDate = value; }
        }

        public int GroupCategory
        {
            get { return _nGroupCategory; }
            set { _nGroupCategory = value; }
        }

        public int ID
        {
            get { return _iID; }
            set { _iID = value; }
        }

        public bool IsXMLBased
        {
            get { return _bIsXMLBased; }
            set { _bIsXMLBased = value; }
        }

        public string XMLPath
        {
            get { return _sXMLPath; }
            set { _sXMLPath = value; }
        }

        public int SysType
        {
            get { return _iSysType; }
            set { _iSysType = value; }
        }

        public List<StyleProxy> Styles
        {
            get { return _lstStyles; }
            set { _lstStyles = value; }
        }

        /// <summary>
        /// Any argument that is not a LineProxy, including null, goes to object.Equals, which
        /// compares by reference and so returns false. Otherwise only the GUID strings are
        /// compared, ordinally and case-sensitively; Name, Version and the other fields play no
        /// part.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is LineProxy))
                return base.Equals(obj);

            if (GUID.Equals((obj as LineProxy).GUID))
                return true;

            return false;
        }

        /// <summary>
        /// Hashes the GUID, so two lines that are Equal hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return GUID != null ? GUID.GetHashCode() : 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class SortLineByName :
        IComparer<LineProxy>
    {

        #region IComparer<LineProxy> Members

        /// <summary>
        /// string.CompareTo compares by the current culture, so "apple" sorts before "Banana", an
        /// order that an ordinal comparison would reverse; passing an instance to
        /// List&lt;LineProxy&gt;.Sort orders lines by Name.
        /// </summary>
        public int Compare(LineProxy x, LineProxy y)
        {
            return x.Name.CompareTo(y.Name);
        }

        #endregion
    }
}
