/*
 * Writes a client's finished activity periods as JSON files in a source folder, reads them back,
 * and manages a backup subfolder, a tick file and a lock file. SaveClient builds its JSON text by
 * hand from the GetJson overloads, while ticks go through JavaScriptSerializer. Subclasses supply
 * the key of the activity array and extra attributes for each activity. CreateBackUp moves client
 * files into the backup folder; each is then returned with RecoverBackUp or deleted with
 * CleanBackUp, and any still there when an instance is constructed are moved back.
 */
using OblaDex.Core.Model;
using OblaDex.Core.XmlDAO.Interface;
using PELRIMEX.Core.Utils.IOLongPaths;
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;

namespace OblaDex.Core.XmlDAO
{
    public abstract partial class AJsonDAOClient : IFileDAOClient
    {
        #region Private Const & Members

        /// <summary>
        /// Subfolder of the source path that holds client files between CreateBackUp and
        /// RecoverBackUp or CleanBackUp.
        /// </summary>
        private const string CONST_BACKUP_PATH = "bkp";
        private const string CONST_S_FOLDER_LOCK_FILE = "OblaDex.chk";
        private const string CONST_S_DEFAULT_FILE_EXTENSION = ".json";
        private const string CONST_S_FILE_SEARCH_PATTERN = "*.json";
        /// <summary>
        /// Its extension does not match the *.json pattern, so client loading and the backup moves
        /// never touch the tick file.
        /// </summary>
        private const string CONST_S_TICK_FILE = "tick.tck";
        /// <summary>
        /// These punctuation constants are protected so subclass overrides of SaveActivityParameter
        /// build text the same way.
        /// </summary>
        protected const string CONST_S_JSON_OBJETO_OPEN = "{";
        protected const string CONST_S_JSON_OBJETO_CLOSE = "}";
        protected const string CONST_S_JSON_ARRAY_OPEN = "[";
        protected const string CONST_S_JSON_ARRAY_CLOSE = "]";
        protected const string CONST_S_JSON_ATTR_REF = "\"";
        protected const string CONST_S_JSON_ATTR_SEPARATOR = ",";
        protected const string CONST_S_JSON_ATTR_VALUE = ":";
        private const string CONST_S_PERIODS_TAG = "Periods";
        private const string CONST_S_CLIENT_TAG = "objClient";
        private const string CONST_S_CLIENT_ATTR_NAME = "ClientName";
        private const string CONST_S_ACTIVITY_ATTR_NUMBER = "Number";
        private const string CONST_S_ACTIVITY_ATTR_FILENAME = "FileName";
        private const string CONST_S_ACTIVITY_ATTR_ACTIVITY_TYPE = "ActivityType";
        private const string CONST_S_SESSION_ATTR_START_DATE = "StartDate";
        private const string CONST_S_SESSION_ATTR_END_DATE = "EndDate";

        private string _sSourcePath;
        private string _sBackUpPath;
        /// <summary>
        /// Open handle that holds the lock file; null whenever no lock is held.
        /// </summary>
        private FileStream _objUsingLockFile;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the source and backup folders when absent, so later calls can assume both exist.
        /// </summary>
        public AJsonDAOClient(string sSourcePath)
        {
            _sSourcePath = sSourcePath;
            if (!ZlpIOHelper.DirectoryExists(_sSourcePath))
            {
                ZlpIOHelper.CreateDirectory(_sSourcePath);
            }

            _sBackUpPath = Path.Combine(_sSourcePath, CONST_BACKUP_PATH);
            if (!ZlpIOHelper.DirectoryExists(_sBackUpPath))
            {
                ZlpIOHelper.CreateDirectory(_sBackUpPath);
            }
            else
            {
                // An existing backup folder may still hold files from an earlier run, so they are
                // moved back into the source folder before any other call runs.
                RecoverBackUpFiles();
            }
        }

        #endregion

        #region IFileDAOClient members

        /// <summary>
        /// Produces text shaped like
        /// "objClient":{"ClientName":"v","&lt;ActivitySessionName&gt;":[...]}, a keyed object with
        /// no enclosing braces, and stores it as one new file.
        /// </summary>
        public bool SaveClient(ISoftware objClient)
        {
            StringBuilder objBuilder = new StringBuilder();
            objBuilder.Append(string.Format("{0}{1}{0}{2}{3}", 
                CONST_S_JSON_ATTR_REF, CONST_S_CLIENT_TAG, 
                CONST_S_JSON_ATTR_VALUE, CONST_S_JSON_OBJETO_OPEN));

            // VersionName is placed between quotes as given, with no escaping.
            objBuilder.Append(GetJson(CONST_S_CLIENT_ATTR_NAME, objClient.VersionName));
            objBuilder.Append(CONST_S_JSON_ATTR_SEPARATOR);
            objBuilder.Append(GetJson(objClient.ActivitiesSessions));

            objBuilder.Append(CONST_S_JSON_OBJETO_CLOSE);

            // A fresh GUID name gives each call its own file, so earlier saves are never
            // overwritten.
            string sFileFullName = Path.Combine(_sSourcePath, 
                System.Guid.NewGuid().ToString() + CONST_S_DEFAULT_FILE_EXTENSION);

            using (StreamWriter objStreamWriter = new StreamWriter(sFileFullName))
            {
                objStreamWriter.Write(objBuilder.ToString());
            }

            // Always returns true; a failed write throws instead of returning false.
            return true;
        }

        public bool SaveTicks(ITick objTicks)
        {
            JavaScriptSerializer objSerializer = new JavaScriptSerializer();
            string sJson = objSerializer.Serialize(objTicks);
            string sTickFile = Path.Combine(_sSourcePath, CONST_S_TICK_FILE);

            try
            {
                if (File.Exists(sTickFile))
                {
                    // The old tick file is removed first, so the file holds only the latest
                    // serialized ticks.
                    File.Delete(sTickFile);
                }

                using (StreamWriter objStreamWriter = new StreamWriter(sTickFile))
                {
                    objStreamWriter.Write(sJson);
                }
            }
            catch (Exception)
            {
            }

            // Returns true even when the write failed, because every exception above is swallowed.
            return true;
        }

        public ITick LoadTicks()
        {
            ITick objTicks = new Tick();
            string sTickFile = Path.Combine(_sSourcePath, CONST_S_TICK_FILE);

            if (File.Exists(sTickFile))
            {
                try
                {
                    JavaScriptSerializer objSerializer = new JavaScriptSerializer();
                    string sJson = string.Empty;
                    using (StreamReader objReader = new StreamReader(sTickFile))
                    {
                        sJson = objReader.ReadToEnd();
                    }

                    // On a missing file or any read or parse error, the freshly constructed Tick
                    // from the start is returned instead.
                    objTicks = objSerializer.Deserialize<Tick>(sJson);
                }
                catch (Exception)
                {
                }
            }

            return objTicks;
        }

        public IList<JsonClient> LoadJsonClients()
        {
            IList<JsonClient> lstJsonClients = new List<JsonClient>();

            ZlpFileInfo[] lstFiles = ZlpIOHelper.GetFiles(
                _sSourcePath, CONST_S_FILE_SEARCH_PATTERN);

            foreach (var objFile in lstFiles)
            {
                using (StreamReader objReader = new StreamReader(objFile.FullName))
                {
                    // Each file's raw text is paired with its file name, which RecoverBackUp and
                    // CleanBackUp later take as their argument.
                    lstJsonClients.Add(new JsonClient(objReader.ReadToEnd(), objFile.Name));
                }
            }

            return lstJsonClients;
        }

        public void CreateBackUp()
        {
            ZlpFileInfo[] lstFiles = ZlpIOHelper.GetFiles(
                _sSourcePath, CONST_S_FILE_SEARCH_PATTERN);
            foreach (var objFile in lstFiles)
            {
                String sDestinatioFile =
                    Path.Combine(_sBackUpPath, objFile.Name);

                // Moves, rather than copies, every client file, leaving the source folder with no
                // *.json files.
                ZlpIOHelper.MoveFile(objFile.FullName, sDestinatioFile);
            }
        }

        public void RecoverBackUp(string sFileNameToRecover)
        {
            ZlpFileInfo[] lstFileToRecover = ZlpIOHelper.GetFiles(
                _sBackUpPath, sFileNameToRecover);

            // The argument is used as a search pattern; the move happens only if something in the
            // backup folder matches it.
            if (lstFileToRecover.Count() > 0)
            {
                var objFileToRecover = lstFileToRecover[0];

                String sDestinatioFile =
                    Path.Combine(_sSourcePath, sFileNameToRecover);

                String sSourceFile =
                    Path.Combine(_sBackUpPath, sFileNameToRecover);

                // Moves the file back under the same name into the source folder.
                ZlpIOHelper.MoveFile(sSourceFile, sDestinatioFile);
            }
        }

        public void CleanBackUp(string sFileNameToRemove)
        {
            ZlpFileInfo[] lstFileToRemove = ZlpIOHelper.GetFiles(
                _sBackUpPath, sFileNameToRemove);

            if (lstFileToRemove.Count() > 0)
            {
                String sFileToRemove =
                    Path.Combine(_sBackUpPath, sFileNameToRemove);

                // Deletes the backed-up file for good; nothing happens when no match is found.
                ZlpIOHelper.DeleteFile(sFileToRemove);
            }
        }

        public bool CreateLockFile()
        {
            try
            {
                string sFile = Path.Combine(_sSourcePath, CONST_S_FOLDER_LOCK_FILE);
                // File.Create keeps the stream open without sharing, so a second CreateLockFile on
                // the same folder fails while this handle is held.
                _objUsingLockFile = File.Create(sFile);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void RemoveLockFile()
        {
            if (_objUsingLockFile != null)
            {
                // Closing releases the lock, but the lock file itself stays on disk.
                _objUsingLockFile.Close();
                _objUsingLockFile = null;
            }
        }

        #endregion

        #region Private mehtods

        /// <summary>
        /// Writes only finished periods (IsActive false). For one active and one finished period
        /// the result is "Periods":[{"StartDate":...,"EndDate":...}],
        /// </summary>
        private string GetJson(
            IList<IPeriod> lstPeriods)
        {
            StringBuilder objBuilder = new StringBuilder();
            objBuilder.Append(string.Format("{0}{1}{0}{2}", CONST_S_JSON_ATTR_REF, CONST_S_PERIODS_TAG, CONST_S_JSON_ATTR_VALUE));
            objBuilder.Append(CONST_S_JSON_ARRAY_OPEN);
            int iLstCount = 0;
            foreach (var objPeriod in lstPeriods)
            {
                if (!objPeriod.IsActive)
                {
                    objBuilder.Append(CONST_S_JSON_OBJETO_OPEN);

                    objBuilder.Append(GetJson(CONST_S_SESSION_ATTR_START_DATE, objPeriod.StartDate));

                    objBuilder.Append(CONST_S_JSON_ATTR_SEPARATOR);

                    objBuilder.Append(GetJson(CONST_S_SESSION_ATTR_END_DATE, objPeriod.EndDate));

                    objBuilder.Append(CONST_S_JSON_OBJETO_CLOSE);
                    objBuilder.Append(CONST_S_JSON_ATTR_SEPARATOR);

                    // Each period written here is marked IsSafeToRemove, so calling this has a
                    // side effect on the model.
                    objPeriod.IsSafeToRemove = true;
                    iLstCount++;
                }
            }
            if (iLstCount > 0)
            {
                // Every element is followed by a separator; when at least one was written, the
                // last one is dropped. With none, the array is [].
                objBuilder = objBuilder.Remove(objBuilder.Length - 1, 1);
            }

            objBuilder.Append(CONST_S_JSON_ARRAY_CLOSE);
            // The trailing separator is needed because the activity writer appends FileName
            // straight after this fragment.
            objBuilder.Append(CONST_S_JSON_ATTR_SEPARATOR);
            return objBuilder.ToString();
        }

        /// <summary>
        /// Activities with no finished period are left out entirely, so the array can be empty even
        /// when the map is not.
        /// </summary>
        private string GetJson(IDictionary<string, IActivitySession> mapActivities)
        {
            int iActivityCount = 0;
            StringBuilder objBuilder = new StringBuilder();
            objBuilder.Append(string.Format("{0}{1}{0}{2}", CONST_S_JSON_ATTR_REF, ActivitySessionName, CONST_S_JSON_ATTR_VALUE));
            objBuilder.Append(CONST_S_JSON_ARRAY_OPEN);
            foreach (var objActivity in mapActivities.Values)
            {
                //filtro que no se hayan cerrado correctamente
                int iPeriodCount = objActivity.Periods.Count(objPeriod => !objPeriod.IsActive);
                if (iPeriodCount != 0)
                {
                    objBuilder.Append(CONST_S_JSON_OBJETO_OPEN);

                    // Runs right after the activity's opening brace and before Number, which is
                    // appended with no separator, so anything an override writes must end with a
                    // separator.
                    SaveActivityParameter(ref objBuilder, objActivity);
                    objBuilder.Append(GetJson(CONST_S_ACTIVITY_ATTR_NUMBER, objActivity.Number));
                    objBuilder.Append(CONST_S_JSON_ATTR_SEPARATOR);
                    objBuilder.Append(GetJson(CONST_S_ACTIVITY_ATTR_ACTIVITY_TYPE, (int)objActivity.ActivityType));
                    objBuilder.Append(CONST_S_JSON_ATTR_SEPARATOR);
                    objBuilder.Append(GetJson(objActivity.Periods));

                    // Backslashes in the name are doubled so that Windows paths stay valid inside
                    // the quoted JSON string.
                    objBuilder.Append(GetJson(CONST_S_ACTIVITY_ATTR_FILENAME, objActivity.Name.Replace("\\", "\\\\")));

                    objBuilder.Append(CONST_S_JSON_OBJETO_CLOSE);
                    objBuilder.Append(CONST_S_JSON_ATTR_SEPARATOR);
                    iActivityCount++;
                }
            }

            if (iActivityCount > 0)
            {
                objBuilder = objBuilder.Remove(objBuilder.Length - 1, 1);
            }

            objBuilder.Append(CONST_S_JSON_ARRAY_CLOSE);
            return objBuilder.ToString();
        }

        /// <summary>
        /// Appends subclass-specific attributes to the current activity object; see the ordering
        /// rule where it is called.
        /// </summary>
        protected abstract void SaveActivityParameter(
            ref StringBuilder objActivityBuilder,
            IActivitySession objActivityInfo);

        private void RecoverBackUpFiles()
        {
            ZlpFileInfo[] lstFiles = ZlpIOHelper.GetFiles(
                _sBackUpPath, CONST_S_FILE_SEARCH_PATTERN);

            foreach (var objFile in lstFiles)
            {
                RecoverBackUp(objFile.Name);
            }
        }

        #endregion

        #region Protected methods

        protected string GetJson(string sAttrName, DateTime objDateTime)
        {
            JavaScriptSerializer objSerializer = new JavaScriptSerializer();

            // SpecifyKind only relabels the value as UTC without changing its clock time, so the
            // serializer does not shift it by the local offset.
            DateTime objUTCDate = DateTime.SpecifyKind(objDateTime, DateTimeKind.Utc);
            string sJsonDate = objSerializer.Serialize(objUTCDate);

            return string.Format("{0}{1}{0}{2}{3}", CONST_S_JSON_ATTR_REF, sAttrName,
                CONST_S_JSON_ATTR_VALUE, sJsonDate);
        }

        protected string GetJson(string sAttrName, string sValue)
        {
            // Unlike the other overloads, this one quotes the value: ("A","x") gives "A":"x". The
            // value is inserted unescaped.
            return string.Format("{0}{1}{0}{2}{0}{3}{0}", CONST_S_JSON_ATTR_REF, sAttrName,
                CONST_S_JSON_ATTR_VALUE, sValue);
        }

        protected string GetJson(string sAttrName, int iValue)
        {
            return string.Format("{0}{1}{0}{2}{3}", CONST_S_JSON_ATTR_REF, sAttrName,
                CONST_S_JSON_ATTR_VALUE, iValue);
        }

        protected string GetJson(string sAttrName, bool bValue)
        {
            // bool.ToString gives True or False; lower-casing turns it into a JSON literal.
            return string.Format("{0}{1}{0}{2}{3}", CONST_S_JSON_ATTR_REF, sAttrName,
                CONST_S_JSON_ATTR_VALUE, bValue.ToString().ToLower());
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// Key of the activity array written by SaveClient, chosen by each subclass.
        /// </summary>
        protected abstract string ActivitySessionName { get; }

        #endregion
    }
}
