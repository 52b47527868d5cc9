/*
 * Reads, writes, checks and deletes values under subkeys of HKEY_CURRENT_USER through
 * Microsoft.Win32's registry API. Each call opens the named subkey and closes it again. The check,
 * Try and Set methods return false or do nothing when the subkey is missing.
 */
using System;
using Microsoft.Win32;
using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
	/// <summary>
	/// 注册表工具类
	/// </summary> 
	public class RegistryUtils
	{
		public static bool IsJudgeNode(string key)
		{
			RegistryKey reg = Registry.CurrentUser.OpenSubKey(key);
			reg?.Close();
			return reg != null;
		}

		public static bool IsJudgeNodeKey(string key, string prop)
		{
			RegistryKey reg = Registry.CurrentUser.OpenSubKey(key, true);
			if (reg != null && reg.GetValue(prop) != null)
			{
				reg.Close();
				return true;
			}

			reg?.Close();
			return false;
		}

		public static void DeleteNodeKey(string key, string prop)
		{
			RegistryKey reg = Registry.CurrentUser.OpenSubKey(key, true);
			// DeleteValue throws when the value does not exist; TryDeleteNodeKey checks first.
			reg.DeleteValue(prop);
			reg.Close();
		}

		public static void TryDeleteNodeKey(string key, string prop)
		{
			var reg = Registry.CurrentUser.OpenSubKey(key, true);
			if (reg != null)
			{
				if (reg.GetValue(prop) != null)
				{
					reg.DeleteValue(prop);
				}

				reg.Close();
			}
		}

		public static bool TryGetNodeKey <T>(string key, string prop, out T value)
		{
			var reg = Registry.CurrentUser.OpenSubKey(key, true);
			if (reg != null)
			{
				var storedValue = reg.GetValue(prop);
				reg.Close();
				if (storedValue is T)
				{
					value = (T)storedValue;
					return true;
				}

				try
				{
					// A value of another type is converted, so a stored "5" read as int gives 5. A
					// failed conversion logs a warning and returns false.
					var convertedValue = Convert.ChangeType(storedValue, typeof(T));
					if (convertedValue is T)
					{
						value = (T)convertedValue;
						return true;
					}
				}
				catch (Exception e)
				{
					Debug.LogWarning(e);
				}

				value = default;
				return false;
			}

			value = default;
			return false;
		}

		public static void SetNodeKey <T>(string key, string prop, T value)
		{
			var reg = Registry.CurrentUser.OpenSubKey(key, true);
			if (reg != null)
			{
				// The value is written only if the subkey already exists.
				reg.SetValue(prop, value);
				reg.Close();
			}
		}
	}
}
