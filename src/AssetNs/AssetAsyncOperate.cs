/*
 * Asynchronous load handle for one asset path. A subclass finishes the load by calling
 * SetCompleted, which stores the asset and runs each completion callback once; callbacks added
 * after success run at once, and cancel callbacks run from OnCancel. Each list is set to null once
 * its moment has passed, which closes it to further additions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.AssetNs
{
    public class AssetAsyncOperate<T>: AsyncOperate, IEnumerator<T> where T : UnityEngine.Object
    {
        private T asset;

        public T Asset => this.asset;

        public string Path { get; private set; }

        /// <summary>
        /// Uses UnityEngine.Object's bool conversion, so this is false before completion and when
        /// the loaded object is null or destroyed.
        /// </summary>
        public bool IsValidAsset => asset;

        private List<AssetLoadedDel<T>> cancelCllbackList = new List<AssetLoadedDel<T>>(2);

        // 注册了IsDone后会执行的回调
        private List<AssetLoadedDel<T>> callbackList = new List<AssetLoadedDel<T>>(4);

        protected AssetAsyncOperate(string path)
        {
            this.Path = path;
        }

        public AssetAsyncOperate<T> AddCallback(AssetLoadedDel<T> onLoadCompleted)
        {
            // After success a new callback runs immediately; after cancellation it falls through
            // and is dropped because callbackList is null.
            if (IsDone && !this.isCancel)
            {
                onLoadCompleted?.Invoke(this);
                return this;
            }

            if (callbackList == null)
            {
                return this;
            }

            callbackList.Add(onLoadCompleted);
            return this;
        }

        public AssetAsyncOperate<T> AddCancelCallback(AssetLoadedDel<T> onCancelCallback)
        {
            if (cancelCllbackList == null)
            {
                return this;
            }

            cancelCllbackList.Add(onCancelCallback);
            return this;
        }

        protected override void OnCancel()
        {
            base.OnCancel();

            callbackList = null;

            for (int i = 0; i < cancelCllbackList.Count; i++)
            {
                try
                {
                    cancelCllbackList[i](this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            cancelCllbackList = null;
        }

        protected void SetCompleted(T asset)
        {
            if (IsDone)
            {
                return;
            }

            // Marked done even when cancelled, so a later SetCompleted returns at the first check.
            isDone = true;

            if (isCancel)
            {
                return;
            }

            this.asset = asset;

            cancelCllbackList = null;

            // Detached before the loop so the list is not changed while iterated; a callback
            // calling AddCallback meanwhile takes the IsDone branch and runs at once.
            var list = callbackList;
            callbackList = null;

            foreach (var callback in list)
            {
                try
                {
                    callback(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        #region IEnumerator

        T IEnumerator<T>.Current => asset;


        void IDisposable.Dispose()
        {
            asset = null;
        }

        #endregion
    }
}
