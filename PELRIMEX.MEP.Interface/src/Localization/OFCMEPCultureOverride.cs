/*
 * Runs a caller-supplied action with the current thread's formatting culture, UI culture and the
 * generated resource culture temporarily switched to a fixed override culture. The private
 * constructor saves the previous thread cultures and applies the override. Restore puts the saved
 * values back. Use is the only entry point: it constructs the override, runs the action, and
 * restores in a finally block.
 */
using System;
using System.CodeDom;
using System.Threading;
using System.Globalization;


namespace PELRIMEX.MEP.Interface.Localization
{
    /// <summary>
    /// Class used to override culture name settings
    /// </summary>
    public class OFCMEPCultureOverride
    {
        private CultureInfo prevCulture;
        private CultureInfo prevUICulture;

        public delegate bool RetrieveCultureName(ref string sCultureName);

        public static RetrieveCultureName onRetrieveCultureName;

        /// <summary>
        /// Culture forced on the current thread while the action runs.
        /// </summary>
        internal CultureInfo CultureOverride = CultureInfo.CreateSpecificCulture("pt-BR");

        private OFCMEPCultureOverride()
        {
            if (CultureOverride != null)
            {
                // The previous cultures are saved before being replaced; if CultureOverride were
                // null nothing is saved, and Restore then does nothing.
                prevCulture = Thread.CurrentThread.CurrentCulture;
                prevUICulture = Thread.CurrentThread.CurrentUICulture;

                Thread.CurrentThread.CurrentCulture = CultureOverride;
                Thread.CurrentThread.CurrentUICulture = CultureOverride;
                // Resource lookups follow the override, so strings loaded during the action come
                // from the matching localized resources.
                PELRIMEX.MEP.Interface.Properties.Resources.Culture = CultureOverride; 
            }
        }

        /// <summary>
        /// If no culture is preferred, there is no need to call Restore method.
        /// </summary>
        private void Restore()
        {
            // Both saved values are set only when the constructor applied the override, so this
            // check skips restoring in the other case.
            if (prevCulture != null && prevUICulture != null)
            {
                Thread.CurrentThread.CurrentCulture = prevCulture;
                Thread.CurrentThread.CurrentUICulture = prevUICulture;
                PELRIMEX.MEP.Interface.Properties.Resources.Culture = prevUICulture; 
            }
        }
        
        public static void Use(Action useAction)
        {
            if (useAction == null)
            {
                throw new ArgumentNullException("useAction");
            }

            // The culture switch happens here, before the try, and affects only the calling
            // thread.
            var bravafenCultureOverride = new OFCMEPCultureOverride();
            try
            {
                useAction();
            }
            finally
            {
                // Running in finally restores the cultures even when the action throws.
                bravafenCultureOverride.Restore();
            }
        }
    }
}
