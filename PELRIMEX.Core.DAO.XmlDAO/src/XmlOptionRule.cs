using System.Collections.Generic;
using System.Collections.ObjectModel;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Option rule as read from an OPTR_ file: &lt;rule nb desc&gt;&lt;lnkg gnb/&gt;, the groups in position order.
    /// </summary>
    internal class XmlOptionRule : IEDITABLE_OPTION_RULE
    {
        private GenericDualList<IEDITABLE_OPTION_GROUP, IOPTION_GROUP> _lstGroups;
        private ReadOnlyCollection<IOPTION_GROUP> _lstReadOnlyGroups;

        public XmlOptionRule(ILIBRARY objLibrary) : this(objLibrary, null) { }

        public XmlOptionRule(ILIBRARY objLibrary, string sNumber)
        {
            Library = objLibrary;
            Number = sNumber;
            List<IOPTION_GROUP> lstGroups = new List<IOPTION_GROUP>();
            _lstGroups = new GenericDualList<IEDITABLE_OPTION_GROUP, IOPTION_GROUP>(lstGroups);
            _lstReadOnlyGroups = new ReadOnlyCollection<IOPTION_GROUP>(lstGroups);
        }

        public void AddGroup(IEDITABLE_OPTION_GROUP objGroup) { _lstGroups.Add(objGroup); }

        public ILIBRARY Library { get; }
        public string Number { get; set; }
        public string Description { get; set; }
        public IList<IEDITABLE_OPTION_GROUP> Groups { get { return _lstGroups; } }

        ReadOnlyCollection<IOPTION_GROUP> IOPTION_RULE.Groups { get { return _lstReadOnlyGroups; } }
    }

    /// <summary>
    /// Limitation as read from an OPTL_ file: choosing OptionLimiter at the limiter position of the
    /// rule allows AllowedOption at the allowed position.
    /// </summary>
    internal class XmlOptionLimitation : IEDITABLE_OPTION_LIMITATION
    {
        public XmlOptionLimitation(ILIBRARY objLibrary)
        {
            Library = objLibrary;
        }

        public ILIBRARY Library { get; }
        public IOPTION_RULE OptionLimiterRule { get; set; }
        public int OptionLimiterRulePositionOrder { get; set; }
        public IOPTION OptionLimiter { get; set; }
        public int AllowedOptionRulePositionOrder { get; set; }
        public IOPTION AllowedOption { get; set; }
    }
}
