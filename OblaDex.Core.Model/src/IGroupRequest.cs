/*
 * A read-only view of a group request; it exposes the concrete Group type, not IGroup.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IGroupRequest
    {
        int UserID { get; }

        Group Group { get; }

        DateTime CreatedDate { get; }

        DateTime AcceptDate { get; }

        bool Active { get; }

        bool Viewed { get; }

    }
}
