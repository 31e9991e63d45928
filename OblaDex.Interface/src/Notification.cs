using System.Collections.ObjectModel;

namespace OblaDex.Interface
{
    /// <summary>
    /// One row of WindowNotification; Id is given by the window.
    /// </summary>
    public class Notification
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string ImageUrl { get; set; }
        public string NavigateUrl { get; set; }
    }

    public class Notifications : ObservableCollection<Notification>
    {
    }
}
