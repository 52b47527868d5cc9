// Stand-in of Unity's object model: Object (destroyed-aware identity, Instantiate, Destroy, Find), GameObject,
// Component, Transform (a translate + scale hierarchy), Behaviour and MonoBehaviour, and the messages Unity
// sends by name (Awake, OnEnable, Start, OnDisable, OnDestroy, OnTransformChildrenChanged, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        DontSave = 52,
    }

    public class Object
    {
        // Every object made and not destroyed yet, in creation order.
        internal static readonly List<Object> s_Live = new List<Object>();
        private static int s_NextInstanceId;

        private int m_InstanceId;
        private string m_Name = "";
        private HideFlags m_HideFlags;
        internal bool m_Destroyed;
        internal bool m_Destroying;
        internal bool m_DestroyQueued;

        public Object()
        {
            m_InstanceId = ++s_NextInstanceId;
            s_Live.Add(this);
        }

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        public HideFlags hideFlags
        {
            get => m_HideFlags;
            set => m_HideFlags = value;
        }

        internal virtual bool IsAlive => !m_Destroyed;

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value;
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        public override bool Equals(object other)
        {
            if (other is Object otherObject)
            {
                return CompareBaseObjects(this, otherObject);
            }
            return other == null && !IsAlive;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        private static bool CompareBaseObjects(Object x, Object y)
        {
            bool xNull = x is null;
            bool yNull = y is null;
            if (xNull && yNull)
            {
                return true;
            }
            if (yNull)
            {
                return !x.IsAlive;
            }
            if (xNull)
            {
                return !y.IsAlive;
            }
            return ReferenceEquals(x, y);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            return (T)Lifecycle.Clone(original, parent, worldPositionStays);
        }

        public static void Destroy(Object obj)
        {
            Lifecycle.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored and the object is always destroyed. Unity refuses
            // to destroy an asset unless this argument is true.
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // There are no scenes to unload: the mark has no further effect.
            var go = target is Component component ? component.gameObject : target as GameObject;
            if (go != null)
            {
                go.m_DontDestroyOnLoad = true;
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var obj in s_Live)
            {
                if (!type.IsInstanceOfType(obj) || !obj.IsAlive || (obj.m_HideFlags & HideFlags.DontSave) != 0)
                {
                    continue;
                }
                if (obj is GameObject go && go.activeInHierarchy)
                {
                    return go;
                }
                if (obj is Component component && component.m_GameObject.activeInHierarchy)
                {
                    return component;
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        internal Object CloneShallow()
        {
            var clone = (Object)MemberwiseClone();
            clone.m_InstanceId = ++s_NextInstanceId;
            clone.m_Destroyed = false;
            clone.m_Destroying = false;
            clone.m_DestroyQueued = false;
            s_Live.Add(clone);
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = (Transform)Lifecycle.CreateComponent(typeof(Transform), this);
            m_Components.Add(m_Transform);
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                {
                    return false;
                }
                for (var t = m_Transform; !(t is null); t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed GameObject is left as it is with no error. Unity throws a
            // MissingReferenceException when SetActive is called on a destroyed GameObject.
            if (!IsAlive || m_ActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive == isActive)
            {
                return;
            }
            if (isActive)
            {
                Lifecycle.ActivateTree(this);
            }
            else
            {
                Lifecycle.DeactivateTree(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Lifecycle.AddComponent(this, typeof(T));
        }

        public bool TryGetComponent<T>(out T component)
        {
            return Lifecycle.TryGetComponent(this, out component);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; !(t is null); t = t.m_Parent)
            {
                if (t.m_GameObject.activeInHierarchy && Lifecycle.TryGetComponent(t.m_GameObject, out T found))
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public Component()
        {
            // s_Attaching is set only while Lifecycle.CreateComponent runs, so a component made
            // with new outside it has no GameObject. IsAlive is then false and it compares equal
            // to null. Unity likewise treats it as null but also logs a warning when a
            // MonoBehaviour is made with new.
            m_GameObject = Lifecycle.s_Attaching;
        }

        internal override bool IsAlive => !m_Destroyed && !(m_GameObject is null);

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.m_Transform;

        internal override string GetName()
        {
            return m_GameObject?.name;
        }

        internal override void SetName(string value)
        {
            if (!(m_GameObject is null))
            {
                m_GameObject.name = value;
            }
        }

        public T GetComponent<T>()
        {
            Lifecycle.TryGetComponent(m_GameObject, out T found);
            return found;
        }

        public bool TryGetComponent<T>(out T component)
        {
            return Lifecycle.TryGetComponent(m_GameObject, out component);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Lifecycle.CollectInChildren(m_GameObject, found);
            return found.ToArray();
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public int childCount => m_Children.Count;

        public Vector3 localPosition
        {
            get => GetLocalPosition();
            set => SetLocalPosition(value);
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 position
        {
            get => m_Parent is null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Matrix4x4 localToWorldMatrix => new Matrix4x4(position, LossyScale);

        internal Vector3 LossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.LossyScale, m_LocalScale);

        public Transform GetChild(int index)
        {
            // An index out of range throws ArgumentOutOfRangeException here. Unity throws a
            // UnityException with the same message.
            if (index < 0 || index >= m_Children.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            }
            return m_Children[index];
        }

        /// <summary>
        /// Only this transform's scale and position are applied, then each parent's in turn, with
        /// no rotation as Unity's would apply. For example, local point (1,0,0) with scale 2 and
        /// position (3,0,0) and no parent gives (3,0,0) + (2,0,0) = (5,0,0). InverseTransformPoint
        /// below likewise skips rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 position)
        {
            var inParent = localPosition + Vector3.Scale(m_LocalScale, position);
            return m_Parent is null ? inParent : m_Parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var inParent = m_Parent is null ? position : m_Parent.InverseTransformPoint(position);
            return Vector3.Divide(inParent - localPosition, m_LocalScale);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Lifecycle.SetParent(this, parent, worldPositionStays);
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return m_LocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            m_LocalPosition = value;
        }
    }

    /// <summary>
    /// The body is empty, so this Behaviour has no enabled or isActiveAndEnabled as Unity's has. A
    /// MonoBehaviour's enabled state lives only in m_Enabled, which activation and deactivation
    /// set.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state: Awake has run; OnEnable has run (and OnDisable not since); Start is queued / has run.
        internal bool m_Awoken;
        internal bool m_Enabled;
        internal bool m_StartQueued;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!IsAlive || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, this))
            {
                PlayerLoop.StopCoroutine(routine);
            }
        }
    }

    // The engine side of the object model: creation, activation, messages, parenting, cloning and destruction.
    internal static class Lifecycle
    {
        [ThreadStatic] internal static GameObject s_Attaching;
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Type[] s_BoolArgument = { typeof(bool) };

        // ---- messages ----

        private static MethodInfo FindMessage(Type type, string name, Type[] arguments)
        {
            if (s_Messages.TryGetValue((type, name), out var method))
            {
                return method;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; !(t is null) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                method = t.GetMethod(name, flags, null, arguments, null);
                if (method != null && !method.IsGenericMethodDefinition)
                {
                    break;
                }
                method = null;
            }
            s_Messages[(type, name)] = method;
            return method;
        }

        internal static void Send(MonoBehaviour behaviour, string name)
        {
            Invoke(behaviour, name, FindMessage(behaviour.GetType(), name, Type.EmptyTypes), null);
        }

        internal static void Send(MonoBehaviour behaviour, string name, bool argument)
        {
            Invoke(behaviour, name, FindMessage(behaviour.GetType(), name, s_BoolArgument), new object[] { argument });
        }

        private static void Invoke(MonoBehaviour behaviour, string name, MethodInfo method, object[] arguments)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                var result = method.Invoke(behaviour, arguments);
                if (result is IEnumerator routine && name == "Start" && behaviour.IsAlive && behaviour.m_GameObject.activeInHierarchy)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // Sends a message to the enabled MonoBehaviours of one GameObject.
        internal static void SendToEnabled(GameObject go, string name)
        {
            foreach (var component in go.m_Components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.m_Enabled && behaviour.IsAlive)
                {
                    Send(behaviour, name);
                }
            }
        }

        internal static bool IsActiveAndEnabled(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                return behaviour.m_Enabled && behaviour.IsAlive;
            }
            return component.IsAlive && component.m_GameObject.activeInHierarchy;
        }

        // ---- components ----

        internal static Component CreateComponent(Type type, GameObject go)
        {
            var previous = s_Attaching;
            s_Attaching = go;
            try
            {
                var component = (Component)Activator.CreateInstance(type, true);
                component.m_GameObject = go;
                return component;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally
            {
                s_Attaching = previous;
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!go.IsAlive)
            {
                Debug.LogError($"Cannot add component '{type.Name}' to a destroyed GameObject.");
                return null;
            }
            if (type == typeof(RectTransform))
            {
                return EnsureRectTransform(go);
            }
            if (type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError($"Cannot add component of type '{type.Name}' to GameObject '{go.name}'.");
                return null;
            }
            if (typeof(UIBehaviour).IsAssignableFrom(type))
            {
                EnsureRectTransform(go);
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var required = require.m_Type0;
                if (required == typeof(RectTransform))
                {
                    EnsureRectTransform(go);
                }
                else if (required != null && !required.IsAbstract && !HasComponent(go, required))
                {
                    AddComponent(go, required);
                }
            }
            var component = CreateComponent(type, go);
            go.m_Components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                UnitySerialization.FillSerializedDefaults(behaviour);
                if (go.activeInHierarchy)
                {
                    ActivateBehaviour(behaviour);
                }
            }
            return component;
        }

        private static bool HasComponent(GameObject go, Type type)
        {
            foreach (var component in go.m_Components)
            {
                if (type.IsInstanceOfType(component) && component.IsAlive)
                {
                    return true;
                }
            }
            return false;
        }

        internal static bool TryGetComponent<T>(GameObject go, out T found)
        {
            if (!(go is null))
            {
                foreach (var component in go.m_Components)
                {
                    if (component is T match && component.IsAlive)
                    {
                        found = match;
                        return true;
                    }
                }
            }
            found = default;
            return false;
        }

        internal static void CollectInChildren<T>(GameObject go, List<T> found)
        {
            if (go is null || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var component in go.m_Components)
            {
                if (component is T match && component.IsAlive)
                {
                    found.Add(match);
                }
            }
            foreach (var child in go.m_Transform.m_Children)
            {
                CollectInChildren(child.m_GameObject, found);
            }
        }

        // The first UI component turns a GameObject's Transform into a RectTransform, keeping its place.
        internal static RectTransform EnsureRectTransform(GameObject go)
        {
            if (go.m_Transform is RectTransform existing)
            {
                return existing;
            }
            var old = go.m_Transform;
            var rect = (RectTransform)CreateComponent(typeof(RectTransform), go);
            rect.m_Parent = old.m_Parent;
            if (!(old.m_Parent is null))
            {
                var siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            foreach (var child in old.m_Children)
            {
                child.m_Parent = rect;
            }
            rect.m_Children.AddRange(old.m_Children);
            old.m_Children.Clear();
            rect.m_LocalScale = old.m_LocalScale;
            rect.localPosition = old.m_LocalPosition;
            go.m_Components[go.m_Components.IndexOf(old)] = rect;
            go.m_Transform = rect;
            MarkDestroyed(old);
            return rect;
        }

        // ---- activation ----

        internal static void ActivateBehaviour(MonoBehaviour behaviour)
        {
            if (!behaviour.m_Awoken)
            {
                behaviour.m_Awoken = true;
                Send(behaviour, "Awake");
                if (!behaviour.IsAlive || behaviour.m_Destroying || !behaviour.m_GameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (!behaviour.m_Enabled)
            {
                behaviour.m_Enabled = true;
                Send(behaviour, "OnEnable");
                if (behaviour.m_Enabled && !behaviour.m_Started && behaviour.IsAlive)
                {
                    PlayerLoop.QueueStart(behaviour);
                }
            }
        }

        internal static void DeactivateBehaviour(MonoBehaviour behaviour)
        {
            if (behaviour.m_Enabled)
            {
                behaviour.m_Enabled = false;
                Send(behaviour, "OnDisable");
            }
            PlayerLoop.StopCoroutines(behaviour);
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (var component in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (component is MonoBehaviour behaviour && behaviour.IsAlive)
                {
                    ActivateBehaviour(behaviour);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (child.IsAlive && child.m_GameObject.m_ActiveSelf)
                {
                    ActivateTree(child.m_GameObject);
                }
            }
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (var component in go.m_Components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.IsAlive)
                {
                    DeactivateBehaviour(behaviour);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                if (child.IsAlive)
                {
                    DeactivateTree(child.m_GameObject);
                }
            }
        }

        // ---- hierarchy ----

        internal static void SetParent(Transform transform, Transform parent, bool worldPositionStays)
        {
            if (!transform.IsAlive)
            {
                return;
            }
            if (!(parent is null) && !parent.IsAlive)
            {
                parent = null;
            }
            if (ReferenceEquals(transform.m_Parent, parent))
            {
                return;
            }
            for (var p = parent; !(p is null); p = p.m_Parent)
            {
                if (ReferenceEquals(p, transform))
                {
                    Debug.LogError($"Cannot make '{transform.name}' a child of itself or of one of its children.");
                    return;
                }
            }
            var go = transform.m_GameObject;
            bool wasActive = go.activeInHierarchy;
            var worldPosition = transform.position;
            var worldScale = transform.LossyScale;
            var sizes = RectTransform.CaptureSizes(transform);
            var oldParent = transform.m_Parent;
            oldParent?.m_Children.Remove(transform);
            transform.m_Parent = parent;
            parent?.m_Children.Add(transform);
            if (worldPositionStays)
            {
                transform.m_LocalScale = parent is null ? worldScale : Vector3.Divide(worldScale, parent.LossyScale);
                transform.position = worldPosition;
            }
            if (!(oldParent is null) && oldParent.IsAlive && !oldParent.m_GameObject.m_Destroying)
            {
                SendToEnabled(oldParent.m_GameObject, "OnTransformChildrenChanged");
            }
            if (!(parent is null))
            {
                SendToEnabled(parent.m_GameObject, "OnTransformChildrenChanged");
            }
            if (transform.IsAlive)
            {
                bool isActive = go.activeInHierarchy;
                if (wasActive != isActive)
                {
                    if (isActive)
                    {
                        ActivateTree(go);
                    }
                    else
                    {
                        DeactivateTree(go);
                    }
                }
            }
            RectTransform.NotifySizes(sizes);
        }

        // ---- cloning ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source is null)
            {
                // A memberwise copy copies every field, serialized or not, and the copy shares
                // reference-typed fields with the original. Unity's Instantiate of such an object
                // copies only its serialized data.
                var copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            root.m_ActiveSelf = false;
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    UnitySerialization.CopySerializedFields(pair.Key, pair.Value, map);
                }
            }
            foreach (var pair in map)
            {
                if (pair.Value is MonoBehaviour behaviour)
                {
                    UnitySerialization.FillSerializedDefaults(behaviour);
                }
            }
            if (worldPositionStays)
            {
                root.m_Transform.m_LocalScale = source.m_Transform.LossyScale;
                root.m_Transform.localPosition = source.m_Transform.position;
            }
            if (!(parent is null))
            {
                SetParent(root.m_Transform, parent, worldPositionStays);
            }
            root.m_ActiveSelf = source.m_ActiveSelf;
            if (root.activeInHierarchy)
            {
                ActivateTree(root);
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.hideFlags = source.hideFlags;
            map[source] = clone;
            var sourceTransform = source.m_Transform;
            var cloneTransform = sourceTransform is RectTransform ? EnsureRectTransform(clone) : clone.m_Transform;
            cloneTransform.m_LocalPosition = sourceTransform.m_LocalPosition;
            cloneTransform.m_LocalScale = sourceTransform.m_LocalScale;
            if (sourceTransform is RectTransform sourceRect)
            {
                ((RectTransform)cloneTransform).CopyFrom(sourceRect);
            }
            map[sourceTransform] = cloneTransform;
            foreach (var component in source.m_Components)
            {
                if (component is Transform || !component.IsAlive)
                {
                    continue;
                }
                var copy = CreateComponent(component.GetType(), clone);
                clone.m_Components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in sourceTransform.m_Children)
            {
                var childClone = CloneTree(child.m_GameObject, map);
                childClone.m_Transform.m_Parent = cloneTransform;
                cloneTransform.m_Children.Add(childClone.m_Transform);
            }
            return clone;
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj)
        {
            if (obj is null || !obj.IsAlive || obj.m_DestroyQueued || obj.m_Destroying)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            obj.m_DestroyQueued = true;
            s_DestroyQueue.Add(obj);
        }

        internal static void ProcessDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                var pending = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var obj in pending)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed || obj.m_Destroying)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform transform:
                    if (transform.IsAlive)
                    {
                        Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    }
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    MarkDestroyed(obj);
                    break;
            }
        }

        private static void DestroyComponent(Component component)
        {
            component.m_Destroying = true;
            if (component is MonoBehaviour behaviour && behaviour.IsAlive)
            {
                DeactivateBehaviour(behaviour);
                if (behaviour.m_Awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
                PlayerLoop.StopCoroutines(behaviour);
            }
            component.m_GameObject?.m_Components.Remove(component);
            MarkDestroyed(component);
        }

        private static void DestroyGameObject(GameObject go)
        {
            MarkDestroying(go);
            DeactivateTree(go);
            SendDestroy(go);
            var parent = go.m_Transform.m_Parent;
            parent?.m_Children.Remove(go.m_Transform);
            go.m_Transform.m_Parent = null;
            MarkTreeDestroyed(go);
            if (!(parent is null) && parent.IsAlive && !parent.m_GameObject.m_Destroying)
            {
                SendToEnabled(parent.m_GameObject, "OnTransformChildrenChanged");
            }
        }

        private static void MarkDestroying(GameObject go)
        {
            go.m_Destroying = true;
            foreach (var component in go.m_Components)
            {
                component.m_Destroying = true;
            }
            foreach (var child in go.m_Transform.m_Children)
            {
                MarkDestroying(child.m_GameObject);
            }
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (var component in go.m_Components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.m_Awoken && !behaviour.m_Destroyed)
                {
                    Send(behaviour, "OnDestroy");
                    PlayerLoop.StopCoroutines(behaviour);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                SendDestroy(child.m_GameObject);
            }
        }

        private static void MarkTreeDestroyed(GameObject go)
        {
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                MarkTreeDestroyed(child.m_GameObject);
            }
            foreach (var component in go.m_Components)
            {
                MarkDestroyed(component);
            }
            MarkDestroyed(go);
        }

        private static void MarkDestroyed(Object obj)
        {
            obj.m_Destroyed = true;
            obj.m_Destroying = false;
            Object.s_Live.Remove(obj);
        }

        // Destroys every live object and forgets pending destroys (PlayerLoop.Reset). Objects made by the
        // OnDisable / OnDestroy messages of this pass are destroyed too.
        internal static void DestroyAll()
        {
            for (int pass = 0; pass < 8 && Object.s_Live.Count > 0; pass++)
            {
                s_DestroyQueue.Clear();
                foreach (var obj in Object.s_Live.ToArray())
                {
                    if (obj is GameObject go && go.m_Transform.m_Parent is null)
                    {
                        DestroyNow(go);
                    }
                }
                foreach (var obj in Object.s_Live.ToArray())
                {
                    if (obj is Component component && !(component.m_GameObject is null) && !component.m_GameObject.m_Destroyed)
                    {
                        DestroyNow(component.m_GameObject);
                    }
                    else if (!(obj is GameObject))
                    {
                        MarkDestroyed(obj);
                    }
                }
            }
            foreach (var obj in Object.s_Live.ToArray())
            {
                MarkDestroyed(obj);
            }
            s_DestroyQueue.Clear();
        }
    }
}
