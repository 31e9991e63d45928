/*
 * Tests that a package built from a folder survives a binary save and reload, can be applied to
 * another folder, and can be reduced to only what an older folder lacks. Each test builds real
 * folders under its own temporary directory with MakeFolder. SaveAndReadBack writes a package with
 * BinaryFormatter, disposes the original and reads it back through
 * BRAVAFENPckgSerializerConfiguration, which unpacks the files into a "temp" folder. The
 * serializer's static root temp folder is reset in Dispose, so classes in the same collection
 * never see another test's setting.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using JaldeFen.Utilities.Packager;
using Xunit;

namespace PELRIMEX.Tests.Packager
{
    [Collection("DeserializationRoot")]
    public class BRAVAFENPackagerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own unique folder
        /// under the system temp path.
        /// </summary>
        private readonly string _sDir = Path.Combine(Path.GetTempPath(), "pkg" + Guid.NewGuid().ToString("N"));

        public BRAVAFENPackagerTests() { Directory.CreateDirectory(_sDir); }

        public void Dispose()
        {
            // The deserialization root is static configuration, so it is cleared before the folder
            // it may point into is deleted.
            BRAVAFENPckgSerializerConfiguration.SetDeserializationRootTempFolder(null);
            Directory.Delete(_sDir, true);
        }

        /// <summary>
        /// Takes alternating relative path and text pairs, for example ("a.txt", "new a",
        /// "sub\b.txt", "new b"), so an odd count fails on the missing text; the root is only
        /// created when at least one file is written.
        /// </summary>
        private string MakeFolder(string sName, DateTime dtWritten, params string[] arrFilesAndTexts)
        {
            string sRoot = Path.Combine(_sDir, sName);
            for (int i = 0; i < arrFilesAndTexts.Length; i += 2)
            {
                string sFile = Path.Combine(sRoot, arrFilesAndTexts[i]);
                // Creates nested folders such as "sub" before writing, because File.WriteAllText
                // does not create directories.
                Directory.CreateDirectory(Path.GetDirectoryName(sFile));
                File.WriteAllText(sFile, arrFilesAndTexts[i + 1]);
                // Every file gets the same UTC write time, which the changes-package tests
                // compare; calling again with the same name adds files with a different stamp to
                // the same folder.
                File.SetLastWriteTimeUtc(sFile, dtWritten);
            }
            return sRoot;
        }

        private BRAVAFENPckg SaveAndReadBack(BRAVAFENPckg objPackage)
        {
            string sFile = Path.Combine(_sDir, "update.pckg");
            using (FileStream fs = new FileStream(sFile, FileMode.Create))
            {
                new BinaryFormatter().Serialize(fs, objPackage);
            }
            // The original is disposed before reading back, so the test relies only on what was
            // serialized.
            objPackage.Dispose();
            return BRAVAFENPckgSerializerConfiguration.Deserialize(sFile, Path.Combine(_sDir, "temp"));
        }

        [Fact]
        public void PackageOfFolderIsSavedReadBackAndApplied()
        {
            string sSource = MakeFolder("src", DateTime.UtcNow, "a.txt", "new a", Path.Combine("sub", "b.txt"), "new b");
            string sTarget = MakeFolder("dst", DateTime.UtcNow, "a.txt", "old a", Path.Combine("sub", "b.txt"), "old b");
            BRAVAFENPckg objPackage = SaveAndReadBack(BRAVAFENPackager.GenerateFromFolder(sSource));
            Assert.Equal(Path.Combine(_sDir, "temp"), objPackage.GetDeserializedPath());
            Assert.Equal("new b", File.ReadAllText(Path.Combine(_sDir, "temp", "sub", "b.txt")));
            // Entries are looked up by their relative path with a backslash, while
            // FileInfo.FilePath holds only the folder part, "sub".
            Assert.Equal("sub", objPackage[@"sub\b.txt"].FileInfo.FilePath);
            BRAVAFENPackager.SavePackageToDirectory(objPackage, sTarget);
            objPackage.Dispose();
            Assert.Equal("new a", File.ReadAllText(Path.Combine(sTarget, "a.txt")));
            Assert.Equal("new b", File.ReadAllText(Path.Combine(sTarget, "sub", "b.txt")));
            // Exactly two files means applying the package overwrote the old files and created no
            // extra ones.
            Assert.Equal(2, Directory.GetFiles(sTarget, "*", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void ChangesPackageReplacesNewerAddsMissingAndRemovesExtraFiles()
        {
            DateTime dtOld = new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // a.txt and n.txt are stamped one day after dtOld, but same.txt (next line) carries
            // the same stamp as the target's copy.
            string sSource = MakeFolder("src", dtOld.AddDays(1), "a.txt", "new a", "n.txt", "added");
            MakeFolder("src", dtOld, "same.txt", "src same");
            string sTarget = MakeFolder("dst", dtOld, "a.txt", "old a", "same.txt", "dst same", "extra.txt", "x");
            BRAVAFENPckgHeader objTargetHeader = BRAVAFENPackager.GenerateHeaderFromFolder(sTarget);
            BRAVAFENPckg objFull = BRAVAFENPackager.GenerateFromFolder(sSource);
            // The two shipped files are a.txt, which is newer, and n.txt, which is missing.
            // same.txt differs in content but not in date, so it is not shipped, and the target
            // keeps "dst same".
            BRAVAFENPckg objChanges = SaveAndReadBack(objFull.GetChangesPackage(objTargetHeader));
            Assert.Equal(2, objChanges.ArrayCurrentFiles.Length);
            // A file that exists only in the target is listed as removed, and applying the package
            // then deletes it.
            Assert.Equal("extra.txt", Assert.Single(objChanges.Header.ArrayRemovedFileInfos).Name);
            BRAVAFENPackager.SavePackageToDirectory(objChanges, sTarget);
            objChanges.Dispose();
            Assert.Equal("new a", File.ReadAllText(Path.Combine(sTarget, "a.txt")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(sTarget, "n.txt")));
            Assert.Equal("dst same", File.ReadAllText(Path.Combine(sTarget, "same.txt")));
            Assert.False(File.Exists(Path.Combine(sTarget, "extra.txt")));
        }

        [Fact]
        public void ChangesPackageShipsAFileTheOlderPackageLacksWhateverItsDate()
        {
            DateTime dtOld = new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            string sSource = MakeFolder("src", dtOld, "a.txt", "a", "n.txt", "added");
            BRAVAFENPckgHeader objTargetHeader = BRAVAFENPackager.GenerateHeaderFromFolder(MakeFolder("dst", dtOld, "a.txt", "a"));
            // The target header claims a later version date, yet n.txt is still shipped because
            // the target has no copy of it, while a.txt with an equal stamp is not.
            objTargetHeader.VersionDate = dtOld.AddDays(1);
            BRAVAFENPckg objPackage = BRAVAFENPackager.GenerateFromFolder(sSource);
            BRAVAFENPckg objChanges = objPackage.GetChangesPackage(objTargetHeader);
            Assert.Equal("n.txt", Assert.Single(objChanges.ArrayCurrentFiles).FileInfo.Name);
            objPackage.Dispose();
        }

        [Fact]
        public void HeaderMovesFilesBetweenCurrentAndRemovedLists()
        {
            BRAVAFENPckgHeader objHeader = BRAVAFENPackager.GenerateHeaderFromFolder(MakeFolder("src", DateTime.UtcNow, "a.txt", "a", "b.txt", "b"));
            BRAVAFENPckgFileInfo objA = Array.Find(objHeader.ArrayCurrentFileInfos, x => x.Name == "a.txt");
            // Each file holds one byte of UTF-8 text, so the two files total 2.
            Assert.Equal(2, objHeader.GetFullSize());
            objHeader.RemoveFile(objA);
            Assert.False(objHeader.Exists(objA));
            Assert.Equal("b.txt", Assert.Single(objHeader.ArrayCurrentFileInfos).Name);
            Assert.Same(objHeader.ArrayCurrentFileInfos[0], objHeader.GetFileInfo(objHeader.ArrayCurrentFileInfos[0]));
            objHeader.AddFile(objA);
            Assert.True(objHeader.Exists(objA));
            // Adding the file back takes it off the removed list again.
            Assert.Empty(objHeader.ArrayRemovedFileInfos);
            Assert.Equal("1.0.0.0", objHeader.GetVersion());
            objHeader.VersionMinorCode = " ";
            // A blank minor code shortens the version string from four parts to two.
            Assert.Equal("1.0", objHeader.GetVersion());
        }

        [Fact]
        public void ReplacedFileIsShippedByTheChangesPackage()
        {
            DateTime dtOld = new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            string sSource = MakeFolder("src", dtOld, "a.txt", "old a", "b.txt", "b");
            BRAVAFENPckgHeader objTargetHeader = BRAVAFENPackager.GenerateHeaderFromFolder(sSource);
            BRAVAFENPckg objPackage = BRAVAFENPackager.GenerateFromFolder(sSource);
            string sNewer = MakeFolder("newer", dtOld.AddDays(1), "a.txt", "new a");
            // The newer a.txt replaces the entry taken from sSource, so the changes package
            // against sSource's own header ships only that file.
            objPackage.AddNewFile(new BRAVAFENPckgFile(sNewer, new FileStream(Path.Combine(sNewer, "a.txt"), FileMode.Open, FileAccess.Read)));
            BRAVAFENPckg objChanges = objPackage.GetChangesPackage(objTargetHeader);
            Assert.Equal("new a", System.Text.Encoding.ASCII.GetString(Assert.Single(objChanges.ArrayCurrentFiles).FileBytes));
            objPackage.Dispose();
        }

        [Fact]
        public void UnchangedFolderGivesEmptyChangesAndMissingRootIsRefused()
        {
            string sSource = MakeFolder("src", DateTime.UtcNow, "a.txt", "a");
            BRAVAFENPckg objPackage = BRAVAFENPackager.GenerateFromFolder(sSource);
            BRAVAFENPckg objChanges = objPackage.GetChangesPackage(BRAVAFENPackager.GenerateHeaderFromFolder(sSource));
            Assert.Empty(objChanges.ArrayCurrentFiles);
            Assert.Empty(objChanges.Header.ArrayRemovedFileInfos);
            // Applying a package to a folder that does not exist throws rather than creating the
            // folder.
            Assert.Throws<DirectoryNotFoundException>(() => BRAVAFENPackager.SavePackageToDirectory(objPackage, Path.Combine(_sDir, "none")));
            objPackage.Header.RemoveFile(objPackage.Header.ArrayCurrentFileInfos[0]);
            // Only the file's header entry was removed, which is enough for applying the package
            // to delete it from the folder.
            BRAVAFENPackager.SavePackageToDirectory(objPackage, sSource);
            objPackage.Dispose();
            Assert.False(File.Exists(Path.Combine(sSource, "a.txt")));
        }

        [Fact]
        public void FileHoldingAnotherTypeIsRefusedBeforeItIsBuilt()
        {
            string sFile = Path.Combine(_sDir, "other.pckg");
            using (FileStream fs = new FileStream(sFile, FileMode.Create))
            {
                // The file holds a serialized System.Version rather than a package, so Deserialize
                // must throw SerializationException instead of returning an object.
                new BinaryFormatter().Serialize(fs, new Version(1, 2));
            }
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => BRAVAFENPckgSerializerConfiguration.Deserialize(sFile, Path.Combine(_sDir, "temp")));
        }
    }
}
