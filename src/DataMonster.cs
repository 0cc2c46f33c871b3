/*
 * Loads one monster row from the Lua monster table. The constructor finds each column's position
 * by its header name and parses the values into fields. Name and ImageId are base-class members.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

public class DataMonster : XlsDataBase
{
	public enum MonsterType
	{
		E_Monster = 1,
		E_Boss = 2,
		E_Escape = 3,
		E_StayAttack = 4,	/// 静止＋发射
		E_StayEscape = 5,	/// 静止＋逃跑
		E_Forward = 6, /// 向前移动,不会为难玩家
	}


	public MonsterType MType;
	public int HP = 1;
	public int Attack = 1;
	public int HPGrow = 1;
	public int AttackGrow = 1;
	public int RewardId;
	public int Skill1Id;
	public int Skill2Id;
	public int Skill3Id;
	public Vector3 MoveSpeed;
	public float SkillSpeed;
	public int Level;
	public int Score;
	public int ScoreAdd;

	public static string LUANAME = "xlsdata/ld_monster";
	public DataMonster(int id)
	{
		Id = id;
		string callFunc = "LuaData_monster.getValue";
		string keyCallFunc = "LuaData_monster.getKeysInfo";
		LuaData lua = LuaManager.Instance[LUANAME];
		LuaFunction func = lua.getFunction(callFunc);
		LuaFunction keyFunc = lua.getFunction(keyCallFunc);
		var keys = keyFunc.Call();
		var values = func.Call(Id);
		// Each lookup throws KeyNotFoundException if the table has no column with that header.
		Dictionary<string, int> keysInfo = XlsDataBase.getKeysInfo(keys);
		int typeIndex = keysInfo["Type"];
		int nameIndex = keysInfo["name"];
		int imageIndex = keysInfo["image"];
		int HPIndex = keysInfo["HP"];
		int attackIndex = keysInfo["attack"];
		int HPGrowIndex = keysInfo["hpgrow"];
		int AttackGrowIndex = keysInfo["attackgrow"];
		int rewardIndex = keysInfo["drop"];
		int skill1Index = keysInfo["skill1"];
		int skill2Index = keysInfo["skill2"];
		int skill3Index = keysInfo["skill3"];
		int MoveSpeedIndex = keysInfo["move_speed"];
		int SkillSpeedIndex = keysInfo["skill_speed"];
		int LevelIndex = keysInfo["lv"];
		int ScoreIndex = keysInfo["scroll"];
		int ScoreAddIndex = keysInfo["scrollgrow"];

		// Only the z component is read from move_speed, so x and y stay 0.
		MoveSpeed = Vector3.zero;
		MType = (MonsterType)int.Parse(values[typeIndex].ToString());
		Name = values[nameIndex].ToString();
		ImageId = int.Parse(values[imageIndex].ToString());
		HP = int.Parse(values[HPIndex].ToString());
		Attack = int.Parse(values[attackIndex].ToString());
		RewardId = int.Parse(values[rewardIndex].ToString());
		Skill1Id = int.Parse(values[skill1Index].ToString());
		Skill2Id = int.Parse(values[skill2Index].ToString());
		Skill3Id = int.Parse(values[skill3Index].ToString());
		MoveSpeed.z = float.Parse(values[MoveSpeedIndex].ToString());
		SkillSpeed = float.Parse(values[SkillSpeedIndex].ToString());
		Level = int.Parse(values[LevelIndex].ToString());

		HPGrow = int.Parse(values[HPGrowIndex].ToString());
		AttackGrow = int.Parse(values[AttackGrowIndex].ToString());
		// Score and ScoreAdd come from the columns named scroll and scrollgrow.
		Score = int.Parse(values[ScoreIndex].ToString());
		ScoreAdd = int.Parse(values[ScoreAddIndex].ToString());
	}
}
