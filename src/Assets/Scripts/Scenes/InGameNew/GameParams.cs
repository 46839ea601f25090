/*
 * Holds the identifiers needed to enter a game: game, mode, room, table and player name.
 */
using Assets.Scripts.API.Enums;

namespace Assets.Scripts.Scenes.InGameNew {
    public class GameParams {
        public GameIds GameId;
        public GameModes GameMode;
        public byte RoomId;
        public int TableId;
        public string PlayerName;
    }
}
