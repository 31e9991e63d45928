/*
 * Phase model that carries the Revit element id of a phase alongside the name and selection flag
 * inherited from ModelPhase; the default constructor leaves the id null.
 */
using PELRIMEX.Common.Interface.Models;

namespace PELRIMEX.PlugIn.Revit
{
    public class PELRIMEXRevitPhase : ModelPhase
    {
        private Autodesk.Revit.DB.ElementId _objID;

        public PELRIMEXRevitPhase()
        {
            this.ID = null;
        }

        public PELRIMEXRevitPhase(string sName, Autodesk.Revit.DB.ElementId objId, bool bIsSelected)
        {
            this.Name = sName;
            this.IsSelected = bIsSelected;
            this.ID = objId;
        }

        public Autodesk.Revit.DB.ElementId ID
        {
            get { return _objID; }
            set { _objID = value; }
        }
    }
}
