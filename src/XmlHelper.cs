/*
 * Small static wrappers over System.Xml that find, read and write child elements and attributes.
 * Missing attributes and null node values read as empty strings.
 */
using System;
using UnityEngine;
using System.Xml;


public class XmlHelper
{
    static public XmlElement getItem(XmlNode xmlElement, string childName)
    {
        // childName is an XPath expression evaluated from xmlElement; the first match is returned,
        // null when nothing matches, and a match that is not an element makes the cast throw.
        return (XmlElement)xmlElement.SelectSingleNode(childName);
    }

    static public string getAttribute(XmlNode xmlElement, string name)
    {
        string str = string.Empty;
        // The node must be an element, or the cast throws; an absent attribute and an empty one
        // both read as empty.
        XmlElement element = (XmlElement)(xmlElement);
        if (element.HasAttribute(name))
            str = element.GetAttribute(name);
        return str;
    }

    static public void setAttribute(XmlNode xmlElement, string name, string value)
    {
        XmlElement element = (XmlElement)(xmlElement);
        element.SetAttribute(name, value);

    }

    static public string getValue(XmlNode xmlElement)
    {
        // For an element node Value is null in System.Xml, so this returns empty; element text is
        // reached through InnerText, as the child setters below use.
        string str = xmlElement.Value;
        if (str == null) 
            str = String.Empty;
        return str;
    }

    static public void setValue(XmlNode xmlElement, string value)
    {
        xmlElement.Value = value;
    }

    static public XmlElement setChildElement(XmlDocument doc, XmlNode parent, string childName, string value)
    {
        // Reuses the first child matching childName and replaces its text, appending a new element
        // only when none matches.
        XmlElement element = (XmlElement)parent.SelectSingleNode(childName);
        if (element == null)
        {
            element = createElement(doc, childName);
            parent.AppendChild(element); 
        }
        element.InnerText = value;
        return element;     
    }

    static public XmlElement addChildElement(XmlDocument doc, XmlNode parent, string childName, string value)
    {
        // Always appends a new element, even when one of that name exists; a null or empty value
        // leaves it with no text.
        XmlElement element = createElement(doc, childName);
        parent.AppendChild(element);
        if (!string.IsNullOrEmpty(value))
            element.InnerText = value;
        return element;
    }

    static public XmlElement createElement(XmlDocument doc, string childName)
    {
        return doc.CreateElement(childName);
    }


}
