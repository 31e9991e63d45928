/*
 * A plain, fully settable record of one tracked activity: owner, client version, type, name,
 * group, creation and last-change dates, and an active flag. Subclasses add fields for each
 * application.
 */
using System;

namespace OblaDex.Core.Model
{
    public class Activity : IEditableActivity
    {
        // Implementation for IActivity
        public int ID { get; set; }

        public int UserID { get; set; }

        public int ClientVersionID { get; set; }

        public ActivityType ActivityType { get; set; }

        public string Name { get; set; }

        public int GroupID { get; set; }

        public DateTime CreatedDate { get; set; }

        public bool Active { get; set; }

        public DateTime LastModifiedDate { get; set; }
    }
}
