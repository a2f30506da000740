// Stand-in for the platform's storage helpers (Oblafen.Platform.Core.OblafenSystem.Storage), not the real platform code.
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Oblafen.Platform.Core.OblafenSystem.Storage
{
    /// <summary>Reads objects from their XML form.</summary>
    public static class Serialize
    {
        /// <summary>Reads an object from a file path or a URL.</summary>
        public static object Deserializer(string pathOrUrl, Type type)
        {
            using (var reader = XmlReader.Create(pathOrUrl))
                return new XmlSerializer(type).Deserialize(reader);
        }

        public static object Deserializer(TextReader reader, Type type)
        {
            return new XmlSerializer(type).Deserialize(reader);
        }

        /// <summary>Reads an object from an XML fragment of the given node type.</summary>
        public static object Deserializer(string xmlFragment, XmlNodeType fragmentType, XmlParserContext context, Type type)
        {
            using (var reader = new XmlTextReader(xmlFragment, fragmentType, context))
                return new XmlSerializer(type).Deserialize(reader);
        }
    }

    public static class FileUtils
    {
        public static bool FileExists(string path) { return File.Exists(path); }
    }
}
