/*
 * Moves packages between disk folders and memory. GenerateFromFolder walks a folder tree, turns
 * each file into a package file rooted at the top folder, and wraps the list in a new package.
 * SavePackageToDirectory goes the other way. It writes every current file under a target root,
 * creating folders as needed, and then deletes the files the header lists as removed. Paths on
 * disk are built by joining the root, the file's relative FilePath and its Name with backslashes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelviNex;

namespace JaldeFen.Utilities.Packager
{
    public static class BRAVAFENPackager
    {
        /// <summary>
        /// Writes come before deletions. A removed file whose folder is already gone is skipped
        /// through the DirectoryNotFoundException catch.
        /// </summary>
        public static void SavePackageToDirectory(BRAVAFENPckg objPackage, string sSystemRootPath)
        {
            foreach (BRAVAFENPckgFile objFile in objPackage.ArrayCurrentFiles)
            {
                BRAVAFENPackager.SaveToDirectory(objFile, objPackage, sSystemRootPath);
            }
            foreach (BRAVAFENPckgFileInfo objFileInfo in objPackage.Header.ArrayRemovedFileInfos)
            {
                try
                {
                    File.Delete(BRAVAFENPackager.GetFullPath(sSystemRootPath, objFileInfo));
                }
                catch (DirectoryNotFoundException) { }
            }
        }
        public static void SaveToDirectory(BRAVAFENPckgFile objFile, BRAVAFENPckg objPackage, string sSystemRootPath)
        {
            // Files that the header's Exists check does not accept are left untouched on disk.
            if (objPackage.Header.Exists(objFile))
            {
                string sFullPath = BRAVAFENPackager.GetFullPath(sSystemRootPath, objFile.FileInfo);
                // The old file is deleted first because FileMode.OpenOrCreate does not truncate.
                // Writing 10 bytes over a 50-byte file would otherwise leave its last 40 bytes
                // behind.
                try
                {
                    File.Delete(sFullPath);
                }
                catch (DirectoryNotFoundException) { }
                catch (FileNotFoundException) { }
                // Throws DirectoryNotFoundException when the root itself is missing, so nothing is
                // written in that case.
                BRAVAFENPackager.CheckDirectory(sSystemRootPath, objFile.FileInfo.FilePath);
                FileStream fStream = new FileStream(sFullPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
                try
                {
                    fStream.Write(objFile.FileBytes, 0, objFile.FileBytes.Length);
                }
                finally
                {
                    fStream.Close();
                }
            }
        }
        /// <summary>
        /// Creates each missing folder along the relative path one level at a time. For root
        /// C:\out\ and path \bin\x it checks C:\out\bin\ and then C:\out\bin\x\, trimming spaces
        /// from each segment.
        /// </summary>
        private static void CheckDirectory(string sSystemRootPath, string sDirectoryPath)
        {
            if (Directory.Exists(sSystemRootPath))
            {
                string sFullPath = sSystemRootPath.TrimEnd(@"\".ToCharArray()) + @"\";
                string[] arrDirs = sDirectoryPath.Trim(@"\".ToCharArray()).Split(@"\".ToCharArray());
                foreach (string sDir in arrDirs)
                {
                    sFullPath += sDir.Trim() + @"\";
                    if (!Directory.Exists(sFullPath))
                        Directory.CreateDirectory(sFullPath);
                }
            }
            else
                throw new DirectoryNotFoundException();
        }
        public static BRAVAFENPckg GenerateFromFolder(string sFilesRootPath)
        {
            List<BRAVAFENPckgFile> lstLoadedFiles = new List<BRAVAFENPckgFile>();
            BRAVAFENPackager.LoadDirectory(lstLoadedFiles, sFilesRootPath, sFilesRootPath);
            BRAVAFENPckg objPackage = new BRAVAFENPckg();
            objPackage.ArrayCurrentFiles = lstLoadedFiles.ToArray();
            return objPackage;
        }
        public static BRAVAFENPckgHeader GenerateHeaderFromFolder(string sFilesRootPath)
        {
            BRAVAFENPckg objPackage = BRAVAFENPackager.GenerateFromFolder(sFilesRootPath);
            // The header is read after Dispose, which disposes the loaded files but leaves the
            // header reference in place.
            objPackage.Dispose();
            return objPackage.Header;
        }
        /// <summary>
        /// Loads a folder's own files before recursing into its subfolders, so the list is ordered
        /// depth-first with each folder's files ahead of its children.
        /// </summary>
        private static void LoadDirectory(List<BRAVAFENPckgFile> lstLoadedFiles, string sFilesRootPath, string sCurrentDirectory)
        {
            string[] arrFiles = Directory.GetFiles(sCurrentDirectory);
            foreach (string sFile in arrFiles)
            {
                FileStream fStream = new FileStream(sFile, FileMode.Open, FileAccess.Read);
                // If building or adding the file throws, the stream is closed and the exception
                // rethrown, which abandons the whole load. On success the stream is not closed
                // here.
                try
                {
                    BRAVAFENPckgFile objFile = new BRAVAFENPckgFile(sFilesRootPath, fStream);
                    lstLoadedFiles.Add(objFile);
                }
                catch
                {
                    fStream.Close();
                    throw;
                }
            }
            string[] arrInnerDirs = Directory.GetDirectories(sCurrentDirectory);
            foreach (string sInnerDir in arrInnerDirs)
            {
                BRAVAFENPackager.LoadDirectory(lstLoadedFiles, sFilesRootPath, sInnerDir);
            }
        }
        private static string GetDirectoryPath(string sSystemRootPath, BRAVAFENFileInfo objFileInfo)
        {
            return sSystemRootPath + @"\" + objFileInfo.FilePath;
        }
        /// <summary>
        /// For root C:\out, FilePath bin and Name a.dll this gives C:\out\bin\a.dll.
        /// </summary>
        private static string GetFullPath(string sSystemRootPath, BRAVAFENFileInfo objFileInfo)
        {
            return BRAVAFENPackager.GetDirectoryPath(sSystemRootPath, objFileInfo) + @"\" + objFileInfo.Name;
        }
    }
}
