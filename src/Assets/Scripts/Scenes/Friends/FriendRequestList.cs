/*
 * Simple-list variant for friend requests. RegisterEvents casts each row to FriendRequestListItem
 * and forwards its accept and reject clicks as Accept and Reject, carrying the row's FriendData.
 */
using System;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Unity;
using Assets.Scripts.Scenes.Shared.SimpleList;
using UnityEngine;

namespace Assets.Scripts.Scenes.Friends
{
    public class FriendRequestList : ListBase
    {
        public event Action<FriendData> Accept;
        public event Action<FriendData> Reject;

        protected override void RegisterEvents(ListItemBase item)
        {
            // The cast throws InvalidCastException if the list holds any other row type.
            var request = (FriendRequestListItem)item;

            request.btnAccept.OnClick(() => Accept.Raise(request.GenericData));
            request.btnReject.OnClick(() => Reject.Raise(request.GenericData));
        }
    }
}
