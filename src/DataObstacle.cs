/*
 * Loads one obstacle row from the Lua obstacle table and parses its name, attack, image and three
 * speed components into fields.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;
using UnityEngine;

public class DataObstacle : XlsDataBase
{
	/// <summary>
	/// Header-name-to-position map, built by the first constructor call and shared by all instances
	/// after that.
	/// </summary>
	public static Dictionary<string, int> m_keyinfo;

	public float Attack;
	public int AttackGrow;
	public Vector3 MoveSpeed;

	public static string LUANAME = "xlsdata/ld_obstacle";
	public DataObstacle(int id)
	{
		Id = id;
		if (m_keyinfo == null)
		{
			m_keyinfo = new Dictionary<string, int>();
			object[] keyinfos = LuaManager.callFunction("xlsdata/ld_obstacle", "LuaData_obstacle.getKeysInfo");
			// getKeysInfo returns a flat array of name and position pairs, so entry 2i is a name
			// and entry 2i + 1 is its position.
			for (int i = 0; i < keyinfos.Length / 2; i++)
			{
				string key = keyinfos[i * 2].ToString();
				int value = Util.Int(keyinfos[i * 2 + 1]);
				// Dictionary.Add throws if a column name repeats.
				m_keyinfo.Add(key, value);
			}
		}


		object[] values = LuaManager.callFunction("xlsdata/ld_obstacle", "LuaData_obstacle.getValue", id);
		int typeIndex = m_keyinfo["Type"];
		int nameIndex = m_keyinfo["name"];
		int imageIndex = m_keyinfo["image"];
		int attackIndex = m_keyinfo["attack"];
		int AttackGrowIndex = m_keyinfo["attackgrow"];
		int MoveSpeedIndex_X = m_keyinfo["speed_x"];
		int MoveSpeedIndex_Y = m_keyinfo["speed_y"];
		int MoveSpeedIndex_Z = m_keyinfo["speed_z"];

		MoveSpeed = Vector3.zero;
		Name = values[nameIndex].ToString();
		Attack = float.Parse(values[attackIndex].ToString());
		AttackGrow = int.Parse(values[AttackGrowIndex].ToString());
		ImageId = int.Parse(values[imageIndex].ToString());
		float speedX = float.Parse(values[MoveSpeedIndex_X].ToString());
		float speedY = float.Parse(values[MoveSpeedIndex_Y].ToString());
		float speedZ = float.Parse(values[MoveSpeedIndex_Z].ToString());
		// Unlike DataMonster, all three speed components are read from separate columns.
		MoveSpeed = new Vector3(speedX, speedY, speedZ);
	}
}
