using System.Collections.ObjectModel;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Option Rule properties.
    /// </summary>
    public interface IOPTION_RULE: IIDSEntity
    {
        /// <summary>
        /// Gets the library the option rule belongs to (read-only).
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// Gets the number of the option rule.
        /// </summary>
        string Number { get; }
        
        /// <summary>
        /// Gets the description of the option rule.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the list of option groups (read-only). The groups containing options to be chosen, when the rule is applied.
        /// </summary>
        ReadOnlyCollection<IOPTION_GROUP> Groups { get; }
    }
}
