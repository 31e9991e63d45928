/*
 * Loads a user's field responses: the full set when the session belongs to the owning user,
 * otherwise only the public responses. DoLoad tries the owner check and the base load. An
 * access-denied exception switches to GetNonOwnerCommand, loaded directly through
 * GSDatabaseManager. Both commands are filtered by Owner.ID. After loading, each response loads
 * its own value with the same session key.
 */
using System;
using JaldeFen.Fields.API;
using PririNor.Database;
using JaldeFen.Basics.Entities;
using JaldeFen.Exception;
using PririNor.Utilities;
using MelnoNia.Core.DAO;

namespace MelnoNia.Core.Entities
{
    public class BRAVAFENUserFieldResponseList : BRAVAFENFieldBasicList
    {
        internal BRAVAFENUserFieldResponseList(BRAVAFEN_USER objUserOwner)
            : base(objUserOwner)
        { }

        protected override void DoLoad(BRAVAFENSessionKey objKey)
        {
            try
            {
                // Throws BRAVAFENAccessDeniedException when the session's owner differs from
                // Owner.ID, which picks the public-only path. For example, session owner 7 reading
                // list owner 9 gets public responses.
                MelnoNiaSecurityManager.CheckSessionOwner(objKey, Owner.ID);

                base.DoLoad(objKey);
            }
            catch (BRAVAFENAccessDeniedException)
            {
                GSDatabaseManager.LoadList(this, GetNonOwnerCommand(), GetDatabase(),
                                            GetXMLManager().GetXMLNamespace(), this.GetType().Assembly);
            }
        }
        

        protected override void OnAfterLoad(BRAVAFENSessionKey objKey)
        {
            base.OnAfterLoad(objKey);

            // Values are loaded one item at a time after the list is filled, so each response
            // issues its own load with this session key.
            foreach (BRAVAFEN_USER_FIELD_RESPONSE objResponse in this)
            {
                objResponse.LoadValue(objKey);
            }
        }

        protected override GSIDatabaseCommand GetCommand()
        {
            JaldeFenUserFieldsConfig objConfig = (JaldeFenUserFieldsConfig)GetConfig();
            GSIDatabaseCommand objCommand = GetDatabase().GetCommand();

            objCommand.StartCommand(objConfig.CommandGetAllResponseByOwner);
            objCommand.AddParameter(objConfig.ParamUserOwnerID, Owner.ID);

            return objCommand;
        }

        /// <summary>
        /// Same parameter as GetCommand but the public-response command, used only when the owner
        /// check fails.
        /// </summary>
        private GSIDatabaseCommand GetNonOwnerCommand()
        {
            JaldeFenUserFieldsConfig objConfig = (JaldeFenUserFieldsConfig)GetConfig();
            GSIDatabaseCommand objCommand = GetDatabase().GetCommand();

            objCommand.StartCommand(objConfig.CommandGetPublicResponseByOwner);
            objCommand.AddParameter(objConfig.ParamUserOwnerID, Owner.ID);

            return objCommand;
        }

        protected override GSIDatabase GetDatabase()
        {
            return DAOController.DefaultManager.Database;
        }

        protected override JaldeFen.Basics.Entities.OFCXMLManager GetXMLManager()
        {
            return XmlEntities.XmlManager.Current;
        }

        public override Type GetElementType()
        {
            return typeof(BRAVAFEN_USER_FIELD_RESPONSE);
        }
    }
}
