/*
 * Hosts one configured WCF service provider site and moves it through a lifecycle tracked as bit
 * flags in a single state field. Configuration arrives as a URL, a file path, XML text, an XML
 * fragment or a ready site info object, and is deserialized into that site info. Load then
 * registers the listed assemblies in the type catalog and builds one endpoint per configured
 * interface through WCFSiteHost.SetupHost, opening the resulting host and any internet-facing
 * host. Each endpoint is recorded as a proxy entry, and the lifecycle methods find the
 * IServiceControl entry among them and forward to it over a proxy. The call order is configure,
 * Load, then Initialize or BuildModel, then Start: BuildModel, Start, Stop and Uninitialize refuse
 * a site without IsLoaded and return OK when their own flag is already set, while Initialize
 * instead requires a resolved service class.
 */
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.OblafenSystem.IConfigUtils;
using Oblafen.Platform.Core.OblafenSystem.Loader;
using Oblafen.Platform.Core.OblafenSystem.MobileObject;
using Oblafen.Platform.Core.OblafenSystem.SecurityLibrary.Server;
using Oblafen.Platform.Core.OblafenSystem.Storage;
using Oblafen.Platform.Core.OblafenSystem.Types;
using Oblafen.Platform.Core.OblafenSystem.XmlItems;
using Oblafen.Platform.Core.DOR;
using Oblafen.Platform.Core.Diagnostics;
using Oblafen.Platform.Core.Loader;
using Oblafen.Platform.Core.Server.Interfaces;
using Oblafen.Platform.Core.Server.ServerStrings;
using Oblafen.Platform.Core.Server.ServerTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Security.Principal;

namespace Oblafen.Platform.Core.Server.Sites
{
    /// <summary>
    /// Exposes one object as site, service and public-info source, and GetService returns this same
    /// instance. It derives from MarshalByRefObject, so callers in another application domain reach
    /// it through a proxy rather than a copy.
    /// </summary>
    public class WCFServiceProviderSite : MarshalByRefObject, IServiceProviderSite, IService, IPublicInfo
    {
        /// <summary>
        /// Bit flags OR-ed into _state. The path flags record how the configuration source was
        /// recognised, the config flags whether it parsed, and the rest mark lifecycle steps. Each
        /// flag is its own bit, so a site read from a file, loaded, built and started holds 0x8 |
        /// 0x10 | 0x20 | 0x80 | 0x400 | 0x800 = 0xCB8.
        /// </summary>
        private const long IsPathUrl = 0x00000001;
        private const long IsPathFragment = 0x00000002;
        private const long IsPathStream = 0x00000004;
        private const long IsPathFile = 0x00000008;
        private const long IsConfigDefined = 0x00000010;
        private const long IsConfigValid = 0x00000020;
        private const long IsConfigInvalid = 0x00000040;
        private const long IsLoaded = 0x00000080;
        private const long IsInitialized = 0x00000100;
        private const long IsFailed = 0x00000200;
        private const long IsBuilt = 0x00000400;
        private const long IsStarted = 0x00000800;
        private const long IsStopped = 0x00001000;
        private const long IsUnloaded = 0x00002000;
        private const long IsUninitialized = 0x00004000;

        /// <summary>
        /// Relative catalog store that loadAssemblies passes to TypeRegistrar when it registers the
        /// contents of each configured assembly.
        /// </summary>
        public const string TypeCatalogStoragePath = @".\Data\TypeCatalog";

        /// <summary>
        /// Per-instance identity, new in each constructor. It is the identifier when no storage
        /// name is given and is published as the gefPK attribute.
        /// </summary>
        private Guid _guid;
        /// <summary>
        /// Lifecycle and configuration flags. Bits are added only through Or, and the whole field
        /// is cleared by assigning zero in CreateServiceProvider, CreateServiceProviderXml and
        /// Reset.
        /// </summary>
        private long _state = 0;
        private String _baseUrl;
        /// <summary>
        /// Set only by the three-argument constructor. With the parameterless constructor it stays
        /// null and getIdentifier falls back to the Guid.
        /// </summary>
        private readonly String _storageName;
        private WCFServiceProviderSiteInfo _siteInfo;
        /// <summary>
        /// The raw input given to CreateServiceProvider or CreateServiceProviderXml: a URL, a file
        /// path or the XML text itself. It is reused in error messages.
        /// </summary>
        private string _path;
        /// <summary>
        /// Resolved in createServiceEndpoints from the configured service class name and cleared by
        /// Reset. Initialize refuses to run while it is null.
        /// </summary>
        private Type _serviceClassType;

        /// <summary>
        /// Main host and separate internet-facing host. createServiceEndpoints opens them, Stop
        /// closes them and Reset aborts them.
        /// </summary>
        private ServiceHost _serviceHost;
        private ServiceHost _internetServiceHost;
        /// <summary>
        /// One proxy entry per endpoint created in createServiceEndpoints, in configuration order.
        /// The control lookup, getContractNames and getServiceAddresses all read this list.
        /// </summary>
        private List<ConfigReference> _proxyInfos;
        /// <summary>
        /// The contract LDAP name of each endpoint, appended in the same order as _proxyInfos.
        /// </summary>
        private List<string> _ldapNames;


        /// <summary>
        /// When non-null the site is fatal: IsFatal reports true and Initialize returns this
        /// response unchanged.
        /// </summary>
        private AppResponse _fatalResponse = null;


        /// <summary>
        /// Leaves the configuration undefined. CreateServiceProvider or CreateServiceProviderXml
        /// must run before Load will accept the site.
        /// </summary>
        public WCFServiceProviderSite()
        {
            _guid = Guid.NewGuid();
        }

        public Guid GetGuid()
        {
            return _guid;
        }

        /// <summary>
        /// Takes an already built site info object, so no parsing happens and the configuration is
        /// marked both defined and valid at once. Existing flags are kept, since Or only adds bits.
        /// </summary>
        public void Construct(String baseUrl, WCFServiceProviderSiteInfo siteInfo)
        {
            _baseUrl = baseUrl;
            _siteInfo = siteInfo;
            Or(IsConfigDefined);
            Or(IsConfigValid);
        }

        /// <summary>
        /// The storage name is assigned before Construct runs, so getIdentifier uses it from the
        /// start.
        /// </summary>
        public WCFServiceProviderSite(String baseUrl, WCFServiceProviderSiteInfo siteInfo, string storageName)
        {
            _guid = Guid.NewGuid();
            _storageName = storageName;
            Construct(baseUrl, siteInfo);
        }

        /****************************************************************************************
         * File name support embedded to templated sites
         * ********************************************************/
        public IResponse CreateServiceProvider(string path)
        {


            // Classifies the input by trial. Anything the Uri constructor accepts counts as a URL,
            // which in .NET includes absolute local paths such as C:\cfg\site.xml, parsed as file
            // URIs. A relative path throws UriFormatException and is then checked as a file, and
            // anything else is taken as XML text.
            Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteCreateServiceProvider_1", path);
            // Clearing the state and the previous site info drops every earlier flag, including
            // IsLoaded, before the new configuration is read.
            _state = 0;
            _siteInfo = null;
            _path = path;
            Or(IsConfigDefined);
            try
            {
                Uri newUri = new Uri(path);
                Or(IsPathUrl);


                Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteIsUrlLoad_1", path);

            }
            catch (System.UriFormatException)
            {
                if (FileUtils.FileExists(path))
                {
                    Or(IsPathFile);


                    Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteIsFileLoad_1", path);
                }
                else
                {
                    //path given is probably an xml fragment
                    Or(IsPathStream);


                    Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteMemoryLoad");
                }
            }

            // _state is passed by value, so readConfiguration branches on the path flags set
            // above, while its own Or calls still update the field.
            return readConfiguration(_path, _state);
        } //CreateServiceProvider

        /**********************************************************************
         * 
         * Auxiliary. Reads the site configuration.
         * 
         * Defines: _siteInfo
         * ******************************************/
        IResponse readConfiguration(string path, long pathstate)
        {
            try
            {

                Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteReadingConfig_1", path);

                // The file and URL branches call the same Deserializer overload with the path.
                // Only the stream branch differs, wrapping the text in a StringReader.
                if (Is(pathstate, IsPathFile))
                {                   
                    _siteInfo = (WCFServiceProviderSiteInfo)Oblafen.Platform.Core.OblafenSystem.Storage.Serialize.Deserializer(path, typeof(WCFServiceProviderSiteInfo));

                }
                else if (Is(pathstate, IsPathUrl))
                {                                       
                    _siteInfo = (WCFServiceProviderSiteInfo)Oblafen.Platform.Core.OblafenSystem.Storage.Serialize.Deserializer(path, typeof(WCFServiceProviderSiteInfo));

                }
                else if (Is(pathstate, IsPathStream))
                {
                    // Here _path is the XML text itself, because CreateServiceProvider chose this
                    // branch when the input was neither a URI nor an existing file.
                    StringReader stream = new StringReader(_path);
                   _siteInfo = (WCFServiceProviderSiteInfo)Oblafen.Platform.Core.OblafenSystem.Storage.Serialize.Deserializer(stream, typeof(WCFServiceProviderSiteInfo));
                    stream.Close();

                } else
                {
                    Logger.logFatal(this, Strings.GetString, 
                        "WCFServiceProviderSiteUnknownLoadType_1", path);
                    return new AppResponse(false,
                        "Unknown format for input path " + _path);
                }

                // Reached only when deserialization returned without throwing.
                Or(IsConfigValid);
                Or(IsConfigDefined);

                return AppResponse.OK;



            }
            catch (Exception exception)
            {
                // Any exception from the deserializer lands here. IsConfigInvalid makes
                // InquireAsync return false and Load refuse the site until a new configuration is
                // read, since that read clears the state.
                Logger.logFatal(this,
                    Strings.GetString, "WCFServiceProviderSiteLoadException_2", path,
                    exception.Message);
                Or(IsConfigInvalid);
                return new AppResponse(false,
                    "load of " + path + " failed with exception " + exception.Message);
            }
        } // readConfiguration


        /// <summary>
        /// Same flow as CreateServiceProvider, except that the caller supplies the node type and
        /// parser context for an XML fragment, so no path classification is done. On failure the
        /// whole fragment text goes into the error message.
        /// </summary>
        public IResponse CreateServiceProviderXml(String xmlFragment, XmlNodeType fragmentType, XmlParserContext context)
        {
            _state = 0;
            _siteInfo = null;
            _path = xmlFragment;
            Or(IsPathFragment);
            Or(IsConfigDefined);
            try
            {             
                _siteInfo = (WCFServiceProviderSiteInfo)Oblafen.Platform.Core.OblafenSystem.Storage.Serialize.Deserializer(xmlFragment, fragmentType, context, typeof(WCFServiceProviderSiteInfo));
                Or(IsConfigValid);
                return AppResponse.OK;
            }
            catch (Exception ex)
            {
                Or(IsConfigInvalid);
                return new AppResponse(false, "Failed on load of " + xmlFragment + " with " + ex.Message);
            }
        } // CreateServiceProviderXml

        /// <summary>
        /// True when a configuration has been defined and has not been marked invalid.
        /// </summary>
        public bool InquireAsync()
        {
            
            Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteInquireAsync_1", Is(_state, IsConfigDefined));
            // Both checks are needed because IsConfigInvalid is added without clearing
            // IsConfigDefined.
            if (!Is(_state, IsConfigDefined))
                return false;
            if (Is(_state, IsConfigInvalid))
                return false;
            return true;
        }

        public Type GetServiceDescriptionType()
        {
            return null;  //not supported at present
        }
        public Object GetServiceProviderDescriptionObject()
        {
            return null; //not supported at present
        }

        /// <summary>
        /// True only once a fatal response has been stored through the FatalResponse property.
        /// </summary>
        public bool IsFatal()
        {
            if (_fatalResponse == null)
                return false;
            return true;
        }

        /// <summary>
        /// With storage name "siteA" the identifier is "siteA". With a null or empty name it is the
        /// Guid in its default dashed text form.
        /// </summary>
        internal string getIdentifier()
        {
            if (!String.IsNullOrEmpty(_storageName))
                return _storageName;

            return _guid.ToString();
        }

        /// <summary>
        /// Forwards initialization to the IServiceControl proxy of the site. Before that it appends
        /// one name/value pair per endpoint to the caller's lists: the full type name of the
        /// contract paired with its service address. Both lists come from _proxyInfos in the same
        /// order, so pair i matches endpoint i.
        /// </summary>
        public IResponse Initialize(string[] names, object[] values)
        {

            // A stored fatal response short-circuits every further initialize attempt.
            if (IsFatal())
            {

                Logger.logFatal(this,
                    Strings.GetString, "WCFServiceProviderSiteInitializeAlreadyFatal");
                return _fatalResponse;
            }

            Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteInitialize_1", getIdentifier());


            // Only createServiceEndpoints sets _serviceClassType, so this refuses any site that
            // Load has not taken as far as type resolution.
            if (_serviceClassType == null)
            {
                string className = getServiceProviderClassName();
                if (className != null)
                {
                    Logger.logFatal(this,
                        Strings.GetString, "WCFServiceProviderSiteProviderIsNull_1", className);
                }
                else
                {
                    Logger.logFatal(this,
                        Strings.GetString, "WCFServiceProviderSiteProviderIsNull");
                }
                return new AppResponse(false, "service provider is null at the site");
            }

            IServiceControl iControl = getIServiceControl();
            // IsInitialized is set before the control check, so a site without a control contract
            // still counts as initialized.
            Or(IsInitialized);
            // A missing control proxy is not an error: the site has no control endpoint or the
            // proxy could not be opened. Initialization then ends with OK unless the site has gone
            // fatal.
            if (iControl == null)
            {
                Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteNoIControlSupport");
                if (IsFatal())
                    return _fatalResponse;
                return AppResponse.OK;
            }

            try
            {
                // Add our special specifies to the list
                String[] contractNames = getContractNames();
                String[] serviceAddresses = getServiceAddresses();
                // Building a List from a null names or values array throws, and the general catch
                // below turns that into a failure response.
                List<string> internalNames = new List<String>(names);
                internalNames.AddRange(contractNames);
                List<Object> internalValues = new List<Object>(values);
                internalValues.AddRange(serviceAddresses);

                AppResponse response = new AppResponse();
                bool done = false;
                // The control contract may ask to be called again. Each round's response is
                // merged, and a positive wait is slept in milliseconds before the next round. For
                // example, rounds returning wait 500 and then complete sleep once for 500 ms and
                // merge two responses. A zero or negative wait ends the loop as if the call were
                // complete.
                while (!done)
                {
                    IResponse result = iControl.Initialize(internalNames.ToArray(), internalValues.ToArray());
                    response.AddResponse(result);
                    if (result.IsComplete())
                    {

                        Logger.logInfo(Strings.GetString,
                            "WCFServerProviderSiteInitializationComplete_1", getIdentifier());
                        done = true;
                    }
                    else
                    {
                        int wait = result.GetWait();
                        if (wait > 0)
                        {
                            Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteInitialization_2", wait, getIdentifier());
                            Thread.Sleep(wait);
                        }
                        else
                        {

                            Logger.logInfo(Strings.GetString,
                                "WCFServerProviderSiteInitializationComplete_1", getIdentifier());

                            done = true;
                        }
                    }
                }

                return response;
            }
            catch (FaultException<ServerCannotProceedFault> ex)
            {
                Logger.logFatal(this,
                    Strings.GetString, "WCFServiceProviderCrashedInitialize_1", ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                Logger.logFatal(this,
                    Strings.GetString, "WCFServiceProviderCrashedInitialize_1", ex.Message);
                return new AppResponse(false, "service provider crashed on initialize: " + ex.Message);
            }
        } // Initialize

        /// <summary>
        /// Concatenates in order, list1's entries then list2's: [a,b] and [c] give [a,b,c].
        /// </summary>
        internal String[] append(String[] list1, String[] list2)
        {
            List<string> result = new List<String>();
            foreach (String entry in list1)
            {
                result.Add(entry);
            }

            foreach (String entry in list2)
            {
                result.Add(entry);
            }

            return result.ToArray();
        } // append


        /// <summary>
        /// Returns the SimpleInterfaceName of each proxy entry, which is the namespace-qualified
        /// contract type name set in addProxyInfo. The array is empty before Load.
        /// </summary>
        internal String[] getContractNames()
        {
            List<string> result = new List<String>();
            if (_proxyInfos == null)
                return result.ToArray();
            foreach (ConfigReference proxyInfo in _proxyInfos)
            {
                result.Add(proxyInfo.SimpleInterfaceName);
            }
            return result.ToArray();
        } // getContractNames


        /// <summary>
        /// Endpoint URLs in the same order as getContractNames, which Initialize relies on to pair
        /// them.
        /// </summary>
        internal String[] getServiceAddresses()
        {
            List<string> result = new List<string>();
            if (_proxyInfos == null)
                return result.ToArray();
            foreach (var proxyInfo in _proxyInfos)
            {
                result.Add(proxyInfo.ServiceAddress);
            }
            return result.ToArray();
        } // getServiceAddresses

        /// <summary>
        /// Returns an empty string when no site info has been read.
        /// </summary>
        internal String getStartupPath()
        {
            if (_siteInfo == null)
                return "";
            return _siteInfo.StartupPath;
        } // getStartupPath




        /// <summary>
        /// Walks the proxy entries, resolves each InterfaceName through the type catalog and opens
        /// a proxy for the first one that maps exactly to IServiceControl. Entries that do not
        /// resolve are logged and skipped. Once a matching entry is found, any failure returns null
        /// without trying later entries. ProxyLoader.GetInterface is called again on every lookup.
        /// </summary>
        internal IServiceControl getIServiceControl()
        {
            if (_proxyInfos == null)
                return null;
            foreach (ConfigReference proxyInfo in _proxyInfos)
            {
                Type matchType = TypeCatalog.Default().GetObjectType(proxyInfo.InterfaceName);
                if (matchType == null)
                {

                    Logger.logFatal(this,
                        Strings.GetString, "WCFServiceProviderTypeCatalogFailed_1", proxyInfo.InterfaceName);
                }
                else if (matchType == typeof(IServiceControl))
                {
                    String serviceAddress = proxyInfo.ServiceAddress;
                    try
                    {
                        Object openInterface = ProxyLoader.GetInterface(serviceAddress, typeof(IServiceControl));
                        if (openInterface == null)
                        {

                            Logger.logFatal(this,
                                Strings.GetString, "WCFServiceProviderIServiceControlFailed_1", serviceAddress);
                            return null;
                        }
                        // The as cast treats an object of another type from the loader the same as
                        // a null result.
                        IServiceControl result = openInterface as IServiceControl;
                        if (result == null)
                        {

                            Logger.logFatal(this,
                                Strings.GetString, "WCFServiceProviderIServiceControlFailed_1", serviceAddress);
                            return null;
                        }

                        return result;
                    }
                    catch (Exception ex)
                    {

                        Logger.logFatal(this,
                            Strings.GetString, "WCFServiceProviderIServiceControlFailed_2", serviceAddress, ex.Message);
                        return null;
                    }
                }
            }
            return null;
        } // getIServiceControl

        /// <summary>
        /// Requires IsLoaded and returns OK at once when IsBuilt is already set. IsBuilt is set
        /// once the control call returns, whatever status its result carries, and also when there
        /// is no control proxy. Only a thrown exception leaves it clear, so a later call tries
        /// again.
        /// </summary>
        public IResponse BuildModel()
        {

            String id = getIdentifier();
            Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteBuildModel_1", id);
            if (!Is(_state, IsLoaded))
            {

                Logger.logFatal(this,
                    Strings.GetString, "WCFServiceProviderSiteBuildModelSiteIsNull_1", id);
                return new AppResponse(false, "Failed: cannot build the model since the site is not loaded");
            }
            if (Is(_state, IsBuilt))
            {
                return AppResponse.OK;
            }

            IServiceControl iControl = getIServiceControl();
            if (iControl != null)
            {
                try
                {
                    IResponse result = iControl.BuildModel();
                    AppResponse response = new AppResponse();
                    response.AddResponse(result);
                    Or(IsBuilt);
                    return response;
                }
                catch (FaultException<ServerCannotProceedFault> ex)
                {

                    Logger.logFatal(this,
                        Strings.GetString, "WCFServiceProviderSiteCrashedBuildModel_1", ex.Message);
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.logFatal(this,
                        Strings.GetString, "WCFServiceProviderSiteCrashedBuildModel_1", ex.Message);
                    return new AppResponse(false, "service provider crashed on BuildModel: " + ex.Message);
                }
            }
            else
                Or(IsBuilt);
            return AppResponse.OK;
        } // BuildModel


        /// <summary>
        /// Needs both IsLoaded and IsBuilt, so BuildModel must succeed first. Flag handling mirrors
        /// BuildModel: IsStarted is set after the control call returns, or directly when no control
        /// proxy exists.
        /// </summary>
        public IResponse Start()
        {

            String id = getIdentifier();
            Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteStart_1", id);
            if (!Is(_state, IsLoaded))
            {

                Logger.logFatal(this,
                    Strings.GetString, "WCFServiceProviderSiteStartSiteIsNotLoaded_1", id);
                return new AppResponse(false, "Failed: cannot start since the site is not loaded");
            }
            if (!Is(_state, IsBuilt))
            {

                Logger.logFatal(this,
                    Strings.GetString, "WCFServiceProviderSiteStartSiteIsNotBuilt_1", id);
                return new AppResponse(false, "Failed: cannot start since the site is not built");
            }
            if (Is(_state, IsStarted))
            {
                return AppResponse.OK;
            }

            IServiceControl iControl = getIServiceControl();
            if (iControl != null)
            {
                try
                {
                    IResponse result = iControl.Start();
                    AppResponse response = new AppResponse();
                    response.AddResponse(result);
                    Or(IsStarted);
                    return response;
                }
                catch (FaultException<ServerCannotProceedFault> ex)
                {

                    Logger.logFatal(this,
                        Strings.GetString, "WCFServiceProviderSiteCrashedStart_1", ex.Message);
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.logFatal(this,
                        Strings.GetString, "WCFServiceProviderSiteCrashedStart_1", ex.Message);
                    return new AppResponse(false, "service provider crashed on Start: " + ex.Message);
                }
            }
            else
                Or(IsStarted);
            return AppResponse.OK;
        } // Start

        /// <summary>
        /// Unlike BuildModel and Start, exceptions from the control call here,
        /// ServerCannotProceedFault included, are only logged, and the method goes on to close the
        /// hosts.
        /// </summary>
        public IResponse Stop()
        {

            String id = getIdentifier();
            Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteStop_1", id);
            if (!Is(_state, IsLoaded))
            {

                Logger.logFatal(this,
                    Strings.GetString, "WCFServiceProviderStopSiteIsNull_1", id);
                return new AppResponse(false, "Failed: cannot stop since the site is not loaded");
            }
            if (Is(_state, IsStopped))
            {
                return AppResponse.OK;
            }

            IServiceControl iControl = getIServiceControl();
            if (iControl != null)
            {
                try
                {
                    // When the control call returns normally, its response is returned here,
                    // before IsStopped is set and before the hosts below are closed.
                    IResponse result = iControl.Stop();
                    AppResponse response = new AppResponse();
                    response.AddResponse(result);
                    return response;
                }
                catch (Exception ex)
                {

                    Logger.logInfo(Strings.GetString, "AppServerUnloadErrors_1");
                    Logger.getLogger().Debug(ex);
                }
            }
            // Reached when there is no control proxy or its Stop threw.
            Or(IsStopped);
            if (_serviceHost != null)
            {
                foreach (var item in _serviceHost.BaseAddresses)
                {

                    Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteCloseUri_1", item.ToString());
                }
                // Close shuts the host down gracefully. The field is cleared so that a later Stop
                // or Reset does not touch the closed host.
                _serviceHost.Close();
                _serviceHost = null;
            }
            if (_internetServiceHost != null)
            {
                foreach (var item in _internetServiceHost.BaseAddresses)
                {

                    Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteCloseUri_1", item.ToString());
                }
                _internetServiceHost.Close();
                _internetServiceHost = null;
            }
            return AppResponse.OK;
            
        } // Stop

        /// <summary>
        /// Same shape as Stop but without host handling. It requires IsLoaded, skips when
        /// IsUninitialized is set, and sets that flag only when there is no control proxy or the
        /// control call threw.
        /// </summary>
        public IResponse Uninitialize()
        {

            String id = getIdentifier();
            Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteUninitialize_1", id);
            if (!Is(_state, IsLoaded))
            {

                Logger.logFatal(this,
                    Strings.GetString, "WCFServiceProviderStopSiteIsNull_1", id);
                return new AppResponse(false, "Failed: cannot uninitialize because the site is not loaded");
            }
            if (Is(_state, IsUninitialized))
            {
                return AppResponse.OK;
            }

            IServiceControl iControl = getIServiceControl();
            if (iControl != null)
            {
                try
                {
                    IResponse result = iControl.Uninitialize();
                    AppResponse response = new AppResponse();
                    response.AddResponse(result);
                    return response;
                }
                catch (Exception ex)
                {

                    Logger.logInfo(Strings.GetString, "AppServerUnloadErrors_1");
                    Logger.getLogger().Debug(ex);
                }
            }
            Or(IsUninitialized);
            return AppResponse.OK;
        }

        /// <summary>
        /// Reset clears IsConfigDefined as well as IsLoaded, aborts the hosts and drops the proxy
        /// info. After Unload, Load refuses the site until CreateServiceProvider or
        /// CreateServiceProviderXml runs again.
        /// </summary>
        public void Unload()
        {

            Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteStopComplete_1", getIdentifier());
            Is(_state, IsLoaded);
            Reset();
        } // Unload


        //------------------ ISite ---------------------

        /// <summary>
        /// Return StorageSupport interface entry.
        /// </summary>
        /// <returns></returns>
        public string GetConfigObject()
        {
            // Wraps the current site info in a MobileObject and returns its storage string form.
            MobileObject config = new MobileObject(_siteInfo);
            return config.MobileStorage;
        } // GetConfigObject

        public string GetRestAddress()
        {
            // Dereferences _siteInfo directly, so it throws NullReferenceException when no
            // configuration has been read.
            return _siteInfo.RestAddress;
        } // GetRestAddress

        /**
         * Access functions
         **/
        private void Reset()
        {
            // Abort tears the hosts down at once without waiting for calls in progress, unlike the
            // Close that Stop uses. _siteInfo, _path, _baseUrl and _fatalResponse are kept, so the
            // name and description accessors still answer and a stored fatal response still blocks
            // Initialize.
            _state = 0;
            if (_serviceHost != null)
                _serviceHost.Abort();
            if (_internetServiceHost != null)
                _internetServiceHost.Abort();
            _serviceHost = null;
            _internetServiceHost = null;
            _proxyInfos = null;
            _ldapNames = null;
            _serviceClassType = null;
            return;
        }

        /// <summary>
        /// True only when every bit of condition is set. State 0x98 with IsLoaded 0x80 gives 0x98
        /// &amp; 0x80 = 0x80, true, while state 0x18 gives 0, false.
        /// </summary>
        private static bool Is(long state, long condition)
        {
            long mask = state & condition;
            if (mask == condition)
                return true;
            return false;
        }

        /// <summary>
        /// Adds bits and never removes any. Flags are cleared only by assigning _state directly.
        /// </summary>
        private void Or(long condition)
        {
            _state |= condition;
            return;
        }

        public IService GetService()
        {
            return this;
        }


        /// <summary>
        /// Returns a new, empty WCFServiceInfo when no site info is loaded, and the configured one
        /// otherwise.
        /// </summary>
        private WCFServiceInfo GetServiceInfo()
        {
            if (_siteInfo == null)
                return new WCFServiceInfo();
            return _siteInfo.ServiceInfo;
        }

        /// <summary>
        /// since this is supported for IService, can be called before Load
        /// </summary>
        /// <returns></returns>
        public string Name()
        {
            // Falls back to ServiceClassName when DisplayName is null or empty. The error text is
            // returned as an ordinary string, not thrown.
            if (_siteInfo == null)
                return "Error: Config object is null ";
            WCFServiceInfo serviceInfo = GetServiceInfo();
            string displayName = serviceInfo.DisplayName;
            if (String.IsNullOrEmpty(displayName))
                displayName = serviceInfo.ServiceClassName;
            return displayName;
        }

        public string LdapName()
        {
            // Same null guard as Name. The configured LdapName is returned as is, possibly null or
            // empty.
            if (_siteInfo == null)
                return "Error: Config object is null ";
            WCFServiceInfo serviceInfo = GetServiceInfo();
            return serviceInfo.LdapName;
        }


        public string Description()
        {
            if (_siteInfo == null)
                return "Error: Config object is null ";
            WCFServiceInfo serviceInfo = GetServiceInfo();
            return serviceInfo.Description;
        }

        /// <summary>
        /// Splits on commas without trimming, so "alpha, beta" gives "alpha" and " beta". An unset
        /// or empty value yields null rather than an empty array.
        /// </summary>
        public string[] Classifications()
        {
            if (_siteInfo == null)
                return null;
  
            WCFServiceInfo serviceInfo = GetServiceInfo();
            string clasString = serviceInfo.Classifications;
            if (String.IsNullOrEmpty(clasString))
                return null;
            return clasString.Split(',');
        }


 
        /// <summary>
        /// Builds one endpoint description per configured interface from the configuration alone,
        /// so it can answer before Load. It does not read the proxy entries that Load creates.
        /// </summary>
        public System.Collections.ICollection ServiceEndpoints()
        {
            List<IServiceEndpoint> endpoints = new List<IServiceEndpoint>();
            WCFServiceInfo serviceInfo = GetServiceInfo();
            foreach (WCFServiceInterfaceInfo interfaceInfo in serviceInfo.InterfaceInfos)
            {
                WCFServiceEndpoint endpoint = new WCFServiceEndpoint(interfaceInfo.RestAddress,
                    interfaceInfo.ContractName, interfaceInfo.LdapName);
                endpoints.Add(endpoint);
            }
            return endpoints;
        }

        /// <summary>
        /// Never returns null: an unset base URL reads as an empty string.
        /// </summary>
        public String BaseUrl
        {
            get
            {
                if (_baseUrl == null)
                    return "";
                return _baseUrl;
            }

            set
            {
                _baseUrl = value;
            }
        }

        /// <summary>
        /// Load the site assemblies and create the service endpoints
        /// </summary>
        /// <param name="proto">transport protocol for the site</param>
        /// <param name="machine">name of the host</param>
        /// <param name="port">port to be allocated by the host</param>
        /// <param name="VM">first level endpoint path</param>
        /// <param name="restPath">second level endpoint path</param>
        /// <returns></returns>
        public IResponse Load(String proto, String machine, Int32 port, String VM, String restPath)
        {

            Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteLoad");
            // A loaded site returns OK without loading assemblies or creating hosts again.
            if (Is(_state, IsLoaded))
            {
                return AppResponse.OK;
            }

            // The configuration must be defined and not marked invalid. The site-info constructor,
            // CreateServiceProvider and CreateServiceProviderXml set IsConfigDefined.
            if (!Is(_state, IsConfigDefined))
                return new AppResponse(false, "Configuration is undefined");
            if (Is(_state, IsConfigInvalid))
                return new AppResponse(false, "Configuration is invalid : " + _path);

            // Assemblies are registered before endpoints are created because
            // createServiceEndpoints resolves the service class and contract types through the
            // type catalog.
            IResponse response = loadAssemblies();

            if (!response.GetStatus())
                return response;

            // restPath becomes the application-server path segment, and VM the segment used by
            // fixed-address endpoints.
            return createServiceEndpoints(proto, machine, port, VM, restPath);

        } // Load

        /// <summary>
        /// Loads each configured assembly into the default type catalog and registers its contents
        /// in the catalog store. A load failure is logged and the loop moves to the next name
        /// without adding to the returned response. Only registration results are merged into it.
        /// </summary>
        internal IResponse loadAssemblies()
        {
            String[] assemblyNames =  _siteInfo.Assemblies;
            AppResponse appResponse = new AppResponse();
            foreach (String assemblyName in assemblyNames)
            {

                Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteLoadingAssembly_1", assemblyName);
                Assembly assembly = null;

                Response response = TypeCatalog.Default().AddAssemblyFromPath(assemblyName, out assembly);
                if (!response.GetStatus())
                {
                    Logger.logFatal(this,
                        Strings.GetString, "WCFServiceProviderSiteLoadingAssemblyFailed_2", assemblyName, response.GetError());
                } else
                {

                    Logger.logInfo(Strings.GetString, "RegisteringAssembly_2", "WCFServiceProviderSite", assemblyName);

                    Response registerResult = TypeRegistrar.RegisterAssemblyContentsLocally(WCFServiceProviderSite.TypeCatalogStoragePath, assembly);
                    appResponse.AddResponse(registerResult);
                    // A failed registration is tried once more. The second result is logged, while
                    // the response keeps the first.
                    if (!registerResult.GetStatus())
                    {
                        registerResult = TypeRegistrar.RegisterAssemblyContentsLocally(WCFServiceProviderSite.TypeCatalogStoragePath, assembly);
                        
                        Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteCatalogRegister_3",
                            WCFServiceProviderSite.TypeCatalogStoragePath, assembly.FullName, registerResult.GetError());
                    }
                }
            }
            return appResponse;
        } // loadAssemblies

        internal static String[] getBaseStringAddresses(String proto, String machine, Int32 port, String path)
        {
            string addressOnly = proto + "://" + machine + ":" + port;
            if (path.Length != 0)
                addressOnly += "/" + path;
            String[] result = { addressOnly };
            return result;
        } // getBaseStringAddresses

        /// <summary>
        /// Converts each string with the Uri constructor, keeping positions. A malformed string
        /// throws UriFormatException, which createServiceEndpoints does not catch, so it leaves
        /// Load as an exception.
        /// </summary>
        internal static Uri[] getBaseAddresses(String[] baseStringAddresses)
        {
            int index = 0;
            Uri[] result = new Uri[baseStringAddresses.Length];
            foreach (String baseAddress in baseStringAddresses)
            {
                result[index] = new Uri(baseAddress);
                index++;
            }
            return result;
        } // getBaseAddresses

        internal static String getServiceRestAddress(WCFServiceProviderSiteInfo siteInfo)
        {
            return siteInfo.RestAddress;
        } // getServiceRestAddress

        internal static String getContractRestAddress(WCFServiceInterfaceInfo serviceInterfaceInfo)
        {
            return serviceInterfaceInfo.RestAddress;
        } // getContractRestAddress

        /// <summary>
        /// The assembly path that createServiceEndpoints loads as the service implementation. It is
        /// empty when no site info is set.
        /// </summary>
        internal String getServiceAssemblyName()
        {
            if (_siteInfo != null)
                return _siteInfo.ModuleLoadPath;
            return "";
        } // getServiceAssemblyName

        /// <summary>
        /// Empty when no site info is loaded. Otherwise it returns whatever ServiceClassName holds,
        /// which may itself be null or empty.
        /// </summary>
        internal String getServiceProviderClassName()
        {
            if (_siteInfo == null)
                return "";
            WCFServiceInfo serviceInfo = _siteInfo.ServiceInfo;
            return serviceInfo.ServiceClassName;
        } // getServiceProviderClassName

        internal String getServiceProviderClassLdapName()
        {
            if (_siteInfo == null)
                return "";
            WCFServiceInfo serviceInfo = _siteInfo.ServiceInfo;
            return serviceInfo.LdapName;
        } // getServiceProviderClassLdapName

        /// <summary>
        /// Loads the assembly into the default type catalog and, on success, returns a description
        /// built from the same name. Null means the load failed and has already been logged.
        /// </summary>
        internal AssemblyDescription getServiceAssembly(string serviceAssemblyName)
        {
            AssemblyDescription result = new AssemblyDescription(serviceAssemblyName);

            Response assemblyLoadResponse = TypeCatalog.Default().AddAssemblyFromPath(serviceAssemblyName);
            if (!assemblyLoadResponse.GetStatus())
            {

                Logger.logFatal(this,
                    Strings.GetString, "AppServerCannotLoad_1", assemblyLoadResponse.GetError());
                return null;
            }

            return result;
        } // getServiceAssembly

        /// <summary>
        /// Resolves through the default catalog, so the name must match a type made available by
        /// the assembly loads above. Callers treat null as not found.
        /// </summary>
        internal static Type getServiceClassType(string serviceClassName)
        {
            return TypeCatalog.Default().GetObjectType(serviceClassName);
        } // getServiceClassType

        internal static Type getContractType(string contractName)
        {
            return TypeCatalog.Default().GetObjectType(contractName);
        } // getContractType

        internal static string getServiceEndpointUrl(string protocol, string machineName, int port, 
            string appServerRestPath, string siteRestPath, string contractRest)
        {
            string url = protocol;

            url += "://";
            url += machineName;

            url += ":";
            url += port;

            if (appServerRestPath.Length != 0)
                url += "/" + appServerRestPath;
            if (siteRestPath.Length != 0)
                url += "/" + siteRestPath;
            if (contractRest.Length != 0)
                url += "/" + contractRest;

            return url;
        } // getServiceEndpointUrl

        /// <summary>
        /// Shared failure exit of createServiceEndpoints. It clears _serviceHost on this instance
        /// and returns a failure carrying the message, or a fixed message when site is null.
        /// </summary>
        internal AppResponse localFatal(WCFServiceProviderSite site, string message)
        {
            if (site == null)
                return new AppResponse(false, "WCFServiceProviderSite: site is null");
            _serviceHost = null;
            if (site.FatalResponse != null)
                site.FatalResponse = new AppResponse(false, "WCFServiceProviderSite: " + message);
            return new AppResponse(false, message);
        } // localFatal

        /// <summary>
        /// Registers the contract type in the default catalog under its assembly-qualified name,
        /// then records a proxy entry for the endpoint with that name as mapping key.
        /// SimpleInterfaceName gets the namespace-qualified contract name, which getContractNames
        /// later hands to Initialize. The list is created on first use and grows by one entry per
        /// call, with no duplicate check.
        /// </summary>
        internal ConfigReference addProxyInfo(string protocol, string serviceAddress, Type serviceEndpointContract,
            string defaultProviderName, string logicalProviderName, string ldapName, string displayName, string description)
        {

            String mappingKey = serviceEndpointContract.AssemblyQualifiedName;

            // since the client side is likely to ask for the new interface, need to make it available
            TypeCatalog.Default().Add(mappingKey, serviceEndpointContract);
            
            ConfigReference proxyInfo = new ConfigReference(
                null, null,
                serviceAddress, null,
                mappingKey, null);
            proxyInfo.LdapName = ldapName;

            if (_proxyInfos == null)
                _proxyInfos = new List<ConfigReference>();
            proxyInfo.TransportType = protocol;
            proxyInfo.DefaultProviderName = defaultProviderName;
            proxyInfo.LogicalProviderName = logicalProviderName;
            proxyInfo.SimpleInterfaceName = serviceEndpointContract.FullName;
            proxyInfo.DisplayName = displayName;
            proxyInfo.Description = description;
            _proxyInfos.Add(proxyInfo);

            return proxyInfo;
        } // addProxyInfo

        /// <summary>
        /// Creates a host endpoint for every interface in the site configuration and records a
        /// proxy entry and LDAP name for each, then opens the host and any internet host. Any
        /// missing or over-long name, unresolved type or host setup failure returns through
        /// localFatal before IsLoaded is set, so the site stays unloaded.
        /// </summary>
        internal AppResponse createServiceEndpoints(string proto, string machine, int port, string VM, string appServerRestPath)
        {
            // Two base address sets are built. The application-server set under appServerRestPath
            // serves ordinary endpoints, and the internet set under VM serves fixed-address
            // endpoints.
            string[] baseAddresses = getBaseStringAddresses(proto, machine, port, appServerRestPath);
            Uri[] uriBaseAddresses = getBaseAddresses(baseAddresses);

            Logger.logInfo(Strings.GetString,
                "WCFServiceProviderSiteCreateEndpoints");

            string[] internetBaseAddresses = getBaseStringAddresses(proto, machine, port, VM);
            Uri[] uriInternetBaseAddresses = getBaseAddresses(internetBaseAddresses);

            int endpoints = 0;
            WCFServiceInfo serviceInfo = _siteInfo.ServiceInfo;
            List<string> URLList = new List<string>();
            // The loop body runs exactly once, with attempt 0. The attempt value is passed to
            // SetupHost, and an open failure is fatal.
            for (int attempt = 0; attempt < 1; attempt++)
            {

                // Holds the host from the most recent SetupHost call, which is the one opened
                // after the loop.
                ServiceHost host = null;
                // a sit always provides access to the control contract        
                ContractDescription serviceControlDescription = ContractDescription.GetContract(typeof(Oblafen.Platform.Core.Server.Interfaces.IServiceControl));

                foreach (WCFServiceInterfaceInfo serviceInterfaceInfo in serviceInfo.InterfaceInfos)
                {
                    endpoints++;

                    String transport = proto;
                    String siteRestPath = getServiceRestAddress(_siteInfo);
                    String contractRest = getContractRestAddress(serviceInterfaceInfo);
                    string defaultProviderName = serviceInterfaceInfo.DefaultProviderName;
                    string logicalProviderName = serviceInterfaceInfo.LogicalProviderName;
                    // Only the exact lower-case text "true" enables a fixed address, because
                    // string Equals is case-sensitive.
                    bool useFixedAddress = (serviceInterfaceInfo.UseFixedAddress.Equals("true"));
                    Uri[] baseAddress = uriBaseAddresses;
                    string serviceEndpointPath;
                    if (!useFixedAddress)
                        serviceEndpointPath = getServiceEndpointUrl(transport, machine,
                            port, appServerRestPath, siteRestPath, contractRest);
                    else
                    {
                        serviceEndpointPath = getServiceEndpointUrl(transport, machine,
                            port, VM, string.Empty, contractRest);
                        baseAddress = uriInternetBaseAddresses;
                    }

                    Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteEndpointUrl_1",
                        serviceEndpointPath);
                    // The service assembly and class checks repeat for every interface with the
                    // same values, so they fail on the first iteration or not at all.
                    String serviceAssemblyName = getServiceAssemblyName();
                    if (String.IsNullOrEmpty(serviceAssemblyName))
                    {

                        Logger.logFatal(this,
                            Strings.GetString, "WCFServiceProviderSiteNoServiceAssembly");
                        return localFatal(this, "no service assembly name");
                    }


                    Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteServiceAssembly_1", serviceAssemblyName);


                    // hot load the service assembly
                    AssemblyDescription serviceAssembly = getServiceAssembly(serviceAssemblyName);
                    if (serviceAssembly == null)
                    {
                        return localFatal(this,
                            "cannot load assembly " + serviceAssemblyName);
                    }

                    String serviceClassName = getServiceProviderClassName();
                    if (String.IsNullOrEmpty(serviceClassName))
                    {

                        Logger.logFatal(this,
                            Strings.GetString, "WCFServiceProviderSiteNoServiceClassName");
                        return localFatal(this, "no service class name");
                    }
                    string serviceLdapName = getServiceProviderClassLdapName();
                    // Names over 64 characters are accepted only with an LdapName, which must
                    // itself be at most 64 characters. A 70-character class name with no LdapName
                    // fails, while the same name with LdapName "CalcSvc" passes.
                    if ( (serviceClassName.Length > 64 ) && (String.IsNullOrEmpty(serviceLdapName))  )
                    {
                        AppResponse appServerResponse =
                            new AppResponse(false, "Service Class Name is " + serviceClassName + " of length " + serviceClassName.Length 
                                + " - maximum allowed is " + 64 
                                + "\r\ndefine an LdapName in the info file for service class name of max length " + 64 + "");

                        Logger.logFatal(this,
                            Strings.GetString, "WCFServiceProviderServiceName_1", appServerResponse.GetError());

                        return localFatal(this, appServerResponse.GetError());
                    }
                    if ( (!String.IsNullOrEmpty(serviceLdapName) ) && serviceLdapName.Length > 64)
                    {
                        String error = "Service Class has ldap name " + serviceLdapName + " that exceeds " + 64 + " characters";
                        Logger.logFatal(this,
                            Strings.GetString, "WCFServiceProviderLdapName_1", error);

                        return localFatal(this, error);
                    }


                    Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteServiceClassName_1", serviceClassName);
                    _serviceClassType = getServiceClassType(serviceClassName);

                    if (_serviceClassType == null)
                    {

                        Logger.logFatal(this,
                            Strings.GetString, "WCFServiceProviderSiteCannotResolveType_1", serviceClassName);
                        return localFatal(this, "Cannot resolve serviceClassName " + serviceClassName);
                    }

                    Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteResolveServiceType_1", serviceClassName);

                    string contractName = serviceInterfaceInfo.ContractName;

                    if (String.IsNullOrEmpty(contractName))
                    {

                        Logger.logFatal(this,
                            Strings.GetString, "WCFServiceProviderSiteNoInterfaceContract");
                        return localFatal(this, "no interface contract");
                    }
                    string contractLdapName = serviceInterfaceInfo.LdapName;

                    // The same 64-character rule applies to each contract name and its LdapName.
                    if ((contractName.Length > 64 ) && (String.IsNullOrEmpty(contractLdapName)) )
                    {
                        AppResponse appServerResponse =
                            new AppResponse(false, "Service Contract Name is " + contractName + " of length " + contractName.Length
                                + " - maximum allowed is " + 64
                                + "\r\ndefine an LdapName in the info file for service contract name of max length " + 64 + "");

                        Logger.logFatal(this,
                            Strings.GetString, "WCFServiceProviderServiceContractName_1", appServerResponse.GetError());

                        return localFatal(this, appServerResponse.GetError());
                    }
                    if ((!String.IsNullOrEmpty(contractLdapName)) && contractLdapName.Length > 64)
                    {
                        String error = "Service Contract has ldap name " + contractLdapName + " that exceeds " + 64 + " characters";
                        Logger.logFatal(this,
                            Strings.GetString, "WCFServiceProviderLdapName_1", error);

                        return localFatal(this, error);
                    }
                    // Without an LdapName the contract name itself is recorded as the LDAP name,
                    // and the check above has kept it to at most 64 characters.
                    if (String.IsNullOrEmpty(contractLdapName))
                        contractLdapName = contractName;
                    Type contractType = getContractType(contractName);
                    if (contractType == null)
                    {
                        Logger.logFatal(this,
                            Strings.GetString, "WCFServiceProviderSiteCannotResolveContractType_1", contractName);
                        return localFatal(this, "failed to get contract for " + contractName);
                    }

                    Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteResolveInterfaceType_1", contractName);

                    ContractDescription contractDescription;
                    // The IServiceControl contract reuses the description built once before the
                    // loop.
                    if (contractType.Equals(typeof(IServiceControl)))
                    {
                        contractDescription = serviceControlDescription;
                    }
                    else
                        contractDescription = ContractDescription.GetContract(contractType);

                    // Same case-sensitive "true" test as UseFixedAddress. The flag and the loop's
                    // attempt number are passed on to WCFSiteHost.SetupHost.
                    bool enableOnInternet = serviceInterfaceInfo.EnableOnInternet.Equals("true");
                    host = WCFSiteHost.SetupHost(this, _serviceClassType, contractDescription, baseAddress, serviceEndpointPath,
                        transport, attempt, enableOnInternet);

                    if (host == null)
                    {

                        Logger.logFatal(this,
                            Strings.GetString, "WCFServiceProviderSiteCannotCreateHost_1", serviceClassName);
                        // A fatal response already recorded carries the more specific error, so
                        // its text is used.
                        if (_fatalResponse != null)
                        {
                            return localFatal(this, _fatalResponse.GetError());
                        }
                        return localFatal(this,
                            "failed to create service host for " + _serviceClassType);
                    }
                    URLList.Add(serviceEndpointPath);
                    // Proxy entries are recorded only on attempt 0. Since the loop runs once,
                    // every interface that got a host also gets a proxy entry.
                    if (attempt == 0)
                    {
                        try
                        {
                            ConfigReference proxyInfo = addProxyInfo(transport, serviceEndpointPath,
                                contractType, defaultProviderName, logicalProviderName, contractLdapName,
                                serviceInterfaceInfo.DisplayName, serviceInterfaceInfo.Description);
                            // Recording a proxy entry also records its contract LDAP name, which
                            // keeps _ldapNames aligned with _proxyInfos.
                            if (proxyInfo != null)
                            {
                                if (_ldapNames == null)
                                    _ldapNames = new List<string>();
                                _ldapNames.Add(contractLdapName);
                            }

                            if (proxyInfo != null)
                            {

                                Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteAddedProxyInfo_2",
                                    serviceEndpointPath, contractName);
                            }
                            else
                            {

                                Logger.logFatal(this,
                                    Strings.GetString, "WCFServiceProviderSiteCannotAddProxyInfo_2", serviceEndpointPath,
                                    contractName);
                                return localFatal(this,
                                    "failed to create proxy innfo object for " + contractName);
                            }
                        }
                        catch (Exception ex)
                        {

                            Logger.logFatal(this,
                                Strings.GetString, "WCFServiceProviderSiteCannotAddProxyInfo_3", serviceEndpointPath,
                                contractName, ex.Message);
                            return localFatal(this,
                                "failed to create proxy innfo object for " + contractName);
                        }

                    }

                    Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteResolveInterfaceType_1", contractName);
                }//foreach contract
             
                // Reached only after all interfaces were processed, so a configuration listing
                // none fails here.
                if (endpoints == 0)
                {

                    Logger.logFatal(this,
                        Strings.GetString, "WCFServiceProviderSiteNoEndpoints");
                    return localFatal(this, "no service endpoints specified ");
                }
                if (host == null)
                {

                    Logger.logFatal(this,
                        Strings.GetString, "WCFServiceProviderSiteServiceHostIsNull");
                }
                try
                {
                    // Opens only the host returned by the last SetupHost call, then the internet
                    // host if one was created through CreateInternetHost or the InternetHost
                    // property.
                    if (host != null)
                    {
                        host.Open();
                    }

                    // We will have an internet facing service if we got here...
                    if (_internetServiceHost != null)
                    {
                        _internetServiceHost.Open();
                    }
                }
                catch (Exception ex)
                {
                    // On any open failure the main host is aborted and its field cleared. IsLoaded
                    // stays clear, so BuildModel, Start, Stop and Uninitialize keep refusing the
                    // site.
                    if (host != null)
                        host.Abort();
                    _serviceHost = null;

                    Logger.logFatal(this,
                        Strings.GetString, "WCFServiceProviderSiteOpenHostFailed_1", ex.Message);
                    return localFatal(this,
                        "service host open create failed " + ex.Message);
                }
                break;
            } // for attempt
            Logger.logInfo(Strings.GetString, "WCFProviderSiteOpenHostSucceeded");
            // IsLoaded is set only here, after both opens succeeded.
            Or(IsLoaded);
            return AppResponse.OK;
        }// createServiceEndpoints

        static internal String getMexAddress(String serviceEndpointUrl)
        {
            return serviceEndpointUrl + "/" + "mex";
        } // getMexAddress


        /// <summary>
        /// Wraps the standard mex TCP binding in a CustomBinding so that its TCP transport element
        /// can be edited. On attempt 0 port sharing is turned on, which lets the metadata endpoint
        /// share a TCP port with other services through the Net.TCP port sharing service.
        /// </summary>
        static internal Binding getMetaDataExchangeBinding(int attempt)
        {
            Binding result = MetadataExchangeBindings.CreateMexTcpBinding();
            CustomBinding customBinding = new CustomBinding(result);
            if (attempt == 0)
                customBinding.Elements.Find<TcpTransportBindingElement>().PortSharingEnabled = true;
            return customBinding;
        } // getMetaDataExchangeBinding

        /// <summary>
        /// Finds the metadata behavior of the service host, adding one if none is present
        /// </summary>
        /// <param name="serviceHost">service host to use</param>
        /// <returns>behavior found</returns>
        static internal ServiceMetadataBehavior getMetaDataBehavior(ServiceHost serviceHost)
        {
            ServiceMetadataBehavior serviceMetadataBehavior = serviceHost.Description.
                Behaviors.Find<ServiceMetadataBehavior>();
            if (serviceMetadataBehavior == null)
            {
                serviceMetadataBehavior = new ServiceMetadataBehavior();
                serviceHost.Description.Behaviors.Add(serviceMetadataBehavior);
            }
            return serviceMetadataBehavior;
        } // getMetaDataBehavior

        /// <summary>
        /// Copies the site info attributes into a new list and appends a gefPK attribute holding
        /// the Guid of this instance. With no site info the list is empty and has no gefPK item.
        /// </summary>
        public IXmlItemList GetAttributes()
        {
            if (_siteInfo == null)
                return new XmlItemList();
            IXmlItemList localList = _siteInfo.GetAttributes();
            XmlItemList result = new XmlItemList(localList);
            Guid guid = GetGuid();
            IXmlItem guidItem = StandardAttrs.CreateStandardAttribute("gefPK", guid.ToString());
            result.Add(guidItem);
            return result;
        }

        /// <summary>
        /// Delegates validation to the site info, and fails when there is none.
        /// </summary>
        public IResponse Validate()
        {
            if (_siteInfo == null)
                return new AppResponse(false, "no site info object");
            return _siteInfo.Validate();
        }

        /// <summary>
        /// Called AFTER load to retrieve the proxy info created
        /// </summary>
        /// <returns></returns>
        public MobileObjectData[] GetEndpoints()
        {
            // Returns an empty array, not null, when Load has created no endpoint. Each proxy
            // entry is converted to its MobileObjectData form in list order.
            if (_proxyInfos == null)
                return new MobileObjectData[0];
            List<MobileObjectData> result = new List<MobileObjectData>();
       
            foreach (ConfigReference proxyInfo in _proxyInfos)
            {
                MobileObject data = new MobileObject(proxyInfo);
                result.Add(data.ObjectData);
            }
            return result.ToArray();
        } // GetEndpoints

       /// <summary>
       /// Direct access to the main host field that Stop, Reset and createServiceEndpoints also
       /// use. Setting it replaces the reference without closing the old host.
       /// </summary>
       internal ServiceHost Host
        {
            get
            {
                return _serviceHost;
            }
            set
            {
                _serviceHost = value;
            }
        } // Host
       /// <summary>
       /// The same direct access for the internet host, which createServiceEndpoints opens after
       /// the main host.
       /// </summary>
       internal ServiceHost InternetHost
       {
           get
           {
               return _internetServiceHost;
           }
           set
           {
               _internetServiceHost = value;
           }
       } // InternetHost

        /// <summary>
        /// Creates the internet host only when none exists or the old one is Closed or Faulted. A
        /// usable existing host is returned as is, and the given base addresses are not applied to
        /// it. When the main host runs a singleton instance, the new host wraps that same object so
        /// both hosts serve one instance; otherwise it is built from the type.
        /// </summary>
        internal ServiceHost CreateInternetHost(Type type, params Uri[] baseAddresses)
       {
           if (_internetServiceHost == null || _internetServiceHost.State == CommunicationState.Closed ||
               _internetServiceHost.State == CommunicationState.Faulted)
           {
               if (_serviceHost != null && _serviceHost.SingletonInstance != null)
                   _internetServiceHost =
                       new InetServiceHost(_serviceHost.SingletonInstance, baseAddresses);
               else
                    _internetServiceHost = new InetServiceHost(type, baseAddresses);
           }
           return _internetServiceHost;
       }

        /// <summary>
        /// Any non-null value makes IsFatal true and is returned by Initialize from then on. Reset
        /// does not clear it.
        /// </summary>
        internal AppResponse FatalResponse
        {
            get
            {
                return _fatalResponse;
            }
            set
            {
                _fatalResponse = value;
            }
        } // FatalResponse

        /// <summary>
        /// Returns a copy in endpoint order, which is empty before Load or after Reset.
        /// </summary>
        public String[] GetLdapNames() {
            if (_ldapNames != null)
                return _ldapNames.ToArray();
            return new String[0];
        }

    } // WCFServiceProviderSite

} // Oblafen.Platform.Core.Server.Sites
