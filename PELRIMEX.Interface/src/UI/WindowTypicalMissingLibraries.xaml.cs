/*
 * Dialog that lists missing libraries through an embedded control and lets the user proceed only
 * when none are unresolved and every invalid one is installed. Call FillLibraryInfo after
 * construction: it passes the libraries to the control and sets the flag that HasProblem returns.
 * SetStatus, a routed-event handler, re-checks the Proceed button. Cancel and Proceed close the
 * dialog with a DialogResult of false or true.
 */
using PELRIMEX.Interface.Classes;
using PELRIMEX.IO.File.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PELRIMEX.Interface.UserControls;

namespace PELRIMEX.Interface.UI
{
	public partial class WindowTypicalMissingLibraries : Window
	{		
		private bool _bLibProblem;

		private string CONST_S_ERROR_MSG = "Some libraries could not be found; they were not found locally or online. Please contact the file author and ask to have the missing libraries published.";
		private string CONST_S_WARNING_MSG = "You cannot use this typical because the libraries above are not installed. Please install them before proceeding.";

		public WindowTypicalMissingLibraries()			
		{			
			_bLibProblem = false;			
			InitializeComponent();

			// The messages are set after InitializeComponent because the named control field
			// exists only once the XAML has loaded.
			ucMissingLibraries.MsgError = CONST_S_ERROR_MSG;
			ucMissingLibraries.MsgWarning = CONST_S_WARNING_MSG;
		}        

        public void FillLibraryInfo(List<PELRIMEXLibrary> lstLibraries)
        {
            ucMissingLibraries.Libraries = lstLibraries.ToArray();
            ucMissingLibraries.FillInvalidLibrariesList();

            // Any unresolved or invalid library sets the flag, even if the invalid ones are
            // already installed, and nothing here clears it again.
            if (ucMissingLibraries.UnresolvedLibraries.Count > 0 || ucMissingLibraries.InvalidLibraries.Count > 0)
            {
                _bLibProblem = true;
            }
        }

		/// <summary>
		/// Proceed stays disabled while any library is unresolved or any invalid library is not installed.
		/// </summary>
		private void SetStatus(object sender, RoutedEventArgs e)
		{
			// Disabled first so that every early return below leaves Proceed off.
			btnProceed.IsEnabled = false;

			//unresolved libraries => can't continue.
			if (ucMissingLibraries.UnresolvedLibraries.Count > 0)
			{
				return;
			}

			//validate libs
			if (ucMissingLibraries.InvalidLibraries.Count > 0)
			{
				int iInvalidLibs = ucMissingLibraries.InvalidLibraries.Count;

				// For example, 3 invalid libraries with 2 installed gives 2 != 3, so Proceed stays
				// disabled.
				int iInstalledLibs = ucMissingLibraries.InvalidLibraries.ToList().Where(objLibrary => objLibrary.Installed).Count();

				//still missing some or all libraries => can't continue.
				if (iInvalidLibs != iInstalledLibs)
				{
					return;
				}
			}

			//enable OK only after everything is checked
			this.Cursor = global::System.Windows.Input.Cursors.Arrow;
			ucMissingLibraries.lblWarning.Visibility = Visibility.Collapsed;
			btnProceed.IsEnabled = true;
		}

		public bool HasProblem
		{
			get
			{
				return _bLibProblem;
			}
		}	

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		private void btnProceed_Click(object sender, RoutedEventArgs e)
		{
            DialogResult = true;
			Close();
		}		
	}
}
