/*
 * Holds one name paired with an object value of any type, marked serializable; the name starts
 * empty and the value null until set.
 */
using System;

namespace PririNor.Collections

{
    [Serializable]
    public class GSProperty
    {
        #region Constructors

        public GSProperty()
        {
            Clear();
        }

        /// <summary>
        /// Runs Clear first and then overwrites both fields, so a null sName is stored as null, not
        /// as the empty default.
        /// </summary>
        public GSProperty(string sName, object sValue)
        {
            Clear();
            Name = sName;
            Value = sValue;
        }

        private void Clear()
        {
            _sName = "";
            _objValue = null;
        }

        #endregion

        #region Publics

        public string Name
        {
            get
            {
                return _sName;
            }
            set
            {
                _sName = value;
            }
        }

        public object Value
        {
            get
            {
                return _objValue;
            }
            set
            {
                _objValue = value;
            }
        }

        #endregion

        #region Privates
        private string _sName;
        /// <summary>
        /// May hold null, and Value returns it unchanged.
        /// </summary>
        private Object _objValue;

        #endregion
    }

}
