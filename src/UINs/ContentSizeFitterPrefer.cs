using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FrameworkNs.UINs
{
    /// <summary>
    /// Resizes a RectTransform to fit the size of its content.
    /// </summary>
    ///
    /// <remarks>
    /// The ContentSizeFitter functions by reading the minimum and preferred sizes of attached components, such as a LayoutElement or external ILayoutElement. It cannot ignore these components or force a minimum/preferred size of its own to be used. ContentSizeFitter simply fits itself to the LayoutElements length.
    /// </remarks>
    [AddComponentMenu("Layout/Content Size Fitter Prefer", 241)]
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitterPrefer : UIBehaviour, ILayoutSelfController
    {
        /// <summary>
        /// Determines the behavior for fitting a size.
        /// </summary>
        ///
        /// <remarks>
        /// Phương pháp xác định hành vi khớp kích thước.
        /// </remarks>
        public enum FitMode
        {
            /// <summary>
            /// Don't perform any resizing.
            ///
            /// <remarks>
            /// Đừng thực hiện bất kỳ thay đổi kích thước nào.
            /// </remarks>
            /// </summary>
            Unconstrained,

            /// <summary>
            /// Resize to the minimum size of the content.
            ///
            /// <remarks>
            /// Thay đổi kích thước thành kích thước tối thiểu của nội dung.
            /// </remarks>
            /// </summary>
            MinSize,

            /// <summary>
            /// Resize to the preferred size of the content.
            ///
            /// <remarks>
            /// Thay đổi kích thước thành kích thước mong muốn của nội dung.
            /// </remarks>
            /// </summary>
            PreferredSize,


            /// <summary>
            /// Resize to the preferred size of the content but clamp within range
            ///
            /// <remarks>
            /// Thay đổi kích thước thành kích thước mong muốn của nội dung nhưng range trong khoảng cho phép
            /// </remarks>
            /// </summary>
            ClampSize,
        }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;

        /// <summary>
        /// The fit mode to use to determine the width.
        /// </summary>
        public FitMode horizontalFit { get { return m_HorizontalFit; } set { if (m_HorizontalFit != value) { m_HorizontalFit = value; SetDirty(); } } }

        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        /// <summary>
        /// The fit mode to use to determine the height.
        /// </summary>
        public FitMode verticalFit { get { return m_VerticalFit; } set { if (m_VerticalFit != value) { m_VerticalFit = value; SetDirty(); } } }

        [System.NonSerialized] private RectTransform m_Rect;
        private RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null)
                    m_Rect = GetComponent<RectTransform>();
                return m_Rect;
            }
        }

        private DrivenRectTransformTracker m_Tracker;

        protected ContentSizeFitterPrefer()
        {}

        [SerializeField] protected Vector2 m_HorizontalRange = new Vector2(24, 100);
        [SerializeField] protected Vector2 m_VerticalRange = new Vector2(24, 100);

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        /// <summary>
        /// Clearing the tracker first releases the driven sizeDelta. The rebuild mark then lets the
        /// surrounding layout recalculate without this fitter.
        /// </summary>
        protected override void OnDisable()
        {
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        /// <summary>
        /// A size change from outside, such as anchors or a parent, re-queues the fit so the driven
        /// size is applied again.
        /// </summary>
        protected override void OnRectTransformDimensionsChange()
        {
            SetDirty();
        }

        /// <summary>
        /// Computes and drives the size of one axis (0 horizontal, 1 vertical) from the content's
        /// layout values, according to that axis's FitMode.
        /// </summary>
        private void HandleSelfFittingAlongAxis(int axis)
        {
            FitMode fitting = (axis == 0 ? horizontalFit : verticalFit);
            if (fitting == FitMode.Unconstrained)
            {
                // Keep a reference to the tracked transform, but don't control its properties:
                m_Tracker.Add(this, rectTransform, DrivenTransformProperties.None);
                return;
            }

            // Driving sizeDelta on this axis locks it in the inspector. This call also fills
            // m_Rect, so the cases below can read m_Rect directly.
            m_Tracker.Add(this, rectTransform, (axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY));

            // Set size to min or preferred size
            switch (fitting)
            {
                case FitMode.MinSize:
                    rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutUtility.GetMinSize(m_Rect, axis));
                    break;
                case FitMode.PreferredSize:
                    rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutUtility.GetPreferredSize(m_Rect, axis));
                    break;
                // ClampSize uses the preferred size, bounded by the axis range.
                case FitMode.ClampSize:
                    rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, ClampSize(m_Rect, (RectTransform.Axis)axis));
                    break;
            }
        }

        /// <summary>
        /// Clamps the preferred size into the serialized range, where x is the lower bound and y
        /// the upper. With the default (24, 100), a preferred width of 150 gives 100 and a width of
        /// 10 gives 24.
        /// </summary>
        private float ClampSize(RectTransform rect, RectTransform.Axis axis)
        {
            float result;
            switch (axis)
            {
                case RectTransform.Axis.Horizontal:
                    result = Mathf.Clamp(LayoutUtility.GetPreferredWidth(rect), m_HorizontalRange.x, m_HorizontalRange.y);
                    break;
                case RectTransform.Axis.Vertical:
                    result = Mathf.Clamp(LayoutUtility.GetPreferredHeight(rect), m_VerticalRange.x, m_VerticalRange.y);
                    break;
                // Axis has only Horizontal and Vertical, and the caller passes 0 or 1, so this
                // branch is not reached from HandleSelfFittingAlongAxis.
                default:
                    result = 0;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Calculate and apply the horizontal component of the size to the RectTransform
        /// </summary>
        public virtual void SetLayoutHorizontal()
        {
            // The layout system calls the horizontal pass before the vertical one, so clearing
            // here resets the tracker once per rebuild. Both axes are then re-added, and
            // SetLayoutVertical must not clear again.
            m_Tracker.Clear();
            HandleSelfFittingAlongAxis(0);
        }

        /// <summary>
        /// Calculate and apply the vertical component of the size to the RectTransform
        /// </summary>
        public virtual void SetLayoutVertical()
        {
            HandleSelfFittingAlongAxis(1);
        }

        /// <summary>
        /// Inactive components are skipped. OnEnable calls this again, so changes made while
        /// disabled still apply once the component is enabled.
        /// </summary>
        protected void SetDirty()
        {
            if (!IsActive())
                return;

            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    }
}
