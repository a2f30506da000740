/*
 * Serves equipment browsing, property lookup and value reads from the platform's equipment
 * directory. UserStartup provides the platform session, and the equipment root node is located
 * under the standard equipment branches. Subscriptions live in two dictionaries keyed by
 * "address:property": _changeObjects holds each subscribed property's cached value and reference
 * count, and _connections holds the active event connections for properties whose node raises
 * change events. Browse and validation calls first run ConnectToPlatform and then check
 * _connectionStatus. Several methods set the status to Disconnected on an unexpected exception, so
 * the next call reconnects. Once a connect finishes its setup, a background thread polls the
 * server, and _connectionsLock guards both dictionaries across that thread, the shutdown event and
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Resources;
using System.Threading;
using System.Configuration;
using Oblafen.Platform.Services.Equipment.Interfaces;
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.OblafenSystem.Types;
using Oblafen.Platform.Core.OblafenSystem.MobileObject;
using Oblafen.Platform.Core.Cdo.Connections;
using Oblafen.Platform.Core.ClientTools.ServiceDirectory;
using Oblafen.Platform.Core.ClientTools.ServiceDirectory.Interfaces;
using Oblafen.Platform.Core.DOR.Interfaces;
using Oblafen.Platform.Core.DOR.Types;
using Oblafen.Platform.Core.DOR.TypeLib;
using Oblafen.Platform.Core.Events;
using Oblafen.Platform.Core.Events.BuiltIn;
using Oblafen.Platform.Core.Security;
using Oblafen.Platform.Core.Security.SecurityLibrary;
using Oblafen.Platform.Core.OblafenSystem.Crypto;

namespace Oblafen.Platform.OPC.PlatformOPCConnector               
{
    public class PlatformOPCConnector
    {
        /// <summary>
        /// Platform session. ConnectToPlatform replaces it with UserStartup.Default whenever the
        /// status is Disconnected or it is null, and the polling thread asks it for the server
        /// state.
        /// </summary>
        protected UserStartup _userStartup;
        /// <summary>
        /// Holds only entries whose change object has HasConnection true, because AddItem and
        /// ConnectToPlatform create connections only for those. SetDisconnectedState empties it,
        /// and ConnectToPlatform rebuilds it from _changeObjects only while it is empty.
        /// </summary>
        private Dictionary<string, Connection> _connections = new Dictionary<string, Connection>();
        /// <summary>
        /// Every subscribed property, with or without an event connection, stays here across
        /// disconnects. ConnectToPlatform uses these entries to recreate connections, and ReadValue
        /// uses their cached values and FirstTimeRead flags.
        /// </summary>
        private Dictionary<string, PropertyValueChangeObject> _changeObjects = new Dictionary<string, PropertyValueChangeObject>();
        private ILocalDirectory _localDirectory;
        private IServiceDirectory _serviceDirectory;
        private IServiceProvider _serviceProvider;
        private ISubscriptionBroker _subscriptionBroker;
        private IEquipment _equipmentSP;
        private IDataAccess _equipmentDataAccess;
        /// <summary>
        /// Set to the first node classified Equipment:EquipmentRoot. When no branch yields one, it
        /// keeps its previous value, which starts as null, and methods that dereference it end in
        /// their catch blocks.
        /// </summary>
        private INode _equipmentNode;
        /// <summary>
        /// Connecting is set after a successful GetStatus and stays in place if setup returns
        /// early. The next ConnectToPlatform then skips UserStartup.Connect and retries the rest of
        /// the setup.
        /// </summary>
        private enum ConnectionStatus
        {
            Disconnected,
            Connecting,
            Connected,        
        }
        private ConnectionStatus _connectionStatus;
        /// <summary>
        /// Written by the polling thread and read by ConnectToPlatform without a lock. It starts
        /// true so the first connect can proceed.
        /// </summary>
        private Boolean _serverStable = true;
        private readonly object _connectionsLock = new object();
        private Thread _serverStatusThread = null;
        /// <summary>
        /// Stops only the polling thread. Connections, subscriptions and _connectionStatus are left
        /// as they are.
        /// </summary>
        public void Disconnect()
        {
            if (_serverStatusThread != null)
            {
                // Abort raises ThreadAbortException inside CheckServerStatus, and that exception
                // ends its loop through the outer catch.
                _serverStatusThread.Abort();
            }
        }

        /// <summary>
        /// Compared against node names and ParentName values to recognise the level directly below
        /// the equipment root.
        /// </summary>
        public static string GetEquipmentNodeName()
        {
            return "CN=Equipment";
        }

        /// <summary>
        /// Builds the one key format shared by both dictionaries; for example, address "A" with
        /// property "Temp" gives "A:Temp".
        /// </summary>
        private string GetChangeObjectKey(string ldapAddress, string propertyName)
        {
            return ldapAddress + ":" + propertyName;
        }

        /// <summary>
        /// Reads credentials from the executable's config file. A plain UserPwd entry is encrypted
        /// into UserPwdHash, overwriting or adding it, and then removed, so the plain entry is
        /// consumed on the first run. Later runs decrypt UserPwdHash instead.
        /// </summary>
        public void HandlePlatformSecurity()
        {
            string userName = null;
            string userPassword = null;
            string encryptedPassword = null;
            // OpenExeConfiguration with ConfigurationUserLevel.None opens the running executable's
            // own .config file, and Save writes back to that same file.
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings["UserName"] != null)
            {
                userName = config.AppSettings.Settings["UserName"].Value;
            }         
            if (config.AppSettings.Settings["UserPwd"] != null)
            {
                userPassword = config.AppSettings.Settings["UserPwd"].Value;
                encryptedPassword = Crypto.EncryptString(userPassword);
               
                if(config.AppSettings.Settings["UserPwdHash"] != null)
                {
                    config.AppSettings.Settings["UserPwdHash"].Value = encryptedPassword;
                }
                else
                {
                    config.AppSettings.Settings.Add("UserPwdHash", encryptedPassword);
                }
                // The entry is removed before Save, so the saved file keeps only the encrypted
                // form.
                config.AppSettings.Settings.Remove("UserPwd");    
                config.Save(ConfigurationSaveMode.Modified);
            }
            else if (config.AppSettings.Settings["UserPwdHash"] != null) 
            {
                encryptedPassword = config.AppSettings.Settings["UserPwdHash"].Value;
                // Trim removes NUL characters from both ends of the decrypted text before it is
                // used as the password.
                userPassword = Crypto.DecryptString(encryptedPassword).Trim("\0".ToCharArray());
            }                      
            // Auto-login is set only when security is on and auto-login is not already enabled.
            // userName or userPassword is passed as null when its setting is absent.
            if ( Oblafen.Platform.Core.Security.SecurityLibrary.SecurityManager.IsSecurityEnabled()
                && ! Oblafen.Platform.Core.Security.SecurityLibrary.SecurityManager.IsAutoLoginEnabled())
            {
                SecurityManager.GetSecurityManager().SetAutoLogin(userName, userPassword, null);
            }
        }

        /// <summary>
        /// Background loop run on _serverStatusThread. Every 30 seconds it marks values
        /// disconnected when the application server is not running, and it reconnects once the
        /// server is back. An exception in one poll step is dropped and the next poll runs; only
        /// the abort from Disconnect ends the loop.
        /// </summary>
        public void CheckServerStatus()
        {
            try
            {
                while (true)
                {
                    // The sleep comes before the first check, so the first poll happens 30 seconds
                    // after the thread starts.
                    Thread.Sleep(30000); //Check server status every 30 seconds
                    try
                    {
                        AppServerState serverState = _userStartup.GetAppServerState();
                        // The flag is updated before branching. While it is false,
                        // ConnectToPlatform exits at its first check, so reconnecting is possible
                        // only on the running branch, where the flag has just been set true.
                        _serverStable = serverState.State == ServerState.AppServerRunning;
                        if(serverState.State != ServerState.AppServerRunning)
                        {
                            // Runs on every poll while the server is down, not only on the
                            // transition. Values are marked again, and the already empty
                            // connection set is cleared again.
                            SetDisconnectedState();
                        }
                        else if (_connectionStatus != ConnectionStatus.Connected)
                        {
                            // A Connecting status also lands here, so a setup that stopped part
                            // way is retried on the next poll.
                            ConnectToPlatform();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Brings the connection to Connected if possible; callers check _connectionStatus
        /// afterwards instead of a return value. It also runs HandlePlatformSecurity on every call,
        /// so the config file is opened each time (and saved when a plain password is encrypted).
        /// </summary>
        public void ConnectToPlatform()
        {
            try
            {
                // Returns without touching _connectionStatus. The flag stays false until the
                // polling thread sees the server running again.
                if (!_serverStable)
                {
                    return;
                }
                // Runs before any status check, so it happens even when the connection is already
                // Connected.
                HandlePlatformSecurity();
                if (_connectionStatus == ConnectionStatus.Disconnected || _userStartup == null)
                {
                    _userStartup = UserStartup.Default;
                }
                if(_userStartup != null)
                {
                    // Connect is called only from Disconnected. Every cached entry is then flagged
                    // FirstTimeRead, so ReadValue fetches each one directly once instead of
                    // trusting a value cached before the outage.
                    if (_connectionStatus == ConnectionStatus.Disconnected)
                    {
                        _userStartup.Connect();
                        lock (_connectionsLock)
                        {
                            foreach (KeyValuePair<string, PropertyValueChangeObject> changeObjectPair in _changeObjects)
                            {
                                changeObjectPair.Value.FirstTimeRead = true;
                            }
                        }
                    }
                    // A failed status check sends the call to the else branch, which sets
                    // Disconnected.
                    Response tcStatus = _userStartup.GetStatus();
                    if (tcStatus.Status)
                    {
                        _connectionStatus = ConnectionStatus.Connecting;
                        // The body returns on its first pass, so this behaves like an if: a server
                        // that is not running ends the call after 100 ms with the status left
                        // Connecting.
                        while (_userStartup.GetAppServerState().State != ServerState.AppServerRunning)
                        {
                            Thread.Sleep(100);
                            return;
                        }
                        _serviceDirectory = _userStartup.ServiceDirectory;
                        // If the type catalog fails to initialise, the call returns with the
                        // status still Connecting, and a later call retries from GetStatus.
                        tcStatus = TypeCatalog.Default().InitializeCatalog(_userStartup.ServerDNSName, string.Empty);
                        if (!tcStatus.Status)
                        {
                            return;
                        }
                        _localDirectory = _userStartup.GetDefaultProvider(typeof(ILocalDirectory).Name) as ILocalDirectory;
                        if (_localDirectory == null)
                        {
                            return;
                        }
                        // Branches are searched in order, and the query returns at most one node
                        // per branch. The first branch that yields an equipment root wins.
                        string[] branchAddresses = StandardBranches.GetBranchAddresses(_localDirectory, StandardBranches.EquipmentHintPath);
                        SecureSearchContext searchContext = SecureSearchContextFactory.RequestSearchContext();
                        foreach (string branchAddress in branchAddresses)
                        {
                            INode[] nodes = _localDirectory.QueryClassification(branchAddress, INodeOps.Scope.Subtree, 1, new string[] { "Equipment:EquipmentRoot" }, searchContext);
                            if (nodes != null && nodes.Length > 0)
                            {
                                _equipmentNode = nodes[0];
                                break;
                            }
                        }
                        // Both interfaces are taken from the same root node; the "as" casts yield
                        // null when the node does not support an interface.
                        _equipmentSP = _localDirectory.GetInterface(_equipmentNode, typeof(IEquipment).ToString()) as IEquipment;
                        _equipmentDataAccess = _localDirectory.GetInterface(_equipmentNode, typeof(IDataAccess).ToString()) as IDataAccess;
                        _serviceProvider = new BasicServicesProvider(_serviceDirectory);
                        // The handler is detached from the previous broker before it is replaced.
                        // Removing an equal delegate (same target and method) keeps
                        // OnServerShutdown from being attached twice when this method runs again.
                        if(_subscriptionBroker != null)
                        {
                            _subscriptionBroker.OnServerShutdown -= new EventHandler(OnServerShutdown);
                        }
                        _subscriptionBroker = _serviceProvider.GetService(typeof(ISubscriptionBroker)) as ISubscriptionBroker;
                        _subscriptionBroker.OnServerShutdown += new EventHandler(OnServerShutdown);
                        lock (_connectionsLock)
                        {
                            // Rebuilding happens only when the dictionary is empty, which is the
                            // state SetDisconnectedState leaves. Connections that still exist are
                            // reused, and entries without a connection are skipped.
                            if (_connections.Count == 0)
                            {
                                foreach (KeyValuePair<string, PropertyValueChangeObject> changeObjectPair in _changeObjects)
                                {
                                    if (changeObjectPair.Value.HasConnection)
                                    {
                                        // Uses the same wiring as AddItem. Change events on the
                                        // property's address are delivered to that change object's
                                        // PropertyChange_EventOccurred through a LocalMethod.
                                        EventAddress dataChangeAddress = new EventAddress(changeObjectPair.Value.Address);
                                        DataItemEventConnectionEndpoint dataChangeConnectionEndpoint = new DataItemEventConnectionEndpoint(_serviceDirectory, dataChangeAddress);
                                        dataChangeConnectionEndpoint.SetOpId(changeObjectPair.Value.Name);

                                        PropertyValueChangeObject changeObject = changeObjectPair.Value;
                                        LocalMethod method = new LocalMethod(
                                            _serviceProvider,
                                            changeObject,
                                            Reflect.Method<MobileMessage>(changeObject.PropertyChange_EventOccurred));
                                        Connection connection = new Connection(_serviceProvider, dataChangeConnectionEndpoint, method);
                                        connection.Activate();
                                        _connections.Add(changeObjectPair.Key, connection);
                                    }
                                }
                            }
                        }
                        // The polling thread is started only the first time setup gets this far.
                        if(_serverStatusThread == null)
                        {
                            _serverStatusThread = new Thread(new ThreadStart(this.CheckServerStatus));
                            _serverStatusThread.Start();
                        }
                    }
                    else
                    {
                        _connectionStatus = ConnectionStatus.Disconnected;
                        return;
                    }
                }
                else
                {
                    _connectionStatus = ConnectionStatus.Disconnected;
                    return;
                }
            }
            catch (Exception)
            {
                _connectionStatus = ConnectionStatus.Disconnected;
                return;
            }
            // Connected is reached only when no early return and no exception happened above.
            _connectionStatus = ConnectionStatus.Connected;
        }

        /// <summary>
        /// Raised by the subscription broker when the server shuts down. It does the same cleanup
        /// the polling thread does when it sees a stopped server.
        /// </summary>
        private void OnServerShutdown(object sender, EventArgs e)
        {
            SetDisconnectedState();
        }

        /// <summary>
        /// Keeps the change objects and their reference counts, marks each value
        /// PlatformDisConnected and deactivates all connections. Because _connections ends up
        /// empty, the next ConnectToPlatform recreates the connections from _changeObjects.
        /// </summary>
        private void SetDisconnectedState()
        {
            lock (_connectionsLock)
            {
                foreach (KeyValuePair<string, PropertyValueChangeObject> changeObjectPair in _changeObjects)
                {
                    PropertyValueChangeObject changeObject = changeObjectPair.Value;
                    // Locks each change object, the same lock ReadValue takes, so a reader does
                    // not see the value between the quality change and UpdateValue.
                    lock (changeObject)
                    {
                        ProcessValue value = changeObject.CurrentValue;
                        value.Quality = PlatformQuality.PlatformDisConnected;
                        changeObject.UpdateValue(value);
                    }
                }
                foreach (KeyValuePair<string, Connection> connectionPair in _connections)
                {
                    connectionPair.Value.Deactivate();
                }
                _connections.Clear();
            }
            // The status is written outside _connectionsLock, after all connections are gone.
            _connectionStatus = ConnectionStatus.Disconnected;
        }        
        
        /// <summary>
        /// Builds the definition of the equipment root and one level of its children, and reads no
        /// properties for the root. Each child's QualifiedName is just its display name, with a
        /// null QualifiedParentName, which starts the dotted path. Returns null when not connected
        /// or on any exception, which also sets Disconnected.
        /// </summary>
        public EquipmentDefinition GetRootEquipmentDefinition()
        {
            EquipmentDefinition result_def = new EquipmentDefinition();
            try
            {
                ConnectToPlatform();
                if (_connectionStatus != ConnectionStatus.Connected)
                {
                    return null;
                }
                INode equipmentNode = _equipmentNode;
                INode[] children = equipmentNode.Nodes();
                foreach (INode child in children)
                {
                    // Only child nodes that carry the gefUC attribute are listed as equipment;
                    // other child nodes are skipped.
                    IXmlItem item = child.GetAttribute("gefUC");
                    if (item == null)
                    {
                        continue;
                    }

                    EquipmentDefinition childDef = new EquipmentDefinition();
                    childDef.Name = child.DisplayName();
                    childDef.FullName = child.Name();
                    childDef.QualifiedName = childDef.Name;
                    childDef.QualifiedParentName = null;
                    child.GetAttribute("CN");
                    childDef.LDAPAddress = child.GetUrlAddress();
                    result_def.AddChildEquipDef(childDef);
                }

                result_def.Name = equipmentNode.DisplayName();
                result_def.FullName = equipmentNode.Name();
                equipmentNode.GetAttribute("CN");
                result_def.LDAPAddress = equipmentNode.GetUrlAddress();
            }
            catch (Exception)
            {
                _connectionStatus = ConnectionStatus.Disconnected;
                result_def = null;
            }
            return result_def;
        }

        /// <summary>
        /// Builds the parent of the given definition. An empty ParentName, or the root's name,
        /// returns the root definition instead. Otherwise the current node is found by its LDAP
        /// address and its parent is described with its children and properties. A null ParentName
        /// throws, and the catch returns null and sets Disconnected.
        /// </summary>
        public EquipmentDefinition GetParentEquipmentDefinition(EquipmentDefinition current)
        {
            EquipmentDefinition result_def = new EquipmentDefinition();
            try
            {
                if(current.ParentName.Equals(string.Empty) || current.ParentName.Equals(PlatformOPCConnector.GetEquipmentNodeName()))
                {
                    return GetRootEquipmentDefinition();
                }
                ConnectToPlatform();
                if (_connectionStatus != ConnectionStatus.Connected)
                {
                    return null;
                }
                INode equipmentNode = _equipmentNode.LookupNode(current.LDAPAddress).GetParent();
                // A parent directly below the equipment root gets an empty ParentName, which the
                // check at the top of this method later routes to the root definition.
                if (equipmentNode.GetParent().Name().Equals(PlatformOPCConnector.GetEquipmentNodeName()))
                {
                    result_def.ParentName = string.Empty;
                }
                else
                {
                    result_def.ParentName = equipmentNode.GetParent().Name();
                }
                result_def.Name = equipmentNode.DisplayName();
                result_def.QualifiedName = current.QualifiedParentName;
                // The qualified name is split at the last dot; for example, "Line1.Cell2" gives
                // QualifiedName "Line1.Cell2" and QualifiedParentName "Line1", and "Line1" gives
                // QualifiedParentName "".
                int index = current.QualifiedParentName.LastIndexOf('.');
                if (index >= 0)
                {
                    result_def.QualifiedParentName = current.QualifiedParentName.Substring(0, index);
                }
                else
                {
                    result_def.QualifiedParentName = string.Empty;
                }
                result_def.FullName = equipmentNode.Name();
                INode[] children = equipmentNode.Nodes();
                foreach (INode child in children)
                {
                    IXmlItem item = child.GetAttribute("gefUC");
                    if (item == null)
                    {
                        continue;
                    }

                    EquipmentDefinition childDef = new EquipmentDefinition();
                    childDef.Name = child.DisplayName();
                    childDef.FullName = child.Name();
                    // Children extend the parent's dotted name; for example, "Line1" with child
                    // "Cell2" gives "Line1.Cell2".
                    childDef.QualifiedName = result_def.QualifiedName + "." + childDef.Name;
                    childDef.QualifiedParentName = result_def.QualifiedName;
                    child.GetAttribute("CN");
                    childDef.LDAPAddress = child.GetUrlAddress();
                    result_def.AddChildEquipDef(childDef);
                }

                equipmentNode.GetAttribute("CN");
                result_def.LDAPAddress = equipmentNode.GetUrlAddress();

                // Passes an empty name list, unlike GetPropertyDefinition, which passes one name.
                // The QualifiedName of each returned attribute is added as a property.
                IList<EquipmentPropertyAttributes> propList = _equipmentSP.ReadPropertyAttributes(new DirectoryResource(equipmentNode.GetUrlAddress(), _localDirectory), new string[0]);
                for (int i = 0; i < propList.Count; i++)
                {
                    result_def.AddProperty(propList[i].QualifiedName);
                }                
            }
            catch (Exception)
            {
                _connectionStatus = ConnectionStatus.Disconnected;
                result_def = null;
            }
            return result_def;
        }

        /// <summary>
        /// An empty childName, or one equal to current.FullName, returns current unchanged.
        /// Otherwise the child is searched by CN among the direct children of current, and then
        /// across the whole equipment tree. The first match is described with its children and
        /// properties; no match, not being connected, or an exception returns null.
        /// </summary>
        public EquipmentDefinition GetChildEquipmentDefinition(EquipmentDefinition current, string childName)
        {
            EquipmentDefinition result_def = new EquipmentDefinition();
            try
            {
                if (childName == "")
                {
                    return current;
                }
                if (childName == current.FullName)
                {
                    return current;
                }

                ConnectToPlatform();
                if (_connectionStatus != ConnectionStatus.Connected)
                {
                    return null;
                }

                SecureSearchContext searchContext = SecureSearchContextFactory.RequestSearchContext();
                // Drops the first three characters whatever they are; for example, "CN=Pump1"
                // gives "Pump1". A name shorter than three characters throws
                // ArgumentOutOfRangeException, which the catch turns into null and Disconnected.
                string searchChildName = childName.Substring(3); // "CN="
                INode node = _equipmentNode.LookupNode(current.LDAPAddress);
                INode[] childNodes = node.Query(
                INodeOps.Scope.OneLevel, -1, new string[] { "CN" }, new object[] { searchChildName }, searchContext);
                if (childNodes.Length == 0)
                {
                    // The fallback searches the whole subtree under the equipment root and takes
                    // the first result. The qualified name below is still built from current,
                    // whichever node this turns out to be.
                    childNodes = _equipmentNode.Query(
                        INodeOps.Scope.Subtree, -1, new string[] { "CN" }, new object[] { searchChildName }, searchContext);
                    if (childNodes.Length == 0)
                    {
                        return null;
                    }
                }
                INode childNode = childNodes[0];
                string childLDAPAddress = childNode.GetUrlAddress();
                INode childEquipmentNode = _equipmentNode.LookupNode(childLDAPAddress);
                result_def.ParentName = current.FullName;
                result_def.Name = childEquipmentNode.DisplayName();
                // An empty current.QualifiedName starts the dotted path; for example, "" with
                // "Cell2" gives "Cell2", and "Line1" with "Cell2" gives "Line1.Cell2".
                if (current.QualifiedName == string.Empty)
                {
                    result_def.QualifiedName = result_def.Name;
                }
                else
                {
                    result_def.QualifiedName = current.QualifiedName + "." + result_def.Name;
                }
                result_def.QualifiedParentName = current.QualifiedName;
                result_def.FullName = childEquipmentNode.Name();
                INode[] children = childEquipmentNode.Nodes();
                foreach (INode child in children)
                {
                    IXmlItem item = child.GetAttribute("gefUC");
                    if (item == null)
                    {
                        continue;
                    }

                    EquipmentDefinition childDef = new EquipmentDefinition();
                    childDef.Name = child.DisplayName();
                    childDef.FullName = child.Name();
                    childDef.QualifiedName = result_def.QualifiedName + "." + childDef.Name;
                    childDef.QualifiedParentName = result_def.QualifiedName;
                    child.GetAttribute("CN");
                    childDef.LDAPAddress = child.GetUrlAddress();
                    result_def.AddChildEquipDef(childDef);
                }

                childEquipmentNode.GetAttribute("CN");
                result_def.LDAPAddress = childEquipmentNode.GetUrlAddress();
                // Uses the same property read as GetParentEquipmentDefinition: an empty name list,
                // and the QualifiedName of each returned attribute added.
                IList<EquipmentPropertyAttributes> propList = _equipmentSP.ReadPropertyAttributes(new DirectoryResource(childEquipmentNode.GetUrlAddress(), _localDirectory), new string[0]);
                for (int i = 0; i < propList.Count; i++)
                {
                    result_def.AddProperty(propList[i].QualifiedName);
                }
            }
            catch (Exception)
            {
                _connectionStatus = ConnectionStatus.Disconnected;
                result_def = null;
            }
            return result_def;
        }        

        /// <summary>
        /// Checks syntax only: the result is true when PropertyAddress accepts the string. No
        /// connection or directory lookup takes place.
        /// </summary>
        public bool ValidateAddress(string Name)
        {
            try
            {
                PropertyAddress prop = new PropertyAddress(Name);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks the equipment path of the address from the equipment root by exact,
        /// case-sensitive display-name match. Returns null when the root was never found or a
        /// segment did not match.
        /// </summary>
        private INode FindEquipmentNode(PropertyAddress prop)
        {
            INode node = _equipmentNode;
            // An address with no equipment elements returns the root node itself. The loop stops
            // as soon as a segment leaves node null.
            for (int i = 0; node != null && i < prop.EquipmentInstanceElements.Length; i++)
            {
                string elementName = prop.EquipmentInstanceElements[i];
                INode parent = node;
                node = null;
                foreach (INode n in parent.Nodes())
                {
                    String displayName = n.DisplayName();
                    if (displayName.CompareTo(elementName) == 0)
                    {
                        node = n;
                        break;
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// Walks the equipment path by exact, case-sensitive display-name match. A missing segment
        /// ends the walk and fails the check.
        /// </summary>
        public bool ValidateProperty(string Name)
        {
            try
            {
                ConnectToPlatform();
                if (_connectionStatus != ConnectionStatus.Connected)
                {
                    return false;
                }
                PropertyAddress prop = new PropertyAddress(Name);
                INode node = FindEquipmentNode(prop);
                if (node == null)
                {
                    return false;
                }
                DirectoryResource Owner = new DirectoryResource(node);
                // A property passes only when reading its current value gives a non-null
                // ObjectValue. An exception here, including a null result, returns false.
                DataValue val = _equipmentSP.ReadEquipmentValue(Owner, prop.FullPropertyName);
                if (val.ObjectValue == null)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves the address to an equipment node, reads that node's attributes for the full
        /// property name and keeps the first one whose composed name equals it exactly. Returns
        /// null when not connected, when the path or the property is not found, or when the address
        /// does not parse. Only exceptions other than PropertyAddressException set Disconnected.
        /// </summary>
        public PropertyDefinition GetPropertyDefinition(string Name)
        {
            try
            {
                ConnectToPlatform();
                if (_connectionStatus != ConnectionStatus.Connected)
                {
                    return null;
                }

                PropertyAddress prop = new PropertyAddress(Name);
                INode node = FindEquipmentNode(prop);
                if (node == null)
                {
                    return null;
                }
                PropertyDefinition propDef = new PropertyDefinition();
                propDef.LDAPAddress = node.GetUrlAddress();
                propDef.Name = prop.FullPropertyName;
                // Array information comes from the parsed address, not from the directory
                // attributes.
                propDef.IsArray = prop.IsArray;
                propDef.ArrayColumn = prop.ColumnIndex;
                IList<EquipmentPropertyAttributes> attrList = _equipmentSP.ReadPropertyAttributes(new DirectoryResource(node.GetUrlAddress(), _localDirectory), new string[] { propDef.Name });
                bool foundProp = false;
                foreach (EquipmentPropertyAttributes attr in attrList)
                {
                    string propFullName = null;
                    // The composed name is ClassName plus Name; for example, "Motor" and "Speed"
                    // give "Motor.Speed", and a null ClassName gives "Speed".
                    if (attr.ClassName != null)
                    {
                        propFullName = attr.ClassName + "." + attr.Name;
                    }
                    else
                    {
                        propFullName = attr.Name;
                    }
                    if (propFullName.CompareTo(propDef.Name) == 0)
                    {
                        foundProp = true;
                        // Set true for every matched property; no attribute is consulted for it.
                        propDef.IsWriteable = true;
                        propDef.FullName = propFullName;
                        propDef.PropertyLDAPAddress = attr.Address;
                        // The mapping compares the data type's full type name, and any type not
                        // listed falls back to String.
                        string s_type = attr.DataType.ToString();
                        if (s_type == "System.String")
                        {
                            propDef.Type = SysInterfaceType.String;
                        }
                        else if (s_type == "System.SByte")
                        {
                            propDef.Type = SysInterfaceType.Int8;
                        }
                        else if (s_type == "System.Int16")
                        {
                            propDef.Type = SysInterfaceType.Int16;
                        }
                        else if (s_type == "System.Int32")
                        {
                            propDef.Type = SysInterfaceType.Int32;
                        }
                        else if (s_type == "System.Int64")
                        {
                            propDef.Type = SysInterfaceType.Int64;
                        }
                        else if (s_type == "System.Byte")
                        {
                            propDef.Type = SysInterfaceType.UInt8;
                        }
                        else if (s_type == "System.UInt16")
                        {
                            propDef.Type = SysInterfaceType.UInt16;
                        }
                        else if (s_type == "System.UInt32")
                        {
                            propDef.Type = SysInterfaceType.UInt32;
                        }
                        else if (s_type == "System.UInt64")
                        {
                            propDef.Type = SysInterfaceType.Int64;
                        }
                        else if (s_type == "System.Double")
                        {
                            propDef.Type = SysInterfaceType.Double;
                        }
                        else if (s_type == "System.Float")
                        {
                            propDef.Type = SysInterfaceType.Float;
                        }
                        else if (s_type == "System.Boolean")
                        {
                            propDef.Type = SysInterfaceType.Bool;
                        }
                        else if (s_type == "System.Single")
                        {
                            propDef.Type = SysInterfaceType.Float;
                        }
                        else if (s_type == "System.DateTime")
                        {
                            propDef.Type = SysInterfaceType.DateTime;
                        }
                        else
                        {
                            propDef.Type = SysInterfaceType.String;
                        }
                        break;
                    }
                }
                if (foundProp)
                {
                    return propDef;
                }
            }
            catch (PropertyAddress.PropertyAddressException)
            {
                return null;
            }
            catch (Exception)
            {
                _connectionStatus = ConnectionStatus.Disconnected;
                return null;
            }
            return null;
        }

        /// <summary>
        /// Reference-counted subscribe. A repeated key only adds a reference. A property with a
        /// change event gets an active connection. Any other property is stored with HasConnection
        /// false, and it is read on demand. Returns false on any exception,
        /// including when the root node is null.
        /// </summary>
        public bool AddItem(string propertyLDAPAddress, string propertyName)
        {
            try
            {
                lock (_connectionsLock)
                {
                    PropertyValueChangeObject changeObject = null;
                    string key = GetChangeObjectKey(propertyLDAPAddress, propertyName);
                    // A repeated key only gains a reference. The existing entry is kept as it is,
                    // whether or not it has a connection.
                    if (_changeObjects.TryGetValue(key, out changeObject))
                    {
                        changeObject.AddReference();
                        return true;
                    }
                    INode equipmentPropertyNode = _equipmentNode.LookupNode(propertyLDAPAddress);
                    // The node's Events:HasDataItemChangeEvent classification decides between an
                    // event connection and a property that is read on demand.
                    if (equipmentPropertyNode.HasClassification(new string[] { "Events:HasDataItemChangeEvent" }))
                    {
                        EventAddress dataChangeAddress = new EventAddress(propertyLDAPAddress);
                        DataItemEventConnectionEndpoint dataChangeConnectionEndpoint = new DataItemEventConnectionEndpoint(_serviceDirectory, dataChangeAddress);
                        dataChangeConnectionEndpoint.SetOpId(propertyName);

                        PropertyValueChangeObject newChangeObject = new PropertyValueChangeObject(propertyLDAPAddress, propertyName);
                        LocalMethod method = new LocalMethod(
                            _serviceProvider,
                            newChangeObject,
                            Reflect.Method<MobileMessage>(newChangeObject.PropertyChange_EventOccurred));
                        Connection connection = new Connection(_serviceProvider, dataChangeConnectionEndpoint, method);
                        // The connection is activated before anything is stored. If Activate
                        // throws, neither dictionary changes and AddItem returns false.
                        connection.Activate();
                        Connection oldConnection = null;
                        // Clears any leftover connection under this key first, because
                        // Dictionary.Add throws ArgumentException on a duplicate key.
                        if(_connections.TryGetValue(key, out oldConnection))
                        {
                            oldConnection.Deactivate();
                            _connections.Remove(key);
                        }
                        _connections.Add(key, connection);
                        _changeObjects.Add(key, newChangeObject);
                        newChangeObject.AddReference();
                    }
                    else
                    {
                        PropertyValueChangeObject newChangeObject = new PropertyValueChangeObject(propertyLDAPAddress, propertyName);
                        // HasConnection false makes ReadValue read this property directly on every
                        // call, and ConnectToPlatform never builds a connection for it.
                        newChangeObject.HasConnection = false;
                        _changeObjects.Add(key, newChangeObject);
                        newChangeObject.AddReference();
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reference-counted unsubscribe. An empty address or an unknown key does nothing, and a
        /// null address throws NullReferenceException to the caller. Entries are dropped when
        /// Release reaches zero; for example, two AddItem calls followed by one RemoveItem leave
        /// the entry with one reference.
        /// </summary>
        public void RemoveItem(string propertyLDAPAddress, string propertyName)
        {
            if (propertyLDAPAddress.Length > 0)
            {
                lock (_connectionsLock)
                {
                    PropertyValueChangeObject changeObject = null;
                    string key = GetChangeObjectKey(propertyLDAPAddress, propertyName);
                    if (_changeObjects.TryGetValue(key, out changeObject))
                    {
                        if (changeObject.Release() == 0)
                        {
                            try
                            {
                                if(changeObject.HasConnection)
                                {
                                    // The indexer throws KeyNotFoundException when the connection
                                    // is gone, for example after SetDisconnectedState cleared it.
                                    // The catch drops that error and the finally still removes
                                    // both entries.
                                    _connections[key].Deactivate();
                                }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                if (changeObject.HasConnection)
                                {
                                    // Dictionary.Remove returns false on a missing key instead of
                                    // throwing, so this is harmless after a disconnect.
                                    _connections.Remove(key);
                                }
                                _changeObjects.Remove(key);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks errors that ReadValueArray raises itself, so its first catch can return an empty
        /// result without marking the connection Disconnected.
        /// </summary>
        private class PlatformOPCConnectorException : Exception
        {
            public PlatformOPCConnectorException(string message)
                : base(message)
            { }
        }

        /// <summary>
        /// Reads a property as an array, for subscribed properties without an event connection
        /// only. A connected property gets an empty array with goodQuality false. A key that was
        /// never subscribed throws KeyNotFoundException, and the general catch then sets
        /// Disconnected.
        /// </summary>
        public DataValue[] ReadValueArray(string PropertyLDAPAddress, string propertyName, int columnIndex, out bool goodQuality)
        {
            DataValue[] values = null;
            
            try
            {
                // The out value is assigned first, so the catch blocks can overwrite it on every
                // failing path.
                goodQuality = true;
                string key = GetChangeObjectKey(PropertyLDAPAddress, propertyName);
                PropertyValueChangeObject changeObject = _changeObjects[key];
                // The connect result is not checked. If the platform is still down, the read below
                // throws and the general catch sets Disconnected.
                if (_connectionStatus != ConnectionStatus.Connected)
                {
                    ConnectToPlatform();
                }
                if(changeObject.HasConnection)
                {
                    throw new PlatformOPCConnectorException("Not implemented");
                }
                ReadRequest arrayPropReadRequest = new ReadRequest(PropertyLDAPAddress, new string[] { "Value" });
                arrayPropReadRequest.Filters = new Parameter[] { new Parameter("OpId", new CrudItem(0, propertyName)) };

                ReadResult arrayResult = _equipmentDataAccess.ReadData(arrayPropReadRequest);
                if (arrayResult.IsDataTable)
                {
                    DataTable resultTable = arrayResult.AsDataTable();
                    // An out-of-range column index returns an empty array flagged bad without
                    // touching the status. A negative index throws from the row indexer instead,
                    // and the general catch then sets Disconnected.
                    if (columnIndex >= resultTable.Columns.Count)
                    {
                        throw new PlatformOPCConnectorException("Invalid column index");
                    }
                    // One value per table row is taken from the chosen column; for example, three
                    // rows with column 1 give three values from the second column.
                    values = new DataValue[resultTable.Rows.Count];
                    int i = 0;
                    foreach (DataRow row in resultTable.Rows)
                    {
                        values[i] = new DataValue(row[columnIndex]);
                        ++i;
                    }
                    goodQuality = true;  //ResultTables always have good quality
                }
                else
                {
                    // A result that is not a table becomes a one-element array, and goodQuality
                    // stays true.
                    values = new DataValue[]{
                    new DataValue(arrayResult.AsValue())};
                }
            }
            catch (PlatformOPCConnectorException)
            {
                values = new DataValue[0];
                goodQuality = false;
            }
            catch (Exception)
            {
                values = new DataValue[0];
                goodQuality = false;
                _connectionStatus = ConnectionStatus.Disconnected;
            }
            return values;
        }
        
        /// <summary>
        /// Returns the cached value with goodQuality true while it is Good and the property has an
        /// event connection. Otherwise it reconnects if needed and reads directly when
        /// FirstTimeRead is set or the property has no connection. A connected property with bad
        /// quality is therefore read directly only once after each Connect; later calls return the
        /// cached bad value flagged bad.
        /// </summary>
        public DataValue ReadValue(string LDAPAddress, string Name, out bool goodQuality)
        {
            ProcessValue pValue = null;
            try
            {
                goodQuality = true;
                string key = GetChangeObjectKey(LDAPAddress, Name);
                PropertyValueChangeObject changeObject = _changeObjects[key];

                // Uses the same per-object lock as SetDisconnectedState, so the cached value is
                // read consistently.
                lock (changeObject)
                { 
                    pValue = changeObject.CurrentValue;
                }
                if (pValue.Quality != PlatformQuality.Good || !changeObject.HasConnection)
                {                    
                    goodQuality = false;
                    if (_connectionStatus != ConnectionStatus.Connected)
                    {
                        ConnectToPlatform();
                    }
                    lock (changeObject)
                    {
                        if (changeObject.FirstTimeRead  || !changeObject.HasConnection)
                        {
                            DirectoryResource resource = new DirectoryResource(LDAPAddress);
                            // After a successful read the value is stored with the current UTC
                            // time and Good quality. If the read throws, FirstTimeRead stays set
                            // and the next call tries again.
                            changeObject.UpdateValue(_equipmentSP.ReadEquipmentValue(resource, Name).ObjectValue, DateTime.UtcNow, PlatformQuality.Good);
                            pValue = changeObject.CurrentValue;
                            goodQuality = true;
                            changeObject.FirstTimeRead = false;
                        }
                    }
                }       
            }
            catch (Exception)
            {
                // pValue may still hold the value cached before the failure, so the caller
                // receives the last value flagged bad. It is null when the key was not found.
                goodQuality = false;
                _connectionStatus = ConnectionStatus.Disconnected;
            }
            return pValue;
        }

    }
}
