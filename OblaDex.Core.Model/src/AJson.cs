/*
 * Gives every subclass a GetJsonFormat that serializes the public properties of the object's
 * runtime type with JavaScriptSerializer.
 */
using System.Web.Script.Serialization;

namespace OblaDex.Core.Model
{
    public abstract class AJson : IJson
    {
        public string GetJsonFormat()
        {
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
            return js.Serialize(this);
        }
    }
}
