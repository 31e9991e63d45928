/*
 * A read-only view of a tracked activity. IEditableActivity re-declares the same members with
 * setters, and Activity implements both.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IActivity
    {
        // Properties
        int ID { get; }

        int UserID { get; }

        int ClientVersionID { get; }

        ActivityType ActivityType { get; }

        string Name { get; }

        int GroupID { get; }

        DateTime CreatedDate { get; }

        bool Active { get; }

        DateTime LastModifiedDate { get; }
    }
}
