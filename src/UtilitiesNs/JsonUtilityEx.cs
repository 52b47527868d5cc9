/*
 * Copies, overwrites, compares and parses objects by sending them through Unity's JsonUtility and
 * back. Only fields that JsonUtility serializes take part, so any other state is left out of
 * copies and comparisons. Each method writes one object to a JSON string, then reads that string
 * into a new object or an existing one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
	/// <summary>
	/// JsonUtility
	/// </summary>
	public static class JsonUtilityEx
	{
		/// <summary>
		/// 复制下列数据 
		/// </summary>
		public static T Clone<T>(T value)
		{
			if (value == null)
				return default;
			// The copy is created as type T, not as the value's runtime type.
			var json = JsonUtility.ToJson(value);
			return JsonUtility.FromJson<T>(json);
		}

		/// <summary>
		/// 复制下列数据
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="value"></param>
		/// <returns></returns>
		public static List<T> Clone<T>(List<T> value)
		{
			if (value == null)
				return null;
			var list = new List<T>(value.Count);
			foreach (var data in value)
			{
				if (data == null)
				{
					list.Add(default);
					continue;
				}
				var json = JsonUtility.ToJson(data);
				// Reading with data.GetType() keeps each element's runtime type, so a derived
				// element stays derived in the copy.
				list.Add((T)JsonUtility.FromJson(json, data.GetType()));
			}
			return list;
		}

		/// <summary>
		/// 复制下列数据
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="value"></param>
		/// <returns></returns>
		public static T[] Clone<T>(T[] value)
		{
			if (value == null)
				return null;

			var arr = new T[value.Length];
			for (var i = 0; i < value.Length; i++)
			{
				var data = value[i];
				// Null slots stay default, so the copy keeps the same length and the same element
				// positions.
				if (data == null)
					continue;
				var json = JsonUtility.ToJson(data);
				arr[i] = (T)JsonUtility.FromJson(json, data.GetType());
			}

			return arr;
		}

		/// <summary>
		/// 应用数据
		/// </summary>
		public static void ApplyData<T>(T raw, T modify)
		{
			var json = JsonUtility.ToJson(modify);
			// Fields that modify serializes replace those in raw. ResetTo does the same with its
			// arguments in the other order.
			JsonUtility.FromJsonOverwrite(json, raw);
		}

		/// <summary>
		/// 重置数据
		/// </summary>
		public static void ResetTo<T>(T modify, T value)
		{
			var json = JsonUtility.ToJson(value);
			JsonUtility.FromJsonOverwrite(json, modify);
		}

		/// <summary>
		/// 判断是否一样
		/// </summary>
		public static bool Equals<T>(T a, T b)
		{
			// Two objects count as equal when their JSON matches, so unserialized fields never
			// change the result.
			return JsonUtility.ToJson(a) == JsonUtility.ToJson(b);
		}


		/// <summary>
		/// 解析数据
		/// </summary>
		public static bool TryParse<T>(string json, out T data)
		{
			try
			{
				if (string.IsNullOrEmpty(json))
				{
					data = default;
					return false;
				}

				// When FromJson throws on malformed JSON, the catch turns that into false with a
				// default data.
				data = JsonUtility.FromJson<T>(json);
				return true;
			}
			catch
			{
				data = default;
				return false;
			}
		}
	}
}
