// Stand-in for Revit 2015's API: the event arguments of Autodesk.Revit.DB.Events and Autodesk.Revit.UI.Events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIEventArgs : EventArgs { }

    public class ApplicationInitializedEventArgs : RevitAPIEventArgs { }

    public class DocumentCreatedEventArgs : RevitAPIEventArgs
    {
        internal DocumentCreatedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentOpenedEventArgs : RevitAPIEventArgs
    {
        internal DocumentOpenedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentClosedEventArgs : RevitAPIEventArgs
    {
        internal DocumentClosedEventArgs(Document document) { DocumentId = document.GetHashCode(); }
        public int DocumentId { get; }
    }

    /// <summary>
    /// Only the added ids are exposed here; Revit's arguments also give the modified and deleted
    /// ids.
    /// </summary>
    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        private readonly List<ElementId> _added;
        internal DocumentChangedEventArgs(List<ElementId> added) { _added = added; }
        public ICollection<ElementId> GetAddedElementIds() => _added.ToList();
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : DB.Events.RevitAPIEventArgs
    {
        /// <summary>Set when the handler asks to be raised again at once.</summary>
        public bool RaiseWithoutDelay { get; private set; }
        public void SetRaiseWithoutDelay() { RaiseWithoutDelay = true; }
    }
}
