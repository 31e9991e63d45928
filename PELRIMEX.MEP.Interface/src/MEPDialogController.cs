/*
 * Opens the module's WPF dialogs modally over a native host window, whose handle each method
 * receives. Every method creates the window, attaches it to the host handle through
 * WindowInteropHelper, and blocks in ShowDialog until it closes. The products dialog is skipped
 * with a warning when the current product view is empty. The cold water tank, rainwater, hydraulic
 * pump and sewage disposal dialogs run inside the culture override, so they are built and shown
 * under that culture. The sewage disposal dialog also loads a calculation model first and saves
 * the edited result afterwards.
 */
using System;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Interop;



namespace PELRIMEX.MEP.Interface
{
    public static class MEPDialogController
    {
        public static void RunMEPStylesWindow(IntPtr iParentHwnd)
        {
            MEP_Styles window = new MEP_Styles();
            var windowHelper = new WindowInteropHelper(window);
            // Setting Owner to the native parent handle before ShowDialog keeps the dialog above
            // the host window and ties it to the host for the modal session.
            windowHelper.Owner = iParentHwnd;

            window.ShowDialog();
        }

        public static void RunMEPProductsWindow(IntPtr iParentHwnd)
        {
            // An empty product list shows a warning and returns without opening the window.
            if (ProductService.CurrentProductView.Products.Count == 0)
            {
                System.Windows.MessageBox.Show("No items matching this diameter were found in the library.", "Warning");
                return;
            }



            MEP_Products window = new MEP_Products();
            var windowHelper = new WindowInteropHelper(window);
            windowHelper.Owner = iParentHwnd;

            window.ShowDialog();
        }

        public static void RunMEPReportWindow(IntPtr iParentHwnd, bool bIsFreeMode, ReportType type)
        {
            
            // This overload always passes false as the third constructor argument; the overload
            // below lets the caller choose it.
            MEP_Report window = new MEP_Report(bIsFreeMode, type, false);
            var windowHelper = new WindowInteropHelper(window);
            windowHelper.Owner = iParentHwnd;
            

            window.ShowDialog();
        }

        public static void RunMEPReportWindow(IntPtr iParentHwnd, bool bIsFreeMode, bool bColorRed ,ReportType type)
        {

            MEP_Report window = new MEP_Report(bIsFreeMode, type, bColorRed);
            var windowHelper = new WindowInteropHelper(window);
            windowHelper.Owner = iParentHwnd;


            window.ShowDialog();
        }

        /// <summary>
        /// Run MEP Cold Water Tank wizard.
        /// </summary>
        public static void RunMEPColdWaterTankWindow(IntPtr iParentHwnd)
        {
            // Creating and showing the window inside Use makes both its construction and its whole
            // modal session run under the override culture. The previous culture comes back once
            // the dialog closes or throws.
            Localization.OFCMEPCultureOverride.Use(() =>
            {

                var wnd = new UInterfaces.ColdWaterTank.ColdWaterTankWizardMainWindow();
                var helper = new System.Windows.Interop.WindowInteropHelper(wnd);
                helper.Owner = iParentHwnd;
                wnd.ShowDialog();
            });
        }

        public static void RunMEPRainWaterWindow(IntPtr iParentHwnd)
        {
            Localization.OFCMEPCultureOverride.Use(() =>
            {
                var wnd = new UInterfaces.RainWater.RainwaterMainWindow();
                var helper = new System.Windows.Interop.WindowInteropHelper(wnd);
                helper.Owner = iParentHwnd;
                wnd.ShowDialog();
            });
        }

        public static void RunMEPHydraulicPumpWindow(IntPtr iParentHwnd)
        {
            Localization.OFCMEPCultureOverride.Use(() =>
            {
                var wnd = new UInterfaces.HydraulicPump.HydraulicPumpMainWindow();
                var helper = new System.Windows.Interop.WindowInteropHelper(wnd);
                helper.Owner = iParentHwnd;
                wnd.ShowDialog();
            });
        }

        public static void RunMEPSewageDisposalWindow(IntPtr iParentHwnd)
        {
            Localization.OFCMEPCultureOverride.Use(() =>
            {
                // The stored calculation model is loaded first and handed to the wizard window.
                var modelCalc = Calculation.SewageDisposal.BRAVAFENSewageDisposalService.GetModelCalc();
                var wnd = new UInterfaces.SewageDisposal.OFCDOSWizardMainWindow(modelCalc);
                var helper = new System.Windows.Interop.WindowInteropHelper(wnd);
                helper.Owner = iParentHwnd;

                var dialogResult = wnd.ShowDialog();
                // ShowDialog returns a nullable bool, so only an explicit true counts. A false or
                // null result, or a missing Result, leaves the stored model unchanged.
                if (dialogResult == true && wnd.Result != null)
                {
                    Calculation.SewageDisposal.BRAVAFENSewageDisposalService.SaveModelCalc(wnd.Result);
                }
            });
        }


    }
}
