/*
 * SButton is a Selectable that raises onClick on a left click or a submit. When allowed, it raises
 * a separate onNonInteractiveClick if clicked while not interactable. SComponent is the shared
 * base: in OnEnable it initialises an optional serialized IStateTransition, then forwards every
 * state change and clear to it. It skips Unity's built-in transition when that object asks to.
 * After a submit, SButton shows Pressed for colors.fadeDuration of unscaled time and then
 * reapplies the current selection state.
 */
using System.Collections;
namespace FrameworkNs.UINs
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    [AddComponentMenu("UI/SButton", 30)]
    public class SButton : SComponent, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        { }

        [SerializeField]
        protected ButtonClickedEvent onClick = new();
        [SerializeField]
        protected ButtonClickedEvent onNonInteractiveClick = new();
        [SerializeField]
        protected bool allowNonInteractiveClick = false;

        public ButtonClickedEvent OnClick { get { return onClick; } set { onClick = value; } }
        public ButtonClickedEvent OnNonInteractiveClick { get { return onNonInteractiveClick; } set { onNonInteractiveClick = value; } }

        public bool AllowNonInteractiveClick { get { return allowNonInteractiveClick; } set { allowNonInteractiveClick = value; } }

        private void Press()
        {
            // An inactive button ignores input entirely, including the non-interactive click.
            if (!IsActive())
                return;

            // An active but non-interactable button can only raise onNonInteractiveClick, and only
            // when allowNonInteractiveClick is set.
            if (!IsInteractable())
            {
                if (allowNonInteractiveClick)
                {
                    OnNonInteractivePress();
                }
                return;
            }

            OnPress();
        }
        protected virtual void OnPress()
        {
            onClick?.Invoke();
        }

        protected virtual void OnNonInteractivePress()
        {
            onNonInteractiveClick?.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Right and middle clicks are ignored.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();

            // Press has already run. This check only decides whether to show the Pressed visual,
            // so a button that a click handler made non-interactable shows none.
            if (!IsActive() || !IsInteractable())
                return;

            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(OnFinishSubmit());
        }

        private IEnumerator OnFinishSubmit()
        {
            // Uses unscaled time so the wait still ends while Time.timeScale is 0.
            var fadeTime = colors.fadeDuration;
            var elapsedTime = 0f;

            while (elapsedTime < fadeTime)
            {
                elapsedTime += Time.unscaledDeltaTime;
                yield return null;
            }

            DoStateTransition(currentSelectionState, false);
        }
    }

    public abstract class SComponent : Selectable
    {
        [SerializeReference]
        protected IStateTransition stateTransition;

        protected override void OnEnable()
        {
            // Init runs before base.OnEnable, so the transition already has its component and
            // cache when Selectable's enable logic can request a state.
            stateTransition?.Init(this);
            base.OnEnable();
        }
        protected override void InstantClearState()
        {
            base.InstantClearState();

            if (stateTransition != null)
            {
                stateTransition.InstantClearState();
            }
        }
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            if (stateTransition != null)
            {
                // The cast maps by underlying integer value, so SSelectionState members must line
                // up with Selectable.SelectionState's.
                stateTransition.DoStateTransition((SSelectionState)state, instant);
                // When set, Selectable's own colour, sprite or animation transition is skipped
                // entirely.
                if (stateTransition.BreakDefaultTransition)
                {
                    return;
                }
            }
            base.DoStateTransition(state, instant);
        }
    }
}
