using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FrameworkNs.UINs
{
    /// <summary>
    /// Resizes its own rect to the bounding box of its active RectTransform children, then adds
    /// Border.
    /// </summary>
    [AddComponentMenu("UI/ChildSizeLayout", 31)]
    public class ChildSizeLayout : UIBehaviour, ILayoutSelfController
    {
        public Vector2 Border;

        private RectTransform m_Rect;

        /// <summary>
        ///     RectTransform associated with this layout element.
        /// </summary>
        public RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null)
                {
                    m_Rect = GetComponent<RectTransform>();
                }
                return m_Rect;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Deferred by one frame instead of marked now. DelaySetDirty does nothing while the
            // object is inactive in the hierarchy, because StartCoroutine cannot run there.
            DelaySetDirty();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            // Marked directly because SetDirty returns early once the component is no longer
            // active, and the layout still has to be rebuilt without this controller.
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            SetDirty();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            SetDirty();
        }

        private void OnTransformChildrenChanged()
        {
            SetDirty();
        }

        public void SetDirty()
        {
            if (!IsActive())
            {
                return;
            }

            // Unity rejects registering a rebuild during a layout pass, so in that case the
            // request is retried a frame later.
            if (!CanvasUpdateRegistry.IsRebuildingLayout())
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            else
            {
                DelaySetDirty();
            }
        }

        public void DelaySetDirty()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            StartCoroutine(DelayedSetDirty(rectTransform));
        }

        /// <summary>
        /// The rect is captured when the coroutine starts and marked after one frame.
        /// </summary>
        IEnumerator DelayedSetDirty(RectTransform rectTransform)
        {
            yield return null;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        public void SetLayoutHorizontal()
        {
            float width = 0;
            int childCount = transform.childCount;
            if (childCount > 0)
            {
                float left = 0;
                float right = 0;
                bool first = true;
                // 计算所有子节点
                for (int i = 0; i < childCount; i++)
                {
                    Transform childTransform = transform.GetChild(i);
                    // Skips children whose own active flag is off and children that have no
                    // RectTransform.
                    if (childTransform.gameObject.activeSelf && childTransform is RectTransform child)
                    {
                        if (first)
                        {
                            // Edges are measured relative to each child's anchor reference point.
                            // For example, anchoredPosition.x 50 with width 100 and pivot 0.5
                            // spans 0..100.
                            left = child.anchoredPosition.x + child.rect.xMin;
                            right = child.anchoredPosition.x + child.rect.xMax;
                            first = false;
                        }
                        else
                        {
                            left = Mathf.Min(left, child.anchoredPosition.x + child.rect.xMin);
                            right = Mathf.Max(right, child.anchoredPosition.x + child.rect.xMax);
                        }
                    }
                }
                // With children spanning -20..80, the width is 100. If every child is inactive,
                // first stays true and the width is 0.
                width = Mathf.Abs(right - left);
            }
            // Border is added once to the total, not once per side. With no counted children the
            // size is Border.x alone.
            float size = width + Border.x;
            (transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
        }

        public void SetLayoutVertical()
        {
            float height = 0;
            int childCount = transform.childCount;
            if (childCount > 0)
            {
                float bottom = 0;
                float top = 0;
                bool first = true;
                // 计算所有子节点
                for (int i = 0; i < childCount; i++)
                {
                    Transform childTransform = transform.GetChild(i);
                    // Same bounds rule as the horizontal pass, applied to y edges.
                    if (childTransform.gameObject.activeSelf)
                    {
                        if (childTransform is RectTransform child)
                        {
                            if (first)
                            {
                                bottom = child.anchoredPosition.y + child.rect.yMin;
                                top = child.anchoredPosition.y + child.rect.yMax;
                                first = false;
                            }
                            else
                            {
                                bottom = Mathf.Min(bottom, child.anchoredPosition.y + child.rect.yMin);
                                top = Mathf.Max(top, child.anchoredPosition.y + child.rect.yMax);
                            }
                        }
                    }
                }
                height = Mathf.Abs(top - bottom);
            }
            // Border.y is added once to the measured height.
            float size = height + Border.y;
            (transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
        }
    }
}
