// Stand-in for the platform's type registrar (Oblafen.Platform.Core.Loader), not the real platform code.
using System;
using System.Reflection;
using Oblafen.Platform.Core.OblafenSystem;

namespace Oblafen.Platform.Core.Loader
{
    /// <summary>Registers the types of assemblies in the type catalog.</summary>
    public static class TypeRegistrar
    {
        /// <summary>Registers every public type of the assembly under its full name; the stand-in keeps the catalog in this process, not under the storage path.</summary>
        public static Response RegisterAssemblyContentsLocally(string storagePath, Assembly assembly)
        {
            if (assembly == null)
                return new Response(false, "No assembly to register.");
            try
            {
                foreach (var type in assembly.GetExportedTypes())
                    TypeCatalog.Default().Add(type.FullName, type);
                return new Response();
            }
            catch (Exception e)
            {
                return new Response(false, "Cannot register " + assembly.FullName + ": " + e.Message);
            }
        }
    }
}
