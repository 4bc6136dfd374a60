/*
 * Keeps reusable copies of one MonoBehaviour template in an active and an inactive list, and hands
 * them out or takes them back through the PoolObject property. Reading the property reactivates
 * the most recently returned copy, or instantiates a fresh one unless the pool is capped.
 * Assigning to it deactivates the copy and files it as inactive. When copies are created, any
 * IPooling component on them is told which pool owns it, so it can hand itself back later.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ralrenix
{
    public class Pool<T> where T : MonoBehaviour
    {
        private T poolObject;
        private List<T> poolActive;
        private List<T> poolInActive;
        private bool capped = false;
        private bool hidden = false;

        public Pool(T obj)
        {
            poolActive = new List<T>();
            poolInActive = new List<T>();

            poolObject = obj;
            // Instantiate copies the template's active state, so clones start active.
            poolObject.gameObject.SetActive(true);
        }

        public Pool(T obj, int preInstantiated) : this(obj)
        {
            for (int i = 0; i < preInstantiated; i++)
            {
                T t = Object.Instantiate(poolObject);
                // A clone named "Enemy(Clone)" becomes "Enemy_0", "Enemy_1" and so on by loop
                // index.
                t.name = t.name.Replace("(Clone)", "_" + i);
                IPooling<T>[] pools = t.GetComponents<IPooling<T>>();
                if (pools.Length > 0)
                {
                    foreach (IPooling<T> own in pools)
                    {
                        own.SetOwnPool(this);
                    }
                }
                // Pre-built copies go straight through the setter, which deactivates them and puts
                // them on the inactive list.
                PoolObject = t;
            }
        }

        /// <summary>
        /// The chained constructors run first, so pre-built copies pass through the setter while
        /// hidden is still false.
        /// </summary>
        public Pool(T obj, int preInstantiated, bool hardCapped, bool hidden) : this(obj, preInstantiated, hardCapped)
        {
            this.hidden = hidden;
        }

        public Pool(T obj, int preInstantiated, bool hardCapped) : this(obj, preInstantiated)
        {
            capped = hardCapped;
        }

        public T PoolObject
        {
            get
            {
                if (poolInActive.Count != 0)
                {
                    // Taking from the end reuses the last returned copy first and lets RemoveAt
                    // avoid shifting the list.
                    T pooledObj = poolInActive[poolInActive.Count - 1];
                    poolInActive.RemoveAt(poolInActive.Count - 1);
                    pooledObj.gameObject.SetActive(true);
                    if (hidden)
                        pooledObj.hideFlags = HideFlags.None;
                    poolActive.Add(pooledObj);
                    return pooledObj;
                }
                // A capped pool with nothing inactive returns null, so callers must check.
                return capped ? null : AddActive();
            }
            set
            {
                // Objects not handed out by this pool are accepted too; they are simply added to
                // the inactive list.
                if (poolActive.Contains(value))
                    poolActive.Remove(value);
                value.gameObject.SetActive(false);
                if (hidden)
                    value.hideFlags = HideFlags.HideInHierarchy;
                poolInActive.Add(value);
            }
        }
        private T AddActive()
        {
            T t = Object.Instantiate(poolObject);
            // Only the first IPooling component found is given the pool here, unlike the
            // constructor, which informs all of them.
            IPooling<T> own = t.GetComponent<IPooling<T>>();
            if (own != null)
                own.SetOwnPool(this);
            poolActive.Add(t);
            return t;
        }
    }
}
