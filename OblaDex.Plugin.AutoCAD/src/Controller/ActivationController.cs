/*
 * Holds the product name and seed string that InterfaceController.ShowAbout passes to
 * WindowController.RunAbout for the About dialog.
 */
using System.Windows;
using JaldeFen.Utilities;
using JaldeFen.Utilities.Logger;
using PELRIMEX.Common.Interface.Services;
using OblaDex.Core.Services;
namespace OblaDex.Plugin.AutoCAD.Controller
{
    internal static class ActivationController
    {
        internal static string CONST_S_PRODUCT_NAME = "jaldefen OblaDex 2015 for AutoCAD";
        internal static string CONST_S_PRODUCT_SEED = "15383";
    }
}
