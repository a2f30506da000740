// Stand-in for the platform's type catalog (Oblafen.Platform.Core.OblafenSystem), not the real platform code.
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
    }
}
