/*
 * A tab header that copies its on state to its linked tab page, opening or closing it, and passes
 * the owning TabControl down to that page.
 */
using UnityEngine;

namespace FrameworkNs.UINs
{
    public class TabTitle : MonoBehaviour
    {
        [SerializeField]
        private bool isOn;
        [SerializeField]
        private TabPage tabPage;
        private TabControl control;

        /// <summary>
        /// 打开时开启页签页, 关闭时关闭页签页
        /// </summary>
        public bool IsOn
        {
            get => isOn;
            set
            {
                isOn = value;
                // The state is stored even without a page; Unity's bool test on the page also
                // treats a destroyed page as missing.
                if (!tabPage) return;
                if (value)
                {
                    tabPage.Open();
                }
                else
                {
                    tabPage.Close();
                }
            }
        }

        public TabControl Control
        {
            get => control;
            set
            {
                control = value;
                if (tabPage)
                {
                    tabPage.Control = value;
                }
            }
        }

        public TabPage TabPage { get => tabPage; set => tabPage = value; }
        /// <summary>
        /// Unlike IsOn and Control, Events reads through tabPage without a check, so it needs a
        /// page to be set.
        /// </summary>
        public TabPageEventBlock Events => tabPage.Events;
        public bool Visible => gameObject.activeSelf;

        private void Start()
        {
            // Replays the serialized isOn so the page's open state matches the inspector value
            // once the component starts.
            IsOn = isOn;
        }
    }
}
