/*
 * Contract for one language's resources. Implementers must supply TryGetText, while the default
 * bodies report no font, left-to-right text, int.TryParse under the current culture, and no
 * setting.
 */
using UnityEngine;

namespace FrameworkNs.LocalizationNs
{
    public interface ILocalization
    {
        bool TryGetText(string key, ref string value);

        bool TryGetFont(out Font font)
        {
            font = null;
            return false;
        }

        bool IsRTL()
        {
            return false;
        }

        bool TryParseInt(string text, out int value)
        {
            return int.TryParse(text, out value);
        }

        bool TryGetSetting<T>(out T localizationSetting) where T : class, ILocalizationSetting
        {
            localizationSetting = null;
            return false;
        }
    }
}
