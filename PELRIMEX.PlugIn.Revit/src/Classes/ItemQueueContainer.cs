/*
 * Holds at most one pending product graphic for later insertion, shared across the process through
 * static members. EnqueueItem replaces any pending item rather than queuing behind it, and
 * DequeueItem hands back the current item and clears the slot, so a second dequeue returns null.
 */
using System.Linq;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.PlugIn.Revit.Classes
{
    public class ItemQueueContainer
    {
        private static readonly object _objLock = new object();
        private const string CONST_S_PREPARING_TO_INSERT = "Preparing to insert item {0} - {1} from {2}";
        private static AModelProductGraphic _objItemToInsert;

        private ItemQueueContainer()
        {
            _objItemToInsert = null;
        }

        public static void EnqueueItem(AModelProductGraphic objModelGraphic)
        {
            lock (_objLock)
            {
                _objItemToInsert = objModelGraphic;
            }
        }

        public static AModelProductGraphic DequeueItem()
        {
            lock (_objLock)
            {
                var objItemToInsert = _objItemToInsert;
                _objItemToInsert = null;

                return objItemToInsert;
            }
        }

        public static bool HasItemsToInsert
        {
            get
            {
                // True while an enqueued item has not yet been taken by DequeueItem.
                return (_objItemToInsert != null);
            }
        }
    }
}
