namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Option Limitation properties.
    /// </summary>
    public interface IOPTION_LIMITATION: IIDSEntity
    {
        /// <summary>
        /// Gets the library that the option limitation belongs to (read-only).
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// Gets the option limiter rule.
        /// </summary>
        IOPTION_RULE OptionLimiterRule { get; }

        /// <summary>
        /// Gets the option limiter rule position order.
        /// </summary>
        int OptionLimiterRulePositionOrder { get; }
        
        /// <summary>
        /// Gets the option limiter.
        /// </summary>
        IOPTION OptionLimiter { get; }
        
        /// <summary>
        /// Gets the allowed option rule position order.
        /// </summary>
        int AllowedOptionRulePositionOrder { get; }
        
        /// <summary>
        /// Gets the allowed option.
        /// </summary>
        IOPTION AllowedOption { get; }
    }
}
