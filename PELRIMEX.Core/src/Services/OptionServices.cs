using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// Finish options of a location's libraries: groups, options and the limitations of a rule.
    /// </summary>
    public class OptionServices
    {
        private IOptionDAO _objOptionDAO;

        internal OptionServices(IOptionDAO objOptionDAO)
        {
            _objOptionDAO = objOptionDAO;
        }

        public IOPTION_GROUP GetOptionGroup(ILIBRARY objLibrary, string sGroupNumber)
        {
            return _objOptionDAO.GetOptionGroup(objLibrary, sGroupNumber);
        }

        public IOPTION GetOption(ILIBRARY objLibrary, string sOptionNumber)
        {
            return _objOptionDAO.GetOption(objLibrary, sOptionNumber);
        }

        /// <summary>
        /// The option of the group shown under this display number, or null.
        /// </summary>
        public IOPTION GetOption(ILIBRARY objLibrary, IOPTION_GROUP objGroup, string sOptionDisplayNumber)
        {
            return objGroup.Options.FirstOrDefault(objOption => string.Equals(objOption.DisplayNumber, sOptionDisplayNumber, StringComparison.InvariantCultureIgnoreCase));
        }

        public IList<IOPTION_LIMITATION> GetLimitations(IOPTION_RULE objRule)
        {
            List<IOPTION_LIMITATION> lstLimitations = new List<IOPTION_LIMITATION>();
            if (objRule != null)
                _objOptionDAO.LoadOptionLimitationList(lstLimitations, objRule);
            return lstLimitations;
        }
    }
}
