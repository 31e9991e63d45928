// Stand-in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices): a drawing database and the host's registry root.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Database
    {
        public event EventHandler<DatabaseIOEventArgs> DwgFileOpened;

        /// <summary>
        /// File last read into this database.
        /// </summary>
        public string Filename { get; private set; }

        /// <summary>
        /// Reads a drawing file into this database and raises DwgFileOpened (the stand-in keeps no drawing content).
        /// </summary>
        public void ReadDwgFile(string fileName)
        {
            Filename = fileName;
            EventHandler<DatabaseIOEventArgs> handler = DwgFileOpened;
            if (handler != null)
            {
                handler(this, new DatabaseIOEventArgs(fileName));
            }
        }
    }

    public class DatabaseIOEventArgs : EventArgs
    {
        public DatabaseIOEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    public class HostApplicationServices
    {
        private static HostApplicationServices _objCurrent = new HostApplicationServices();

        public static HostApplicationServices Current
        {
            get { return _objCurrent; }
            set { _objCurrent = value; }
        }

        /// <summary>
        /// HKLM key of the running AutoCAD product (AutoCAD 2015, English, by default); the host may point it elsewhere.
        /// </summary>
        public string MachineRegistryProductRootKey { get; set; } = @"SOFTWARE\Autodesk\AutoCAD\R20.0\ACAD-E001:409";
    }
}
