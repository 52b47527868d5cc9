/*
 * Creates MonoProxy GameObjects under one shared root that persists across scene loads. A proxy is
 * either free or tied to an owner object, and owner proxies are kept in a static dictionary. Root
 * is found or built lazily, and each Create method parents its new proxy there. Use
 * DestroySingleton for owner proxies so that the dictionary entry goes away with the object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
	/// <summary>
	/// Mono代理工具
	/// </summary>
	public static class MonoProxyUtil
	{
		#region Class

		/// <summary>
		/// 代理根节点
		/// </summary>
		private class ProxyRoot : MonoBehaviour
		{
		}

		#endregion

		#region Container

		public static Transform Root
		{
			get
			{
				// Unity's bool check also fails for a destroyed root, so a lost root is looked up
				// again or rebuilt on the next access.
				if (!root)
				{
					// 查找容器
					var proxyRoot = Object.FindObjectOfType <ProxyRoot>();
					// 生成容器
					if (!proxyRoot)
					{
						proxyRoot = new GameObject("[Proxy]").AddComponent <ProxyRoot>();
						// DontSave keeps the root out of saved scenes. DontDestroyOnLoad keeps the
						// root, and every proxy parented to it, alive across scene loads.
						proxyRoot.hideFlags = HideFlags.DontSave;
						Object.DontDestroyOnLoad(proxyRoot.gameObject);
					}

					if (proxyRoot)
					{
						root = proxyRoot.transform;
					}
				}

				return root;
			}
		}

		private static Transform root;

		// 单例
		private static readonly Dictionary<object, MonoProxy> monoProxies = new Dictionary<object, MonoProxy>();

		#endregion

		/// <summary>
		/// 创建单例的代理对象
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="monoProxy"></param>
		/// <param name="name"></param>
		public static void CreateSingleton(object owner, ref MonoProxy monoProxy, string name = "")
		{
			if (monoProxy != null)
				return;
			if (owner == null || owner is Object ownerObject && !ownerObject)
				return;
			// TryGetValue writes the stored proxy into the ref. If that proxy was destroyed, it
			// fails the bool check and a new proxy replaces it under the same owner.
			if (monoProxies.TryGetValue(owner, out monoProxy) && monoProxy)
				return;
			var go = new GameObject(string.IsNullOrEmpty(name) ? $"{owner.GetType().Name} [Proxy]" : name);
			go.transform.SetParent(Root, true);
			monoProxy = go.AddComponent <MonoProxy>();
			monoProxies[owner] = monoProxy;
			if (!go.transform.parent)
			{
				Object.DontDestroyOnLoad(go);
			}
		}

		/// <summary>
		/// 销毁单例代理
		/// </summary>
		public static void DestroySingleton(object owner)
		{
			if (owner == null)
				return;
			if (!monoProxies.Remove(owner, out var monoProxy))
				return;
			if (monoProxy)
				monoProxy.Destroy();
		}


		/// <summary>
		/// 创建代理对象
		/// </summary>
		/// <param name="monoProxy"></param>
		public static void Create(string name, ref MonoProxy monoProxy)
		{
			if (monoProxy != null)
				return;
			var go = new GameObject(name);
			go.transform.SetParent(Root, true);
			monoProxy = go.AddComponent <MonoProxy>();
			if (!go.transform.parent)
			{
				Object.DontDestroyOnLoad(go);
			}
		}

		/// <summary>
		/// 创建代理对象
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="monoProxy"></param>
		public static void Create(object owner, ref MonoProxy monoProxy)
		{
			if (monoProxy != null)
				return;
			// The owner must be non-null, because its type name is read. This proxy is not
			// recorded in the dictionary.
			var go = new GameObject($"{owner.GetType().Name}_Proxy");
			go.transform.SetParent(Root, true);
			monoProxy = go.AddComponent <MonoProxy>();
		}


		/// <summary>
		/// 销毁代理对象
		/// </summary>
		public static void Destroy(ref MonoProxy monoProxy)
		{
			if (monoProxy == null)
			{
				monoProxy = null;
				return;
			}

			monoProxy.Destroy();
			monoProxy = null;
		}
	}
}
