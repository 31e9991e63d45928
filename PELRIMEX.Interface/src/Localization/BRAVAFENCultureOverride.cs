using System;
using System.Globalization;
using System.Threading;
using PELRIMEX.Core.Utils;
using PELRIMEX.Interface.Properties;

namespace PELRIMEX.Interface.Localization
{
    /// <summary>
    /// Class that helps overriding the culture that BRAVAFEN should use in particular operations.
    /// If you create an object of this type, it will attempt to override the culture until it is restored or finalized.
    /// </summary>
    public class BRAVAFENCultureOverride
    {
        private CultureInfo _objPrevCulture;
        private CultureInfo _objPrevUICulture;
        /// <summary>
        /// Starts as the current culture and is replaced by the user's default locale when that
        /// name resolves to a culture.
        /// </summary>
        private CultureInfo _objCultureOverride = Thread.CurrentThread.CurrentCulture;
        /// <summary>
        /// Initializes an instance of this class, and attempts to override the culture that BRAVAFEN will use to operate
        /// </summary>
        public BRAVAFENCultureOverride()
        {
            // Try to override culture
            try
            {
                // Proceed if there is a culture
                if (_objCultureOverride != null)
                {
                    // The user's Windows locale is applied, which can differ from the culture the
                    // thread is using.
                    string sActualCultureName = PInvokeHelper.GetUserDefaultLocaleName();
                    if (!string.IsNullOrEmpty(sActualCultureName))
                    {
                        try
                        {
                            _objCultureOverride = CultureInfo.CreateSpecificCulture(sActualCultureName);
                        }
                        catch
                        { }
                    }
                    // Backup the actual culture
                    _objPrevCulture = Thread.CurrentThread.CurrentCulture;
                    _objPrevUICulture = Thread.CurrentThread.CurrentUICulture;
                    Thread.CurrentThread.CurrentCulture = _objCultureOverride;
                    Thread.CurrentThread.CurrentUICulture = _objCultureOverride;
                    // Resources.Culture is changed too, so resource strings follow the override as
                    // well as the thread.
                    Resources.Culture = _objCultureOverride;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Finalizer that restores the culture automatically
        /// </summary>
        ~BRAVAFENCultureOverride()
        {
            // The finalizer runs on the finalizer thread, so Restore there changes that thread's
            // culture, not the one that was overridden. Call Restore or Use explicitly.
            Restore();
        }

        /// <summary>
        /// Restores the culture to the way it was before initializing this object
        /// </summary>
        public void Restore()
        {
            // Try to restore culture
            try
            {
                // Restore can run more than once; each call writes back the same saved cultures.
                if (_objPrevCulture != null && _objPrevUICulture != null)
                {
                    // Restore the actual culture
                    Thread.CurrentThread.CurrentCulture = _objPrevCulture;
                    Thread.CurrentThread.CurrentUICulture = _objPrevUICulture;
                    // Restored to the previous UI culture, which may differ from what
                    // Resources.Culture was before the override.
                    Resources.Culture = _objPrevUICulture;
                    GC.SuppressFinalize(this);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Initializes an BRAVAFENCultureOverride and invokes an action using it
        /// </summary>
        /// <param name="useAction">Method to be performed, while the culture is overrided to the expected culture (like IDGenius)</param>
        public static void Use(Action useAction)
        {
            if (useAction == null)
            {
                throw new ArgumentNullException("useAction");
            }
            BRAVAFENCultureOverride objCultureOverride = new BRAVAFENCultureOverride();
            try
            {
                useAction.Invoke();
            }
            finally
            {
                // The finally block restores the culture even when the action throws; the
                // exception still propagates.
                objCultureOverride.Restore();
            }
        }
    }
}
