/*
 * Saves Lua tables into XML elements of LocalDataManager.DataDoc with ToXml and loads them back
 * with ToLua. ToXml writes every supported entry, while ToLua uses the table it is given as a
 * schema: only keys already in that table are read, and each key's current value type decides how
 * the XML text is parsed. Both treat a table as an array when the text of its first key parses as
 * an integer, and as a map otherwise. Array elements that are tables are rebuilt from copies of
 * the first element, made by the Lua function CloneSimpleTable.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using LuaInterface;
using SLua;

using SimpleFramework;


public class LuaTableHelper
{
    static private Dictionary<string, int> kb;
    static private Dictionary<string, int> kc;

    /// <summary>
    /// String keys become attributes and nested tables become child elements. A table whose first
    /// key parses as an integer is saved as a list of "child" elements; number and string items
    /// are saved as the child's text.
    /// </summary>
    static public XmlElement ToXml(LuaTable table, string elementName)
    {
        XmlElement element = XmlHelper.createElement(LocalDataManager.DataDoc, elementName);

        ICollection keys = table.Keys;
        // An empty table gives an element with no attributes or children.
        if (keys.Count <= 0)
            return element;

        ArrayList keysList = new ArrayList(keys);

        object key0 = keysList[0];
        int _index = 0;
        // Only the first key in Keys order is tested; in a mixed table the per-key checks below
        // then reject the other kind and return null.
        bool isArray = int.TryParse(key0.ToString(), out _index);

        int count = keysList.Count;
        if (!isArray)
        {
            for (int j = 0; j < count; j++)
            {
                object key = keysList[j];
                string keyTypeName = key.GetType().Name;
                // In a map every key must be a string; any other key logs an error and the whole
                // result becomes null.
                if (keyTypeName != "String")
                {
                    Debug.LogError(string.Format("LuaTableHelper ToXml data key format error:{0},{1}", key.ToString(), keyTypeName));
                    return null;
                }

                object value = table[key];
                string valueTypeName = value.GetType().Name;

                // Example: {name = "a", hp = 10, items = {1, 2}} becomes an element with
                // attributes name="a" and hp="10" and an items child holding two child elements
                // with texts 1 and 2. Any value type with no case here, such as Boolean, is not
                // written.
                switch (valueTypeName)
                {
                    case "String":
                        XmlHelper.setAttribute(element, key.ToString(), value.ToString());
                        break;
                    case "Double":
                        XmlHelper.setAttribute(element, key.ToString(), value.ToString());
                        break;
                    case "LuaTable":
                        XmlElement xmlEle = ToXml((LuaTable)value, key.ToString());
                        element.AppendChild(xmlEle);
                        break;
                    case "LuaFunction":
                        //处理function不方便，简化为值为空
                        break;
                }
            }
        }
        else
        {
            object key0Value = keysList[0];
            object valueTemp = table[key0Value];
            string valueTypeName = valueTemp.GetType().Name;
            // An unexpected element type is only logged; the loop still runs and writes such
            // values as child text.
            if (valueTypeName != "LuaTable" && valueTypeName != "Double" && valueTypeName != "String")
            {
                Debug.LogError(string.Format("LuaTableHelper ToXml data array valueTypeName format error:{0},{1}", key0Value.ToString(), valueTypeName));

            }
            for (int i = 0; i < count; i++)
            {
                object key = keysList[i];
                string keyTypeName = key.GetType().Name;
                // Array keys must arrive as Double and every element must share the first
                // element's type, otherwise the whole result becomes null.
                if (keyTypeName != "Double")
                {
                    Debug.LogError(string.Format("LuaTableHelper ToXml data array key format error:{0},{1}", key.ToString(), keyTypeName));
                    return null;
                }

                object value = table[key];
                string valueTypeName2 = value.GetType().Name;
                if (valueTypeName2 != valueTypeName)
                {
                    Debug.LogError(string.Format("LuaTableHelper ToXml data array value format error:{0},{1},{2}", key.ToString(), valueTypeName, valueTypeName2));
                    return null;
                }
                if (valueTypeName != "LuaTable")
                {
                    XmlHelper.addChildElement(LocalDataManager.DataDoc, element, "child", value.ToString());
                    continue;
                }
                LuaTable tableTemp = (LuaTable)value;
                // Table elements recurse into elements named child, in the order Keys returns
                // them.
                XmlElement xmlEle = ToXml(tableTemp, "child");
                element.AppendChild(xmlEle);
            }
        }
        return element;
    }

    /// <summary>
    /// Fills table in place from xmlElement, which should come from ToXml with a table of the same
    /// shape; the table must already hold every key to restore, with values of the right type.
    /// </summary>
    static public void ToLua(XmlElement xmlElement, LuaTable table)
    {
        ICollection tableKeys = table.Keys;
        ArrayList keysList = new ArrayList(tableKeys);
        if (keysList.Count <= 0)
            return;

        object key0 = keysList[0];
        int _index = 0;
        //判断是否是数组
        bool isArray = int.TryParse(key0.ToString(), out _index);

        int count = keysList.Count;
        if (!isArray)
        {
            for (int j = 0; j < count; j++)
            {
                object key = keysList[j];
                string keyTypeName = key.GetType().Name;
                // A non-string key stops loading with an error, and keys handled before it stay
                // updated.
                if (keyTypeName != "String")
                {
                    Debug.LogError(string.Format("LuaTableHelper ToXml data key format error:{0},{1}", key.ToString(), keyTypeName));
                    return;
                }

                object value = table[key];
                string valueTypeName = value.GetType().Name;

                switch (valueTypeName)
                {
                    case "String":
                        string strAttr = XmlHelper.getAttribute(xmlElement, key.ToString());
                        // A missing or empty attribute leaves the current Lua value unchanged.
                        if (!string.IsNullOrEmpty(strAttr))
                            table[key] = strAttr;
                        break;
                    case "Double":
                        string doubleAttr = XmlHelper.getAttribute(xmlElement, key.ToString());
                        if (!string.IsNullOrEmpty(doubleAttr))
                        {
                            // double.Parse throws on text that is not a number in the current
                            // culture.
                            double db = double.Parse(doubleAttr);
                            table[key] = db;
                        }
                        break;
                    case "LuaTable":
                        // getItem treats the key as an XPath expression and takes the first
                        // matching child; the nested table is updated in place.
                        XmlElement element = XmlHelper.getItem(xmlElement, key.ToString());
                        if (element != null)
                            ToLua(element, (LuaTable)(table[key]));
                        break;
                    case "LuaFunction":
                        //处理function不方便，简化为值为空
                        break;
                }
            }
        }
        else
        {
            object key0Value = keysList[0];

            object valueTemp = table[key0Value];
            string valueTypeName = valueTemp.GetType().Name;
            if (valueTypeName != "LuaTable" && valueTypeName != "Double" && valueTypeName != "String")
            {
                Debug.LogError(string.Format("LuaTableHelper ToXml data array valueTypeName format error:{0},{1}", key0Value.ToString(), valueTypeName));
            }
            // Number and string items are read from each child's text, in child order from index 1.
            if (valueTypeName == "Double" || valueTypeName == "String")
            {
                XmlNodeList valueList = xmlElement.ChildNodes;
                for (int i = 0; i < valueList.Count; i++)
                {
                    if (valueTypeName == "Double")
                    {
                        // Entries past the number of children keep their old values, since nothing
                        // is removed.
                        table[i + 1] = double.Parse(valueList[i].InnerText);
                    }
                    else
                    {
                        table[i + 1] = valueList[i].InnerText;
                    }
                }
                return;
            }
            // For arrays of tables, the first element serves as the template for every child.
            LuaTable tableTemp = (LuaTable)valueTemp;
            ArrayList indexKeys = new ArrayList(tableTemp.Keys);
            tableTemp = cloneTable(tableTemp);

            XmlNodeList childList = xmlElement.ChildNodes;
            int childCount = childList.Count;
            for (int i = 0; i < childCount; i++)
            {
                // Each child node must be an element; a text or comment node here makes the cast
                // throw.
                XmlElement element = (XmlElement)childList[i];
                // Each child is loaded into its own copy of the template, so values absent from
                // one child's XML come from the template and not from another child.
                LuaTable tt = cloneTable(tableTemp);
                ToLua(element, tt);
                table[i + 1] = tt;
            }
        }
    }

    static public LuaTable cloneTable(LuaTable tab)
    {
        // Calls the Lua function CloneSimpleTable in main and returns its first result as the
        // copy.
        LuaTable tb = (LuaTable)LuaManager.callFunction("main", "CloneSimpleTable", tab)[0];
        return tb;
    }
}
