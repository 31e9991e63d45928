using System;
using System.Windows;
using System.Windows.Controls;
using PELRIMEX.MEP.Interface.Service;
using System.Collections;

namespace PELRIMEX.MEP.Interface
{
	/// <summary>
	/// Interaction logic for MEP_Report.xaml
	/// </summary>
	public partial class MEP_Report : Window
	{
		private ArrayList _arrIdsInMessages;
		/// <summary>
		/// Raised with the element ids taken from the report codes; true paints them and false
		/// removes the paint.
		/// </summary>
		public static event PaintElementsError OnPaintClicked;
		public delegate void PaintElementsError(bool bPaint, ArrayList arrIntIds);
		public MEP_Report(bool bIsFreeMode, ReportType type, bool bColorRed = false)
		{
			InitializeComponent();

			this.DataContext = ReportService.CurrentReportView;

			// In free mode the export button is hidden but still takes up its space.
			if (bIsFreeMode)
				this.btnExport.Visibility = System.Windows.Visibility.Hidden;

			this.type = type;

			// The checkbox shows only when bColorRed is set and at least one id was found.
			this.chboxRed.Visibility = System.Windows.Visibility.Hidden;
			if (bColorRed)
			{
				_arrIdsInMessages = new ArrayList();
				GetIdsInMessages();

				if (_arrIdsInMessages != null && _arrIdsInMessages.Count > 0)
				{
					this.chboxRed.Visibility = System.Windows.Visibility.Visible;
				}
			}
		}

		//cerrar la ventana
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void listBox1_Unloaded(object sender, RoutedEventArgs e)
		{
			ReportService.ClearReports();
		}

		private void btnExport_Click(object sender, RoutedEventArgs e)
		{
			ReportService.ExportData(type);
		}

		private void chboxRed_Click(object sender, RoutedEventArgs e)
		{
			if (_arrIdsInMessages != null && _arrIdsInMessages.Count > 0)
			{
				if (this.chboxRed.IsChecked == true)
				{
					OnPaintClicked(true, _arrIdsInMessages);
				}
				else
				{
					OnPaintClicked(false, _arrIdsInMessages);
				}
			}
		}

		private void GetIdsInMessages()
		{
			if (_arrIdsInMessages != null)
			{
				ReportView oReportView = ReportService.CurrentReportView;

				foreach (ReportMessageProxy oReport in oReportView.Reports)
				{
					string sCodeId = oReport.Code;
					if(sCodeId !="")
					{
						// A code is a comma-separated list of integer ids, e.g. "12,40" adds
						// 12 and 40; a part that is not an integer, such as a space after a comma,
						// throws.
						string[] arrIds = sCodeId.Split(',');
						foreach(string sId in arrIds)
						{
							int iId = Convert.ToInt32(sId);
							_arrIdsInMessages.Add(iId);
						}
					}
				}
			}
		}


		private readonly ReportType type;
	}
}
