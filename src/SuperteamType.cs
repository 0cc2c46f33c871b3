/// <summary>
/// The team pack's layers: GETUSE is the small team (package 4), BUY the team pack (package 3),
/// which is also the m_chaorenzhandui value once it is bought.
/// </summary>
public enum SuperteamType
{
    GETUSE = 1,
    BUY = 2,
}
