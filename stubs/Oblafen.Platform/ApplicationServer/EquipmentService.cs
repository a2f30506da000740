// Stand-in for the platform's equipment and data access services, not the real platform code.
using System;
using System.Collections.Generic;
using System.Linq;
using Oblafen.Platform.Core.DOR.Interfaces;
using Oblafen.Platform.Core.DOR.Types;
using Oblafen.Platform.Core.OblafenSystem.Types;
using Oblafen.Platform.Services.Equipment.Interfaces;

namespace Oblafen.Platform.ApplicationServer
{
    /// <summary>Reads the equipment model's properties; an owner is the URL address of an equipment or of a property's entry.</summary>
    internal class EquipmentService : IEquipment, IDataAccess
    {
        private readonly PlatformServer _server;

        public EquipmentService(PlatformServer server)
        {
            _server = server;
        }

        public IList<EquipmentPropertyAttributes> ReadPropertyAttributes(DirectoryResource owner, string[] propertyNames)
        {
            DirectoryEntry equipment = GetEquipment(owner.Address);
            return equipment.Properties
                .Where(p => propertyNames.Length == 0 || propertyNames.Contains(p.QualifiedName))
                .Select(p => new EquipmentPropertyAttributes
                {
                    Name = p.Name,
                    ClassName = p.ClassName,
                    QualifiedName = p.QualifiedName,
                    Address = p.Entry.GetUrlAddress(),
                    DataType = p.DataType,
                })
                .ToList();
        }

        public DataValue ReadEquipmentValue(DirectoryResource owner, string propertyName)
        {
            GetEquipment(owner.Address);
            EquipmentProperty property = _server.FindProperty(owner.Address, propertyName);
            return new DataValue(property == null ? null : property.GetValue());
        }

        /// <summary>Reads the property named by the "OpId" filter: a table-valued one as its table, any other as its value.</summary>
        public ReadResult ReadData(ReadRequest request)
        {
            GetEquipment(request.Query);
            Parameter opId = request.Filters.FirstOrDefault(f => f.Name == "OpId");
            CrudItem item = opId == null ? null : opId.Value as CrudItem;
            string propertyName = Convert.ToString(item != null ? item.Value : opId?.Value);
            EquipmentProperty property = _server.FindProperty(request.Query, propertyName);
            if (property == null)
            {
                throw new ArgumentException("No property '" + propertyName + "' at '" + request.Query + "'.");
            }
            return new ReadResult(property.GetValue());
        }

        private DirectoryEntry GetEquipment(string address)
        {
            _server.EnsureRunning();
            DirectoryEntry equipment = _server.FindEquipment(address);
            if (equipment == null)
            {
                throw new ArgumentException("No equipment at '" + address + "'.");
            }
            return equipment;
        }
    }
}
