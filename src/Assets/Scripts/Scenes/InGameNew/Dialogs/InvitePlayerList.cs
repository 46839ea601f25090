/*
 * List of invite candidates that sorts its rows by how well each player fits the table and
 * forwards invite clicks to its owner through InvitePlayer. The dialog sets Table before binding.
 * MarkAsInvited updates both the entry's flag and its visible row.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.API.Logics;
using Assets.Scripts.Scenes.Shared.SimpleList;
using Assets.Scripts.Unity;
using System;
using System.Linq;

namespace Assets.Scripts.Scenes.InGameNew.Dialogs
{
    public class InvitePlayerList : ListBase
    {
        public MatchingTable Table { get; set; }
        public event Action<InvitePlayerData> InvitePlayer;

        private MatchingTableRange matchingTableRange;

        protected override void RegisterEvents(ListItemBase item)
        {
            var lstItem = (InvitePlayerListItem)item;

            this.OnClick(lstItem.btnInvite, () =>
            {
                // Raises with the row's own entry, so the handler can mark exactly that entry.
                InvitePlayer.Raise(lstItem.GenericData);
            });
        }

        public void MarkAsInvited(params InvitePlayerData[] data)
        {
            foreach (var m in data)
            {
                // The flag is set on the data itself, so a row bound later from this entry also
                // shows it as invited.
                m.Invited = true;

                // Entries without a matching row still get their flag set above.
                var item = items.FirstOrDefault(r => r.Data == m);
                if (item != null)
                    ((InvitePlayerListItem)item).status.On();
            }
        }

        protected override bool SortItems()
        {
            // Computed once per sort from Table, so Table must be set before items are bound.
            matchingTableRange = MatchingLogics.GetMatchingRange(Table);

            items.Sort(CompareItems);
            // Sort runs in ComparePlayers order and the reverse puts the players comparing
            // greatest first.
            items.Reverse();

            return true;
        }

        private int CompareItems(ListItemBase m1, ListItemBase m2)
        {
            InvitePlayerListItem item1 = (InvitePlayerListItem)m1;
            InvitePlayerListItem item2 = (InvitePlayerListItem)m2;

            // Only coins and Elo reach the comparison; the range is the one computed in SortItems.
            return MatchingLogics.ComparePlayers(
                matchingTableRange,
                new MatchingPlayer()
                {
                    Money = item1.GenericData.Data.Coins,
                    Elo = item1.GenericData.Data.Elo
                }, 
                new MatchingPlayer()
                {
                    Money = item2.GenericData.Data.Coins,
                    Elo = item2.GenericData.Data.Elo
                }
            );
        }
    }
}
