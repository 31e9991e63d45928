/*
 * Tests how BRAVAFENFile wraps a file from a stream or from bytes, and how it moves and deletes
 * its temporary backing file. It also tests how a binary-serialized copy is written back under a
 * deserialization root folder. That includes replacing an existing longer file and refusing paths
 * that leave the root. The root is a static setting, so Dispose resets it and the class runs in
 * its own xUnit collection; each test has its own temp directory.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PelviNex;
using Xunit;

namespace PELRIMEX.Tests.PelviNex
{
    [Collection("DeserializationRoot")]
    public class BRAVAFENFileTests : IDisposable
    {
        /// <summary>
        /// Calls the root setter from inside a subclass, where the tests can reach it.
        /// </summary>
        private class RootedFile : BRAVAFENFile
        {
            public static void SetRoot(string sRoot) { SetDeserializationRootTempFolder(sRoot); }
        }

        private readonly string _sDir = Path.Combine(Path.GetTempPath(), "pvx" + Guid.NewGuid().ToString("N"));

        public BRAVAFENFileTests() { Directory.CreateDirectory(_sDir); }

        public void Dispose()
        {
            // Clearing the root first keeps a later test from deserializing into this test's
            // deleted directory.
            RootedFile.SetRoot(null);
            Directory.Delete(_sDir, true);
        }

        private static object RoundTrip(object obj)
        {
            BinaryFormatter objFormatter = new BinaryFormatter();
            using (MemoryStream objMem = new MemoryStream())
            {
                objFormatter.Serialize(objMem, obj);
                // Rewinds so that Deserialize reads from the first byte written.
                objMem.Position = 0;
                return objFormatter.Deserialize(objMem);
            }
        }

        [Fact]
        public void FileFromStreamWrapsItAndCarriesItsInfo()
        {
            string sPath = Path.Combine(_sDir, "a.txt");
            File.WriteAllText(sPath, "hello");
            BRAVAFENFile objFile = new BRAVAFENFile(new FileStream(sPath, FileMode.Open, FileAccess.Read));
            Assert.Equal("a.txt", objFile.FileInfo.Name);
            // FilePath holds the directory and Name the file name, so the two combine back to the
            // source path.
            Assert.Equal(_sDir, objFile.FileInfo.FilePath);
            Assert.Equal(5, objFile.FileInfo.Length);
            Assert.Equal("hello", System.Text.Encoding.ASCII.GetString(objFile.FileBytes));
            Assert.True(objFile.IsFromSameSource(sPath));
            objFile.Dispose();
            // A file wrapped from an existing stream is not deleted on Dispose, unlike one made
            // from bytes.
            Assert.True(File.Exists(sPath));
        }

        [Fact]
        public void FileFromBytesUsesTempFileMovedAndDeletedOnDispose()
        {
            // Only the last part of the relative path becomes the name; the bytes go to a
            // temporary file, whose path the returned FileStream reports.
            BRAVAFENFile objFile = new BRAVAFENFile(new byte[] { 1, 2, 3 }, Path.Combine("x", "b.bin"));
            Assert.Equal("b.bin", objFile.FileInfo.Name);
            string sTemp = ((FileStream)objFile.GetStream()).Name;
            Assert.True(File.Exists(sTemp));
            // The sub folder does not exist yet, so Move has to create it before the bytes can be
            // read from there.
            string sMoved = Path.Combine(_sDir, "sub", "b.bin");
            objFile.Move(sMoved);
            Assert.False(File.Exists(sTemp));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(sMoved));
            objFile.Dispose();
            Assert.False(File.Exists(sMoved));
        }

        [Fact]
        public void FileFromBytesIsReadWholeAfterItsStreamWasRead()
        {
            BRAVAFENFile objFile = new BRAVAFENFile(new byte[] { 1, 2, 3 }, Path.Combine("x", "f.bin"));
            // Reading one byte moves the stream's position, yet FileBytes must still return all
            // three bytes from the start.
            objFile.GetStream().ReadByte();
            Assert.Equal(new byte[] { 1, 2, 3 }, objFile.FileBytes);
            objFile.Dispose();
        }

        [Fact]
        public void SerializedFileIsRestoredUnderRootFolder()
        {
            RootedFile.SetRoot(_sDir);
            BRAVAFENFile objFile = new BRAVAFENFile(new byte[] { 7, 8 }, Path.Combine("p", "q", "c.bin"));
            BRAVAFENFile objCopy = (BRAVAFENFile)RoundTrip(objFile);
            objFile.Dispose();
            string sRestored = Path.Combine(_sDir, "p", "q", "c.bin");
            // The copy's source is the root joined with the stored relative path, here
            // root/p/q/c.bin.
            Assert.True(objCopy.IsFromSameSource(sRestored));
            Assert.Equal(new byte[] { 7, 8 }, objCopy.FileBytes);
            objCopy.Dispose();
            // Disposing the copy leaves the restored file in place.
            Assert.True(File.Exists(sRestored));
        }

        [Fact]
        public void RestoredFileReplacesALongerOneAndIsReadWholeAfterItsStreamWasRead()
        {
            RootedFile.SetRoot(_sDir);
            Directory.CreateDirectory(Path.Combine(_sDir, "r"));
            // A 4-byte file already sits where the copy is restored. Writing 2 bytes over it
            // without truncating would leave 1,2,9,9, so both checks expect exactly 1,2.
            File.WriteAllBytes(Path.Combine(_sDir, "r", "e.bin"), new byte[] { 9, 9, 9, 9 });
            BRAVAFENFile objFile = new BRAVAFENFile(new byte[] { 1, 2 }, Path.Combine("r", "e.bin"));
            BRAVAFENFile objCopy = (BRAVAFENFile)RoundTrip(objFile);
            objFile.Dispose();
            objCopy.GetStream().ReadByte();
            Assert.Equal(new byte[] { 1, 2 }, objCopy.FileBytes);
            objCopy.Dispose();
            Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(Path.Combine(_sDir, "r", "e.bin")));
        }

        [Fact]
        public void RootedPathIsCutBackAndEscapingPathIsRefused()
        {
            RootedFile.SetRoot(_sDir);
            BRAVAFENFile objFile = new BRAVAFENFile(new byte[] { 1 }, Path.Combine(Path.GetTempPath(), "d.bin"));
            BRAVAFENFile objCopy = (BRAVAFENFile)RoundTrip(objFile);
            // A rooted original path is not used as is: the restored file still lands under the
            // root's full path.
            Assert.StartsWith(Path.GetFullPath(_sDir), ((FileStream)objCopy.GetStream()).Name);
            objCopy.Dispose();
            // Two parent steps would climb out of the root, and a name holding a separator would
            // reach into a subfolder. The round trip must throw ArgumentException or a subtype in
            // both cases.
            objFile.FileInfo.FilePath = Path.Combine("..", "..");
            Assert.ThrowsAny<ArgumentException>(() => RoundTrip(objFile));
            objFile.FileInfo.FilePath = "ok";
            objFile.FileInfo.Name = Path.Combine("x", "y.bin");
            Assert.ThrowsAny<ArgumentException>(() => RoundTrip(objFile));
            objFile.Dispose();
        }
    }
}
