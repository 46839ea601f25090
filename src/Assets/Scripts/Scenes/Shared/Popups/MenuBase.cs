/*
 * Base for popup menus that close on a click outside them. Open shows the menu and stores the
 * owner button and its own RectTransform. OnGUI then records whether a press started inside. A
 * release outside, after a press that also began outside, closes the menu.
 */
#region

using System;
using System.Collections;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

#endregion

namespace Assets.Scripts.Scenes.Shared.Popups
{
	public class MenuBase : MonoBehaviour
	{
		Button btnActiveButton;
		RectTransform rect;
		/// <summary>
		/// Set on mouse down, so a drag that starts inside and ends outside does not close the
		/// menu.
		/// </summary>
		bool mouseInside;

		void OnGUI()
		{
			var e = Event.current;
			if (e.type == EventType.MouseDown)
			{
				mouseInside = HitTest();

				// If the owner button still holds selection on a press, selection moves to the
				// menu itself.
				if (EventSystem.current.currentSelectedGameObject == btnActiveButton.gameObject)
				    EventSystem.current.SetSelectedGameObject(this.gameObject);
			}
			else if (e.type == EventType.MouseUp)
			{
				if (!mouseInside && !HitTest()) Close();
			}
		}

		bool HitTest()
		{
			var e = Event.current;
			var pos = e.mousePosition;
			var w = rect.CanvasWidth();
			var h = rect.CanvasHeight();
			// Mouse coordinates are scaled from screen pixels to canvas units. For example, a
			// 1080-pixel-wide screen with a 540-unit canvas maps x = 540 to 270.
			pos.x = pos.x * w / Screen.width;
			pos.y = pos.y * h / Screen.height;
			return rect.Bound().Contains(pos);
		}

		/// <summary>
		/// OnGUI relies on `rect` and `btnActiveButton`, so it needs this call first.
		/// </summary>
		public virtual void Open(Button activeOwner)
		{
			this.Show();
			btnActiveButton = activeOwner;
			rect = GetComponent<RectTransform>();
		}

		public void Close()
		{
            if (this.Visibled())
			{
				// While visible, hiding waits until the end of the frame. An already hidden menu
				// is hidden at once.
				StartCoroutine(ActualClose());
			}
			else
			{
				this.Hide();
			}
		}

		IEnumerator ActualClose()
		{
			yield return new WaitForEndOfFrame();
			this.Hide();
		}
	}
}
