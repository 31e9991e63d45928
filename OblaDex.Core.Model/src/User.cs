namespace OblaDex.Core.Model
{
    /// <summary>
    /// A user's ID, name and email, as a ranking row carries them.
    /// </summary>
    public class User : IUser
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }
    }
}
