/*
 * Turns comma-separated schedule text into a DataTable of string columns, using the first
 * non-empty line as column names and each later line as one row, and keeps the schedule name next
 * to it.
 */
using System;
using System.Data;

namespace PELRIMEX.PlugIn.Revit.Utils
{
    #region Scheduler Data Parser

    /// <summary>
    /// Extended to keep Family/Type information about the schedule
    /// </summary>
    public class ScheduleDataParser
    {
        private static char[] _sLineBreaks = new char[] { '\r', '\n' };
        private static char[] _sComma = new char[] { ',' };
        private string _sName;
        private DataTable _objTable;

        public string Name
        {
            get { return _sName; }
        }

        public DataTable Table
        {
            get { return _objTable; }
        }

        public ScheduleDataParser(string sScheduleName, string sCSV)
        {
            if (_sName == null)
            {
                _sName = sScheduleName;
            }

            // Splitting on both characters with RemoveEmptyEntries means a CRLF line ending yields
            // no blank rows.
            string[] sRows = sCSV.Split(_sLineBreaks, StringSplitOptions.RemoveEmptyEntries);
            foreach (string sRow in sRows)
            {
                // A plain split with no quote handling: a value that contains a comma becomes two
                // fields.
                string[] sColumns = sRow.Split(_sComma);
                if (_objTable == null)
                {
                    _objTable = new DataTable();
                    foreach (string sColumn in sColumns)
                    {
                        DataColumn objColumn = new DataColumn();
                        objColumn.DataType = typeof(string);
                        // Header text becomes the column name, so a repeated header makes
                        // Columns.Add throw.
                        objColumn.ColumnName = sColumn;
                        _objTable.Columns.Add(objColumn);
                    }
                    // Load mode suspends notifications, index upkeep and constraint checks until
                    // EndLoadData.
                    _objTable.BeginLoadData();
                }
                else
                {
                    // Passing true accepts each row at once, so loaded rows are Unchanged rather
                    // than Added.
                    _objTable.LoadDataRow(sColumns, true);
                }
            }
            _objTable.EndLoadData();
        }

    }

    #endregion
}
