/*
 * Base component for localized text. While enabled, it listens for language changes from
 * Framework.I18nMgr and refreshes through the OnLanguageChanged hook. It hands its strings to
 * collectors through OnCollectTextElement. LocalizationTextGroup adds nothing and serves as the
 * base type for the group variants.
 */
using FrameworkNs.LocalizationNs;
using System;
using UnityEngine;

namespace FrameworkNs.UINs
{
    public abstract class LocalizationText : MonoBehaviour, ILocalizationText, ICollectLocalizationTextElement
    {
        public void LanguageChanged()
        {
            OnLanguageChanged();
        }

        protected virtual void OnEnable()
        {
            Framework.I18nMgr.OnLanguageChanged += InternalOnLanguageChanged;
            // Refreshes at once only if the manager is already valid. Otherwise the first refresh
            // waits for the event.
            if (Framework.I18nMgr.IsValid)
            {
                OnLanguageChanged();
            }
        }

        protected virtual void OnDisable()
        {
            Framework.I18nMgr.OnLanguageChanged -= InternalOnLanguageChanged;
        }

        protected virtual void OnLanguageChanged()
        {
        }

        protected virtual void OnCollectTextElement(Action<string, string> pushTextElement)
        {
        }

        private void InternalOnLanguageChanged(Language language)
        {
            OnLanguageChanged();
        }

        void ICollectLocalizationTextElement.CollectTextElement(Action<string, string> pushTextElement)
        {
            if (pushTextElement == null)
            {
                return;
            }
            OnCollectTextElement(pushTextElement);
        }
    }

    public class LocalizationTextGroup : LocalizationText
    {
    }
}
