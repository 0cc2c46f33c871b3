//----------------------------------------------
//  游戏数据的基类
//------------------------------------------------
using System;
using System.Collections;											// list
using System.Reflection;											// 程序集
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for local data records. It holds an object id, exposed as Id, and converts values to
/// and from strings by CLR type name (Type.Name, such as "Int32"). TypeFunc maps a type name to a
/// value-to-string writer. TypeFunc2 maps a type name, or "ArrayList_" plus an item type name, to a
/// string-to-value reader. Both tables are static, built on first use and shared by all subclasses.
/// </summary>
public class LocalDataBase
{
	protected delegate string		getValueFunc(object obj);	
	protected int					m_ObjectId;
	
	/// <summary>
	/// Stays null until the first TypeFunc call fills it; the delegates stored in it stay bound to
	/// whichever instance built the table, and the converters read no instance fields, so the
	/// result does not depend on that instance.
	/// </summary>
	protected static Dictionary<string, getValueFunc> m_typeInfo = null;

	protected string ObjectToString(string typeName, object obj)
	{
		// An unknown type name returns the empty string instead of throwing; for example,
		// "Boolean" is not in the table, so a bool is written as "".
		getValueFunc getValue = TypeFunc(typeName);
		string str = string.Empty;
		if (getValue == null)
		{
			return str;
		}
        str = getValue(obj);
		return str;
	}

	protected string BaseValueToString(object obj)
	{
		if (obj == null)
		{
			return string.Empty;
		}
		string str = obj.ToString();
		return str;
	}

	/// <summary>
	/// Returns the Type.Name of the first item, for example "Int32" for a list of ints, which
	/// matches the suffix after "ArrayList_" in TypeFunc2. An empty list gives the empty string,
	/// and a null first item throws on GetType.
	/// </summary>
	protected string getArrayItemTypeName(object obj)
	{
		if (obj == null)
		{
			return string.Empty;
		}
		string str = string.Empty;
		ArrayList list = (ArrayList)obj;
		int count = list.Count;
		if (count > 0)
		{
			object o = list[0];
			str = o.GetType().Name;
		}
		return str;
	}
	
	/// <summary>
	/// Joins the items with '|'. For [1,2,3] the loop builds "|1|2|3", and Remove(0, 1) drops the
	/// leading separator, giving "1|2|3". An empty list stays "", and a null item throws on
	/// ToString.
	/// </summary>
	protected string ArrayListToString(object obj)
	{
		if (obj == null)
		{
			return string.Empty;
		}
		string str = string.Empty;
		ArrayList list = (ArrayList)obj;
		int count = list.Count;
		for ( int i = 0; i < count; ++i)
		{
			object o = list[i];
			str = string.Format("{0}|{1}", str, o.ToString());
		}
		if (!string.IsNullOrEmpty(str))
		{
			str = str.Remove(0, 1);
		}
		return str;
	}

	//----------------------------------------------
	//  类型转换：按照类型调用对应的转换函数
	//------------------------------------------------
	protected getValueFunc TypeFunc(string typeName)
	{
		// Only scalar types and String are here, all mapped to BaseValueToString; any ArrayList
		// type name returns null.
		if (m_typeInfo == null)
		{
			m_typeInfo = new Dictionary<string, getValueFunc>();

			m_typeInfo.Add("Int32",			BaseValueToString);
			m_typeInfo.Add("Single",		BaseValueToString);
			m_typeInfo.Add("Double",		BaseValueToString);
			m_typeInfo.Add("Int64",			BaseValueToString);
			m_typeInfo.Add("Byte",			BaseValueToString);
			m_typeInfo.Add("Char",			BaseValueToString);
			m_typeInfo.Add("UInt32",		BaseValueToString);
			m_typeInfo.Add("UInt64",		BaseValueToString);
			m_typeInfo.Add("String",		BaseValueToString);
		}
		if (m_typeInfo.ContainsKey(typeName))
		{
			return m_typeInfo[typeName];
		}
		else
		{
			return null;
		}
	}
	
	protected delegate object	setValueFunc(string str);
	protected static Dictionary<string, setValueFunc> m_typeInfo2 = null;
	/// <summary>
	/// Array readers exist only for the numeric item types; "ArrayList_Char" and "ArrayList_String"
	/// are absent, so they return null, like any unknown name.
	/// </summary>
	protected setValueFunc TypeFunc2(string typeName)
	{
		if (m_typeInfo2 == null)
		{
			m_typeInfo2 = new Dictionary<string, setValueFunc>();
			
			m_typeInfo2.Add("Int32", StringToInt);
			m_typeInfo2.Add("Single", StringToFloat);
			m_typeInfo2.Add("Double", StringToDouble);
			m_typeInfo2.Add("Int64", StringToLong);
			m_typeInfo2.Add("Byte", StringToByte);
			m_typeInfo2.Add("Char", StringToChar);
			m_typeInfo2.Add("UInt32", StringToUInt);
			m_typeInfo2.Add("UInt64", StringToULong);
			m_typeInfo2.Add("String", StringToString);
			
			m_typeInfo2.Add("ArrayList_Int32", StringToIntArray);
			m_typeInfo2.Add("ArrayList_Single", StringToFloatArray);
			m_typeInfo2.Add("ArrayList_Double", StringToDoubleArray);
			m_typeInfo2.Add("ArrayList_Int64", StringToLongArray);
			m_typeInfo2.Add("ArrayList_Byte", StringToByteArray);
			m_typeInfo2.Add("ArrayList_UInt32", StringToUIntArray);
			m_typeInfo2.Add("ArrayList_UInt64", StringToULongArray);
			
		}
		if (m_typeInfo2.ContainsKey(typeName))
		{
			return m_typeInfo2[typeName];
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// An unknown type name yields the string "error" rather than null or an exception.
	/// </summary>
	protected object StringToObject(string typeName, string str)
	{
		setValueFunc setValue = TypeFunc2(typeName);
		if (setValue == null)
		{
			return "error";
		}
		object obj = setValue(str);
		return obj;
	}
	
	
	/// <summary>
	/// Any parse failure (bad format, overflow or null) is logged and turns into 0 of the matching
	/// type, so a corrupt value reads as zero instead of stopping the load; the other scalar
	/// readers below follow the same rule.
	/// </summary>
	protected object StringToInt(string str)
	{
		try
		{
			int temp = int.Parse(str);
			return temp;
		}
		catch (Exception e)
		{
            Debug.LogException(e);
		}
		return 0;
	}
	
	
	/// <summary>
	/// float.Parse uses the current culture's decimal separator, so "1.5" written by ToString reads
	/// back the same only when writing and reading use the same culture.
	/// </summary>
	protected object StringToFloat(string str)
	{
		try
		{
			float temp = float.Parse(str);
			return temp;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		return (float)0;
	}
	
	protected object StringToDouble (string str)
	{
		try
		{
			double temp = double.Parse(str);
			return temp;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		return (double)0;
	}
	
	/// <summary>
	/// char.Parse needs exactly one character; "" or "ab" falls back to char 0.
	/// </summary>
	protected object StringToChar (string str)
	{
		try
		{
			char temp = char.Parse(str);
			return temp;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		return (char)0;
	}
	
	/// <summary>
	/// Values outside 0..255, such as "256", overflow and fall back to 0.
	/// </summary>
	protected object StringToByte (string str)
	{
		try
		{
			byte temp = byte.Parse(str);
			return temp;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		return (byte)0;
	}

	protected object StringToLong (string str)
	{
		try
		{
			long temp = long.Parse(str);
			return temp;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		return (long)0;
	}
	
	/// <summary>
	/// Negative input such as "-1" overflows for the unsigned types and gives 0.
	/// </summary>
	protected object StringToUInt (string str)
	{
		try
		{
			uint temp = uint.Parse(str);
			return temp;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		return (uint)0;
	}
	
	protected object StringToULong (string str)
	{
		try
		{
			ulong temp = ulong.Parse(str);
			return temp;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		return (ulong)0;
	}

	protected object StringToString(string str)
	{
		return str;
	}
	

	protected object StringToIntArray(string str)
	{
		// Splits on '|', the separator ArrayListToString writes. Empty pieces are dropped, so the
		// empty string an empty list is written as reads back as an empty list.
		string[] args = str.Split(new char[] { "|"[0] }, StringSplitOptions.RemoveEmptyEntries);
		int length = args.Length;
		ArrayList returnArray = new ArrayList();
		for (int i = 0; i < length; i++)
		{
			string temp	= args[i];
			// Each piece goes through StringToInt, so a bad piece becomes 0 instead of failing the
			// whole list: "1|x|3" gives [1,0,3].
			int item	= (int)StringToInt(temp);
			returnArray.Add(item);
		}
		return returnArray;
	}
	
	protected object StringToFloatArray(string str)
	{
		// Same split and per-item fallback as StringToIntArray; a null str throws here, because
		// Split is called on it before any parsing.
		string[] args = str.Split(new char[] { "|"[0] }, StringSplitOptions.RemoveEmptyEntries);
		int length = args.Length;
		ArrayList returnArray = new ArrayList();
		for (int i = 0; i < length; i++)
		{
			string temp	= args[i];
			float item	= (float)StringToFloat(temp);
			returnArray.Add(item);
		}
		return returnArray;
	}
	
	protected object StringToDoubleArray(string str)
	{
		string[] args = str.Split(new char[] { "|"[0] }, StringSplitOptions.RemoveEmptyEntries);
		int length = args.Length;
		ArrayList returnArray = new ArrayList();
		for (int i = 0; i < length; i++)
		{
			string temp	= args[i];
			double item	= (double)StringToDouble(temp);
			returnArray.Add(item);
		}
		return returnArray;
	}
	
	protected object StringToByteArray(string str)
	{
		string[] args = str.Split(new char[] { "|"[0] }, StringSplitOptions.RemoveEmptyEntries);
		int length = args.Length;
		ArrayList returnArray = new ArrayList();
		for (int i = 0; i < length; i++)
		{
			string temp	= args[i];
			byte item	= (byte)StringToByte(temp);
			returnArray.Add(item);
		}
		return returnArray;
	}
	
	protected object StringToLongArray(string str)
	{
		string[] args = str.Split(new char[] { "|"[0] }, StringSplitOptions.RemoveEmptyEntries);
		int length = args.Length;
		ArrayList returnArray = new ArrayList();
		for (int i = 0; i < length; i++)
		{
			string temp	= args[i];
			long item	= (long)StringToLong(temp);
			returnArray.Add(item);
		}
		return returnArray;
	}
	
	protected object StringToUIntArray(string str)
	{
		string[] args = str.Split(new char[] { "|"[0] }, StringSplitOptions.RemoveEmptyEntries);
		int length = args.Length;
		ArrayList returnArray = new ArrayList();
		for (int i = 0; i < length; i++)
		{
			string temp	= args[i];
			uint item	= (uint)StringToUInt(temp);
			returnArray.Add(item);
		}
		return returnArray;
	}

	protected object StringToULongArray(string str)
	{
		string[] args = str.Split(new char[] { "|"[0] }, StringSplitOptions.RemoveEmptyEntries);
		int length = args.Length;
		ArrayList returnArray = new ArrayList();
		for (int i = 0; i < length; i++)
		{
			string temp	= args[i];
			ulong item	= (ulong)StringToULong(temp);
			returnArray.Add(item);
		}
		return returnArray;
	}

	//----------------------------------------------
	//  类型创建为Object（反射）
	//------------------------------------------------
	protected object createObject(Type type)
	{
		// 类型转换成类型对应的程序集
		Assembly assembly = type.Assembly;
		// 根据程序集和类型名创建类型对应的实体
		
		string name		= type.FullName;
        // The type is looked up by full name in its own assembly and built with its public
        // parameterless constructor.
        return assembly.CreateInstance(name);
	}

	/// <summary>
	/// Id wraps m_ObjectId, which stays 0 unless set; LocalTask's constructor sets it to -1 through
	/// this property.
	/// </summary>
	public int Id
	{
		get { return m_ObjectId;}
		set{m_ObjectId = value;}
	}
}
