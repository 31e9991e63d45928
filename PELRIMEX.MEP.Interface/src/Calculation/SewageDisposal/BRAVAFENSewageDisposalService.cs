using System;
using System.IO;
using System.Xml.Serialization;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump;
using PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal
{
    /// <summary>
    /// Keeps one sewage disposal calculation per document, as XML in the user's local application
    /// data. The document name comes from BRAVAFENHydraulicPumpService.OnCurrentDocName, which the
    /// SewageDisposal command wires.
    /// </summary>
    public static class BRAVAFENSewageDisposalService
    {
        private static readonly XmlSerializer _oSerializer = new XmlSerializer(typeof(SewageDisposalCalc));

        /// <summary>
        /// The stored calculation of the current document, or a new one with the default inputs.
        /// </summary>
        public static SewageDisposalCalc GetModelCalc()
        {
            string sFile = GetModelFile();
            if (!File.Exists(sFile))
                return new SewageDisposalCalc();
            using (FileStream oStream = File.OpenRead(sFile))
                return (SewageDisposalCalc)_oSerializer.Deserialize(oStream);
        }

        public static void SaveModelCalc(SewageDisposalCalc objCalc)
        {
            string sFile = GetModelFile();
            Directory.CreateDirectory(Path.GetDirectoryName(sFile));
            using (FileStream oStream = File.Create(sFile))
                _oSerializer.Serialize(oStream, objCalc);
        }

        private static string GetModelFile()
        {
            string sDocName = "Document";
            if (BRAVAFENHydraulicPumpService.OnCurrentDocName != null)
                BRAVAFENHydraulicPumpService.OnCurrentDocName(ref sDocName);
            foreach (char c in Path.GetInvalidFileNameChars())
                sDocName = sDocName.Replace(c, '_');
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PELRIMEX", "MEP", "SewageDisposal", sDocName + ".xml");
        }
    }
}
