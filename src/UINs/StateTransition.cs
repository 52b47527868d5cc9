/*
 * Base types for pluggable visual state transitions used by SComponent. StateTransition stores the
 * owning component in Init and forwards its three calls to protected virtual hooks that subclasses
 * override. StateTransitionGroup passes Init, DoStateTransition and InstantClearState to an array
 * of child transitions in array order. SComponent reads only the group's own
 * breakDefaultTransition; the children's flags are not consulted.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FrameworkNs.UINs
{
    [System.Serializable]
    public abstract class StateTransition : IStateTransition
    {
        [SerializeField]
        protected bool breakDefaultTransition;
        [SerializeField]
        protected SComponent component;

        public bool BreakDefaultTransition => breakDefaultTransition;

        public void Init(SComponent component)
        {
            // The component is stored before OnInit because subclasses search its children.
            this.component = component;
            OnInit();
        }
        public void InstantClearState() => OnInstantClearState();

        public void DoStateTransition(SSelectionState state, bool instant) => OnDoStateTransition(state, instant);

        protected virtual void OnInit()
        {

        }
        protected virtual void OnInstantClearState() { }
        protected virtual void OnDoStateTransition(SSelectionState state, bool instant)
        {

        }
    }

    [System.Serializable]
    public class StateTransitionGroup : IStateTransition
    {
        [SerializeField]
        protected bool breakDefaultTransition;
        /// <summary>
        /// SerializeReference lets one array hold different concrete transition types, including
        /// nested groups.
        /// </summary>
        [SerializeReference]
        protected IStateTransition[] stateTransitions;

        public bool BreakDefaultTransition => breakDefaultTransition;

        public void Init(SComponent component)
        {
            // A null or empty array makes each group call do nothing.
            if (stateTransitions == null || stateTransitions.Length <= 0)
                return;
            for (int i = 0; i < stateTransitions.Length; i++)
            {
                stateTransitions[i].Init(component);
            }
        }

        public void DoStateTransition(SSelectionState state, bool instant)
        {
            if (stateTransitions == null || stateTransitions.Length <= 0)
                return;
            for (int i = 0; i < stateTransitions.Length; i++)
            {
                stateTransitions[i].DoStateTransition(state, instant);
            }
        }

        public void InstantClearState()
        {
            if (stateTransitions == null || stateTransitions.Length <= 0)
                return;
            for (int i = 0; i < stateTransitions.Length; i++)
            {
                stateTransitions[i].InstantClearState();
            }
        }
    }
}
