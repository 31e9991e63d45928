using System;
using System.Windows.Threading;

namespace PELRIMEX.Common.Interface
{
    public static class ControlHelper
    {
        /// <summary>
        /// Lets the dispatcher of this thread run everything queued (painting included) before
        /// the caller goes on.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame objFrame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => objFrame.Continue = false));
            Dispatcher.PushFrame(objFrame);
        }
    }
}
