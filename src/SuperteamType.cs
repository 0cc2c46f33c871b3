/// <summary>
/// The team pack's layers: GETUSE is all heroes (package 4), BUY the small team of two heroes
/// (package 3), which is also the m_chaorenzhandui value once it is bought.
/// </summary>
public enum SuperteamType
{
    GETUSE = 1,
    BUY = 2,
}
