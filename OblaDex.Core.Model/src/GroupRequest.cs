/*
 * A data contract for a user's request concerning a group, with its creation and accept dates and
 * its active and viewed flags.
 */
using System;
using System.Runtime.Serialization;

namespace OblaDex.Core.Model
{
    [DataContract]
    public class GroupRequest : IGroupRequest
    {
        [DataMember]
        public int UserID { get; set; }

        /// <summary>
        /// This is typed as the concrete Group, which is itself a data contract, so the serializer
        /// writes its marked members.
        /// </summary>
        [DataMember]
        public Group Group { get; set; }

        [DataMember]
        public DateTime CreatedDate { get; set; }

        [DataMember]
        public DateTime AcceptDate { get; set; }

        [DataMember]
        public bool Active { get; set; }

        [DataMember]
        public bool Viewed { get; set; }
    }
}
