// Stand-in of Unity's UI (uGUI 1.0) and TextMeshPro as the framework uses them: RectTransform (anchors, pivot,
// anchoredPosition, sizeDelta and a rect computed from the parent as Unity does), UIBehaviour, the layout pass
// (LayoutRebuilder / CanvasUpdateRegistry / LayoutGroup / LayoutUtility), Graphic, Image, Text, TMP_Text,
// Selectable, ScrollRect and the event-system interfaces. Nothing is drawn and no input arrives; a text's
// preferred size is 10 units per character of its longest line by 20 units per line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition;
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set
            {
                var sizes = CaptureSizes(this);
                m_AnchorMin = value;
                NotifySizes(sizes);
            }
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set
            {
                var sizes = CaptureSizes(this);
                m_AnchorMax = value;
                NotifySizes(sizes);
            }
        }

        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set => m_AnchoredPosition = value;
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set
            {
                var sizes = CaptureSizes(this);
                m_SizeDelta = value;
                NotifySizes(sizes);
            }
        }

        /// <summary>
        /// The pivot is internal and read-only here, while Unity's pivot is public and settable. It
        /// starts at the centre and is only ever copied from another rect, so every rect here keeps
        /// a pivot of (0.5, 0.5).
        /// </summary>
        internal Vector2 Pivot => m_Pivot;

        public Rect rect
        {
            get
            {
                var size = SizeIn(ParentSize());
                return new Rect(new Vector2(-m_Pivot.x * size.x, -m_Pivot.y * size.y), size);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var delta = m_SizeDelta;
            delta[i] = size - ParentSize()[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = delta;
        }

        private Vector2 ParentSize()
        {
            return m_Parent is RectTransform parentRect ? parentRect.rect.size : Vector2.zero;
        }

        private Vector2 SizeIn(Vector2 parentSize)
        {
            return Vector2.Scale(parentSize, Vector2.Sub(m_AnchorMax, m_AnchorMin)) + m_SizeDelta;
        }

        // Where anchoredPosition is measured from, in the parent's space (Unity's anchor reference point).
        private Vector2 AnchorReference()
        {
            if (!(m_Parent is RectTransform parentRect))
            {
                return Vector2.zero;
            }
            var parent = parentRect.rect;
            return parent.position + Vector2.Scale(parent.size, Vector2.Lerp(m_AnchorMin, m_AnchorMax, m_Pivot));
        }

        internal override Vector3 GetLocalPosition()
        {
            var reference = AnchorReference();
            return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            var reference = AnchorReference();
            m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
            m_LocalPosition = new Vector3(0f, 0f, value.z);
        }

        internal void CopyFrom(RectTransform source)
        {
            m_AnchorMin = source.m_AnchorMin;
            m_AnchorMax = source.m_AnchorMax;
            m_AnchoredPosition = source.m_AnchoredPosition;
            m_SizeDelta = source.m_SizeDelta;
            m_Pivot = source.m_Pivot;
        }

        // The rect sizes of a subtree before a change, to send OnRectTransformDimensionsChange where they moved.
        internal static List<KeyValuePair<RectTransform, Vector2>> CaptureSizes(Transform root)
        {
            List<KeyValuePair<RectTransform, Vector2>> sizes = null;
            Capture(root, ref sizes);
            return sizes;
        }

        private static void Capture(Transform transform, ref List<KeyValuePair<RectTransform, Vector2>> sizes)
        {
            if (transform is RectTransform rectTransform)
            {
                sizes = sizes ?? new List<KeyValuePair<RectTransform, Vector2>>();
                sizes.Add(new KeyValuePair<RectTransform, Vector2>(rectTransform, rectTransform.rect.size));
            }
            foreach (var child in transform.m_Children)
            {
                Capture(child, ref sizes);
            }
        }

        internal static void NotifySizes(List<KeyValuePair<RectTransform, Vector2>> sizes)
        {
            if (sizes == null)
            {
                return;
            }
            foreach (var pair in sizes)
            {
                if (pair.Key.IsAlive && !Vector2.Same(pair.Key.rect.size, pair.Value))
                {
                    Lifecycle.SendToEnabled(pair.Key.m_GameObject, "OnRectTransformDimensionsChange");
                }
            }
        }
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        AnchoredPosition = 6,
        Anchors = 3840,
        SizeDeltaX = 4096,
        SizeDeltaY = 8192,
    }

    // Unity records driven properties for the editor only; at run time it does nothing.
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        protected virtual void OnDidApplyAnimationProperties()
        {
        }

        public virtual bool IsActive()
        {
            return Lifecycle.IsActiveAndEnabled(this);
        }
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            /// <summary>
            /// Only Left is defined here, while Unity's InputButton also has Right and Middle.
            /// </summary>
            Left = 0,
        }

        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();

        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    // Unity's ILayoutElement (not bound by the framework, so internal here): the sizes LayoutUtility reads.
    internal interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();

        void CalculateLayoutInputVertical();

        float minWidth { get; }

        float preferredWidth { get; }

        float flexibleWidth { get; }

        float minHeight { get; }

        float preferredHeight { get; }

        float flexibleHeight { get; }

        int layoutPriority { get; }
    }

    // The canvas update that Unity runs before rendering: the queued layout rebuilds, then the graphic rebuilds.
    public class CanvasUpdateRegistry
    {
        private static bool s_PerformingLayoutUpdate;
        private static readonly List<Graphic> s_GraphicRebuildQueue = new List<Graphic>();

        private CanvasUpdateRegistry()
        {
        }

        public static bool IsRebuildingLayout()
        {
            return s_PerformingLayoutUpdate;
        }

        internal static void RegisterGraphicForRebuild(Graphic graphic)
        {
            if (!s_GraphicRebuildQueue.Contains(graphic))
            {
                s_GraphicRebuildQueue.Add(graphic);
            }
        }

        internal static void PerformUpdate()
        {
            s_PerformingLayoutUpdate = true;
            try
            {
                LayoutRebuilder.RebuildQueued();
            }
            finally
            {
                s_PerformingLayoutUpdate = false;
            }
            var graphics = s_GraphicRebuildQueue.ToArray();
            s_GraphicRebuildQueue.Clear();
            foreach (var graphic in graphics)
            {
                if (graphic.IsAlive)
                {
                    graphic.Rebuild();
                }
            }
        }

        internal static void Clear()
        {
            s_PerformingLayoutUpdate = false;
            s_GraphicRebuildQueue.Clear();
            LayoutRebuilder.Clear();
        }
    }

    public class LayoutRebuilder
    {
        private static readonly List<RectTransform> s_Queue = new List<RectTransform>();

        private LayoutRebuilder()
        {
        }

        // Queues the layout root of the rect: the topmost parent chain of active layout groups above it.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null || rect.gameObject == null)
            {
                return;
            }
            var layoutRoot = rect;
            var parent = layoutRoot.parent as RectTransform;
            while (parent != null && HasActive<LayoutGroup>(parent))
            {
                layoutRoot = parent;
                parent = parent.parent as RectTransform;
            }
            if (layoutRoot == rect && !HasActive<ILayoutController>(layoutRoot))
            {
                return;
            }
            if (!s_Queue.Contains(layoutRoot))
            {
                s_Queue.Add(layoutRoot);
            }
        }

        private static bool HasActive<T>(RectTransform rect)
        {
            foreach (var component in rect.m_GameObject.m_Components)
            {
                if (component is T && component is Behaviour && Lifecycle.IsActiveAndEnabled(component))
                {
                    return true;
                }
            }
            return false;
        }

        private static List<Component> Active<T>(RectTransform rect)
        {
            var found = new List<Component>();
            foreach (var component in rect.m_GameObject.m_Components)
            {
                if (component is T && (!(component is Behaviour) || Lifecycle.IsActiveAndEnabled(component)))
                {
                    found.Add(component);
                }
            }
            return found;
        }

        internal static void RebuildQueued()
        {
            var sorted = s_Queue.OrderBy(Depth).ToList();
            s_Queue.Clear();
            s_Queue.AddRange(sorted);
            for (int i = 0; i < s_Queue.Count; i++)
            {
                var root = s_Queue[i];
                if (root == null)
                {
                    continue;
                }
                try
                {
                    Rebuild(root);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            s_Queue.Clear();
        }

        internal static void Clear()
        {
            s_Queue.Clear();
        }

        private static int Depth(Transform transform)
        {
            int depth = 0;
            for (var t = transform.m_Parent; !(t is null); t = t.m_Parent)
            {
                depth++;
            }
            return depth;
        }

        private static void Rebuild(RectTransform root)
        {
            Calculate(root, element => element.CalculateLayoutInputHorizontal());
            Control(root, controller => controller.SetLayoutHorizontal());
            Calculate(root, element => element.CalculateLayoutInputVertical());
            Control(root, controller => controller.SetLayoutVertical());
        }

        // Children before parents, below rects that hold layout elements or a layout group.
        private static void Calculate(RectTransform rect, Action<ILayoutElement> action)
        {
            if (rect == null)
            {
                return;
            }
            var elements = Active<ILayoutElement>(rect);
            if (elements.Count == 0 && !Active<LayoutGroup>(rect).Any())
            {
                return;
            }
            foreach (var child in rect.m_Children.ToArray())
            {
                Calculate(child as RectTransform, action);
            }
            foreach (var element in elements)
            {
                if (element.IsAlive)
                {
                    action((ILayoutElement)element);
                }
            }
        }

        // Parents before children, self controllers first, below rects that hold layout controllers.
        private static void Control(RectTransform rect, Action<ILayoutController> action)
        {
            if (rect == null)
            {
                return;
            }
            var controllers = Active<ILayoutController>(rect);
            if (controllers.Count == 0)
            {
                return;
            }
            foreach (var controller in controllers)
            {
                if (controller is ILayoutSelfController && controller.IsAlive)
                {
                    action((ILayoutController)controller);
                }
            }
            foreach (var controller in controllers)
            {
                if (!(controller is ILayoutSelfController) && controller.IsAlive)
                {
                    action((ILayoutController)controller);
                }
            }
            foreach (var child in rect.m_Children.ToArray())
            {
                Control(child as RectTransform, action);
            }
        }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetProperty(rect, e => e.minWidth, 0f) : GetProperty(rect, e => e.minHeight, 0f);
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        }

        public static float GetPreferredWidth(RectTransform rect)
        {
            return Mathf.Max(GetProperty(rect, e => e.minWidth, 0f), GetProperty(rect, e => e.preferredWidth, 0f));
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            return Mathf.Max(GetProperty(rect, e => e.minHeight, 0f), GetProperty(rect, e => e.preferredHeight, 0f));
        }

        // Unity's rule: the highest layoutPriority wins; among equals the largest non-negative value.
        private static float GetProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null)
            {
                return 0f;
            }
            float result = defaultValue;
            int maxPriority = int.MinValue;
            foreach (var component in rect.m_GameObject.m_Components)
            {
                if (!(component is ILayoutElement element) || !component.IsAlive
                    || (component is Behaviour && !Lifecycle.IsActiveAndEnabled(component)))
                {
                    continue;
                }
                int priority = element.layoutPriority;
                if (priority < maxPriority)
                {
                    continue;
                }
                float value = property(element);
                if (value < 0f)
                {
                    continue;
                }
                if (priority > maxPriority)
                {
                    result = value;
                    maxPriority = priority;
                }
                else if (value > result)
                {
                    result = value;
                }
            }
            return result;
        }

        internal static Vector2 MeasureText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return Vector2.zero;
            }
            // A null or empty text measures zero, and each line's trailing carriage return is
            // dropped. So "ab\r\ncde" measures 3 × 10 = 30 wide by 2 × 20 = 40 high, with no font,
            // size or wrapping taken into account, unlike Unity's text generator.
            var lines = text.Split('\n');
            return new Vector2(lines.Max(line => line.TrimEnd('\r').Length) * 10f, lines.Length * 20f);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutController
    {
        [SerializeField] private RectOffset m_Padding = new RectOffset();
        protected DrivenRectTransformTracker m_Tracker;
        private Vector2 m_TotalMinSize = Vector2.zero;
        private Vector2 m_TotalPreferredSize = Vector2.zero;
        private Vector2 m_TotalFlexibleSize = Vector2.zero;
        [NonSerialized] private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();

        public RectOffset padding
        {
            get => m_Padding;
            set => SetProperty(ref m_Padding, value);
        }

        protected RectTransform rectTransform => transform as RectTransform;

        protected List<RectTransform> rectChildren => m_RectChildren;

        float ILayoutElement.minWidth => m_TotalMinSize.x;

        float ILayoutElement.preferredWidth => m_TotalPreferredSize.x;

        float ILayoutElement.flexibleWidth => m_TotalFlexibleSize.x;

        float ILayoutElement.minHeight => m_TotalMinSize.y;

        float ILayoutElement.preferredHeight => m_TotalPreferredSize.y;

        float ILayoutElement.flexibleHeight => m_TotalFlexibleSize.y;

        int ILayoutElement.layoutPriority => 0;

        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            var self = rectTransform;
            for (int i = 0; i < self.childCount; i++)
            {
                // Every RectTransform child that is active in the hierarchy is gathered here.
                // Unity's LayoutGroup also skips children whose ILayoutIgnorer asks to be ignored
                // by layout.
                if (self.GetChild(i) is RectTransform child && child.gameObject.activeInHierarchy)
                {
                    m_RectChildren.Add(child);
                }
            }
            m_Tracker.Clear();
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        // The child alignment is Unity's default, upper left.
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float availableSpace = rectTransform.rect.size[axis];
            float surplusSpace = availableSpace - requiredSpace;
            const float alignmentOnAxis = 0f;
            return (axis == 0 ? padding.Left : padding.Top) + surplusSpace * alignmentOnAxis;
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            if (rect == null)
            {
                return;
            }
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | (DrivenTransformProperties)(axis == 0 ? 2 : 4));
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            var anchoredPosition = rect.anchoredPosition;
            anchoredPosition[axis] = axis == 0
                ? pos + rect.sizeDelta[axis] * rect.Pivot[axis]
                : -pos - rect.sizeDelta[axis] * (1f - rect.Pivot[axis]);
            rect.anchoredPosition = anchoredPosition;
        }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = totalPreferred;
            m_TotalFlexibleSize[axis] = totalFlexible;
        }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
            {
                return;
            }
            currentValue = newValue;
            SetDirty();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            var parentRect = transform.parent as RectTransform;
            if (parentRect == null || !parentRect.TryGetComponent(out LayoutGroup _))
            {
                SetDirty();
            }
        }

        private void OnTransformChildrenChanged()
        {
            SetDirty();
        }

        private void SetDirty()
        {
            if (!IsActive())
            {
                return;
            }
            if (!CanvasUpdateRegistry.IsRebuildingLayout())
            {
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            }
            else
            {
                StartCoroutine(DelayedSetDirty(rectTransform));
            }
        }

        private static IEnumerator DelayedSetDirty(RectTransform rectTransform)
        {
            yield return null;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultGraphicMaterial;

        [SerializeField] private Material m_Material;
#pragma warning disable CS0414 // read by reflection (the framework's UIUtility.IsVertsDirty / IsMaterialDirty)
        private bool m_VertsDirty;
        private bool m_MaterialDirty;
#pragma warning restore CS0414

        internal static Material DefaultGraphicMaterial
        {
            get
            {
                if (s_DefaultGraphicMaterial == null)
                {
                    s_DefaultGraphicMaterial = new Material();
                    s_DefaultGraphicMaterial.name = "Default UI Material";
                }
                return s_DefaultGraphicMaterial;
            }
        }

        public virtual Material material
        {
            get => m_Material != null ? m_Material : DefaultGraphicMaterial;
            set
            {
                if (m_Material == value)
                {
                    return;
                }
                m_Material = value;
                SetMaterialDirty();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            SetVerticesDirty();
            if (!CanvasUpdateRegistry.IsRebuildingLayout())
            {
                SetLayoutDirty();
            }
        }

        internal void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        internal void SetLayoutDirty()
        {
            if (IsActive())
            {
                LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
            }
        }

        internal void SetVerticesDirty()
        {
            if (IsActive())
            {
                m_VertsDirty = true;
                CanvasUpdateRegistry.RegisterGraphicForRebuild(this);
            }
        }

        internal void SetMaterialDirty()
        {
            if (IsActive())
            {
                m_MaterialDirty = true;
                CanvasUpdateRegistry.RegisterGraphicForRebuild(this);
            }
        }

        // Unity regenerates the mesh and material here; nothing is drawn, so only the dirty marks are cleared.
        internal void Rebuild()
        {
            m_VertsDirty = false;
            m_MaterialDirty = false;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }
                m_Sprite = value;
                SetAllDirty();
            }
        }

        void ILayoutElement.CalculateLayoutInputHorizontal()
        {
        }

        void ILayoutElement.CalculateLayoutInputVertical()
        {
        }

        float ILayoutElement.minWidth => 0f;

        /// <summary>
        /// The preferred width and height stay 0 here even when a sprite is set. Unity's Image
        /// reports the sprite's size divided by its pixels per unit, and gives 0 only when there is
        /// no sprite.
        /// </summary>
        float ILayoutElement.preferredWidth => 0f;

        float ILayoutElement.flexibleWidth => -1f;

        float ILayoutElement.minHeight => 0f;

        float ILayoutElement.preferredHeight => 0f;

        float ILayoutElement.flexibleHeight => -1f;

        int ILayoutElement.layoutPriority => 0;
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value)
                {
                    return;
                }
                m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        void ILayoutElement.CalculateLayoutInputHorizontal()
        {
        }

        void ILayoutElement.CalculateLayoutInputVertical()
        {
        }

        float ILayoutElement.minWidth => 0f;

        float ILayoutElement.preferredWidth => LayoutUtility.MeasureText(m_Text).x;

        float ILayoutElement.flexibleWidth => -1f;

        float ILayoutElement.minHeight => 0f;

        float ILayoutElement.preferredHeight => LayoutUtility.MeasureText(m_Text).y;

        float ILayoutElement.flexibleHeight => -1f;

        int ILayoutElement.layoutPriority => 0;
    }

    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] private float m_FadeDuration;

        internal static ColorBlock defaultColorBlock => new ColorBlock { m_FadeDuration = 0.1f };

        public float fadeDuration
        {
            get => m_FadeDuration;
            set => m_FadeDuration = value;
        }
    }

    // Keeps Unity's selection state; the transition itself draws nothing.
    public class Selectable : UIBehaviour
    {
        protected enum SelectionState
        {
            Normal = 0,
            Highlighted = 1,
            Pressed = 2,
            Selected = 3,
            Disabled = 4,
        }

        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private bool m_Interactable = true;
        private bool m_EnableCalled;
        private bool m_IsPointerInside;
        private bool m_IsPointerDown;
        private bool m_HasSelection;

        protected Selectable()
        {
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set => m_Colors = value;
        }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                DoStateTransition(currentSelectionState, false);
            }
        }

        protected SelectionState currentSelectionState
        {
            // No pointer or selection event reaches this stub, and the pointer-inside,
            // pointer-down and selection flags are only ever set to false. So the state here is
            // always Normal or Disabled, unlike Unity, where Highlighted, Pressed and Selected
            // also occur.
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }
                if (m_IsPointerDown)
                {
                    return SelectionState.Pressed;
                }
                if (m_HasSelection)
                {
                    return SelectionState.Selected;
                }
                if (m_IsPointerInside)
                {
                    return SelectionState.Highlighted;
                }
                return SelectionState.Normal;
            }
        }

        public virtual bool IsInteractable()
        {
            // Only this component's own flag counts here. Unity's IsInteractable also returns
            // false when a parent CanvasGroup blocks interaction.
            return m_Interactable;
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnEnable()
        {
            if (m_EnableCalled)
            {
                return;
            }
            base.OnEnable();
            m_IsPointerDown = false;
            DoStateTransition(currentSelectionState, true);
            m_EnableCalled = true;
        }

        protected override void OnDisable()
        {
            if (!m_EnableCalled)
            {
                return;
            }
            InstantClearState();
            base.OnDisable();
            m_EnableCalled = false;
        }

        protected virtual void InstantClearState()
        {
            m_IsPointerInside = false;
            m_IsPointerDown = false;
            m_HasSelection = false;
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }
    }

    public class Scrollbar : Selectable
    {
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        /// <summary>
        /// Both scrollbar setters here only store the reference. Unity's setters also hook the
        /// scrollbar's value-changed event to the scroll position, so here a scrollbar and the
        /// content never drive each other.
        /// </summary>
        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set => m_HorizontalScrollbar = value;
        }

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set => m_VerticalScrollbar = value;
        }

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        // The view's rect and the content's rect in the view's space, the content grown to the view's size
        // when smaller (Unity's ScrollRect.UpdateBounds / AdjustBounds).
        private void GetBounds(out Vector2 viewMin, out Vector2 viewSize, out Vector2 contentMin, out Vector2 contentSize)
        {
            var viewRect = ViewRect.rect;
            viewMin = viewRect.min;
            viewSize = viewRect.size;
            contentMin = Vector2.zero;
            contentSize = Vector2.zero;
            if (m_Content == null)
            {
                return;
            }
            var rect = m_Content.rect;
            Vector2 a = ViewRect.InverseTransformPoint(m_Content.TransformPoint(rect.min));
            Vector2 b = ViewRect.InverseTransformPoint(m_Content.TransformPoint(rect.max));
            for (int axis = 0; axis < 2; axis++)
            {
                float min = Mathf.Min(a[axis], b[axis]);
                float size = Mathf.Abs(b[axis] - a[axis]);
                float excess = viewSize[axis] - size;
                if (excess > 0f)
                {
                    float center = min + size * 0.5f - excess * (m_Content.Pivot[axis] - 0.5f);
                    size = viewSize[axis];
                    min = center - size * 0.5f;
                }
                contentMin[axis] = min;
                contentSize[axis] = size;
            }
        }

        private float GetNormalizedPosition(int axis)
        {
            GetBounds(out var viewMin, out var viewSize, out var contentMin, out var contentSize);
            if (contentSize[axis] <= viewSize[axis] || Mathf.Abs(contentSize[axis] - viewSize[axis]) < 1e-5f)
            {
                return viewMin[axis] > contentMin[axis] ? 1f : 0f;
            }
            return (viewMin[axis] - contentMin[axis]) / (contentSize[axis] - viewSize[axis]);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            // The rects are used here as they stand. Unity first forces any pending canvas layout
            // update before computing the bounds, so a layout change queued earlier in the frame
            // is not applied before the new position is worked out.
            if (m_Content == null)
            {
                return;
            }
            GetBounds(out var viewMin, out var viewSize, out var contentMin, out var contentSize);
            float hiddenLength = contentSize[axis] - viewSize[axis];
            float contentBoundsMinPosition = viewMin[axis] - value * hiddenLength;
            Vector2 localPosition = m_Content.localPosition;
            float newPosition = localPosition[axis] + contentBoundsMinPosition - contentMin[axis];
            if (Mathf.Abs(localPosition[axis] - newPosition) > 0.01f)
            {
                localPosition[axis] = newPosition;
                m_Content.localPosition = new Vector3(localPosition.x, localPosition.y, m_Content.localPosition.z);
            }
        }
    }
}

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private string m_text = "";

        public virtual string text
        {
            get => m_text;
            set
            {
                if (m_text == value)
                {
                    return;
                }
                m_text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        void ILayoutElement.CalculateLayoutInputHorizontal()
        {
        }

        void ILayoutElement.CalculateLayoutInputVertical()
        {
        }

        float ILayoutElement.minWidth => 0f;

        float ILayoutElement.preferredWidth => LayoutUtility.MeasureText(m_text).x;

        float ILayoutElement.flexibleWidth => -1f;

        float ILayoutElement.minHeight => 0f;

        float ILayoutElement.preferredHeight => LayoutUtility.MeasureText(m_text).y;

        float ILayoutElement.flexibleHeight => -1f;

        int ILayoutElement.layoutPriority => 0;
    }
}
