/*
 * Wraps a List of XYZ points with Size, get_Item and Append, which forward directly to Count, the
 * indexer and Add.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

public class XYZArray : List<XYZ>
{
    public int Size { get { return Count; } }
    public new XYZ get_Item(int index)
    {
        return base[index];
    }
    public void Append(XYZ element)
    {
        base.Add(element);
    }
}
