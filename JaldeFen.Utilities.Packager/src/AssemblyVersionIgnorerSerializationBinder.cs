/*
 * Lets packaged objects deserialize into the currently loaded assembly even when their recorded
 * assembly versions differ. The serializer passes each stored assembly and type name to
 * BindToType. That method resolves the type and remembers two things: which stored full assembly
 * name maps to which loaded one, and which type each name resolved to. Later calls use both
 * caches, so the order in which types are bound affects how generic type names are rewritten.
 */
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace JaldeFen.Utilities.Packager
{
    public sealed class AssemblyVersionIgnorerSerializationBinder : SerializationBinder
    {
        /// <summary>
        /// Maps a stored full assembly name to the full name of the assembly actually used. It is
        /// also used to rewrite assembly names embedded inside generic type names.
        /// </summary>
        private Dictionary<string, string> _mapReplacements = new Dictionary<string, string>();
        /// <summary>
        /// Caches each resolved type by type name, so a repeated name skips the lookup.
        /// </summary>
        private Dictionary<string, Type> _mapTypeReplacements = new Dictionary<string, Type>();
        public override Type BindToType(string assemblyName, string typeName)
        {
            // A package holds only this assembly's types and the generic lists that hold them, so
            // any other type is refused before an object of it is built.
            string sAssemblyShortName = assemblyName.Split(',')[0];
            // Only the text before the first comma is compared, so version, culture and key
            // differences never cause a refusal.
            if (sAssemblyShortName != Assembly.GetExecutingAssembly().GetName().Name
                && !(sAssemblyShortName == "mscorlib" && typeName.StartsWith("System.Collections.Generic.")))
                throw new SerializationException(typeName);
            if (_mapReplacements.ContainsKey(assemblyName))
                assemblyName = _mapReplacements[assemblyName];
            if (_mapTypeReplacements.ContainsKey(typeName))
                return _mapTypeReplacements[typeName];
            try
            {
                Assembly objExecAssembly = Assembly.GetExecutingAssembly();
                // Binding a type from the running assembly records its stored name, so later
                // generic names that embed it can be redirected.
                if (assemblyName.Split(',')[0] == objExecAssembly.FullName.Split(',')[0])
                {
                    Type objExecType = objExecAssembly.GetType(typeName);
                    this._mapTypeReplacements.Add(typeName, objExecType);
                    if (!this._mapReplacements.ContainsKey(assemblyName))
                        this._mapReplacements.Add(assemblyName, objExecAssembly.FullName);
                    return objExecType;
                }
                else
                {
                    string sTypeName = typeName;
                    // For example, a list type name embedding an element type with an older
                    // assembly string gets that string swapped for the loaded full name. A name
                    // with no recorded mapping passes through unchanged.
                    foreach (string sOldAssembly in this._mapReplacements.Keys)
                        if (sTypeName.Contains(sOldAssembly))
                            sTypeName = sTypeName.Replace(sOldAssembly, this._mapReplacements[sOldAssembly]);
                    // The true argument makes a failed lookup throw, which hands control to the
                    // fallback below.
                    return Type.GetType(String.Format("{0}, {1}", sTypeName, assemblyName), true);
                }
            }
            catch
            {
                Type objType = null;
                string assemblyShortName = assemblyName.Split(',')[0];
                Assembly[] objAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                // The fallback takes the first loaded assembly whose short name matches.
                foreach (Assembly objAssembly in objAssemblies)
                {
                    if (assemblyShortName == objAssembly.FullName.Split(',')[0])
                    {
                        // Do some fixing up of typeName
                        foreach (string sOldAssembly in this._mapReplacements.Keys)
                            if (typeName.Contains(sOldAssembly))
                                typeName = typeName.Replace(sOldAssembly, this._mapReplacements[sOldAssembly]);
                        
                        // The type really exists in another assembly [in the AppDomain assemblies] so load the type from there. 
                        objType = objAssembly.GetType(typeName);
                        this._mapTypeReplacements.Add(typeName, objType);
                        if (!this._mapReplacements.ContainsKey(assemblyName))
                            this._mapReplacements.Add(assemblyName, objAssembly.FullName);
                        break;
                    }
                }
                // Stays null when no loaded assembly matches.
                return objType;
            }
        }
    }
}
