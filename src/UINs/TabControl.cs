/*
 * Manages a list of TabTitle objects so that at most one is on. Each SelectTab overload walks the
 * list, sets IsOn true only on the match and false on the rest, and raises onSelectChanged once if
 * any title changed. Awake drops null entries and points each title's Control back here. Start
 * keeps the first title already on, otherwise uses the default, otherwise turns all off. Adding
 * titles reparents them under the container, activates them and raises onTabTitleChanged, and the
 * navigation helpers pick among Visible titles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace FrameworkNs.UINs
{
    public class TabControl : MonoBehaviour
    {
        [SerializeField]
        private RectTransform tabTitleContainer;
        [SerializeField]
        private List<TabTitle> tabTitles = new();
        [SerializeField]
        private TabTitle defaultSelectTabTitle;
        [SerializeField]
        private UnityEvent onSelectChanged = new();
        [SerializeField]
        private UnityEvent onTabTitleChanged = new();
        public UnityEvent OnSelectChanged => onSelectChanged;
        public UnityEvent OnTabTitleChanged => onTabTitleChanged;
        public RectTransform TabTitleContainer { get => tabTitleContainer; set => tabTitleContainer = value; }
        public TabTitle DefaultSelectTabTitle { get => defaultSelectTabTitle; set => defaultSelectTabTitle = value; }

        public List<TabTitle> TabTitles => tabTitles;

        /// <summary>
        /// An empty list counts as both first and last being selected, so navigation callers treat
        /// an empty control as already at the boundary.
        /// </summary>
        public bool IsSelectFirst => tabTitles.Count <= 0 || tabTitles[0].IsOn;
        public bool IsSelectLast => tabTitles.Count <= 0 || tabTitles[^1].IsOn;

        public bool IsEmptyTab => tabTitles.Count <= 0;
        private void Awake()
        {
            for (int i = 0; i < tabTitles.Count; i++)
            {
                TabTitle tabTitle = tabTitles[i];
                if (tabTitle == null)
                {
                    // Stepping i back re-examines the slot that now holds the next entry. For
                    // example, [A, null, B] removes null at 1, then the loop visits B at 1.
                    tabTitles.RemoveAt(i);
                    i--;
                    continue;
                }
                tabTitle.Control = this;
            }
        }

        private void Start()
        {
            TabTitle target = null;
            for (int i = 0; i < tabTitles.Count; i++)
            {
                TabTitle tabTitle = tabTitles[i];
                // Only the first title found on is kept; SelectTab then turns any other title that
                // was on off.
                if (target == null && tabTitle.IsOn)
                {
                    target = tabTitle;
                }
            }
            if (target == null)
            {
                // The default does not have to be in the list; if it is not, SelectTab(TabTitle)
                // matches nothing and turns every title off.
                target = defaultSelectTabTitle;
            }
            if (target != null)
            {
                SelectTab(target);
            }
            else
            {
                UnselectTab();
            }
        }

        public int GetCurrentSelectIndex()
        {
            for (int i = 0; i < tabTitles.Count; i++)
            {
                // Returns the index of the first title that is on, or -1 when none is; destroyed
                // titles fail Unity's truthiness check and are skipped.
                if (tabTitles[i] && tabTitles[i].IsOn)
                {
                    return i;
                }
            }
            return -1;
        }
        public TabTitle GetCurrentSelectTab()
        {
            for (int i = 0; i < tabTitles.Count; i++)
            {
                if (tabTitles[i]?.IsOn ?? false)
                {
                    return tabTitles[i];
                }
            }
            return null;
        }

        public T AddTabTitle<T>(T tabTitle) where T : TabTitle
        {
            if (tabTitle == null)
            {
                return null;
            }

            // The new title is appended without changing which tab is selected.
            tabTitles.Add(tabTitle);
            tabTitle.Control = this;

            if (tabTitleContainer)
            {
                // Passing false keeps the title's local position, rotation and scale instead of
                // preserving its world placement.
                tabTitle.transform.SetParent(tabTitleContainer, false);
            }
            tabTitle.gameObject.SetActive(true);
            OnTabTitleChanged?.Invoke();
            return tabTitle;
        }
        public void AddTabTitles<T>(IList<T> toAddList) where T : TabTitle
        {
            // A null or empty list does nothing; otherwise onTabTitleChanged fires once for the
            // whole batch rather than once per title.
            if (toAddList == null || toAddList.Count <= 0) return;
            for (int i = 0; i < toAddList.Count; i++)
            {
                T toAdd = toAddList[i];
                tabTitles.Add(toAdd);
                toAdd.Control = this;
                if (tabTitleContainer)
                {
                    toAdd.transform.SetParent(tabTitleContainer, false);
                }
                toAdd.gameObject.SetActive(true);
            }
            OnTabTitleChanged?.Invoke();
        }
        public void SelectFirstTab()
        {
            // Null and invisible titles are skipped; if no title is visible, the selection stays
            // as it is.
            for (int i = 0; i < tabTitles.Count; i++)
            {
                if (tabTitles[i] == null)
                    continue;
                if (tabTitles[i].Visible)
                {
                    SelectTab(i);
                    break;
                }
            }
        }
        public void SelectFirstVisableTab()
        {
            for (int i = 0; i < tabTitles.Count; i++)
            {
                if (tabTitles[i].Visible)
                {
                    SelectTab(i);
                    break;
                }
            }
        }
        public void SelectLastTab()
        {
            for (int i = tabTitles.Count - 1; i >= 0; i--)
            {
                if (tabTitles[i] == null)
                    continue;
                if (tabTitles[i].Visible)
                {
                    SelectTab(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Walks forward and remembers the last visible title before the one that is on. For
        /// example, with visible [A, B, C] and B on, A is chosen. If the first visible title is on,
        /// nothing changes. If none is on, the last visible title among all but the final entry is
        /// chosen.
        /// </summary>
        public void SelectPreviousTab()
        {
            TabTitle prev = null;
            for (int i = 0; i < tabTitles.Count - 1; i++)
            {
                if (tabTitles[i] == null)
                    continue;
                if (tabTitles[i].Visible)
                {
                    if (tabTitles[i].IsOn)
                    {
                        break;
                    }
                    prev = tabTitles[i];
                }
            }
            if (prev == null) return;
            SelectTab(prev);
        }

        /// <summary>
        /// Mirror of SelectPreviousTab, walking backward down to index 1. For example, with [A, B,
        /// C] and A on, the loop sees C, then B, and selects B. If the last visible title is on,
        /// the walk stops at once and nothing changes.
        /// </summary>
        public void SelectNextTab()
        {
            TabTitle next = null;
            for (int i = tabTitles.Count - 1; i > 0; i--)
            {
                if (tabTitles[i] == null)
                    continue;
                if (tabTitles[i].Visible)
                {
                    if (tabTitles[i].IsOn)
                    {
                        break;
                    }
                    next = tabTitles[i];
                }
            }
            if (next == null) return;
            SelectTab(next);
        }
        public void SelectTab(int index)
        {
            bool isChanged = false;
            for (int i = 0; i < tabTitles.Count; i++)
            {
                TabTitle tabTitle = tabTitles[i];
                if (tabTitle == null)
                    continue;
                // An index outside the list, such as -1, turns every title off.
                bool isOn = i == index;
                if (tabTitle.IsOn != isOn)
                {
                    // Exceptions from a title's IsOn setter are logged and the loop carries on, so
                    // the remaining titles are still updated; the title still counts as changed.
                    try
                    {
                        tabTitle.IsOn = isOn;
                    }
                    catch (Exception e) { Debug.LogException(e); }
                    isChanged = true;
                }
            }
            // Raised once, after all titles are updated, so listeners see the final selection.
            if (isChanged)
            {
                try
                {
                    OnSelectChanged?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
        public void SelectTab(string tabPageName)
        {
            bool isChanged = false;
            for (int i = 0; i < tabTitles.Count; i++)
            {
                TabTitle tabTitle = tabTitles[i];
                if (tabTitle == null)
                    continue;
                // Titles without a TabPage never match. If several pages share the name, all of
                // their titles turn on.
                bool isOn = tabTitle.TabPage != null && tabTitle.TabPage.TabPageName == tabPageName;
                if (tabTitle.IsOn != isOn)
                {
                    try
                    {
                        tabTitle.IsOn = isOn;
                    }
                    catch (Exception e) { Debug.LogException(e); }
                    isChanged = true;
                }
            }
            if (isChanged)
            {
                try
                {
                    OnSelectChanged?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public void SelectTab(TabPage tabPage)
        {
            bool isChanged = false;
            for (int i = 0; i < tabTitles.Count; i++)
            {
                TabTitle tabTitle = tabTitles[i];
                if (tabTitle == null)
                    continue;
                // A null page turns every title off.
                bool isOn = tabPage != null && tabTitle.TabPage == tabPage;
                if (tabTitle.IsOn != isOn)
                {
                    try
                    {
                        tabTitle.IsOn = isOn;
                    }
                    catch (Exception e) { Debug.LogException(e); }
                    isChanged = true;
                }
            }
            if (isChanged)
            {
                try
                {
                    OnSelectChanged?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
        public void SelectTab(TabTitle tabTitle)
        {

            bool isChanged = false;
            for (int i = 0; i < tabTitles.Count; i++)
            {
                TabTitle item = tabTitles[i];
                if (item == null)
                    continue;
                // Matches by reference; a title that is not in the list leaves all titles off.
                bool isOn = item == tabTitle;

                if (item.IsOn != isOn)
                {
                    try
                    {
                        item.IsOn = isOn;
                    }
                    catch (Exception e) { Debug.LogException(e); }
                    isChanged = true;
                }
            }
            if (isChanged)
            {
                try
                {
                    OnSelectChanged?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
        /// <summary>
        /// Unlike the SelectTab overloads, this has no try/catch, so exceptions from an IsOn setter
        /// or from a listener reach the caller.
        /// </summary>
        public void UnselectTab()
        {
            bool isChanged = false;
            for (int i = 0; i < tabTitles.Count; i++)
            {
                TabTitle tabTitle = tabTitles[i];
                if (tabTitle == null)
                    continue;

                if (tabTitle.IsOn)
                {
                    tabTitle.IsOn = false;
                    isChanged = true;
                }
            }
            if (isChanged)
            {
                OnSelectChanged?.Invoke();
            }
        }
    }
}
