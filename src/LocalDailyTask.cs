/*
 * Keeps a set of int counters in one shared LocalDailyTask object, each a field with a matching
 * get/set property, all starting at zero. getInstance builds the object on first use, and callers
 * read or change the counters through the properties. ResetData zeroes every counter in place, so
 * everyone holding the instance sees the reset.
 */
using UnityEngine;

public class LocalDailyTask : LocalDataBase
{
    /// <summary>
    /// Each DataTable-tagged field below is a separate counter carrying the same two-argument tag.
    /// </summary>
    [DataTable("nil","nil")]
    protected int m_endlessScore;

    [DataTable("nil", "nil")]
    protected int m_coin;

    [DataTable("nil", "nil")]
    protected int m_monsterNum;

    [DataTable("nil", "nil")]
    protected int m_bossNum;

    [DataTable("nil", "nil")]
    protected int m_endlessCount;

    [DataTable("nil", "nil")]
    protected int m_stagePassNum;

    [DataTable("nil", "nil")]
    protected int m_roleLevelUpCount;

    [DataTable("nil", "nil")]
    protected int m_itemBuyCount;

    [DataTable("nil", "nil")]
    protected int m_endlessDistance;

    [DataTable("nil", "nil")]
    protected int m_itemUseCount;

    [DataTable("nil", "nil")]
    protected int m_reliveCount;

    [DataTable("nil", "nil")]
    protected int m_sprintCount;

    [DataTable("nil", "nil")]
    protected int m_hpCount;

    [DataTable("nil", "nil")]
    protected int m_airshipCount;

    [DataTable("nil", "nil")]
    protected int m_noharmStageNum;

    /// <summary>
    /// Shared instance; it stays null until getInstance first runs.
    /// </summary>
    protected static LocalDailyTask m_instance;

    /// <summary>
    /// Protected, so outside code goes through getInstance instead of making separate copies; these
    /// zeros match what ResetData sets.
    /// </summary>
    protected LocalDailyTask()
    {
        m_endlessScore = 0;
        m_coin = 0;
        m_monsterNum = 0;
        m_bossNum = 0;
        m_endlessCount = 0;
        m_stagePassNum = 0;
        m_roleLevelUpCount = 0;
        m_itemBuyCount = 0;
        m_endlessDistance = 0;
        m_itemUseCount = 0;
        m_reliveCount = 0;
        m_sprintCount = 0;
        m_hpCount = 0;
        m_airshipCount = 0;
        m_noharmStageNum = 0;
    }

    /// <summary>
    /// Setters store any int, including negatives, with no range check.
    /// </summary>
    public int EndlessScore
    {
        get { return m_endlessScore; }
        set { m_endlessScore = value; }
    }

    public int Coin
    {
        get { return m_coin; }
        set { m_coin = value; }
    }

    public int MonsterNum
    {
        get { return m_monsterNum; }
        set { m_monsterNum = value; }
    }

    public int BossNum
    {
        get { return m_bossNum; }
        set { m_bossNum = value; }
    }

    public int EndlessCount
    {
        get { return m_endlessCount; }
        set { m_endlessCount = value; }
    }

    public int StagePassNum
    {
        get { return m_stagePassNum; }
        set { m_stagePassNum = value; }
    }

    /// <summary>
    /// Exposes m_roleLevelUpCount; the property name leaves out Up.
    /// </summary>
    public int RoleLevelCount
    {
        get { return m_roleLevelUpCount; }
        set { m_roleLevelUpCount = value; }
    }

    public int ItemBuyCount
    {
        get { return m_itemBuyCount; }
        set { m_itemBuyCount = value; }
    }

    public int EndlessDistance
    {
        get { return m_endlessDistance; }
        set { m_endlessDistance = value; }
    }

    public int ItemUseCount
    {
        get { return m_itemUseCount; }
        set { m_itemUseCount = value; }
    }

    public int ReliveCount
    {
        get { return m_reliveCount; }
        set { m_reliveCount = value; }
    }

    public int SprintCount
    {
        get { return m_sprintCount; }
        set { m_sprintCount = value; }
    }

    public int HpCount
    {
        get { return m_hpCount; }
        set { m_hpCount = value; }
    }

    public int AirshipCount
    {
        get { return m_airshipCount; }
        set { m_airshipCount = value; }
    }

    public int NoharmStageNum
    {
        get { return m_noharmStageNum; }
        set { m_noharmStageNum = value; }
    }


	/// <summary>
	/// Creates the instance on the first call and returns that same object afterwards, so counters
	/// set through one reference are seen by every caller.
	/// </summary>
	public static LocalDailyTask getInstance()
    {
		if(m_instance == null)
	    {
            m_instance = new LocalDailyTask();
        }
        return m_instance;

    }

    /// <summary>
    /// Clears the existing object rather than replacing it, so references already taken from
    /// getInstance stay valid and show zeros. A counter added later must be zeroed here and in the
    /// constructor to be cleared too.
    /// </summary>
    public void ResetData()
    {
        m_endlessScore = 0;
        m_coin = 0;
        m_monsterNum = 0;
        m_bossNum = 0;
        m_endlessCount = 0;
        m_stagePassNum = 0;
        m_roleLevelUpCount = 0;
        m_itemBuyCount = 0;
        m_endlessDistance = 0;
        m_itemUseCount = 0;
        m_reliveCount = 0;
        m_sprintCount = 0;
        m_hpCount = 0;
        m_airshipCount = 0;
        m_noharmStageNum = 0;
    }
}
