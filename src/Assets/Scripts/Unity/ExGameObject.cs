using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Unity
{
    /// <summary>
    /// Extension methods for GameObjects and components: visibility, children and creation from prefabs.
    /// </summary>
    public static class ExGameObject
    {
        #region Visibility

        public static void Show(this GameObject target)
        {
            if (target != null)
                target.SetActive(true);
        }

        public static void Hide(this GameObject target)
        {
            if (target != null)
                target.SetActive(false);
        }

        public static void Show(this Component target)
        {
            if (target != null)
                target.gameObject.SetActive(true);
        }

        public static void Hide(this Component target)
        {
            if (target != null)
                target.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the targets (the host is only the caller).
        /// </summary>
        public static void Show(this Component host, params Component[] targets)
        {
            foreach (var target in targets)
                target.Show();
        }

        /// <summary>
        /// Hides the targets (the host is only the caller).
        /// </summary>
        public static void Hide(this Component host, params Component[] targets)
        {
            foreach (var target in targets)
                target.Hide();
        }

        public static void Show(this Component host, params GameObject[] targets)
        {
            foreach (var target in targets)
                target.Show();
        }

        public static void Hide(this Component host, params GameObject[] targets)
        {
            foreach (var target in targets)
                target.Hide();
        }

        /// <summary>
        /// Shows the targets when show is true, else hides them.
        /// </summary>
        public static void ShowHide(this Component host, bool show, params Component[] targets)
        {
            if (show)
                host.Show(targets);
            else
                host.Hide(targets);
        }

        public static void ShowHide(this Component host, bool show, params GameObject[] targets)
        {
            if (show)
                host.Show(targets);
            else
                host.Hide(targets);
        }

        public static bool Visibled(this Component target)
        {
            return target != null && target.gameObject.activeInHierarchy;
        }

        #endregion

        #region Components

        /// <summary>
        /// Gets the component T of the target, adding it when the target has none.
        /// </summary>
        public static T AcquireComponent<T>(this GameObject target) where T : Component
        {
            var component = target.GetComponent<T>();
            return component != null ? component : target.AddComponent<T>();
        }

        public static T AcquireComponent<T>(this Component target) where T : Component
        {
            return target.gameObject.AcquireComponent<T>();
        }

        #endregion

        #region Children

        /// <summary>
        /// Gets the component T of the first child that has one.
        /// </summary>
        public static T GetFirstChild<T>(this GameObject parent)
        {
            var children = parent.Children();
            foreach (var child in children)
            {
                var components = child.GetComponents<T>();
                if (components.Length > 0)
                    return components[0];
            }
            return default(T);
        }

        public static T GetFirstChild<T>(this Component parent)
        {
            return parent.gameObject.GetFirstChild<T>();
        }

        /// <summary>
        /// Gets the first child, or null when there is none.
        /// </summary>
        public static GameObject GetFirstChild(this GameObject parent)
        {
            return parent.transform.childCount > 0 ? parent.transform.GetChild(0).gameObject : null;
        }

        public static GameObject GetFirstChild(this Component parent)
        {
            return parent.gameObject.GetFirstChild();
        }

        /// <summary>
        /// Gets the children (a copy, so that they may be destroyed or moved while enumerating).
        /// </summary>
        public static IEnumerable<GameObject> GetChildren(GameObject parent)
        {
            return parent.Children().ToArray();
        }

        /// <summary>
        /// Gets the component T of every child that has one.
        /// </summary>
        public static List<T> GetChildren<T>(this GameObject parent)
        {
            var result = new List<T>();
            foreach (var child in parent.Children())
            {
                var components = child.GetComponents<T>();
                if (components.Length > 0)
                    result.Add(components[0]);
            }
            return result;
        }

        public static List<T> GetChildren<T>(this Component parent)
        {
            return parent.gameObject.GetChildren<T>();
        }

        public static IEnumerable<GameObject> Children(this GameObject parent)
        {
            var children = new List<GameObject>();
            for (int i = 0; i < parent.transform.childCount; i++)
                children.Add(parent.transform.GetChild(i).gameObject);
            return children;
        }

        public static bool HasChild(this GameObject parent)
        {
            return parent.transform.childCount > 0;
        }

        public static GameObject Parent(this GameObject target)
        {
            var parent = target.transform.parent;
            return parent != null ? parent.gameObject : null;
        }

        public static void AddChild(this GameObject parent, GameObject child, bool worldPositionStays = false)
        {
            child.transform.SetParent(parent.transform, worldPositionStays);
        }

        /// <summary>
        /// Destroys the children, except the given ones.
        /// </summary>
        public static void Clear(this GameObject parent, params GameObject[] exceptions)
        {
            foreach (var child in GetChildren(parent))
            {
                if (exceptions.Contains(child))
                    continue;

                child.SetActive(false);
                if (ExApplication.IsEditMode)
                    Object.DestroyImmediate(child);
                else
                    Object.Destroy(child);
            }
        }

        #endregion

        #region Creation

        /// <summary>
        /// Instantiates the prefab under the parent.
        /// </summary>
        /// <param name="active">Whether the new object is active; an inactive one is shown later by its caller.</param>
        public static GameObject Create(this GameObject parent, GameObject prefab, bool active = true)
        {
            var go = Object.Instantiate(prefab);
            parent.AddChild(go, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Instantiates the prefab under the parent and returns its component T.
        /// </summary>
        public static T Create<T>(this GameObject parent, GameObject prefab, bool active = true)
        {
            return parent.Create(prefab, active).GetComponent<T>();
        }

        #endregion
    }
}
