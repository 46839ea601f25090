/*
 * Base classes for list rows. Bind stores the data object and then hands it, with its position, to
 * the subclass's BindData. Select and Deselect are empty hooks for subclasses to fill. The generic
 * subclass casts the data to T on every bind and on every GenericData read, so data of another
 * type throws.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Unity;
using UnityEngine;

namespace Assets.Scripts.Scenes.Shared.SimpleList
{
    public abstract class ListItemBase : MonoBehaviour
    {
        #region Properties

        public ListBase List { get; set; }

        public object Data { get; private set; }

        #endregion

        #region Methods

        public void Bind(object data, int index)
        {
            // Data is set before BindData runs, so overrides can already read Data or GetData.
            Data = data;
            BindData(data, index);
        }

        public virtual void Select()
        {
        }

        public virtual void Deselect()
        {
        }

        public T GetData<T>()
        {
            return (T)this.Data;
        }

        protected abstract void BindData(object data, int index);

        #endregion
    }

    public abstract class ListItemBaseGeneric<T> : ListItemBase
    {
        protected override void BindData(object data, int index)
        {
            // A null bound to a value-type T throws here.
            BindDataGeneric((T)data, index);
        }

        public T GenericData { get { return (T)this.Data; } }

        protected abstract void BindDataGeneric(T data, int index);
    }
}
