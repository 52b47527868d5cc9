/*
 * A state transition that gives every Graphic under the component the material configured for the
 * current state in an SStateValue. When a state has no material, each graphic falls back to its
 * own cached original. OnInit records each child Graphic with its material at that moment, and
 * OnInstantClearState restores those recorded materials.
 */
using System.Collections.Generic;
using FrameworkNs.Common;
using UnityEngine;
using UnityEngine.UI;

namespace FrameworkNs.UINs
{
    [System.Serializable]
    public class ReplaceMaterialTransition : StateTransition
    {
        private struct GraphicCache
        {
            public Graphic Graphic;
            public Material DefaultMaterial;
        }
        [SerializeField]
        private SStateValue<Material> materials;
        [ReadOnly]
        private List<GraphicCache> graphics = new();

        
        protected override void OnInit()
        {
            // Init runs on each OnEnable of the owning SComponent, and clearing keeps the cache
            // from gaining duplicate entries.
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
                if (item.Graphic)
                {
                    item.Graphic.material = item.DefaultMaterial;
                }
            }
        }

        protected override void OnDoStateTransition(SSelectionState state, bool instant)
        {
            // With no SStateValue assigned, or nothing cached yet, graphics keep whatever material
            // they have.
            if (materials == null) return;
            if (this.graphics.Count <= 0) return;

            Material material = materials.GetValue(state);
            // A null entry means "use the original". For example, with only Pressed set, pressing
            // applies that material and returning to Normal restores each graphic's own one.
            bool resetToDefault = material == null;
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
