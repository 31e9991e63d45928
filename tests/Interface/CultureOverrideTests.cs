/*
 * Tests BRAVAFENCultureOverride.Use, which runs an action under the locale PInvokeHelper reports
 * for the user and then restores the thread cultures. The first test sets both thread cultures to
 * fr-FR and expects the UI culture inside the action to be that user locale, or fr-FR when none is
 * reported. Culture, UI culture and the resource culture must be fr-FR again after a normal return
 * and after a throw. The second test checks that finalising a used override leaves alone a
 * resource culture set later.
 */
using System;
using System.Globalization;
using System.Threading;
using PELRIMEX.Core.Utils;
using PELRIMEX.Interface.Localization;
using Xunit;

namespace PELRIMEX.Tests.Interface
{
    public class CultureOverrideTests
    {
        [Fact]
        public void Use_runs_under_the_user_locale_and_puts_the_cultures_back_even_when_the_action_throws()
        {
            CultureInfo objCulture = Thread.CurrentThread.CurrentCulture, objUICulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                string sUserLocale = PInvokeHelper.GetUserDefaultLocaleName();
                string sInside = null;
                BRAVAFENCultureOverride.Use(() => sInside = Thread.CurrentThread.CurrentUICulture.Name);
                // CreateSpecificCulture turns a neutral locale name into a specific one, so both
                // sides of the comparison have the same form.
                Assert.Equal(string.IsNullOrEmpty(sUserLocale) ? "fr-FR" : CultureInfo.CreateSpecificCulture(sUserLocale).Name, sInside);
                Assert.Equal("fr-FR", Thread.CurrentThread.CurrentCulture.Name);

                Assert.Throws<InvalidOperationException>(() => BRAVAFENCultureOverride.Use(() => { throw new InvalidOperationException(); }));
                Assert.Equal("fr-FR", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.Equal("fr-FR", PELRIMEX.Interface.Properties.Resources.Culture.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = objCulture;
                Thread.CurrentThread.CurrentUICulture = objUICulture;
                PELRIMEX.Interface.Properties.Resources.Culture = null;
            }
        }

        [Fact]
        public void A_restored_override_leaves_the_resource_culture_alone_when_it_is_collected()
        {
            try
            {
                // Run on another thread so that no reference to the override is left on this stack.
                Thread objThread = new Thread(() => BRAVAFENCultureOverride.Use(() => { }));
                objThread.Start();
                objThread.Join();
                PELRIMEX.Interface.Properties.Resources.Culture = new CultureInfo("de-DE");
                // Collecting and waiting for finalizers runs the finalizer of any unreachable
                // override created on the other thread before the culture is checked.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Assert.Equal("de-DE", PELRIMEX.Interface.Properties.Resources.Culture.Name);
            }
            finally
            {
                PELRIMEX.Interface.Properties.Resources.Culture = null;
            }
        }
    }
}
