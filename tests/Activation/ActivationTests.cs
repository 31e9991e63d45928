/*
 * Tests the activation wizard that PELRIMEXUpdateManager.StartProgram shows. Each test checks what
 * StartProgram returns, then the serial number, activation status and day counts the manager
 * reports for the seed. Every test instance has its own random seed, so stored state from one test
 * does not reach another. Dispose deletes that seed's install ini and its .bak copy. Start pairs
 * the StartProgram call with a callback that drives the wizard form by control name through
 * NETClientTests.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PELRIMEX.SysUpdate;
using PELRIMEX.SysUpdate.Interface;
using PELRIMEX.Tests.NETClient;
using PELRIMEX.Tests.Proxy;
using Xunit;

namespace PELRIMEX.Tests.Activation
{
    /// <summary>
    /// Tests in the same xUnit collection do not run in parallel, so these wizard tests never
    /// overlap with other tests marked WinForms.
    /// </summary>
    [Collection("WinForms")]
    public class ActivationTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a new seed and Dispose
        /// cleans up only that seed's files.
        /// </summary>
        readonly string _seed = "test" + Guid.NewGuid().ToString("N");
        readonly LocalSite _site = new LocalSite();   // the internet is reachable

        public void Dispose()
        {
            _site.Dispose();
            string ini = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaldeFen", "install_" + _seed + ".ini");
            File.Delete(ini);
            File.Delete(ini + ".bak");
        }

        /// <summary>
        /// Searches child controls recursively and takes the first match; a name that matches
        /// nothing throws IndexOutOfRangeException.
        /// </summary>
        static string Text(Form f, string name) { return f.Controls.Find(name, true)[0].Text; }

        PELRIMEXActivatorResult Start(Action<Form> onWizard)
        {
            // Starts at Registred, a value no test expects, so the assertions on the result show
            // that StartProgram returned and its value was stored.
            var result = PELRIMEXActivatorResult.Registred;
            NETClientTests.WhileOpen<Form>(() => result = PELRIMEXUpdateManager.StartProgram(null, "JALDEFENIDC2015", _seed, "Ralmetec", ActivationWizardType.Free_Register, 7), onWizard);
            return result;
        }

        [Fact]
        public void WizardWalksToTheRefusalAndStartProgramFails()
        {
            string description = null, error = null;
            var result = Start(f =>
            {
                NETClientTests.Click(f, "btnNext");                       // no serial yet: asks for it
                NETClientTests.Type(f, "txtSerialNumber", "12345678901");
                NETClientTests.Click(f, "btnNext");                       // saved, back to the first step
                NETClientTests.Click(f, "btnNext");                       // sends the request: refused
                description = Text(f, "lblErrorDescription");
                error = Text(f, "lblError");
                NETClientTests.Click(f, "btnFinish");
            });
            Assert.Equal(PELRIMEXActivatorResult.FailedToActivate, result);
            Assert.Equal("This serial number is not known.", description);
            Assert.Equal("Activation error number 9", error);
            // The eleven digits typed come back split after the third, so 12345678901 gives
            // 123-45678901.
            Assert.Equal("123-45678901", PELRIMEXUpdateManager.GetCurrentSerialNumber(_seed));
            Assert.Equal(PELRIMEXActivatorResult.LICENSED_NOT_ACTIVATED, PELRIMEXUpdateManager.GetCurrentActivationStatus(_seed));
            // After one run on the seed's first day, the seed reports one used day.
            Assert.Equal(1, PELRIMEXUpdateManager.GetUsedDays(_seed));
        }

        [Fact]
        public void EmptySerialIsAskedAgainAndPreviousFromTheRefusalLeadsToTheSerial()
        {
            var result = Start(f =>
            {
                try
                {
                    NETClientTests.Click(f, "btnNext");                   // asks for the serial
                    NETClientTests.Click(f, "btnNext");                   // nothing typed: the empty serial is stored
                    NETClientTests.Click(f, "btnNext");                   // asks again
                    NETClientTests.Type(f, "txtSerialNumber", "12345678901");
                    NETClientTests.Click(f, "btnNext");
                    NETClientTests.Click(f, "btnNext");                   // refused
                    NETClientTests.Click(f, "btnPrevious");
                    NETClientTests.Click(f, "btnPrevious");               // back to the serial
                    NETClientTests.Type(f, "txtSerialNumber", "98765432101");
                    NETClientTests.Click(f, "btnNext");
                    NETClientTests.Click(f, "btnNext");                   // refused again
                }
                finally { f.Close(); }                                    // also when a step is missing
            });
            Assert.Equal(PELRIMEXActivatorResult.FailedToActivate, result);
            Assert.Equal("987-65432101", PELRIMEXUpdateManager.GetCurrentSerialNumber(_seed));
        }

        [Fact]
        public void WizardShowsOncePerDayUnlessEnsured()
        {
            int shown = 0;
            Action<Form> close = f => { shown++; f.Close(); };
            // Two starts on the same day show the wizard only once, yet both return
            // FailedToActivate.
            Assert.Equal(PELRIMEXActivatorResult.FailedToActivate, Start(close));
            Assert.Equal(PELRIMEXActivatorResult.FailedToActivate, Start(close));
            Assert.Equal(1, shown);
            // After this call, the next start shows the wizard again on the same day.
            PELRIMEXUpdateManager.EnsureDisplayWizardToday(_seed);
            Start(close);
            Assert.Equal(2, shown);
            // Closing the wizard without entering a serial leaves the seed not activated and with
            // no trial days left.
            Assert.Equal(PELRIMEXActivatorResult.NOT_ACTIVATED, PELRIMEXUpdateManager.GetCurrentActivationStatus(_seed));
            Assert.Equal(0, PELRIMEXUpdateManager.GetTrialDaysLeft(_seed));
        }
    }
}
