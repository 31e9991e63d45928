// Stand-in for Revit 2015's API: Autodesk.Revit.ApplicationServices (Application, ControlledApplication) and
// Autodesk.Revit.Creation (the factories that create planes, family instances, groups and extrusions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.ApplicationServices
{
    public enum ProductType { Unknown, Revit, MEP, Architecture, Structure, LT }

    public class Application
    {
        /// <summary>A Revit session (host side).</summary>
        public Application(ProductType product = ProductType.Revit) { Product = product; Create = new Creation.Application(); }

        public Creation.Application Create { get; }
        public ProductType Product { get; }
        public string VersionName => "Autodesk Revit 2015";
        public string FamilyTemplatePath { get; set; } = string.Empty;
        public string SharedParametersFilename { get; set; } = string.Empty;

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename)) return null;
            return DefinitionFile.Read(SharedParametersFilename);
        }

        /// <summary>
        /// Only checks that the template file exists and never reads it, unlike Revit, which builds
        /// the new family document from the template's contents. Every family document made here is
        /// named Family1.
        /// </summary>
        public Document NewFamilyDocument(string templateFileName)
        {
            if (!File.Exists(templateFileName)) throw new ArgumentException("The family template " + templateFileName + " does not exist.");
            return new Document(this, "Family1", true);
        }

        /// <summary>A new, empty project (Revit's NewProjectDocument; the template is not read).</summary>
        public Document NewProjectDocument(string templateFileName) => new Document(this, "Project1", false);

        internal void RaiseDocumentChanged(Document doc)
        {
            if (doc.Added.Count + doc.Deleted.Count == 0) return;
            var e = new DocumentChangedEventArgs(doc.Added.ToList());
            doc.Added.Clear(); doc.Deleted.Clear();
            DocumentChanged?.Invoke(this, e);
        }
    }

    /// <summary>The application as an external application sees it during start-up.</summary>
    public class ControlledApplication
    {
        internal ControlledApplication(Application application) { Application = application; }
        internal Application Application { get; }

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;

        // Host side: Revit raises these; a host that plays Revit calls them.
        public void RaiseApplicationInitialized() => ApplicationInitialized?.Invoke(Application, new ApplicationInitializedEventArgs());
        public void RaiseDocumentCreated(Document document) => DocumentCreated?.Invoke(Application, new DocumentCreatedEventArgs(document));
        public void RaiseDocumentOpened(Document document) => DocumentOpened?.Invoke(Application, new DocumentOpenedEventArgs(document));
        public void RaiseDocumentClosed(Document document) => DocumentClosed?.Invoke(Application, new DocumentClosedEventArgs(document));
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        internal Application() { }
        public Plane NewPlane(XYZ normal, XYZ origin) => new Plane(normal, origin);
    }

    public abstract class ItemFactoryBase
    {
        protected readonly DB.Document Doc;
        internal ItemFactoryBase(DB.Document doc) { Doc = doc; }

        /// <summary>
        /// Both overloads ignore structuralType, which Revit uses to decide whether the instance is
        /// placed as a structural element, such as a structural column. Here it has no effect on
        /// the instance.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
            => Place(location, symbol, level, null, XYZ.BasisX);

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType)
            => Place(location, symbol, Doc.GetElement(host.LevelId) as Level, host, referenceDirection);

        internal FamilyInstance Place(XYZ location, FamilySymbol symbol, Level level, Element host, XYZ direction)
        {
            if (symbol.Document != Doc) throw new ArgumentException("The symbol does not belong to this document.");
            var inst = new FamilyInstance(symbol)
            {
                Location = new LocationPoint(location, Math.Atan2(direction.Y, direction.X)),
                LevelId = level?.Id ?? ElementId.InvalidElementId,
                Host = host,
            };
            foreach (var fp in symbol.Family.Definition?.Parameters.Where(p => p.IsInstance) ?? Enumerable.Empty<FamilyParameter>())
            {
                var p = inst.AddParameter(fp.Definition, fp.StorageType, fp.BuiltIn);
                var type = symbol.Family.Definition.Types.FirstOrDefault(t => t.Name == symbol.Name) ?? symbol.Family.Definition.Types.FirstOrDefault();
                if (type != null && type.HasValue(fp)) p.Value = type.Get(fp);
            }
            var partition = inst.AddParameter(new InternalDefinition("Workset", ParameterType.Integer), StorageType.Integer, BuiltInParameter.ELEM_PARTITION_PARAM);
            partition.Getter = () => inst.WorksetId.IntegerValue;
            partition.Setter = v => inst.WorksetId = new WorksetId((int)v);
            return Doc.Add(inst);
        }
    }

    public class Document : ItemFactoryBase
    {
        internal Document(DB.Document doc) : base(doc) { }

        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            var members = elementIds.Select(id => Doc.GetElement(id)).ToList();
            if (members.Count == 0 || members.Any(m => m == null)) throw new ArgumentException("The elements cannot be grouped.");
            var pts = members.Select(m => m.Location).OfType<LocationPoint>().Select(l => l.Point).ToList();
            var type = Doc.Add(new GroupType { Name = "Group " + (Doc.Elements.OfType<GroupType>().Count() + 1) });
            var group = Doc.Add(new Group { GroupType = type, Name = type.Name, Category = Category.Of(BuiltInCategory.OST_IOSModelGroups) });
            group.Location = new LocationPoint(pts.Count == 0 ? XYZ.Zero : new XYZ(pts.Average(p => p.X), pts.Average(p => p.Y), pts.Min(p => p.Z)));
            foreach (var m in members) { m.GroupId = group.Id; group.Members.Add(m.Id); }
            return group;
        }
    }

    public class FamilyItemFactory : ItemFactoryBase
    {
        internal FamilyItemFactory(DB.Document doc) : base(doc) { }

        public Extrusion NewExtrusion(bool isSolid, CurveArrArray profile, SketchPlane sketchPlane, double end)
        {
            if (profile.Size == 0) throw new ArgumentException("The profile is empty.");
            return Doc.Add(new Extrusion { IsSolid = isSolid, Profile = profile, SketchPlane = sketchPlane, Height = end, Location = new LocationPoint(sketchPlane.Plane.Origin) });
        }
    }
}
