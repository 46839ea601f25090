namespace Assets.Scripts.Scenes.Shared
{
    /// <summary>
    /// The scenes; a name is the Unity scene's name (see ScreenManager.GetSceneName) and its tag is "Scene_" + name.
    /// </summary>
    public enum SceneIds
    {
        None = 0,
        Login,
        MainHall,
        GameHall,
        InGame,
        Profile,
        Rewards,
        DailyQuests,
        Events,
        FacebookInvitation,
        Friends,
        LuckyBox,
        Mailbox,
        Shop,
        TopPlayers
    }
}
