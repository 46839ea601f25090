/*
 * Runs the lucky box screen: on awake every box is shown closed and the notice reset, and the
 * first tap on a closed box sends one lucky box request. The server's code decides the outcome.
 * The already-tried code only explains the once-a-day rule. The win and lose codes both open the
 * tapped box, show the amount and add it to the user's coins.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using static Assets.Scripts.Globals;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Rewards
{
    /// <summary>
    /// Xử lý sự kiện hộp may mắn...
    /// </summary>
    public class LuckyBoxController : SceneBase
    {
        public Text lblNotice;
        public uiToggle[] boxes;

        /// <summary>
        /// Set on the first accepted tap and cleared only in OnAwake, so at most one request goes
        /// out per scene activation, whether a request is pending or has returned.
        /// </summary>
        bool clicked;
        
        public LuckyBoxController()
            : base(SceneIds.LuckyBox, true)
        {
        }

        protected override void RegisterUIEvents()
        {
            base.RegisterUIEvents();
        }
        
        protected override void OnAwake()
        {
            base.OnAwake();
            foreach (var box in boxes)
            {
                box.OnOff(false);
            }
            lblNotice.text = "Hãy chọn một chiếc hộp may mắn.";
            clicked = false;
            OnReady();
        }

        public void OnBoxClicked(uiToggle sender)
        {
            // Taps on an already open box are ignored.
            if (!sender.IsOn() && !clicked)
            {
                clicked = true;

                UI.StartLoading();

                Net.Out.LuckyBoxRequest(data =>
                {
                    UI.FinishLoading();

                    switch (data.Code)
                    {
                        case LuckyBoxCodes.ALREADY_TRIED:
                            lblNotice.text = "Bạn không được thưởng. Chiếc hộp may mắn chỉ mở được 1 lần 1 ngày trên cùng 1 thiết bị. Thiết bị này đã nhận thưởng hôm nay rồi. Vui lòng trở lại vào ngày mai để nhận thưởng.";
                            break;
                        case LuckyBoxCodes.LOSE:
                            lblNotice.text = string.Format("Chúc mừng bạn được thưởng {0} lượng. Hãy quay lại vào ngày mai để nhận thêm phần thưởng.",data.Amount);
                            sender.OnOff(true);
                            App.User.Coins += data.Amount;
                            break;
                        case LuckyBoxCodes.WIN:
                            lblNotice.text = string.Format("Chúc mừng bạn được thưởng {0} lượng. Hãy quay lại vào ngày mai để nhận thêm phần thưởng.",data.Amount);
                            sender.OnOff(true);
                            App.User.Coins += data.Amount;
                            break;
                    }
                });
            }
        }
    }
}
