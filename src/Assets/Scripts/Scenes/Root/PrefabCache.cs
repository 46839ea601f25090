/*
 * Reuses GameObject instances instead of instantiating and destroying them each time. The global
 * pool keeps an idle queue per prefab, parked under container, and maps each handed-out instance
 * to its prefab so Destroy can requeue it. The local pool keeps an idle queue per parent target,
 * and its objects stay under that target. Objects the cache doesn't know are destroyed for real.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.Root
{
    public class PrefabCache : MonoBehaviour
    {
        public GameObject container;

        /// <summary>
        /// Hàng đợi tương ứng 1 prefab.
        /// </summary>
        Dictionary<GameObject, Queue<GameObject>> available = new Dictionary<GameObject, Queue<GameObject>>();
        /// <summary>
        /// Maps each instance handed out by Create to the prefab it came from. An instance is
        /// removed from here when it is returned.
        /// </summary>
        Dictionary<GameObject, GameObject> inuse = new Dictionary<GameObject, GameObject>();
        System.Object lo = new System.Object();

        /// <summary>
        /// Lưu trong local bộ nhớ đệm mỗi gamobject là hàng đợi các con chưa dùng.
        /// </summary>
        Dictionary<GameObject, Queue<GameObject>> localCache = new Dictionary<GameObject, Queue<GameObject>>();

        public GameObject Create(GameObject prefab, GameObject target)
        {
            if (target == null || prefab == null)
                return null;

            // Get either dequeues an idle instance or instantiates a new one. The instance is then
            // activated, moved under target and recorded as in use.
            GameObject go = Get(prefab);
            go.SetActive(true);
            target.AddChild(go, true);
            Use(go, prefab);
            return go;
        }

        public T Create<T>(GameObject prefab, GameObject target)
        {
            GameObject go = Create(prefab, target);
            return go != null ? go.GetComponent<T>() : default(T);
        }

        Queue<GameObject> GetQueue(GameObject prefab)
        {
            if (!available.ContainsKey(prefab))
            {
                Queue<GameObject> queue = new Queue<GameObject>();
                available[prefab] = queue;
                return queue;
            }
            return available[prefab];
        }

        public void Prepare(GameObject prefab, int count)
        {
            Queue<GameObject> queue = GetQueue(prefab);

            // Only tops the queue up to count, and idle instances already in it count toward that
            // total: calling with 5 when 3 are idle creates 2.
            while (queue.Count < count)
            {
                GameObject obj = this.Create(prefab);
                container.AddChild(obj, false);
                queue.Enqueue(obj);
            }
        }

        GameObject Get(GameObject prefab)
        {
            Queue<GameObject> queue = GetQueue(prefab);

            // An empty queue gets one fresh instance, so the dequeue below always has something to
            // return.
            if (queue.Count == 0)
                queue.Enqueue(this.Create(prefab));

            return queue.Dequeue();
        }

        GameObject Create(GameObject prefab)
        {
            return GameObject.Instantiate(prefab);
        }

        void Use(GameObject obj, GameObject prefab)
        {
            inuse[obj] = prefab;
        }

        public void Destroy(GameObject obj)
        {
            if (!inuse.ContainsKey(obj))
            {
                // Chưa có thông tin gì về đối tượng, xoá luôn.
                obj.SetActive(false);
                // DestroyImmediate is used in edit mode because Object.Destroy can't be used
                // outside play mode.
                if (ExApplication.IsEditMode)
                    DestroyImmediate(obj);
                else
                    UnityEngine.Object.Destroy(obj);
                return;
            }

            GameObject prefab = inuse[obj];
            obj.SetActive(false);
            inuse.Remove(obj);
            // A returned instance is reparented under container and queued for the next Get of the
            // same prefab.
            Cache(obj, prefab);
        }

        void Cache(GameObject obj, GameObject prefab)
        {
            container.AddChild(obj, false);
            GetQueue(prefab).Enqueue(obj);
        }

        #region Local

        public void RegisterLocal(GameObject target)
        {
            if (!localCache.ContainsKey(target))
                localCache[target] = new Queue<GameObject>();
        }

        public GameObject CreateLocal(GameObject prefab, GameObject target)
        {
            if (target == null || prefab == null)
                return null;

            // The object is not reparented, because it already sits under target, either from an
            // earlier release or because it was created there.
            GameObject go = this.GetLocal(prefab, target);
            go.SetActive(true);
            
            return go;
        }

        public T CreateLocal<T>(GameObject prefab, GameObject target)
        {
            GameObject go = CreateLocal(prefab, target);
            return go != null ? go.GetComponent<T>() : default(T);
        }

        GameObject GetLocal(GameObject prefab, GameObject target)
        {
            // The queue stores no prefab, so a dequeued object is whatever was last released under
            // this target, whatever prefab is passed in.
            Queue<GameObject> queue = GetLocalQueue(target);
            if (queue.Count == 0)
                return CreateLocal(prefab, target, true);
            return queue.Dequeue();
        }

        Queue<GameObject> GetLocalQueue(GameObject target)
        {
            if (!localCache.ContainsKey(target))
            {
                Queue<GameObject> queue = new Queue<GameObject>();
                localCache[target] = queue;
                return queue;
            }
            return localCache[target];
        }

        GameObject CreateLocal(GameObject prefab, GameObject target, bool autoActivate)
        {
            return target.Create(prefab, autoActivate);
        }

        public void DestroyLocal(GameObject obj)
        {
            GameObject parent = obj.Parent();
            // The lookup uses the object's current parent, so the object must still be a child of
            // the target it was created under.
            if (!localCache.ContainsKey(parent))
            {
                // Chưa có thông tin gì về đối tượng, xoá luôn.
                obj.SetActive(false);
                if (ExApplication.IsEditMode)
                    DestroyImmediate(obj);
                else
                    UnityEngine.Object.Destroy(obj);
                return;
            }

            // An object that is already inactive is not queued again, which keeps the same object
            // from appearing twice in the queue.
            if (obj.activeSelf)
            {
                obj.SetActive(false);
                localCache[parent].Enqueue(obj);
            }
        }

        public void PrepareLocal(GameObject prefab, GameObject target, int count)
        {
            Queue<GameObject> queue = GetLocalQueue(target);

            while (queue.Count < count)
            {
                // Prepared objects are created with autoActivate false and queued for CreateLocal
                // to activate.
                GameObject obj = this.CreateLocal(prefab, target, false);
                queue.Enqueue(obj);
            }
        }

        #endregion
    }
}
