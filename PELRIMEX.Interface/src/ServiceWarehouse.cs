using System;
using System.Threading;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Warehouse.Client;
using PELRIMEX.Warehouse.Core;

namespace PELRIMEX.Interface
{
    /// <summary>
    /// Checks the user's Warehouse inbox every Warehouse_CheckMessagesInterval minutes with the stored
    /// credentials and hands what arrives to MessagesReceived.
    /// </summary>
    public static class ServiceWarehouse
    {
        private static Timer _objAutoChecker;

        public static event Action<Message[]> MessagesReceived;

        public static void StopWarehouseAutoChecker()
        {
            if (_objAutoChecker != null)
            {
                _objAutoChecker.Dispose();
                _objAutoChecker = null;
            }
        }

        public static void RestartWarehouseAutoChecker()
        {
            StopWarehouseAutoChecker();
            int iMinutes = ServiceMain.UserSettings.Warehouse_CheckMessagesInterval;
            if (iMinutes > 0)
            {
                _objAutoChecker = new Timer(objState => CheckMessages(), null, TimeSpan.Zero, TimeSpan.FromMinutes(iMinutes));
            }
        }

        /// <summary>Receives the waiting messages; an unreachable server or refused user yields none.</summary>
        public static Message[] CheckMessages()
        {
            return CheckMessages(ServiceMain.UserSettings.Warehouse_WarehouseUser, ServiceMain.UserSettings.Warehouse_WarehousePassword, ServiceMain.UserSettings.Warehouse_LeaveMessageOnServer);
        }

        public static Message[] CheckMessages(string sUser, string sPassword, bool bLeaveOnServer)
        {
            Message[] arrMessages;
            try
            {
                arrMessages = WarehouseClient.Server.ReceiveMessages(sUser, sPassword, bLeaveOnServer);
            }
            catch (Exception)
            {
                return new Message[0];
            }
            if (arrMessages.Length > 0 && MessagesReceived != null)
            {
                MessagesReceived(arrMessages);
            }
            return arrMessages;
        }
    }
}
