public class LocalItemInfo
{
    /// <summary>
    /// Drop ids of the packs; E_LIBAO_JIAOSE is the role pack.
    /// </summary>
    public enum Package
    {
        E_LIBAO_JIAOSE = 600,
    }
}
