/*
 * Represents one style of a line as a list of PropertyProxy entries plus a reference back to its
 * parent LineProxy. Most flags and the nominal diameter are read from those entries by ID on each
 * get, matched case-insensitively under the current culture. Changing the list therefore changes
 * what the flags report. Equality and hashing combine Name with the parent line, whose identity is
 * its GUID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PELRIMEX.MEP.Interface
{
    public class StyleProxy : INotifyPropertyChanged
    {
        private string _sName;
        private LineProxy _objParent;
        private bool _isSelected;
        private bool _isChanged;
        private List<PropertyProxy> _lstProperties;
        private bool _bHasPipe;
        private bool _bHasFitting;
        private bool _bHasEquipment;
        private bool _bHasFlexible;
        private bool _bAutoPipe;
        private bool _bAutoElbow;
        private bool _bAutoElbow45;
        private bool _bAutoSleeve;

        /// <summary>
        /// Constructor which sets internal properties.
        /// </summary>
        /// <param name="objParent">LineProxy</param>
        public StyleProxy(LineProxy objParent)
        {
            // InitializeValues runs first and the parent is assigned after it. Properties starts
            // as an empty list and IsChanged starts true.
            InitializeValues();
            _objParent = objParent;
        }

        private void InitializeValues()
        {
            _sName = string.Empty;
            Properties = new List<PropertyProxy>();
            _isSelected = false;
            _isChanged = true;
            HasPipe = false;
            HasFitting = false;
            HasEquipment = false;
            HasFlexible = false;
            _bAutoPipe = false;
            _bAutoElbow = false;
            _bAutoElbow45 = false;
            _bAutoSleeve = false;
        }

        public string Name
        {
            get { return _sName; }
            set { _sName = value; }
        }

        public List<PropertyProxy> Properties
        {
            get { return _lstProperties; }
            set { _lstProperties = value; }
        }

        public LineProxy Parent
        {
            get { return _objParent; }
            set { _objParent = value; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public bool IsChanged
        {
            get { return _isChanged; }
            set { _isChanged = value; }
        }

        /// <summary>
        /// A property with the ID "hasPipe" takes precedence, and the flag is true only when its
        /// Value is "1". Without such a property, the getter falls back to the value last assigned
        /// through the setter, which InitializeValues sets to false.
        /// </summary>
        public bool HasPipe
        {
            get
            {
                int iIndex = Properties.FindIndex(x => x.ID.Equals("hasPipe", StringComparison.CurrentCultureIgnoreCase));
                if (iIndex != -1 && Properties.Count > iIndex)
                {
                    return Properties[iIndex].Value.Equals("1", StringComparison.CurrentCultureIgnoreCase);
                }
                return _bHasPipe;
            }
            set { _bHasPipe = value; }
        }

        public bool HasFitting
        {
            get
            {
                int iIndex = Properties.FindIndex(x => x.ID.Equals("hasFitting", StringComparison.CurrentCultureIgnoreCase));
                if (iIndex != -1 && Properties.Count > iIndex)
                {
                    return Properties[iIndex].Value.Equals("1", StringComparison.CurrentCultureIgnoreCase);
                }
                return _bHasFitting;
            }
            set { _bHasFitting = value; }
        }

        public bool HasEquipment
        {
            get
            {
                int iIndex = Properties.FindIndex(x => x.ID.Equals("hasEquipment", StringComparison.CurrentCultureIgnoreCase));
                if (iIndex != -1 && Properties.Count > iIndex)
                {
                    return Properties[iIndex].Value.Equals("1", StringComparison.CurrentCultureIgnoreCase);
                }
                return _bHasEquipment;
            }
            set { _bHasEquipment = value; }
        }

        /// <summary>
        /// Follows the same pattern as HasPipe with the ID "hasFlexible", but compares Value to "1"
        /// by ordinal equality.
        /// </summary>
        public bool HasFlexible
        {
            get
            {
                int iIndex = Properties.FindIndex(x => x.ID.Equals("hasFlexible", StringComparison.CurrentCultureIgnoreCase));
                if (iIndex != -1 && Properties.Count > iIndex)
                {
                    return Properties[iIndex].Value == "1";
                }
                return _bHasFlexible;
            }
            set { _bHasFlexible = value; }
        }

        /// <summary>
        /// True whenever an "auto_Pipe" property exists with a non-empty Value, so a Value of "0"
        /// still counts as true. With no such property, or with an empty Value, it is false; the
        /// result comes from Properties alone.
        /// </summary>
        public bool AutoPipe
        {
            get 
            { 
                return !string.IsNullOrEmpty(GetPropValueByID("auto_Pipe")); 
            }
            set { _bAutoPipe = value; }
        }

        public bool AutoElbow
        {
            get
            {
                return !string.IsNullOrEmpty(GetPropValueByID("auto_Elbow"));
            }
            set { _bAutoElbow = value; }
        }

        public bool AutoElbow45
        {
            get
            {
                return !string.IsNullOrEmpty(GetPropValueByID("auto_Elbow45"));
            }
            set { _bAutoElbow45 = value; }
        }

        public bool AutoSleeve
        {
            get
            {
                return !string.IsNullOrEmpty(GetPropValueByID("auto_Sleeve"));
            }
            set { _bAutoSleeve = value; }
        }

        /// <summary>
        /// Gives the display mask of the "nominal_Diameter" property as chosen by GetPropMaskByID,
        /// or null when the style has no such property.
        /// </summary>
        public string NominalDiameter
        {
            get
            {
                return GetPropMaskByID("nominal_Diameter");
            }
        }

        /// <summary>
        /// Removes all properties of the current style
        /// </summary>
        public void RemoveAllProperties()
        {
            // Once the list is cleared, the Has* getters fall back to their stored flags, every
            // Auto* getter returns false and NominalDiameter returns null.
            Properties.Clear();
        }

        /// <summary>
        /// Get a property value by providing the ID
        /// </summary>
        /// <param name="sID">The ID of the property that shall be rerurned</param>
        /// <returns>The Values of the searched property of 'Null'</returns>
        public string GetPropValueByID(string sID)
        {
            // Find returns the first match, so with duplicate IDs only the earliest entry counts.
            // A null result reads as false in the Auto* getters, as an empty Value does.
            PropertyProxy objPropertyProxy =
                Properties.Find(element => element.ID.Equals(sID, StringComparison.CurrentCultureIgnoreCase));
            if (objPropertyProxy != null)
            {
                return objPropertyProxy.Value;
            }
            return null;
        }

        /// <summary>
        /// Get a property mask by providing the ID
        /// </summary>
        /// <param name="sID">The ID of the property that shall be rerurned</param>
        /// <returns>The Masks of the searched property of 'Null'</returns>
        public string GetPropMaskByID(string sID)
        {
            PropertyProxy objPropertyProxy =
                Properties.Find(element => element.ID.Equals(sID, StringComparison.CurrentCultureIgnoreCase));
            if (objPropertyProxy != null)
            {
                // Masks is indexed by the position of Value within Values, so Masks has to run
                // parallel to Values. With Values {"50","63"}, Masks {"DN50","DN63"} and Value
                // "63", Index is 1 and "DN63" is returned. When that position lies past the end of
                // Masks, the raw Value is returned instead.
                if (objPropertyProxy.Masks.Count > objPropertyProxy.Index)
                {
                    return objPropertyProxy.Masks.ElementAt(objPropertyProxy.Index);
                }
                return objPropertyProxy.Value;
            }
            return null;
        }

        /// <summary>
        /// Returns the index of the specified property
        /// </summary>
        /// <param name="sID">The ID of the property that shall be rerurned</param>
        /// <returns>The found index or '-1'</returns>
        public int GetPropertyIndexByID(string sID)
        {
            // Gives the position of the first case-insensitive ID match; the index holds only
            // until Properties is changed.
            return Properties.FindIndex(element => element.ID.Equals(sID, StringComparison.CurrentCultureIgnoreCase));
        }

        public override bool Equals(object obj)
        {
            if (!(obj is StyleProxy))
                return base.Equals(obj);

            // Two styles are equal when their names match ordinally and their parents are Equal
            // under the GUID comparison of LineProxy. Styles with the same name on lines with
            // different GUIDs therefore stay distinct.
            if (Name.Equals((obj as StyleProxy).Name) && Parent.Equals((obj as StyleProxy).Parent))
                return true;

            return false;
        }

        /// <summary>
        /// Hashes the name and the parent line, so hash-based lookups follow Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // The parent contributes through LineProxy.GetHashCode, which hashes its GUID. A
            // style's hash therefore changes if its Name or its parent's GUID changes while it
            // sits in a hash set. unchecked keeps the multiply by 397 wrapping on overflow.
            unchecked
            {
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ (Parent != null ? Parent.GetHashCode() : 0);
            }
        }

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
