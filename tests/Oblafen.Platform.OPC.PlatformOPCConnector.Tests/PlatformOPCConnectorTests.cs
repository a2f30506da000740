/*
 * Drives PlatformOPCConnector end to end against PlatformServer.Current. The tests cover
 * auto-login from the exe's app settings, browsing the equipment tree up and down, item-id syntax,
 * property lookup and data-type mapping, subscribed reads, table columns, server shutdown and the
 * status thread. Item ids are built as the equipment path, a colon and the property name. The
 * Subscribe helper writes a value on the server and then registers the item with AddItem. The Read
 * helper reads it back, checking that the reported quality and the good flag agree. Dispose
 * disconnects the test's connector afterwards.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Threading;
using Oblafen.Platform.ApplicationServer;
using Oblafen.Platform.Core.OblafenSystem.Types;
using Oblafen.Platform.Core.Security.SecurityLibrary;
using Xunit;

namespace Oblafen.Platform.OPC.PlatformOPCConnector.Tests
{
    /// <summary>
    /// The OPC server's jobs through PlatformOPCConnector against the platform stand-in, whose model
    /// is the example's PlatformModel.xml. One class, so the tests share the server one at a time.
    /// </summary>
    public class PlatformOPCConnectorTests : IDisposable
    {
        /// <summary>
        /// Written as the plain UserPwd setting; after connecting, the test expects only a
        /// different UserPwdHash value to remain in the file.
        /// </summary>
        private const string Password = "opc-secret";
        /// <summary>
        /// Equipment path plus the colon that separates it from a property name, so Mixer +
        /// "Batches:1" is a complete item id.
        /// </summary>
        private const string Mixer = "Area1.Mixer1:";
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own connector; the
        /// first server call, such as GetRootEquipmentDefinition, is what connects it.
        /// </summary>
        private readonly PlatformOPCConnector _connector = new PlatformOPCConnector();

        public void Dispose()
        {
            // Also runs after Disconnect_StopsTheServerStatusThread, so Disconnect is called twice
            // on that connector.
            _connector.Disconnect();
        }

        [Fact]
        public void Connect_LogsInAutomaticallyAndKeepsOnlyTheEncryptedPassword()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Both keys are removed first, so the run starts with only the plain password,
            // whatever an earlier run left in the file.
            config.AppSettings.Settings.Remove("UserPwdHash");
            config.AppSettings.Settings.Remove("UserPwd");
            config.AppSettings.Settings.Add("UserPwd", Password);
            config.Save(ConfigurationSaveMode.Modified);
            // Clears any auto-login held by the security manager, so the connect below has to take
            // the credentials from the configuration.
            SecurityManager.GetSecurityManager().SetAutoLogin(null, null, null);

            // Connecting here performs the login; the manager must then hold the plain password
            // while the file holds only the hash.
            Assert.NotNull(_connector.GetRootEquipmentDefinition());
            Assert.Equal(Password, SecurityManager.GetSecurityManager().AutoLoginPassword);
            // Opens the configuration again to read what the connector saved, rather than the
            // object edited above.
            KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings;
            Assert.Null(settings["UserPwd"]);
            string hash = settings["UserPwdHash"].Value;
            Assert.NotEqual(Password, hash);

            // The next connect (a new connector, a new login) reads the password back from the hash.
            SecurityManager.GetSecurityManager().SetAutoLogin(null, null, null);
            // A second connector with the auto-login cleared, so the password can only come from
            // UserPwdHash.
            PlatformOPCConnector next = new PlatformOPCConnector();
            try
            {
                Assert.NotNull(next.GetRootEquipmentDefinition());
            }
            finally
            {
                next.Disconnect();
            }
            Assert.Equal(Password, SecurityManager.GetSecurityManager().AutoLoginPassword);
            // The hash is unchanged, so logging in from it does not rewrite the setting.
            Assert.Equal(hash, ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["UserPwdHash"].Value);
        }

        [Fact]
        public void Browse_RootChildAndParentListChildrenAndPropertyNames()
        {
            EquipmentDefinition root = _connector.GetRootEquipmentDefinition();
            // Children lists display names, while GetChildEquipmentDefinition below takes the
            // upper-case CN form.
            Assert.Equal(new[] { "Area1", "Area2" }, Children(root));
            Assert.Equal(0, root.NumberOfProperties);

            EquipmentDefinition area = _connector.GetChildEquipmentDefinition(root, "CN=AREA1");
            Assert.Equal("Area1", area.QualifiedName);
            Assert.Equal(new[] { "Mixer1" }, Children(area));
            // Property full names are the qualified equipment name, a colon and the property name.
            Assert.Equal("Area1:State", area.GetPropertyFullName(0));

            EquipmentDefinition mixer = _connector.GetChildEquipmentDefinition(area, "CN=MIXER1");
            Assert.Equal("Area1.Mixer1", mixer.QualifiedName);
            // ParentName is the parent's CN component, not its qualified name.
            Assert.Equal("CN=AREA1", mixer.ParentName);
            Assert.Contains("Process.Temperature", Properties(mixer));

            EquipmentDefinition agitator = _connector.GetChildEquipmentDefinition(mixer, "CN=AGITATOR1");
            Assert.Equal("Area1.Mixer1.Agitator1", agitator.QualifiedName);

            // Going up lists the same children and the same (class-qualified) property names as going down.
            EquipmentDefinition parent = _connector.GetParentEquipmentDefinition(agitator);
            Assert.Equal("Area1.Mixer1", parent.QualifiedName);
            Assert.Equal("CN=AREA1", parent.ParentName);
            Assert.Equal(Children(mixer), Children(parent));
            Assert.Equal(Properties(mixer), Properties(parent));
            // A top-level area has an empty ParentName, and going up from an area reaches the
            // root, whose FullName is CN=Equipment.
            Assert.Equal(string.Empty, _connector.GetParentEquipmentDefinition(mixer).ParentName);
            Assert.Equal("CN=Equipment", _connector.GetParentEquipmentDefinition(area).FullName);
        }

        /// <summary>
        /// Valid ids end in a property name or in a property plus a numeric column, as in
        /// Batches:1. An empty column, a non-numeric column and a second trailing number (A:B:1:2)
        /// are rejected, as is an id with no property part. Tank:::Level is accepted.
        /// </summary>
        [Theory]
        [InlineData("Area1.Mixer1:Process.Temperature", true)]
        [InlineData("Area1.Mixer1:Batches:1", true)]
        [InlineData("Tank:::Level", true)]
        [InlineData("Area1.Mixer1", false)]
        [InlineData("Area1.Mixer1:", false)]
        [InlineData("Area1.Mixer1:Batches:", false)]
        [InlineData("Area1.Mixer1:Batches:x", false)]
        [InlineData("A:B:1:2", false)]
        public void ValidateAddress_ChecksTheItemSyntax(string itemId, bool valid)
        {
            Assert.Equal(valid, _connector.ValidateAddress(itemId));
        }

        [Fact]
        public void ValidateAndDescribe_FindThePropertyOnTheServer()
        {
            // Unlike ValidateAddress, these calls look the property up on the server, so a
            // well-formed id for a missing property yields false and a null definition.
            Assert.True(_connector.ValidateProperty(Mixer + "Process.Temperature"));
            Assert.False(_connector.ValidateProperty(Mixer + "Process.Missing"));
            Assert.Null(_connector.GetPropertyDefinition(Mixer + "Process.Missing"));
            // A misspelled equipment segment is not read from the last equipment that matched.
            Assert.False(_connector.ValidateProperty("Area1.Mixr1:State"));
            Assert.Null(_connector.GetPropertyDefinition("Area1.Mixr1:State"));

            // The column suffix is split off: Name is Batches and ArrayColumn is 1.
            PropertyDefinition batches = _connector.GetPropertyDefinition(Mixer + "Batches:1");
            Assert.Equal("Batches", batches.Name);
            Assert.True(batches.IsArray);
            Assert.Equal(1, batches.ArrayColumn);
            // The LDAP address is the root's address with the equipment CNs inserted innermost
            // first, giving CN=MIXER1,CN=AREA1,CN=Equipment.
            Assert.Equal(_connector.GetRootEquipmentDefinition().LDAPAddress.Replace("CN=Equipment", "CN=MIXER1,CN=AREA1,CN=Equipment"), batches.LDAPAddress);
        }

        [Theory]
        [InlineData("Process.Temperature", SysInterfaceType.Double)]
        [InlineData("Process.Speed", SysInterfaceType.Int32)]
        [InlineData("Process.Level", SysInterfaceType.Float)]
        [InlineData("Running", SysInterfaceType.Bool)]
        [InlineData("Started", SysInterfaceType.DateTime)]
        [InlineData("Counter", SysInterfaceType.Int64)]
        public void GetPropertyDefinition_MapsTheDataType(string property, SysInterfaceType type)
        {
            // FullName is the property part of the id without the equipment prefix.
            PropertyDefinition definition = _connector.GetPropertyDefinition(Mixer + property);
            Assert.Equal(property, definition.FullName);
            Assert.Equal(type, definition.Type);
            Assert.False(definition.IsArray);
        }

        [Fact]
        public void ReadValue_ReadsDirectlyFirstThenTakesChangeEventsAndPollsOtherItems()
        {
            // Subscribe writes the value before AddItem, so the first Read must return it with
            // Good quality.
            PropertyDefinition temperature = Subscribe("Process.Temperature", 30.5);
            PropertyDefinition speed = Subscribe("Process.Speed", 100);

            Assert.Equal(30.5, Read(temperature, PlatformQuality.Good));
            Assert.Equal(100, Read(speed, PlatformQuality.Good));

            // The values change after subscribing, and both items are expected to show the new
            // values on the next read.
            PlatformServer.Current.SetValue(temperature.PropertyLDAPAddress, temperature.Name, 31.25);
            PlatformServer.Current.SetValue(speed.PropertyLDAPAddress, speed.Name, 101);
            Assert.Equal(31.25, Read(temperature, PlatformQuality.Good));
            Assert.Equal(101, Read(speed, PlatformQuality.Good));
        }

        [Theory]
        [InlineData("Process.Temperature")]
        [InlineData("Process.Speed")]
        public void RemoveItem_KeepsTheItemUntilTheLastReferenceIsReleased(string property)
        {
            PropertyDefinition definition = Subscribe(property, 7);
            // Together with the AddItem in Subscribe, this makes two references, so the first
            // RemoveItem must leave the item readable.
            Assert.True(_connector.AddItem(definition.PropertyLDAPAddress, definition.Name));

            _connector.RemoveItem(definition.PropertyLDAPAddress, definition.Name);
            Assert.NotNull(Read(definition, PlatformQuality.Good));
            _connector.RemoveItem(definition.PropertyLDAPAddress, definition.Name);
            bool good;
            // Called directly because Read dereferences the result; once the last reference is
            // gone the connector returns null and good is false.
            Assert.Null(_connector.ReadValue(definition.PropertyLDAPAddress, definition.Name, out good));
            Assert.False(good);
        }

        [Fact]
        public void ReadValueArray_ReadsOneColumnOfATableProperty()
        {
            PropertyDefinition batches = _connector.GetPropertyDefinition(Mixer + "Batches:1");
            // Column 1 of the Batches table holds the product names read below.
            Assert.True(_connector.AddItem(batches.PropertyLDAPAddress, batches.Name));
            bool good;

            DataValue[] products = _connector.ReadValueArray(batches.PropertyLDAPAddress, batches.Name, batches.ArrayColumn.Value, out good);
            Assert.True(good);
            Assert.Equal(new object[] { "Flour", "Sugar" }, products.Select(v => v.ObjectValue));

            // A column outside the table gives an empty array and good false, and so does a
            // non-table property.
            Assert.Empty(_connector.ReadValueArray(batches.PropertyLDAPAddress, batches.Name, 2, out good));
            Assert.False(good);
            PropertyDefinition temperature = Subscribe("Process.Temperature", 20.0);
            Assert.Empty(_connector.ReadValueArray(temperature.PropertyLDAPAddress, temperature.Name, 0, out good));
            Assert.False(good);
        }

        [Fact]
        public void ServerShutdown_MarksValuesDisconnectedUntilTheServerIsBack()
        {
            PropertyDefinition temperature = Subscribe("Process.Temperature", 40.0);
            PropertyDefinition speed = Subscribe("Process.Speed", 40);
            Read(temperature, PlatformQuality.Good);
            Read(speed, PlatformQuality.Good);

            // While the server is down, reads must report PlatformDisConnected, and Read also
            // checks that good is false.
            PlatformServer.Current.Shutdown();
            try
            {
                Read(temperature, PlatformQuality.PlatformDisConnected);
                Read(speed, PlatformQuality.PlatformDisConnected);
            }
            finally
            {
                // In a finally block so that later tests, which share the server, find it running
                // even if an assertion fails.
                PlatformServer.Current.Start();
            }

            // After the restart, the value set before the shutdown is read again with Good
            // quality, and a fresh write is picked up.
            Assert.Equal(40.0, Read(temperature, PlatformQuality.Good));
            PlatformServer.Current.SetValue(temperature.PropertyLDAPAddress, temperature.Name, 41.5);
            Assert.Equal(41.5, Read(temperature, PlatformQuality.Good));
        }

        [Fact]
        public void Disconnect_StopsTheServerStatusThread()
        {
            Assert.NotNull(_connector.GetRootEquipmentDefinition());
            // Reads the private field by name, so renaming _serverStatusThread breaks this test.
            Thread statusThread = (Thread)typeof(PlatformOPCConnector)
                .GetField("_serverStatusThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_connector);
            Assert.True(statusThread.IsAlive);

            _connector.Disconnect();
            // Join returns false if the thread is still alive after five seconds.
            Assert.True(statusThread.Join(5000));
        }

        private static string[] Children(EquipmentDefinition definition)
        {
            // Walks the children by index up to NumberOfChildren and collects their names.
            return Enumerable.Range(0, definition.NumberOfChildren).Select(i => definition.GetChildDefinition(i).Name).ToArray();
        }

        private static string[] Properties(EquipmentDefinition definition)
        {
            // GetPropertyName is used as a method group over the indexes 0 to NumberOfProperties -
            // 1.
            return Enumerable.Range(0, definition.NumberOfProperties).Select(definition.GetPropertyName).ToArray();
        }

        /// <summary>Sets the property's value on the server, then subscribes to it.</summary>
        private PropertyDefinition Subscribe(string property, object value)
        {
            PropertyDefinition definition = _connector.GetPropertyDefinition(Mixer + property);
            PlatformServer.Current.SetValue(definition.PropertyLDAPAddress, definition.Name, value);
            Assert.True(_connector.AddItem(definition.PropertyLDAPAddress, definition.Name));
            return definition;
        }

        private object Read(PropertyDefinition definition, PlatformQuality quality)
        {
            bool good;
            // The cast assumes the connector returns a ProcessValue; a null result would fail at
            // value.Quality, so this helper is only used where a value is expected.
            ProcessValue value = (ProcessValue)_connector.ReadValue(definition.PropertyLDAPAddress, definition.Name, out good);
            Assert.Equal(quality, value.Quality);
            Assert.Equal(quality == PlatformQuality.Good, good);
            return value.ObjectValue;
        }
    }
}
