/*
 * Packs files and folders into gzip-compressed tar archives and unpacks such archives into a
 * folder, reporting through events. Each public method runs synchronously on the calling thread.
 * When packing it first builds the full list of file entries, then creates a progress strategy
 * from ProgressStrategyFactory with the entry count and writes entry by entry, feeding the running
 * count to the strategy. When unpacking it makes a sizing pass over the archive, then extracts
 * file by file, feeding the running byte count. Errors caught inside the main work go to
 * ProgressFailed; packing then still raises ProgressFinished once the streams are closed, while
 * unpacking returns on a failure without it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PELRIMEX.Common.Interface.Services;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using PELRIMEX.Core.PELRIMEX_Classes.Utils;
using PELRIMEX.Core.Utils.IOLongPaths;

namespace PELRIMEX.Common.Interface
{
    public class Compressor : IReportProgress
    {
        /// <summary>
        /// Created once when the type is first used and exposed through Instance, so subscribers
        /// attached to it stay attached for every later call made through it.
        /// </summary>
        private static Compressor _objInstance = new Compressor();

        public static Compressor Instance { get { return _objInstance; } }

        private readonly WindowOwner _objOwner;

        public event ProgressFinishedHandler<Compressor> ProgressFinished;
        public event ProgressFailedHandler<Compressor> ProgressFailed;
        public event ProgressChangedHandler<Compressor> ProgressChanged;
        public event ProgressItemChangedHandler ProgressItemChanged;

        /// <summary>
        /// Receives the tar entry name of the item just written or extracted, as stored in the
        /// archive with '/' separators.
        /// </summary>
        public delegate void ProgressItemChangedHandler(Compressor objSender, string sItemName);

        public Compressor()
        {
            // Wraps the handle ServiceMain reports for the main window at the moment of
            // construction.
            _objOwner = new WindowOwner(ServiceMain.MainWindowHandle);
        }

        #region Decompress
        /// <summary>
        /// Reads the archive twice: the first pass only sums the sizes of file entries so the
        /// progress strategy gets a byte total, the second extracts. Directory entries are skipped
        /// in both passes and folders are created from each file's path, so empty folders in the
        /// archive are not recreated. Errors while opening or reading the archive are not caught
        /// here and reach the caller with no event raised.
        /// </summary>
        public void DecompressFile(string sInputTarFilePath, string sOutputFolderPath)
        {
            long lTarDataSize = 0;

            using (Stream objInputStream = File.Open(sInputTarFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (Stream objTarGZipInputStream = new GZipInputStream(objInputStream))
                {
                    using (TarInputStream objTarInputStream = new TarInputStream(objTarGZipInputStream))
                    {
                        TarEntry objTarEntry;
                        while ((objTarEntry = objTarInputStream.GetNextEntry()) != null)
                        {
                            if (objTarEntry.IsDirectory)
                                continue;
                            lTarDataSize += objTarEntry.Size;
                        }
                    }
                }
            }
            using (Stream objInputStream = File.Open(sInputTarFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (Stream objTarGZipInputStream = new GZipInputStream(objInputStream))
                {
                    using (TarInputStream objTarInputStream = new TarInputStream(objTarGZipInputStream))
                    {
                        ProgressStrategy objHandler =
                            ProgressStrategyFactory.GetProgressStrategy(this, lTarDataSize);
                        // Example: file entries of 100 and 300 bytes give a total of 400, and the
                        // strategy is then fed 100 and 400 as each file is finished.
                        long lProcessedSoFar = 0;
                        TarEntry objTarEntry;
                        while ((objTarEntry = objTarInputStream.GetNextEntry()) != null)
                        {
                            if (objTarEntry.IsDirectory)
                                continue;

                            lProcessedSoFar += objTarEntry.Size;

                            // Tar names use '/', so they are converted to the local separator and
                            // stripped of leading separators; on Windows '/etc/x' becomes 'etc\x',
                            // a path relative to the output folder, before it is checked.
                            string sNameIntoTar = objTarEntry.Name.Replace('/', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
                            String sOutputPath = Path.Combine(sOutputFolderPath, sNameIntoTar);
                            string sDirectory = string.Empty;
                            try
                            {
                                // The check runs before any folder is created, so a rejected entry
                                // creates nothing; it and any folder creation error end the whole
                                // extraction through ProgressFailed, leaving earlier files in
                                // place and raising no ProgressFinished.
                                if (!IsRelativeInsideFolder(sNameIntoTar))
                                    throw new IOException(string.Format("The entry [{0}] points outside of the output folder [{1}].", objTarEntry.Name, sOutputFolderPath));
                                sDirectory = ZlpPathHelper.GetDirectoryNameFromFilePath(sOutputPath);
                                ZlpIOHelper.CreateDirectory(sDirectory);
                            }
                            catch(Exception exc)
                            {
                                OnProgressFailed(exc);
                                return;
                            }
                            try
                            {
                                // FileMode.Create overwrites an existing file of the same name;
                                // the entry's modification time is then copied onto the extracted
                                // file.
                                using (FileStream objOutputStream = ZlpIOHelper.Open(sOutputPath, FileMode.Create))
                                {
                                    objTarInputStream.CopyEntryContents(objOutputStream);
                                }
                                File.SetLastWriteTimeUtc(sOutputPath, objTarEntry.ModTime);
                            }
                            catch(Exception exc)
                            {
                                OnProgressFailed(exc);
                                return;
                            }

                            // Progress is reported only after the file is written, with a byte
                            // count that already includes this entry.
                            objHandler.DoReportProgress(lProcessedSoFar);
                            if (ProgressItemChanged != null)
                                ProgressItemChanged(this, objTarEntry.Name);
                        }
                    }
                }
            }
            OnProgressFinished();
        }

        /// <summary>
        /// Rejects rooted paths and any segment that contains '..' and is made only of dots and
        /// trailing spaces. Examples: 'a/../b' and 'a/.. /b' fail, while 'a/..b/c' and 'x.y' pass,
        /// because trimming trailing dots and spaces leaves text behind.
        /// </summary>
        private static bool IsRelativeInsideFolder(string sRelativePath)
        {
            if (Path.IsPathRooted(sRelativePath))
                return false;
            foreach (string sSegment in sRelativePath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
            {
                if (sSegment.Contains("..") && sSegment.TrimEnd(' ', '.').Length == 0)
                    return false;
            }
            return true;
        }
        #endregion //Decompress


        #region Compress
        /// <summary>
        /// Entries are named by their path relative to sInputFolderPath with '/' separators, while
        /// each extra file goes to the archive root under its bare file name. Sub-folder entries
        /// are written while the tree is walked and file entries only afterwards, so all folder
        /// headers come first in the archive. Progress counts file entries only: with three of them
        /// the strategy is fed 1, 2 and 3.
        /// </summary>
        public void CompressFolder(string sOutputTarFilePath, string sInputFolderPath, string[] arrExtraFiles)
        {
            DirectoryInfo objInputDirectory = new DirectoryInfo(sInputFolderPath);

            using (FileStream objOutputStream = new FileStream(sOutputTarFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (Stream objOutputGZipStream = new GZipOutputStream(objOutputStream))
                {
                    using (TarArchive objOutputTarArchive = TarArchive.CreateOutputTarArchive(objOutputGZipStream))
                    {
                        // Any exception from gathering or writing, including the wrapped ones
                        // below, is passed to ProgressFailed; the streams are still closed
                        // normally and ProgressFinished follows, so listeners see both events on a
                        // failure.
                        try
                        {
                            List<TarEntry> lstTarEntries = new List<TarEntry>();
                            AddDirectoryFilesToTar(objOutputTarArchive, lstTarEntries, objInputDirectory, sInputFolderPath, true);
                            if (arrExtraFiles != null)
                            {
                                foreach (var sExtraFilePath in arrExtraFiles)
                                {
                                    FileInfo objExtraFileInfo = new FileInfo(sExtraFilePath);
                                    try
                                    {
                                        TarEntry entry = TarEntry.CreateEntryFromFile(objExtraFileInfo.FullName);
                                        entry.Name = objExtraFileInfo.Name;
                                        lstTarEntries.Add(entry);
                                    }
                                    catch (Exception exc)
                                    {
                                        string sMessage = string.Format("An error has happened while creating an entry for the extra file [{0}]. See inner exception for details."
                                                                , objExtraFileInfo.FullName);
                                        throw new Exception(sMessage, exc);
                                    }
                                }
                            }
                            ProgressStrategy objHandler =
                                   ProgressStrategyFactory.GetProgressStrategy(this, lstTarEntries.Count);

                            // The subscriber check is made once before writing starts, so the two
                            // loops differ only in raising ProgressItemChanged after each entry.
                            if (ProgressItemChanged != null)
                            {
                                for (int iEntry = 0; iEntry < lstTarEntries.Count; iEntry++)
                                {
                                    TarEntry entry = lstTarEntries[iEntry];
                                    try
                                    {
                                        // The recurse flag has no effect for a file entry; the
                                        // file is read from disk at this point, so a file removed
                                        // after the list was built fails here and is reported with
                                        // the entry name, file and input folder.
                                        objOutputTarArchive.WriteEntry(entry, true);
                                        objHandler.DoReportProgress(iEntry + 1);
                                        ProgressItemChanged(this, entry.Name);
                                    }
                                    catch (Exception exc)
                                    {
                                        string sMessage = string.Format("An error has happened while writing an entry for TarEntry Name [{0}], File [{1}]. Input folder: [{2}]. See inner exception for details."
                                                                , entry.Name, entry.File, sInputFolderPath);
                                        throw new Exception(sMessage, exc);
                                    }
                                }
                            }
                            else
                            {
                                for (int iEntry = 0; iEntry < lstTarEntries.Count; iEntry++)
                                {
                                    TarEntry entry = lstTarEntries[iEntry];
                                    try
                                    {
                                        objOutputTarArchive.WriteEntry(entry, true);
                                        objHandler.DoReportProgress(iEntry + 1);
                                    }
                                    catch (Exception exc)
                                    {
                                        string sMessage = string.Format("An error has happened while writing an entry for TarEntry Name [{0}], File [{1}]. Input folder: [{2}]. See inner exception for details."
                                                                , entry.Name, entry.File, sInputFolderPath);
                                        throw new Exception(sMessage, exc);
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            OnProgressFailed(exc);
                        }
                    }
                }
            }
            OnProgressFinished();
        }

        /// <summary>
        /// Searches the subfolders of sInputFolderPath breadth first for folders whose name equals
        /// sFolderNameFilter, ignoring case, and archives each match with all its contents; folders
        /// that do not match are searched further. Files lying directly in sInputFolderPath are
        /// never included, and entry names stay relative to sInputFolderPath. Example: with filter
        /// 'logs' under root R, the file R\a\Logs\x.txt is stored as 'a/Logs/x.txt', while
        /// R\b\y.txt is left out.
        /// </summary>
        public void CompressFolders(string sOutputTarFilePath, string sInputFolderPath, string sFolderNameFilter, string[] arrExtraFiles)
        {
            DirectoryInfo objInputDirectory = new DirectoryInfo(sInputFolderPath);

            using (FileStream objOutputStream = new FileStream(sOutputTarFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (Stream objOutputGZipStream = new GZipOutputStream(objOutputStream))
                {
                    using (TarArchive objOutputTarArchive = TarArchive.CreateOutputTarArchive(objOutputGZipStream))
                    {
                        try
                        {
                            List<TarEntry> lstTarEntries = new List<TarEntry>();
                            Queue<string> qDirectoriesPath = new Queue<string>(Directory.GetDirectories(sInputFolderPath));
                            while (qDirectoriesPath.Count > 0)
                            {
                                string sDirectoryPath = qDirectoriesPath.Dequeue();
                                DirectoryInfo objDirectoryInfo = new DirectoryInfo(sDirectoryPath);

                                // A matching folder is taken whole, so folders of the same name
                                // nested inside it are not matched again but are archived as part
                                // of it.
                                if (objDirectoryInfo.Name.Equals(sFolderNameFilter, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    AddDirectoryFilesToTar(objOutputTarArchive, lstTarEntries, objInputDirectory, sDirectoryPath, true);
                                }
                                else
                                {
                                    foreach (string sDir in Directory.GetDirectories(sDirectoryPath))
                                        qDirectoriesPath.Enqueue(sDir);
                                }
                            }
                            if (arrExtraFiles != null)
                            {
                                foreach (var sExtraFilePath in arrExtraFiles)
                                {
                                    FileInfo objExtraFileInfo = new FileInfo(sExtraFilePath);
                                    try
                                    {
                                        TarEntry entry = TarEntry.CreateEntryFromFile(objExtraFileInfo.FullName);
                                        entry.Name = objExtraFileInfo.Name;
                                        lstTarEntries.Add(entry);
                                    }
                                    catch (Exception exc)
                                    {
                                        string sMessage = string.Format("An error has happened while creating an entry for the extra file [{0}]. See inner exception for details."
                                                                    , objExtraFileInfo.FullName);
                                        throw new Exception(sMessage, exc);
                                    }
                                }
                            }
                            ProgressStrategy objHandler =
                                    ProgressStrategyFactory.GetProgressStrategy(this, lstTarEntries.Count);

                            if (ProgressItemChanged != null)
                            {
                                for (int iEntry = 0; iEntry < lstTarEntries.Count; iEntry++)
                                {
                                    TarEntry entry = lstTarEntries[iEntry];
                                    try
                                    {
                                        objOutputTarArchive.WriteEntry(entry, true);
                                        objHandler.DoReportProgress(iEntry + 1);
                                        ProgressItemChanged(this, entry.Name);
                                    }
                                    catch (Exception exc)
                                    {
                                        string sMessage = string.Format("An error has happened while writing an entry for TarEntry Name [{0}], File [{1}]. Input folder: [{2}]. See inner exception for details."
                                                                , entry.Name, entry.File, sInputFolderPath);
                                        throw new Exception(sMessage, exc);
                                    }
                                }
                            }
                            else
                            {
                                for (int iEntry = 0; iEntry < lstTarEntries.Count; iEntry++)
                                {
                                    TarEntry entry = lstTarEntries[iEntry];
                                    try
                                    {
                                        objOutputTarArchive.WriteEntry(entry, true);
                                        objHandler.DoReportProgress(iEntry + 1);
                                    }
                                    catch (Exception exc)
                                    {
                                        string sMessage = string.Format("An error has happened while writing an entry for TarEntry Name [{0}], File [{1}]. Input folder: [{2}]. See inner exception for details."
                                                                , entry.Name, entry.File, sInputFolderPath);
                                        throw new Exception(sMessage, exc);
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            OnProgressFailed(exc);
                        }
                    }
                }
            }
            OnProgressFinished();
        }

        /// <summary>
        /// Archives the listed files flat, each under its bare file name, with progress counted per
        /// file. Unlike the folder methods, errors are not wrapped with extra context: the original
        /// exception reaches ProgressFailed, followed by ProgressFinished. A null list gives an
        /// archive with no entries and a strategy created with a total of zero.
        /// </summary>
        public void CompressFiles(string sOutputTarFilePath, string[] arrExtraFiles)
        {
            using (FileStream objOutputStream = new FileStream(sOutputTarFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (Stream objOutputGZipStream = new GZipOutputStream(objOutputStream))
                {
                    using (TarArchive objOutputTarArchive = TarArchive.CreateOutputTarArchive(objOutputGZipStream))
                    {
                        try
                        {
                            List<TarEntry> lstTarEntries = new List<TarEntry>();
                            if (arrExtraFiles != null)
                            {
                                foreach (var sExtraFilePath in arrExtraFiles)
                                {
                                    FileInfo objExtraFileInfo = new FileInfo(sExtraFilePath);
                                    TarEntry entry = TarEntry.CreateEntryFromFile(objExtraFileInfo.FullName);
                                    entry.Name = objExtraFileInfo.Name;
                                    lstTarEntries.Add(entry);
                                }
                            }
                            ProgressStrategy objHandler =
                                          ProgressStrategyFactory.GetProgressStrategy(this, lstTarEntries.Count);

                            if (ProgressItemChanged != null)
                            {
                                for (int iEntry = 0; iEntry < lstTarEntries.Count; iEntry++)
                                {
                                    TarEntry entry = lstTarEntries[iEntry];
                                    objOutputTarArchive.WriteEntry(entry, true);
                                    objHandler.DoReportProgress(iEntry + 1);
                                    ProgressItemChanged(this, entry.Name);
                                }
                            }
                            else
                            {
                                for (int iEntry = 0; iEntry < lstTarEntries.Count; iEntry++)
                                {
                                    TarEntry entry = lstTarEntries[iEntry];
                                    objOutputTarArchive.WriteEntry(entry, true);
                                    objHandler.DoReportProgress(iEntry + 1);
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            OnProgressFailed(exc);
                        }
                    }
                }
            }
            OnProgressFinished();
        }

        /// <summary>
        /// Writes a single entry named after the input file. Progress goes straight to
        /// ReportProgress with 0 before the work, with no strategy and no value after it, so
        /// completion is signalled only by ProgressFinished, which is raised after a failure as
        /// well.
        /// </summary>
        public void CompressFile(string sOutputTarFilePath, string sInputFilePath)
        {
            using (FileStream objOutputStream = new FileStream(sOutputTarFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (Stream objOutputGZipStream = new GZipOutputStream(objOutputStream))
                {
                    using (TarArchive objOutputTarArchive = TarArchive.CreateOutputTarArchive(objOutputGZipStream))
                    {
                        try
                        {
                            ReportProgress(0);
                            FileInfo objInputFileInfo = new FileInfo(sInputFilePath);

                            TarEntry entry = TarEntry.CreateEntryFromFile(objInputFileInfo.FullName);
                            entry.Name = objInputFileInfo.Name;
                            objOutputTarArchive.WriteEntry(entry, true);
                        }
                        catch (Exception exc)
                        {
                            OnProgressFailed(exc);
                        }
                    }
                }
            }
            OnProgressFinished();
        }

        /// <summary>
        /// Walks the folder tree depth first: file entries are only collected into lstEntries for
        /// the caller to write later, while each sub-folder entry is written to tarArchive at once
        /// with recursion off, since this method itself descends into the folder. Names are formed
        /// by cutting the root folder's full path from the front, so every path must start with
        /// that text; root C:\data and file C:\data\sub\a.txt give 'sub/a.txt'. The folder passed
        /// as sourceDirectory gets no entry of its own.
        /// </summary>
        private void AddDirectoryFilesToTar(TarArchive tarArchive, List<TarEntry> lstEntries, DirectoryInfo objRootDir, string sourceDirectory, bool recurse)
        {
            // Add the files of this folder
            string[] filenames = Directory.GetFiles(sourceDirectory);
            foreach (string filename in filenames)
            {
                try
                {
                    TarEntry entry = TarEntry.CreateEntryFromFile(filename);
                    entry.Name = filename.Remove(0, objRootDir.FullName.Length).Replace('\\', '/').TrimStart(new char[] { '/' });
                    lstEntries.Add(entry);
                }
                catch (Exception exc)
                {
                    string sMessage = string.Format("An error has happened while creating an entry for the file [{0}] from the directory [{1}]. See inner exception for details."
                                                    , filename, sourceDirectory);
                    throw new Exception(sMessage, exc);
                }
            }

            // Recursively add sub-folders
            if (recurse)
            {
                string[] directories = Directory.GetDirectories(sourceDirectory);
                foreach (string directory in directories)
                {
                    try
                    {
                        TarEntry entry = TarEntry.CreateEntryFromFile(directory);
                        entry.Name = directory.Remove(0, objRootDir.FullName.Length).Replace('\\', '/').TrimStart(new char[] { '/' });
                        tarArchive.WriteEntry(entry, false);
                    }
                    catch (Exception exc)
                    {
                        string sMessage = string.Format("An error has happened while creating an entry for the directory [{0}]. See inner exception for details."
                                                       , directory);
                        throw new Exception(sMessage, exc);
                    }
                    AddDirectoryFilesToTar(tarArchive, lstEntries, objRootDir, directory, recurse);
                }
            }
        }
        #endregion //Compress

        #region IReportProgress

        private void OnProgressFinished()
        {
            if (ProgressFinished != null)
                ProgressFinished(this);
        }

        /// <summary>
        /// Only raises the event; the exception is neither logged nor rethrown here.
        /// </summary>
        private void OnProgressFailed(Exception excError)
        {
            if (ProgressFailed != null)
                ProgressFailed(this, excError);
        }

        /// <summary>
        /// This method is the one in charge of reporting progress or update the progress dialog
        /// </summary>
        /// <param name="iPctRead"></param>
        public void ReportProgress(int iPctRead)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, iPctRead);
        }
        #endregion
    }
}
