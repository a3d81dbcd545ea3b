/*
 * Finds or adds XML elements, optionally matched by one attribute value. The search uses .// so
 * any descendant of rootNode matches, but a missing element is appended as a direct child of
 * rootNode.
 */
using System.Xml;
using UnityEditor;

public class XMLHelper {

    public static XmlElement GetOrCreateElement(XmlNode rootNode, XmlDocument document, string name)
    {
        string xPath = ".//" + name;

        XmlNode result = rootNode.SelectSingleNode(xPath);

        if(result as XmlElement == null){
            result = document.CreateElement(name);
            rootNode.AppendChild(result);
        }

        return result as XmlElement;
    }

    public static XmlElement GetOrCreateElementWithAttribute(XmlNode rootNode, XmlDocument document, string name, string attributeName, string attributeValue)
    {
        // A value containing an apostrophe is wrapped in double quotes instead, so it's becomes
        // "it's" in the XPath predicate.
        string quotedValue = (attributeValue != null && attributeValue.Contains("'")) ? "\"" + attributeValue + "\"" : "'" + attributeValue + "'";
        string xPath = ".//" + name + "[@" + attributeName + "=" + quotedValue + "]";

        XmlNode result = rootNode.SelectSingleNode(xPath);

        if (result as XmlElement == null)
        {
            result = document.CreateElement(name);

            (result as XmlElement).SetAttribute(attributeName, attributeValue);
            rootNode.AppendChild(result);
        }

        return result as XmlElement;
    }
}
