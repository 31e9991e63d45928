/*
 * Holds one named property: an ID, a current Value, a list of allowed Values with parallel display
 * Masks, and a category. Identity is the pair of ID and Value. Copy builds an instance with its
 * own lists and string copies. StyleProxy searches its properties by ID and uses Index to pick the
 * Mask that matches the current Value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PELRIMEX.MEP.Interface
{
    public class PropertyProxy : INotifyPropertyChanged
    {
        private string _sID;
        private string _sName;
        private string _sCategory;
        private string _sValue;
        private int _iIndex;
        private List<string> _lstValues;
        private List<string> _lstMasks;
        private bool _bIsOnlySuggested;
        private string _sOrder;

        /// <summary>
        /// Every string starts empty.
        /// </summary>
        public PropertyProxy() { InitializeValues(); }

        /// <summary>
        /// Index starts at -1 and both lists start empty; IsOnlySuggested keeps its default of
        /// false.
        /// </summary>
        private void InitializeValues()
        {
            ID = string.Empty;
            Name = string.Empty;
            Category = string.Empty;
            Value = string.Empty;
            Order = string.Empty;
            Index = -1;
            Values = new List<string>();
            Masks = new List<string>();
        }

        public string ID
        {
            get { return _sID; }
            set { _sID = value; }
        }

        public string Name
        {
            get { return _sName; }
            set { _sName = value; }
        }

        public string Category
        {
            get { return _sCategory; }
            set { _sCategory = value; }
        }

        public string Value
        {
            get { return _sValue; }
            set { _sValue = value; }
        }
        /// <summary>
        /// The getter computes the result from Value and Values on each read, by ordinal equality:
        /// with Values {"50","63"} and Value "63" it gives 1, and a Value that is not in the list
        /// gives -1.
        /// </summary>
        public int Index
        {
            get { return Values.IndexOf(Value); }
            set { _iIndex = value; }
        }

        public List<string> Values
        {
            get { return _lstValues; }
            set { _lstValues = value; }
        }

        public List<string> Masks
        {
            get { return _lstMasks; }
            set { _lstMasks = value; }
        }

        public bool IsOnlySuggested
        {
            get { return _bIsOnlySuggested; }
            set { _bIsOnlySuggested = value; }
        }

        public string Order
        {
            get { return _sOrder; }
            set { _sOrder = value; }
        }

        /// <summary>
        /// Arguments that are not a PropertyProxy, including null, are compared by reference. Two
        /// proxies are equal when both ID and Value match ordinally, while Name and the lists are
        /// ignored, so the same property set to different values is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is PropertyProxy))
                return base.Equals(obj);

            if (ID.Equals((obj as PropertyProxy).ID) && Value.Equals((obj as PropertyProxy).Value))
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            // Mixes the same two hashes that Equals compares, and unchecked keeps the multiply
            // wrapping even in a checked build. With an ID hash of 3 and a Value hash of 5, 3 *
            // 397 = 1191, and 1191 XOR 5 = 1186.
            unchecked
            {
                return ((ID != null ? ID.GetHashCode() : 0) * 397) ^ (Value != null ? Value.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// Copies the specified object and returns the true deep copy
        /// </summary>
        /// <param name="orig">The PropertyProxy to copy</param>
        /// <returns>Returns the copied PropertyProxy</returns>
        public static PropertyProxy Copy(PropertyProxy orig)
        {
            // The new instance starts with empty strings and empty lists, and none of the
            // original's PropertyChanged subscribers carry over.
            PropertyProxy objPropertyProxy = new PropertyProxy();

            // ID, Name and Value must be non-null here, because string.Copy throws on null;
            // Category and Order are guarded.
            objPropertyProxy.ID = string.Copy(orig.ID);
            objPropertyProxy.Name = string.Copy(orig.Name);
            objPropertyProxy.Category = orig.Category != null ? string.Copy(orig.Category) : null;
            objPropertyProxy.Value = string.Copy(orig.Value);
            objPropertyProxy.Index = orig.Index;
            objPropertyProxy.IsOnlySuggested = orig.IsOnlySuggested;
            objPropertyProxy.Order = orig.Order != null ? string.Copy(orig.Order) : null;

            objPropertyProxy.Values.Clear();
            // Each string is copied into the copy's own list, so adding or removing values on the
            // copy leaves the Values and Masks of orig untouched.
            foreach (string sValue in orig.Values)
            {
                objPropertyProxy.Values.Add(string.Copy(sValue));
            }

            objPropertyProxy.Masks.Clear();
            foreach (string sValue in orig.Masks)
            {
                objPropertyProxy.Masks.Add(string.Copy(sValue));
            }
          
            return objPropertyProxy;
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
}
