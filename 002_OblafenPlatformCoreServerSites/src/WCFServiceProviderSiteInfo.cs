/*
 * Describes how a service provider site is loaded: its assembly list or older single module load
 * path, the service info, the startup path and the REST address. Problems found while filling it
 * in are kept as one fatal response. Only the first failure is stored, and Validate returns it, or
 * AppResponse.OK if nothing failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using Oblafen.Platform.Core.Server.ServerTypes;


namespace Oblafen.Platform.Core.Server.Sites
{
    using DOR;
    using OblafenSystem.Loader;
    using OblafenSystem.Types;
    using OblafenSystem;
    using OblafenSystem.XmlItems;

    [Serializable()]
    public class WCFServiceProviderSiteInfo : MarshalByRefObject, IPublicInfo
    {
        string _restAddress;
        string _moduleLoadPath;
        WCFServiceInfo _serviceInfo;
        AssemblyList _assemblies;
        string _startupPath;

        /// <summary>
        /// Null means no error so far; once set, it is never replaced.
        /// </summary>
        AppResponse _response;


        public WCFServiceProviderSiteInfo()
        {
        }

        /// <summary>
        /// Constructor for the obsolete protocol in which Assembly information was specified in the 
        /// service provider info. Note: this is the obsolete constructor.
        /// </summary>
        public WCFServiceProviderSiteInfo(string moduleLoadPath)
        {
            _moduleLoadPath = moduleLoadPath;
        }

        /// <summary>
        /// Obsolete: use ServiceInfo.
        /// 
        /// Service URL for http/https. Empty string if communication is selected
        /// as tcp/ipc.
        /// </summary>
        public string RestAddress
        {
            get 
            {
                if (_restAddress == null)
                {
                    return "";
                }
                return _restAddress; 
            }
            set { _restAddress = value; }
        }

        /// <summary>
        /// This is read-only and delegates to the service info, giving "" when no info is set.
        /// </summary>
        public string LdapName
        {
            get
            {
                if (_serviceInfo != null)
                {
                    return _serviceInfo.LdapName;
                }
                return "";                    
            }
        }
        /// <summary>
        /// Obsolete: use Assemblies.
        /// 
        /// Assembly that is loaded.
        /// </summary>
        public string ModuleLoadPath
        {
            get
            {
                // Reading an unset load path records the fatal "no load path" as a side effect.
                // GetAttributes and ToString read the field directly to avoid that.
                if (_moduleLoadPath == null)
                {
                    addFatal("no load path");
                    return "";
                }
                return _moduleLoadPath;
            }
            set { _moduleLoadPath = value; }
        }

        /// <summary>
        /// Info about the service.
        /// </summary>
        public WCFServiceInfo ServiceInfo
        {
            get
            {
                // The empty info returned here is not stored, so changes made to it are lost.
                if (_serviceInfo == null)
                {
                    return new WCFServiceInfo();
                }
                return _serviceInfo;
            }
            set { _serviceInfo = value; }
        }

        /// <summary>
        /// Add an assembly to the assemblies.
        /// </summary>
        public Response AddAssembly(string assemblyName)
        {
            // The result is returned to the caller and not recorded as fatal, unlike failures in
            // the Assemblies setter.
            if (_assemblies == null)
            {
                _assemblies = new AssemblyList();
            }
            return _assemblies.AddAssembly(assemblyName);
        }

        /// <summary>
        /// Assemblies that have to be loaded.
        /// </summary>
        public string[] Assemblies
        {
            get 
            {
                if (_assemblies == null)
                {
                    _assemblies = new AssemblyList();
                }
                return _assemblies.ToArray();
            }
            set 
            {
                // The setter replaces the whole list. Each failed add goes to addFatal, so only
                // the first failing assembly is reported. A null array throws in the foreach.
                _assemblies = new AssemblyList();
                foreach (string assemblyName in value)
                {
                    var ir = _assemblies.AddAssembly(assemblyName);
                    if (!ir.GetStatus())
                    {
                        addFatal(ir);
                    }
                }
            }
        }

        public string StartupPath
        {
            get 
            {
                if (_startupPath == null)
                {
                    return "";
                }
                return _startupPath; 
            }
            set { _startupPath = value; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\r\nWCFServiceProviderSiteInfo: ");
            if (_moduleLoadPath != null)
            {
                sb.Append("\r\n_moduleLoadPath: " + _moduleLoadPath);
            }
            if (_serviceInfo != null)
            {
                sb.Append("\r\n_serviceInfo: " + _serviceInfo.ToString());
            }
            if (_startupPath != null)
            {
                sb.Append("\r\n_startupPath: " + _startupPath);
            }
            return sb.ToString();
        }

        public IXmlItemList GetAttributes()
        {
            var xList = new XmlItemList();
            
            // CN falls back to the raw module path, which can still be null here.
            var ldapName = LdapName;
            if (ldapName.Length == 0)
            {
                ldapName = _moduleLoadPath;
            }
            IXmlItem pair = StandardAttrs.CreateStandardAttribute("CN", ldapName);
            xList.Add(pair);
            pair = StandardAttrs.CreateStandardAttribute("displayName", _moduleLoadPath);
            xList.Add(pair);
            return xList;
        }

        internal void addFatal(Response ir)
        {
            // Successful responses and any failure after the first are ignored, so the stored
            // response wraps exactly one failure.
            if (ir.GetStatus())
            {
                return;
            }
            if (_response!= null)
            {
                return;
            }
            _response = new AppResponse();
            _response.AddResponse(ir);
        }

        internal void addFatal(string error)
        {
            if (_response != null)
            {
                return;
            }
            _response = new AppResponse(false, error);
        }

        /// <summary>
        /// The result reflects only what addFatal recorded; it does not recheck the assemblies or
        /// the service info.
        /// </summary>
        public Oblafen.Platform.Core.OblafenSystem.IResponse Validate()
        {
            if (_response != null)
            {
                return _response;
            }
            return AppResponse.OK;
        }

    }

}
