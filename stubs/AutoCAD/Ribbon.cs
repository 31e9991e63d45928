// Stand-in for AutoCAD's API (Autodesk.Windows, Autodesk.AutoCAD.Ribbon, Autodesk.AutoCAD.Windows): the ribbon, whose tabs,
// panels and items are kept in plain collections so a host can list them and click a button (CommandHandler.Execute(button)).
// Images (ImageSource in AutoCAD) and Orientation (System.Windows.Controls.Orientation) are typed object here, so that the
// stand-in and the add-in's classes holding ribbon items load under Mono, which has no WPF.
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>
        /// Null until the ribbon palette set is created (RibbonServices.CreateRibbonPaletteSet).
        /// </summary>
        public static RibbonControl Ribbon { get; internal set; }

        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;

        internal static void RaiseItemInitialized(RibbonItem objItem)
        {
            EventHandler<RibbonItemEventArgs> handler = ItemInitialized;
            if (handler != null)
            {
                handler(null, new RibbonItemEventArgs(objItem));
            }
        }
    }

    public class RibbonItemEventArgs : EventArgs
    {
        public RibbonItemEventArgs(RibbonItem objItem)
        {
            Item = objItem;
        }

        public RibbonItem Item { get; private set; }
    }

    public class RibbonControl
    {
        public Collection<RibbonTab> Tabs { get; } = new Collection<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Title { get; set; }
        public string Id { get; set; }
        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
    }

    public enum RibbonItemSize
    {
        Standard,
        Large
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public object Image { get; set; }
        public object LargeImage { get; set; }
        public RibbonItemSize Size { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsToolTipEnabled { get; set; }
        public object ToolTip { get; set; }
        public Uri HelpSource { get; set; }
    }

    public class RibbonCommandItem : RibbonItem
    {
        public object CommandParameter { get; set; }
        public ICommand CommandHandler { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
        public object Orientation { get; set; }
    }

    public class RibbonTextBox : RibbonCommandItem
    {
        public string TextValue { get; set; }
    }

    public class RibbonRowBreak : RibbonItem
    {
    }

    public class RibbonRowPanel : RibbonItem
    {
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
    }

    public class RibbonToolTip
    {
        public string Command { get; set; }
        public string Title { get; set; }
        public object Content { get; set; }
        public bool IsHelpEnabled { get; set; }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public class PaletteSet
    {
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    public class RibbonPaletteSet : Autodesk.AutoCAD.Windows.PaletteSet
    {
        internal RibbonPaletteSet(Autodesk.Windows.RibbonControl objControl)
        {
            RibbonControl = objControl;
        }

        public Autodesk.Windows.RibbonControl RibbonControl { get; private set; }
    }

    public static class RibbonServices
    {
        /// <summary>
        /// Null until CreateRibbonPaletteSet is called.
        /// </summary>
        public static RibbonPaletteSet RibbonPaletteSet { get; private set; }

        /// <summary>
        /// Creates the ribbon (once), publishes it as ComponentManager.Ribbon and raises ComponentManager.ItemInitialized.
        /// </summary>
        public static RibbonPaletteSet CreateRibbonPaletteSet()
        {
            if (RibbonPaletteSet == null)
            {
                RibbonPaletteSet = new RibbonPaletteSet(new Autodesk.Windows.RibbonControl());
                Autodesk.Windows.ComponentManager.Ribbon = RibbonPaletteSet.RibbonControl;
                Autodesk.Windows.ComponentManager.RaiseItemInitialized(null);
            }
            return RibbonPaletteSet;
        }
    }
}
