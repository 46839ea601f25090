/*
 * Binds a tycoon leaderboard row by delegating entirely to PlayerListItem.Bind, and declares rank,
 * coins and game-count labels.
 */
using Assets.Scripts.API.ServerData;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.TopPlayers
{
    public class PlayerTycoonListItem : PlayerListItem
    {
        public Text lblRank;
        public Text lblCoins;
        public Text lblGameCount;

        public override void Bind(TopPlayersData.PlayerData data, int index)
        {
            base.Bind(data, index);
        }
    }
}
