/*
 * A menu made of a fixed button array. Clicking button i raises ItemSelected with i, then closes
 * the menu. The three-argument Open shows the menu and positions it against a target rect with an
 * offset.
 */
#region

using System;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Assets.Scripts.Scenes.Shared.Popups
{
	public class MenuPopup : MenuBase
	{
		public Button[] items;
		public event Action<int> ItemSelected;
		readonly ComponentCache cc = new ComponentCache();

		private void Awake()
		{
			// The index goes to OnClick together with the button, and the handler receives it back
			// as `index`.
			for (var i = 0; i < items.Length; i++)
				this.OnClick(items[i], i, index =>
				                         	{
				                         		ItemSelected.Raise(index);
				                         		Close();
				                         	});
		}

		public void Open(Button activeOwner, RectTransform target, Vector2 offset)
		{
			base.Open(activeOwner);
			// The RectTransform is fetched through the component cache and anchored from top-right
			// to bottom-right of the target.
			cc.GetComponent<RectTransform>(this).Pos(Anchors.TopRight, Anchors.BottomRight, target, offset);
		}
	}
}
