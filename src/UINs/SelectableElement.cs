/*
 * A clickable selectable that keeps a selected flag and changes it on click, either by itself or
 * through an ISelectableElementGroup that decides the new state. UpdateState is the one path that
 * changes the flag: it fires updateStateEvent with the old and new values, then calls the
 * OnUpdateState hook. The Group setter keeps membership in sync by unregistering from the old
 * group before registering with the new one.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace FrameworkNs.UINs
{
    [System.Serializable]
    public class UpdateStateEvent : UnityEvent<bool, bool>{ }
    public class SelectableElement : SComponent, ISelectableElement, IPointerClickHandler
    {
        [SerializeField]
        protected UpdateStateEvent updateStateEvent = new();
        private ISelectableElementGroup group;
        [SerializeField]
        protected bool isSelect;
        [SerializeField]
        protected SelectableElementGroup defaultGroup;
        public UpdateStateEvent UpdateStateEvent => updateStateEvent;
        public ISelectableElementGroup Group
        {
            get => group;
            set
            {
                // Reassigning the same group does nothing, which avoids registering twice.
                if (group == value) return;
                if (group != null)
                {
                    group.UnregisterElement(this);
                }
                group = value;
                if (group != null)
                {
                    group.RegisterElement(this);
                }
            }
        }
        public bool IsSelect => isSelect;
        protected override void Awake()
        {
            base.Awake();
            // The field is set directly, and only if nothing assigned a group before Awake.
            if (defaultGroup != null && group == null)
            {
                group = defaultGroup;
                group.RegisterElement(this);
            }
        }
        public void UpdateState(bool isSelect)
        {
            var old = this.isSelect;
            this.isSelect = isSelect;
            // Fires even when the value does not change. For example, a group resetting members
            // that were already unselected passes (false, false).
            updateStateEvent?.Invoke(old, isSelect);
            OnUpdateState(old, isSelect);
        }

        public void DoSelect()
        {
            if (Group != null)
            {
                Group.NotifySelect(this);
            }
            else
            {
                // Without a group, each click flips the flag.
                UpdateState(!isSelect);
            }
        }

        protected virtual void OnUpdateState(bool oldState, bool newState)
        {

        }


        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            DoSelect();
        }
    }
}
