/*
 * Keeps one node of a dot-separated path tree of red points. Each node owns a list of IRedPoint
 * entries that is created on first use, a dictionary of child nodes keyed by segment name, and a
 * link to its parent. Presence and count queries start at a node and walk the whole subtree below
 * it, filtering by type id, by runtime type or by one exact instance. AddPoint, RemovePoint and
 * the typed removals change only the node's own list, while ClearAllRedPoint empties the whole
 * subtree. Nodes come from a pool, so Init must run after taking one to set its name, parent and
 * full path.
 */
using System;
using System.Collections.Generic;
using FrameworkNs.PoolNs;
using FrameworkNs.UtilitiesNs;

namespace FrameworkNs.RedPointNs
{
    public partial class RedPointContainer
    {
        private class RedPointHolder : IRedPointHolder, IPoolObject
        {
            private string name;
            private string fullName;
            private RedPointHolder parent;
            /// <summary>
            /// Children are keyed by their single path segment, not by their full path. The
            /// container also keeps every node in a flat map by full path, so both must be kept in
            /// step when nodes are added or removed.
            /// </summary>
            private Dictionary<string, RedPointHolder> childs = new Dictionary<string, RedPointHolder>();

            /// <summary>
            /// Stays null until the first AddPoint, so every reader guards it with ?. or a Count
            /// check. The same instance may appear more than once.
            /// </summary>
            private List<IRedPoint> redPoints;

            public string Name => this.name;

            public RedPointHolder Parent => this.parent;
            public string FullName => this.fullName;

            public Dictionary<string, RedPointHolder> Childs => this.childs;

            public event OnPointChanged OnPointChanged;

            public bool HasRedPoint
            {
                get
                {
                    // The node's own points answer first. Otherwise the search descends and stops
                    // at the first descendant that has any point.
                    if (this.redPoints?.Count > 0)
                        return true;

                    foreach (var child in this.childs)
                    {
                        if (child.Value.HasRedPoint)
                            return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// A typeId of 0 means any type and defers to HasRedPoint. Any other value matches only
            /// points whose TypeId equals it, here or in any descendant.
            /// </summary>
            public bool GetHasRedPoint(int typeId = 0)
            {
                if(typeId == 0)
                    return this.HasRedPoint;

                if (this.redPoints?.Count > 0)
                {
                    foreach (var redPoint in this.redPoints)
                    {
                        if (redPoint.TypeId == typeId)
                            return true;
                    }
                }

                if (this.childs.Count > 0)
                {
                    foreach (var child in this.childs)
                    {
                        if (child.Value.GetHasRedPoint(typeId))
                            return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// == on an interface type compares references, so only that exact instance is found,
            /// not an equal-looking one.
            /// </summary>
            public bool GetHasRedPoint(IRedPoint redPoint)
            {
                if (this.redPoints?.Count > 0)
                {
                    foreach (var p in this.redPoints)
                    {
                        if (p == redPoint)
                            return true;
                    }
                }

                if (this.childs.Count > 0)
                {
                    foreach (var child in this.childs)
                    {
                        if (child.Value.GetHasRedPoint(redPoint))
                            return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Matches by runtime type T first, then by type id unless it is 0. With typeId 0 any T
            /// counts; with typeId 5 only a T whose TypeId is 5 counts.
            /// </summary>
            public bool GetHasRedPoint<T>(int typeId = 0)
            {
                if (this.redPoints?.Count > 0)
                {
                    foreach (var redPoint in this.redPoints)
                    {
                        if (redPoint is T)
                        {
                            if(typeId == 0 || redPoint.TypeId == typeId) 
                                return true;
                        }
                    }
                }

                if (this.childs.Count > 0)
                {
                    foreach (var child in this.childs)
                    {
                        if (child.Value.GetHasRedPoint<T>(typeId))
                            return true;
                    }
                }

                return false;
            }

            public bool SelfHasRedPoint => this.redPoints?.Count > 0;

            /// <summary>
            /// True only when the node has no own points, no subscribers and no children. A node
            /// with a listener therefore counts as occupied, and the container will not prune it.
            /// </summary>
            public bool IsEmpty => !(this.redPoints?.Count > 0) && (this.OnPointChanged == null) && (this.childs.Count <= 0);

            /// <summary>
            /// The container's pruning test: it is true only for a node that holds no points, has
            /// no listener and has no child nodes at all.
            /// </summary>
            public bool IsEmptyRecursion
            {
                get
                {
                    if (!this.IsEmpty)
                        return false;

                    foreach (var child in this.childs)
                    {
                        if (!child.Value.IsEmptyRecursion)
                            return false;
                    }

                    return true;
                }
            }

            /// <summary>
            /// The pool factory and the container's root use this form. Such a node has no name,
            /// parent or full path until Init runs.
            /// </summary>
            public RedPointHolder()
            {
                
            }

            public RedPointHolder(string name, RedPointHolder parent)
            {
                this.Init(name, parent);
            }

            /// <summary>
            /// The root has no parent, so its full path is null. A child of the root sees that null
            /// and uses its bare name, and deeper nodes join with dots, so root → a → b gives "a"
            /// and then "a.b".
            /// </summary>
            private string GetFullName()
            {
                if (this.parent == null)
                    return null;

                var pathName = this.parent.FullName;
                return string.IsNullOrEmpty(pathName) ? this.name : $"{pathName}.{this.name}";
            }

            /// <summary>
            /// The parent's full path must already be set, because this node's full path is built
            /// from it. The container's flat lookup map is keyed by the resulting value.
            /// </summary>
            public void Init(string name, RedPointHolder parent)
            {
                this.name = name;
                this.parent = parent;
                
                this.fullName = this.GetFullName();
            }

            /// <summary>
            /// Adds the own point count to every descendant's total. For example, 2 here, 1 in
            /// child a and 3 in a's child gives 6.
            /// </summary>
            public int GetRedPointCount()
            {
                var result = this.redPoints?.Count ?? 0;

                if (this.childs.Count <= 0)
                    return result;

                foreach (var child in this.childs)
                {
                    result += child.Value.GetRedPointCount();
                }
                
                return result;
            }

            /// <summary>
            /// Type id 0 falls back to the untyped total. So 0 can never select only the points
            /// whose TypeId is literally 0.
            /// </summary>
            public int GetRedPointCount(int typeId)
            {
                if (typeId == 0)
                    return this.GetRedPointCount();

                int result = 0;

                if (this.redPoints?.Count > 0)
                {
                    foreach (var redPoint in this.redPoints)
                    {
                        if (redPoint.TypeId == typeId)
                            result++;
                    }
                }

                if (this.childs.Count <= 0)
                    return result;

                foreach (var child in this.childs)
                {
                    result += child.Value.GetRedPointCount(typeId);
                }

                return result;
            }

            /// <summary>
            /// Counts by runtime type only and ignores type ids.
            /// </summary>
            public int GetRedPointCount<T>() where T : IRedPoint
            {
                int result = 0;

                if (this.redPoints?.Count > 0)
                {
                    foreach (var redPoint in this.redPoints)
                    {
                        if (redPoint is T)
                            result++;
                    }
                }

                if (this.childs.Count <= 0)
                    return result;

                foreach (var child in this.childs)
                {
                    result += child.Value.GetRedPointCount<T>();
                }

                return result;
            }

            /// <summary>
            /// Appends to the caller's collection, without clearing it, each point that passes the
            /// type-id filter (0 means any) and is a T. Returns whether anything was added anywhere
            /// in the subtree.
            /// </summary>
            public bool GetRedPoints<T>(ICollection<T> collection, int typeId) where T : IRedPoint
            {
                bool result = false;
                
                if (this.redPoints?.Count > 0)
                {
                    foreach (var redPoint in this.redPoints)
                    {
                        if (typeId == 0 || typeId == redPoint.TypeId)
                        {
                            if (redPoint is T t)
                            {
                                collection.Add(t);
                                result = true;
                            }
                        }
                    }
                }

                if (this.childs.Count <= 0)
                    return result;

                foreach (var child in this.childs)
                {
                    // |= evaluates the call every time, so every child is searched and its matches
                    // added even after an earlier child reported a match.
                    result |= child.Value.GetRedPoints(collection, typeId);
                }

                return result;
            }

            /// <summary>
            /// Always returns true and appends even an instance already present. As a result, the
            /// container's notification after an add always runs.
            /// </summary>
            public bool AddPoint(IRedPoint redPoint)
            {
                this.redPoints ??= new List<IRedPoint>();
                this.redPoints.Add(redPoint);

                return true;
            }

            public bool RemovePoint(IRedPoint redPoint)
            {
                // List.Remove drops only the first matching entry, so an instance added twice
                // needs two calls to remove.
                return (this.redPoints?.Count > 0) && this.redPoints.Remove(redPoint);
            }

            /// <summary>
            /// Walks backwards so that RemoveAt does not shift entries not yet visited, and the
            /// newest matches go first. With [A1, B, A2, A3], T = A and count 2, it removes A3,
            /// then A2, and returns true. onRemove runs right after each removal. Only this node's
            /// own list is touched.
            /// </summary>
            public bool RemoveRedPoint<T>(int count, Action<T> onRemove)
            {
                if (count <= 0 || !(this.redPoints?.Count > 0))
                    return false;

                int result = 0;

                for (int i = this.redPoints.Count - 1; i >= 0; i--)
                {
                    var redPoint = this.redPoints[i];

                    if (redPoint is T t)
                    {
                        this.redPoints.RemoveAt(i);
                        result++;

                        onRemove?.Invoke(t);
                        if(result >= count)
                            return true;
                    }
                }

                // Reached when there were fewer than count matches. A partial removal still
                // returns true if at least one point was removed.
                return result > 0;
            }

            /// <summary>
            /// Removes every own entry of type T, newest first, and calls onRemove after each one.
            /// Children are not visited.
            /// </summary>
            public bool ClearRedPoint<T>(Action<T> onRemove)
            {
                if (!(this.redPoints?.Count > 0))
                    return false;

                bool result = false;
                for (int i = this.redPoints.Count - 1; i >= 0; i--)
                {
                    var redPoint = this.redPoints[i];
                    if (redPoint is T t)
                    {
                        this.redPoints.RemoveAt(i);
                        result = true;

                        onRemove?.Invoke(t);
                    }
                }

                return result;
            }

            /// <summary>
            /// Empties this node and all of its descendants. A child's event is raised here by its
            /// parent when that child changed, so each changed node below the starting one is
            /// notified once. The starting node and its ancestors are left to the caller. Child
            /// nodes themselves are kept.
            /// </summary>
            public bool ClearAllRedPoint()
            {
                bool result = false;

                if (this.redPoints?.Count > 0)
                {
                    this.redPoints.Clear();
                    result = true;
                }

                foreach (var child in this.childs)
                {
                    if (!child.Value.ClearAllRedPoint())
                        continue;

                    child.Value.InvokePointChanged();
                    result = true;
                }

                return result;
            }

            /// <summary>
            /// Passes this node as the sender, so a subscriber on an ancestor receives the
            /// ancestor, not the node that changed.
            /// </summary>
            public void InvokePointChanged() => this.OnPointChanged?.Invoke(this);

            /// <summary>
            /// Clears subscribers, name, full path, parent link and children so that a reused node
            /// starts detached. OnRecycle below does no clearing.
            /// </summary>
            void IPoolObject.OnTake()
            {
                this.OnPointChanged = null;
                this.name = null;
                this.fullName = null;
                this.parent = null;
                this.childs.Clear();
            }
            
            void IPoolObject.OnRecycle()
            {
                
            }
        }
    }
}
