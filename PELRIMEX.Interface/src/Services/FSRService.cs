using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Interface.Model;
using PELRIMEX.Interface.UI.ViewModel;
using PELRIMEX.Interface.Model.FSR;
using PELRIMEX.Interface.Model.FSR.FunctionCompiler;

namespace PELRIMEX.Interface.Services
{
    /// <summary>
    /// Services for FSR (Export, FSRExport, BIMComp)
    /// </summary>
    public class FSRService
    {
        /// <summary>
        /// Create Room Tag or Generic Annotation for Export
        /// </summary>
        /// <param name="lstParameters"></param>
        /// <param name="oTableId"></param>
        /// <param name="oFamilyInstanceId"></param>
        /// <param name="ret"></param>
        public static CreateTable OnCreateTable;
        /// <summary>
        /// The table and family instance ids are passed by ref so the host can return the
        /// ids it created; ret reports success.
        /// </summary>
        public delegate void CreateTable(List<ParameterModel> lstParameters, ref Object oTableId, ref Object oFamilyInstanceId, out bool ret);

        public static UpdateTable OnUpdateTable;
        public delegate void UpdateTable(List<ParameterModel> lstParameters, ref Object oTableId, ref Object oFamilyInstanceId, out bool ret);

        /// <summary>
        /// Update Area Value from BIM Model considering the Linked Objects (Open in FSR Export)
        /// </summary>
        /// <param name="paramModel"></param>
        public static GetAreaByLinkedObjects OnSelectArea;
        /// <summary>
        /// SelectObjects is passed through to the host; the area comes back in ret.
        /// </summary>
        public delegate void GetAreaByLinkedObjects(ParameterModel paramModel, bool SelectObjects, out double ret);  

        /// <summary>
        /// Update Dimension Value from BIM Model considering the Linked Objects (Open in FSR Export)
        /// </summary>
        /// <param name="paramModel"></param>
        public static GetDimensionByLinkedObjects OnSelectDimension;
        public delegate void GetDimensionByLinkedObjects(ParameterModel paramModel, bool SelectObjects, out double ret);

        /// <summary>
        /// Update BimFilter Value from BIM Model considering the Linked Objects (Open in FSR Export)
        /// </summary>
        /// <param name="paramModel"></param>
        public static GetBimFilterByLinkedObjects OnSelectBimFilter;
        public delegate void GetBimFilterByLinkedObjects(ParameterModel paramModel, bool SelectObjects, out double ret);

        /// <summary>
        /// Save a new Table in Extensible Storage
        /// </summary>
        /// <param name="lstParameters"></param>
        /// <param name="iConstructionTypeIndex"></param>
        /// <param name="oTableId"></param>
        /// <param name="oFamilyInstanceId"></param>
        /// <param name="ret"></param>
        public static SaveExtensibleStorage OnSaveExstensibleStorage;
        /// <summary>
        /// The table flag tells the host whether it is updating an existing table or saving a new
        /// one.
        /// </summary>
        public delegate void SaveExtensibleStorage(IList<ParameterModel> lstParameters, int iConstructionTypeIndex, Object oTableId, Object oFamilyInstanceId, bool bIsTableUdpate, out bool ret);

        /// <summary>
        /// Load Table data from Extensible Storage
        /// </summary>
        /// <param name="lstParameters"></param>
        /// <param name="iConstructionTypeIndex"></param>
        /// <param name="oTableId"></param>
        /// <param name="oFamilyInstanceId"></param>
        /// <param name="ret"></param>
        public static LoadExtensibleStorage OnLoadExstensibleStorage;
        /// <summary>
        /// Every argument except ret is passed by ref so the host can fill in the stored
        /// parameters, construction type index, compiler context and ids.
        /// </summary>
        public delegate void LoadExtensibleStorage(
            ref IList<ParameterModel> lstParameters,
            ref int iConstructionTypeIndex,
            ref CompilerContextManager oContext,
            ref object oTableId,
            ref object oFamilyInstanceId,
            ref bool bIsTableUdpate,
            out bool ret);

        /// <summary>
        /// Running as in context of plugin PELRIMEX.RevitAddin.
        /// </summary>
        private static bool _bIsRevitMode;

        /// <summary>
        /// Access to instance of the Main View Model
        /// </summary>
        public static FSRMainVM VmFSRMain
        {
            // This static instance is shared by every caller and stays null until it is assigned.
            get { return vmFSRMain; }
            set { vmFSRMain = value; }
        }
        private static FSRMainVM vmFSRMain;

        public static bool IsRevitMode
        {
            get { return _bIsRevitMode; }
            set { _bIsRevitMode = value; }
        }

    }


}
