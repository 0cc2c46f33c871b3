/*
 * Stores achievement records, each a LocalAchievement with a type code, a value and a state. One
 * lazily created LocalAchievementData holds them in an ArrayList, which addValue searches by type.
 */
using System.Collections;
using UnityEngine;

public class LocalAchievement : LocalDataBase
{
    [DataTable("nil", "nil")]
    protected int m_type;

    [DataTable("nil", "nil")]
    protected int m_value;

    [DataTable("nil", "nil")]
    protected int m_state;

    /// <summary>
    /// Type, state and Id start at -1 rather than 0, so a record that has not been assigned yet can
    /// be told apart from real data.
    /// </summary>
    public LocalAchievement()
    {
        m_type = -1;
        m_value = 0;
        m_state = -1;
        Id = -1;
    }

    public int Value
    {
        get { return m_value; }
        set { m_value = value; }
    }

    public int type
    {
        get { return m_type; }
        set { m_type = value; }
    }

    public int state
    {
        get { return m_state; }
        set { m_state = value; }
    }
}

public class LocalAchievementData : LocalDataBase
{
    [DataType(typeof(LocalAchievement))]
    protected ArrayList m_achieves;

    protected static LocalAchievementData m_instance;

    protected LocalAchievementData()
    {
        m_achieves = new ArrayList();
    }

    public ArrayList achieves
    {
        get {return m_achieves;}
    }

    public static LocalAchievementData getInstance()
    {
        if (m_instance == null) {
            m_instance = new LocalAchievementData();
        }

        return m_instance;
    }

    /// <summary>
    /// Casts each entry to LocalAchievement, adds to the first one whose type matches, then stops;
    /// if nothing matches, nothing changes. Example: a matching record holding 3 becomes 5 after
    /// addValue(type, 2).
    /// </summary>
    public void addValue(DataAchievement.AchieveType type, int addValue)
    {
        foreach (System.Object item in m_achieves) {
            LocalAchievement local = (LocalAchievement)item;
            DataAchievement.AchieveType curType = (DataAchievement.AchieveType)local.type;
            if (curType == type) {
                local.Value += addValue;
                break;
            }
        }
    }

    public void addItem(LocalAchievement item)
    {
        m_achieves.Add(item);
    }
}
