using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared
{
    /// <summary>
    /// The footer bar of a scene: the player's coins beside "add coins", which opens the payment dialog,
    /// and "options", the settings menu.
    /// </summary>
    public class FooterPanelController : MonoBehaviour
    {
        public Text lblCoins;
        public Button btnAddCoins;
        public Button btnOptions;

        protected void Awake()
        {
            this.OnClick(btnAddCoins, () => CommonDialogs.AddMoney());
            this.OnClick(btnOptions, OnOptionsClick);
            Globals.Events.MoneyChanged += ShowCoins;
        }

        protected void OnEnable()
        {
            if (Globals.App.User != null)
            {
                ShowCoins(Globals.App.User.Coins);
            }
        }

        protected void OnDestroy()
        {
            Globals.Events.MoneyChanged -= ShowCoins;
        }

        private void ShowCoins(int coins)
        {
            lblCoins.text = Globals.Formats.Coins(coins);
        }

        protected virtual void OnOptionsClick()
        {
            RootScene.Active.settings.Open(btnOptions);
        }
    }
}
