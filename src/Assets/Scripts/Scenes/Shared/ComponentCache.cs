/*
 * Caches GetComponent lookups per GameObject, keyed first by instance ID and then by component
 * type, so a repeated query for the same pair skips Unity's lookup. A missing component is cached
 * as null as well; AcquireComponent adds the component in that case and overwrites the cached
 * entry. This class never removes entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Scenes.Shared
{
    public class ComponentCache
    {
        private Dictionary<int, Dictionary<Type, Component>> cache =
                        new Dictionary<int, Dictionary<Type, Component>>();

        public T GetComponent<T>(Component target) where T : Component
        {
            return GetComponent<T>(target.gameObject);
        }

        public T GetComponent<T>(GameObject target) where T : Component
        {
            var id = target.GetInstanceID();
            var type = typeof(T);
            if (cache.ContainsKey(id))
            {
                var item = cache[id];
                if (item.ContainsKey(type))
                {
                    return (T)item[type];
                }
            }
            else cache.Add(id, new Dictionary<Type, Component>());

            // On a miss the result is stored even when it is null, so later calls for the same
            // object and type return it directly.
            var component = target.GetComponent<T>();
            cache[id].Add(type, component);
            return component;
        }
        
        public T AcquireComponent<T>(GameObject target) where T : Component
        {
            var comp = GetComponent<T>(target);
            if (comp == null)
            {
                comp = target.AddComponent<T>();
                cache[target.GetInstanceID()][typeof(T)] = comp;
            }
            return comp;
        }
    }
}
