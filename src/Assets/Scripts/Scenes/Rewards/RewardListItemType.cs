namespace Assets.Scripts.Scenes.Rewards
{
    /// <summary>
    /// The kinds of rewards; the value is the index of the reward's image in RewardManager.Images.
    /// </summary>
    public enum RewardListItemType : byte
    {
        DailyQuest = 0,
        FacebookReward = 1,
        StoreRating = 2,
        LuckyBox = 3
    }
}
