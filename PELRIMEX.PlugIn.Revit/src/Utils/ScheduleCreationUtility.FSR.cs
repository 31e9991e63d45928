using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using PELRIMEX.Interface.Model.FSR;

namespace PELRIMEX.PlugIn.Revit.Utils
{
    public partial class ScheduleCreationUtility
    {
        /// <summary>
        /// The FSR table of the given parameters (their names are the family's parameter names).
        /// </summary>
        public bool CreateAndAddSchedule(UIDocument objUIDoc, List<ParameterModel> lstParameters, ref object oTableId)
        {
            return CreateAndAddSchedule(objUIDoc, lstParameters.Select(p => p.Name), ref oTableId);
        }
    }
}
