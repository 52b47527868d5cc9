/*
 * Unity component that, while enabled, links serialized condition and action pairs. On enable
 * every condition gets a completion callback and then each pair is checked once, so conditions
 * already met run their action at once; later, a condition's own notice runs its paired action.
 * Disabling disposes every condition. ConditionGroup combines child conditions with AND or OR and
 * rechecks them all when any child notifies; ActionGroup runs its actions in order.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace FrameworkNs
{

    [System.Serializable]
    public class SimpleConditionHandler : MonoBehaviour
    {
        [SerializeField]
        CAPart[] parts;

        private void OnEnable()
        {
            if (parts != null)
            {
                // All parts are set up before any is checked, so an action run by one part's check
                // can already notify another part.
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i].Init();
                }
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i].Check();
                }
            }
        }

        private void OnDisable()
        {
            if (parts != null)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i].Dispose();
                }
            }
        }
        [Serializable]
        public class CAPart
        {
            /// <summary>
            /// SerializeReference lets the inspector hold any ICondition or IAction implementation,
            /// including nested groups.
            /// </summary>
            [SerializeReference]
            public ICondition Condition;
            [SerializeReference]
            public IAction Action;

            public void Init()
            {
                Condition?.Init(Completed);
            }
            public void Dispose()
            {
                Condition?.Dispose();
            }
            /// <summary>
            /// Runs on the condition's own notice without rechecking, so the condition decides when
            /// it counts as met.
            /// </summary>
            void Completed()
            {
                Action?.Do();
            }
            /// <summary>
            /// A part without a condition never runs its action from a check.
            /// </summary>
            public void Check()
            {
                if (Condition == null)
                    return;
                if (Condition.Check() == true)
                {
                    Action?.Do();
                }
            }
        }
        public interface ICondition
        {
            void Init(Action notifyCompleted);
            void Dispose();
            bool Check();
        }
        public interface IAction
        {
            void Do();
        }
        [Serializable]
        public class ConditionGroup : ICondition
        {
            public bool IsOr;
            /// <summary>
            /// Callback from the owning part or parent group, saved by Init.
            /// </summary>
            Action notifyCompleted;
            [SerializeReference]
            public ICondition[] Conditions;

            public void Init(Action notifyCompleted)
            {
                this.notifyCompleted = notifyCompleted;
                if (Conditions != null)
                {
                    for (int i = 0; i < Conditions.Length; i++)
                    {
                        // Children report to this group instead of the owner, so the owner hears
                        // only when the combined check passes.
                        Conditions[i].Init(Completed);
                    }
                }
            }
            /// <summary>
            /// Any child's notice rechecks every child: with IsOr false and children A and B, A's
            /// notice does nothing until B also checks true.
            /// </summary>
            void Completed()
            {
                if (Check())
                {
                    notifyCompleted?.Invoke();
                }
            }
            public void Dispose()
            {
                if (Conditions != null)
                {
                    for (int i = 0; i < Conditions.Length; i++)
                    {
                        Conditions[i].Dispose();
                    }
                }
            }
            public bool Check()
            {
                // A null array counts as met; an empty array gives true for AND and false for OR.
                if (Conditions == null)
                    return true;
                // Each branch stops at the first deciding child, so later children are not
                // checked.
                if (IsOr)
                {
                    for (int i = 0; i < Conditions.Length; i++)
                    {
                        if (Conditions[i].Check() == true)
                            return true;
                    }
                    return false;
                }
                else
                {
                    for (int i = 0; i < Conditions.Length; i++)
                    {
                        if (Conditions[i].Check() == false)
                            return false;
                    }
                    return true;
                }
            }
        }
        [Serializable]
        public class ActionGroup : IAction
        {
            [SerializeReference]
            public IAction[] Actions;
            /// <summary>
            /// Runs actions in array order; a null array does nothing.
            /// </summary>
            public void Do()
            {
                if (Actions != null)
                {
                    for (int i = 0; i < Actions.Length; i++)
                    {
                        Actions[i].Do();
                    }
                }
            }
        }
    }
}
