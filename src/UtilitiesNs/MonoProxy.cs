/*
 * Forwards Unity's per-frame, application and destroy messages from a GameObject to C# events, so
 * plain classes can follow the engine loop by subscribing to a MonoProxy.
 */
using System;
using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
	/// <summary>
	/// Mono代理
	/// </summary>
	// ReSharper disable once InconsistentNaming
	public class MonoProxy : MonoBehaviour
	{
		public event Action OnUpdate;
		public event Action OnLateUpdate;
		public event Action OnFixedUpdate;

		public event Action OnAppQuit;
		public event Action<bool> OnAppFocus;
		public event Action<bool> OnAppPause;

		public event Action OnObjectDestroy;

		#region Callback

		private void Update() { OnUpdate?.Invoke(); }

		private void LateUpdate() { OnLateUpdate?.Invoke(); }

		private void FixedUpdate() { OnFixedUpdate?.Invoke(); }

		// 在销毁对象及其所有组件之前最后一次应用劫持将调用
		private void OnApplicationQuit() { OnAppQuit?.Invoke(); }

		// 脚本启用时，应用处于焦点和非焦点时都会调用此方法
		private void OnApplicationFocus(bool hasFocus) { OnAppFocus?.Invoke(hasFocus); }

		// 暂停应用时调用此方法
		private void OnApplicationPause(bool pauseStatus) { OnAppPause?.Invoke(pauseStatus); }

		// 当对象销毁时将调用此功能
		private void OnDestroy() { OnObjectDestroy?.Invoke(); }

		#endregion

		/// <summary>
		/// 立即销毁代理物体
		/// </summary>
		public void Destroy()
		{
			// The destroy event is cleared first, so OnObjectDestroy subscribers are not called
			// when the proxy is destroyed through this method. Unity's bool check skips an object
			// that is already destroyed.
			OnObjectDestroy = null;
			if (gameObject)
				Destroy(gameObject);
		}
	}
}
