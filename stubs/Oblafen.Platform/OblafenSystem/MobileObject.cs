// Stand-in for the platform's mobile objects (Oblafen.Platform.Core.OblafenSystem.MobileObject), not the real platform code.
using System;
using System.IO;
using System.Xml.Serialization;
using Oblafen.Platform.Core.OblafenSystem.Storage;

namespace Oblafen.Platform.Core.OblafenSystem.MobileObject
{
    /// <summary>An object turned into XML text so it can travel between processes and be stored.</summary>
    public class MobileObject
    {
        public MobileObject(object value)
        {
            if (value == null)
                return;
            var writer = new StringWriter();
            new XmlSerializer(value.GetType()).Serialize(writer, value);
            MobileStorage = writer.ToString();
            ObjectData = new MobileObjectData { TypeName = value.GetType().AssemblyQualifiedName, Storage = MobileStorage };
        }

        /// <summary>The object's XML text, or null for no object.</summary>
        public string MobileStorage { get; private set; }

        public MobileObjectData ObjectData { get; private set; }
    }

    /// <summary>A mobile object's type and XML text.</summary>
    [Serializable]
    public class MobileObjectData
    {
        public string TypeName { get; set; }

        public string Storage { get; set; }

        /// <summary>The object again, read back from its XML text.</summary>
        public object GetObject()
        {
            return Serialize.Deserializer(new StringReader(Storage), Type.GetType(TypeName, true));
        }
    }
}
