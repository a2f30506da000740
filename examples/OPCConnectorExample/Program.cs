/*
 * Calls the OPC connector in a fixed order against PlatformServer.Current. It takes the root
 * definition, walks down two levels by first child and back to a parent, then validates item ids
 * and fetches their property definitions. It then subscribes items, reads them before and after
 * the platform writes new values, reads one table column, and removes the items. The finally block
 * disconnects on every exit, including the early return for a null root and any exception.
 * Describe returns each definition so its address, name and column feed the later calls.
 */
using System;
using System.Configuration;
using System.Linq;
using Oblafen.Platform.ApplicationServer;
using Oblafen.Platform.Core.OblafenSystem.Types;
using Connector = Oblafen.Platform.OPC.PlatformOPCConnector;

namespace OPCConnectorExample
{
    /// <summary>
    /// Plays the OPC server's part against the platform stand-in: connect, browse, check items,
    /// subscribe, read before and after a change, read a table column, disconnect.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            Connector.PlatformOPCConnector connector = new Connector.PlatformOPCConnector();
            try
            {
                // A null root counts as a failed connection and ends with exit code 1; Disconnect
                // still runs in finally.
                Connector.EquipmentDefinition root = connector.GetRootEquipmentDefinition();
                if (root == null)
                {
                    Console.WriteLine("Could not connect to the platform.");
                    return 1;
                }
                // Prints only whether a UserPwdHash key exists in the executable's appSettings,
                // never its value.
                Console.WriteLine("Connected; UserPwdHash stored: " + (ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["UserPwdHash"] != null));
                Print("Root", root);
                // Always follows child index 0, so the root and the area must each have at least
                // one child for the walk to reach the mixer.
                Connector.EquipmentDefinition area = connector.GetChildEquipmentDefinition(root, root.GetChildDefinition(0).FullName);
                Print("Child", area);
                Connector.EquipmentDefinition mixer = connector.GetChildEquipmentDefinition(area, area.GetChildDefinition(0).FullName);
                Print("Grandchild", mixer);
                Print("Parent of " + mixer.Name, connector.GetParentEquipmentDefinition(mixer));

                string temperatureId = mixer.GetPropertyFullName("Process.Temperature");
                Console.WriteLine("ValidateAddress({0}) = {1}", temperatureId, connector.ValidateAddress(temperatureId));
                // A hand-written equipment path with no property part is validated beside the id
                // built from a definition, so both results can be compared.
                Console.WriteLine("ValidateAddress(Area1.Mixer1) = {0}", connector.ValidateAddress("Area1.Mixer1"));
                Console.WriteLine("ValidateProperty({0}) = {1}", temperatureId, connector.ValidateProperty(temperatureId));
                Connector.PropertyDefinition temperature = Describe(connector, temperatureId);
                Connector.PropertyDefinition speed = Describe(connector, mixer.GetPropertyFullName("Process.Speed"));
                // The ":1" suffix is added to the table property's name; the returned definition's
                // ArrayColumn is read with .Value further down, so it must carry a column.
                Connector.PropertyDefinition batches = Describe(connector, mixer.GetPropertyFullName("Batches") + ":1");

                // Every item call identifies the item by its PropertyLDAPAddress together with its
                // Name, the same pair later used for reading and removing.
                Console.WriteLine("AddItem {0} (change events) = {1}", temperature.Name, connector.AddItem(temperature.PropertyLDAPAddress, temperature.Name));
                Console.WriteLine("AddItem {0} (polled) = {1}", speed.Name, connector.AddItem(speed.PropertyLDAPAddress, speed.Name));
                Read(connector, temperature);
                Read(connector, speed);
                Console.WriteLine("Platform changes {0} to 25.25 and {1} to 150", temperature.Name, speed.Name);
                // The new values are written through PlatformServer.Current, not through the
                // connector, so the reads that follow show whether the added items pick up
                // platform-side changes.
                PlatformServer.Current.SetValue(temperature.PropertyLDAPAddress, temperature.Name, 25.25);
                PlatformServer.Current.SetValue(speed.PropertyLDAPAddress, speed.Name, 150);
                Read(connector, temperature);
                Read(connector, speed);

                // The table item is added before ReadValueArray, as the two scalar items are
                // before their reads; its AddItem result is not printed.
                connector.AddItem(batches.PropertyLDAPAddress, batches.Name);
                bool good;
                DataValue[] column = connector.ReadValueArray(batches.PropertyLDAPAddress, batches.Name, batches.ArrayColumn.Value, out good);
                // Each returned DataValue prints by its ObjectValue, joined with ", ", followed by
                // the good flag from the out parameter.
                Console.WriteLine("ReadValueArray {0} column {1} = [{2}] good={3}", batches.Name, batches.ArrayColumn, string.Join(", ", column.Select(v => v.ObjectValue)), good);

                // All three items added above are removed here, before Disconnect runs in finally.
                connector.RemoveItem(temperature.PropertyLDAPAddress, temperature.Name);
                connector.RemoveItem(speed.PropertyLDAPAddress, speed.Name);
                connector.RemoveItem(batches.PropertyLDAPAddress, batches.Name);
                return 0;
            }
            finally
            {
                connector.Disconnect();
                Console.WriteLine("Disconnected.");
            }
        }

        /// <summary>
        /// Writes the definition's three names, then one line per child and one per property, each
        /// looked up by index.
        /// </summary>
        private static void Print(string label, Connector.EquipmentDefinition definition)
        {
            Console.WriteLine("{0}: {1} ({2}, qualified '{3}')", label, definition.Name, definition.FullName, definition.QualifiedName);
            for (int i = 0; i < definition.NumberOfChildren; i++)
            {
                Console.WriteLine("  child {0} ({1})", definition.GetChildDefinition(i).Name, definition.GetChildDefinition(i).FullName);
            }
            for (int i = 0; i < definition.NumberOfProperties; i++)
            {
                Console.WriteLine("  property {0}", definition.GetPropertyFullName(i));
            }
        }

        private static Connector.PropertyDefinition Describe(Connector.PlatformOPCConnector connector, string itemId)
        {
            Connector.PropertyDefinition definition = connector.GetPropertyDefinition(itemId);
            Console.WriteLine("GetPropertyDefinition({0}): {1} type={2} array={3} column={4} at {5}",
                itemId, definition.Name, definition.Type, definition.IsArray, definition.ArrayColumn, definition.PropertyLDAPAddress);
            return definition;
        }

        private static void Read(Connector.PlatformOPCConnector connector, Connector.PropertyDefinition definition)
        {
            bool good;
            // A null DataValue prints as an empty value instead of dereferencing ObjectValue; good
            // is printed either way.
            DataValue value = connector.ReadValue(definition.PropertyLDAPAddress, definition.Name, out good);
            Console.WriteLine("ReadValue {0} = {1} good={2}", definition.Name, value == null ? null : value.ObjectValue, good);
        }
    }
}
