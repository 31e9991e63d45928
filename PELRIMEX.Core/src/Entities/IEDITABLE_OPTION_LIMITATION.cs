namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Option Limitation properties.
    /// </summary>
    public interface IEDITABLE_OPTION_LIMITATION: IOPTION_LIMITATION, IIDSEntity
    {
        /// <summary>
        /// Gets or sets the option limiter rule.
        /// </summary>
        new IOPTION_RULE OptionLimiterRule { get; set; }

        /// <summary>
        /// Gets or sets the option limiter rule position order.
        /// </summary>
        new int OptionLimiterRulePositionOrder { get; set; }
        
        /// <summary>
        /// Gets or sets the option limiter.
        /// </summary>
        new IOPTION OptionLimiter { get; set; }
        
        /// <summary>
        /// Gets or sets the allowed option rule position order.
        /// </summary>
        new int AllowedOptionRulePositionOrder { get; set; }
        
        /// <summary>
        /// Gets or sets the allowed option.
        /// </summary>
        new IOPTION AllowedOption { get; set; }
    }
}
