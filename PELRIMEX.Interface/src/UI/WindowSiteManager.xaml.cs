/*
 * Site manager window that creates its own WindowSiteManagerVM and subscribes to its RequestClose
 * so the view model can close the window. It then loads the sites and binds the view model as the
 * data context. When the window closes, it runs the view model's Close command. On load, focus
 * goes to the name box.
 */
namespace PELRIMEX.Interface.UI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using PELRIMEX.Common.Interface;
    using PELRIMEX.Interface.UI.ViewModel;

    public partial class WindowSiteManager : Window
    {
        private readonly WindowSiteManagerVM _objSiteManagerVM;

        public WindowSiteManager()
        {
            DialogAutoPositioner.AttachPositionerToWindow(this);
            InitializeComponent();
            _objSiteManagerVM = new WindowSiteManagerVM();
            // The subscription is made before loading, so a close request raised during LoadSites
            // already reaches the window.
            _objSiteManagerVM.RequestClose += this.OnViewModelRequestClose;
            _objSiteManagerVM.LoadSites();
            this.DataContext = _objSiteManagerVM;
        }

        ~WindowSiteManager()
        {
            _objSiteManagerVM.RequestClose -= OnViewModelRequestClose;
        }

        private void OnViewModelRequestClose(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The view model's Close command runs with the window as its parameter.
            _objSiteManagerVM.Close.Execute(sender);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.Focus();
        }
    }
}
