using System;
using System.Globalization;
using System.Threading;
using PELRIMEX.Core.Utils;
using OblaDex.Core.Properties;

namespace OblaDex.Core.Localization
{
    /// <summary>
    /// Overrides the culture OblaDex uses with the user's Windows locale while an action runs (the same rule as
    /// PELRIMEX's BRAVAFENCultureOverride).
    /// </summary>
    public class OblaDexCultureOverride
    {
        private CultureInfo _objPrevCulture;
        private CultureInfo _objPrevUICulture;
        private CultureInfo _objCultureOverride = Thread.CurrentThread.CurrentCulture;

        public OblaDexCultureOverride()
        {
            try
            {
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
                _objPrevCulture = Thread.CurrentThread.CurrentCulture;
                _objPrevUICulture = Thread.CurrentThread.CurrentUICulture;
                Thread.CurrentThread.CurrentCulture = _objCultureOverride;
                Thread.CurrentThread.CurrentUICulture = _objCultureOverride;
                Resources.Culture = _objCultureOverride;
            }
            catch
            {
            }
        }

        public void Restore()
        {
            try
            {
                if (_objPrevCulture != null && _objPrevUICulture != null)
                {
                    Thread.CurrentThread.CurrentCulture = _objPrevCulture;
                    Thread.CurrentThread.CurrentUICulture = _objPrevUICulture;
                    Resources.Culture = _objPrevUICulture;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs the action under the override and restores the culture afterwards, also when it throws.
        /// </summary>
        public static void Use(Action useAction)
        {
            if (useAction == null)
            {
                throw new ArgumentNullException("useAction");
            }
            OblaDexCultureOverride objCultureOverride = new OblaDexCultureOverride();
            try
            {
                useAction.Invoke();
            }
            finally
            {
                objCultureOverride.Restore();
            }
        }
    }
}
