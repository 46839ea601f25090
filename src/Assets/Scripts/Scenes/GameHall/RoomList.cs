/*
 * Displays lists of game tables. Room keeps RoomTable views in a ListBase and reorders them
 * itself. RoomList keeps plain RoomTableData in a list and draws it as a grid of recycled cards
 * and row separators inside a ScrollRect, and RoomTable fills one card from its data. Both sort
 * Waiting rooms by seating and play state, then by MatchingLogics against the current user's coins
 * and Elo; both sort Hot rooms by bet and a root-mean-square Elo. In RoomList every change runs
 * SortItems and then UpdateLayout, which recomputes columns and content height before redrawing,
 * and card clicks raise JoinTable with the table's data.
 */
using Assets.Scripts.API;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.API.Logics;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.GameLogic.Xiangqi;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Scenes.Shared.SimpleList;
using Assets.Scripts.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.GameHall
{
    /// <summary>
    /// List of RoomTable views ordered by RoomType. Every item must be a RoomTable, because the
    /// selection handler and the comparers cast without checking.
    /// </summary>
    public class Room : ListBase
    {
        public event Action<RoomTableData> JoinTable;
        public RoomTypes RoomType { get; set; }
        public int GameState { get; set; }
        public Sprite[] blackSet;
        public Sprite[] redSet;

        /// <summary>
        /// Player's matching range. SortItems refreshes it before each Waiting sort because
        /// CompareWaitingTables reads it.
        /// </summary>
        private MatchingPlayerRange matchingPlayerRange;

        public Room() : base()
        {
            this.ItemSelected += (item) =>
            {
                var tableItem = (RoomTable)item;
                JoinTable.Raise(tableItem.GenericData);
            };
        }
        /// <summary>
        /// Removes the first view whose table id matches and returns it, or returns null when none
        /// matches. Returning straight after RemoveItem stops the lazy OfType walk before it would
        /// continue over the changed collection.
        /// </summary>
        public RoomTable RemoveTable(int tableId)
        {
            foreach (var item in this.items.OfType<RoomTable>())
            {
                if (item.GenericData.TableId == tableId) {
                    RemoveItem(item);
                    return item;
                }
            }
            return null;
        }
 
        public RoomTable GetTable(int tableId)
        {
            return this.items.OfType<RoomTable>().FirstOrDefault(m => m.GenericData.TableId == tableId);
        }

        /// <summary>
        /// Looks up by TableId, so a repeated id updates the existing view in place instead of
        /// adding a second one.
        /// </summary>
        public RoomTable AddOrUpdateTable(RoomTableData data)
        {
            var existsTable = GetTable(data.TableId);
            if(existsTable == null)
            {
                return (RoomTable)AddItem(data);
            }
            else
            {
                return (RoomTable)UpdateItem(existsTable, data);
            }
        }

        /// <summary>
        /// Sort followed by Reverse gives descending order by the comparer. Room types other than
        /// Waiting and Hot leave the order unchanged, and the method still returns true.
        /// </summary>
        protected override bool SortItems()
        {
            switch (RoomType)
            {
                case RoomTypes.Waiting:
                    matchingPlayerRange = MatchingLogics.GetMatchingRange(new MatchingPlayer
                    {
                        Money = Globals.App.User.Coins,
                        Elo = Globals.App.User.Elo,
                    });
                    items.Sort(CompareWaitingTables);
                    items.Reverse();
                    break;

                case RoomTypes.Hot:
                    items.Sort(CompareHotTables);
                    items.Reverse();
                    break;
            }
            return true;
        }
        
        /// <summary>
        /// Ranks tables so that, after the reverse in SortItems, negative-id entries come first,
        /// then tables not playing before playing ones, then one-player tables before two-player
        /// ones. Only then does MatchingLogics.CompareTables decide on bet and owner Elo, with the
        /// larger result first. For example, an idle table against a playing one returns 1, so the
        /// idle table ends up ahead.
        /// </summary>
        private int CompareWaitingTables(ListItemBase m1, ListItemBase m2)
        {
            var table1 = (RoomTable)m1;
            var table2 = (RoomTable)m2;

            if (table1.GenericData.TableId < 0)
            {
                // Two negative-id entries tie at 0, so the sort decides their relative order.
                return table2.GenericData.TableId < 0 ? 0 : 1;
            }
            if (table2.GenericData.TableId < 0)
            {
                return -1;
            }

            if (!table1.GenericData.IsPlaying && table2.GenericData.IsPlaying)
            {
                return 1;
            }
            if (table1.GenericData.IsPlaying && !table2.GenericData.IsPlaying)
            {
                return -1;
            }
            if (table1.GenericData.NumberOfPlayers == 1 && table2.GenericData.NumberOfPlayers == 2)
            {
                return 1;
            }
            if (table1.GenericData.NumberOfPlayers == 2 && table2.GenericData.NumberOfPlayers == 1)
            {
                return -1;
            }

            return MatchingLogics.CompareTables(matchingPlayerRange, new MatchingTable
            {
                BetMoney = table1.GenericData.BetMoney,
                Elo = GetOwnerElo(table1)
            }, new MatchingTable
            {
                BetMoney = table2.GenericData.BetMoney,
                Elo = GetOwnerElo(table2)
            });
        }

        private int CompareHotTables(ListItemBase m1, ListItemBase m2)
        {
            var table1 = (RoomTable)m1;
            var table2 = (RoomTable)m2;

            return MatchingLogics.CompareHotTables(new MatchingTable
            {
                BetMoney = table1.GenericData.BetMoney,
                Elo = GetRootElo(table1)
            }, new MatchingTable
            {
                BetMoney = table2.GenericData.BetMoney,
                Elo = GetRootElo(table2)
            });
        }

        /// <summary>
        /// Owner Elo is seat one's Elo whenever anyone sits; an empty table scores 0.
        /// </summary>
        private int GetOwnerElo(RoomTable table)
        {
            if (table.GenericData.NumberOfPlayers > 0)
                return table.GenericData.Player1Elo;
            return 0;
        }

        private int GetAverageElo(RoomTable table)
        {
            switch (table.GenericData.NumberOfPlayers)
            {
                case 2: return (table.GenericData.Player1Elo + table.GenericData.Player2Elo) / 2;
                case 1: return table.GenericData.Player1Elo;
            }
            return 0;
        }

        /// <summary>
        /// Root mean square of both seats, which leans toward the stronger player. Elos 1200 and
        /// 1600 give (1440000 + 2560000) / 2 = 2000000, whose square root of about 1414.2 rounds to
        /// 1414, against an average of 1400. The sum is halved in integer arithmetic before the
        /// square root, and any player count other than one or two scores 0.
        /// </summary>
        private int GetRootElo(RoomTable table)
        {
            switch (table.GenericData.NumberOfPlayers)
            {
                case 2: return Mathf.RoundToInt(Mathf.Sqrt((float)((table.GenericData.Player1Elo * table.GenericData.Player1Elo + table.GenericData.Player2Elo * table.GenericData.Player2Elo) / 2)));
                case 1: return table.GenericData.Player1Elo;
            }
            return 0;
        }

        protected override void RegisterEvents(ListItemBase item)
        {
            base.RegisterEvents(item);
        }

        /// <summary>
        /// Picks a random sprite from redSet for Red and from blackSet for any other colour.
        /// </summary>
        private Sprite GetRandomPiece(PieceColors color)
        {
            if (color == PieceColors.Red)
                return Globals.RND.NextItem(redSet);
            return Globals.RND.NextItem(blackSet);
        }

        /// <summary>
        /// Chooses the colour with a coin flip, then a sprite from that colour's set.
        /// </summary>
        private Sprite GetRandomPiece()
        {
            if (Globals.RND.NextBool())
                return GetRandomPiece(PieceColors.Black);
            return GetRandomPiece(PieceColors.Red);
        }
    }

    /// <summary>
    /// Uses the same ordering as Room, but over plain RoomTableData drawn through pooled views.
    /// Only the card and separator objects already in the containers exist, and the layout
    /// callbacks rebind them to tables by index as the view scrolls.
    /// </summary>
    public class RoomList : MonoBehaviour
    {
        public GameObject itemContainer;
        public GameObject separatorContainer;
        public GameObject nodataContainer;
        public ScrollRect scrollRect;
        public RectTransform scrollRectContent;
        public RoomTable prefabTable;
        public GameObject prefabSeparator;

        public RoomTypes RoomType;
        /// <summary>
        /// items lays out the table cards and separators the lines between rows; both read their
        /// counts from tables.
        /// </summary>
        private OptimizedLayout items = new OptimizedLayout();
        private OptimizedLayout separators = new OptimizedLayout();
        public Padding padding = new Padding();
        private MatchingPlayerRange matchingPlayerRange;
        public float itemWidth = 50;
        public float itemHeight = 50;
        public float itemSpaceX = 40;
        public float itemSpaceY = 20;
        public int GameState { get; set; }

        public event Action<RoomTableData> JoinTable;
        /// <summary>
        /// Sorted data behind the grid. A card's layout index is its position in this list, so
        /// every change is followed by UpdateLayout to redraw.
        /// </summary>
        private List<RoomTableData> tables = new List<RoomTableData>();
        /// <summary>
        /// Nothing in this class changes autoColumns, so UpdateLayout always recomputes columns
        /// from the width and the starting value of 3 is replaced.
        /// </summary>
        private bool autoColumns = true;
        private int columns = 3;
        private int rows = 6;
        private int totalRows;
        private float width;
        private float height;

        private void Awake()
        {
            // Both layouts use the children already placed in their containers as the recycled
            // pool.
            items.Init(scrollRect,
                itemContainer.GetChildren<RectTransform>(),
                bindFunc: (item) =>
                {
                    // Attaches the click handler once per pooled view and looks up the view's
                    // current index at click time, because scrolling rebinds the same view to
                    // other tables. The range check drops clicks on a slot past the end of the
                    // list.
                    item.GetComponent<Button>().OnClick(item, () =>
                    {
                        var index = items.GetItemIndex(item);
                        if (index >= 0 && index < tables.Count)
                        {
                            JoinTable.Raise(tables[index]);
                        }
                    });
                },
                callback: (target, index) =>
                {
                    // Slots whose index is past the last table are not rebound here.
                    if (index >= 0 && index < tables.Count)
                    {
                        var item = target.GetComponent<RoomTable>();
                        item.Bind(tables[index], index);
                        // Bind runs first, so GenericData holds this table. Hot rooms, and playing
                        // tables in any room, show table art chosen by GameState: 0 picks
                        // tableCoUp and any other value picks tableCoTuong. All other tables show
                        // tableEmpty.
                        if(RoomType == RoomTypes.Hot || item.GenericData.IsPlaying)
                        {
                            item.imgTable.sprite = (GameState == 0) ? item.tableCoUp : item.tableCoTuong;
                        }
                        else
                        {
                            item.imgTable.sprite = item.tableEmpty;
                        }
                    }
                },
                countFunc: () =>
                {
                    return tables.Count;
                },
                sizeFunc: () =>
                {
                    // Requests one row more than rows; with 3 columns and 6 rows that is 21 slots.
                    return columns * (rows + 1);
                },
                posFunc: (index) =>
                {
                    // Centres each cell in an equal share of the width. With width 600, 3 columns,
                    // itemWidth 50 and zero padding, index 4 falls in row 1, column 1: x = 1.5 *
                    // 200 - 25 = 275, and y = 70 with the default height of 50 and spacing of 20.
                    int y = index / columns;
                    int x = index % columns;
                    var xi = (padding.left + (x + 0.5f) * width / columns - itemWidth / 2);
                    var yi = (padding.top + y * (itemHeight + itemSpaceY));
                    return new Vector2(xi, yi);
                },
                indexFunc: (y) =>
                {
                    // Turns a scroll offset into the first index of the row under it. With
                    // padding.top 10 and the default row pitch of 70, offset 150 gives row
                    // floor(140 / 70) = 2 and, at 3 columns, index 6. Offsets above the first row
                    // clamp to 0.
                    int yi = (int)(Mathf.Floor((y - padding.top) / (itemHeight + itemSpaceY)));
                    if (yi < 0) yi = 0;
                    return yi * columns;
                }
            );

            separators.Init(scrollRect,
                separatorContainer.GetChildren<RectTransform>(),
                callback: null,
                countFunc: () =>
                {
                    // Gives one separator between each pair of filled rows: 7 tables at 3 columns
                    // fill 3 rows and yield (7 - 1) / 3 = 2. An empty list yields 0, because
                    // integer division truncates -1 / 3 toward zero.
                    return (tables.Count - 1) / columns;
                },
                sizeFunc: () =>
                {
                    return rows + 1;
                },
                posFunc: (index) =>
                {
                    // Places separator i in the spacing gap under row i, half the spacing above
                    // the next row, with a further 5-pixel offset.
                    var y = padding.top + (index + 1) * (itemHeight + itemSpaceY) - itemSpaceY / 2f - 5;
                    return new Vector2(0, y);
                },
                indexFunc: (y) =>
                {
                    // Inverts the separator position: half the spacing is added back before
                    // dividing by the row pitch, and one is subtracted because separator 0 sits
                    // below row 0.
                    int yi = (int)(Mathf.Floor((y + itemSpaceY / 2 - padding.top) / (itemHeight + itemSpaceY))) - 1;
                    if (yi < 0) yi = 0;
                    return yi;
                }
            );
        }

        /// <summary>
        /// Empties the data and both layouts, after which UpdateLayout shows the no-data container.
        /// </summary>
        public void Clear()
        {
            tables.Clear();
            items.Clear();
            separators.Clear();
            UpdateLayout();
        }

        /// <summary>
        /// Replaces every table. The array's entries are copied into the owned list, sorted, and
        /// then laid out, after both layouts have been cleared.
        /// </summary>
        public void Bind(RoomTableData[] tables)
        {
            this.tables.Clear();
            items.Clear();
            separators.Clear();
            this.tables.AddRange(tables);
            SortItems();
            UpdateLayout();
        }

        /// <summary>
        /// Removing an entry keeps the rest in sorted order, so only the layout is refreshed.
        /// Returns null when the id is absent.
        /// </summary>
        public RoomTableData RemoveTable(int tableId)
        {
            var table = GetTable(tableId);
            if(table != null)
            {
                this.tables.Remove(table);
                UpdateLayout();
                return table;
            }
            return null;
        }
 
        public RoomTableData GetTable(int tableId)
        {
            return tables.FirstOrDefault(m => m.TableId == tableId);
        }

        /// <summary>
        /// Linear search that returns the list position, or -1 when the id is absent;
        /// AddOrUpdateTable appends on -1.
        /// </summary>
        public int GetTableIndex(int tableId)
        {
            for(int i = 0; i < tables.Count; i++)
            {
                if(tables[i].TableId == tableId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Replaces an existing id in place instead of duplicating it. The full sort runs
        /// afterwards because the comparers read bet, seating and play state, any of which may have
        /// changed.
        /// </summary>
        public void AddOrUpdateTable(RoomTableData data)
        {
            var index = GetTableIndex(data.TableId);
            if(index < 0)
            {
                tables.Add(data);
            }
            else
            {
                tables[index] = data;
            }
            SortItems();
            UpdateLayout();
        }

        /// <summary>
        /// Recomputes the grid geometry before redrawing: columns come from the usable width, and
        /// rows and content height come from the table count.
        /// </summary>
        private void UpdateLayout()
        {
            if (tables.Count == 0)
            {
                nodataContainer.Show();
                itemContainer.Hide();
                separatorContainer.Hide();
            }
            else
            {
                nodataContainer.Hide();
                itemContainer.Show();
                separatorContainer.Show();
                width = GetComponent<RectTransform>().Width() - (padding.left + padding.right);
                if (autoColumns)
                {
                    // With width 600 and the defaults of 50 width and 40 spacing, floor(600 / 90)
                    // gives 6 columns.
                    columns = (int)Math.Floor(width / (itemWidth + itemSpaceX));
                }

                // Leaves no gap after the last row. For example, 7 tables at 3 columns make 3
                // rows, so height = top + bottom + 3 * 70 - 20.
                totalRows = (int)Mathf.Ceil(1.0f * tables.Count / columns);
                height = padding.top + padding.bottom + totalRows * (itemHeight + itemSpaceY) - itemSpaceY;
                scrollRectContent.Height(height);

                // Both redraws run after columns and content height are set, so positions and
                // index lookups use the new values.
                items.ShowPage(true);
                separators.ShowPage(true);
            }
        }

        /// <summary>
        /// Applies Room's ordering rules to the data list, refreshing the matching range from the
        /// user's current coins and Elo before each Waiting sort.
        /// </summary>
        protected bool SortItems()
        {
            switch (RoomType)
            {
                case RoomTypes.Waiting:
                    matchingPlayerRange = MatchingLogics.GetMatchingRange(new MatchingPlayer
                    {
                        Money = Globals.App.User.Coins,
                        Elo = Globals.App.User.Elo,
                    });
                    tables.Sort(CompareWaitingTables);
                    tables.Reverse();
                    break;

                case RoomTypes.Hot:
                    tables.Sort(CompareHotTables);
                    tables.Reverse();
                    break;
            }
            return true;
        }
        
        /// <summary>
        /// Works like Room.CompareWaitingTables on data. For two idle one-player tables with
        /// non-negative ids, none of the early checks apply, so CompareTables alone decides.
        /// </summary>
        private int CompareWaitingTables(RoomTableData table1, RoomTableData table2)
        {
            if (table1.TableId < 0)
            {
                return table2.TableId < 0 ? 0 : 1;
            }
            if (table2.TableId < 0)
            {
                return -1;
            }

            if (!table1.IsPlaying && table2.IsPlaying)
            {
                return 1;
            }
            if (table1.IsPlaying && !table2.IsPlaying)
            {
                return -1;
            }
            if (table1.NumberOfPlayers == 1 && table2.NumberOfPlayers == 2)
            {
                return 1;
            }
            if (table1.NumberOfPlayers == 2 && table2.NumberOfPlayers == 1)
            {
                return -1;
            }

            return MatchingLogics.CompareTables(matchingPlayerRange, new MatchingTable
            {
                BetMoney = table1.BetMoney,
                Elo = GetOwnerElo(table1)
            }, new MatchingTable
            {
                BetMoney = table2.BetMoney,
                Elo = GetOwnerElo(table2)
            });
        }

        /// <summary>
        /// Orders Hot rooms purely by bet and root-mean-square Elo through
        /// MatchingLogics.CompareHotTables, with the largest result first after the reverse.
        /// </summary>
        private int CompareHotTables(RoomTableData table1, RoomTableData table2)
        {
            return MatchingLogics.CompareHotTables(new MatchingTable
            {
                BetMoney = table1.BetMoney,
                Elo = GetRootElo(table1)
            }, new MatchingTable
            {
                BetMoney = table2.BetMoney,
                Elo = GetRootElo(table2)
            });
        }

        private int GetOwnerElo(RoomTableData table)
        {
            if (table.NumberOfPlayers > 0)
                return table.Player1Elo;
            return 0;
        }

        private int GetAverageElo(RoomTableData table)
        {
            switch (table.NumberOfPlayers)
            {
                case 2: return (table.Player1Elo + table.Player2Elo) / 2;
                case 1: return table.Player1Elo;
            }
            return 0;
        }

        /// <summary>
        /// Returns the same root-mean-square Elo as Room. Zero players, or any count above two,
        /// scores 0.
        /// </summary>
        private int GetRootElo(RoomTableData table)
        {
            switch (table.NumberOfPlayers)
            {
                case 2: return Mathf.RoundToInt(Mathf.Sqrt((float)((table.Player1Elo * table.Player1Elo + table.Player2Elo * table.Player2Elo) / 2)));
                case 1: return table.Player1Elo;
            }
            return 0;
        }
    }

    /// <summary>
    /// Draws one table card: a bet label, two seat images and two rank-star images.
    /// </summary>
    public class RoomTable : ListItemBaseGeneric<RoomTableData>
    {
        public Text lblBetMoney;
        public Image imgTable;
        public Image imgPlayer1;
        public Image imgPlayer1Stars;
        public Image imgPlayer2;
        public Image imgPlayer2Stars;
        public Sprite tableEmpty;
        public Sprite tableCoTuong;
        public Sprite tableCoUp;
        public Sprite playerEmpty;
        public Sprite playerFilled;
        public Sprite[] rank;

        /// <summary>
        /// A negative TableId marks the entry that shows a fixed label instead of a bet, with both
        /// seats empty and rank[0] stars.
        /// </summary>
        protected override void BindDataGeneric(RoomTableData data, int index)
        {
            if(data.TableId >= 0)
            {
                lblBetMoney.text = Globals.Formats.Coins(data.BetMoney);
                // Player counts outside 0 to 2 set only the bet label and leave the seat images as
                // an earlier bind left them.
                switch (data.NumberOfPlayers)
                {
                    case 0:
                        imgPlayer1.sprite = playerEmpty;
                        imgPlayer2.sprite = playerEmpty;
                        imgPlayer1Stars.sprite = rank[0];
                        imgPlayer2Stars.sprite = rank[0];
                        break;

                    // A single player is drawn in the second seat image with stars from
                    // Player1Elo, while the first seat stays empty.
                    case 1:
                        imgPlayer1.sprite = playerEmpty;
                        imgPlayer2.sprite = playerFilled;
                        imgPlayer1Stars.sprite = rank[0];
                        // The rank star value is rounded up to pick a sprite, so rank needs an
                        // entry for the highest value GetRankStar returns; rank[0] stands for an
                        // empty seat.
                        imgPlayer2Stars.sprite = rank[Mathf.CeilToInt(EloLogics.GetRankStar(data.Player1Elo))];
                        break;


                    case 2:
                        imgPlayer1.sprite = playerFilled;
                        imgPlayer2.sprite = playerFilled;
                        imgPlayer1Stars.sprite = rank[Mathf.CeilToInt(EloLogics.GetRankStar(data.Player1Elo))];
                        imgPlayer2Stars.sprite = rank[Mathf.CeilToInt(EloLogics.GetRankStar(data.Player2Elo))];
                        break;
                }
            }
            else
            {
                lblBetMoney.text = "Tạo bàn";
                imgPlayer1.sprite = playerEmpty;
                imgPlayer2.sprite = playerEmpty;
                imgPlayer1Stars.sprite = rank[0];
                imgPlayer2Stars.sprite = rank[0];
            }
        }
    }
}
