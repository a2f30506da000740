/*
 * Describes a WCF service and its contract interfaces as serializable, by-reference objects. Their
 * string properties return "" (or "false" for the two flag-like ones) when unset. A WCFServiceInfo
 * keeps a list of WCFServiceInterfaceInfo items, filled either through the InterfaceInfos setter
 * or through the Add methods. Each class builds CN and displayName attributes, using the LDAP name
 * when set and otherwise falling back to the class or contract name. WCFServiceInfo.Validate
 * checks the name that would become CN against a 64-character limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Oblafen.Platform.Core.Server.ServerTypes;

namespace Oblafen.Platform.Core.Server.Sites
{
    using OblafenSystem;
    using OblafenSystem.XmlItems;
    using DOR;
    using OblafenSystem.Types;

    [Serializable()]
    public class WCFServiceInfo : MarshalByRefObject, IPublicInfo
    {
        string _serviceClassName;
        string _ldapName;
        string _displayName;
        string _description;
        string _classifications;
        /// <summary>
        /// Stays null until the first add or set; the getter turns null into an empty array.
        /// </summary>
        List<WCFServiceInterfaceInfo> _interfaceInfos;

        public WCFServiceInfo()
        {
        }

        public WCFServiceInfo(string serviceClassName)
        {
            _serviceClassName = serviceClassName;
        }

        public string ServiceClassName
        {
            get 
            {
                if (_serviceClassName == null)
                {
                    return "";
                }
                return _serviceClassName; 
            }
            set { _serviceClassName = value; }
        }

        public string LdapName
        {
            get 
            {
                if (_ldapName == null)
                {
                    return "";
                }
                return _ldapName; 
            }
            set { _ldapName = value; }
        }

        public string DisplayName
        {
            get 
            {
                if (_displayName == null)
                {
                    return "";
                }
                return _displayName; 
            }
            set { _displayName = value; }
        }

        public string Description
        {
            get 
            {
                if (_description == null)
                {
                    return "";
                }
                return _description;
            }
            set { _description = value; }
        }

        public string Classifications
        {
            get 
            {
                if (_classifications == null)
                {
                    return "";
                }
                return _classifications; 
            }
            set { _classifications = value; }
        }


        public WCFServiceInterfaceInfo[] InterfaceInfos
        {
            get 
            {
                if (_interfaceInfos == null)
                {
                    return new WCFServiceInterfaceInfo[0];
                }
                // The getter returns a fresh array, so replacing its slots does not change the
                // stored list, though the items themselves are shared.
                WCFServiceInterfaceInfo[] results = new WCFServiceInterfaceInfo[_interfaceInfos.Count];
                int ix = 0;
                foreach (WCFServiceInterfaceInfo item in _interfaceInfos)
                {
                    results[ix] = item;
                    ix++;
                }
                return results;
            }
            set 
            {
                // Assigning replaces any earlier list; a null array throws in the foreach.
                _interfaceInfos = new List<WCFServiceInterfaceInfo>();
                foreach (WCFServiceInterfaceInfo item in value)
                {
                    _interfaceInfos.Add(item);
                }
            }
        }

        public void AddServiceInterfaceInfo(string interfaceName, string restAddress)
        {
            // The constructor stores both values as given, without the trimming the property
            // setters apply.
            WCFServiceInterfaceInfo info = new WCFServiceInterfaceInfo(interfaceName, restAddress);
            addInterface(info);
        }

        public void AddServerInterfaceInfo(WCFServiceInterfaceInfo interfaceInfo)
        {
            addInterface(interfaceInfo);
        }

        internal void addInterface(WCFServiceInterfaceInfo interfaceInfo)
        {
            // Created lazily; duplicates are not checked, so adding the same contract twice keeps
            // both.
            if (_interfaceInfos == null)
            {
                _interfaceInfos = new List<WCFServiceInterfaceInfo>();
            }
            _interfaceInfos.Add(interfaceInfo);
        }

        /// <summary>
        /// Only fields that were set are printed, each on its own CRLF-prefixed line, followed by
        /// each interface's own ToString.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\r\nWCFServiceInfo:");
            if (_serviceClassName != null)
            {
                sb.Append("\r\n_serviceClassName: " + _serviceClassName);
            }
            if (_interfaceInfos != null)
            {
                sb.Append("\r\n_interfaceInfos: ");
                foreach (var item in _interfaceInfos)
                {
                    sb.Append(item.ToString());
                }
            }
            return sb.ToString();
        }

        public IXmlItemList GetAttributes()
        {
            var xList = new XmlItemList();

            // CN prefers LdapName and displayName prefers DisplayName, both falling back to
            // ServiceClassName. For example, LdapName "" and ServiceClassName "OrderService" give
            // CN "OrderService".
            var classname = LdapName;
            if (classname.Length == 0)
            {
                classname = ServiceClassName;
            }
            var dispName = DisplayName;
            if (dispName.Length == 0)
            {
                dispName = ServiceClassName;
            }
            IXmlItem pair = StandardAttrs.CreateStandardAttribute("CN", classname);
            xList.Add(pair);
            pair = StandardAttrs.CreateStandardAttribute("displayName", dispName);
            xList.Add(pair);
            return xList;
        }

        public IResponse Validate()
        {
            var response = new AppResponse();

            // A missing class name stops the checks at once with a single failure, because the
            // length tests below would have nothing to measure.
            if (string.IsNullOrEmpty(_serviceClassName))
            {
                var ir = new AppResponse(false, "WCFServiceInfo: ServiceClassName is null or empty");
                response.AddResponse(ir);
                return response;
            }

            // A class name over 64 characters is only an error when no LdapName is set. A
            // 70-character class name with a 20-character LdapName passes, since CN then uses the
            // LdapName. An LdapName over 64 adds its own failure, so up to two failures can be
            // collected.
            const int length = 64;
            if (_serviceClassName.Length > length && _ldapName == null)
            {
                var ir = new AppResponse(false, "Service Class Name is "
                                            + _serviceClassName.Length
                                            + " - maximum allowed is " + length
                                            + "\r\ndefine an LdapName in the info file of max length "
                                            + length);
                response.AddResponse(ir);
            }
            if (_ldapName != null && _ldapName.Length > length)
            {
                var ir = new AppResponse(false, "Ldap Name is "
                                            + _ldapName.Length
                                            + " - maximum allowed is " + length);
                response.AddResponse(ir);
            }
            return response;
        }
    }


    /// <summary>
    /// Holds one contract endpoint of a service: its contract, REST address, provider names and the
    /// EnableOnInternet and UseFixedAddress flags, all kept as strings.
    /// </summary>
    [Serializable()]
    public class WCFServiceInterfaceInfo : MarshalByRefObject, IPublicInfo
    {
        string _contractName;
        string _restAddress;
        string _ldapName;
        string _defaultProviderName;
        string _logicalProviderName;
        string _displayName;
        string _description;
        string _enableOnInternet;
        string _useFixedAddress;

        public string ContractName
        {
            get 
            {
                if (_contractName == null)
                {
                    return "";
                }
                return _contractName; 
            }
            // ContractName, RestAddress, the provider names and both flags are trimmed on set, so
            // assigning null to them throws. LdapName, DisplayName and Description are stored as
            // given.
            set { _contractName = value.Trim(); }
        }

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
            set { _restAddress = value.Trim(); }
        }

        public string LdapName
        {
            get 
            {
                if (_ldapName == null)
                {
                    return "";
                }
                return _ldapName; 
            }
            set { _ldapName = value; }
        }

        public string DefaultProviderName
        {
            get 
            {
                if (_defaultProviderName == null)
                {
                    return "";
                }
                return _defaultProviderName; 
            }
            set { _defaultProviderName = value.Trim(); }
        }


        public string LogicalProviderName
        {
            get 
            {
                if (_logicalProviderName == null)
                {
                    return "";
                }
                return _logicalProviderName; 
            }
            set { _logicalProviderName = value.Trim(); }
        }

        public string EnableOnInternet
        {
            get
            {
                if (_enableOnInternet == null)
                {
                    // When unset this reads as the text "false", not as an empty string; callers
                    // receive a string, not a bool.
                    return "false";
                }
                return _enableOnInternet;
            }
            set { _enableOnInternet = value.Trim(); }
        }

        public string UseFixedAddress
        {
            get
            {
                if (_useFixedAddress == null)
                {
                    return "false";
                }
                return _useFixedAddress;
            }
            set { _useFixedAddress = value.Trim(); }
        }

        public string DisplayName
        {
            get 
            {
                if (_displayName == null)
                {
                    return "";
                }
                return _displayName; 
            }
            set { _displayName = value; }
        }

        public string Description
        {
            get 
            {
                if (_description == null)
                {
                    return "";
                }
                return _description; 
            }
            set { _description = value; }
        }
        
        #region Constructor

        public WCFServiceInterfaceInfo()
        {
        }

        public WCFServiceInterfaceInfo(string contractName, string restAddress)
        {
            _contractName = contractName;
            _restAddress = restAddress;
        }

        #endregion

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\r\nWCFServiceInterfaceInfo:");
            if (_contractName != null)
            {
                sb.Append("\r\n_contractName: " + _contractName);
            }
            if (_restAddress != null)
            {
                sb.Append("\r\n_restAddress: " + _restAddress);
            }
            // The default provider is printed only when it is non-empty, unlike the other two
            // fields, which are printed whenever they are non-null.
            if (_defaultProviderName != null && _defaultProviderName.Length > 0)
            {
                sb.Append("\r\n_defaultProviderName: " + _defaultProviderName);
            }
            return sb.ToString();
        }

        public IXmlItemList GetAttributes()
        {
            var xList = new XmlItemList();

            // CN uses LdapName when set, otherwise ContractName; displayName is always the
            // contract name.
            var classname = LdapName;
            if (classname.Length == 0)
            {
                classname = ContractName;
            }
            IXmlItem pair = StandardAttrs.CreateStandardAttribute("CN", classname);
            xList.Add(pair);
            pair = StandardAttrs.CreateStandardAttribute("displayName", ContractName);
            xList.Add(pair);
            pair = StandardAttrs.CreateCustomAttribute("RestAddress", RestAddress);
            xList.Add(pair);
            // The DefaultProvider attribute is left out entirely when empty, so readers must treat
            // its absence as "none".
            if (DefaultProviderName.Length > 0)
            {
                pair = StandardAttrs.CreateCustomAttribute("DefaultProvider", DefaultProviderName);
                xList.Add(pair);
            }
            return xList;
        }
    }
}
