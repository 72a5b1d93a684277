using System.Xml;

/// <summary>
/// Reads XML text into an XMLNode tree: each element's attributes are stored under "@name" and its
/// child elements in an XMLNodeList under the element name, so the document element is "root>0".
/// </summary>
public class XMLParser {
    public XMLNode Parse(string content) {
        XmlDocument document = new XmlDocument();
        document.LoadXml(content);
        XMLNode rootNode = new XMLNode();
        AddChildren(rootNode, document);
        return rootNode;
    }

    private void AddChildren(XMLNode node, XmlNode source) {
        foreach (XmlNode child in source.ChildNodes) {
            if (child.NodeType != XmlNodeType.Element) {
                continue;
            }
            XMLNode childNode = new XMLNode();
            foreach (XmlAttribute attribute in child.Attributes) {
                childNode["@" + attribute.Name] = attribute.Value;
            }
            AddChildren(childNode, child);
            XMLNodeList list = node[child.Name] as XMLNodeList;
            if (list == null) {
                list = new XMLNodeList();
                node[child.Name] = list;
            }
            list.Push(childNode);
        }
    }
}
