using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VelvaLia.Util.API;

namespace VelvaLia.Util.Impl {
    //--------------------------------------
    // TALDEVAN Poolable Manager
    //
    // Pools of copies of prefabs whose root carries an IPoolable, one pool per prefab. Inactive
    // copies wait under this object. Get hands a copy out (making the pool's initial copies on the
    // first request, then one more whenever the pool is empty); Repool takes it back, at once or
    // after a delay. A delayed repool is dropped when the copy has been handed out again meanwhile.
    //--------------------------------------
    public class TALDEVANPoolableManager : MonoBehaviour {
        class PooledCopy {
            public GameObject prefab;
            public bool inPool = true;
            public int handouts;
        }

        // The manager that TALDEVANGameObject.Exterminate hands pooled copies back to.
        internal static TALDEVANPoolableManager s_instance;

        // Keyed by reference: destroyed objects all compare equal to null.
        Dictionary<GameObject, List<GameObject>> m_pools = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);
        Dictionary<GameObject, PooledCopy> m_copies = new Dictionary<GameObject, PooledCopy>(ReferenceEqualityComparer.Instance);

        void Awake()
        {
            s_instance = this;
        }

        public bool IsObjectPooledAndInactive(GameObject obj)
        {
            PooledCopy copy;
            return obj != null && m_copies.TryGetValue(obj, out copy) && copy.inPool;
        }

        public bool IsPooledCopy(GameObject obj)
        {
            return obj != null && m_copies.ContainsKey(obj);
        }

        /// <summary>
        /// A copy of the prefab, placed, activated and returned. A copy handed out before gets
        /// OnPoolGet once active, since its Start has already run.
        /// </summary>
        public GameObject Get(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            List<GameObject> pool;
            if(!m_pools.TryGetValue(prefab, out pool))
            {
                pool = new List<GameObject>();
                m_pools.Add(prefab, pool);
                int initialSize = prefab.GetComponent<IPoolable>().GetInitialPoolSize();
                for(int i = 0; i < initialSize; i++)
                {
                    pool.Add(CreateCopy(prefab));
                }
            }
            // Copies destroyed elsewhere (e.g. by a scene load) are dropped.
            pool.RemoveAll(o => o == null);
            if(pool.Count == 0)
            {
                pool.Add(CreateCopy(prefab));
            }

            GameObject obj = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            PooledCopy copy = m_copies[obj];
            copy.inPool = false;
            obj.transform.SetParent(null);
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            foreach(IPoolable poolable in obj.GetComponents<IPoolable>())
            {
                poolable.OnPoolStart();
            }
            obj.SetActive(true);
            if(copy.handouts++ > 0)
            {
                foreach(IPoolable poolable in obj.GetComponents<IPoolable>())
                {
                    poolable.OnPoolGet();
                }
            }
            return obj;
        }

        /// <summary>
        /// Returns a copy handed out by Get to its pool (OnRepool, then inactive) after the delay.
        /// A copy already in its pool is left alone.
        /// </summary>
        public void Repool(GameObject obj, float delay)
        {
            PooledCopy copy = m_copies[obj];
            if(delay > 0f)
            {
                StartCoroutine(RepoolLater(obj, copy, copy.handouts, delay));
                return;
            }
            if(copy.inPool)
            {
                return;
            }
            foreach(IPoolable poolable in obj.GetComponents<IPoolable>())
            {
                poolable.OnRepool();
            }
            obj.SetActive(false);
            obj.transform.SetParent(transform);
            copy.inPool = true;
            m_pools[copy.prefab].Add(obj);
        }

        IEnumerator RepoolLater(GameObject obj, PooledCopy copy, int handouts, float delay)
        {
            yield return new WaitForSeconds(delay);
            if(obj != null && copy.handouts == handouts)
            {
                Repool(obj, 0f);
            }
        }

        GameObject CreateCopy(GameObject prefab)
        {
            GameObject obj = Instantiate(prefab, transform);
            obj.SetActive(false);
            m_copies.Add(obj, new PooledCopy { prefab = prefab });
            foreach(IPoolable poolable in obj.GetComponents<IPoolable>())
            {
                poolable.OnPoolCreate();
            }
            return obj;
        }
    }
}
