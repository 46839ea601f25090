/*
 * Base for a list row that holds its bound data. Bind stores the data and ignores the index, and
 * OnClick raises Click only when something has subscribed.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Scenes.Shared.Lists
{
    public abstract class ListItemBase<T> : MonoBehaviour
    {
        public T Data;

        public event Action<T> Click;

        protected virtual void OnClick(T data)
        {
            if (Click != null)
            {
                Click(data);
            }
        }

        public virtual void Bind(T data, int index)
        {
            this.Data = data;
        }
    }
}
