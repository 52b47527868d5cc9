/*
 * Combines many progress sources into one weighted average. Each Handle joins a group through
 * SetGroup, which adds its weight to totalWeight; reporting or resetting a handle only marks the
 * group dirty. Reading Progress recomputes when dirty, so many reports cost a single pass at the
 * next read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace FrameworkNs
{
    public class ProgressGroup : IProgressValue
    {
        /// <summary>
        /// Starts at 1 because a group with no handles counts as complete.
        /// </summary>
        float progress = 1;
        float totalWeight;
        List<Handle> handles = new List<Handle>();
        bool isDirty;

        public float Progress
        {
            get
            {
                if (isDirty)
                {
                    CalcProgress();
                }
                return progress;
            }
        }
        void AddHandle(Handle handle)
        {
            float weight = handle.Weight;
            totalWeight += weight;
            handles.Add(handle);
            SetDirty();
        }
        void RemoveHandle(Handle handle)
        {
            if (handles.Remove(handle))
            {
                totalWeight -= handle.Weight;
                SetDirty();
            }
        }

        public void ResetProgress()
        {
            for (int i = 0; i < handles.Count; i++)
            {
                handles[i].Reset();
            }
            CalcProgress();
        }
        /// <summary>
        /// Forces every handle to 1 and recomputes at once, so Progress then reads 1.
        /// </summary>
        public void SetFullProgress()
        {
            for (int i = 0; i < handles.Count; i++)
            {
                handles[i].ReportProgress(1);
            }
            CalcProgress();
        }
        void CalcProgress()
        {
            isDirty = false;
            // With no handles totalWeight is zero, so returning here also avoids dividing by it.
            if (handles.Count <= 0)
            {
                progress = 1;
                return;
            }
            progress = 0;
            for (int i = 0; i < handles.Count; i++)
            {
                Handle handle = handles[i];
                // Weights 1 and 3 at progress 1 and 0 give 1*0.25 + 0*0.75 = 0.25; handle values
                // are not clamped, so neither is the result.
                float weight = handle.Weight / totalWeight;
                progress += handle.Progress * weight;
            }
        }
        void SetDirty()
        {
            isDirty = true;
        }
        public class Handle : IProgressValue
        {
            float progress;
            string info;
            float weight;
            ProgressGroup progressGroup;
            public string Info => info;
            public float Weight => weight;
            public float Progress => progress;
            /// <summary>
            /// Builds a handle outside any group; SetGroup can attach it later.
            /// </summary>
            public Handle(string info = "", float progress = 0)
            {
                this.info = info;
                this.progress = progress;
            }
            public Handle(ProgressGroup progressGroup, int weight = 1, string info = "", float progress = 0)
            {
                this.info = info;
                this.progress = progress;
                SetGroup(progressGroup, weight);
            }

            public void SetGroup(ProgressGroup progressGroup, float weight = 1)
            {
                // Leaves the previous group first, subtracting the old weight, so moving a handle
                // keeps both totals right; passing null just detaches it.
                this.progressGroup?.RemoveHandle(this);
                // Weights below 1 become 1, so each share is positive and totalWeight is never
                // zero while handles exist.
                weight = Math.Max(weight, 1);
                this.progressGroup = progressGroup;
                this.weight = weight;
                progressGroup?.AddHandle(this);
            }
            public void ReportProgress(float progress)
            {
                this.progress = progress;
                progressGroup?.SetDirty();
            }
            public void Reset()
            {
                progress = 0;
                progressGroup?.SetDirty();
            }
        }
    }
}
