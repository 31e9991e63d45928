/*
 * Lists active countries: GetCommand supplies the active-country command on the shared DAO
 * database with no parameters, and GetElementType makes the items BRAVAFEN_COUNTRY.
 */
using System;
using JaldeFen.Basics.Entities;
using PririNor.Database;
using MelnoNia.Core.DAO;

namespace MelnoNia.Core.Entities
{
    public class BRAVAFENCountryList : OFCNETBasicList
    {
        protected override GSIDatabaseCommand GetCommand()
        {
            GSIDatabaseCommand objCommand = DAOController.DefaultManager.Database.GetCommand();

            objCommand.StartCommand(NETCommandList.GetCountryActive());

            return objCommand;
        }

        public override Type GetElementType()
        {
            return typeof(BRAVAFEN_COUNTRY);
        }
    }
}
