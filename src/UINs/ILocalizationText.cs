/*
 * Text element that refreshes itself when the language changes.
 */
namespace FrameworkNs.UINs
{
    public interface ILocalizationText
    {
        void LanguageChanged();
    }
}
