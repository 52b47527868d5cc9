/*
 * A state transition that gives every Graphic under the component one configured material while
 * Disabled and its own cached material in any other state. OnInit records each child Graphic with
 * the material it has at that moment. OnInstantClearState and all non-Disabled states put those
 * recorded materials back. Init has to run before any transition, because with an empty cache
 * OnDoStateTransition returns without doing anything.
 */
using UnityEngine.UI;

namespace FrameworkNs.UINs
{
    using System.Collections.Generic;
    using FrameworkNs.Common;
    using UnityEngine;

    [System.Serializable]
    public class NonInteractiveMaterialTransition : StateTransition
    {
        private struct GraphicCache
        {
            public Graphic Graphic;
            public Material DefaultMaterial;
        }
        [SerializeField]
        private Material material;
        [ReadOnly]
        private List<GraphicCache> graphics = new();


        protected override void OnInit()
        {
            // SComponent calls Init on every OnEnable, so clearing first stops the cache from
            // growing a duplicate entry per graphic each time.
            this.graphics.Clear();
            Graphic[] graphics = component.GetComponentsInChildren<Graphic>();
            foreach (var item in graphics)
            {
                this.graphics.Add(new GraphicCache()
                {
                    Graphic = item,
                    DefaultMaterial = item.material
                });
            }
        }

        protected override void OnInstantClearState()
        {
            foreach (var item in this.graphics)
            {
                // Unity's object truthiness skips graphics destroyed since they were cached.
                if (item.Graphic)
                {
                    item.Graphic.material = item.DefaultMaterial;
                }
            }
        }

        protected override void OnDoStateTransition(SSelectionState state, bool instant)
        {
            if (this.graphics.Count <= 0) return;

            // Only Disabled applies the configured material; Normal, Highlighted, Pressed and
            // Selected all restore.
            bool resetToDefault = state != SSelectionState.Disabled;
            foreach (var item in this.graphics)
            {
                if (item.Graphic)
                {
                    item.Graphic.material = resetToDefault ? item.DefaultMaterial : material;
                }
            }
        }
    }
}
