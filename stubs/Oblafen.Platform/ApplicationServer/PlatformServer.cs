// Stand-in for the platform's application server (its directory, equipment, data access, event broker and logins), not the real platform code.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Oblafen.Platform.Core.ClientTools.ServiceDirectory.Interfaces;
using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.ApplicationServer
{
    /// <summary>
    /// An in-memory application server whose equipment model is read from the XML file named by the
    /// app setting "PlatformModelFile":
    /// <code>
    /// &lt;platform server="localhost"&gt;
    ///   &lt;user name="opc" password="..." /&gt;
    ///   &lt;equipment CN="Equipment" displayName="Equipment" classifications="Equipment:EquipmentRoot"&gt;
    ///     &lt;equipment CN="AREA1" displayName="Area1" gefUC="Area"&gt;
    ///       &lt;property class="Process" name="Temperature" type="System.Double" value="21.5" changeEvent="true" /&gt;
    ///       &lt;property name="Batches"&gt;&lt;column name="Id" type="System.Int32" /&gt;&lt;row Id="1" /&gt;&lt;/property&gt;
    /// </code>
    /// Top-level equipment elements are the directory's branches. Every attribute of an equipment
    /// element except "classifications" (separated by ';') is a directory attribute. Each property is
    /// also a directory entry under its equipment, named by its qualified name.
    /// </summary>
    public class PlatformServer : IServiceDirectory
    {
        public const string ModelFileSetting = "PlatformModelFile";
        public const string ChangeEventClassification = "Events:HasDataItemChangeEvent";

        private static readonly object _sync = new object();
        private static PlatformServer _current;

        private readonly object _stateLock = new object();
        private readonly Dictionary<string, string> _users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, DirectoryEntry> _entries = new Dictionary<string, DirectoryEntry>(StringComparer.OrdinalIgnoreCase);
        private readonly List<DirectoryEntry> _branches = new List<DirectoryEntry>();
        private readonly LocalDirectory _directory;
        private readonly EquipmentService _equipment;
        private readonly SubscriptionBroker _broker;
        private bool _running = true;
        private int _run;

        private PlatformServer(XElement model)
        {
            ServerName = (string)model.Attribute("server") ?? "localhost";
            foreach (XElement user in model.Elements("user"))
            {
                _users[(string)user.Attribute("name")] = (string)user.Attribute("password");
            }
            foreach (XElement branch in model.Elements("equipment"))
            {
                _branches.Add(ReadEquipment(branch, null));
            }
            _directory = new LocalDirectory(this);
            _equipment = new EquipmentService(this);
            _broker = new SubscriptionBroker(this);
        }

        /// <summary>The server of this program, loaded on first use from the model file its settings name.</summary>
        public static PlatformServer Current
        {
            get
            {
                lock (_sync)
                {
                    if (_current == null)
                    {
                        _current = Load(ConfigurationManager.AppSettings[ModelFileSetting]);
                    }
                    return _current;
                }
            }
        }

        /// <summary>Reads a model file; a relative path is taken from the program's base directory.</summary>
        public static PlatformServer Load(string modelFile)
        {
            if (string.IsNullOrEmpty(modelFile))
            {
                throw new ConfigurationErrorsException("The app setting '" + ModelFileSetting + "' must name the equipment model file.");
            }
            string path = Path.IsPathRooted(modelFile) ? modelFile : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, modelFile);
            return new PlatformServer(XDocument.Load(path).Root);
        }

        public string ServerName { get; private set; }

        public bool IsRunning
        {
            get { lock (_stateLock) { return _running; } }
        }

        /// <summary>Counts the starts, so that sessions of an earlier run can tell they have ended.</summary>
        internal int Run
        {
            get { lock (_stateLock) { return _run; } }
        }

        /// <summary>Stops the server: raises OnServerShutdown, then drops every subscription.</summary>
        public void Shutdown()
        {
            lock (_stateLock)
            {
                if (!_running)
                {
                    return;
                }
                _running = false;
            }
            _broker.RaiseShutdown();
        }

        public void Start()
        {
            lock (_stateLock)
            {
                if (!_running)
                {
                    _running = true;
                    _run++;
                }
            }
        }

        /// <summary>
        /// Changes a property's value (owner given by the URL address of the equipment or of the
        /// property's entry) and, when the property has change events, sends the new value to every
        /// active connection on it.
        /// </summary>
        public void SetValue(string address, string propertyName, object value)
        {
            EnsureRunning();
            EquipmentProperty property = FindProperty(address, propertyName);
            if (property == null)
            {
                throw new ArgumentException("No property '" + propertyName + "' at '" + address + "'.");
            }
            object newValue = property.SetValue(value);
            if (property.HasChangeEvent)
            {
                _broker.Publish(property, newValue);
            }
        }

        public object GetProvider(string interfaceName)
        {
            EnsureRunning();
            string name = interfaceName.Substring(interfaceName.LastIndexOf('.') + 1);
            switch (name)
            {
                case "ILocalDirectory":
                    return _directory;
                case "IEquipment":
                case "IDataAccess":
                    return _equipment;
                case "ISubscriptionBroker":
                    return _broker;
                default:
                    return null;
            }
        }

        internal bool CheckLogin(string userName, string password)
        {
            string expected;
            return userName != null && _users.TryGetValue(userName, out expected) && expected == password;
        }

        internal void EnsureRunning()
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("The application server '" + ServerName + "' is not running.");
            }
        }

        internal IList<DirectoryEntry> Branches
        {
            get { return _branches; }
        }

        internal DirectoryEntry FindEntry(string urlAddress)
        {
            DirectoryEntry entry;
            return urlAddress != null && _entries.TryGetValue(urlAddress, out entry) ? entry : null;
        }

        /// <summary>The equipment at an address, or the owner when the address is a property's entry; null when unknown.</summary>
        internal DirectoryEntry FindEquipment(string address)
        {
            DirectoryEntry entry = FindEntry(address);
            return entry != null && entry.Property != null ? entry.Property.Owner : entry;
        }

        internal EquipmentProperty FindProperty(string address, string qualifiedName)
        {
            DirectoryEntry equipment = FindEquipment(address);
            return equipment == null ? null : equipment.Properties.FirstOrDefault(p => p.QualifiedName == qualifiedName);
        }

        private DirectoryEntry ReadEquipment(XElement element, DirectoryEntry parent)
        {
            DirectoryEntry entry = new DirectoryEntry(this, parent, (string)element.Attribute("CN"), (string)element.Attribute("displayName"));
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.Name.LocalName == "classifications")
                {
                    foreach (string classification in attribute.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        entry.Classifications.Add(classification.Trim());
                    }
                }
                else
                {
                    entry.Attributes[attribute.Name.LocalName] = attribute.Value;
                }
            }
            AddEntry(entry);
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName == "equipment")
                {
                    entry.Children.Add(ReadEquipment(child, entry));
                }
                else if (child.Name.LocalName == "property")
                {
                    EquipmentProperty property = ReadProperty(child, entry);
                    entry.Properties.Add(property);
                    DirectoryEntry propertyEntry = new DirectoryEntry(this, entry, property.QualifiedName, property.QualifiedName);
                    propertyEntry.Attributes["CN"] = property.QualifiedName;
                    propertyEntry.Classifications.Add("Equipment:Property");
                    if (property.HasChangeEvent)
                    {
                        propertyEntry.Classifications.Add(ChangeEventClassification);
                    }
                    propertyEntry.Property = property;
                    property.Entry = propertyEntry;
                    entry.Children.Add(propertyEntry);
                    AddEntry(propertyEntry);
                }
            }
            return entry;
        }

        private void AddEntry(DirectoryEntry entry)
        {
            _entries.Add(entry.GetUrlAddress(), entry);
        }

        private static EquipmentProperty ReadProperty(XElement element, DirectoryEntry owner)
        {
            string name = (string)element.Attribute("name");
            string className = (string)element.Attribute("class");
            bool changeEvent = "true".Equals((string)element.Attribute("changeEvent"), StringComparison.OrdinalIgnoreCase);
            List<XElement> columns = element.Elements("column").ToList();
            if (columns.Count == 0)
            {
                Type type = Type.GetType((string)element.Attribute("type") ?? "System.String", true);
                return new EquipmentProperty(owner, name, className, type, ParseValue((string)element.Attribute("value"), type), changeEvent);
            }
            DataTable table = new DataTable(name);
            foreach (XElement column in columns)
            {
                table.Columns.Add((string)column.Attribute("name"), Type.GetType((string)column.Attribute("type") ?? "System.String", true));
            }
            foreach (XElement row in element.Elements("row"))
            {
                DataRow dataRow = table.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    dataRow[column] = ParseValue((string)row.Attribute(column.ColumnName), column.DataType) ?? DBNull.Value;
                }
                table.Rows.Add(dataRow);
            }
            return new EquipmentProperty(owner, name, className, typeof(DataTable), table, changeEvent);
        }

        /// <summary>Culture-independent conversion of model text or a new value to a property's type; times are kept in UTC.</summary>
        internal static object ParseValue(object value, Type type)
        {
            if (value == null || value is DataTable)
            {
                return value;
            }
            string text = value as string;
            if (text != null && type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
