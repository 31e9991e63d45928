/*
 * Stores and reloads a list of sites (name, description and linked element ids) as one Extensible
 * Storage entity on the ProjectInfo element, in a schema separate from the FSR parameters. Names
 * and descriptions go into parallel arrays. Every site's element ids are packed into one array,
 * with a per-site count array that LoadExtensibleStorage uses to cut it back into per-site lists.
 * GetSchema supplies the schema for both directions and creates it under the fixed GUID on first
 * use.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PELRIMEX.Interface.Model;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    public class SiteExtensibleStorageController
    {
        /// <summary>
        /// The GUID differs from the FSR schema's, so the site entity and the FSR entity coexist on
        /// the same ProjectInfo without replacing each other.
        /// </summary>
        public static Guid CONTS_GUID_SITE_PARAM_SCHEMA = new Guid("5FB9A382-83AD-4BFD-B7BB-609412A6598A");

        /// <summary>
        /// Returns false only for a null objProjectInfo; each call rewrites the whole site list.
        /// </summary>
        public static bool SetExtensibleStorage(ProjectInfo objProjectInfo, IList<Site> lstSites)
        {
            if (objProjectInfo == null) return false;

            Schema objSchema = SiteExtensibleStorageController.GetSchema();
            Entity objEntity = new Entity(objSchema);

            IList<string> lstName = new List<string>();
            IList<string> lstDescription = new List<string>();
            IList<int> lstElementsIndex = new List<int>();
            IList<ElementId> lstElementIds = new List<ElementId>();

            foreach (Site objSite in lstSites)
            {
                lstName.Add(objSite.Name);
                lstDescription.Add(objSite.Description);
                // The count comes from ElementsIdsQtd, not from the ElementsIds list appended
                // next, so the two must agree for the slices read back on load to line up.
                lstElementsIndex.Add(objSite.ElementsIdsQtd);
                ConvertListObjectToListElementIds(objSite.ElementsIds, lstElementIds);
            }

            objEntity.Set<IList<string>>(objSchema.GetField(SiteParamStorageFields.Site_Name.ToString()), lstName);
            objEntity.Set<IList<string>>(objSchema.GetField(SiteParamStorageFields.Site_Description.ToString()), lstDescription);
            objEntity.Set<IList<int>>(objSchema.GetField(SiteParamStorageFields.Site_ElementsIndex.ToString()), lstElementsIndex);
            objEntity.Set<IList<ElementId>>(objSchema.GetField(SiteParamStorageFields.Site_ElementsPelrimex.ToString()), lstElementIds);
            // Replaces any site entity already on ProjectInfo and, like any document change, needs
            // an open transaction.
            objProjectInfo.SetEntity(objEntity);

            return true;
        }

        /// <summary>
        /// Returns false for a null objProjectInfo or when no valid site entity exists; otherwise
        /// it appends the rebuilt sites to lstSites without clearing it.
        /// </summary>
        public static bool LoadExtensibleStorage(ProjectInfo objProjectInfo, ref IList<Site> lstSites)
        {
            if (objProjectInfo == null) return false;

            //Get schema
            Schema objSchema = SiteExtensibleStorageController.GetSchema();
            if (objSchema == null) return false;

            //Read entity
            Entity objEntity = objProjectInfo.GetEntity(objSchema);
            if ((objEntity == null) || (!objEntity.IsValid())) return false;

            //data will be load.
            IList<string> lstName = new List<string>();
            IList<string> lstDescription = new List<string>();
            IList<int> lstElementsIndex = new List<int>();
            IList<ElementId> lstElementIds = new List<ElementId>();

            Field field = objSchema.GetField(SiteParamStorageFields.Site_Name.ToString());
            if (field != null)
            {
                lstName = objEntity.Get<IList<string>>(field);
            }

            field = objSchema.GetField(SiteParamStorageFields.Site_Description.ToString());
            if (field != null)
            {
                lstDescription = objEntity.Get<IList<string>>(field);
            }

            field = objSchema.GetField(SiteParamStorageFields.Site_ElementsIndex.ToString());
            if (field != null)
            {
                lstElementsIndex = objEntity.Get<IList<int>>(field);
            }

            field = objSchema.GetField(SiteParamStorageFields.Site_ElementsPelrimex.ToString());
            if (field != null)
            {
                lstElementIds = objEntity.Get<IList<ElementId>>(field);
            }

            // Descriptions and counts are indexed by name position, so each array needs at least
            // lstName.Count entries.
            for (int i = 0; i < lstName.Count; i++)
            {
                Site objSite = new Site(lstName[i], lstDescription[i]);                
                objSite.ElementsIds = SiteExtensibleStorageController.ConvertListElementIds(lstElementIds, lstElementsIndex, i);                
                lstSites.Add(objSite);
            }

            return true;
        }

        /// <summary>
        /// Finds the site schema by GUID, or builds it with four public array fields named after
        /// SiteParamStorageFields members.
        /// </summary>
        private static Schema GetSchema()
        {
            Schema schema = Schema.Lookup(CONTS_GUID_SITE_PARAM_SCHEMA);
            if (schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(CONTS_GUID_SITE_PARAM_SCHEMA);
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
                schemaBuilder.AddArrayField(SiteParamStorageFields.Site_Name.ToString(), typeof(string));
                schemaBuilder.AddArrayField(SiteParamStorageFields.Site_Description.ToString(), typeof(string));
                schemaBuilder.AddArrayField(SiteParamStorageFields.Site_ElementsIndex.ToString(), typeof(int));
                schemaBuilder.AddArrayField(SiteParamStorageFields.Site_ElementsPelrimex.ToString(), typeof(ElementId));
                schemaBuilder.SetSchemaName("SiteSchema");

                schema = schemaBuilder.Finish();
            }
            return schema;
        }

        /// <summary>
        /// Skips the ids of earlier sites by summing their counts, then copies count[iIndex] ids.
        /// With counts [1,2] and ids [x,y,z], site 1 gets y,z.
        /// </summary>
        private static List<object> ConvertListElementIds(IList<ElementId> lstIds, IList<int> lstEleIndex, int iIndex)
        {
            List<object> lstObjects = new List<object>();

            int iStart = 0;
            int iEnd = 0;
            for (int index = 0; index < lstEleIndex.Count; index++)
            {
                if (index < iIndex)
                {
                    iStart = iStart + lstEleIndex[index];
                    continue;
                }
                else if (index > iIndex)
                {
                    break;
                }
                else if (index == iIndex)
                {
                    iEnd = iStart + lstEleIndex[index];
                    for (int y = iStart; y < iEnd; y++)
                    {
                        lstObjects.Add(lstIds[y]);
                    }
                }
            }

            return lstObjects;
        }

        /// <summary>
        /// Appends ids in site order; an object that is not an ElementId is added as null.
        /// </summary>
        private static void ConvertListObjectToListElementIds(IList<Object> lstObjects, IList<ElementId> lstElements)
        {
            foreach (object objTmp in lstObjects)
            {
                lstElements.Add(objTmp as ElementId);
            }
            return;
        }
    }//end clas File
}//end namespace
