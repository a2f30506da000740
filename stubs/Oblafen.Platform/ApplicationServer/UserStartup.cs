// Stand-in for the platform's client session (Oblafen.Platform.Core.ClientTools.ServiceDirectory), not the real platform code.
using Oblafen.Platform.ApplicationServer;
using Oblafen.Platform.Core.ClientTools.ServiceDirectory.Interfaces;
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.Security.SecurityLibrary;

namespace Oblafen.Platform.Core.ClientTools.ServiceDirectory
{
    /// <summary>
    /// This program's session with the application server. With security on, Connect logs in with
    /// the security manager's auto-login user; a session ends when the server shuts down.
    /// </summary>
    public class UserStartup
    {
        private static readonly object _sync = new object();
        private static UserStartup _default;
        private readonly PlatformServer _server;
        private Response _status = new Response(false, "Not connected.");
        private int _sessionRun = -1;

        private UserStartup(PlatformServer server)
        {
            _server = server;
        }

        /// <summary>The session with the server that the program's settings name.</summary>
        public static UserStartup Default
        {
            get
            {
                lock (_sync)
                {
                    if (_default == null)
                    {
                        _default = new UserStartup(PlatformServer.Current);
                    }
                    return _default;
                }
            }
        }

        public string ServerDNSName
        {
            get { return _server.ServerName; }
        }

        /// <summary>The server's services while the session is open, else null.</summary>
        public IServiceDirectory ServiceDirectory
        {
            get { return GetStatus().Status ? _server : null; }
        }

        public void Connect()
        {
            if (!_server.IsRunning)
            {
                _status = new Response(false, "The application server is not running.");
                return;
            }
            if (SecurityManager.IsSecurityEnabled())
            {
                SecurityManager manager = SecurityManager.GetSecurityManager();
                if (!_server.CheckLogin(manager.AutoLoginUser, manager.AutoLoginPassword))
                {
                    _status = new Response(false, "Login failed for user '" + manager.AutoLoginUser + "'.");
                    return;
                }
            }
            _sessionRun = _server.Run;
            _status = new Response();
        }

        public Response GetStatus()
        {
            if (_status.Status && (_sessionRun != _server.Run || !_server.IsRunning))
            {
                _status = new Response(false, "The session ended when the application server shut down.");
            }
            return _status;
        }

        public AppServerState GetAppServerState()
        {
            return new AppServerState(_server.IsRunning ? ServerState.AppServerRunning : ServerState.AppServerStopped);
        }

        /// <summary>The server's default provider of an interface (short or full name) while the session is open, else null.</summary>
        public object GetDefaultProvider(string interfaceName)
        {
            return GetStatus().Status ? _server.GetProvider(interfaceName) : null;
        }
    }
}
