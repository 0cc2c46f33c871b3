/*
 * Moves a player projectile and supplies its damage. A weakness shot chases the current boss every
 * frame through AttackBoss. Other shots make a straight 80-unit iTween move and call DestroyBullet
 * when it completes: normal shots follow the player's facing, while skill and bomb shots go along
 * +z. Bombs destroy obstacle, monster and rolling-obstacle items they touch. GetAttack reads the
 * current role and skill from Lua tables to compute damage, and m_instance holds the most recently
 * started bullet.
 */
using UnityEngine;
using System.Collections;
using LuaInterface;
using SimpleFramework;

public class PlayerBullet : ObjectBase
{
    public enum BulletType
    {
        Normal,
        Skill,
        Bomb
    }
    public enum SkillType
    {
        S_KaiXin,    //开心
        S_TianXin,   //甜心
        S_ZhaiBoShi,   //宅博士
        S_DaDaGuai,  //大咖怪
        S_HuaXin,    //花心
        S_KaiXinJiJia, //开心姐姐
        S_XiaoXin,    //小心
        S_TaoZiJieJie,//桃子姐姐
        S_XiaoXiaoGuai,//小小怪
        S_LeiGuMan,   //雷咕慢
        S_JiaBiNa,    //加比娜
        S_JiYaDuo,   //吉亚朵
        S_SenMeiLa,   //森美拉
        S_SuoNi,      //索尼
        S_KaWeiLi,    //卡威利
        S_LeiDiShouLong//雷蒂首龙
    }

    [HideInInspector]
    public GameObject boss;
    [HideInInspector]
    public int attack;
    public int bulletID;
    public bool isWeakness;
    public BulletType bulletType;
    public SkillType skillType;
    /// <summary>
    /// Overwritten in every bullet's Start, so it refers to the latest bullet started, and stays
    /// null until one starts.
    /// </summary>
    static public PlayerBullet m_instance;
    
	public static PlayerBullet getInstance(){
		return m_instance;
	}
    void Start()
    {
        m_instance = this;
        if (isWeakness)
        {
            // The boss is read once, at start. If it is null, the coroutine destroys the bullet on
            // its first step.
            StartCoroutine(AttackBoss(BossControl.getInstance().getBoss()));
        }
        else
        {
            switch (bulletType)
            {

                case BulletType.Normal:
                    // Speed is 45 plus the player's current moveSpeed. For example, moveSpeed 15
                    // gives 60, so the 80-unit flight lasts about 1.33 s.
                    if (playerControl.instance.curDirection == playerControl.WorldDirection.Up)
						iTween.MoveBy(this.gameObject, iTween.Hash("z", 80, "speed", 45 + GameAttribute.gameAttribute.moveSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "DestroyBullet"));
					else if (playerControl.instance.curDirection == playerControl.WorldDirection.Left)
						iTween.MoveBy(this.gameObject, iTween.Hash("x", -80, "speed", 45 + GameAttribute.gameAttribute.moveSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "DestroyBullet"));
					else if (playerControl.instance.curDirection == playerControl.WorldDirection.Right)
						iTween.MoveBy(this.gameObject, iTween.Hash("x", 80, "speed", 45 + GameAttribute.gameAttribute.moveSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "DestroyBullet"));
					else if (playerControl.instance.curDirection == playerControl.WorldDirection.Down)
						iTween.MoveBy(this.gameObject, iTween.Hash("z", -80, "speed", 45 + GameAttribute.gameAttribute.moveSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "DestroyBullet"));
                    break;
                case BulletType.Skill:
                    iTween.MoveBy(this.gameObject, iTween.Hash("z", 80, "speed", 45+GameAttribute.gameAttribute.moveSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "DestroyBullet"));
                    break;
                case BulletType.Bomb:
                    // Bombs use a fixed speed of 20 and iTween's default easing, so their 80 units
                    // take 4 s.
                    iTween.MoveBy(this.gameObject, iTween.Hash("z", 80,"speed", 20, "oncomplete", "DestroyBullet"));
                    break;
            }
           
        }
    }
    void Update()
    {

    }
    void OnTriggerEnter(Collider col)
    {
        if (bulletType == BulletType.Bomb)
        {
            // Only the three blocking item types are removed, and the bomb keeps flying after each
            // hit.
            if (col.tag == "Item")
            {
                Item itemScript = col.GetComponent<Item>();
                if (itemScript.itemType == Item.ItemType.Obstacle || itemScript.itemType == Item.ItemType.Monster || itemScript.itemType == Item.ItemType.ObstacleRoll)
                {
                    Destroy(col.gameObject);
                }

            }
        }
    }
    public int GetAttack()
    {
        // When the skill's Type equals the Lua E_Damage code, damage is role attack times the
        // skill value, tripled on a weakness hit. For example, attack 100 and value 2 give 200, or
        // 600 on a weakness. Other skill types return plain attack.
        if (bulletType == BulletType.Skill)//主角技能攻击
        {
            LuaTable playerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int roleId = Util.Int(playerInfo["m_CurRoleId"]);
            LuaTable role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", roleId)[0];
            int _attack = Util.Int(role["attack"]);//角色本身攻击力

            int skillId = 0;
            // Teaching mode takes skill_1 from the static role table instead of the skill equipped
            // in the local role list.
            if(GameAttribute.gameAttribute.isTeachMode)
            {
                skillId = Util.Int(role["skill_1"]);
            }else{
                LuaTable curRole = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole")[0];
                skillId = Util.Int(curRole["m_Skill1"]);
            }

            LuaTable skillInfo = (LuaTable)LuaManager.callFunction("xlsdata/ld_skill", "LuaData_skill.getValueTable", skillId)[0];
            float _skillvalue = Util.Int(skillInfo["value"]);
            int _skilltype = Util.Int(skillInfo["Type"]);

            int damageType = Util.Int(LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.SkillType", "E_Damage")[0]);

            if (_skilltype == damageType)
            {
                if (isWeakness)
                {
                    return (int)(_attack * _skillvalue) * 3;
                }
                else
                {
                    return (int)(_attack * _skillvalue);
                }

            }
            else
            {
                return _attack;
            }
        }
        else if (bulletType == BulletType.Normal)
        {
            LuaTable playerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int roleId = Util.Int(playerInfo["m_CurRoleId"]);
            LuaTable role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", roleId)[0];
            int _attack = Util.Int(role["attack"]);//角色本身攻击力
            // A weakness normal shot deals five times the role attack, so 100 becomes 500.
            if (isWeakness)
            {
                return _attack * 5;
            }
            else
            {
                return _attack;
            }

        }
        else if (bulletType == BulletType.Bomb)
        {
            // Bombs report zero damage here; their effect is removing items on contact.
            return 0;
        }
        else
        {
            return 0;
        }

    }
    public void DestroyBullet()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Each frame the bullet covers 2 * deltaTime of the remaining gap to a point 10 units in front
    /// of the boss and 3 units above it, so it hovers there. The loop ends only when the boss
    /// reference becomes null.
    /// </summary>
    public IEnumerator AttackBoss(GameObject boss)
    {
        bool isLoop = true;
        while (isLoop)
        {
            if (boss == null)
            {
                isLoop = false;
                Destroy(this.gameObject);
                yield return 0;
            }
            else
            {
                Vector3 pos = boss.transform.TransformDirection(Vector3.forward) * 10;
                pos += Vector3.up * 3;
                this.transform.position = Vector3.Lerp(this.transform.position, boss.transform.position + pos, 2 * Time.deltaTime);
                yield return 0;

            }
        }

        yield return 0;
    }
    /// <summary>
    /// Starts another chase on the given boss; a chase already begun in Start keeps running
    /// alongside it.
    /// </summary>
    public void AttackWeak(GameObject boss)
    {
        StartCoroutine(AttackBoss(boss));
    }



}
