/*
 * Abstract contract for layout components: subclasses position child objects with Arrange, create,
 * pre-create and clear children, and report through IsConfigured whether items can be added yet.
 * SetNoDataMessage and HideNoData do nothing unless a subclass overrides them.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Unity;
using Assets.Scripts.Common.Extensions;

namespace Assets.Scripts.Scenes.Shared.Layouts
{
    public abstract class LayoutBase : MonoBehaviour
    {
        public abstract void Arrange(GameObject[] items);

        public abstract void Arrange();

        public abstract void Prepare(GameObject prefab, int count);

        public abstract GameObject AddItem(GameObject template, bool enableCache = true);

        public abstract T AddItem<T>(GameObject template, bool enableCache = true);

        public abstract void ClearItems(bool caching = false);

        public abstract bool IsConfigured();

        public virtual void SetNoDataMessage(string message)
        {

        }

        public virtual void HideNoData()
        {

        }
    }
}
