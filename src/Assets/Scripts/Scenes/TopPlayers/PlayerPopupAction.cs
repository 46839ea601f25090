namespace Assets.Scripts.Scenes.TopPlayers
{
    /// <summary>
    /// What was chosen in the player context menu.
    /// </summary>
    public enum PlayerPopupAction
    {
        /// <summary>
        /// None is the first value, so it is the enum's default.
        /// </summary>
        None,
        Profile,
        AddFriend,
        SendMail
    }
}
