/*
 * Serializable pool of instances of one prefab, built on ObjectPool<GameObject>. The inner pool is
 * created lazily on the first take or return. New objects are instantiated under Parent, and
 * returned ones are reparented there. Prefab, Parent and WorldPositionStays are read at each call,
 * so changing them affects later creations and returns.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using System;

namespace FrameworkNs.PoolNs
{
    [Serializable]
    public class GameObjectPool : IObjectPool<GameObject>
    {
        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private Transform parent;
        [SerializeField]
        private bool worldPositionStays;
        private ObjectPool<GameObject> pool;

        public int Count => pool?.Count ?? 0;

        public GameObject Prefab { get => prefab; set => prefab = value; }

        public Transform Parent { get => parent; set => parent = value; }

        public bool WorldPositionStays { get => worldPositionStays; set => worldPositionStays = value; }

        public GameObjectPool() { }

        public GameObjectPool(GameObject prefab, Transform parent, bool worldPositionStays) 
        {
            this.prefab = prefab;
            this.parent = parent;
            this.worldPositionStays = worldPositionStays;
        }

        public GameObject TakeOne()
        {
            InitPool();
            return pool.TakeOne();
        }

        public void Recycle(GameObject obj)
        {
            // Unity's bool conversion treats destroyed objects as false, so they are not queued.
            if (!obj)
                return;

            InitPool();
            pool.Recycle(obj);
        }

        public void Clear()
        {
            // Destroys only the objects waiting in the pool; objects currently taken out are not
            // touched.
            pool?.Clear();
        }

        private void InitPool()
        {
            if (pool == null)
                pool = new ObjectPool<GameObject>(CreateElement, TakeElement, RecycleElement, DestoryElement);
        }

        private GameObject CreateElement()
        {
            return UnityEngine.Object.Instantiate(prefab, parent, worldPositionStays);
        }

        /// <summary>
        /// Nothing is reset on take: objects come back in whatever active state and position they
        /// had when returned.
        /// </summary>
        private void TakeElement(GameObject obj)
        {

        }

        private void RecycleElement(GameObject obj)
        {
            obj.transform.SetParent(parent, worldPositionStays);
        }

        private void DestoryElement(GameObject obj)
        {
            if (obj)
            {
                UnityEngine.Object.Destroy(obj.gameObject);
            }
        }
    }

}
