/*
 * Language change delegate, and text post-processors ordered by priority editing a StringBuilder.
 */
using System.Text;

namespace FrameworkNs.LocalizationNs
{
    public delegate void LanguageChanged(Language language);

    public interface ITextPostProcess
    {
        public int Priority { get; }

        public void Process(StringBuilder stringBuilder);
    }
}
