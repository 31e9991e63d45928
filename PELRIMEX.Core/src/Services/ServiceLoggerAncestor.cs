/*
 * Acts as a process-wide logging hook: the most recently constructed subclass instance receives
 * all static log calls. Before any instance exists, those calls do nothing.
 */
using System;

namespace PELRIMEX.Core.Services
{
    public abstract class ServiceLoggerAncestor
    {
        private static ServiceLoggerAncestor _objCurrent = null;

        public abstract void AppendMessage(string sMessage);
        public abstract void AppendError(Exception excError);

        public static void TryLogMessage(string sMessage)
        {
            if (null != _objCurrent)
            {
                _objCurrent.AppendMessage(sMessage);
            }
        }

        public static void TryLogError(Exception excError)
        {
            if (null != _objCurrent)
            {
                _objCurrent.AppendError(excError);
            }
        }

        public ServiceLoggerAncestor()
        {
            // Each new instance replaces the previous one as the current logger.
            _objCurrent = this;
        }
    }
}
