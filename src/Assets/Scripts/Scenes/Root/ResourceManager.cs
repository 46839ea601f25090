/*
 * Loads assets from Resources by path and caches them by that path for the life of this object,
 * either at once or through a coroutine with a callback. The constructor publishes the instance
 * through the static Active field.
 */
using Assets.Scripts.Unity;
using Assets.Scripts.Common.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Scenes.Root
{
    /// <summary>
    /// Đối tượng quản lý các sàn tạo được khởi tạo một lần só đời.
    /// </summary>
    public class ResourceManager : MonoBehaviour
    {
        public static ResourceManager Active;
        Dictionary<string, UnityEngine.Object> cache = new Dictionary<string, UnityEngine.Object>();

        public ResourceManager()
        {
            ResourceManager.Active = this;
        }

        public UnityEngine.Object Acquire(string name)
        {
            if (cache.ContainsKey(name))
                return cache[name];

            UnityEngine.Object res = Resources.Load(name);
            // The result is cached even when nothing was loaded, so a path that loads nothing
            // caches null and is never retried.
            cache[name] = res;
            return res;
        }

        public T Acquire<T>(string name) where T : UnityEngine.Object
        {
            // A loaded asset that isn't a T throws InvalidCastException here.
            return (T)Acquire(name);
        }

        /// <summary>
        /// Yêu cầu nguồn trong bộ nhớ, nếu chưa có thì gọi callback khi lấy được
        /// </summary>
        /// <param name="name"></param>
        /// <param name="callback"></param>
        public void Acquire(string name, Action<UnityEngine.Object> callback)
        {
            if (cache.ContainsKey(name))
            {
                // A cached asset is handed to the callback at once, before this method returns.
                callback.Raise(cache[name]);
                return;
            }

            StartCoroutine(AcquireFromResource(name, callback));
        }

        System.Collections.IEnumerator AcquireFromResource(string name, Action<UnityEngine.Object> callback)
        {
            var req = Resources.LoadAsync(name);
            yield return req;
            // The asset is cached only after the async load finishes. Until then, other requests
            // for the same name start their own load.
            cache[name] = req.asset;
            callback.Raise(req.asset);
        }

        public void Acquire<T>(string name, Action<T> callback) where T : UnityEngine.Object
        {
            Acquire(name, (data) => { callback.Raise((T)data); });
        }

        public T Create<T>(string name, GameObject target)
        {
            return target.Create<T>(this.Acquire<GameObject>(name), false);
        }
    }
}
