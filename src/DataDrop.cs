/// <summary>
/// One loot entry; it drops when the roll falls in [Rand_mix, Rand_max).
/// </summary>
public class DataDrop : XlsDataBase
{
    public int Rand_mix;
    public int Rand_max;
    public int Number;

    public DataDrop(int id, int num, int randmix, int randmax, string name)
    {
        Id = id;
        Number = num;
        Rand_mix = randmix;
        Rand_max = randmax;
        Name = name;
    }
}
