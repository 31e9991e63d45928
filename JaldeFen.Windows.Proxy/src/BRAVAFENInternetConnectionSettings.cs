namespace JaldeFen.Windows.Proxy
{
    /// <summary>
    /// How all jaldefen applications reach the internet: directly or through a proxy. TestAddress
    /// is the address a connection test asks for.
    /// </summary>
    public class BRAVAFENInternetConnectionSettings
    {
        public bool UseProxy { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string TestAddress { get; set; }
    }
}
