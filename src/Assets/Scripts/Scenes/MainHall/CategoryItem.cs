/*
 * A main hall category button that can be shown as locked. Apply switches between a chained,
 * dimmed look and a normal one. It also moves the button's target graphic, so press and hover
 * tints land on whichever image is visible. ShowNotice toggles a separate notice badge.
 */
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.MainHall
{
    public class CategoryItem : MonoBehaviour, IAppliable
    {
        public Button button;
        public Image icon;
        public Image chains;
        public Image noticeIcon;

        public bool disabled;

        public void Apply()
        {
            if (disabled)
            {
                chains.Show();
                icon.color = icon.color.Alpha(0.5372549f);

                button.targetGraphic = chains;
            }
            else
            {
                chains.Hide();
                icon.color = icon.color.Alpha(1f);

                button.targetGraphic = icon;
            }
        }

        public void ShowNotice(bool value)
        {
            if (value)
            {
                noticeIcon.Show();
            }
            else
            {
                noticeIcon.Hide();
            }
        }
    }
}
