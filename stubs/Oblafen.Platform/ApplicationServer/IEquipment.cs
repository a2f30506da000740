// Stand-in for the platform's equipment service (Oblafen.Platform.Services.Equipment.Interfaces), not the real platform code.
using System.Collections.Generic;
using Oblafen.Platform.Core.DOR.Types;
using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.Services.Equipment.Interfaces
{
    public interface IEquipment
    {
        /// <summary>The attributes of the owner's properties named by full name ("Class.Name" or "Name"); all of them when none is named.</summary>
        IList<EquipmentPropertyAttributes> ReadPropertyAttributes(DirectoryResource owner, string[] propertyNames);

        /// <summary>The current value of a property by full name; its ObjectValue is null when the owner has no such property.</summary>
        DataValue ReadEquipmentValue(DirectoryResource owner, string propertyName);
    }
}
