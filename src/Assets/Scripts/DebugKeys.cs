namespace Assets.Scripts
{
    /// <summary>
    /// Keys of the debug settings, stored as "D_{key}".
    /// </summary>
    public enum DebugKeys
    {
        enabled,
        serverip1,
        serverip2,
        serverip3,
        account1,
        account2,
        account3,
        account4,
        account5,
        password
    }
}
