/*
 * The read-only title, message, image link and navigation link of a notification.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface INotification
    {
        String Title { get; }
        String Message { get; }
        String ImageUrl { get; }
        String NavigateUrl { get; }
    }
}
