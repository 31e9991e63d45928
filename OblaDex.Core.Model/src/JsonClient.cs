/*
 * Pairs a JSON string with a file name; both are fixed once the object is constructed.
 */
namespace OblaDex.Core.Model
{
    public class JsonClient
    {
        public string Json { get; private set; }
        public string FileName { get; private set; }

        public JsonClient(string sJson, string sFileName)
        {
            Json = sJson;
            FileName = sFileName;
        }
    }
}
