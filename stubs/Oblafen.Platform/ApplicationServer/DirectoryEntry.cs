// Stand-in for an entry of the platform's directory (equipment or property), not the real platform code.
using System;
using System.Collections.Generic;
using System.Linq;
using Oblafen.Platform.Core.DOR.Interfaces;
using Oblafen.Platform.Core.DOR.Types;
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.Security;

namespace Oblafen.Platform.ApplicationServer
{
    /// <summary>One node of the stand-in directory; each call fails while the server is not running.</summary>
    internal class DirectoryEntry : INode
    {
        private readonly PlatformServer _server;
        private readonly DirectoryEntry _parent;
        private readonly string _cn;
        private readonly string _displayName;

        public DirectoryEntry(PlatformServer server, DirectoryEntry parent, string cn, string displayName)
        {
            _server = server;
            _parent = parent;
            _cn = cn;
            _displayName = displayName ?? cn;
            Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Classifications = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Children = new List<DirectoryEntry>();
            Properties = new List<EquipmentProperty>();
        }

        public Dictionary<string, string> Attributes { get; private set; }

        public HashSet<string> Classifications { get; private set; }

        public List<DirectoryEntry> Children { get; private set; }

        /// <summary>The properties of an equipment entry.</summary>
        public List<EquipmentProperty> Properties { get; private set; }

        /// <summary>The property that a property entry stands for; null for equipment.</summary>
        public EquipmentProperty Property { get; set; }

        private string DistinguishedName
        {
            get { return _parent == null ? "CN=" + _cn : "CN=" + _cn + "," + _parent.DistinguishedName; }
        }

        public string Name()
        {
            _server.EnsureRunning();
            return "CN=" + _cn;
        }

        public string DisplayName()
        {
            _server.EnsureRunning();
            return _displayName;
        }

        public string GetUrlAddress()
        {
            return "ldap://" + _server.ServerName + "/" + DistinguishedName;
        }

        public IXmlItem GetAttribute(string name)
        {
            _server.EnsureRunning();
            string value;
            return Attributes.TryGetValue(name, out value) ? new DirectoryAttribute(name, value) : null;
        }

        public INode[] Nodes()
        {
            _server.EnsureRunning();
            return Children.ToArray<INode>();
        }

        public INode GetParent()
        {
            _server.EnsureRunning();
            return _parent;
        }

        public INode LookupNode(string urlAddress)
        {
            _server.EnsureRunning();
            return _server.FindEntry(urlAddress);
        }

        public INode[] Query(INodeOps.Scope scope, int maxCount, string[] attributeNames, object[] attributeValues, SecureSearchContext context)
        {
            _server.EnsureRunning();
            return Take(InScope(scope).Where(e => e.HasAttributes(attributeNames, attributeValues)), maxCount);
        }

        public bool HasClassification(string[] classifications)
        {
            _server.EnsureRunning();
            return classifications.All(Classifications.Contains);
        }

        internal IEnumerable<DirectoryEntry> InScope(INodeOps.Scope scope)
        {
            return scope == INodeOps.Scope.OneLevel ? Children : Subtree();
        }

        internal static INode[] Take(IEnumerable<DirectoryEntry> entries, int maxCount)
        {
            return (maxCount > 0 ? entries.Take(maxCount) : entries).ToArray<INode>();
        }

        private IEnumerable<DirectoryEntry> Subtree()
        {
            yield return this;
            foreach (DirectoryEntry child in Children)
            {
                foreach (DirectoryEntry entry in child.Subtree())
                {
                    yield return entry;
                }
            }
        }

        private bool HasAttributes(string[] names, object[] values)
        {
            for (int i = 0; i < names.Length; i++)
            {
                string value;
                if (!Attributes.TryGetValue(names[i], out value) || !string.Equals(value, Convert.ToString(values[i]), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
