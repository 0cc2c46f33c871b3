/// <summary>
/// One loot entry; it drops when the roll falls in [Rand_min, Rand_max).
/// </summary>
public class DataDrop : XlsDataBase
{
    public int Rand_min;
    public int Rand_max;
    public int Number;

    public DataDrop(int id, int num, int randmin, int randmax, string name)
    {
        Id = id;
        Number = num;
        Rand_min = randmin;
        Rand_max = randmax;
        Name = name;
    }
}
