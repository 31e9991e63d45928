/*
 * Turns a GSList into a DataTable by reflection: the public properties of the first element's
 * runtime type define the columns, CreateColumns builds one column per property, and FillData adds
 * one row per element. Properties of a type in _systemTypes keep that type; enum properties become
 * string columns holding the member name; any other property becomes an Int32 column filled with
 * the ID of the GSAItem it returns. Exceptions are caught per property, so a failing property has
 * no column or leaves its cell as DBNull, and the conversion carries on.
 */
using System;
using System.Data;
using System.Reflection;

namespace PririNor.Collections
{
	/// <summary>
	/// Coverts the collection to DataTable
	/// </summary>
    public class GSCollectionConverter
    {
        /// <summary>
        /// Full type names in upper case, matched exactly by IsSystemType, so a type such as
        /// Nullable&lt;Int32&gt; does not count as a system type.
        /// </summary>
        private static string[] _systemTypes = new string[] {   "SYSTEM.BYTE", "SYSTEM.CHAR", "SYSTEM.DECIMAL", "SYSTEM.DOUBLE", 
                                                                "SYSTEM.INT16", "SYSTEM.INT32", "SYSTEM.INT64", "SYSTEM.SBYTE", 
                                                                "SYSTEM.SINGLE", "SYSTEM.UINT16", "SYSTEM.UINT32", "SYSTEM.UINT64",
                                                                "SYSTEM.DATETIME", "SYSTEM.STRING", "SYSTEM.BOOLEAN"};

		
		/// <summary>
		/// Convert the collection to DataTable
		/// </summary>
		/// <param name="objList">Given collection</param>
		/// <returns>Converted DataTable</returns>
        public static DataTable ConvertToDataTable(GSList objList)
        {
            // An empty list gives a new DataTable with no columns and no name, because there is no
            // element to take the type from.
            if (objList.Count != 0)
            {
                // Every row is filled with these properties, so all elements are expected to share
                // the first element's type.
                PropertyInfo[] properties = objList.GetElementType().GetProperties();
 
                DataTable dt = CreateDataTable(properties, null);
                dt.TableName = objList.GetElementType().Name;
  
                for(int i = 0; i < objList.Count; i++)
                {
                    object o = objList[i];
                    FillData(properties, dt, string.Empty, o);
                }
                return dt;
            }
 
            return new DataTable();
        }
 
        private static DataTable CreateDataTable(
                              PropertyInfo[] properties, object source)
        {
            DataTable dt = new DataTable();
            CreateColumns(properties, dt, string.Empty, source);
            return dt;
        }
 
        private static void CreateColumns(PropertyInfo[] properties, 
                           DataTable dt, string expandedName, object source)
        {
            DataColumn dc = null;
            foreach (PropertyInfo pi in properties)
            {
				try
				{
					if (IsSystemType(pi.PropertyType.ToString()) || pi.PropertyType.IsEnum)
					{
						dc = new DataColumn();
						dc.ColumnName = expandedName + pi.Name;
						if (pi.PropertyType.IsEnum)
						{
							dc.DataType = Type.GetType("System.String");
						}
						else
						{
							dc.DataType = pi.PropertyType;
						}
						dt.Columns.Add(dc);
					}
					else
					{
						// Properties that are neither system types nor enums hold a GSAItem, and
						// FillData stores its ID here.
						dc = new DataColumn();
						dc.ColumnName = expandedName + pi.Name;
						dc.DataType = Type.GetType("System.Int32");
						dt.Columns.Add(dc);
					}
				}
				catch (Exception e)
				{
					// The exception is swallowed, so this property gets no column and the loop
					// goes on.
					e.Message.ToString();
				}
            }
        }
 
        private static void FillData(PropertyInfo[] properties, 
                            DataTable dt, string expandedName, object source)
        {
            DataRow dr = null;
            dr = dt.NewRow();
            foreach (PropertyInfo pi in properties)
            {
				try
				{
					// Enums are not in _systemTypes, so they reach the else branch and are handled
					// before the GSAItem cast.
					if (IsSystemType(pi.PropertyType.ToString()))
					{
						dr[expandedName + pi.Name] = pi.GetGetMethod().Invoke(source, null);
					}
					else
					{
						if (pi.PropertyType.IsEnum)
						{
							int x = 0;
							object y;
							y = pi.GetValue(source, null);
							// Names and values are walked in the same order, with x as the shared
							// index: for enum {A = 0, B = 5} holding B, the second value matches
							// and z[1] = "B" is stored.
							string[] z = Enum.GetNames(y.GetType());
							foreach (object w in Enum.GetValues(y.GetType()))
							{
								if (w.ToString() == y.ToString())
									dr[expandedName + pi.Name] = z[x];
								x++;
							}
							// Skips the GSAItem path below, which would fail the cast for an enum.
							continue;
						}
						// A property value that is not a GSAItem fails the cast, and a null item
						// throws on .ID; both are caught and the cell stays DBNull.
						GSAItem item = (GSAItem)pi.GetGetMethod().Invoke(source, null);
						dr[expandedName + pi.Name] = item.ID;
					}
				}
				catch (Exception e)
				{
					e.Message.ToString();
				}
            }
 
            if(dr != null)
            {
                dt.Rows.Add(dr);
            }
        }
 
        private static bool IsSystemType(string type)
        {
            // Upper-casing lets "System.Int32" match "SYSTEM.INT32".
            string compareValue = type.ToUpper();
            foreach(string s in _systemTypes)
            {
                if(compareValue == s) return true;
            }
            return false;
        }
	}
}
