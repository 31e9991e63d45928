// Stand-in for AutoCAD's API (Autodesk.AutoCAD.Runtime): the add-in entry point and the command attribute.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// Implemented by an add-in; AutoCAD creates it when the assembly loads and calls Initialize, and Terminate on exit.
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>
    /// Marks a static method as the AutoCAD command named GlobalName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0
    }

    public delegate void CommandCallback();
}
