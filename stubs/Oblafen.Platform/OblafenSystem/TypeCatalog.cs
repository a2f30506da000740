// Stand-in for the platform's type catalog (Oblafen.Platform.Core.OblafenSystem), not the real platform code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Oblafen.Platform.Core.OblafenSystem
{
    /// <summary>The process-wide catalog of the types that the platform can create by name.</summary>
    public class TypeCatalog
    {
        private static readonly TypeCatalog _default = new TypeCatalog();

        public static TypeCatalog Default() { return _default; }

        /// <summary>The server whose catalog this one mirrors, once initialized.</summary>
        public string ServerName { get; private set; }

        /// <summary>Binds the catalog to a server; the stand-in keeps its types in this process.</summary>
        public Response InitializeCatalog(string serverName, string storagePath)
        {
            if (string.IsNullOrEmpty(serverName))
                return new Response(false, "No server name given.");
            ServerName = serverName;
            return new Response();
        }

        readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        /// <summary>Loads an assembly from a path, taken from the program's folder or else from the current folder when relative.</summary>
        public Response AddAssemblyFromPath(string path, out Assembly assembly)
        {
            assembly = null;
            if (string.IsNullOrEmpty(path))
                return new Response(false, "No assembly path given.");
            var fullPath = Path.IsPathRooted(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            if (!File.Exists(fullPath))
                fullPath = Path.GetFullPath(path);
            if (!File.Exists(fullPath))
                return new Response(false, "Assembly " + path + " not found.");
            try
            {
                assembly = Assembly.LoadFrom(fullPath);
                return new Response();
            }
            catch (Exception e)
            {
                return new Response(false, "Cannot load assembly " + path + ": " + e.Message);
            }
        }

        public Response AddAssemblyFromPath(string path)
        {
            Assembly assembly;
            return AddAssemblyFromPath(path, out assembly);
        }

        /// <summary>Registers a type under a name of its own.</summary>
        public void Add(string name, Type type)
        {
            lock (_types)
                _types[name] = type;
        }

        /// <summary>The type registered under the name, else the type of that (full or assembly-qualified) name in the loaded assemblies, else null.</summary>
        public Type GetObjectType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            Type type;
            lock (_types)
                if (_types.TryGetValue(name, out type))
                    return type;
            type = Type.GetType(name, false);
            if (type != null)
                return type;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name, false);
                if (type != null)
                    return type;
            }
            return null;
        }
    }
}
