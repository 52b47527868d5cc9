/*
 * Localizes a single TMP_Text. Awake settles the target and key, each language change writes the
 * manager's text for that key, and collection reports the key with its default value.
 */
using System;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace FrameworkNs.UINs
{
    public class LocalizationText_TMP : LocalizationText
    {
        [SerializeField] private string key;

        [SerializeField] private string defaultValue;

        [SerializeField] private TMP_Text text;

        public string Key => key;

        public string DefaultValue => defaultValue;

        public TMP_Text Text => text;

        /// <summary>
        /// Does not refresh the text. The new key shows on the next language change or re-enable.
        /// </summary>
        public void SetKey(string key, string defaultValue)
        {
            this.key = key;
            this.defaultValue = defaultValue;
        }

        protected virtual void Awake()
        {
            if (text == null)
            {
                text = GetComponent<TMP_Text>();
            }
            if (text == null)
            {
                return;
            }
            // With no key, the text typed into the component becomes the key. With a key but no
            // default, that text becomes the default. Awake runs before the first OnEnable, so
            // this is in place for the first refresh.
            if (string.IsNullOrEmpty(key))
            {
                key = text.text;
            }
            else if (string.IsNullOrEmpty(defaultValue))
            {
                defaultValue = text.text;
            }
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            if (text == null)
            {
                return;
            }
            text.text = Framework.I18nMgr.GetText(key, defaultValue);
        }

        protected override void OnCollectTextElement(Action<string, string> pushTextElement)
        {
            base.OnCollectTextElement(pushTextElement);
            pushTextElement(key, defaultValue);
        }
    }
}
