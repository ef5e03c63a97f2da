// Replacement of Bentley.APModeling.Controls.ObjectXMLSerializer<T>: saves an object to an XML file and
// loads it back, with the XmlSerializer.
using System.IO;
using System.Xml.Serialization;

namespace Bentley.APModeling.Controls
{
    public static class ObjectXMLSerializer<T> where T : class
    {
        static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(T));

        public static void Save(T value, string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
                s_serializer.Serialize(writer, value);
        }

        public static T Load(string path)
        {
            using (StreamReader reader = new StreamReader(path))
                return (T)s_serializer.Deserialize(reader);
        }
    }
}
