/*
 * Loads and saves the rainwater dialog's output list. Both calls build the file path through
 * GetOutputsFile, which asks the host for the document name at call time, so a save after a load
 * writes to the same file only if the host reports the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using PELRIMEX.MEP.Interface.Calculation.Rainwater.Model;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater
{
    /// <summary>
    /// The host sets OnCurrentDocName while the rainwater dialog is open. The outputs listed in
    /// the dialog are kept per document, as XML in the user's local application data.
    /// </summary>
    public static class BRAVAFENRainwaterService
    {
        public delegate void CurrentDocName(ref string sDocName);

        public static CurrentDocName OnCurrentDocName;

        private static readonly XmlSerializer _oSerializer = new XmlSerializer(typeof(List<BRAVAFENRainwaterOutput>));

        public static List<BRAVAFENRainwaterOutput> GetOutputs()
        {
            string sFile = GetOutputsFile();
            // A missing file gives an empty list, so a document with no saved outputs starts with
            // none.
            if (!File.Exists(sFile))
                return new List<BRAVAFENRainwaterOutput>();
            using (FileStream oStream = File.OpenRead(sFile))
                return (List<BRAVAFENRainwaterOutput>)_oSerializer.Deserialize(oStream);
        }

        public static void SaveOutputs(List<BRAVAFENRainwaterOutput> lstOutputs)
        {
            string sFile = GetOutputsFile();
            // CreateDirectory makes any missing folders and does nothing if they already exist.
            Directory.CreateDirectory(Path.GetDirectoryName(sFile));
            // File.Create truncates an existing file, so each save replaces the whole stored list.
            using (FileStream oStream = File.Create(sFile))
                _oSerializer.Serialize(oStream, lstOutputs);
        }

        private static string GetOutputsFile()
        {
            // This name is used when no handler is attached; a handler may overwrite it through
            // the ref parameter.
            string sDocName = "Document";
            if (OnCurrentDocName != null)
                OnCurrentDocName(ref sDocName);
            // Each invalid file-name character becomes '_', e.g. "A/B" becomes "A_B", so names
            // that differ only in such characters share one file.
            foreach (char c in Path.GetInvalidFileNameChars())
                sDocName = sDocName.Replace(c, '_');
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PELRIMEX", "MEP", "Rainwater", sDocName + ".xml");
        }
    }
}
