// Stand-in for the platform's event message (Oblafen.Platform.Core.OblafenSystem.MobileObject), not the real platform code.
using System.Collections.Generic;

namespace Oblafen.Platform.Core.OblafenSystem.MobileObject
{
    /// <summary>An event payload: named property values, such as "NewValue" of a data item change.</summary>
    public class MobileMessage
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public void SetPropertyValue(string name, object value)
        {
            _properties[name] = value;
        }

        /// <summary>The named value, or null when the message has none.</summary>
        public object GetPropertyValue(string name)
        {
            object value;
            return _properties.TryGetValue(name, out value) ? value : null;
        }
    }
}
