/*
 * Loads an XML document from a file path or URL and runs an XPath query against it. One method
 * returns the first match and the other returns every match. Each call loads and parses the
 * document again.
 */
using System.Xml;

namespace GarroVan.API
{
    public class XMLHelper
    {
        /// <summary>
        /// 从文件或网址读取xml,返回xpath对应的节点
        /// </summary>
        public static XmlNode GetXmlNodeByXpath(string xmlFile, string xpath)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(xmlFile);
            // SelectSingleNode returns null when nothing matches, so callers must check.
            return xmldoc.SelectSingleNode(xpath);
        }
        /// <summary>
        /// 从文件或网址读取xml,返回xpath对应的节点集合
        /// </summary>
        public static XmlNodeList GetXmlNodeListByXpath(string xmlFile, string xpath)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(xmlFile);
            // An empty list, not null, is returned when nothing matches.
            return xmldoc.SelectNodes(xpath);
        }
    }
}
