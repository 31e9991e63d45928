/*
 * A data contract whose only serialized member is the group identifier.
 */
using System.Runtime.Serialization;

namespace OblaDex.Core.Model
{
    [DataContract]
    public class UserPreferences : IUserPreferences
    {
        [DataMember]
        public int GroupID { get; set; }

        public UserPreferences()
        {
        }
    }
}
