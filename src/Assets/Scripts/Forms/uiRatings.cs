using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Forms
{
    /// <summary>
    /// A row of star images (its children): SetValue fills that many stars, a fraction filling part of the next one.
    /// </summary>
    public class uiRatings : MonoBehaviour
    {
        public void SetValue(float value)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var star = transform.GetChild(i).GetComponent<Image>();
                if (star != null)
                {
                    star.fillAmount = Mathf.Clamp01(value - i);
                }
            }
        }
    }
}
