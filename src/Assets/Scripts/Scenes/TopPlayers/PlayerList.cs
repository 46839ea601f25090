/*
 * Declares PlayerList as a ListBase subclass with no members of its own.
 */
using Assets.Scripts.Scenes.Shared.SimpleList;

namespace Assets.Scripts.Scenes.TopPlayers
{
    public class PlayerList : ListBase
    {
    }
}
