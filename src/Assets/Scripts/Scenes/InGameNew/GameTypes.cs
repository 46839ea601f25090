using Assets.Scripts.API.Enums;

namespace Assets.Scripts.Scenes.InGameNew
{
    public static class GameTypes
    {
        /// <summary>
        /// Cờ Úp.
        /// </summary>
        public const GameIds Co = GameIds.CoUp;
    }
}
