/*
 * Short-lived damage object that removes its GameObject one second after Start and reports its
 * damage through GetAttack. The damage is a role's attack value scaled by the value of that role's
 * skill_1 skill, all read from the Lua xlsdata tables through LuaManager.callFunction. In teach
 * mode the role id is fixed by AppConst.AppName; otherwise it is the player's current role from
 * LocalPlayerInfo.
 */
using LuaInterface;
using SimpleFramework;
using SLua;
using UnityEngine;

public class AoeDamage : ObjectBase {

    private void Start()
    {
        // Invoke finds DestroySelf by name, so renaming it silently stops the timed removal.
        Invoke("DestroySelf", 1.0f);
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }

	public int GetAttack() {
		if(GameAttribute.gameAttribute.isTeachMode)
		{
			string appName = AppConst.AppName;
			if (appName == "happyrun") {
				// Teach mode passes a fixed role id for each handled app name; any other app name
				// falls through and returns 0.
				LuaTable teachRole = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", 10110) [0];
				int skillId = Util.Int (teachRole ["skill_1"]);

				LuaTable teachSkill = (LuaTable)LuaManager.callFunction ("xlsdata/ld_skill", "LuaData_skill.getValueTable", skillId) [0];
				float valueAdd = Util.Float (teachSkill ["value"]);

                LuaTable teachAttackRole = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", 10110) [0];
                // Example: attack 99 with skill value 0.5 gives 99 * 1.5 = 148.5, and the int cast
                // truncates it to 148.
                float valueTemp = Util.Int(teachAttackRole["attack"]) * (1.0f + valueAdd);

                return (int)valueTemp;
			} else if(appName == "doulong"){
				LuaTable teachRole = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", 10150) [0];
				int skillId = Util.Int (teachRole ["skill_1"]);

				LuaTable teachSkill = (LuaTable)LuaManager.callFunction ("xlsdata/ld_skill", "LuaData_skill.getValueTable", skillId) [0];
				float valueAdd = Util.Float (teachSkill ["value"]);

                LuaTable teachAttackRole = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", 10150) [0];
                float valueTemp = Util.Int(teachAttackRole["attack"]) * (1.0f + valueAdd);

                return (int)valueTemp;
            }
			return 0;
		}
        // Requires the localdata/localplayerinfo script to be registered with its LocalPlayerInfo
        // table; an unregistered name makes the indexer return null and this call throws.
        LuaTable playerInfoTable = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int roleId = Util.Int(playerInfoTable["m_CurRoleId"]);
        LuaTable role = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", roleId) [0];
        int skillId2 = Util.Int (role ["skill_1"]);
        LuaTable skill = (LuaTable)LuaManager.callFunction ("xlsdata/ld_skill", "LuaData_skill.getValueTable", skillId2) [0];
        float valueAdd2 = Util.Float (skill ["value"]);
        LuaTable attackRole = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", roleId) [0];
        float valueTemp2 = Util.Int(attackRole["attack"]) * (1.0f + valueAdd2);
        return (int)valueTemp2;
	}
}
