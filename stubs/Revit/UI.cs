// Stand-in for Revit 2015's API: Autodesk.Revit.UI (external commands and applications, UI application and document,
// the ribbon, task dialogs) and Autodesk.Revit.UI.Selection. What Revit would ask the user (picks, placement points,
// task dialog answers) is taken from what the host or test queued.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        /// <summary>The data Revit hands a command (host side).</summary>
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(Application application) { Application = application; }
        public Application Application { get; }
        /// <summary>The document shown in Revit's active window; the host sets it.</summary>
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; Selection = new Selection.Selection(); }
        public Document Document { get; }
        public Selection.Selection Selection { get; }
        /// <summary>Points where the user will place instances at the next placement prompt (host side).</summary>
        public Queue<XYZ> PlacementPoints { get; } = new Queue<XYZ>();
        public int RefreshCount { get; private set; }

        /// <summary>Places one instance of the symbol at each queued point, as the user would by clicking; each
        /// placement is its own committed change. With no point queued the user pressed Esc at once.</summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            if (Document.IsModifiable) throw new InvalidOperationException("The document has an open transaction.");
            if (familySymbol.Document != Document) throw new ArgumentException("The symbol is not in the active document.");
            while (PlacementPoints.Count > 0)
            {
                var point = PlacementPoints.Dequeue();
                using (var t = new Transaction(Document, "Place " + familySymbol.Name))
                {
                    t.Start();
                    var level = Document.ActiveView?.GenLevel;
                    Document.Create.Place(point, familySymbol, level, null, XYZ.BasisX);
                    t.Commit();
                }
            }
        }

        public void RefreshActiveView() { RefreshCount++; }
    }

    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> _tabs = new Dictionary<string, List<RibbonPanel>>();

        /// <summary>The application handed to external applications at start-up (host side).</summary>
        public UIControlledApplication(Application application) { ControlledApplication = new ControlledApplication(application); }
        public ControlledApplication ControlledApplication { get; }

        public event EventHandler<IdlingEventArgs> Idling;
        /// <summary>Host side: Revit raises Idling with its UIApplication as sender.</summary>
        public void RaiseIdling(UIApplication sender) => Idling?.Invoke(sender, new IdlingEventArgs());

        public void CreateRibbonTab(string tabName)
        {
            if (string.IsNullOrEmpty(tabName) || _tabs.ContainsKey(tabName)) throw new ArgumentException("The tab " + tabName + " already exists or has no name.");
            _tabs[tabName] = new List<RibbonPanel>();
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!_tabs.ContainsKey(tabName)) throw new ArgumentException("The tab " + tabName + " does not exist.");
            if (_tabs[tabName].Any(p => p.Name == panelName)) throw new ArgumentException("The panel " + panelName + " already exists in " + tabName + ".");
            var panel = new RibbonPanel(panelName);
            _tabs[tabName].Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            List<RibbonPanel> panels;
            return _tabs.TryGetValue(tabName, out panels) ? panels.ToList() : new List<RibbonPanel>();
        }
        /// <summary>The tabs created so far (host side, to list the ribbon).</summary>
        public IList<string> RibbonTabNames => _tabs.Keys.ToList();
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData) { var item = Make(itemData); _items.Add(item); return item; }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3) => Stack(item1, item2, item3);
        private IList<RibbonItem> Stack(params RibbonItemData[] data)
        {
            var items = data.Select(Make).ToList();
            _items.AddRange(items);
            return items;
        }

        public IList<RibbonItem> GetItems() => _items.ToList();

        private RibbonItem Make(RibbonItemData data)
        {
            if (_items.Any(i => i.Name == data.Name)) throw new ArgumentException("An item named " + data.Name + " already exists in the panel " + Name + ".");
            var push = data as PushButtonData;
            // Only push button data is accepted here, for AddItem and AddStackedItems alike, while
            // Revit panels also take pulldown, split, radio group, combo box and text box data.
            if (push == null) throw new ArgumentException("Only push buttons are supported.");
            return new PushButton(push);
        }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name) { Text = text; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { AssemblyName = assemblyName; ClassName = className; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data) { Name = data.Name; ItemText = data.Text; ToolTip = data.ToolTip; }
        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
    }

    public abstract class RibbonButton : RibbonItem
    {
        protected RibbonButton(ButtonData data) : base(data) { Image = data.Image; LargeImage = data.LargeImage; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data) { AssemblyName = data.AssemblyName; ClassName = data.ClassName; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public enum TaskDialogIcon { TaskDialogIconNone, TaskDialogIconWarning, TaskDialogIconError, TaskDialogIconInformation, TaskDialogIconShield }

    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    /// <summary>A task dialog. Show() records it and answers with the reply the host queued, else with the
    /// default button (what Enter picks), else Cancel (what Esc picks).</summary>
    public class TaskDialog
    {
        public static readonly Queue<TaskDialogResult> Replies = new Queue<TaskDialogResult>();
        public static readonly List<TaskDialog> Shown = new List<TaskDialog>();
        private readonly Dictionary<TaskDialogCommandLinkId, string> _links = new Dictionary<TaskDialogCommandLinkId, string>();

        public TaskDialog(string title) { Title = title; }
        public string Title { get; set; }
        public TaskDialogIcon MainIcon { get; set; }
        public bool TitleAutoPrefix { get; set; } = true;
        public bool AllowCancellation { get; set; } = true;
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public TaskDialogResult DefaultButton { get; set; }
        public IDictionary<TaskDialogCommandLinkId, string> CommandLinks => _links;

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent) { _links[id] = mainContent; }

        public TaskDialogResult Show()
        {
            Shown.Add(this);
            // A queued reply is returned even when the dialog offers no such button or command
            // link, which Revit never returns.
            if (Replies.Count > 0) return Replies.Dequeue();
            return DefaultButton != TaskDialogResult.None ? DefaultButton : TaskDialogResult.Cancel;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class SelElementSet : ElementSet
    {
        internal List<Element> Live;  // the selection this set is the live view of (Selection.Elements)
        public static SelElementSet Create() => new SelElementSet();
        public void Add(Element element) { Insert(element); if (Live != null && !Live.Contains(element)) Live.Add(element); }
        public new void Clear() { base.Clear(); Live?.Clear(); }
    }

    public class Selection
    {
        private readonly List<Element> _selected = new List<Element>();
        internal Selection() { }

        /// <summary>The elements the user will pick at the next prompts, in order (host side).</summary>
        public List<Element> Picks { get; } = new List<Element>();

        public SelElementSet Elements
        {
            get { var s = SelElementSet.Create(); foreach (var e in _selected.Where(e => e.IsValidObject)) s.Add(e); s.Live = _selected; return s; }
            set { _selected.Clear(); if (value != null) _selected.AddRange(value.Items); }
        }

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            // Queued picks that the filter rejects are passed over and stay queued. Only when no
            // queued pick is allowed does the pick end as Esc would, whereas Revit keeps waiting
            // for an allowed pick.
            var e = Take(selectionFilter).FirstOrDefault();
            if (e == null) throw new Exceptions.OperationCanceledException();
            Picks.Remove(e);
            // The object type is ignored. The reference is always to the whole element, never to
            // the face, edge or point that Revit gives for those types.
            return new Reference(e);
        }

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
            => PickAll(selectionFilter).Select(e => new Reference(e)).ToList();

        public IList<Element> PickElementsByRectangle(string statusPrompt) => PickAll(null);

        /// <summary>
        /// AllowReference gets a null position here, whereas Revit passes the point that was
        /// picked.
        /// </summary>
        private IEnumerable<Element> Take(ISelectionFilter filter) => Picks.Where(e => filter == null || (filter.AllowElement(e) && filter.AllowReference(new Reference(e), null))).ToList();

        /// <summary>All queued picks the filter allows; with nothing queued the user pressed Esc.</summary>
        private IList<Element> PickAll(ISelectionFilter filter)
        {
            if (Picks.Count == 0) throw new Exceptions.OperationCanceledException();
            var chosen = Take(filter).ToList();
            Picks.Clear();
            return chosen;
        }
    }
}
