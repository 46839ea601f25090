/*
 * Keeps a short stack of timed notifications inside one container, oldest first in `items`. Add
 * builds an item from the prefab, sizes it, places it at anchor (0,0), and moves every older item
 * up by the new item's height plus `itemSpacing`. Once `max` items are shown, the oldest is faded
 * out and destroyed first. An item with a positive duration starts a coroutine that later calls
 * DestroyItem, which moves the older items back down by the removed height.
 */
#region

using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Effects;
using UnityEngine;
using Assets.Scripts.Unity;

#endregion

namespace Assets.Scripts.Scenes.Shared.Notifications
{
	public class NotifyList : MonoBehaviour
	{
		public GameObject itemsContainer;
		public GameObject prefabItem;
		public int max = 2;
		public float maxWidth = 500;
		public float itemSpacing = 10;

		private readonly List<NotifyItem> items = new List<NotifyItem>();

		private void Awake()
		{
			itemsContainer.Clear();
		}

		public void Add(string text, float duration)
		{
			var newItem = itemsContainer.Create<NotifyItem>(prefabItem, true);
			newItem.text.text = text;
			newItem.duration = duration;
			newItem.maxWidth = maxWidth;
			newItem.FitSize();
			// A duration of zero or less starts no timer, so the item stays until a newer one
			// pushes it out or the container is cleared.
			if (duration > 0) StartCoroutine(WaitItemTimeout(newItem));

			var newSpace = newItem.GetComponent<RectTransform>().Height();

			// remove exceeded item
			if (items.Count >= max)
			{
				var item = items[0];
				items.RemoveAt(0);
				if (item.gameObject != null) item.gameObject.FadeOut(0.25f, null, 0f, () =>
				{
					item.gameObject.SetActive(false);
					Destroy(item.gameObject);
				});
			}

			// rearrange old items
			for (var i = 0; i < items.Count; i++)
			{
				var item = items[i];
				var rect = item.GetComponent<RectTransform>();
				item.gameObject.MoveTo(rect.AnchorPos().AddY(newSpace + itemSpacing), 0.25f);
				// Alpha depends on age. With max = 2 and one remaining item, i = 0 gives (0 + 2 −
				// 1) / 2 = 0.5, so older notes fade behind newer ones.
				item.gameObject.FadeTo((float)(i + max - items.Count) / max, 0.25f);
			}

			// add new item
			newItem.GetComponent<RectTransform>().AnchorPos(0, 0);

			newItem.gameObject.FadeIn();
			items.Add(newItem);
		}

		private IEnumerator WaitItemTimeout(NotifyItem item)
		{
			yield return new WaitForSeconds(item.duration);
			// The item may already have been evicted by Add, destroyed, or deactivated. In any of
			// those cases the timeout does nothing.
			if (!items.Contains(item)) yield break;
			if (item.gameObject == null) yield break;
			if (!item.gameObject.activeSelf) yield break;
			DestroyItem(item);
		}

		private void DestroyItem(NotifyItem item)
		{
			var index = items.IndexOf(item);
			if (index < 0) return;

			items.RemoveAt(index);

			var oldSpace = item.GetComponent<RectTransform>().Height();

			item.gameObject.FadeOut(0.25f, null, 0f, () => Destroy(item.gameObject));
			// Only lower indices move, because these older items sit above the removed one. Newer
			// items below it keep their place.
			for (var i = 0; i < index; i++)
			{
				var rect = items[i].GetComponent<RectTransform>();
				items[i].gameObject.MoveTo(rect.AnchorPos().AddY(-(oldSpace + itemSpacing)), 0.25f);
				items[i].gameObject.FadeTo((float)(i + max - items.Count) / max, 0.25f);
			}
		}

		public void ClearItems()
		{
			itemsContainer.Clear();
		}
	}
}
