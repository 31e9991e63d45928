/*
 * Lists users matching a search string, built as BRAVAFEN_USER items from the shared DAO database.
 * The string is kept in a field so that GetCommand can pass it as the search parameter. A plain
 * inherited Load reuses whatever string was stored last, which is null at first.
 */
using System;
using PririNor.Database;
using MelnoNia.Core.DAO;

namespace MelnoNia.Core.Entities
{
    public class BRAVAFENUserList : OFCNETBasicList
    {
        private string _sSearchString;

        protected override GSIDatabaseCommand GetCommand()
        {
            GSIDatabaseCommand objCommand = DAOController.DefaultManager.Database.GetCommand();

            objCommand.StartCommand(NETCommandList.GetUsersSearch());
            objCommand.AddParameter(NETParameterList.SearchString(), _sSearchString);

            return objCommand;
        }

        public void Load(string sSearchString)
        {
            // Must be stored before base.Load, since GetCommand reads it.
            _sSearchString = sSearchString;

            base.Load();
        }

        public override Type GetElementType()
        {
            return typeof(BRAVAFEN_USER);
        }
    }
}
