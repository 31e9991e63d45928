/*
 * Anything that can return itself as a JSON string.
 */
using System.Web.Script.Serialization;

namespace OblaDex.Core.Model
{
    public interface IJson
    {
        string GetJsonFormat();
    }
}
