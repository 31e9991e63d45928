/*
 * Compares two objects by a named property read through reflection, and GSDataList.Sort passes it
 * to ArrayList.Sort. A null value sorts before any non-null value, and two nulls are equal.
 */
using System;
using PririNor.Collections;
using System.Collections;
using System.Reflection;

namespace PririNor.Collections
{

    [Serializable]
    class GSDataCompare : IComparer 
    {
        private string _sPropertyName;

        public GSDataCompare(string sPropertyName)
        {
            _sPropertyName = sPropertyName;
        }


        #region IComparer Members

        public int Compare(object objObject1, object objObject2)
        {
            object objData1;
            object objData2;
            // The property is looked up on each object's own runtime type, so both objects need a
            // property with this name.
            objData1 = objObject1.GetType().GetProperty(_sPropertyName).GetValue(objObject1, null);
            objData2 = objObject2.GetType().GetProperty(_sPropertyName).GetValue(objObject2, null);

            if (objData1 != null && objData2 == null)
            {
                return 1;
            }
            else if (objData1 == null && objData2 != null)
            {
                return -1;
            }
            else if (objData1 == null && objData2 == null)
            {
                return 0;
            }
            else
            {
                // The first value must implement IComparable and accept the second value's type.
                return ((IComparable)objData1).CompareTo(objData2);
            }
        }

        #endregion
    }
}
