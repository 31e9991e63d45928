// Stand-in for Revit 2015's API: schedules (Autodesk.Revit.DB.ViewSchedule, ScheduleDefinition and its fields).
// A schedule lists the elements of one category; its schedulable fields are the parameters those elements and
// their types carry in the document.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ViewSchedule : View
    {
        private ViewSchedule(ElementId categoryId) : base(ViewType.Schedule, null, "Schedule") { Definition = new ScheduleDefinition(this, categoryId); }
        public ScheduleDefinition Definition { get; }

        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId)
        {
            if (!document.IsModifiable) throw new InvalidOperationException("The document is not modifiable: no transaction is open.");
            return document.Add(new ViewSchedule(categoryId));
        }
    }

    public class ScheduleDefinition
    {
        private readonly ViewSchedule _view;
        private readonly List<ScheduleField> _fields = new List<ScheduleField>();
        internal ScheduleDefinition(ViewSchedule view, ElementId categoryId) { _view = view; CategoryId = categoryId; }
        public ElementId CategoryId { get; }

        /// <summary>
        /// Only parameters carried by elements of the category already in the document, or by their
        /// symbols, are listed, so an empty category gives an empty list; Revit lists fields such
        /// as Count even before any element exists.
        /// </summary>
        public IList<SchedulableField> GetSchedulableFields()
        {
            var owners = _view.Document.Elements.Where(e => e.Category != null && e.Category.Id == CategoryId).ToList();
            owners.AddRange(owners.OfType<FamilyInstance>().Select(i => (Element)i.Symbol).ToList());
            return owners.SelectMany(e => e.ParametersMap.Cast<Parameter>()).GroupBy(p => p.Id.IntegerValue)
                .Select(g => new SchedulableField(g.First().Id, g.First().Definition.Name)).ToList();
        }

        public ScheduleField AddField(SchedulableField schedulableField)
        {
            if (!GetSchedulableFields().Any(f => f.ParameterId == schedulableField.ParameterId)) throw new ArgumentException("The field is not schedulable in this schedule.");
            var field = new ScheduleField(schedulableField.ParameterId, schedulableField.Name);
            _fields.Add(field);
            return field;
        }

        public int GetFieldCount() => _fields.Count;
        public ScheduleField GetField(int index) => _fields[index];
    }

    public class SchedulableField
    {
        internal readonly string Name;
        internal SchedulableField(ElementId parameterId, string name) { ParameterId = parameterId; Name = name; }
        public ElementId ParameterId { get; }
        /// <summary>
        /// The document argument is ignored; the name stored when the field was listed is returned.
        /// </summary>
        public string GetName(Document document) => Name;
    }

    public class ScheduleField
    {
        private readonly string _name;
        internal ScheduleField(ElementId parameterId, string name) { ParameterId = parameterId; _name = name; }
        public ElementId ParameterId { get; }
        public string GetName() => _name;
    }
}
