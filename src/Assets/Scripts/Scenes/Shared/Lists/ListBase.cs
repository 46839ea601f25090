/*
 * Binds data objects to list item components created from prefabItem inside a LayoutBase, keeping
 * them in items in creation order. Each change through Bind, AddItem, UpdateItem or RemoveItem
 * ends by re-arranging every item's game object. Data is matched to items by reference.
 * OnItemBinded hands each new item with OnItemSelected to the OnClick extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Unity;
using Assets.Scripts.Scenes.Shared.Layouts;

namespace Assets.Scripts.Scenes.Shared.Lists
{
    public abstract class ListBase<T, U> : MonoBehaviour where T : ListItemBase<U> where U : class
    {
        public LayoutBase content;
        public GameObject prefabItem;
        public bool clearOnAwake = true;
        /// <summary>
        /// Set by any ClearItems call, so Awake does not wipe items that were bound before it ran.
        /// </summary>
        private bool itemsEverCleared;

        protected ComponentCache cc = new ComponentCache();
        protected List<T> items = new List<T>();

        public event Action<T> ItemSelected;

        protected virtual void OnItemSelected(T item)
        {
            if (ItemSelected != null)
            {
                ItemSelected(item);
            }
        }

        public List<T> Items
        {
            get
            {
                return this.items;
            }
        }

        private void Awake()
        {
            if (clearOnAwake && !itemsEverCleared)
            {
                ClearItems();
            }
        }

        public void ClearItems()
        {
            itemsEverCleared = true;
            items.Clear();
            content.ClearItems();
        }

        /// <summary>
        /// Without merge the list is emptied first; with merge, new items are appended. Nothing is
        /// created and no arrange happens when data is null or empty or the layout is not
        /// configured.
        /// </summary>
        public void Bind(U[] data, bool merge = false)
        {
            if (!merge)
            {
                ClearItems();
            }

            if (data != null && data.Length > 0 && content.IsConfigured())
            {
                for (var i = 0; i < data.Length; i++)
                {
                    CreateItem(data[i], prefabItem);
                }

                UpdateLayout();
            }
        }

        private void UpdateLayout()
        {
            content.Arrange(items.Select(m => m.gameObject).ToArray());
        }

        public void AddItem(U data)
        {
            CreateItem(data, prefabItem);
            UpdateLayout();
        }

        /// <summary>
        /// Returns null when the layout is not configured. Otherwise the index passed to Bind is
        /// the count before adding, so the first item gets 0.
        /// </summary>
        public virtual T CreateItem(U data, GameObject defaultPrefab)
        {
            if (!content.IsConfigured())
            {
                return null;
            }

            var item = content.AddItem<T>(defaultPrefab);
            item.Data = data;
            item.Bind(data, items.Count);
            OnItemBinded(item);
            items.Add(item);
            return item;
        }

        public void UpdateItem(U data)
        {
            var item = GetItem(data);
            if (item != null)
            {
                UpdateItem(item, data);
            }
        }

        /// <summary>
        /// Rebinds with the item's current position, then re-arranges all items.
        /// </summary>
        public void UpdateItem(T item, U data)
        {
            item.Bind(data, items.IndexOf(item));
            UpdateLayout();
        }

        public void RemoveItem(U data)
        {
            var item = GetItem(data);
            if (item != null)
            {
                RemoveItem(item);
            }
        }

        /// <summary>
        /// Compares with ==, which for a class-constrained generic is reference equality, so an
        /// equal but distinct object finds nothing.
        /// </summary>
        public T GetItem(U data)
        {
            return items.FirstOrDefault(m => m.Data == data);
        }

        /// <summary>
        /// Other items are not rebound, so the index each got from Bind stays as it was.
        /// </summary>
        public void RemoveItem(T item)
        {
            items.Remove(item);
            if (item.gameObject != null)
            {
                item.gameObject.SetActive(false);
                UI.Destroy(item.gameObject);
            }

            UpdateLayout();
        }

        protected virtual void OnItemBinded(T item)
        {
            this.OnClick(item, item, OnItemSelected);
        }
    }
}
