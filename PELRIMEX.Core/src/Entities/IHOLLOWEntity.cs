using System.Linq;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Basic interface for collections that hover metadata over an outer collection value.
    /// </summary>
    public interface IHOLLOWEntity
    {
        /// <summary>
        /// Tries to load the required data from the specified outer collection.
        /// </summary>
        /// <returns>True when the data is loaded, false when it's not.</returns>
        bool TryLoad();
    }
}
