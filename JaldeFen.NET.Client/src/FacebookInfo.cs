namespace JaldeFen.NET.Client {
    /// <summary>
    /// What the Facebook sign-in hands back: the access token, its expiration and the user's ID.
    /// </summary>
    public class FacebookInfo {
        public string Token { get; set; }
        public string Expiration { get; set; }
        public string ID { get; set; }
    }
}
