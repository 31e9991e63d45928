/*
 * Makes every IActivity member settable by hiding it with new. A class such as Activity meets both
 * interfaces with one auto-property for each member.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IEditableActivity : IActivity
    {
        // Properties
        new int ID { get; set; }

        new int UserID { get; set; }

        new int ClientVersionID { get; set; }

        new ActivityType ActivityType { get; set; }

        new string Name { get; set; }

        new int GroupID { get; set; }

        new DateTime CreatedDate { get; set; }

        new bool Active { get; set; }

        new DateTime LastModifiedDate { get; set; }
    }
}
