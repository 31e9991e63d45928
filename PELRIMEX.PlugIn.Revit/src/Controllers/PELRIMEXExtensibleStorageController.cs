namespace PELRIMEX.PlugIn.Revit.Controllers
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;
    using Autodesk.Revit.UI;
    using global::PELRIMEX.Common.Interface.Models;
    using global::PELRIMEX.Common.Interface.Services;
    using global::PELRIMEX.Core.Entities;
    using global::PELRIMEX.IO.File.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class PELRIMEXExtensibleStorageController
    {
        /// <summary>
        /// A stored entity is found only through the GUID of the schema it was written with, so
        /// these values tie the code to data already saved in documents.
        /// </summary>
        public static Guid CONTS_GUID_FAMILY_SCHEMA = new Guid("BDEA1906-CBA5-402B-BEA1-76F8AA3A38D9"); // Unique and NEVER change this
        public static Guid CONST_GUID_SYMBOL_SCHEMA = new Guid("CDEA2005-CBA5-402B-BEA1-76F8AA3A38D9"); // Unique and NEVER change this
        public static Guid CONST_GUID_INSTANCE_SCHEMA = new Guid("BEAA000E-8326-483B-A0B1-1D4AE6A0CABA"); // Unique and NEVER change this
        /// <summary>
        /// This is the only instance GUID that SchemaBuilder is used with in this class;
        /// CONST_GUID_INSTANCE_SCHEMA is only ever looked up, so it is found only when something
        /// else has registered it in the session.
        /// </summary>
        public static Guid CONST_GUID_INSTANCE_SCHEMA_v2_0 = new Guid("CFE886C3-2658-4965-A949-69BEA3DD61AB"); // This is version 2.0 of the schema
        /// <summary>
        /// Both version 2.0 builders set this name, so the registered schema is the same whichever
        /// of them runs first.
        /// </summary>
        public static string CONST_INSTANCE_SCHEMA_NAME_V2 = "OFCDInstanceSchema_v2_0";

        /// <summary>
        /// Check if this field belongs to the Family Entity.
        /// </summary>
        /// <param name="enumField">Enumerated field</param>
        /// <returns>True if it belongs, False if it doesn't belong</returns>
        public static bool IsFamily(StorageFields enumField)
        {
            // These four cases are exactly the fields that GetFamilySchema adds. GetEntity and
            // GetSchema test this classifier first, so any field listed here always goes to the
            // Family entity.
            switch (enumField)
            {
                case StorageFields.OFCD_Author:
                case StorageFields.OFCD_Author_GUID:
                case StorageFields.OFCD_Line:
                case StorageFields.OFCD_Line_GUID:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Check if this field belongs to the Symbol Entity.
        /// </summary>
        /// <param name="enumField">Enumerated field</param>
        /// <returns>True if it belongs, False if it doesn't belong</returns>
        public static bool IsSymbol(StorageFields enumField)
        {
            // Matches the four string fields that GetSymbolSchema adds. A field that is in neither
            // this classifier nor IsFamily is sent to the instance schema by GetSchema.
            switch (enumField)
            {
                case StorageFields.OFCD_PartNumber:
                case StorageFields.OFCD_Description:
                case StorageFields.OFCD_PartNumberMirrored:
                case StorageFields.OFCD_DescriptionMirrored:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Check if this field belongs to the Instance Entity.
        /// </summary>
        /// <param name="enumField">Enumerated field</param>
        /// <returns>True if it belongs, False if it doesn't belong</returns>
        public static bool IsInstance(StorageFields enumField)
        {
            // Lists the eight fields that both version 2.0 instance builders add. GetEntity
            // returns null for a field outside all three classifiers, so GetField on such a field
            // returns false.
            switch (enumField)
            {
                case StorageFields.OFCD_FullPartNumber:
                case StorageFields.OFCD_Finishes:
                case StorageFields.OFCD_FinishesCodes:
                case StorageFields.OFCD_Group:
                case StorageFields.OFCD_Price:
                case StorageFields.OFCD_Is3D:
                case StorageFields.OFCD_IsMain:
                case StorageFields.OFCD_TypicalName:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns if the specified Scheme-Field is a string data-type
        /// </summary>
        /// <param name="enField">Scheme Field</param>
        /// <returns>True if it is string, False if it is not</returns>
        public static bool IsString(StorageFields enField)
        {
            // This decides which GetField and SetField overloads accept a field, so a new string
            // field must be added here as well as to a builder. OFCD_Is3D is not listed and falls
            // to default, so only the bool overloads handle it.
            switch (enField)
            {
                case StorageFields.OFCD_Author:
                case StorageFields.OFCD_Author_GUID:
                case StorageFields.OFCD_Line:
                case StorageFields.OFCD_Line_GUID:
                case StorageFields.OFCD_PartNumber:
                case StorageFields.OFCD_Description:
                case StorageFields.OFCD_PartNumberMirrored:
                case StorageFields.OFCD_DescriptionMirrored:
                case StorageFields.OFCD_FullPartNumber:
                case StorageFields.OFCD_Finishes:
                case StorageFields.OFCD_FinishesCodes:
                case StorageFields.OFCD_Group:
                case StorageFields.OFCD_TypicalName:
                    return true;

                // Price and IsMain are named only for readability; they return the same false as
                // the default case.
                case StorageFields.OFCD_Price:
                case StorageFields.OFCD_IsMain:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns if the specified Scheme-Field is a double data-type
        /// </summary>
        /// <param name="enField">Scheme Field</param>
        /// <returns>True if it is double, False if it is not</returns>
        public static bool IsDouble(StorageFields enField)
        {
            // Price is the only double field, so only the double overloads accept it. For example,
            // the double SetField given OFCD_Group returns false at its guard.
            switch (enField)
            {
                case StorageFields.OFCD_Price:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns if the specified Scheme-Field is a bool data-type
        /// </summary>
        /// <param name="enField">Scheme Field</param>
        /// <returns>True if it is bool, False if it is not</returns>
        public static bool IsBool(StorageFields enField)
        {
            // Is3D and IsMain are the two typeof(bool) fields in the instance builders.
            switch (enField)
            {
                case StorageFields.OFCD_Is3D:
                case StorageFields.OFCD_IsMain:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Get the field inside of the ExtensibleStorage
        /// </summary>
        /// <param name="objElement">Object which includes</param>
        /// <param name="enField">Scheme Filed</param>
        /// <param name="sReturn">Value of the requested field, if possible retrieve it.</param>
        /// <returns>True if could be query successfully.</returns>
        public static bool GetField(Autodesk.Revit.DB.Element objElement, StorageFields enField, ref string sReturn)
        {
            // Because of the guard, the type of the ref argument decides which fields are valid.
            // Asking for OFCD_Price through this string overload returns false and leaves sReturn
            // as it was.
            if (!IsString(enField)) return false;
            Schema objSchema = GetSchema(enField);
            // GetEntity returns null when the element does not resolve to the needed Family,
            // FamilySymbol or FamilyInstance, when nothing is stored, when the field is
            // unclassified, or when no instance schema is loaded. Each of these cases gives false
            // here.
            Entity objEntity = GetEntity(enField, objElement);
            if (objEntity == null) return false;
            // Field names equal the enum member names because every builder names its fields with
            // ToString(); renaming an enum member breaks the lookup for data already stored.
            Autodesk.Revit.DB.ExtensibleStorage.Field objField = objSchema.GetField(enField.ToString());
            if (objField != null)
                sReturn = objEntity.Get<string>(objField);
            else
                return false;
            return true;
        }

        /// <summary>
        /// Get the field inside of the ExtensibleStorage
        /// </summary>
        /// <param name="objElement">Object which includes</param>
        /// <param name="enField">Scheme Filed</param>
        /// <param name="dReturn">Value of the requested field, if possible retrieve it.</param>
        /// <returns>True if could be query successfully.</returns>
        public static bool GetField(Autodesk.Revit.DB.Element objElement, StorageFields enField, ref double dReturn)
        {
            if (!IsDouble(enField)) return false;
            Schema objSchema = GetSchema(enField);
            Entity objEntity = GetEntity(enField, objElement);
            if (objEntity == null) return false;
            Autodesk.Revit.DB.ExtensibleStorage.Field objField = objSchema.GetField(enField.ToString());
            if (objField != null)
                dReturn = objEntity.Get<double>(objField, DisplayUnitType.DUT_CURRENCY);
            else
                return false;
            return true;
        }

        /// <summary>
        /// Get the field inside of the ExtensibleStorage
        /// </summary>
        /// <param name="objElement">Object which includes</param>
        /// <param name="enField">Scheme Filed</param>
        /// <param name="bReturn">Value of the requested field, if possible retrieve it.</param>
        /// <returns>True if could be query successfully.</returns>
        public static bool GetField(Autodesk.Revit.DB.Element objElement, StorageFields enField, ref bool bReturn)
        {
            // Only Is3D and IsMain pass this guard. Otherwise the flow is the same as in the
            // string overload.
            if (!IsBool(enField)) return false;
            Schema objSchema = GetSchema(enField);
            Entity objEntity = GetEntity(enField, objElement);
            if (objEntity == null) return false;
            Autodesk.Revit.DB.ExtensibleStorage.Field objField = objSchema.GetField(enField.ToString());
            if (objField != null)
                bReturn = objEntity.Get<bool>(objField);
            else
                return false;
            return true;
        }

        /// <summary>
        /// Set the field inside of the ExtensibleStorage
        /// </summary>
        /// <param name="objElement">Object which includes</param>
        /// <param name="enField">Scheme Filed</param>
        /// <param name="sValue">Value of the to set.</param>
        /// <returns>True if could be set successfully.</returns>
        public static bool SetField(ref Autodesk.Revit.DB.Element objElement, StorageFields enField, string sValue)
        {
            // Unlike GetField, the entity is read straight from objElement without resolving its
            // Family or Symbol. The element passed must therefore carry the field's schema itself:
            // a Family for family fields and a FamilySymbol for symbol fields.
            if (!IsString(enField)) return false;
            Schema objSchema = GetSchema(enField);
            Entity objEntity = objElement.GetEntity(objSchema);
            // Element.GetEntity returns an entity whose IsValid() is false when nothing is stored
            // under the schema. Only an element that already holds this schema's data can be
            // updated, and nothing is created here.
            if (objEntity == null || !objEntity.IsValid()) return false;

            Autodesk.Revit.DB.ExtensibleStorage.Field objField = objSchema.GetField(enField.ToString());
            if (objField != null)
            {
                objEntity.Set<string>(objField, sValue);
                // The stored entity is deleted and the changed one is set in its place. No
                // transaction is opened here, so the caller must already hold one on the element's
                // document.
                objElement.DeleteEntity(objSchema);
                objElement.SetEntity(objEntity);
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Set the field inside of the ExtensibleStorage
        /// </summary>
        /// <param name="objElement">Object which includes</param>
        /// <param name="enField">Scheme Filed</param>
        /// <param name="dValue">Value of the to set.</param>
        /// <returns>True if could be set successfully.</returns>
        public static bool SetField(ref Autodesk.Revit.DB.Element objElement, StorageFields enField, double dValue, Autodesk.Revit.DB.Document objDocument)
        {
            // Only Price passes this guard.
            if (!IsDouble(enField)) return false;
            Schema objSchema = GetSchema(enField);
            Entity objEntity = objElement.GetEntity(objSchema);
            if (objEntity == null || !objEntity.IsValid()) return false;

            Autodesk.Revit.DB.ExtensibleStorage.Field objField = objSchema.GetField(enField.ToString());
            if (objField != null)
            {
                // The value is read as being in the document's current display unit for the
                // field's unit type. The overload without a document always uses currency units
                // instead.
                Units objUnits = objDocument.GetUnits();
                FormatOptions objFormatOptions = objUnits.GetFormatOptions(objField.UnitType);

                objEntity.Set<double>(objField, dValue, objFormatOptions.DisplayUnits);
                objElement.DeleteEntity(objSchema);
                objElement.SetEntity(objEntity);
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Set the field inside of the ExtensibleStorage
        /// </summary>
        /// <param name="objElement">Object which includes</param>
        /// <param name="enField">Scheme Filed</param>
        /// <param name="dValue">Value of the to set.</param>
        /// <returns>True if could be set successfully.</returns>
        public static bool SetField(ref Autodesk.Revit.DB.Element objElement, StorageFields enField, double dValue)
        {
            // Unlike the overload above, this one needs no document and always treats dValue as a
            // currency value.
            if (!IsDouble(enField)) return false;
            Schema objSchema = GetSchema(enField);
            Entity objEntity = objElement.GetEntity(objSchema);
            if (objEntity == null || !objEntity.IsValid()) return false;

            Autodesk.Revit.DB.ExtensibleStorage.Field objField = objSchema.GetField(enField.ToString());
            // Price was built with the currency unit type, so writes must pass a currency display
            // unit.
            if (objField != null)
            {
                objEntity.Set<double>(objField, dValue, DisplayUnitType.DUT_CURRENCY);
                objElement.DeleteEntity(objSchema);
                objElement.SetEntity(objEntity);
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Set the field inside of the ExtensibleStorage
        /// </summary>
        /// <param name="objElement">Object which includes</param>
        /// <param name="enField">Scheme Filed</param>
        /// <param name="bValue">Value of the to set.</param>
        /// <returns>True if could be set successfully.</returns>
        public static bool SetField(ref Autodesk.Revit.DB.Element objElement, StorageFields enField, bool bValue)
        {
            // Same read, change, delete and set sequence as the string overload, limited to the
            // two bool fields.
            if (!IsBool(enField)) return false;
            Schema objSchema = GetSchema(enField);
            Entity objEntity = objElement.GetEntity(objSchema);
            if (objEntity == null || !objEntity.IsValid()) return false;

            Autodesk.Revit.DB.ExtensibleStorage.Field objField = objSchema.GetField(enField.ToString());
            if (objField != null)
            {
                objEntity.Set<bool>(objField, bValue);
                objElement.DeleteEntity(objSchema);
                objElement.SetEntity(objEntity);
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Retrieves the Entity of the Schema for Family
        /// </summary>
        /// <param name="objElement">Instance object to retrieve the Entity</param>
        /// <returns>Entity linked to the Schema</returns>
        public static Entity GetEntityFromFamily(Autodesk.Revit.DB.Element objElement)
        {
            // A Family, FamilySymbol or FamilyInstance is walked up to its Family, so a family
            // field can be read through any of them; any other element type yields null.
            Family objFamily = null;
            if (objElement is Family)
                objFamily = objElement as Family;
            else if (objElement is Autodesk.Revit.DB.FamilySymbol)
                objFamily = (objElement as Autodesk.Revit.DB.FamilySymbol).Family;
            else if (objElement is Autodesk.Revit.DB.FamilyInstance)
                objFamily = (objElement as Autodesk.Revit.DB.FamilyInstance).Symbol.Family;

            if (objFamily == null) return null;
            // GetFamilySchema builds the schema when it is not yet registered, so this lookup is
            // not limited to schemas already loaded.
            Schema objSchema = GetFamilySchema();
            Entity entity = objFamily.GetEntity(objSchema);
            // An entity with IsValid() false means nothing is stored. Both checks map that case to
            // null, so callers only need one null test.
            if (entity == null || !entity.IsValid()) return null;
            return entity;
        }

        /// <summary>
        /// Retrieves the Entity of the Schema for Symbol
        /// </summary>
        /// <param name="objElement">Instance object to retrieve the Entity</param>
        /// <returns>Entity linked to the Schema</returns>
        public static Entity GetEntityFromSymbol(Autodesk.Revit.DB.Element objElement)
        {
            // A Family is not accepted here, since a family has several symbols; an instance
            // resolves to its own Symbol.
            Autodesk.Revit.DB.FamilySymbol objFamilySymbol = null;
            if (objElement is Autodesk.Revit.DB.FamilySymbol)
                objFamilySymbol = objElement as Autodesk.Revit.DB.FamilySymbol;
            else if (objElement is Autodesk.Revit.DB.FamilyInstance)
                objFamilySymbol = (objElement as Autodesk.Revit.DB.FamilyInstance).Symbol;

            if (objFamilySymbol == null) return null;
            Schema objSchema = GetSymbolSchema();
            Entity entity = objFamilySymbol.GetEntity(objSchema);
            if (entity == null || !entity.IsValid()) return null;
            return entity;
        }

        /// <summary>
        /// Retrieves the Entity of the Schema for Instance
        /// </summary>
        /// <param name="objElement">Instance object to retrieve the Entity</param>
        /// <returns>Entity linked to the Schema</returns>
        public static Entity GetEntityFromInstance(Autodesk.Revit.DB.Element objElement, System.Guid sGuid)
        {
            // Only a FamilyInstance is accepted; a symbol or family passed here gives null.
            Autodesk.Revit.DB.FamilyInstance objFamilyInstance = null;
            if (objElement is Autodesk.Revit.DB.FamilyInstance)
                objFamilyInstance = objElement as Autodesk.Revit.DB.FamilyInstance;

            if (objFamilyInstance == null) return null;
            // Lookup only finds schemas loaded in this session; with none loaded, the item has no
            // storage under it.
            Schema objSchema = GetInstanceSchema(sGuid);
            // GetInstanceSchema(Guid) never builds a schema, so a GUID not registered in the
            // session gives null here.
            if (objSchema == null) return null;
            Entity entity = objFamilyInstance.GetEntity(objSchema);
            if (entity == null || !entity.IsValid()) return null;
            return entity;
        }

        /// <summary>
        /// Returns the Schema Entity by passing the Scheme Enumerated and the Revit Instance Element.
        /// </summary>
        /// <param name="enumField">Enumerated Field of the scheme</param>
        /// <param name="objElement">Revit Element Instance</param>
        /// <returns>Entity of the Revit Schema</returns>
        private static Entity GetEntity(StorageFields enumField, Autodesk.Revit.DB.Element objElement)
        {
            Entity entity = null;
            if (IsFamily(enumField)) entity = GetEntityFromFamily(objElement);
            else if (IsSymbol(enumField)) entity = GetEntityFromSymbol(objElement);
            else if (IsInstance(enumField))
            {
                // When the older instance schema is loaded it wins, so instance fields are read
                // from it even if the element also has a version 2.0 entity; otherwise version 2.0
                // is used.
                if (GetInstanceSchema(CONST_GUID_INSTANCE_SCHEMA) == null)
                    entity = GetEntityFromInstance(objElement, CONST_GUID_INSTANCE_SCHEMA_v2_0);
                else
                    entity = GetEntityFromInstance(objElement, CONST_GUID_INSTANCE_SCHEMA);
            }
            else entity = null;
            return entity;
        }

        /// <summary>
        /// Get the Extensible Storage Schema of the Family
        /// </summary>
        /// <returns>Schema object</returns>
        private static Schema GetFamilySchema()
        {
            // Schema.Lookup finds a schema already registered in this session, whether built
            // earlier or brought in with a document, so building happens only on first use.
            Schema schema = Schema.Lookup(CONTS_GUID_FAMILY_SCHEMA);
            if (schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(CONTS_GUID_FAMILY_SCHEMA);
                // Public read and write access levels put no vendor or application restriction on
                // reading or changing this data.
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

                #region Add scheme data fields
                schemaBuilder.AddSimpleField(StorageFields.OFCD_Author.ToString(), typeof(string));
                schemaBuilder.AddSimpleField(StorageFields.OFCD_Line.ToString(), typeof(string));
                schemaBuilder.AddSimpleField(StorageFields.OFCD_Author_GUID.ToString(), typeof(string));
                schemaBuilder.AddSimpleField(StorageFields.OFCD_Line_GUID.ToString(), typeof(string));
                #endregion

                schemaBuilder.SetSchemaName("OFCDFamilySchema");
                // Finish registers the schema for the session, so later Lookup calls with this
                // GUID return it instead of building it again.
                schema = schemaBuilder.Finish();
            }
            return schema;
        }

        /// <summary>
        /// Get the Extensible Storage Schema of the Symbol
        /// </summary>
        /// <returns>Schema object</returns>
        private static Schema GetSymbolSchema()
        {
            // Same lookup-or-build sequence as GetFamilySchema, with four string fields for the
            // part numbers and descriptions and their mirrored forms.
            Schema schema = Schema.Lookup(CONST_GUID_SYMBOL_SCHEMA);
            if (schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(CONST_GUID_SYMBOL_SCHEMA);
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

                #region Add scheme data fields
                schemaBuilder.AddSimpleField(StorageFields.OFCD_PartNumber.ToString(), typeof(string));
                schemaBuilder.AddSimpleField(StorageFields.OFCD_Description.ToString(), typeof(string));
                schemaBuilder.AddSimpleField(StorageFields.OFCD_PartNumberMirrored.ToString(), typeof(string));
                schemaBuilder.AddSimpleField(StorageFields.OFCD_DescriptionMirrored.ToString(), typeof(string));
                #endregion

                schemaBuilder.SetSchemaName("OFCDSymbolSchema");
                schema = schemaBuilder.Finish();
            }
            return schema;
        }

        /// <summary>
        /// Get the Extensible Storage Schema of the Instance
        /// </summary>
        /// <returns>Schema object</returns>
        private static Schema GetInstanceSchema()
        {
            // When the older schema is absent, the version 2.0 schema is built under the v2 GUID.
            // The older GUID is never rebuilt here, nor version 2.0 once built this session.
            Schema schema = Schema.Lookup(CONST_GUID_INSTANCE_SCHEMA) ?? Schema.Lookup(CONST_GUID_INSTANCE_SCHEMA_v2_0);
            if (schema == null)
            {
                Guid g = CONST_GUID_INSTANCE_SCHEMA_v2_0;
                SchemaBuilder schemaBuilder = new SchemaBuilder(g);
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

                #region Add scheme data fields
                // This field list must stay identical to the one in
                // GetInstanceSchema(FamilyInstance, bool). Both register the same GUID, and
                // whichever runs first in a session defines the fields that the name lookups in
                // GetField and SetField find.
                schemaBuilder.AddSimpleField(StorageFields.OFCD_Finishes.ToString(), typeof(string));
                schemaBuilder.AddSimpleField(StorageFields.OFCD_FinishesCodes.ToString(), typeof(string));
                schemaBuilder.AddSimpleField(StorageFields.OFCD_FullPartNumber.ToString(), typeof(string));
                FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField(StorageFields.OFCD_Price.ToString(), typeof(double));
                // Only Price carries a unit type; the other fields have none, so their Get and Set
                // calls pass no display unit.
                fieldBuilder.SetUnitType(UnitType.UT_Currency);
                schemaBuilder.AddSimpleField(StorageFields.OFCD_Group.ToString(), typeof(string));
                schemaBuilder.AddSimpleField(StorageFields.OFCD_Is3D.ToString(), typeof(bool));
                schemaBuilder.AddSimpleField(StorageFields.OFCD_IsMain.ToString(), typeof(bool));
                schemaBuilder.AddSimpleField(StorageFields.OFCD_TypicalName.ToString(), typeof(string));
                #endregion
                schemaBuilder.SetSchemaName(CONST_INSTANCE_SCHEMA_NAME_V2);
                schema = schemaBuilder.Finish();
            }
            return schema;
        }

        /// <summary>
        /// Get the Extensible Storage Schema of the Instance
        /// </summary>
        /// <returns>Schema object</returns>
        private static Schema GetInstanceSchema(System.Guid sGuid)
        {
            // This only looks the schema up; unlike the other schema getters it never builds one,
            // so null means the GUID is not registered in this session.
            return Schema.Lookup(sGuid);
        }

        /// <summary>
        /// Get the Extensible Storage Schema of the Instance
        /// </summary>
        /// <returns>Schema object</returns>
        private static Schema GetInstanceSchema(FamilyInstance objFamilyInstance, bool bUpgrade)
        {
            // Resolves the schema that instance data currently uses: the older one when it is
            // loaded, else version 2.0, which GetInstanceSchema() builds when needed.
            Schema objOldSchema = GetInstanceSchema();
            Entity entityOld = new Entity(objOldSchema);
            // The method opens and commits its own transaction, so it cannot run while another
            // transaction is open on the document. The typical-name case of
            // SetInstanceExtensibleStorage commits its own transaction before calling it for that
            // reason.
            Transaction objTransaction = new Transaction(objFamilyInstance.Document);
            objTransaction.Start("Delete old schema");
            // Removes the instance's data under the resolved schema. Anything the caller wants to
            // keep must be read before this call, as both SetInstanceExtensibleStorage paths do
            // with the typical name.
            objFamilyInstance.DeleteEntity(objOldSchema);
            objTransaction.Commit();
            // Version 2.0 is built once a session; GetInstanceSchema() above may have built it.
            Schema schema = Schema.Lookup(CONST_GUID_INSTANCE_SCHEMA_v2_0);
            if (schema != null) return schema;
            Guid g = CONST_GUID_INSTANCE_SCHEMA_v2_0;
            SchemaBuilder schemaBuilder = new SchemaBuilder(g);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

            #region Add scheme data fields
            schemaBuilder.AddSimpleField(StorageFields.OFCD_Finishes.ToString(), typeof(string));
            schemaBuilder.AddSimpleField(StorageFields.OFCD_FinishesCodes.ToString(), typeof(string));
            schemaBuilder.AddSimpleField(StorageFields.OFCD_FullPartNumber.ToString(), typeof(string));
            FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField(StorageFields.OFCD_Price.ToString(), typeof(double));
            fieldBuilder.SetUnitType(UnitType.UT_Currency);
            schemaBuilder.AddSimpleField(StorageFields.OFCD_Group.ToString(), typeof(string));
            schemaBuilder.AddSimpleField(StorageFields.OFCD_Is3D.ToString(), typeof(bool));
            schemaBuilder.AddSimpleField(StorageFields.OFCD_IsMain.ToString(), typeof(bool));
            schemaBuilder.AddSimpleField(StorageFields.OFCD_TypicalName.ToString(), typeof(string));
            #endregion

            schemaBuilder.SetSchemaName(CONST_INSTANCE_SCHEMA_NAME_V2);
            schema = schemaBuilder.Finish();

            Entity objEntity = new Entity(schema);

            // The caller always gets the version 2.0 schema, whichever schema was cleared above,
            // so instance data rebuilt through this method is written under the version 2.0 GUID.
            return schema;
        }

        /// <summary>
        /// Get scheme depending on the enumerated field.
        /// </summary>
        /// <param name="enumField">Enumerated Storage Field</param>
        /// <returns>Schema of the field that belongs to.</returns>
        private static Schema GetSchema(StorageFields enumField)
        {
            // Family and symbol schemas are built on demand, but the instance branch only builds
            // through GetInstanceSchema() when the older schema is loaded. Otherwise the version
            // 2.0 lookup returns null if that schema is not yet registered in this session. Every
            // field outside IsFamily and IsSymbol reaches the instance branch, whether it is
            // classified or not.
            Schema schema = null;
            if (IsFamily(enumField)) schema = GetFamilySchema();
            else if (IsSymbol(enumField)) schema = GetSymbolSchema();
            else if (GetInstanceSchema(CONST_GUID_INSTANCE_SCHEMA) == null)
                schema = GetInstanceSchema(CONST_GUID_INSTANCE_SCHEMA_v2_0);
            else schema = GetInstanceSchema();
            return schema;
        }

        #region Set Extensible Storage Values
        /// <summary>
        /// Set Extensible Storage Instance by product.
        /// </summary>
        /// <param name="objRevit">Revit Application.</param>
        /// <param name="lstElementIds">Ids of elements to set.</param>
        /// <param name="objProduct">Product</param>
        public static void SetExtensibleStorage(UIApplication objRevit, List<ElementId> lstElementIds, ModelProduct objProduct)
        {
            Autodesk.Revit.DB.FamilyInstance objFamilyInstance = null;
            // Each id is resolved in the active document of the UI application, and every element
            // is handled in its own transactions by the overload called below.
            foreach (Autodesk.Revit.DB.ElementId objElementId in lstElementIds)
            {
                // Ids that do not resolve to a FamilyInstance give null, which the called
                // overload ignores.
                objFamilyInstance = (objRevit.ActiveUIDocument.Document.GetElement(objElementId) as Autodesk.Revit.DB.FamilyInstance);
                SetExtensibleStorage(objFamilyInstance, objProduct);
            }
        }

        /// <summary>
        /// Set Extensible Storage Instance by product.
        /// </summary>
        /// <param name="objFamilyInstance">Family Instance.</param>
        /// <param name="objProduct">Product</param>
        public static void SetExtensibleStorage(Autodesk.Revit.DB.FamilyInstance objFamilyInstance, ModelProduct objProduct)
        {
            // Passing null product data writes the instance entity with empty strings, false flags
            // and zero price, keeping only the typical name already stored.
            SetExtensibleStorage(objFamilyInstance, objProduct, null);
        }

        /// <summary>
        /// Set Extensible Storage Instance by product.
        /// </summary>
        /// <param name="objFamilyInstance">Family Instance.</param>
        /// <param name="objProduct">Product</param>
        /// <param name="objPELRIMEXProduct">Product data of the instance.</param>
        public static void SetExtensibleStorage(Autodesk.Revit.DB.FamilyInstance objFamilyInstance, ModelProduct objProduct, PELRIMEXProduct objPELRIMEXProduct)
        {
            if (objFamilyInstance == null) return;
            Autodesk.Revit.DB.FamilySymbol symbol = objFamilyInstance.Symbol;
            if (symbol == null) return;

            // With a graphic RFA, every type of the family is tagged, not only the placed one, and
            // each symbol gets the product whose RFA names that type.
            if (objProduct.HasGraphicRFA)
            {
                ModelProductGraphicRFA objModelGraphicRFA = objProduct.GraphicRFA;
                IList<IPRODUCT> listProducts = objModelGraphicRFA.GetAllProductsSharingThisFamily();

                // An empty list falls back to tagging only the placed symbol with
                // objProduct.Product, as the branch without a graphic RFA does.
                if (listProducts.Count > 0)
                {
                    foreach (FamilySymbol objFamilyProductSymbol in symbol.Family.Symbols)
                    {
                        // Matching compares the product's RFA.FamilyType with the symbol name,
                        // ignoring case under the invariant culture, and the first match wins. For
                        // example, a type named 'Desk 1200' matches a product whose family type is
                        // 'DESK 1200'. Types with no match are skipped and keep their stored data.
                        IPRODUCT objFamilyIProduct = listProducts.FirstOrDefault<IPRODUCT>(objCurrentProduct => objCurrentProduct.RFA != null && objCurrentProduct.RFA.FamilyType.Equals(objFamilyProductSymbol.Name, StringComparison.InvariantCultureIgnoreCase));
                        if (objFamilyIProduct == null) continue;
                        // Each call also rewrites the Family entity that all types share, so after
                        // the loop the family's author and line come from the product of the last
                        // matched symbol.
                        SetExtensibleStorage(objFamilyProductSymbol, objFamilyIProduct);
                    }
                }
                else
                    SetExtensibleStorage(symbol, objProduct.Product);
            }
            else
                SetExtensibleStorage(symbol, objProduct.Product);

            // The instance write runs after the symbol writes and opens its own transactions, so
            // none may be open when this method is called.
            SetInstanceExtensibleStorage(objFamilyInstance, objPELRIMEXProduct);
        }

        /// <summary>
        /// Set Extensible Storage Instance by product (defined explicitely).
        /// </summary>
        /// <param name="objFamilyInstance">Family Instance.</param>
        /// <param name="objProduct">IPRODUCT</param>
        /// <param name="objPELRIMEXProduct">Product data of the instance.</param>
        public static void SetExtensibleStorage(Autodesk.Revit.DB.FamilyInstance objFamilyInstance, IPRODUCT objProduct, PELRIMEXProduct objPELRIMEXProduct)
        {
            // Tags only the instance's own symbol with the given product, without the per-type
            // matching of the ModelProduct overload.
            if (objFamilyInstance == null) return;
            Autodesk.Revit.DB.FamilySymbol symbol = objFamilyInstance.Symbol;
            if (symbol == null) return;

            SetExtensibleStorage(symbol, objProduct);
            SetInstanceExtensibleStorage(objFamilyInstance, objPELRIMEXProduct);
        }

        /// <summary>
        /// Set Extensible Storage Family.
        /// </summary>
        /// <param name="objFamilySymbol">Family Symbol.</param>
        /// <param name="objProduct">Product</param>
        public static void SetExtensibleStorage(Autodesk.Revit.DB.FamilySymbol objFamilySymbol, IPRODUCT objProduct)
        {
            // New entities are built on every call, so all four family fields and all four symbol
            // fields are overwritten, never merged with stored values.
            if (objFamilySymbol == null) return;
            Autodesk.Revit.DB.Family objFamily = objFamilySymbol.Family;
            Schema objFamilySchema = GetFamilySchema();
            Schema objSymbolSchema = GetSymbolSchema();

            Entity objEntityFamily = new Entity(objFamilySchema);
            Entity objEntitySymbol = new Entity(objSymbolSchema);

            string sAuthorName = objProduct.Library.Author.Name;
            string sAuthorGUID = objProduct.Library.Author.Number;
            string sLibraryName = objProduct.Library.Name;
            string sLibraryGUID = objProduct.Library.Number;
            string sPartNumber = objProduct.PartNumber;
            string sDescription = objProduct.Description;
            string sNewPartNumber = sPartNumber;
            string sNewDescription = sDescription;

            // Without a mirror product the mirrored fields repeat the originals. For example, part
            // number 'P-100' with no MirrorProduct stores 'P-100' in both OFCD_PartNumber and
            // OFCD_PartNumberMirrored.
            if (objProduct.MirrorProduct != null)
            {
                sNewPartNumber = objProduct.MirrorProduct.PartNumber;
                sNewDescription = objProduct.MirrorProduct.Description;
            }

            #region Set appropiate Author/Line
            // Each field is found by its enum name, which must match a name added by the schema's
            // builder.
            objEntityFamily.Set<string>(objFamilySchema.GetField(StorageFields.OFCD_Author.ToString()), sAuthorName);
            objEntityFamily.Set<string>(objFamilySchema.GetField(StorageFields.OFCD_Line.ToString()), sLibraryName);
            objEntityFamily.Set<string>(objFamilySchema.GetField(StorageFields.OFCD_Author_GUID.ToString()), sAuthorGUID);
            objEntityFamily.Set<string>(objFamilySchema.GetField(StorageFields.OFCD_Line_GUID.ToString()), sLibraryGUID);
            #endregion

            #region Set appropiate Data
            objEntitySymbol.Set<string>(objSymbolSchema.GetField(StorageFields.OFCD_PartNumber.ToString()), sPartNumber);
            objEntitySymbol.Set<string>(objSymbolSchema.GetField(StorageFields.OFCD_Description.ToString()), sDescription);
            objEntitySymbol.Set<string>(objSymbolSchema.GetField(StorageFields.OFCD_PartNumberMirrored.ToString()), sNewPartNumber);
            objEntitySymbol.Set<string>(objSymbolSchema.GetField(StorageFields.OFCD_DescriptionMirrored.ToString()), sNewDescription);
            #endregion

            // Both entities are written in one transaction, so the family data and the symbol data
            // commit together. The method opens this transaction itself, so it must not be called
            // while another is open.
            Transaction objTransaction = new Transaction(objFamilySymbol.Document);
            objTransaction.Start("jaldefen family Extensible Storage");

            // The family entity goes on the Family shared by all of its types; the symbol entity
            // goes only on this one type.
            objFamily.SetEntity(objEntityFamily);
            objFamilySymbol.SetEntity(objEntitySymbol);

            objTransaction.Commit();
        }

        /// <summary>
        /// Set Extensible Storage Instance.
        /// </summary>
        /// <param name="objFamilyInstance">Family Instance.</param>
        public static void SetInstanceExtensibleStorage(Autodesk.Revit.DB.FamilyInstance objFamilyInstance)
        {
            SetInstanceExtensibleStorage(objFamilyInstance, null);
        }

        /// <summary>
        /// Set Extensible Storage Instance.
        /// </summary>
        /// <param name="objFamilyInstance">Family Instance.</param>
        public static void SetInstanceExtensibleStorage(Autodesk.Revit.DB.FamilyInstance objFamilyInstance, PELRIMEXProduct objPELRIMEXProduct)
        {
            if (objFamilyInstance == null) return;
            string sTypicalName = string.Empty;
            // The typical name is the one value kept from stored data, so it is read before the
            // storage is deleted. The rest come from the product or default to empty, false and
            // zero.
            GetField((objFamilyInstance as Autodesk.Revit.DB.Element), StorageFields.OFCD_TypicalName, ref sTypicalName);
            // This call clears the stored instance entity in a transaction of its own and returns
            // the version 2.0 schema, so the entity built here always uses version 2.0.
            Schema objInstanceSchema = GetInstanceSchema(objFamilyInstance, true);
            Entity objEntityInstance = new Entity(objInstanceSchema);
            string sGroup = string.Empty;
            string sFinishes = string.Empty;
            string sFinishesCodes = string.Empty;
            string sFullPartNumber = string.Empty;
            // The price is not taken from the product anywhere in this method, so every call
            // stores zero.
            double dTotalPrice = 0f;
            bool bIs3D = false;
            bool bIsMain = false;

            if (objPELRIMEXProduct != null)
            {
                // A null group name becomes empty; OptionsDescription and OptionsNumber are copied
                // as they are.
                sGroup = objPELRIMEXProduct.GroupName != null ? objPELRIMEXProduct.GroupName : "";
                sFinishes = objPELRIMEXProduct.OptionsDescription;
                sFinishesCodes = objPELRIMEXProduct.OptionsNumber;
                // The full part number joins the product part number and the finishes description
                // with no separator. For example, 'A100' and '-RED' give 'A100-RED'.
                sFullPartNumber = string.Format("{0}{1}", objPELRIMEXProduct.ProductPartNumber, sFinishes);
                bIs3D = objPELRIMEXProduct.Is3D;
                bIsMain = objPELRIMEXProduct.IsMain;
            }

            #region Set appropiate Data
            objEntityInstance.Set<string>(objInstanceSchema.GetField(StorageFields.OFCD_FullPartNumber.ToString()), sFullPartNumber);
            objEntityInstance.Set<string>(objInstanceSchema.GetField(StorageFields.OFCD_Finishes.ToString()), sFinishes);
            objEntityInstance.Set<string>(objInstanceSchema.GetField(StorageFields.OFCD_FinishesCodes.ToString()), sFinishesCodes);
            objEntityInstance.Set<string>(objInstanceSchema.GetField(StorageFields.OFCD_Group.ToString()), sGroup);
            objEntityInstance.Set<double>(objInstanceSchema.GetField(StorageFields.OFCD_Price.ToString()), dTotalPrice, DisplayUnitType.DUT_CURRENCY);
            objEntityInstance.Set<bool>(objInstanceSchema.GetField(StorageFields.OFCD_Is3D.ToString()), bIs3D);
            objEntityInstance.Set<bool>(objInstanceSchema.GetField(StorageFields.OFCD_IsMain.ToString()), bIsMain);
            objEntityInstance.Set<string>(objInstanceSchema.GetField(StorageFields.OFCD_TypicalName.ToString()), sTypicalName);
            #endregion

            // This write is a transaction separate from the deletion already committed inside
            // GetInstanceSchema, so the two are committed or undone independently.
            Transaction objTransaction = new Transaction(objFamilyInstance.Document);
            objTransaction.Start("JaldeFen Instance Extensible Storage");

            objFamilyInstance.SetEntity(objEntityInstance);

            objTransaction.Commit();
        }

        /// <summary>
        /// Set Extensible Storage Instance by type of field.
        /// </summary>
        /// <param name="curDoc">Revit Document.</param>
        /// <param name="lstElementIds">Ids of elements to set.</param>
        /// <param name="sValue">String Value to set.</param>
        /// <param name="nStorageField">Storage field.</param>
        public static void SetExtensibleStorageByType(Autodesk.Revit.DB.Document curDoc, IList<ElementId> lstElementIds, string sValue, StorageFields nStorageField)
        {
            Autodesk.Revit.DB.FamilyInstance objFamilyInstance = null;
            foreach (Autodesk.Revit.DB.ElementId objElementId in lstElementIds)
            {
                // Ids that are not FamilyInstance elements are skipped. Each instance is written
                // by the private overload in its own transaction.
                objFamilyInstance = (curDoc.GetElement(objElementId) as Autodesk.Revit.DB.FamilyInstance);

                if (objFamilyInstance != null)
                {
                    SetInstanceExtensibleStorage(objFamilyInstance, sValue, nStorageField);
                }
            }
        }

        /// <summary>
        /// Set Extensible Storage Instance by type of field.
        /// </summary>
        /// <param name="objFamilyInstance">Revit.</param>
        /// <param name="sValue">String Value to set.</param>
        /// <param name="nStorageField">Storage field.</param>
        private static void SetInstanceExtensibleStorage(Autodesk.Revit.DB.FamilyInstance objFamilyInstance, string sValue, StorageFields nStorageField)
        {
            if (objFamilyInstance == null) return;
            // The item's instance entity, when it has one, takes the one field set below and keeps
            // its other fields; an item without one gets a new entity.
            Schema objInstanceSchema = GetInstanceSchema();
            // GetInstanceSchema() prefers the older schema when it is loaded, so every case except
            // the typical name writes the value under that schema rather than version 2.0.
            Entity objEntityInstance = GetEntityFromInstance(objFamilyInstance, objInstanceSchema.GUID) ?? new Entity(objInstanceSchema);

            // The transaction opens before the switch, and each case commits it after its single
            // write.
            Transaction objTransaction = new Transaction(objFamilyInstance.Document);
            objTransaction.Start("jaldefen Instance Extensible Storage");

            switch (nStorageField)
            {
                case StorageFields.OFCD_FullPartNumber:
                    #region Set appropiate Data
                    objEntityInstance.Set<string>(objInstanceSchema.GetField(StorageFields.OFCD_FullPartNumber.ToString()), sValue);
                    #endregion

                    objFamilyInstance.SetEntity(objEntityInstance);

                    objTransaction.Commit();
                    break;
                case StorageFields.OFCD_Finishes:
                    #region Set appropiate Data
                    objEntityInstance.Set<string>(objInstanceSchema.GetField(StorageFields.OFCD_Finishes.ToString()), sValue);
                    #endregion

                    objFamilyInstance.SetEntity(objEntityInstance);

                    objTransaction.Commit();
                    break;
                case StorageFields.OFCD_FinishesCodes:
                    #region Set appropiate Data
                    objEntityInstance.Set<string>(objInstanceSchema.GetField(StorageFields.OFCD_FinishesCodes.ToString()), sValue);
                    #endregion

                    objFamilyInstance.SetEntity(objEntityInstance);

                    objTransaction.Commit();
                    break;
                case StorageFields.OFCD_Group:
                    #region Set appropiate Data
                    objEntityInstance.Set<string>(objInstanceSchema.GetField(StorageFields.OFCD_Group.ToString()), sValue);
                    #endregion

                    objFamilyInstance.SetEntity(objEntityInstance);

                    objTransaction.Commit();
                    break;
                case StorageFields.OFCD_Price:
                    #region Set appropiate Data
                    double dTotalPrice = 0.0;
                    // A value that does not parse leaves the price at zero. double.TryParse
                    // follows the current culture, so '12.5' gives 12.5 where '.' is the decimal
                    // separator.
                    double.TryParse(sValue, out dTotalPrice);
                    objEntityInstance.Set<double>(objInstanceSchema.GetField(StorageFields.OFCD_Price.ToString()), dTotalPrice, DisplayUnitType.DUT_CURRENCY);
                    #endregion

                    objFamilyInstance.SetEntity(objEntityInstance);

                    objTransaction.Commit();
                    break;
                case StorageFields.OFCD_Is3D:
                    #region Set appropiate Data
                    bool bTrue3D = false;
                    // bool.TryParse accepts only 'true' or 'false', in any letter case; anything
                    // else, such as '1', stores false.
                    bool.TryParse(sValue, out bTrue3D);
                    objEntityInstance.Set<bool>(objInstanceSchema.GetField(StorageFields.OFCD_Is3D.ToString()), bTrue3D);
                    #endregion

                    objFamilyInstance.SetEntity(objEntityInstance);

                    objTransaction.Commit();
                    break;
                case StorageFields.OFCD_IsMain:
                    #region Set appropiate Data
                    bool bMain = false;
                    // Parsed the same way as Is3D, so 'True' stores true and 'yes' stores false.
                    bool.TryParse(sValue, out bMain);
                    objEntityInstance.Set<bool>(objInstanceSchema.GetField(StorageFields.OFCD_IsMain.ToString()), bMain);
                    #endregion

                    objFamilyInstance.SetEntity(objEntityInstance);

                    objTransaction.Commit();
                    break;
                case StorageFields.OFCD_TypicalName:
                    Field newField = null;

                    // The transaction opened above is committed with nothing written, because
                    // GetInstanceSchema(objFamilyInstance, true) starts a transaction of its own
                    // and cannot do so while this one is open.
                    objTransaction.Commit();
                    // The item's version 2.0 entity is read before it is cleared, so only the
                    // typical name changes and its other fields are kept.
                    Entity objEntityInstanceOld = GetEntityFromInstance(objFamilyInstance, CONST_GUID_INSTANCE_SCHEMA_v2_0);
                    Schema objInstanceSchemaNew = GetInstanceSchema(objFamilyInstance, true);
                    // If the instance had no version 2.0 entity, a new one is used and every field
                    // except the typical name is left at its default.
                    Entity objEntityInstanceNew = objEntityInstanceOld ?? new Entity(objInstanceSchemaNew);

                    newField = objInstanceSchemaNew.GetField(StorageFields.OFCD_TypicalName.ToString());

                    objEntityInstanceNew.Set<string>(newField, sValue);

                    // The same Transaction object is started again for the final write of the
                    // typical name.
                    objTransaction.Start("jaldefen Instance Extensible Storage");
                    objFamilyInstance.SetEntity(objEntityInstanceNew);
                    objTransaction.Commit();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Turns one instance's OFCD parameters into a PELRIMEXProduct and writes family, symbol
        /// and instance storage from it. The part number, author GUID and line GUID parameters are
        /// required, and if any is missing the method returns without writing. The other parameters
        /// are optional and default to empty or false.
        /// </summary>
        private static void UpgradeFamilyInstance(Autodesk.Revit.DB.FamilyInstance objFamilyInstance)
        {
            // The element id as text is used as the product handle and appears in the error log.
            string handle = objFamilyInstance.Id.IntegerValue.ToString();
            string sPartNumber = string.Empty;
            string sDescription = string.Empty;
            string sAuthorGUID = string.Empty;
            string sAuthorName = string.Empty;
            string sLibraryGUID = string.Empty;
            string sLibraryName = string.Empty;
            string sFinishes = string.Empty;
            string sFinishesCodes = string.Empty;
            string sGroup = string.Empty;
            string sTypicalName = string.Empty;
            bool is3D = false;


            #region Get FamilyInstance OFCDParameters
            Autodesk.Revit.DB.Parameter objParameterPartNumber = GetParameterFromElement(StorageFields.OFCD_PartNumber, objFamilyInstance);
            // The three required parameters are checked in turn, and the first missing one ends
            // the upgrade of this instance.
            if (objParameterPartNumber == null) return;
            sPartNumber = objParameterPartNumber.AsString();

            Autodesk.Revit.DB.Parameter objParameterAuthorGUID = GetParameterFromElement(StorageFields.OFCD_Author_GUID, objFamilyInstance);
            if (objParameterAuthorGUID == null) return;
            sAuthorGUID = objParameterAuthorGUID.AsString();

            Autodesk.Revit.DB.Parameter objParameterLibraryGUID = GetParameterFromElement(StorageFields.OFCD_Line_GUID, objFamilyInstance);
            if (objParameterLibraryGUID == null) return;
            sLibraryGUID = objParameterLibraryGUID.AsString();

            Autodesk.Revit.DB.Parameter objParameterDescription = GetParameterFromElement(StorageFields.OFCD_Description, objFamilyInstance);
            if (objParameterDescription != null)
                sDescription = objParameterDescription.AsString();

            Autodesk.Revit.DB.Parameter objParameterAuthorName = GetParameterFromElement(StorageFields.OFCD_Author, objFamilyInstance);
            if (objParameterAuthorName != null)
                sAuthorName = objParameterAuthorName.AsString();

            Autodesk.Revit.DB.Parameter objParameterLibraryName = GetParameterFromElement(StorageFields.OFCD_Line, objFamilyInstance);
            if (objParameterLibraryName != null)
                sLibraryName = objParameterLibraryName.AsString();

            Autodesk.Revit.DB.Parameter objParameterFinishes = GetParameterFromElement(StorageFields.OFCD_Finishes, objFamilyInstance);
            if (objParameterFinishes != null)
                sFinishes = objParameterFinishes.AsString();

            Autodesk.Revit.DB.Parameter objParameterFinishesCodes = GetParameterFromElement(StorageFields.OFCD_FinishesCodes, objFamilyInstance);
            if (objParameterFinishesCodes != null)
                sFinishesCodes = objParameterFinishesCodes.AsString();

            Autodesk.Revit.DB.Parameter objParameterGroup = GetParameterFromElement(StorageFields.OFCD_Group, objFamilyInstance);
            if (objParameterGroup != null)
                sGroup = objParameterGroup.AsString();

            Autodesk.Revit.DB.Parameter objParameterIs3D = GetParameterFromElement(StorageFields.OFCD_Is3D, objFamilyInstance);
            if (objParameterIs3D != null)
                is3D = objParameterIs3D.AsInteger() == 1;

            Autodesk.Revit.DB.Parameter objParameterTypologicalName = GetParameterFromElement(StorageFields.OFCD_TypicalName, objFamilyInstance);
            if (objParameterTypologicalName != null)
                sTypicalName = objParameterTypologicalName.AsString();
            #endregion

            // The product is built from the required values; the description, names and option
            // fields are filled in below.
            PELRIMEXProduct objProduct = new PELRIMEXProduct(sPartNumber, handle, sLibraryGUID, sAuthorGUID);
            objProduct.Description = sDescription;

            if (!string.IsNullOrEmpty(sAuthorName))
                objProduct.Author.Name = sAuthorName;
            // Leaves the author and library names empty rather than null when neither the
            // parameter nor the new product supplied one.
            if (string.IsNullOrEmpty(objProduct.Author.Name))
                objProduct.Author.Name = string.Empty;

            if (!string.IsNullOrEmpty(sLibraryName))
                objProduct.Library.Name = sLibraryName;
            if (string.IsNullOrEmpty(objProduct.Library.Name))
                objProduct.Library.Name = string.Empty;

            objProduct.OptionsDescription = sFinishes;
            objProduct.OptionsNumber = sFinishesCodes;
            objProduct.GroupName = sGroup;
            objProduct.Is3D = is3D;

            // Wrapping the product as IPRODUCT lets the same values feed both the family and
            // symbol write and the instance write.
            IPRODUCT objIproduct = new ProductProxy(objProduct);
            // Failures are logged with the identifying values and not rethrown, so UpgradeFamily
            // still reaches its read-back check for this instance.
            try
            {
                SetExtensibleStorage(objFamilyInstance, objIproduct, objProduct);
            }
            catch (Exception exc)
            {
                ServiceLogger.LogMessage(string.Format("*** ERROR trying to upgrande an old item to the new extensible storage schema. PartNumber: {0}, Library: {1} ({2}), Author: {3} ({4}). Handle: {5}. See details below.", sPartNumber, sLibraryName, sLibraryGUID, sAuthorName, sAuthorGUID, handle));
                ServiceLogger.LogError(exc);
            }
        }

        /// <summary>
        /// Upgrades every instance of the given instance's family in its document. It then removes
        /// the OFCD parameters only if each upgraded instance reads back a part number from symbol
        /// storage; the first instance that fails ends the method and leaves all parameters in
        /// place.
        /// </summary>
        public static void UpgradeFamily(Autodesk.Revit.DB.FamilyInstance objFamilyInstance)
        {
            Autodesk.Revit.DB.Family objFamily = objFamilyInstance.Symbol.Family;
            // Instances are matched by comparing family element ids, so all types of the family
            // are covered, and WhereElementIsNotElementType keeps the symbols themselves out of
            // the list.
            IEnumerable<Autodesk.Revit.DB.FamilyInstance> enumerableFamilyInstances = new Autodesk.Revit.DB.FilteredElementCollector(objFamily.Document).OfClass(typeof(Autodesk.Revit.DB.FamilyInstance)).WhereElementIsNotElementType().Cast<Autodesk.Revit.DB.FamilyInstance>().Where(objInstance => objInstance.Symbol.Family.Id.IntegerValue == objFamily.Id.IntegerValue);
            string sTest;
            foreach (Autodesk.Revit.DB.FamilyInstance objInstance in enumerableFamilyInstances)
            {
                UpgradeFamilyInstance(objInstance);
                sTest = string.Empty;
                // OFCD_PartNumber is a symbol field, so this reads the symbol's storage through
                // the instance and confirms that the write reached it.
                if (GetField(objInstance, StorageFields.OFCD_PartNumber, ref sTest) == false) return;
            }
            // Removes the parameters found on the passed instance, its symbol and its family.
            RemoveBRAVAFENParameters(objFamilyInstance);
        }

        /// <summary>
        /// Retrieve Parameter by element and storage field.
        /// </summary>
        /// <param name="enField">Enum storage field to retrieve</param>
        /// <param name="objElement">Element</param>
        /// <returns>Parameter retrieved</returns>
        private static Autodesk.Revit.DB.Parameter GetParameterFromElement(StorageFields enField, Autodesk.Revit.DB.Element objElement)
        {
            // For an instance, the type (Symbol) parameter is tried first and the instance's own
            // ParametersMap second; for a Family, the family's parameter by name is used. Any
            // exception is swallowed and leaves the result null, so callers treat a failed lookup
            // as a missing parameter.
            Autodesk.Revit.DB.Parameter objParameter = null;
            Autodesk.Revit.DB.FamilyInstance objFamilyInstance = (objElement as Autodesk.Revit.DB.FamilyInstance);
            Autodesk.Revit.DB.Family objFamily = (objElement as Autodesk.Revit.DB.Family);
            try
            {
                if (objFamilyInstance != null)
                {
                    objParameter = objFamilyInstance.Symbol.get_Parameter(enField.ToString());
                    if (objParameter == null && objFamilyInstance.ParametersMap.Contains(enField.ToString()))
                        objParameter = objFamilyInstance.ParametersMap[enField.ToString()];
                }
                else if (objFamily != null)
                {
                    objParameter = objFamily.get_Parameter(enField.ToString());
                    if (objParameter == null && objFamilyInstance.ParametersMap.Contains(enField.ToString()))
                        objParameter = objFamily.ParametersMap[enField.ToString()];
                }
            }
            catch
            {
            }
            return objParameter;
        }

        /// <summary>
        /// Remove the Parameters OFCD* on the Instance if it is an Instance and Symbol.
        /// </summary>
        /// <param name="objFamilyInstance">Instance to remove parameters.</param>
        private static void RemoveBRAVAFENParameters(Autodesk.Revit.DB.FamilyInstance objFamilyInstance)
        {
            // All deletions share one transaction: if any step throws, the error is logged and
            // RollBack undoes every deletion made so far, so either every found parameter is
            // removed or none is.
            using (Transaction objTransaction = new Transaction(objFamilyInstance.Document, "Remove BRAVAFEN Parameters"))
            {
                objTransaction.Start();

                try
                {
                    Autodesk.Revit.DB.Family objFamily = objFamilyInstance.Symbol.Family;
                    Autodesk.Revit.DB.Parameter objParameter = null;
                    // Every StorageFields name is tried, searching the symbol, then the instance,
                    // then the family. Only the first place a name is found is deleted for that
                    // field.
                    foreach (StorageFields enField in Enum.GetValues(typeof(StorageFields)))
                    {
                        objParameter = objFamilyInstance.Symbol.get_Parameter(enField.ToString());
                        if (objParameter == null)
                        {
                            if (objFamilyInstance.ParametersMap.Contains(enField.ToString()))
                                objParameter = objFamilyInstance.ParametersMap[enField.ToString()];
                            if (objParameter == null)
                            {
                                objParameter = objFamily.get_Parameter(enField.ToString());
                                if (objParameter == null && objFamilyInstance.ParametersMap.Contains(enField.ToString()))
                                    objParameter = objFamily.ParametersMap[enField.ToString()];
                            }
                        }
                        if (objParameter != null)
                            objFamilyInstance.Document.Delete(objParameter.Id);
                        objParameter = null;
                    }
                    objTransaction.Commit();
                }
                catch (Exception exc)
                {
                    ServiceLogger.LogMessage("*** ERROR trying to remove the BRAVAFEN parameters from a FamilyInstance. See details below.");
                    ServiceLogger.LogError(exc);
                    objTransaction.RollBack();
                }
            }
        }

        /// <summary>
        /// Get Group of FamilyInstance.
        /// </summary>
        /// <param name="objFamilyInstance">FamilyInstance to retrieve the group</param>
        /// <param name="sReturn">Group of FamilyInstance retrieved.</param>
        /// <returns>True if is successfully find.</returns>
        public static bool GetGroup(Autodesk.Revit.DB.FamilyInstance objFamilyInstance, ref string sReturn)
        {
            // The result of GetField is ignored; a group that is still null or empty after the
            // read falls back to the name of the instance's room.
            GetField((objFamilyInstance as Autodesk.Revit.DB.Element), StorageFields.OFCD_Group, ref sReturn);
            if (string.IsNullOrEmpty(sReturn))
            {
                try
                {
                    // Reading Room may throw, and any exception is swallowed, leaving the value as
                    // it was.
                    if (objFamilyInstance.Room != null)
                        sReturn = objFamilyInstance.Room.Name;
                }
                catch { }
            }
            // In the free mode a non-blank group is wrapped in markers; for example, 'Lobby'
            // becomes '*FREE*Lobby*FREE*'.
            if (PELRIMEXMainApplication.IsFree() && !string.IsNullOrWhiteSpace(sReturn))
                sReturn = string.Format("{0}{1}{0}", "*FREE*", sReturn);
            // Always returns true, even when neither a group nor a room name was found.
            return true;
        }
    }
}
