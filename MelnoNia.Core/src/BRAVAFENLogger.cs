/*
 * Records events and reads back the most recent logged event for the session's owner, optionally
 * filtered by event number. Writing goes through a new BRAVAFEN_EVENT_LOG's Post with the session,
 * request and event. Reading goes through DAOController.DefaultManager.LogDAO, keyed by the
 * session owner's ID. The date readers catch the not-found exception and return DateTime.MinValue,
 * while the GetLastEvent methods let it reach the caller.
 */
using System;
using MelnoNia.Core.Entities;
using JaldeFen.Basics.Entities;
using JaldeFen.Exception;
using System.Web;
using MelnoNia.Core.DAO;

namespace MelnoNia.Core
{
    public class BRAVAFENLogger
    {
        public static void LogEvent(BRAVAFENSessionKey objSession, HttpRequest objRequest, OFCIEvent objEvent)
        {
            // Any exception from posting is swallowed, so a logging failure never interrupts the
            // caller and is not reported.
            try
            {
                BRAVAFEN_EVENT_LOG objEventLog = new BRAVAFEN_EVENT_LOG();
                objEventLog.Post(objSession, objRequest, objEvent);
            }
            catch (System.Exception)
            {
                //Ignore
            }
        }

        public static DateTime GetLastEventDate(BRAVAFENSessionKey objSession)
        {
            try
            {
                return DAOController.DefaultManager.LogDAO.GetLastEvent(objSession.GetIDOwner()).CreatedDate;
            }
            catch (BRAVAFENItemDoesNotExistsException)
            {
                //Ignore
            }

            // DateTime cannot be null, so DateTime.MinValue is the result when the owner has no
            // logged event.
            return DateTime.MinValue;
        }

        public static DateTime GetLastEventDate(BRAVAFENSessionKey objSession, string sEventNumber)
        {
            try
            {
                return DAOController.DefaultManager.LogDAO.GetLastEvent(objSession.GetIDOwner(),
                                                                        sEventNumber).CreatedDate;
            }
            catch (BRAVAFENItemDoesNotExistsException)
            {
                //Ignore
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Unlike GetLastEventDate, a missing event is not caught here, so
        /// BRAVAFENItemDoesNotExistsException reaches the caller.
        /// </summary>
        public static BRAVAFEN_EVENT_LOG GetLastEvent(BRAVAFENSessionKey objSession)
        {
            return DAOController.DefaultManager.LogDAO.GetLastEvent(objSession.GetIDOwner());
        }

        public static BRAVAFEN_EVENT_LOG GetLastEvent(BRAVAFENSessionKey objSession, string sEventNumber)
        {
            return DAOController.DefaultManager.LogDAO.GetLastEvent(objSession.GetIDOwner(), sEventNumber);
        }
    }
}
