/*
 * Reads a package file back with BinaryFormatter. The temp folder is set before deserializing, so
 * the setting is already in place when the formatter rebuilds the file objects, and it is recorded
 * on the package afterwards. The package's OnDeserialization callback rebuilds its lookup map
 * during Deserialize.
 */
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace JaldeFen.Utilities.Packager
{
    public static class BRAVAFENPckgSerializerConfiguration
    {
        public static void SetDeserializationRootTempFolder(string sBaseTempFolder)
        {
            BRAVAFENPckgFile.DoSetDeserializationRootTempFolder(sBaseTempFolder);
        }
        public static BRAVAFENPckg Deserialize(string sFile, string sBaseTempFolder)
        {
            BRAVAFENPckgFile.DoSetDeserializationRootTempFolder(sBaseTempFolder);
            FileStream fs = new FileStream(sFile, FileMode.Open, FileAccess.Read);
            try
            {
                BinaryFormatter objFormatter = new BinaryFormatter();
                objFormatter.Binder = new AssemblyVersionIgnorerSerializationBinder();
                objFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
                BRAVAFENPckg objPackage = (BRAVAFENPckg)objFormatter.Deserialize(fs);
                objPackage.SetDeserializedPath(sBaseTempFolder);
                return objPackage;
            }
            finally
            {
                // The stream is closed whether deserializing succeeds or throws, including an
                // InvalidCastException when the stream holds another type.
                fs.Close();
            }
        }
    }
}
