/*
 * Writes the text produced by an IEXPORTABLE<ParameterModel> source either to a file or into a
 * caller's string. Both paths first ask the source CanExport and, if it refuses, return false
 * without doing anything else. Any exception while producing or writing the text is caught and
 * reported as false.
 */
using System;
using System.IO;
using System.Text;
using PELRIMEX.Common.Interface.Classes;

namespace PELRIMEX.Interface.Model.FSR.Exporter
{
    public class FSRExporter
    {
        #region Variables
        /// <summary>
        /// Source that decides whether export is possible and produces the exported text; every
        /// method here delegates to it.
        /// </summary>
        private IEXPORTABLE<ParameterModel> _objExportable;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FSRExporter"/> class.
        /// </summary>
        /// <param name="objExportable">The object exportable.</param>
        public FSRExporter(IEXPORTABLE<ParameterModel> objExportable)
        {
            this._objExportable = objExportable;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Determines whether this instance can export.
        /// </summary>
        /// <returns></returns>
        public bool CanExport()
        {
            return this._objExportable.CanExport();
        }

        /// <summary>
        /// Exports the specified s full path.
        /// </summary>
        /// <param name="sFullPath">The s full path.</param>
        /// <returns></returns>
        public bool Export(string sFullPath)
        {
            bool bIsOk = false;
            if (this._objExportable.CanExport())
            {
                try
                {
                    // FileMode.Create makes a new file or truncates an existing one, and this
                    // happens before the source's Export runs, so a source that throws still
                    // leaves an empty file at the path.
                    using (StreamWriter sw = new StreamWriter(new FileStream(sFullPath, FileMode.Create, FileAccess.ReadWrite)))
                    {
                        var encoding = Encoding.UTF8;

                        // The target path is handed to the source as well as being used for the
                        // file.
                        byte[] bytes = Encoding.UTF8.GetBytes(this._objExportable.Export(sFullPath));

                        sw.Write(Encoding.UTF8.GetString(bytes));
                    }

                    bIsOk = true;
                }
                catch (Exception)
                {
                    bIsOk = false;
                }

            }
            return bIsOk;
        }

        /// <summary>
        /// Exports to string.
        /// </summary>
        /// <param name="sCSV">The s CSV.</param>
        /// <returns></returns>
        public bool ExportToString(ref string sCSV)
        {
            bool bIsOk = false;
            if (this._objExportable.CanExport())
            {
                try
                {
                     
                    var encoding = Encoding.UTF8;

                    // No file is involved here, so the source receives an empty path; sCSV is only
                    // assigned when this call succeeds and otherwise keeps the caller's value.
                    byte[] bytes = Encoding.UTF8.GetBytes(this._objExportable.Export(string.Empty));

                    sCSV = Encoding.UTF8.GetString(bytes);

                    bIsOk = true;
                }
                catch (Exception)
                {
                    bIsOk = false;
                }
            }


            return bIsOk;
        }
        #endregion
    }
}
