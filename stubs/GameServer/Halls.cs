// Stand-in for the Kỳ Vương game server: the rooms, one for each game and speed, and their halls.
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        void HallHandlers()
        {
            On(ApiEventTypes.JOIN_GAME_QUICK_REQUEST, (s, p) =>
            {
                var game = p.Read<GameIds>();
                var mode = p.Read<GameModes>();
                s.Account.Room = State.Rooms.First(m => m.Game == game && m.Mode == mode);
                s.Send(ApiEventTypes.JOIN_ROOM_SUCCESS, s.Account.Room.Game, s.Account.Room.Id);
            });

            // the tables of the room: none is set up yet
            On(ApiEventTypes.GET_WAITING_TABLE_LIST_REQUEST, (s, p) => s.Send(ApiEventTypes.GET_WAITING_TABLE_LIST_REQUEST));
            On(ApiEventTypes.GET_HOT_TABLE_LIST_REQUEST, (s, p) => s.Send(ApiEventTypes.GET_HOT_TABLE_LIST_REQUEST));

            On(ApiEventTypes.LEAVE_ROOM_REQUEST, (s, p) =>
            {
                s.Account.Room = null;
                s.Send(ApiEventTypes.LEAVE_ROOM_SUCCESS);
            });
            On(ApiEventTypes.LEAVE_GAME_REQUEST, (s, p) => s.Send(ApiEventTypes.LEAVE_GAME_SUCCESS));
        }
    }
}
