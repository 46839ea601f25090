/*
 * Holds one player record plus a flag marking whether an invite went out.
 */
using Assets.Scripts.API.ServerData;

namespace Assets.Scripts.Scenes.InGameNew.Dialogs
{
    public class InvitePlayerData
    {
        public PlayerData Data;
        public bool Invited;
    }
}
