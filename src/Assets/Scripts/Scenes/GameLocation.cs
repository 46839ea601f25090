/*
 * Plain mutable record of a game id, mode, room id and table id.
 */
namespace Assets.Scripts.Scenes
{
    using Assets.Scripts.API.Enums;

    public class GameLocation
    {
        public GameIds GameId;
        public GameModes GameMode;
        public sbyte RoomId;
        public int TableId;
    }
}
