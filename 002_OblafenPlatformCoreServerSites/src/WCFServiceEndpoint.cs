/*
 * Holds an endpoint's REST address, contract name and LDAP name, and turns them into CN,
 * displayName and RestAddress attributes. Each getter returns an empty string for an unset value,
 * so the parameterless constructor gives an endpoint whose values are all empty.
 */
namespace Oblafen.Platform.Core.Server.Sites
{
    using DOR;
    using Interfaces;
    using OblafenSystem.Types;
    using OblafenSystem;
    using OblafenSystem.XmlItems;

    public class WCFServiceEndpoint : IServiceEndpoint, IPublicInfo
    {
        readonly string _restAddress;
        readonly string _contractname;
        readonly string _ldapName;

        public WCFServiceEndpoint()
        {
        }

        public WCFServiceEndpoint(string restAddress, string contract, string ldapName)
        {
            _restAddress = restAddress;
            _contractname = contract;
            _ldapName = ldapName;
        }

        public string RestAddress()
        {
            if (_restAddress == null)
            {
                return "";
            }
            return _restAddress;
        }

        public string Contract()
        {
            if (_contractname == null)
            {
                return "";
            }
            return _contractname;
        }

        public string LdapName()
        {
            if (_ldapName == null)
            {
                return "";
            }
            return _ldapName;
        }

        public IXmlItemList GetAttributes()
        {
            var xList = new XmlItemList();

            var contract = Contract();
            var ldapName = LdapName();
            // An empty LDAP name falls back to the contract. For example, a null ldapName with
            // contract "IOrders" gives CN "IOrders" and displayName "IOrders".
            if (ldapName.Length == 0)
            {
                ldapName = contract;
            }
            IXmlItem pair = StandardAttrs.CreateStandardAttribute("CN", ldapName);
            xList.Add(pair);
            pair = StandardAttrs.CreateStandardAttribute("displayName", Contract());
            xList.Add(pair);
            // RestAddress is added as a custom attribute, while CN and displayName are standard
            // ones.
            pair = StandardAttrs.CreateCustomAttribute("RestAddress", RestAddress());
            xList.Add(pair);
            return xList;
        }

    }
}
