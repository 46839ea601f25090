using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared
{
    /// <summary>
    /// The footer bar of a scene: "add coins" opens the payment dialog, "options" the settings menu.
    /// </summary>
    public class FooterPanelController : MonoBehaviour
    {
        public Button btnAddCoins;
        public Button btnOptions;

        protected void Awake()
        {
            this.OnClick(btnAddCoins, () => CommonDialogs.AddMoney());
            this.OnClick(btnOptions, OnOptionsClick);
        }

        protected virtual void OnOptionsClick()
        {
            RootScene.Active.settings.Open(btnOptions);
        }
    }
}
