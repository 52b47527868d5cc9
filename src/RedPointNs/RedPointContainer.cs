/*
 * Maps dot-separated paths to a tree of pooled holder nodes. A flat map from full path to node
 * gives direct lookup, and a separate cache holds multi-path groups. Adding a point or a listener
 * creates any missing nodes along the path, while count, presence and collection queries return
 * false or 0 for unknown paths without creating anything. Each successful change fires the changed
 * node's event and then each ancestor's up to the root, so a listener on a prefix hears about
 * changes below it. With RemoveEmptyHolder set, a node left fully empty after a removal is
 * recycled, along with ancestors that become empty in turn.
 */
using System;
using System.Collections.Generic;
using FrameworkNs.PoolNs;
using FrameworkNs.UtilitiesNs;

/* 可通过如　a.b.c.d.e 的路径定位到自定义红点容器 
 * 支持自定义红点类型
 * 支持红点监听
 * 可使用对象池，减少GC
 */
namespace FrameworkNs.RedPointNs
{
    public partial class RedPointContainer
    {
        /// <summary>
        /// When on, pruning happens only in the RemoveRedPoint and Clear methods, and only at the
        /// node they changed and its ancestors.
        /// </summary>
        private bool removeEmptyHolder;
        public bool RemoveEmptyHolder
        {
            set => this.removeEmptyHolder = value;
            get => this.removeEmptyHolder;
        }
        
        private ObjectPool<RedPointHolder> redPointHolderPool = new ObjectPool<RedPointHolder>(() => new RedPointHolder());
        private ObjectPool<RedPointHolderGroup> redPointHolderGroupPool = new ObjectPool<RedPointHolderGroup>(() => new RedPointHolderGroup());
        
        /// <summary>
        /// The unnamed root with a null full path. It is never put in the flat map or pruned, and
        /// every path's first segment hangs off it.
        /// </summary>
        private RedPointHolder rootHolder = new RedPointHolder();

        /// <summary>
        /// Maps each full path, such as "a.b", to its node. It holds every node except the root,
        /// and an entry must be removed whenever its node is recycled.
        /// </summary>
        private Dictionary<string, RedPointHolder> redPointHolders = new Dictionary<string, RedPointHolder>();
        /// <summary>
        /// Keys compare with the list object's own Equals, which for arrays and List&lt;string&gt;
        /// is identity. A later lookup therefore finds the group only when given the same list
        /// instance.
        /// </summary>
        private Dictionary<IReadOnlyList<string>, RedPointHolderGroup> redPointHolderGroups = new Dictionary<IReadOnlyList<string>, RedPointHolderGroup>();

        /// <summary>
        /// Walks the path segment by segment from the root. For each missing segment it takes a
        /// pooled node, links it to its parent and registers it in the flat map. For "a.b.c" on an
        /// empty tree it creates a, a.b and a.b.c and returns the a.b.c node.
        /// </summary>
        private RedPointHolder AddHolder(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return null;
            
            var currentHolder = this.rootHolder;
            
            foreach (string name in new StringUtility.SplitEnumerable(fullName, '.', true))
            {
                RedPointHolder redPointHolder;
                if (!currentHolder.Childs.TryGetValue(name, out redPointHolder))
                {
                    redPointHolder = this.redPointHolderPool.TakeOne();
                    // Init must run before the node enters either map, because its Name and
                    // FullName are the keys.
                    redPointHolder.Init(name, currentHolder);
                    currentHolder.Childs.Add(redPointHolder.Name, redPointHolder);
                    this.redPointHolders[redPointHolder.FullName] = redPointHolder;
                }

                currentHolder = redPointHolder;
            }

            return currentHolder;
        }

        /// <summary>
        /// Recycles the node and its whole subtree, detaches it from its parent, and then lets
        /// empty ancestors be pruned. The name is captured before the subtree is recycled.
        /// </summary>
        private void RemoveHolder(RedPointHolder redPointHolder)
        {
            string name = redPointHolder.Name;
            this.RecursionRemoveHolder(redPointHolder, true);

            if (redPointHolder.Parent == null)
                return;
            
            redPointHolder.Parent.Childs.Remove(name);
            this.BubbleRemoveHolder(redPointHolder.Parent);
        }

        /// <summary>
        /// Works post-order: each child's subtree is recycled and dropped from the flat map before
        /// this node's child map is cleared. With recycleSelf false, the node keeps its place and
        /// only loses its children.
        /// </summary>
        private void RecursionRemoveHolder(RedPointHolder redPointHolder, bool recycleSelf)
        {
            foreach (var (_, child) in redPointHolder.Childs)
            {
                this.RecursionRemoveHolder(child, true);
            }
            
            redPointHolder.Childs.Clear();
            if(recycleSelf)
            {
                this.redPointHolders.Remove(redPointHolder.FullName);
                this.redPointHolderPool.Recycle(redPointHolder);
            }
        }

        /// <summary>
        /// Climbs while nodes are empty and stops at the root or at the first node that still has
        /// points, listeners or children. One removal can therefore free a chain such as a.b, then
        /// a, when nothing else hangs off them.
        /// </summary>
        private void BubbleRemoveHolder(RedPointHolder redPointHolder)
        {
            if(redPointHolder.Parent == null || !redPointHolder.IsEmptyRecursion)
                return;
            
            string name = redPointHolder.Name;
            
            if(redPointHolder.Childs.Count > 0)
                this.RecursionRemoveHolder(redPointHolder, false);
            
            this.redPointHolders.Remove(redPointHolder.FullName);
            this.redPointHolderPool.Recycle(redPointHolder);

            if (redPointHolder.Parent == null)
                return;
            
            redPointHolder.Parent.Childs.Remove(name);
            this.BubbleRemoveHolder(redPointHolder.Parent);
        }

        /// <summary>
        /// Raises the event on the node and then on each ancestor, including the root; for a.b.c
        /// the order is c, b, a, root. It is a do-while loop, so the given node always fires.
        /// </summary>
        private void BubbleInvokePointChanged(RedPointHolder redPointHolder)
        {
            do
            {
                redPointHolder.InvokePointChanged();
                redPointHolder = redPointHolder.Parent;
            } while (redPointHolder != null);
        }
        
        /* 添加红点状态监听 */
        public IRedPointHolder AddListener(string fullName, OnPointChanged onPointChanged)
        {
            // Creates the path if needed, so a listener can be attached before any point exists. A
            // subscribed node is not empty, so it is not pruned while the listener stays.
            if (string.IsNullOrEmpty(fullName))
                return null;
            
            RedPointHolder redPointHolder;
            if (!this.redPointHolders.TryGetValue(fullName, out redPointHolder))
                redPointHolder = this.AddHolder(fullName);

            redPointHolder.OnPointChanged += onPointChanged;

            return redPointHolder;
        }

        /* 移除红点状态监听 */
        public void RemoveListener(string fullName, OnPointChanged onPointChanged)
        {
            // Only unsubscribes. It never prunes the node, even with RemoveEmptyHolder set, and it
            // ignores unknown paths.
            if (string.IsNullOrEmpty(fullName))
                return;

            if (this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                redPointHolder.OnPointChanged -= onPointChanged;
        }

        /* 添加红点状态监听 监听多个路径的红点变动 */
        public IRedPointHolder AddListener(IReadOnlyList<string> fullNames, OnPointChanged onPointChanged)
        {
            // A cached group is reused only for the same list instance. Otherwise a new group is
            // built from the non-empty paths, missing nodes are created, and the group is cached
            // under that list. If every entry is null or empty, no group is taken and null is
            // returned. The listener is attached last, so Register wires all members.
            if (fullNames == null)
                return null;
            
            if (this.redPointHolderGroups.TryGetValue(fullNames, out var group))
            {
                group.OnPointChanged += onPointChanged;
                return group;
            }

            for (int i = 0; i < fullNames.Count; i++)
            {
                string fullName = fullNames[i];
                if (string.IsNullOrEmpty(fullName))
                    continue;
                
                // Taken only once a usable path appears, so a list with none takes nothing from
                // the pool.
                group ??= this.redPointHolderGroupPool.TakeOne();

                RedPointHolder redPointHolder;
                if (!this.redPointHolders.TryGetValue(fullName, out redPointHolder))
                    redPointHolder = this.AddHolder(fullName);
                
                group.RedPointHolders.Add(redPointHolder);
            }

            if (group == null)
                return null;

            this.redPointHolderGroups[fullNames] = group;
            group.OnPointChanged += onPointChanged;
            return group;
        }

        /* 移除红点状态监听 */
        public void RemoveListener(IReadOnlyList<string> fullNames, OnPointChanged onPointChanged)
        {
            // When the group has no listeners left, it is removed from the cache and recycled. A
            // later AddListener with the same list then builds a fresh group.
            if (fullNames == null)
                return;

            if (!this.redPointHolderGroups.TryGetValue(fullNames, out var group))
                return;

            group.OnPointChanged -= onPointChanged;

            if (group.CanRemove)
            {
                this.redPointHolderGroups.Remove(fullNames);
                this.redPointHolderGroupPool.Recycle(group);
            }
        }

        /// <summary>
        /// An unknown path yields 0 instead of creating nodes. typeId 0 counts points of every type
        /// in the subtree.
        /// </summary>
        public int GetRedPointCount(string fullName, int typeId)
        {
            if (string.IsNullOrEmpty(fullName))
                return 0;

            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                return 0;
            
            return redPointHolder.GetRedPointCount(typeId);
        }

        public int GetRedPointCount<T>(string fullName) where T : IRedPoint
        {
            if (string.IsNullOrEmpty(fullName))
                return 0;

            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                return 0;

            return redPointHolder.GetRedPointCount<T>();
        }

        public bool GetRedPoints<T>(string fullName, int typeId, ICollection<T> collection) where T : IRedPoint
        {
            if (string.IsNullOrEmpty(fullName))
                return false;

            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                return false;
            
            return redPointHolder.GetRedPoints(collection, typeId);
        }

        public bool GetRedPoints<T>(string fullName, ICollection<T> collection) where T : IRedPoint
        {
            if (string.IsNullOrEmpty(fullName))
                return false;

            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                return false;
            
            return redPointHolder.GetRedPoints(collection, 0);
        }

        /// <summary>
        /// The path is created even when count is not positive or createInstance is null; in that
        /// case nothing is added and no event fires. Otherwise the factory runs count times and
        /// events fire once at the end: count 3 at "a.b" adds three points, then raises b, a and
        /// the root once each.
        /// </summary>
        public IRedPointHolder AddRedPoint<T>(string fullName, int count, Func<T> createInstance) where T : IRedPoint
        {
            if (string.IsNullOrEmpty(fullName))
                return null;
            
            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                redPointHolder = this.AddHolder(fullName);

            if (count <= 0)
                return redPointHolder;
            
            if (createInstance == null)
                return redPointHolder;
            
            bool result = false;
            
            for (int i = 0; i < count; i++)
            {
                T redPoint = createInstance();
                result |= redPointHolder.AddPoint(redPoint);
            }

            if (!result)
                return redPointHolder;
            
            this.BubbleInvokePointChanged(redPointHolder);

            return redPointHolder;
        }

        /// <summary>
        /// Unlike the query methods, this creates the path when it is missing.
        /// </summary>
        public IRedPointHolder GetRedPointHolder(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return null;
            
            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                redPointHolder = this.AddHolder(fullName);
            
            return redPointHolder;
        }

        /// <summary>
        /// Builds a new pooled group on every call from the non-empty paths and creates missing
        /// nodes. The group is not cached, so the list-based RemoveListener will neither find nor
        /// recycle it. Returns null when no path is usable.
        /// </summary>
        public IRedPointHolder GetRedPointHolder(IList<string> fullNames)
        {
            if (fullNames == null)
                return null;

            RedPointHolderGroup group = null;
            for (int i = 0; i < fullNames.Count; i++)
            {
                string fullName = fullNames[i];
                if (string.IsNullOrEmpty(fullName))
                    continue;
                
                group ??= this.redPointHolderGroupPool.TakeOne();

                RedPointHolder redPointHolder;
                if (!this.redPointHolders.TryGetValue(fullName, out redPointHolder))
                    redPointHolder = this.AddHolder(fullName);
                
                group.RedPointHolders.Add(redPointHolder);
            }

            return group;
        }

        public bool HasRedPoint(string fullName, int typeId = 0)
        {
            if (string.IsNullOrEmpty(fullName))
                return false;

            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                return false;

            return redPointHolder.GetHasRedPoint(typeId);
        }

        public bool HasRedPoint(string fullName, IRedPoint redPoint)
        {
            if (string.IsNullOrEmpty(fullName))
                return false;

            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                return false;

            return redPointHolder.GetHasRedPoint(redPoint);
        }

        public bool HasRedPoint<T>(string fullName, int typeId = 0) where T : IRedPoint
        {
            if (string.IsNullOrEmpty(fullName))
                return false;

            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                return false;

            return redPointHolder.GetHasRedPoint<T>(typeId);
        }

        /// <summary>
        /// AddPoint always succeeds, so the node and all of its ancestors are notified on every
        /// call, including for a repeated instance.
        /// </summary>
        public IRedPointHolder AddRedPoint(string fullName, IRedPoint redPoint)
        {
            if (string.IsNullOrEmpty(fullName))
                return null;
            
            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                redPointHolder = this.AddHolder(fullName);

            if (!redPointHolder.AddPoint(redPoint))
                return redPointHolder;
            
            this.BubbleInvokePointChanged(redPointHolder);

            return redPointHolder;
        }

        /// <summary>
        /// Notifications run before pruning, while the node is still linked to its ancestors,
        /// because BubbleInvokePointChanged walks Parent links.
        /// </summary>
        public bool RemoveRedPoint(string fullName, IRedPoint redPoint)
        {
            if (string.IsNullOrEmpty(fullName))
                return false;
            
            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                return false;

            if (!redPointHolder.RemovePoint(redPoint))
                return false;
            
            this.BubbleInvokePointChanged(redPointHolder);
            if(this.removeEmptyHolder && redPointHolder.IsEmptyRecursion)
                this.RemoveHolder(redPointHolder);
            
            return true;
        }

        /// <summary>
        /// Removes up to count points of type T from this node's own list only, newest first.
        /// Points in descendants stay.
        /// </summary>
        public bool RemoveRedPoint<T>(string fullName, int count, Action<T> onRemove) where T : IRedPoint
        {
            if (count <= 0)
                return false;
            
            if (string.IsNullOrEmpty(fullName))
                return false;
            
            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                return false;

            if (!redPointHolder.RemoveRedPoint<T>(count, onRemove))
                return false;
            
            this.BubbleInvokePointChanged(redPointHolder);
            if(this.removeEmptyHolder && redPointHolder.IsEmptyRecursion)
                this.RemoveHolder(redPointHolder);
            
            return true;
        }

        /// <summary>
        /// Changed descendants are notified during the clear, and then this node and its ancestors.
        /// Child nodes remain, so a node that has children is not pruned here.
        /// </summary>
        public bool ClearAllRedPoint(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return false;
            
            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                return false;

            if (!redPointHolder.ClearAllRedPoint())
                return false;
            
            this.BubbleInvokePointChanged(redPointHolder);
            if(this.removeEmptyHolder && redPointHolder.IsEmptyRecursion)
                this.RemoveHolder(redPointHolder);
            
            return true;
        }

        /// <summary>
        /// Removes every point of type T from this node's own list only. Points in descendants
        /// stay.
        /// </summary>
        public bool ClearRedPoint<T>(string fullName, Action<T> onRemove) where T : IRedPoint
        {
            if (string.IsNullOrEmpty(fullName))
                return false;
            
            if (!this.redPointHolders.TryGetValue(fullName, out var redPointHolder))
                return false;

            if (!redPointHolder.ClearRedPoint(onRemove))
                return false;
            
            this.BubbleInvokePointChanged(redPointHolder);
            if(this.removeEmptyHolder && redPointHolder.IsEmptyRecursion)
                this.RemoveHolder(redPointHolder);
            
            return true;
        }
    }
}
