/*
 * Refreshes entries the same way as the TextMeshPro group, but for legacy UnityEngine.UI.Text
 * components in a single public list. On each language change, entries without a key or a live
 * Text are skipped.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace FrameworkNs.UINs
{
    /// <summary>
    /// OnLanguageChanged刷新所有TextForLocail
    /// 获取大量Text
    /// </summary>
    public class LocalizationTextGroup_UGUI : LocalizationTextGroup
    {
        /// <summary>
        /// key用于名字表示的所有Text
        /// </summary>
        public List<TextElement> textElements = new List<TextElement>(0);

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            for (int i = 0; i < textElements.Count; i++)
            {
                TextElement textElement = textElements[i];
                if (string.IsNullOrEmpty(textElement.Key) || !textElement.Text)
                    continue;

                // Each entry is rewritten on every language change, so runtime edits to the Text
                // are replaced.
                textElement.Text.text = Framework.I18nMgr.GetText(textElement.Key, textElement.DefaultValue);
            }
        }

        [Serializable]
        public class TextElement
        {
            [LabelText("组件")]
            public Text Text;
            [LabelText("文本键")]
            [UniqueId]
            public string Key;
            [LabelText("默认值")]
            public string DefaultValue;
        }
    }
}
