/*
 * Sets a title's IsOn only when the value differs. Turning a title on goes through its TabControl
 * so the other titles turn off and onSelectChanged fires. Turning it off, or a title with no
 * control, sets IsOn directly.
 */
using FrameworkNs.UINs;
using UnityEngine;
using UnityEngine.UI;

namespace FrameworkNs.UINs
{
    public static class TabControlEx
    {
        public static void SelectTabIfDifferent(this FrameworkNs.UINs.TabTitle tabTitle, bool value)
        {
            if (tabTitle.IsOn == value)
                return;
            if (value)
            {
                if (tabTitle.Control != null)
                {
                    tabTitle.Control.SelectTab(tabTitle);
                }
                else
                {
                    tabTitle.IsOn = true;
                }
            }
            else
            {
                tabTitle.IsOn = false;
            }
        }
    }
}
