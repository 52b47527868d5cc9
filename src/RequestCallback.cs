/*
 * Holds success, failure and finish callbacks for one request. Succeed or Failed runs the matching
 * callback and then Finish, so Finish sees both outcomes. Overdue marks the request expired, after
 * which both calls do nothing. The generic form is the same except that Success receives the
 * request's result.
 */
using System;

namespace FrameworkNs
{
    public class RequestCallback : IRequestCallback
    {
        /// <summary>
        /// Set only by Overdue and never cleared.
        /// </summary>
        bool isOver;
        public event Action Success;
        public event Action<string> Fail;
        public event Action Finish;
        /// <summary>
        /// 创建一个空的回调
        /// </summary>
        public RequestCallback() { }
        /// <summary>
        /// 创建一个只有完成回调的回调
        /// </summary>
        public RequestCallback(Action finish)
        {
            Finish = finish;
        }
        /// <summary>
        /// 创使一个有成功和失败回调的回调
        /// </summary>
        public RequestCallback(Action success, Action<string> fail)
        {
            this.Success = success;
            this.Fail = fail;
        }
        /// <summary>
        ///  创建一个有成功、失败和完成回调的回调
        /// </summary>
        public RequestCallback(Action success, Action<string> fail, Action finish)
        {
            this.Success = success;
            this.Fail = fail;
            this.Finish = finish;
        }
        /// <summary>
        /// Success runs before Finish, so Finish handlers can rely on success handling already
        /// having run.
        /// </summary>
        public void Succeed()
        {
            if (isOver)
            {
                return;
            }
            Success?.Invoke();
            Finish?.Invoke();
        }
        /// <summary>
        /// The reason goes only to Fail; Finish runs afterwards just as on success.
        /// </summary>
        public void Failed(string reason)
        {
            if (isOver)
            {
                return;
            }
            Fail?.Invoke(reason);
            Finish?.Invoke();
        }
        /// <summary>
        /// After this, both Succeed and Failed return without invoking any callback.
        /// </summary>
        public void Overdue()
        {
            isOver = true;
        }
    }
    public class RequestCallback<TResult> : IRequestCallback<TResult>
    {
        bool isOver;
        public event Action<TResult> Success;
        public event Action<string> Fail;
        public event Action Finish;
        /// <summary>
        /// 创建一个空的回调
        /// </summary>
        public RequestCallback() { }
        /// <summary>
        /// 创建一个只有完成回调的回调
        /// </summary>
        public RequestCallback(Action finish)
        {
            Finish = finish;
        }
        /// <summary>
        /// 创使一个有成功和失败回调的回调
        /// </summary>
        public RequestCallback(Action<TResult> success, Action<string> fail)
        {
            this.Success = success;
            this.Fail = fail;
        }
        /// <summary>
        ///  创建一个有成功、失败和完成回调的回调
        /// </summary>
        public RequestCallback(Action<TResult> success, Action<string> fail, Action finish)
        {
            this.Success = success;
            this.Fail = fail;
            this.Finish = finish;
        }
        /// <summary>
        /// Passes the result to Success, then runs Finish; ignored once Overdue was called.
        /// </summary>
        public void Succeed(TResult result)
        {
            if (isOver)
            {
                return;
            }
            Success?.Invoke(result);
            Finish?.Invoke();
        }
        /// <summary>
        /// Same order as the non-generic version: Fail with the reason, then Finish.
        /// </summary>
        public void Failed(string reason)
        {
            if (isOver)
            {
                return;
            }
            Fail?.Invoke(reason);
            Finish?.Invoke();
        }
        public void Overdue()
        {
            isOver = true;
        }
    }
}
