/*
 * A user's response to a user field, tied to an owning user. Load(key, field, owner) resolves the
 * response ID from the owner and field before loading by key. CheckResponseExistance reuses that
 * lookup to map a response onto an existing row. After a load, the field definition is loaded, and
 * non-public fields require the session to belong to the owner. Posting always requires the
 * session to belong to the owner.
 */
using JaldeFen.Fields.API;
using JaldeFen.Basics.Entities;
using MelnoNia.Core.Error;
using MelnoNia.Core.DAO;
using PririNor.Database;
using JaldeFen.Exception;
using PririNor.Collections;

namespace MelnoNia.Core.Entities
{
    public class BRAVAFEN_USER_FIELD_RESPONSE : OFCAFieldResponse
    {
        private BRAVAFEN_USER _objUserOwner;

        protected override void InitializeObjects()
        {
            _objField = new BRAVAFEN_USER_FIELD();
            _objUserOwner = new BRAVAFEN_USER();
        }

        protected override void Clear()
        {
            base.Clear();

            _objUserOwner.ClearFields();
        }

        public override GSAItem Copy()
        {
            BRAVAFEN_USER_FIELD_RESPONSE objCopy = (BRAVAFEN_USER_FIELD_RESPONSE)base.Copy();

            // The copy shares the same owner object, not a copy of it, so changes to the owner
            // show through both.
            objCopy._objUserOwner = this._objUserOwner;

            return objCopy;
        }

        internal void Load(BRAVAFENSessionKey objKey, int iFieldID, int iUserOwnerID)
        {
            base.ClearFields();

            JaldeFenUserFieldsConfig objConfig = (JaldeFenUserFieldsConfig)GetConfig();
            GSIDatabaseCommand objCommand = GetDatabase().GetCommand();

            objCommand.StartCommand(objConfig.CommandGetResponseByOwnerAndField);
            objCommand.AddParameter(objConfig.ParamUserOwnerID, iUserOwnerID);
            objCommand.AddParameter(objConfig.ParamFieldID, iFieldID);

            // The result of the owner-and-field query becomes this object's ID before the
            // key-based Load below runs.
            ID = GetIDFromCommand(objCommand);

            Load(objKey);
        }

        internal void LoadValue(BRAVAFENSessionKey objKey)
        {
            DoLoad(objKey);
        }

        protected override void CheckResponseExistance(BRAVAFENSessionKey objKey)
        {
            try
            {
                // The lookup runs on a fresh instance so that this object's current value is not
                // overwritten; only a found ID is handed over.
                BRAVAFEN_USER_FIELD_RESPONSE objResponse = new BRAVAFEN_USER_FIELD_RESPONSE();

                objResponse.Load(objKey, this.Field.ID, this._objUserOwner.ID);
                
                this.ID = objResponse.ID; 
                //If we dont find it, it can keep going. Now if we do 
                //, we need to set the ID so it goes through the correct way
                //and loads the Value.
            }
            catch (BRAVAFENItemDoesNotExistsException objEx)
            {
                //If we are setting the fields, its ok, if not, we need to 
                //complain.
                if (!IsNew())
                {
                    throw objEx;
                }
            }
            catch (BRAVAFENItemAlreadyExistsException)
            {
                // The caller's value is saved because reloading replaces it with the stored one.
                // Restoring it afterwards means the new value, now on the existing row's ID, is
                // what gets posted.
                object oValue = this.Value;

                Load(objKey, this.Field.ID, this._objUserOwner.ID);
                
                this.Value = oValue;
            }
        }

        protected override void CheckImplementationForLoad(BRAVAFENSessionKey objKey)
        { }

        protected override void OnAfterLoad(BRAVAFENSessionKey objKey)
        {
            base.OnAfterLoad(objKey);

            // The field is loaded before the cast so that its Public flag reflects the stored
            // definition.
            _objField.Load(objKey);

            BRAVAFEN_USER_FIELD objField = (BRAVAFEN_USER_FIELD)this._objField;

            // Any session may read a public field's response. For example, session owner 7 reading
            // user 9's private field gets BRAVAFENAccessDeniedException.
            if (!objField.Public)
            {
                MelnoNiaSecurityManager.CheckSessionOwner(objKey, _objUserOwner.ID);
            }
        }

        protected override void CheckImplementationForPost(BRAVAFENSessionKey objKey)
        {
            // Writes are owner-only, whatever the field's Public flag says.
            MelnoNiaSecurityManager.CheckSessionOwner(objKey, _objUserOwner.ID);
        }

        protected override GSIDatabase GetDatabase()
        {
            return DAOController.DefaultManager.Database;
        }

        protected override JaldeFen.Basics.Entities.OFCXMLManager GetXMLManager()
        {
            return XmlEntities.XmlManager.Current;
        }

        #region Properties

        public BRAVAFEN_USER UserOwner
        {
            get { return _objUserOwner; }
            set { _objUserOwner = value; }
        }

        #endregion
    }
}
