// Stand-in for the application server's message resources (Oblafen.Platform.Core.Server.ServerStrings), not the real platform code.
namespace Oblafen.Platform.Core.Server.ServerStrings
{
    /// <summary>The server's messages; the stand-in has no texts, so a message is its name.</summary>
    public static class Strings
    {
        public static string GetString(string name) { return name; }
    }
}
