using LuaInterface;
using SimpleFramework;
using SLua;
using UnityEngine;

/// <summary>
/// Short-lived area attack that removes itself one second after Start.
/// </summary>
public class AoeDamage : ObjectBase {

    private void Start()
    {
        Invoke("DestroySelf", 1.0f);
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }

	/// <summary>
	/// Damage is the role's attack scaled by its first skill's value, truncated to int. For
	/// example, attack 100 and value 0.5 give 150.
	/// </summary>
	public int GetAttack() {
		// Teach mode uses a fixed role for each app name, and any other app name gives 0.
		if(GameAttribute.gameAttribute.isTeachMode)
		{
			string m_appname = AppConst.AppName;
			if (m_appname == "happyrun") {
				LuaTable tb = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", 10110) [0];
				int skillId = Util.Int (tb ["skill_1"]);

				LuaTable tb2 = (LuaTable)LuaManager.callFunction ("xlsdata/ld_skill", "LuaData_skill.getValueTable", skillId) [0];
				float valueAdd = Util.Float (tb2 ["value"]);

                LuaTable tb3 = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", 10110) [0];
                float valueTemp = Util.Int(tb3["attack"]) * (1.0f + valueAdd);

                return (int)valueTemp;
			} else if(m_appname == "doulong"){
				LuaTable tb = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", 10150) [0];
				int skillId = Util.Int (tb ["skill_1"]);

				LuaTable tb2 = (LuaTable)LuaManager.callFunction ("xlsdata/ld_skill", "LuaData_skill.getValueTable", skillId) [0];
				float valueAdd = Util.Float (tb2 ["value"]);

                LuaTable tb3 = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", 10150) [0];
                float valueTemp = Util.Int(tb3["attack"]) * (1.0f + valueAdd);

                return (int)valueTemp;
            }
			return 0;
		}
        // Outside teach mode it uses the role currently chosen in the local player data.
        LuaTable playerInfoTable = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int m_CurRoleId = Util.Int(playerInfoTable["m_CurRoleId"]);
        LuaTable tb4 = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", m_CurRoleId) [0];
        int skillId2 = Util.Int (tb4 ["skill_1"]);
        LuaTable tb5 = (LuaTable)LuaManager.callFunction ("xlsdata/ld_skill", "LuaData_skill.getValueTable", skillId2) [0];
        float valueAdd2 = Util.Float (tb5 ["value"]);
        LuaTable tb6 = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", m_CurRoleId) [0];
        float valueTemp2 = Util.Int(tb6["attack"]) * (1.0f + valueAdd2);
        return (int)valueTemp2;
	}
}
