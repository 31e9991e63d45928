using System;

namespace PELRIMEX.Core.Utils
{
    /// <summary>
    /// Gives XmlConverter the class to create for a member declared as an interface.
    /// </summary>
    public interface IXmlConverterInterfaceMapper
    {
        Type GetConcreteType(Type objInterfaceType);
    }
}
