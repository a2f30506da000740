// Stand-in for the platform's security manager (Oblafen.Platform.Core.Security.SecurityLibrary), not the real platform code.
using System.Configuration;

namespace Oblafen.Platform.Core.Security.SecurityLibrary
{
    /// <summary>Security is off unless the app setting "SecurityEnabled" (or <see cref="Enabled"/>) turns it on.</summary>
    public class SecurityManager
    {
        private static readonly SecurityManager _manager = new SecurityManager();
        private static bool? _enabled;

        public static bool Enabled
        {
            get { return _enabled ?? "true".Equals(ConfigurationManager.AppSettings["SecurityEnabled"], System.StringComparison.OrdinalIgnoreCase); }
            set { _enabled = value; }
        }

        public static bool IsSecurityEnabled() { return Enabled; }

        public static SecurityManager GetSecurityManager() { return _manager; }

        /// <summary>True once a user's credentials are kept for automatic login.</summary>
        public static bool IsAutoLoginEnabled() { return _manager.AutoLoginUser != null; }

        public string AutoLoginUser { get; private set; }

        public string AutoLoginPassword { get; private set; }

        public string AutoLoginDomain { get; private set; }

        public void SetAutoLogin(string userName, string password, string domain)
        {
            AutoLoginUser = userName;
            AutoLoginPassword = password;
            AutoLoginDomain = domain;
        }
    }
}
