/*
 * A read-only view of a group: who created and last changed it, when, when it expires, and whether
 * it is active.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IGroup
    {
        int ID { get; }

        int UserCreatedID { get; }

        int UserChangedID { get; }

        string Name { get; }

        DateTime CreatedDate { get; }

        DateTime ChangedDate { get; }

        DateTime ExpirationDate { get; }

        bool Active { get; }

    }
}
