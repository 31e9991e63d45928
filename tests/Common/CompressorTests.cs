/*
 * Round-trips folders through Compressor's tar.gz packing and unpacking and checks the progress
 * events it raises. Each test writes its input under a private temporary root with Write, unpacks
 * into a back folder beside it and compares the contents. One test builds an archive by hand with
 * SharpZipLib's TarOutputStream, so that DecompressFile is given an entry whose path climbs above
 * the output folder. Dispose removes the whole root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using PELRIMEX.Common.Interface;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    public class CompressorTests : IDisposable
    {
        private readonly string _sRoot = Path.Combine(Path.GetTempPath(), "c001-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_sRoot)) Directory.Delete(_sRoot, true);
        }

        /// <summary>
        /// Creates any missing parent folders, so a nested path can be written in one call; the
        /// full path is returned so it can be passed as an extra file.
        /// </summary>
        private string Write(string sRelative, string sText)
        {
            string sPath = Path.Combine(_sRoot, sRelative);
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, sText);
            return sPath;
        }

        [Fact]
        public void FolderPackedToTarGzUnpacksTheSame()
        {
            Write("in/a.txt", "alpha");
            Write("in/sub/deep/b.txt", "beta");
            string sExtra = Write("extra.txt", "gamma");
            string sTgz = Path.Combine(_sRoot, "out.tar.gz");
            Compressor objCompressor = new Compressor();
            var lstProgress = new List<int>();
            int iFinished = 0;
            objCompressor.ProgressChanged += (s, p) => lstProgress.Add(p);
            objCompressor.ProgressFinished += s => iFinished++;

            // The extra file is packed at the archive root, which is why it comes back as
            // back/extra.txt beside a.txt.
            objCompressor.CompressFolder(sTgz, Path.Combine(_sRoot, "in"), new[] { sExtra });
            objCompressor.DecompressFile(sTgz, Path.Combine(_sRoot, "back"));

            Assert.Equal("alpha", File.ReadAllText(Path.Combine(_sRoot, "back", "a.txt")));
            Assert.Equal("beta", File.ReadAllText(Path.Combine(_sRoot, "back", "sub", "deep", "b.txt")));
            Assert.Equal("gamma", File.ReadAllText(Path.Combine(_sRoot, "back", "extra.txt")));
            // Two finished events, because the same instance both packed and unpacked; the last
            // progress value reported is expected to be 100.
            Assert.Equal(2, iFinished);
            Assert.Equal(100, lstProgress.Last());
        }

        [Fact]
        public void ArchiveOpenForReadingElsewhereStillUnpacks()
        {
            Write("in/a.txt", "alpha");
            string sTgz = Path.Combine(_sRoot, "open.tar.gz");
            // Null is passed for the extra files.
            new Compressor().CompressFolder(sTgz, Path.Combine(_sRoot, "in"), null);
            // FileShare.Read lets another reader hold the archive open, and DecompressFile is
            // expected to read it while this handle is still open.
            using (File.Open(sTgz, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                new Compressor().DecompressFile(sTgz, Path.Combine(_sRoot, "back"));
            }
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(_sRoot, "back", "a.txt")));
        }

        [Fact]
        public void CompressFoldersTakesOnlyMatchingFolders()
        {
            Write("in/x/Graphics/g.txt", "g");
            Write("in/x/Other/o.txt", "o");
            string sTgz = Path.Combine(_sRoot, "f.tar.gz");
            // The pattern is lower case while the folder is named Graphics, so the match ignores
            // letter case, and the folder Other is left out.
            new Compressor().CompressFolders(sTgz, Path.Combine(_sRoot, "in"), "graphics", null);
            new Compressor().DecompressFile(sTgz, Path.Combine(_sRoot, "back"));

            string[] arrFiles = Directory.GetFiles(Path.Combine(_sRoot, "back"), "*", SearchOption.AllDirectories);
            Assert.Single(arrFiles);
            Assert.Equal("g.txt", Path.GetFileName(arrFiles[0]));
        }

        [Fact]
        public void EntryLeavingTheOutputFolderFailsTheExtraction()
        {
            string sTgz = Path.Combine(_sRoot, "evil.tar.gz");
            Directory.CreateDirectory(_sRoot);
            using (var objTar = new TarOutputStream(new GZipOutputStream(File.Create(sTgz)), System.Text.Encoding.UTF8))
            {
                byte[] arrData = { 1, 2, 3 };
                // The entry name starts with ../, so joined to the output folder it would resolve
                // into _sRoot itself.
                TarEntry objEntry = TarEntry.CreateTarEntry("../escaped.txt");
                objEntry.Size = arrData.Length;
                objTar.PutNextEntry(objEntry);
                objTar.Write(arrData, 0, arrData.Length);
                objTar.CloseEntry();
            }
            Exception excFailure = null;
            int iFinished = 0;
            Compressor objCompressor = new Compressor();
            objCompressor.ProgressFailed += (s, e) => excFailure = e;
            objCompressor.ProgressFinished += s => iFinished++;

            objCompressor.DecompressFile(sTgz, Path.Combine(_sRoot, "back"));

            // The failure is reported through ProgressFailed as an IOException rather than thrown.
            // No finished event follows, and nothing is written outside the output folder.
            Assert.IsType<IOException>(excFailure);
            Assert.Equal(0, iFinished);
            Assert.False(File.Exists(Path.Combine(_sRoot, "escaped.txt")));
        }
    }
}
