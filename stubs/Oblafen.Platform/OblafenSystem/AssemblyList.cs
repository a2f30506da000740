// Stand-in for the platform loader's assembly records (Oblafen.Platform.Core.OblafenSystem.Loader), not the real platform code.
using System;
using System.Collections.Generic;

namespace Oblafen.Platform.Core.OblafenSystem.Loader
{
    /// <summary>The names of the assemblies a site loads, each once.</summary>
    [Serializable]
    public class AssemblyList : List<string>
    {
        public Response AddAssembly(string assemblyName)
        {
            if (string.IsNullOrWhiteSpace(assemblyName))
                return new Response(false, "No assembly name given.");
            if (!Contains(assemblyName))
                Add(assemblyName);
            return new Response();
        }
    }

    /// <summary>An assembly a service is loaded from.</summary>
    [Serializable]
    public class AssemblyDescription
    {
        public AssemblyDescription(string assemblyName)
        {
            AssemblyName = assemblyName;
        }

        public string AssemblyName { get; private set; }
    }
}
