/*
 * Null checks that treat destroyed Unity objects as null, plus get-or-add helpers for components.
 * The checks test the plain reference first. For a UnityEngine.Object they then defer to Unity's
 * overloaded equality or bool conversion, which also reports destroyed objects.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
	/// <summary>
	/// 对象工具
	/// </summary>
	public static class ObjectUtility
	{
		/// <summary>
		/// 判断是否为空
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsNull <T>(this T obj)
		{
			if (obj == null)
				return true;
			// Casting to Object makes == use Unity's operator, so a destroyed component reports
			// null even though its C# reference is still set.
			if (obj is Object com)
				return com == null;
			return false;
		}

		/// <summary>
		/// 判断是否不为空
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsNotNull <T>(this T obj)
		{
			if (obj is Object value)
				return value;
			return obj != null;
		}

		/// <summary>
		/// 判断是否为空
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsNull <T>(this T raw, out T obj)
		{
			// The input is echoed through obj, so a caller can test a value and bind a variable in
			// one condition.
			obj = raw;
			if (raw == null)
				return true;
			if (raw is Object com)
				return com == null;
			return false;
		}

		/// <summary>
		/// 判断是否不为空
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsNotNull <T>(this T raw, out T obj)
		{
			obj = raw;
			if (raw is Object value)
				return value;
			return raw != null;
		}

		/// <summary>
		/// 获取一个组件，如果不存在则添加一个
		/// </summary>
		public static T GetOrAddComponent <T>(this Component transform) where T : Component
		{
			// Component's == uses Unity's operator, so a null or destroyed component returns
			// default.
			if (transform == null)
				return default;
			if (transform.TryGetComponent <T>(out var component))
			{
				return component;
			}

			return transform.gameObject.AddComponent <T>();
		}

		/// <summary>
		/// 获取一个组件，如果不存在则添加一个
		/// </summary>
		public static T GetOrAddComponent <T>(this GameObject gameObject) where T : Component
		{
			if (gameObject == null)
				return default;
			if (gameObject.TryGetComponent <T>(out var component))
			{
				return component;
			}

			return gameObject.gameObject.AddComponent <T>();
		}
	}
}
