using System;

/// <summary>
/// Tells which static table and column a local data field is filled from.
/// </summary>
[AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
public class DataTableAttribute : Attribute
{
	public string m_table;
	public string m_column;
	public DataTableAttribute(string table, string column)
	{
		m_table = table;
		m_column = column;
	}
}
