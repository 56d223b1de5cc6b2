/*
 * Converts objects to and from XML text with XmlSerializer. Serialization writes indented XML with
 * no declaration line, and deserialization reads a string back into a T.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Solritra.Integration.Infrastructure
{
    public static class XML
    {
        public static string Serialize<T>(T entity) where T : class
        {
            XmlWriterSettings set = new XmlWriterSettings();
            // The output begins directly with the root element, with no declaration line.
            set.OmitXmlDeclaration = true;
            set.Indent = true;

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, set))
                {
                    serializer.Serialize(xmlWriter, entity);

                    return textWriter.ToString();
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the text is not well-formed XML or its root
        /// element does not match the root expected for T.
        /// </summary>
        public static T Deserialize<T>(string xmlValue) where T : new()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (StringReader reader = new StringReader(xmlValue))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
