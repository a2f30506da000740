// Stand-in for a property of the platform's equipment model, not the real platform code.
using System;
using System.Data;

namespace Oblafen.Platform.ApplicationServer
{
    /// <summary>A property of an equipment entry with its type and current value (a DataTable for a table-valued one).</summary>
    internal class EquipmentProperty
    {
        private object _value;

        public EquipmentProperty(DirectoryEntry owner, string name, string className, Type dataType, object value, bool hasChangeEvent)
        {
            Owner = owner;
            Name = name;
            ClassName = className;
            DataType = dataType;
            _value = value;
            HasChangeEvent = hasChangeEvent;
        }

        public DirectoryEntry Owner { get; private set; }

        public DirectoryEntry Entry { get; set; }

        public string Name { get; private set; }

        public string ClassName { get; private set; }

        public string QualifiedName
        {
            get { return ClassName == null ? Name : ClassName + "." + Name; }
        }

        public Type DataType { get; private set; }

        public bool HasChangeEvent { get; private set; }

        /// <summary>The current value; a table is copied so that readers cannot change the model.</summary>
        public object GetValue()
        {
            lock (this)
            {
                DataTable table = _value as DataTable;
                return table != null ? table.Copy() : _value;
            }
        }

        /// <summary>Stores a value converted to the property's type and returns it.</summary>
        public object SetValue(object value)
        {
            object converted = PlatformServer.ParseValue(value, DataType);
            lock (this)
            {
                _value = converted;
            }
            return converted;
        }
    }
}
