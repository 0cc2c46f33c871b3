/*
 * Holds the props of one barrier unit. The constructor seeds the list with the prop built from id
 * 0.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class DataUnit : XlsDataBase
{
	public List<DataProp> Props;

	public DataUnit()
	{
		Props = new List<DataProp>();
		addProp(0);
	}

	/// <summary>
	/// If the last prop's Id is zero or less, it is removed before the new prop is appended. This
	/// lets a placeholder, such as the seed from the constructor, be replaced instead of kept next
	/// to the new prop.
	/// </summary>
	public DataProp addProp(int id)
	{
		int index = Props.Count;
		if (index > 0 && Props[index - 1].Id <= 0)
		{
			Props.RemoveAt(index - 1);
		}
		DataProp prop = new DataProp(id);
		Props.Add(prop);
		return prop;
	}
}
