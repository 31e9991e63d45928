/*
 * Settable notification text with an image link and a navigation link, exposed read-only through
 * INotification.
 */
using System;

namespace OblaDex.Core.Model
{
    public class GenericNotification : INotification
    {
        // Implementation for INotification
        public String Title { get; set; }
        public String Message { get; set; }
        public String ImageUrl { get; set; }
        public String NavigateUrl { get; set; }
    }
}
