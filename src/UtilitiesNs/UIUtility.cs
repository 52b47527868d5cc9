/*
 * Extension helpers for UGUI. They read a Graphic's private dirty flags by reflection, stretch a
 * RectTransform to fill its parent, scroll a ScrollRect just far enough to show a target, and
 * convert a RectTransform's rectangle into world space or another object's space. The Focus
 * overloads narrow any target to a RectTransform and then rely on GetNormalizeValue. That method
 * returns the band of normalized scroll positions in which the target is shown on one axis, and
 * the current position is clamped into that band so the view moves only as far as needed.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace FrameworkNs.UtilitiesNs
{
    public static class UIUtility
    {
        /// <summary>
        /// The FieldInfo lookups are cached on first use and shared by all later calls.
        /// </summary>
        private static FieldInfo vertsDirtyInfo;
        private static FieldInfo materialDirtyInfo;

        public static bool IsDirty(this Graphic graphic)
        {
            return graphic.IsVertsDirty() || graphic.IsMaterialDirty();
        }

        public static bool IsVertsDirty(this Graphic graphic)
        {
            if (vertsDirtyInfo == null)
            {
                vertsDirtyInfo = typeof(Graphic).GetField("m_VertsDirty", BindingFlags.NonPublic | BindingFlags.Instance);
            }
            return (bool)vertsDirtyInfo.GetValue(graphic);
        }

        public static bool IsMaterialDirty(this Graphic graphic)
        {
            if (materialDirtyInfo == null)
            {
                materialDirtyInfo = typeof(Graphic).GetField("m_MaterialDirty", BindingFlags.NonPublic | BindingFlags.Instance);
            }
            return (bool)materialDirtyInfo.GetValue(graphic);
        }

        /// <summary>
        /// Anchors span the whole parent and zero offsets line the edges up with the parent's, so
        /// the rect fills its parent at unit scale.
        /// </summary>
        public static void FullPanel(this RectTransform rectTransform)
        {
            rectTransform.anchorMin = new Vector2(0f, 0f);
            rectTransform.anchorMax = new Vector2(1f, 1f);
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta = Vector2.zero;
            rectTransform.localScale = Vector3.one;
        }

        public static void Focus(this ScrollRect scrollRect, Component target, Vector2 border = default(Vector2))
        {
            if (target == null || scrollRect == null)
            {
                return;
            }
            Focus(scrollRect, target.transform as RectTransform, border);
        }

        /// <summary>
        /// A Transform that is not a RectTransform becomes null here, and the call returns without
        /// scrolling.
        /// </summary>
        public static void Focus(this ScrollRect scrollRect, Transform target, Vector2 border = default(Vector2))
        {
            Focus(scrollRect, target as RectTransform, border);
        }

        public static void Focus(this ScrollRect scrollRect, RectTransform target, Vector2 border = default(Vector2))
        {
            if (!scrollRect.viewport)
            {
                return;
            }
            if (!scrollRect.content)
            {
                return;
            }
            if (!target)
            {
                return;
            }
            // Only axes with an assigned scrollbar are adjusted. The next overload lets the caller
            // pick the axes instead.
            if (scrollRect.horizontalScrollbar)
            {
                var xRange = GetNormalizeValue(scrollRect.viewport, scrollRect.content, target, 0, border.x);
                // Min and Max put the two ends of the band in order, since either may be the
                // larger. A position already inside the band is left unchanged.
                scrollRect.horizontalNormalizedPosition = Mathf.Clamp(scrollRect.horizontalNormalizedPosition, Mathf.Min(xRange.x, xRange.y), Mathf.Max(xRange.x, xRange.y));
            }
            if (scrollRect.verticalScrollbar)
            {
                var yRange = GetNormalizeValue(scrollRect.viewport, scrollRect.content, target, 1, border.y);
                scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition, Mathf.Min(yRange.x, yRange.y), Mathf.Max(yRange.x, yRange.y));
            }
        }

        public static void Focus(this ScrollRect scrollRect, RectTransform target, bool horizontal, bool vertical, Vector2 border = default(Vector2))
        {
            if (!scrollRect.viewport)
            {
                return;
            }
            if (!scrollRect.content)
            {
                return;
            }
            if (!target)
            {
                return;
            }
            if (horizontal)
            {
                var xRange = GetNormalizeValue(scrollRect.viewport, scrollRect.content, target, 0, border.x);
                scrollRect.horizontalNormalizedPosition = Mathf.Clamp(scrollRect.horizontalNormalizedPosition, Mathf.Min(xRange.x, xRange.y), Mathf.Max(xRange.x, xRange.y));
            }
            if (vertical)
            {
                var yRange = GetNormalizeValue(scrollRect.viewport, scrollRect.content, target, 1, border.y);
                scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition, Mathf.Min(yRange.x, yRange.y), Mathf.Max(yRange.x, yRange.y));
            }
        }

        /// <summary>
        /// Returns two normalized scroll positions for one axis. x places the target's leading edge
        /// (left, or top) at the viewport's matching edge. y places its trailing edge at the
        /// opposite viewport edge. Both are clamped to 0..1.
        /// </summary>
        public static Vector2 GetNormalizeValue(RectTransform viewport, RectTransform content, RectTransform target, int axis, float border = 0f)
        {
            if (!viewport || !content || !target)
            {
                return Vector2.zero;
            }
            Vector2 viewportSize = viewport.rect.size;
            Vector2 contentSize = content.rect.size;
            Vector3 targetLocalPosition = target.localPosition;
            // 如果不是content的直接子物体
            if (target.parent != content)
            {
                // Converts through world space so that a deeper descendant is measured in
                // content's own coordinates.
                targetLocalPosition = content.InverseTransformPoint(target.position);
            }
            Rect targetRect = target.rect;
            Vector2 targetSize = targetRect.size;
            // border shortens the usable viewport length, so the trailing-edge position keeps the
            // target that many units farther inside.
            viewportSize[axis] -= border;
            Vector2 relativePos = targetRect.position;
            // rect.position is the corner relative to the pivot. Adding the local position gives
            // the target's bottom-left corner in content space.
            relativePos += new Vector2(targetLocalPosition.x, targetLocalPosition.y);
            // 左/下边都显示，右/上边都显示
            Vector2 fromBothside = Vector2.zero;
            // The scrollable distance along the axis. Offsets divided by it become normalized
            // positions.
            float maxOffset = contentSize[axis] - viewportSize[axis];
            switch (axis)
            {
                case 0:
                    float offsetX = Mathf.Abs(relativePos[axis]);
                    // Example: content 1000 wide, viewport 300, and a target 100 wide whose left
                    // edge is 500 from the origin. maxOffset is 700, x = 500 / 700 ≈ 0.71 and y =
                    // (500 - 200) / 700 ≈ 0.43.
                    fromBothside.x = Mathf.Clamp01(offsetX / maxOffset);
                    offsetX = Mathf.Abs(relativePos[axis]) - (viewportSize[axis] - targetSize[axis]);
                    fromBothside.y = Mathf.Clamp01(offsetX / maxOffset);
                    break;
                case 1:
                    float offsetY = Mathf.Abs(relativePos[axis] + targetSize[axis]);
                    // Vertical normalized position is 1 at the top, hence 1 minus the offset. With
                    // the target's top edge 500 away, the same sizes give x ≈ 0.29 and y ≈ 0.57.
                    fromBothside.x = Mathf.Clamp01(1 - offsetY / maxOffset);
                    offsetY = Mathf.Abs(relativePos[axis] + targetSize[axis]) - (viewportSize[axis] - targetSize[axis]);
                    fromBothside.y = Mathf.Clamp01(1 - offsetY / maxOffset);
                    break;
            }
            return fromBothside;
        }

        /// <summary>
        /// 获取RectTransform的世界坐标系的Rect矩形
        /// </summary>
        /// <param name="rectTransform"></param>
        /// <returns></returns>
        public static Rect GetWorldRect(this RectTransform rectTransform)
        {
            var rect = rectTransform.rect;
            // Only the min and max corners are transformed, giving an axis-aligned rect in world
            // XY.
            var min = rectTransform.TransformPoint(rect.min);
            var max = rectTransform.TransformPoint(rect.max);
            return new Rect(min, max - min);
        }

        /// <summary>
        /// 获取RectTransform在指定物体的坐标系的Rect矩形
        /// </summary>
        /// <param name="rectTransform"></param> target
        /// <param name="transform"></param> 矩形所在物体的父物体
        /// <returns></returns>
        public static Rect GetRectInTransform(this RectTransform rectTransform, Transform transform)
        {
            var rect = rectTransform.rect;
            var min = rectTransform.TransformPoint(rect.min);
            var max = rectTransform.TransformPoint(rect.max);
            var worldRect = new Rect(min, max - min);
            // Converts the world corners into the given transform's local space.
            min = transform.InverseTransformPoint(worldRect.min);
            max = transform.InverseTransformPoint(worldRect.max);
            return new Rect(min, max - min);
        }

        private static Vector3[] worldCorners = new Vector3[4];

        public static Canvas GetCanvas(this RectTransform rt)
        {
            // Searches this object and its parents and returns the nearest Canvas.
            return rt.gameObject.GetComponentInParent<Canvas>();
        }
    }
}
