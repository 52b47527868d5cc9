/*
 * Reads and writes values under the per-application registry path built from the player's company
 * and product names. This is where Unity keeps PlayerPrefs on Windows, including the screen
 * manager's saved resolution and full-screen mode. All access goes through RegistryUtils with that
 * path.
 */
using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
    /// <summary>
    /// Unity注册表相关的工具方法
    /// </summary>
    public static class UnityRegistryUtils
    {
        /// <summary>
        /// 标记全屏模式的key
        /// </summary>
        private static readonly string regeditScreenFullscreenModeKey = "Screenmanager Fullscreen mode_h3630240806";
        /// <summary>
        /// 标记屏幕分辨率-height的key
        /// </summary>
        private static readonly string regeditScreenResolutionHeightKey = "Screenmanager Resolution Height_h2627697771";
        /// <summary>
        /// 标记屏幕分辨率-width的key
        /// </summary>
        private static readonly string regeditScreenResolutionWidthKey = "Screenmanager Resolution Width_h182942802";

        private static string softwareKey;

        public static string Softwarekey
        {
            get
            {
                if (string.IsNullOrEmpty(softwareKey))
                {
                    // Built once from Application.companyName and productName, then cached. The
                    // verbatim string keeps the backslashes literal.
                    softwareKey = $@"Software\{Application.companyName}\{Application.productName}";
                }
                return softwareKey;
            }
        }

        /// <summary>
        /// Succeeds only when both width and height are read. On any failure, resolution stays
        /// Vector2Int.zero.
        /// </summary>
        public static bool TryGetScreenResolution(out Vector2Int resolution)
        {
            resolution = Vector2Int.zero;
            if (!TryGetIntValue(regeditScreenResolutionWidthKey, out var width))
            {
                return false;
            }
            if (!TryGetIntValue(regeditScreenResolutionHeightKey, out var height))
            {
                return false;
            }
            resolution = new Vector2Int(width, height);
            return true;
        }

        public static bool TryScreenFullscreenMode(out int fullscreenMode)
        {
            // Returns the stored integer as is, without mapping it to a mode.
            return TryGetIntValue(regeditScreenFullscreenModeKey, out fullscreenMode);
        }


        /// <summary> 读取Int值 </summary>
        public static bool TryGetIntValue(string key, out int value)
        {
            return RegistryUtils.TryGetNodeKey(Softwarekey, key, out value);
        }

        /// <summary> 读取泛型的值 </summary>
        public static bool TryGetValue<TValue>(string key, out TValue value)
        {
            // Same lookup under Softwarekey as TryGetIntValue, but generic over the value type.
            return RegistryUtils.TryGetNodeKey(Softwarekey, key, out value);
        }

        /// <summary> 写入泛型的值 </summary>
        public static void SetValue<TValue>(string key, TValue value)
        {
            RegistryUtils.SetNodeKey(Softwarekey, key, value);
        }
    }
}
