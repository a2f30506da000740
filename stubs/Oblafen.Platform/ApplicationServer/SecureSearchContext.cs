// Stand-in for the platform's directory search security context (Oblafen.Platform.Core.Security), not the real platform code.
namespace Oblafen.Platform.Core.Security
{
    /// <summary>The caller's rights for a directory search; the stand-in directory lets every caller see every node.</summary>
    public class SecureSearchContext
    {
    }

    public static class SecureSearchContextFactory
    {
        public static SecureSearchContext RequestSearchContext()
        {
            return new SecureSearchContext();
        }
    }
}
