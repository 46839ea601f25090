/*
 * Shows one trophy's sprite, name and level title for a point total, and opens a detail dialog
 * when tapped. Trophy keeps the points given to SetState so its click handler can pass the same
 * total to TrophyDialog.Open. That method recomputes the level and fills in the image, title,
 * description and the games still to win. Both classes get the level through GetLevel and draw a
 * trophy at level None at 37% opacity.
 */
using static Assets.Scripts.API.Logics.AchievementLogics;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using static Assets.Scripts.Globals;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Profile
{
    public class Trophy : MonoBehaviour
    {
        public TrophyTypes type;

        public Image imgTrophyOld;
        public Image imgTrophyNew;

        public Text lblName;
        public Text lblLevel;

        public GameObject trophyDialog;

        public Button btnTrophy;
        public RectTransform content;

        /// <summary>
        /// Last total given to SetState; until then it is zero, so an early tap opens the dialog as
        /// for zero points.
        /// </summary>
        int points;
		
        void Awake()
        {
            this.OnClick(btnTrophy, ShowDialog);
        }
        
        public void SetState(int points, bool animate = true)
        {
            UpdateTrophy(points, animate);
        }

        /// <summary>
        /// The sprite on the new image first moves to the old image, then the new image gets the
        /// sprite for the level derived from points; the old image always ends hidden.
        /// </summary>
        void UpdateTrophy(int points, bool animate = true)
        {
            this.points = points;
            
            var trophy = Resource.GetTrophy(type);
            var level = GetLevel(points);

            imgTrophyOld.sprite = imgTrophyNew.sprite;
            imgTrophyOld.SetNativeSize();

            imgTrophyNew.sprite = trophy.GetLevelImage((byte) level);
            imgTrophyNew.SetNativeSize();

            lblName.text = trophy.name;
            lblLevel.text = GetLevelTitle(type, level);

            // At level None the image drops to 0.37 alpha and both labels take the disabled color;
            // any other level restores full alpha and the highlight color, so a later level-up
            // undoes the dimming.
            if (level == TrophyLevels.None)
            {
                imgTrophyNew.color = imgTrophyNew.color.Alpha(37 / 100f);
                lblName.color = Resource.colors.disabledText;
                lblLevel.color = Resource.colors.disabledText;
            }
            else
            {
                imgTrophyNew.color = imgTrophyNew.color.Alpha(1f);
                lblName.color = Resource.colors.highlightText;
                lblLevel.color = Resource.colors.highlightText;
            }

            imgTrophyOld.Hide();
        }

        private void ShowDialog()
        {
            var dialog = UI.CreateDialog<TrophyDialog>(trophyDialog, true, false);

            if (dialog != null)
            {
                dialog.Open(type, points);
            }
        }
    }

    public class TrophyDialog : uiDialog
    {
        public Image imgTrophy;

        public Text lblTitle;
        public Text lblDescription;
        public Text lblNextLevel;

        public Button btnClose;

        protected override void OnAwake()
        {
            base.OnAwake();
            this.OnClick(btnClose, () => Close(false));

        }

        public void Open(TrophyTypes id, int points)
        {
            var trophy = Resource.GetTrophy(id);

            // With no trophy found the fields keep their previous contents, but base.Open still
            // runs.
            if (trophy != null)
            {
                var level = GetLevel(points);

                if (level == TrophyLevels.None)
                {
                    imgTrophy.color = imgTrophy.color.Alpha(37 / 100f);
                }
                else
                {
                    imgTrophy.color = imgTrophy.color.Alpha(1f);
                }

                imgTrophy.sprite = trophy.GetLevelImage((byte) level);
                imgTrophy.SetNativeSize();

                lblTitle.text = string.Format("{0}\n<size=24>Cấp độ: {1}</size>", trophy.name,
                    GetLevelTitle(id, level));

                lblDescription.text = trophy.description;
                // Games still needed are the next level's minimum minus the current points, e.g. a
                // minimum of 10 with 7 points shows 3.
                lblNextLevel.text = string.Format("Để đạt được cấp độ tiếp theo, cần thắng thêm <color=#FFE54CFF>{0}</color> ván.",
                    GetNextLevelMinPoints(level) - points);
            }

            base.Open();
        }
    }
}
