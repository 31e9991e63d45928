/*
 * Shows incoming notifications in a window, adding at most three directly to the visible list and
 * queuing the rest in a buffer. AddNotification gives each item an Id, places it in the shown list
 * or the buffer, and opens the window as a modal dialog when it is not active. RemoveNotification
 * drops an item, moves the oldest buffered item into view, and hides the window once nothing is
 * shown. A row whose height shrinks to zero removes itself through SizeChanged, and the link
 * button opens the URL of the most recently added notification.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using OblaDex.Core.Model;

namespace OblaDex.Interface
{
    /// <summary>
    /// Interaction logic for WindowNotification.xaml
    /// </summary>
    public partial class WindowNotification
    {
        /// <summary>
        /// Visible slot count: an item that arrives while three are shown goes to _objBuffer
        /// instead.
        /// </summary>
        private const byte MAX_NOTIFICATIONS = 3;

        private const string CONST_S_ABOUT_OBLADEX_URL = "http://www.vendor.example/obladex/";

        string _sTicksUrl = string.Empty;

        int _iCount = 0;

        /// <summary>
        /// Only _objNotifications is the DataContext of NotificationsControl, so changes to it
        /// change the shown rows; _objBuffer is never bound.
        /// </summary>
        public Notifications _objNotifications;
        private readonly Notifications _objBuffer;

        public WindowNotification()
        {
            InitializeComponent();

            _objNotifications = new Notifications();
            _objBuffer = new Notifications();

            NotificationsControl.DataContext = _objNotifications;
        }

        public void AddNotification(Notification notification)
        {
            // Each call overwrites the URL, so the link button always follows the latest
            // notification, even one that is buffered.
            this._sTicksUrl = notification.NavigateUrl;
            // Ids increase by one per window instance. A row's Tag holds this Id, which is
            // how its Grid is matched back to its item.
            notification.Id = _iCount++;

            // Example: with 3 items shown, 3 + 1 > 3, so the fourth item waits in the buffer.
            if (_objNotifications.Count + 1 > MAX_NOTIFICATIONS)
            {
                _objBuffer.Add(notification);
            }
            else
            {
                _objNotifications.Add(notification);
            }

            // ShowDialog blocks this call until the dialog ends, so adding to an inactive window
            // returns only after that.
            if (_objNotifications.Count > 0 && !this.IsActive)
            {
                this.ShowDialog();
            }
        }

        public void RemoveNotification(Notification notification)
        {
            if (_objNotifications.Contains(notification))
            {
                _objNotifications.Remove(notification);
            }

            // The buffer works first in, first out: index 0 is its oldest waiting item.
            if (_objBuffer.Count > 0)
            {
                _objNotifications.Add(_objBuffer[0]);
                _objBuffer.RemoveAt(0);
            }

            if (_objNotifications.Count < 1)
            {
                this.Hide();
            }
        }

        private void NotificationWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Zero height marks a collapsed row; sender is expected to be the row's Grid, and
            // First throws if no shown item has the Id in its Tag.
            if (e.NewSize.Height == 0)
            {
                Grid notification = sender as Grid;
                RemoveNotification(_objNotifications.First(n => n.Id == Int32.Parse(notification.Tag.ToString())));
            }
        }

        #region Drag window

        private void Dialog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Top = 0;
            // Pins the window to the top right corner of the primary screen.
            this.Left = SystemParameters.PrimaryScreenWidth - this.Width;
        }

        private void btnLink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(_sTicksUrl);
        }

        private void btnTUInfoLink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(CONST_S_ABOUT_OBLADEX_URL);
        }
    }
}
