/// <summary>
/// A boss killed in the run: its monster id and level.
/// </summary>
public struct BossData
{
    public int id;
    public int level;
}
