/*
 * Builds the SOAP client for the MelnoNiaSoap service that the rest of the program calls.
 * GetDefaultClient makes a new client on each call, pairing a binding from GetBasicBinding with an
 * endpoint at ServiceAddress. The address is read from configuration on every access, both for the
 * endpoint and for the binding's security mode, so the two agree within one call.
 */
using System;
using System.ServiceModel;

using JaldeFen.NET.Client.NetWS;

namespace JaldeFen.NET.Client.Controllers {
    public static class DefaultServiceConnector {

        /// <summary>
        /// The service's address: the app setting NETServiceAddress, else the published one.
        /// </summary>
        private static string ServiceAddress {
            // The setting is looked up anew on each read, so a changed config value takes effect
            // for the next client; an absent key yields the built-in https address.
            get { return System.Configuration.ConfigurationManager.AppSettings["NETServiceAddress"] ?? "https://webservices.example/ClientNetwork.asmx"; }
        }

        public static MelnoNiaSoapClient GetDefaultClient() {
            return new MelnoNiaSoapClient(GetBasicBinding("MelnoNiaSoap"), new EndpointAddress(ServiceAddress));
        }

        private static BasicHttpBinding GetBasicBinding(string sBindingName) {
            BasicHttpBinding objBasicHttpBinding = new BasicHttpBinding();
            objBasicHttpBinding.Name = sBindingName;
            // Opening, closing and sending may each take up to one minute; a receive wait is
            // capped at 30 seconds.
            objBasicHttpBinding.CloseTimeout = new TimeSpan(0, 1, 0);
            objBasicHttpBinding.OpenTimeout = new TimeSpan(0, 1, 0);
            objBasicHttpBinding.ReceiveTimeout = new TimeSpan(0, 0, 30);
            objBasicHttpBinding.SendTimeout = new TimeSpan(0, 1, 0);
            objBasicHttpBinding.BypassProxyOnLocal = false;
            objBasicHttpBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            objBasicHttpBinding.MaxBufferPoolSize = ((long)(524288));
            // Replies up to 50,000,000 bytes are accepted, while the reader quotas below cap each
            // string, array, read and nesting depth at 2,000,000.
            objBasicHttpBinding.MaxReceivedMessageSize = ((long)(50000000));
            objBasicHttpBinding.MessageEncoding = WSMessageEncoding.Text;
            objBasicHttpBinding.TextEncoding = System.Text.Encoding.UTF8;
            objBasicHttpBinding.UseDefaultWebProxy = true;
            objBasicHttpBinding.AllowCookies = false;
            objBasicHttpBinding.ReaderQuotas.MaxDepth = 2000000;
            objBasicHttpBinding.ReaderQuotas.MaxStringContentLength = 2000000;
            objBasicHttpBinding.ReaderQuotas.MaxArrayLength = 2000000;
            objBasicHttpBinding.ReaderQuotas.MaxBytesPerRead = 2000000;
            objBasicHttpBinding.ReaderQuotas.MaxNameTableCharCount = 2000000;
            // Transport mode means HTTPS with no client credential; an http address (a service on
            // this machine) goes without it. The message-security settings below have no effect.
            objBasicHttpBinding.Security.Mode = ServiceAddress.StartsWith("https:") ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None;
            objBasicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            objBasicHttpBinding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            objBasicHttpBinding.Security.Transport.Realm = "";
            objBasicHttpBinding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.Certificate;
            objBasicHttpBinding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            return objBasicHttpBinding;
        }
    }
}
