/*
 * Describes a group: its creator, its last changer, its creation, change and expiry dates, and an
 * active flag. Every property carries DataMember, so a data contract serializer writes and reads
 * all of them.
 */
using System;
using System.Runtime.Serialization;

namespace OblaDex.Core.Model
{
    [DataContract]
    public class Group : IGroup
    {
        #region Constructor

        public Group()
        { }

        #endregion

        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public int UserCreatedID { get; set; }
        [DataMember]
        public int UserChangedID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public DateTime CreatedDate { get; set; }
        [DataMember]
        public DateTime ChangedDate { get; set; }
        [DataMember]
        public DateTime ExpirationDate { get; set; }
        [DataMember]
        public bool Active { get; set; }
    }
}
