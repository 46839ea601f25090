namespace Assets.Scripts.Scenes.InGameNew
{
    /// <summary>
    /// Whether the local player may chat at the table.
    /// </summary>
    public enum ChatStatus
    {
        CanChat,
        NoReceiver,
        ObserverChatForbidden
    }
}
