/*
 * A ScrollRect that draws its own vertical thumb and shows the scrollbar graphics only while the
 * user drags. On each value change, a drag flag requests high performance, shows both bars, and
 * restarts a 0.5 s timer. Without that flag, the bars are hidden. When the timer ends, the bars
 * fade out, the device drops back to low performance, and the flag clears.
 */
#region

using System.Collections;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Effects;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

namespace Assets.Scripts.Scenes.Shared
{
	public class ScrollView : ScrollRect
	{
		ComponentCache cc = new ComponentCache();
		Scrollbar _vscroll;
		IEnumerator scrollStop;
		/// <summary>
		/// Only OnDrag sets this. It stays true through inertia until the timer or HideScrolls
		/// clears it.
		/// </summary>
		bool userDrag;

		GameObject _verticalScroll;
		GameObject _horizontalScroll;

		public ScrollView()
		{
			onValueChanged.AddListener(a =>
			{
				if (userDrag)
				{
					Globals.Device.HighPerformance(this);
					verticalScroll.Clear(true);
					horizontalScroll.Clear(true);
					verticalScroll.Show();
					horizontalScroll.Show();
					ScheduleScrollStop();
				}
				else
				{
					verticalScroll.Hide();
					horizontalScroll.Hide();
				}
				UpdateScrollbars();
			});
		}

		Scrollbar vscroll
		{
			get
			{
				if (_vscroll == null)
				{
					_vscroll = verticalScrollbar;
					// Clearing the base reference stops ScrollRect from driving this scrollbar.
					// After that, UpdateScrollbars sizes the handle by hand.
					verticalScrollbar = null;
				}
				return _vscroll;
			}
		}

		GameObject verticalScroll
		{
			get { return _verticalScroll ?? (_verticalScroll = vscroll != null ? vscroll.GetFirstChild() : null); }
		}

		GameObject horizontalScroll
		{
			get { return _horizontalScroll ?? (_horizontalScroll = horizontalScrollbar != null ? horizontalScrollbar.GetFirstChild() : null); }
		}

		void UpdateScrollbars()
		{
			if (vscroll != null)
			{
				var contentHeight = cc.GetComponent<RectTransform>(content).Height();
				var viewHeight = cc.GetComponent<RectTransform>(this).Height();
				if (viewHeight >= contentHeight)
				{
					vscroll.Hide();
				}
				else
				{
					vscroll.Show();
					// Example: view 400, content 1000 and Top() = −300 give portion 0.4, position
					// 0.3 and end 0.7. On a 200-high bar, the handle starts 60 down and is 80
					// tall.
					var portion = viewHeight/contentHeight;
					var position = -content.Top()/contentHeight;
					var end = position + portion;
					// Clamping keeps the handle inside the bar during overscroll past either end.
					if (position < 0) position = 0;
					if (end > 1) end = 1;
					var realHeight = cc.GetComponent<RectTransform>(vscroll).Height();
					vscroll.handleRect.TopHeight(position*realHeight, (end - position)*realHeight);
				}
			}
		}

		public override void OnDrag(PointerEventData eventData)
		{
			userDrag = true;
			base.OnDrag(eventData);
		}

		void ScheduleScrollStop()
		{
			// Each change restarts the timer, so the bars hide 0.5 s after the last movement.
			if (scrollStop != null) StopCoroutine(scrollStop);
			scrollStop = HideScrollsIn(0.5f/*seconds*/);
			StartCoroutine(scrollStop);
		}

		IEnumerator HideScrollsIn(float delay)
		{
			yield return new WaitForSeconds(delay);
			if (verticalScroll != null && verticalScroll.activeSelf) verticalScroll.FadeOut();
			if (horizontalScroll != null && horizontalScroll.activeSelf) horizontalScroll.FadeOut();
			Globals.Device.LowPerformance(this);
			userDrag = false;
		}

		public void HideScrolls()
		{
			userDrag = false;
			if (verticalScroll != null) verticalScroll.Hide();
			if (horizontalScroll != null) horizontalScroll.Hide();
		}
	}
}
