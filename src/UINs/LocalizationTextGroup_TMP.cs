/*
 * Localizes many TextMeshPro texts from one component. On each language change it writes the
 * manager's text for each configured key into its target, passing the entry's default value, then
 * raises OnTextReplaced. Two lists, textElements and elements, are filled in the inspector and
 * handled the same way. Both lists are exposed for outside code.
 */
using System;
using System.Collections.Generic;
using FrameworkNs.UtilitiesNs;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace FrameworkNs.UINs
{
    /// <summary>
    /// OnLanguageChanged刷新所有TextForLocail
    /// 获取大量Text
    /// </summary>
    public class LocalizationTextGroup_TMP : LocalizationTextGroup
    {
        /// <summary>
        /// key用于名字表示的所有TextMeshProUGUI
        /// </summary>
        [SerializeField] List<TextElement> textElements = new List<TextElement>(0);

        [SerializeField] List<Element> elements = new List<Element>(0);

        public List<TextElement> TextElements => textElements;
        public List<Element> Elements => elements;

        /// <summary>
        /// 文本完成替换
        /// </summary>
        public event Action OnTextReplaced;

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            for (int i = 0; i < textElements.Count; i++)
            {
                TextElement textElement = textElements[i];
                // Entries with no key, or whose text component is missing or destroyed, are
                // skipped, so half-filled inspector rows do no harm.
                if (string.IsNullOrEmpty(textElement.Key) || !textElement.Text)
                    continue;

                textElement.Text.text = Framework.I18nMgr.GetText(textElement.Key, textElement.DefaultValue);
            }
            
            foreach (var element in elements)
            {
                if (!element.Text || string.IsNullOrEmpty(element.Key))
                {
                    continue;
                }

                element.Text.text = Framework.I18nMgr.GetText(element.Key, element.DefaultValue);
            }
            // Raised after both lists are processed, even when every entry was skipped.
            OnTextReplaced?.Invoke();
        }

        [Serializable]
        public class TextElement
        {
            [LabelText("组件")]
            public TMP_Text Text;
            [LabelText("文本键")]
            public string Key;
            [LabelText("默认值")]
            public string DefaultValue;
        }
        
        [Serializable]
        public class Element
        {
            [LabelText("组件")]
            public TMP_Text Text;
            [LabelText("文本键")]

            public string Key;
            
            [LabelText("默认值")]
            public string DefaultValue;

            #region Editor
            /// <summary>
            /// Fills Key with a fresh 32-character hex id without hyphens, so the entry's key does
            /// not depend on its text.
            /// </summary>
            void NewGuid()
            {
                Key = Utilities.NewUniqueStringId();  
            }
            #endregion
        }
    }
}
