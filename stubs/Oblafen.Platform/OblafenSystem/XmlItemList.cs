// Stand-in for the platform directory's attribute lists (Oblafen.Platform.Core.OblafenSystem.XmlItems), not the real platform code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Oblafen.Platform.Core.OblafenSystem.XmlItems
{
    /// <summary>The attributes of a directory entry, in the order they were added.</summary>
    public interface IXmlItemList : IEnumerable<IXmlItem>
    {
    }

    [Serializable]
    public class XmlItemList : IXmlItemList
    {
        readonly List<IXmlItem> _items = new List<IXmlItem>();

        public XmlItemList() { }

        public XmlItemList(IXmlItemList items)
        {
            _items.AddRange(items);
        }

        public void Add(IXmlItem item) { _items.Add(item); }

        public IEnumerator<IXmlItem> GetEnumerator() { return _items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>One attribute; a custom one is kept outside the directory's standard schema.</summary>
    [Serializable]
    public class XmlItem : IXmlItem
    {
        public XmlItem(string name, string value, bool custom)
        {
            Name = name;
            Value = value;
            Custom = custom;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }

        public bool Custom { get; private set; }
    }
}
