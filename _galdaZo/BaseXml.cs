/*
 * Gives derived XML readers one shared XmlDocument that resolves no external resources, plus a
 * namespace manager bound to its name table.
 */
using System.Xml;
using System.Xml.XPath;

namespace _galdaZo
{
    public class BaseXml
    {
        public BaseXml()
        {
            xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            namespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);        
        }

        protected XmlDocument xmlDocument;
        protected XmlNamespaceManager namespaceManager;
    }
}
