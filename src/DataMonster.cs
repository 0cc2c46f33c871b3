using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

/// <summary>
/// One monster row. Column positions are looked up by name, so column order can change, but
/// renaming a column throws KeyNotFoundException.
/// </summary>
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
		string luaFunc1 = "LuaData_monster.getValue";
		string luaFunc2 = "LuaData_monster.getKeysInfo";
		LuaData lua = LuaManager.Instance[LUANAME];
		LuaFunction f1 = lua.getFunction(luaFunc1);
		LuaFunction f2 = lua.getFunction(luaFunc2);
		var info = f2.Call();
		var d = f1.Call(Id);
		Dictionary<string, int> info2 = XlsDataBase.getKeysInfo(info);
		int typeIndex = info2["Type"];
		int nameIndex = info2["name"];
		int imageIndex = info2["image"];
		int HPIndex = info2["HP"];
		int attackIndex = info2["attack"];
		int HPGrowIndex = info2["hpgrow"];
		int AttackGrowIndex = info2["attackgrow"];
		int rewardIndex = info2["drop"];
		int skill1Index = info2["skill1"];
		int skill2Index = info2["skill2"];
		int skill3Index = info2["skill3"];
		int MoveSpeedIndex = info2["move_speed"];
		int SkillSpeedIndex = info2["skill_speed"];
		int LevelIndex = info2["lv"];
		// The score columns are named "scroll" and "scrollgrow" in the table.
		int ScoreIndex = info2["scroll"];
		int ScoreAddIndex = info2["scrollgrow"];

		// Only forward (z) speed is read. x and y stay 0.
		MoveSpeed = Vector3.zero;
		MType = (MonsterType)int.Parse(d[typeIndex].ToString());
		Name = d[nameIndex].ToString();
		ImageId = int.Parse(d[imageIndex].ToString());
		HP = int.Parse(d[HPIndex].ToString());
		Attack = int.Parse(d[attackIndex].ToString());
		RewardId = int.Parse(d[rewardIndex].ToString());
		Skill1Id = int.Parse(d[skill1Index].ToString());
		Skill2Id = int.Parse(d[skill2Index].ToString());
		Skill3Id = int.Parse(d[skill3Index].ToString());
		MoveSpeed.z = float.Parse(d[MoveSpeedIndex].ToString());
		SkillSpeed = float.Parse(d[SkillSpeedIndex].ToString());
		Level = int.Parse(d[LevelIndex].ToString());

		HPGrow = int.Parse(d[HPGrowIndex].ToString());
		AttackGrow = int.Parse(d[AttackGrowIndex].ToString());
		Score = int.Parse(d[ScoreIndex].ToString());
		ScoreAdd = int.Parse(d[ScoreAddIndex].ToString());
	}
}
