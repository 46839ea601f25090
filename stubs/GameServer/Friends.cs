// Stand-in for the Kỳ Vương game server: friendships (the friends and the requests to answer, the search for
// players by name, asking a player to be a friend, accepting, rejecting, removing a friend).
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        void FriendHandlers()
        {
            On(ApiEventTypes.GET_FRIENDS, (s, p) =>
            {
                var people = s.Account.Friends.Concat(s.Account.FriendRequests).Select(State.Find).Where(m => m != null);
                s.Send(ApiEventTypes.GET_FRIENDS_RETURN, FriendList(s.Account, people));
            });

            On(ApiEventTypes.FRIEND_GET_SUGGESTION_BY_NAME, (s, p) =>
            {
                var pattern = p.Read<string>();
                var found = State.Accounts.Where(m => m != s.Account && m.Name.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0);
                s.Send(ApiEventTypes.FRIEND_SEARCH_BY_USERNAME, FriendList(s.Account, found));
            });

            On(ApiEventTypes.FRIEND_REQUEST, (s, p) =>
            {
                var me = s.Account;
                var other = State.Find(p.Read<string>());
                if (other == null || other == me)
                {
                    s.Send(ApiEventTypes.FRIEND_REQUEST_SUCCESS, other == null ? "Người chơi không tồn tại." : "Bạn không thể kết bạn với chính mình.");
                    return;
                }
                if (me.Friends.Contains(other.Name) || other.FriendRequests.Contains(me.Name))
                {
                    s.Send(ApiEventTypes.FRIEND_REQUEST_SUCCESS, me.Friends.Contains(other.Name)
                        ? string.Format("{0} đã là bạn của bạn.", other.Name)
                        : string.Format("Bạn đã gửi lời mời kết bạn tới {0} rồi.", other.Name));
                    return;
                }
                other.FriendRequests.Add(me.Name);
                s.Send(ApiEventTypes.FRIEND_REQUEST_SUCCESS, string.Format("Đã gửi lời mời kết bạn tới {0}.", other.Name));

                Push(other, ApiEventTypes.FRIEND_REQUEST, me.Name, me.Name);
            });

            On(ApiEventTypes.FRIEND_ACCEPT_REQUEST, (s, p) =>
            {
                var me = s.Account;
                var other = State.Find(p.Read<string>());
                if (other == null || !me.FriendRequests.Remove(other.Name))
                {
                    s.Send(ApiEventTypes.FRIEND_ACCEPT_REQUEST_SUCCESS, "Lời mời kết bạn không còn nữa.");
                    return;
                }
                other.FriendRequests.Remove(me.Name);
                me.Friends.Add(other.Name);
                other.Friends.Add(me.Name);
                s.Send(ApiEventTypes.FRIEND_ACCEPT_REQUEST_SUCCESS, string.Format("Bạn và {0} đã trở thành bạn bè.", other.Name));
            });

            // the client waits for FRIEND_ACCEPT_REQUEST_SUCCESS after a reject too (RejectFriendRequest)
            On(ApiEventTypes.FRIEND_REJECT_REQUEST, (s, p) =>
            {
                var name = p.Read<string>();
                var other = State.Find(name);
                if (other != null)
                {
                    s.Account.FriendRequests.Remove(other.Name);
                }
                s.Send(ApiEventTypes.FRIEND_ACCEPT_REQUEST_SUCCESS, string.Format("Bạn đã từ chối lời mời kết bạn của {0}.", name));
            });

            On(ApiEventTypes.FRIEND_DELETE, (s, p) =>
            {
                var me = s.Account;
                var other = State.Find(p.Read<string>());
                if (other == null || !me.Friends.Remove(other.Name))
                {
                    s.Send(ApiEventTypes.FRIEND_DELETE_SUCCESS, "Người chơi này không có trong danh sách bạn bè.");
                    return;
                }
                other.Friends.Remove(me.Name);
                s.Send(ApiEventTypes.FRIEND_DELETE_SUCCESS, string.Format("Đã xóa {0} khỏi danh sách bạn bè.", other.Name));
            });
        }

        /// <summary>
        /// The players as the friend lists carry them: online, relationship to the account, coins, name, avatar,
        /// and where an online player is (the game, then the room and table).
        /// </summary>
        object[] FriendList(Account account, IEnumerable<Account> people)
        {
            var data = new List<object>();
            foreach (var m in people)
            {
                var online = Online(m.Name) != null;
                var relation = account.Friends.Contains(m.Name) ? FriendData.Relationship.IsFriend
                    : account.FriendRequests.Contains(m.Name) ? FriendData.Relationship.IsRequesting
                    : FriendData.Relationship.NoRelation;
                data.AddRange(new object[] { online, relation, m.Coins, m.Name, m.Avatar });
                if (online)
                {
                    data.Add(m.Room != null ? m.Room.Game : GameIds.None);
                    if (m.Room != null)
                    {
                        data.AddRange(new object[] { m.Room.Id, m.Table != null ? m.Table.Id : 0 });
                    }
                }
            }
            return data.ToArray();
        }
    }
}
