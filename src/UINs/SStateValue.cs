/*
 * Serializable holder of one value per selection state, read with GetValue. Any state other than
 * the five named ones returns default(T), which is null for reference types such as Material.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FrameworkNs.UINs
{
    [System.Serializable]
    public class SStateValue<T>
    {
        public T Normal;
        public T Highlighted;
        public T Pressed;
        public T Selected;
        public T Disabled;
        public T GetValue(SSelectionState state)
        {
            switch (state)
            {
                case SSelectionState.Normal: return Normal;
                case SSelectionState.Highlighted: return Highlighted;
                case SSelectionState.Pressed: return Pressed;
                case SSelectionState.Selected: return Selected;
                case SSelectionState.Disabled: return Disabled;
                default: return default(T);
            }
        }
    }
}
