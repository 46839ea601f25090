/*
 * Builds the list of canned chat lines offered to the local user, chosen once from the game state
 * passed to the constructor. The constructor reads the current phase and dispatches to one builder
 * for setup, play or finish. Each builder checks whether the local user only observes and, for
 * players, their role, readiness, game type or win. GetMessages hands the result out as an array.
 * Because the list is filled only in the constructor, a new instance is needed after the phase or
 * readiness changes.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Scenes.InGameNew.Chat
{
    public class CommonMessages
    {
        /// <summary>
        /// Read only while the constructor runs; later changes to this state do not alter the
        /// message list.
        /// </summary>
        private GameState state;
        private List<string> messages;

        public CommonMessages(GameState state)
        {
            this.state = state;
            messages = new List<string>();

            // Must run after the list is created, since every builder appends to it.
            PrepareMessages();
        }

        private void PrepareMessages()
        {
            // Any phase not listed here leaves the list empty, so GetMessages returns a
            // zero-length array.
            switch (state.CurrentState)
            {
                case GamePhases.SettingUp:
                    PrepareGameSetupMessages();
                    break;

                // Finished and Finishing share the same lines.
                case GamePhases.Finished:
                case GamePhases.Finishing:
                    PrepareGameFinishMessages();
                    break;

                case GamePhases.Playing:
                    PrepareGamePlayMessages();
                    break;
            }
        }

        private void PrepareGameSetupMessages()
        {
            // Observers get their own short set and skip all role, readiness and rule checks
            // below.
            if (state.IsLocalObserver())
            {
                messages.Add("Cho mình chơi với.");
                messages.Add("Ai kết bạn với minh không?");
            }
            else
            {
                // Common for both players
                messages.Add("Mình kết bạn nhé");
                messages.Add("Xin được chỉ giáo");
                messages.Add("Tăng tiền cược cho máu nhé");
                messages.Add("Bớt tiền cược chút được không?");
                messages.Add("Cược tất không?");

                // Role-specific lines follow the five common ones. For example, an owner in a CoUp
                // game whose opponent is not ready gets 5 + 2 + 1 = 8 lines, while a ready
                // challenger in another game gets 5 + 1 = 6. A role matching neither case keeps
                // only the five common lines.
                switch (state.GetLocalPlayerRole())
                {
                    case PlayerRole.Owner:
                        // The owner's prompts depend on the opponent's readiness: two lines while
                        // the opponent is not ready, one once they are.
                        if (!state.IsOpponentReady())
                        {
                            messages.Add("Hey, chơi hay nghỉ đây?");
                            messages.Add("Sẵn sàng đi chứ");
                        }
                        else
                        {
                            messages.Add("Sẵn sàng chưa, bắt đầu nhé");
                        }

                        if (state.GameId == API.Enums.GameIds.CoUp)
                        {
                            messages.Add("Thích lật hay không lật quân ăn đây?");
                        }
                        break;

                    case PlayerRole.Challenger:
                        // A challenger who is not ready yet gets no start prompt.
                        if (state.IsLocalReady())
                        {
                            messages.Add("Bắt đầu thôi, còn chờ gì nữa?");
                        }
                        if (state.GameId == API.Enums.GameIds.CoUp)
                        {
                            // Exactly one of the two rule lines is added, chosen by whether the
                            // current CoUp rule is CoLat.
                            if (state.CoUpRule == API.Enums.CoUpRules.CoLat)
                            {
                                messages.Add("Chơi không lật quân ăn đi");
                            }
                            else
                            {
                                messages.Add("Chơi lật quân ăn đi");
                            }
                        }
                        break;
                }
            }   
        }

        private void PrepareGamePlayMessages()
        {
            if (state.IsLocalObserver())
            {
                messages.Add("Ván sau cho mình chơi với");
                messages.Add("Đi nước hay đấy");
                messages.Add("Tấn công hay quá");
                messages.Add("Thủ thế chắc thật");
                messages.Add("Cao cờ là đây");
                messages.Add("Thôi xong");
                messages.Add("Cả hai đều quá hay");
            }
            else
            {
                messages.Add("Xin được chỉ giáo");
                messages.Add("Đi nhanh chút đi");
                messages.Add("Đi nước hay đấy");
                messages.Add("Tưởng thế nào, cũng thường thôi");
                messages.Add("Ván này hòa, đánh gì nữa");
                messages.Add("Cố gì nữa, xin thua cho nhanh");
                messages.Add("Xin lỗi, mình vừa có điện");
                messages.Add("Bình tĩnh phải biết");
                messages.Add("Mình xin nhé :D");
                messages.Add("May thế không biết");
            }
        }

        private void PrepareGameFinishMessages()
        {
            if (state.IsLocalObserver())
            {
                messages.Add("Ván cờ hay quá");
                messages.Add("Cho mình chơi với");
                messages.Add("Đánh thế mới là đánh chứ");
                messages.Add("Xong rồi à, nhanh thế");
            }
            else
            {
                messages.Add("Cảm ơn đã chỉ giáo");

                // A local player who did not win, draws included, gets the second set.
                if (state.IsLocalWinner())
                {
                    messages.Add("Mình may mắn thôi :D");
                    messages.Add("Làm ván nữa không?");
                    messages.Add("Cảm ơn đã nhường");
                    messages.Add("Sức cờ còn yếu lắm :D");
                    messages.Add("Tưởng thế nào, cũng thường thôi");
                    messages.Add("Nhường mình suốt thế :)");
                }
                else
                {
                    messages.Add("Cao thủ, bái phục!!!");
                    messages.Add("Bạn đánh hay quá");
                    messages.Add("Tiếc quá, tí là thắng rồi...");
                    messages.Add("Chưa phục đâu, làm ván nữa nhé");
                    messages.Add("Đi sai nhiều quá :(");
                    messages.Add("Thắng rùa thôi à");
                }
            }
        }

        public string[] GetMessages()
        {
            // ToArray returns a new array, so callers cannot change the stored list through it.
            return messages.ToArray();
        }
    }
}
