/*
 * Coordinates registered elements so that after a click only the clicked one can stay selected: it
 * is toggled and every other member is set to false. With AllowSwitchOff off, clicking the element
 * that is already selected keeps it selected and leaves the others untouched.
 */
using System.Collections.Generic;
using FrameworkNs.Common;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FrameworkNs.UINs
{
    public class SelectableElementGroup : UIBehaviour, ISelectableElementGroup
    {
        [SerializeField]
        private bool allowSwitchOff;
        [ReadOnly]
        private List<ISelectableElement> selectableElements = new List<ISelectableElement>();
        public bool AllowSwitchOff { get => allowSwitchOff; set => allowSwitchOff = value; }

        void ISelectableElementGroup.NotifySelect(ISelectableElement selectableElement)
        {
            if (selectableElement == null) return;
            // For example, with switch-off disallowed, clicking the selected tab re-sends
            // UpdateState(true) and returns.
            if (!AllowSwitchOff && selectableElement.IsSelect)
            {
                selectableElement.UpdateState(true);
                return;
            }
            bool isSelect = !selectableElement.IsSelect;
            for (int i = 0; i < selectableElements.Count; i++)
            {
                // If the clicked element was never registered, every member is cleared and the
                // clicked one gets no update.
                if (selectableElements[i] == selectableElement)
                {
                    selectableElements[i].UpdateState(isSelect);
                }
                else
                {
                    selectableElements[i].UpdateState(false);
                }
            }
        }

        void ISelectableElementGroup.RegisterElement(ISelectableElement selectableElement)
        {
            // Duplicates are not filtered here; SelectableElement's Group setter avoids
            // registering the same group twice.
            selectableElements.Add(selectableElement);
        }

        void ISelectableElementGroup.UnregisterElement(ISelectableElement selectableElement)
        {
            selectableElements.Remove(selectableElement);
        }

    }
}
