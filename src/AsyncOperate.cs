/*
 * Models a polled asynchronous operation that Unity coroutines can yield on. Reading IsDone is
 * what advances the work: it calls the virtual Update and, once done or cancelled, forces progress
 * to 1 and raises OnCompleted. StartAsync hands the operation to AsyncOperateUpdator, which reads
 * IsDone every frame and drops finished entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs
{
	public  class AsyncOperate : IEnumerator
	{
        protected float progress;
        public event Action<AsyncOperate>  OnCompleted;

		protected bool isCancel;
        protected bool isDone;
        protected bool isCallback;

        public bool IsCancel => isCancel;
		public float Progress => progress;
		/// <summary>
		/// If not yet finished, this calls Update once and then rechecks, so every read of this
		/// property is also a step of work.
		/// </summary>
		public bool IsDone
		{
			get
			{
				if (isDone)
				{
                    NotifyCompletedOnce();
					return true;
				}
				if (isCancel)
				{
                    NotifyCompleted();
					return true;
				}
				Update();
				if (isCancel || isDone)
				{
                    NotifyCompleted();
					return true;
				}
				return this.isDone;
			}
		}
        void NotifyCompletedOnce()
        {
            if (!isCallback)
            {
                isCallback = true;
                progress = 1;
                isDone = true;
                OnCompleted?.Invoke(this);
            }
        }
        void NotifyCompleted()
        {
            isCallback = true;
            progress = 1;
            isDone = true;
            OnCompleted?.Invoke(this);
        }
        protected virtual object Current
		{
			get
			{
			    return null;
			}
		}
		object IEnumerator.Current
		{
			get
			{
				return Current;
			}
		}
		/// <summary>
		/// True while not done, so a coroutine yielding this object waits, and each frame's check
		/// also runs Update.
		/// </summary>
		bool IEnumerator.MoveNext()
		{
			return !IsDone;
		}
		void IEnumerator.Reset()
		{
            OnReset();
		}
        protected virtual void Update()
        {

        }
        protected virtual void OnCancel()
        {

        }
        protected virtual void OnReset()
        {

        }
        /// <summary>
        /// Only sets the flag; OnCompleted fires on the next read of IsDone.
        /// </summary>
        public void SetCompleted()
        {
            isDone = true;
        }
        public void Cancel()
        {
            isCancel = true;
            OnCancel();
        }
        /// <summary>
        /// Lets the operation progress even if nothing yields on it or reads it; the updater
        /// removes it once done.
        /// </summary>
        public void StartAsync()
        {
            AsyncOperateUpdator.Instance.AsyncOperates.Add(this);
        }
        /// <summary>
        /// Any value of 1 or more completes: SetProgress(0.5f) only records progress,
        /// SetProgress(1) also marks done.
        /// </summary>
        public void SetProgress(float progress)
        {
            this.progress = progress;
            if (progress >=1)
            {
                isDone = true;
            }
        }
    }
    public class AsyncOperate<TData> : AsyncOperate
    {
        public TData Data { get; private set; }
        /// <summary>
        /// Data is stored before completion, so OnCompleted handlers can already read it.
        /// </summary>
        public void SetData(TData data, bool isCompleted)
        {
            Data = data;
            if (isCompleted)
            {
                SetProgress(1);
            }
        }
    }

    internal class AsyncOperateUpdator : SingletonMonoBehaviour<AsyncOperateUpdator>
    {
        public List<AsyncOperate> AsyncOperates { get; } = new List<AsyncOperate>();
        private void Update()
        {
            // Stepping i back after RemoveAt keeps the next item from being skipped.
            for (int i = 0; i < AsyncOperates.Count; i++)
            {
                if (AsyncOperates[i].IsDone)
                {
                    AsyncOperates.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
