/*
 * Attaches a single Type to a field; at most one per field.
 */
using UnityEngine;
using System;

[AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
public class DataTypeAttribute:Attribute 
{
	public  Type  m_type;
	public DataTypeAttribute(Type  t)
	{
		m_type = t;
	}
}
