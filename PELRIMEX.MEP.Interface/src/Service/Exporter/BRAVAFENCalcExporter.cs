/*
 * Wraps an exportable format and writes its output to a path, turning any exception into a false
 * result. When the format reports AutoSave, it writes the file itself and the returned text is
 * discarded. Otherwise the returned text is written here through a UTF-8 StreamWriter.
 */
using System;
using System.Text;
using PELRIMEX.Common.Interface.Classes;
using System.IO;
using PELRIMEX.MEP.Interface.Service.Exporter;

namespace PELRIMEX.MEP.Interface.Service.Exporter
{
    public class BRAVAFENCalcExporter
    {
        private IEXPORTABLE<BRAVAFENCalcSegment> _objExportable;
        public BRAVAFENCalcExporter(IEXPORTABLE<BRAVAFENCalcSegment> objExportable)
        {
            this._objExportable = objExportable;
        }

        public bool CanExport()
        {
            return this._objExportable.CanExport();
        }

        public bool Export(string sFullPath)
        {
            bool bSuccess = false;

            if (this._objExportable.CanExport())
            {
                try
                {
                    if (this._objExportable.AutoSave)
                    {
                        this._objExportable.Export(sFullPath);
                        bSuccess = true;
                    }
                    else
                    {
                        // FileMode.Create overwrites any existing file at the path.
                        using (StreamWriter output = new StreamWriter(new FileStream(sFullPath, FileMode.Create, FileAccess.ReadWrite)))
                        {
                            byte[] bytes = Encoding.UTF8.GetBytes(this._objExportable.Export(sFullPath));
                            output.Write(Encoding.UTF8.GetString(bytes));
                        }
                        bSuccess = true;
                    }
                }
                catch (Exception)
                {
                    // Errors from the format or from the file system end here, and the caller sees
                    // only false.
                    bSuccess = false;
                }
            }

            return bSuccess;
        }

        public string Filter
        {
            // Passed through so the save dialog can use it.
            get { return _objExportable.Filter; }
        }
    }
}
