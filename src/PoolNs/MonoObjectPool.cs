/*
 * Serializable pool of component instances cloned from one prefab component, wrapping
 * ObjectPool<TMono>. The parameterized constructor creates the inner pool at once. The
 * parameterless path relies on InitPool to create it on the first TakeOne or Recycle. New clones
 * are parented under Parent, and returned ones are reparented there.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using System;
namespace FrameworkNs.PoolNs
{

    [Serializable]
    public class MonoObjectPool<TMono> : IObjectPool<TMono> where TMono : Component
    {
        [SerializeField]
        private TMono prefab;
        [SerializeField]
        private Transform parent;
        [SerializeField]
        private bool worldPositionStays;
        private ObjectPool<TMono> pool;

        /// <summary>
        /// Reports 0 until the inner pool exists, and otherwise counts only the idle pooled
        /// objects.
        /// </summary>
        public int Count => pool?.Count ?? 0;

        public TMono Prefab { get => prefab; set => prefab = value; }

        public Transform Parent { get => parent; set => parent = value; }

        public bool WorldPositionStays { get => worldPositionStays; set => worldPositionStays = value; }

        public MonoObjectPool() { }

        public MonoObjectPool(TMono prefab, Transform parent, bool worldPositionStays = false)
        {
            this.Prefab = prefab;
            this.Parent = parent;
            this.WorldPositionStays = worldPositionStays;
            pool = new ObjectPool<TMono>(CreateElement, TakeElement, RecycleElement, DestoryElement);
        }

        public TMono TakeOne()
        {
            InitPool();
            return pool.TakeOne();
        }

        public void Recycle(TMono obj)
        {
            // Unity's bool conversion makes null and destroyed components both count as false, so
            // both are ignored.
            if (!obj)
                return;

            InitPool();
            pool.Recycle(obj);
        }

        public void Clear()
        {
            pool?.Clear();
        }

        private void InitPool()
        {
            if (pool == null)
                pool = new ObjectPool<TMono>(CreateElement, TakeElement, RecycleElement, DestoryElement);
        }

        private TMono CreateElement()
        {
            return UnityEngine.Object.Instantiate(Prefab, Parent, WorldPositionStays);
        }

        private void TakeElement(TMono obj)
        {

        }

        private void RecycleElement(TMono obj)
        {
            // Moves the returned object back under Parent, undoing any reparenting done while it
            // was in use.
            obj.transform.SetParent(Parent, WorldPositionStays);
        }

        private void DestoryElement(TMono obj)
        {
            if (obj)
            {
                // Destroys the whole GameObject that carries the component, not just the
                // component.
                UnityEngine.Object.Destroy(obj.gameObject);
            }
        }
    }
}
