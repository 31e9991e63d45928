using System.Collections.Generic;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Option Rule properties.
    /// </summary>
    public interface IEDITABLE_OPTION_RULE: IOPTION_RULE, IIDSEntity
    {
        /// <summary>
        /// Gets or sets the description of the option rule.
        /// </summary>
        new string Description { get; set; }

        /// <summary>
        /// Gets the editable list of option groups (read-only). The groups containing options to be chosen, when the rule is applied.
        /// </summary>
        new IList<IEDITABLE_OPTION_GROUP> Groups { get; }
    }
}
