/*
 * A settable user identifier, email and name behind the read-only ISocialUser.
 */
namespace OblaDex.Core.Model
{
    public class SocialUser : ISocialUser
    {
        // ISocialUser
        public int UserID { get; set; }
        
        public string Email { get; set; }
        
        public string Name { get; set; }
    }
}
