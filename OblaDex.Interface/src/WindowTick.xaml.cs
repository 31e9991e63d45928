/*
 * Modal summary of a user's worked hours, activity count, ticks total and per-activity report
 * list, filled asynchronously by an IUserDataLoader. The constructor subscribes to the loader's
 * three completion events, puts loading texts into the fields, and then starts the three loads.
 * Each event handler moves to the UI thread through the Dispatcher before filling its controls,
 * and a null payload shows a no-data text instead. The window also exposes AvatarUrl with change
 * notification and opens external pages or the what-ticks dialog from its buttons.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using OblaDex.Core.Model;
using System.Windows.Input;
using System.ComponentModel;
using OblaDex.Interface.Properties;

namespace OblaDex.Interface
{
	public partial class WindowTick : Window, INotifyPropertyChanged
	{
		private IUserDataLoader _objDataLoader = null;
		private string _sTicksUrl = string.Empty;
		private string _sMoreUrl = string.Empty;
		private string _sAvatarUrl = string.Empty;

		public WindowTick(IUserDataLoader objDataLoader, string sTicksUrl, string sMoreUrl, string sAvatarUrlFormat)
			: base()
		{
			this.InitializeComponent();

			_objDataLoader = objDataLoader;
			// The handlers are attached before the Begin calls below, so even a load that
			// completes at once reaches this window.
			_objDataLoader.ActivityReportsLoaded += new Action<IActivityReport[]>(_objDataLoader_ActivityReportsLoaded);
			_objDataLoader.TicksLoaded += new Action<ITick>(_objDataLoader_TicksLoaded);
			_objDataLoader.StatsLoaded += new Action<IStats>(_objDataLoader_StatsLoaded);
			// Loading texts go in before any load begins, so they can't overwrite a result that
			// has already arrived.
			FillFieldsWithDefaultValues();
			_objDataLoader.BeginLoadStats();
			_objDataLoader.BeginLoadTicks();
			_objDataLoader.BeginLoadActivityReports();
			_sMoreUrl = sMoreUrl;
			_sTicksUrl = sTicksUrl;
			// Slots {0} and {1} receive the avatar image's width and height truncated to int; for
			// example, 48.0 by 48.0 gives 48 and 48.
			this.AvatarUrl = String.Format(sAvatarUrlFormat, (int)this.imgAvatar.Width, (int)this.imgAvatar.Height);
		}

		/// <summary>
		/// Removing new delegate instances works because delegates compare equal by target and
		/// method.
		/// </summary>
		~WindowTick()
		{
			_objDataLoader.ActivityReportsLoaded -= new Action<IActivityReport[]>(_objDataLoader_ActivityReportsLoaded);
			_objDataLoader.TicksLoaded -= new Action<ITick>(_objDataLoader_TicksLoaded);
			_objDataLoader.StatsLoaded -= new Action<IStats>(_objDataLoader_StatsLoaded);
		}

		private void _objDataLoader_StatsLoaded(IStats objStats)
		{
			// Invoke blocks the loader's calling thread until each fill has run on the UI thread.
			this.lblHours.Dispatcher.Invoke(new Action(() => FillStatsHours(objStats)));
			this.lblActivities.Dispatcher.Invoke(new Action(() => FillStatsActivities(objStats)));
		}

		private void _objDataLoader_TicksLoaded(ITick objTicks)
		{
			this.lblTicks.Dispatcher.Invoke(new Action(() => FillTicks(objTicks)));
		}

		private void _objDataLoader_ActivityReportsLoaded(IActivityReport[] arrActivityReports)
		{
			this.lvActivities.Dispatcher.Invoke(new Action(() => FillActivityReports(arrActivityReports)));
		}

		private void FillStatsHours(IStats objStats)
		{
			if (objStats == null)
			{
				this.lblHours.Content = OblaDex.Interface.Properties.Resources.NoDataLoaded;
				return;
			}

			// Fractional hours are dropped; for example, 7 hours 50 minutes shows 7.
			this.lblHours.Content = (int)objStats.WorkedTime.TotalHours;
		}

		private void FillStatsActivities(IStats objStats)
		{
			if (objStats == null)
			{
				this.lblActivities.Content = OblaDex.Interface.Properties.Resources.NoDataLoaded;
				return;
			}

			this.lblActivities.Content = objStats.TotalActivities;
		}

		private void FillTicks(ITick objTicks)
		{
			if (objTicks == null)
			{
				this.lblTicks.Content = OblaDex.Interface.Properties.Resources.NoDataLoaded;
				return;
			}

			this.lblTicks.Content = objTicks.TotalTicks.ToString();
		}

		private void FillActivityReports(IActivityReport[] arrActivityReports)
		{
			if (arrActivityReports == null)
			{
				this.lblHours.Content = OblaDex.Interface.Properties.Resources.NoDataLoaded;
				this.lblActivities.Content = OblaDex.Interface.Properties.Resources.NoDataLoaded;
				return;
			}

			foreach (IActivityReport objReport in arrActivityReports)
			{
				// The text is written back into each report object before binding, so the list can
				// display it.
				objReport.TotalTimeText = ConvertWorkedTimeToString(objReport.WorkedTime);
			}

			// The array itself becomes the items source, so its order is the display order.
			this.lvActivities.ItemsSource = arrActivityReports;
		}

		private void FillFieldsWithDefaultValues()
		{
			this.lblHours.Content = OblaDex.Interface.Properties.Resources.LoadingData;
			this.lblActivities.Content = OblaDex.Interface.Properties.Resources.LoadingData;
			this.lvActivities.ItemsSource = null;
			this.lblTicks.Content = OblaDex.Interface.Properties.Resources.LoadingData;
		}

		private string ConvertWorkedTimeToString(TimeSpan objTime)
		{
			// Days are folded into hours: 1 day 3 h 15 min gives "27h 15min", 2 h 0 min gives
			// "2h", and 45 min gives "45min". Seconds are dropped, so 30 seconds gives "0min".
			int iHours = objTime.Hours + (objTime.Days*24);
            if (iHours > 0)
            {
                if (objTime.Minutes > 0)
                {
                    return string.Format("{0}h {1}min", iHours, objTime.Minutes);
                }
                else
                {
                    return string.Format("{0}h", iHours);
                }
            }
            else
            {
                return string.Format("{0}min", objTime.Minutes);
            }
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}

		private void btnMore_Click(object sender, RoutedEventArgs e)
		{
			// Process.Start hands the stored URL to the system to open.
			Process.Start(_sMoreUrl);
		}

		private void btnTicks_Click(object sender, RoutedEventArgs e)
		{
			Process.Start(_sTicksUrl);
		}

		public string AvatarUrl
		{
			get
			{
				return _sAvatarUrl;
			}
			set
			{
				// Assigning an equal value raises no change event.
				if (_sAvatarUrl != value)
				{
					_sAvatarUrl = value;
					this.FirePropertyChanged("AvatarUrl");
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void FirePropertyChanged(string sPropertyName)
		{
			// The null check skips raising the event when nothing is subscribed.
			if (this.PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
			}
		}

		private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.DragMove();
		}

		private void wdTick_MouseDown(object sender, MouseButtonEventArgs e)
		{
		}

		private void btnWhatTicks_Click(object sender, RoutedEventArgs e)
		{
			// This window's native handle becomes the owner of the what-ticks dialog, which is
			// shown modally through the controller.
			IntPtr iParentHwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
			WindowOblaDexController.RunWhatTicks(iParentHwnd, _sMoreUrl);
		}

		private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			IntPtr iParentHwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
			WindowOblaDexController.RunWhatTicks(iParentHwnd, _sMoreUrl);
		}
	}
}
