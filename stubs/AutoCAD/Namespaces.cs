// Stand-in for AutoCAD's API: namespaces the add-in imports without using their types; each holds one AutoCAD type so it exists.
namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor { internal Editor() { } }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable { }
}

namespace Autodesk.AutoCAD.Colors
{
    public struct EntityColor { }
}

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d { }
}
