/*
 * Base list that turns an array of data objects into item components built from a prefab through a
 * LayoutBase. Bind clears unless appending, then creates one item per element, either at once or
 * spread over frames. It then sorts through the SortItems hook and arranges item objects. Each
 * item points back to the list, and clicks on it route through OnItemSelected to ItemSelected. The
 * list tracks one selected item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.Effects;
using System.Collections;
using System.Linq;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Unity;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared.Layouts;

namespace Assets.Scripts.Scenes.Shared.SimpleList
{
    public class ListBase : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Once Clear has run, for example through a Bind before Awake, Awake no longer clears the
        /// bound items.
        /// </summary>
        private bool itemsEverCleared;
        protected ListItemBase selectedItem;

        #endregion

        #region Properties

        public LayoutBase layout;

        public GameObject prefabItem;

		public int capacity = 10;

        public bool clearOnAwake = true;

        public bool cacheExistingItems;

        protected List<ListItemBase> items = new List<ListItemBase>();

        #endregion

        #region Events

        public event Action<ListItemBase> ItemSelected;

        #endregion

        #region Event handling (virtual)

        protected virtual void OnItemSelected(ListItemBase item)
        {
            ItemSelected.Raise(item);
        }

        #endregion

        #region Methods

        public void Awake()
        {
			if (clearOnAwake && !itemsEverCleared)
			{
				Clear();
			}
        }

        public void Clear()
        {
            itemsEverCleared = true;
            ClearItems();
            selectedItem = null;
			// After clearing, the layout is prepared again with the prefab and `capacity`.
			layout.Prepare(prefabItem, capacity);
        }

		protected virtual void ClearItems()
        {
			layout.ClearItems(cacheExistingItems);
			items.Clear();
        }

        /// <summary>
        /// The old item is deselected before the event is raised, and the new item is selected
        /// after it. A null item only clears the selection. The event is raised directly, not
        /// through OnItemSelected, so overrides of that method do not see it.
        /// </summary>
        public void SelectItem(ListItemBase item, bool raiseEvent = false)
        {
			if (selectedItem != null) selectedItem.Deselect();
			selectedItem = item;

			if (raiseEvent) ItemSelected.Raise(item);

			if (selectedItem != null) selectedItem.Select();
		}

        public void SelectItem(object data, bool raiseEvent = false)
        {
            SelectItem(GetItem(data), raiseEvent);
        }

        public ListItemBase GetItem(object data)
        {
            // == on object compares references. A boxed value or an equal copy does not match, and
            // no match returns null.
            return items.FirstOrDefault(m => m.Data == data);
        }

        public T GetItem<T>(object data) where T : ListItemBase
        {
            // A null result passes the cast, but an item of another type throws
            // InvalidCastException.
            return (T)GetItem(data);
        }

        public void Bind(object[] data, bool append = false, Action callback = null, bool async = false)
        {
            if (async)
            {
                // The coroutine runs on the active root scene's behaviour, not on this list.
                RootScene.Active.StartCoroutine(BindAsync(data, append, callback));
            }
            else
            {
                BindNormal(data, append);
                callback.Raise();
            }
        }

        public IEnumerator BindAsync(object[] data, bool append = false, Action callback = null)
        {
            if (!append)
            {
                Clear();
                yield return new WaitForEndOfFrame();
            }

            for (int i = 0; i < data.Length; i++)
            {
                NewItem(data[i]);
                // Yields after indices 0, 3, 6 and so on. Seven items therefore take yields after
                // the first, fourth and seventh.
                if (i % 3 == 0) yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
            UpdateLayout();
            yield return new WaitForEndOfFrame();
            callback.Raise();
        }

        public void BindNormal(object[] data, bool append = false)
        {
            if (!append)
            {
                Clear();
            }

            for (int i = 0; i < data.Length; i++)
            {
                NewItem(data[i]);
            }

            UpdateLayout();
        }

        public void UpdateLayout()
        {
            SortItems();
            layout.Arrange(items.Select(m => m.gameObject).ToArray());
        }

        private ListItemBase NewItem(object data)
        {
            var item = layout.AddItem<ListItemBase>(prefabItem, true);
            // A null result from the layout is neither tracked nor bound. Otherwise the index is
            // the item's position in `items`, so appended items continue numbering from the
            // existing count.
            if (item != null)
			{
				items.Add(item);
				item.List = this;
				item.Bind(data, items.Count - 1);
                RegisterEvents(item);
			}
            return item;
        }

        public ListItemBase AddItem(object data, bool updateLayout = true)
        {
            var item = NewItem(data);
            if (updateLayout) UpdateLayout();
            return item;
        }

        public ListItemBase UpdateItem(ListItemBase item, object data)
        {
            item.Bind(data, items.IndexOf(item));
            UpdateLayout();
            return item;
        }

        public void RemoveItem(ListItemBase item)
        {
            // The remaining items keep the indices they were bound with.
            UI.Destroy(item.gameObject);
            items.Remove(item);
            UpdateLayout();
        }

        protected virtual void RegisterEvents(ListItemBase item)
        {
            // Clicks go through the virtual OnItemSelected, so a subclass can intercept them.
            this.OnClick(item, () => OnItemSelected(item), null, true);
        }

        public void SetNoDataMessage(string message)
        {
            layout.SetNoDataMessage(message);
        }

        /// <summary>
        /// The default keeps insertion order. UpdateLayout ignores the return value.
        /// </summary>
        protected virtual bool SortItems()
        {
            return false;
        }

        public void DeselectAll()
        {
            // Each item is deselected, but `selectedItem` keeps its reference.
            foreach (var item in items)
            {
                item.Deselect();
            }
        }

        #endregion
    }
}
