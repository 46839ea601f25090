namespace Assets.Scripts.Scenes.GameHall
{
    /// <summary>
    /// The list of tables a room list shows: tables waiting for a challenger, or the hot tables.
    /// </summary>
    public enum RoomTypes
    {
        Waiting,
        Hot
    }
}
