namespace Assets.Scripts.Scenes.InGameNew
{
    /// <summary>
    /// The phase of the game at the table, as the client sees it.
    /// </summary>
    public enum GamePhases
    {
        SettingUp,
        Playing,
        /// <summary>
        /// The game is over and its result is being shown.
        /// </summary>
        Finishing,
        Finished
    }
}
