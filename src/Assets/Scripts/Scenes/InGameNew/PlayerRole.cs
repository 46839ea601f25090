namespace Assets.Scripts.Scenes.InGameNew
{
    /// <summary>
    /// The role of a player at the table.
    /// </summary>
    public enum PlayerRole
    {
        Owner,
        Challenger,
        Observer
    }
}
