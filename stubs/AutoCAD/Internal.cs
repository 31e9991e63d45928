// Stand-in for AutoCAD's API (Autodesk.AutoCAD.Internal): the command table a host fills with the add-in's command methods.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        private static readonly Dictionary<string, CommandCallback> _mapCommands = new Dictionary<string, CommandCallback>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Registers a command under its global and local names; Document.SendStringToExecute runs it by either name.
        /// </summary>
        public static void AddCommand(string cmdGroupName, string cmdGlobalName, string cmdLocalName, CommandFlags cmdFlags, CommandCallback func)
        {
            _mapCommands[cmdGlobalName] = func;
            _mapCommands[cmdLocalName] = func;
        }

        internal static CommandCallback GetCommand(string cmdName)
        {
            CommandCallback func;
            _mapCommands.TryGetValue(cmdName, out func);
            return func;
        }
    }
}
