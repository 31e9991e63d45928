/*
 * Tests the connection and proxy helpers against LocalSite, a loopback TCP listener that answers
 * every request with a fixed HTTP status. Its address is written to the current user's registry as
 * the connection test target. The checks cover a direct test against open and closed ports, and
 * proxy settings being saved only when the proxy answers successfully. They also cover the
 * wizard's proxy steps and the wizard opening only when the connection fails.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using JaldeFen.Windows.Proxy;
using Microsoft.Win32;
using Xunit;

namespace PELRIMEX.Tests.Proxy
{
    /// <summary>A local HTTP listener that the connection test is pointed at.</summary>
    public sealed class LocalSite : IDisposable
    {
        public const string Key = @"SOFTWARE\JaldeFen\Proxy";
        /// <summary>
        /// Port 0 lets the system choose a free port, which is read back from LocalEndpoint once
        /// the listener has started.
        /// </summary>
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        public string Address { get; private set; }

        readonly string _status;

        public LocalSite(string status = "200 OK")
        {
            _status = status;
            _listener.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";
            // A background thread does not keep the test process alive after the tests end.
            new Thread(Serve) { IsBackground = true }.Start();
            PointTestAt(Address);
        }

        void Serve()
        {
            // Stopping the listener makes AcceptTcpClient throw, which ends the loop; the catch
            // swallows that so the thread exits quietly.
            try
            {
                // Each connection gets one reply. The request is read once into a 4096-byte buffer
                // without parsing, and the answer is HTTP/1.0 with the stored status and the
                // 2-byte body that Content-Length announces.
                while (true)
                    using (var c = _listener.AcceptTcpClient())
                    {
                        var s = c.GetStream();
                        s.Read(new byte[4096], 0, 4096);
                        var r = System.Text.Encoding.ASCII.GetBytes("HTTP/1.0 " + _status + "\r\nContent-Length: 2\r\n\r\nok");
                        s.Write(r, 0, r.Length);
                    }
            }
            catch (Exception) { }
        }

        public static string ClosedAddress()
        {
            // Binds a free port and releases it at once, so nothing listens there afterwards
            // unless another program takes the port in the meantime.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        public static void PointTestAt(string address)
        {
            // Each call also resets UseProxy to "0", so the test starts from a direct connection;
            // CreateSubKey opens the key if it already exists.
            using (var k = Registry.CurrentUser.CreateSubKey(Key)) { k.SetValue("TestAddress", address); k.SetValue("UseProxy", "0"); }
        }

        public void Dispose()
        {
            _listener.Stop();
            // Passing false keeps DeleteSubKeyTree from throwing when the key is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(Key, false);
        }
    }

    /// <summary>
    /// Tests in this collection run one at a time, so the forms and the shared registry key never
    /// overlap.
    /// </summary>
    [Collection("WinForms")]
    public class ConnectionTests
    {
        /// <summary>
        /// Searches all nested controls and takes the first match; a missing name throws on the
        /// index.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control { return (T)parent.Controls.Find(name, true)[0]; }

        [Fact]
        public void ConnectionCheckSucceedsAgainstLocalListenerAndFailsAgainstClosedPort()
        {
            using (new LocalSite())
            {
                // Returning without an exception means the test address answered.
                BRAVAFENInternetConnectionManager.TestCurrentSettings(null);
                LocalSite.PointTestAt(LocalSite.ClosedAddress());
                var ex = Assert.Throws<BRAVAFENInvalidInterneConnectionException>(() => BRAVAFENInternetConnectionManager.TestCurrentSettings(null));
                // The failure carries a non-empty title for display.
                Assert.False(string.IsNullOrEmpty(ex.Title));
            }
        }

        [Fact]
        public void ProxySettingsThatCannotReachAreNotSaved()
        {
            using (var site = new LocalSite())
            {
                LocalSite.PointTestAt("http://webservices.example/");   // loopback would bypass the proxy
                var settings = BRAVAFENInternetConnectionManager.GetCurrentConnectionSettings();
                settings.UseProxy = true;
                settings.Server = "127.0.0.1";
                // The proxy points at a closed port, so a test through it fails, and the settings
                // must then not be stored.
                settings.Port = new Uri(LocalSite.ClosedAddress()).Port;
                Assert.Throws<BRAVAFENProxyException>(() => BRAVAFENInternetConnectionManager.SaveSettings(settings, null));
                Assert.False(BRAVAFENInternetConnectionManager.GetCurrentConnectionSettings().UseProxy);

                settings.Port = new Uri(site.Address).Port;   // the listener answers as a proxy too
                BRAVAFENInternetConnectionManager.SaveSettings(settings, null);
                var saved = BRAVAFENInternetConnectionManager.GetCurrentConnectionSettings();
                Assert.True(saved.UseProxy);
                // The saved settings read back with the proxy on and the chosen port.
                Assert.Equal(settings.Port, saved.Port);
            }
        }

        [Fact]
        public void ProxyRefusingTheUserIsAProxyFailureAndNotSaved()
        {
            using (var site = new LocalSite("407 Proxy Authentication Required"))
            {
                LocalSite.PointTestAt("http://webservices.example/");
                var settings = BRAVAFENInternetConnectionManager.GetCurrentConnectionSettings();
                settings.UseProxy = true;
                settings.Server = "127.0.0.1";
                settings.Port = new Uri(site.Address).Port;
                // A 407 reply means the proxy was reached but refused, which still counts as a
                // proxy failure and leaves the settings unsaved.
                Assert.Throws<BRAVAFENProxyException>(() => BRAVAFENInternetConnectionManager.SaveSettings(settings, null));
                Assert.False(BRAVAFENInternetConnectionManager.GetCurrentConnectionSettings().UseProxy);
            }
        }

        [Fact]
        public void WizardWalksProxyStepsAndSavesOnFinish()
        {
            using (var site = new LocalSite())
            {
                LocalSite.PointTestAt("http://webservices.example/");
                var wizard = new ConnectionWizardScreen();
                wizard.Show();
                Find<RadioButton>(wizard, "rdoProxyConnection").Checked = true;
                Find<Button>(wizard, "btnNext").PerformClick();
                // Next stays disabled on the proxy step while server and port are empty.
                Assert.False(Find<Button>(wizard, "btnNext").Enabled);
                Find<TextBox>(wizard, "txtServer").Text = "127.0.0.1";
                Find<TextBox>(wizard, "txtPort").Text = new Uri(site.Address).Port.ToString();
                Find<Button>(wizard, "btnNext").PerformClick();
                // The second Next leads to the confirmation step, which is the first control in
                // the content panel.
                Assert.Equal("ProxyConnectionConfirmationStepControl", Find<Panel>(wizard, "pnlFormContent").Controls[0].Name);
                Find<Button>(wizard, "btnFinish").PerformClick();
                Assert.Equal(DialogResult.OK, wizard.DialogResult);
                // Finish has saved the proxy settings and closed the wizard with OK.
                Assert.True(BRAVAFENInternetConnectionManager.GetCurrentConnectionSettings().UseProxy);
                wizard.Dispose();
            }
        }

        [Fact]
        public void WizardOpensOnlyWhenTheConnectionFails()
        {
            using (new LocalSite())
            {
                int calls = 0, opened = 0;
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                // OpenForms is copied first so that Close can run while iterating. A Windows Forms
                // timer ticks only while this thread pumps messages, so the wizard is closed from
                // the loop that shows it.
                timer.Tick += (s, e) => { foreach (Form f in new System.Collections.ArrayList(Application.OpenForms)) if (f is ConnectionWizardScreen) { opened++; f.Close(); } };
                timer.Start();
                // With a working address the call returns OK without a wizard. After the switch to
                // a closed port the wizard opens, the timer closes it and the call returns Cancel,
                // so opened ends at 1.
                Assert.Equal(DialogResult.OK, BRAVAFENConnectionUIManager.CheckConnectionAndOpenWizard(null, null, null, a => calls++, null));
                LocalSite.PointTestAt(LocalSite.ClosedAddress());
                Assert.Equal(DialogResult.Cancel, BRAVAFENConnectionUIManager.CheckConnectionAndOpenWizard(null, null, null, a => calls++, null));
                timer.Stop();
                Assert.Equal(1, opened);
                // The fourth argument is never called in either case.
                Assert.Equal(0, calls);
            }
        }
    }
}
