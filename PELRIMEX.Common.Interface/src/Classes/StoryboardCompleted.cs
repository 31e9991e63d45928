/*
 * Attached properties that let XAML track whether a timeline has finished. IsCompleted defaults to
 * true. Setting TrackIsCompleted to true on a Timeline hooks its Completed event, so finishing
 * writes true back into IsCompleted on that same timeline.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace PELRIMEX.Common.Interface.Classes
{
    /// <summary>
    /// Tells whether a storyboard has finished: IsCompleted (true until a run starts) goes back
    /// to true when a storyboard with TrackIsCompleted set completes.
    /// </summary>
    public static class StoryboardCompleted
    {
        /// <summary>
        /// The default of true means an element that was never given a value reads as completed.
        /// </summary>
        public static readonly DependencyProperty IsCompletedProperty =
            DependencyProperty.RegisterAttached("IsCompleted", typeof(bool), typeof(StoryboardCompleted), new PropertyMetadata(true));

        public static readonly DependencyProperty TrackIsCompletedProperty =
            DependencyProperty.RegisterAttached("TrackIsCompleted", typeof(bool), typeof(StoryboardCompleted), new PropertyMetadata(false, OnTrackIsCompletedChanged));

        public static bool GetIsCompleted(DependencyObject objElement) { return (bool)objElement.GetValue(IsCompletedProperty); }
        public static void SetIsCompleted(DependencyObject objElement, bool bValue) { objElement.SetValue(IsCompletedProperty, bValue); }
        public static bool GetTrackIsCompleted(DependencyObject objElement) { return (bool)objElement.GetValue(TrackIsCompletedProperty); }
        public static void SetTrackIsCompleted(DependencyObject objElement, bool bValue) { objElement.SetValue(TrackIsCompletedProperty, bValue); }

        /// <summary>
        /// Only a Timeline switched to true gets the handler. Other elements, and a switch to
        /// false, change nothing, and a handler already added stays in place.
        /// </summary>
        private static void OnTrackIsCompletedChanged(DependencyObject objElement, DependencyPropertyChangedEventArgs e)
        {
            Timeline objTimeline = objElement as Timeline;
            if (objTimeline != null && (bool)e.NewValue)
                objTimeline.Completed += (sender, args) => objTimeline.SetValue(IsCompletedProperty, true);
        }
    }
}
