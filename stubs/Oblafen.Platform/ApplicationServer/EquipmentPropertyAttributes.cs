// Stand-in for the platform's equipment property description (Oblafen.Platform.Services.Equipment.Interfaces), not the real platform code.
using System;

namespace Oblafen.Platform.Services.Equipment.Interfaces
{
    public class EquipmentPropertyAttributes
    {
        public string Name { get; set; }

        /// <summary>Null when the property belongs to no class.</summary>
        public string ClassName { get; set; }

        /// <summary>"ClassName.Name", or Name when there is no class.</summary>
        public string QualifiedName { get; set; }

        /// <summary>The URL address of the property's own directory entry.</summary>
        public string Address { get; set; }

        public Type DataType { get; set; }
    }
}
