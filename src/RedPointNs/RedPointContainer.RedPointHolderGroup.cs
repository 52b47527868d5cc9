/*
 * Presents several path nodes as one holder. Every query loops over the member holders: presence
 * checks stop at the first true and counts are summed. Members are reached through the holder
 * interface, so each member's own subtree walk is reused. The group subscribes to its members'
 * events only while it has at least one listener of its own, and it re-raises member changes with
 * itself as the sender. When the last listener leaves, it drops those member subscriptions and
 * reports CanRemove.
 */
using System.Collections.Generic;
using FrameworkNs.PoolNs;
using FrameworkNs.UtilitiesNs;

namespace FrameworkNs.RedPointNs
{
    public partial class RedPointContainer
    {
        private class RedPointHolderGroup : IRedPointHolderGroup, IRedPointHolder, IPoolObject
        {
            private OnPointChanged onPointChanged;
            /// <summary>
            /// The container fills this list after taking the group from the pool. Members are
            /// wired to the group when the first listener arrives, so a member added after that is
            /// not wired.
            /// </summary>
            public List<IRedPointHolder> RedPointHolders = new List<IRedPointHolder>();

            public bool HasRedPoint
            {
                get
                {
                    foreach (var child in this.RedPointHolders)
                    {
                        if (child.HasRedPoint)
                            return true;
                    }

                    return false;
                }
            }

            public bool GetHasRedPoint(int typeId = 0)
            {
                foreach (var child in this.RedPointHolders)
                {
                    if (child.GetHasRedPoint(typeId))
                        return true;
                }

                return false;
            }

            public bool GetHasRedPoint<T>(int typeId = 0)
            {
                foreach (var child in this.RedPointHolders)
                {
                    if (child.GetHasRedPoint<T>(typeId))
                        return true;
                }

                return false;
            }

            public bool GetHasRedPoint(IRedPoint redPoint)
            {
                foreach (var child in this.RedPointHolders)
                {
                    if (child.GetHasRedPoint(redPoint))
                        return true;
                }

                return false;
            }
            
            /// <summary>
            /// Summed per member. For overlapping paths such as "a" and "a.b", points under "a.b"
            /// are counted once for each of the two members.
            /// </summary>
            public int GetRedPointCount(int typeId = 0)
            {
                int result = 0;

                foreach (var child in this.RedPointHolders)
                {
                    result += child.GetRedPointCount(typeId);
                }
                
                return result;
            }

            public int GetRedPointCount<T>() where T : IRedPoint
            {
                int result = 0;

                foreach (var child in this.RedPointHolders)
                {
                    result += child.GetRedPointCount<T>();
                }
                
                return result;
            }

            public bool GetRedPoints<T>(ICollection<T> collection, int typeId = 0) where T : IRedPoint
            {
                bool result = false;

                foreach (var child in this.RedPointHolders)
                {
                    // |= runs every member's search, so the collection gathers matches from all
                    // members instead of stopping at the first.
                    result |= child.GetRedPoints(collection, typeId);
                }
                
                return result;
            }

            /// <summary>
            /// True when no listener remains. The container checks this after each list-based
            /// RemoveListener to decide whether to recycle the group.
            /// </summary>
            public bool CanRemove => this.onPointChanged == null;

            public event OnPointChanged OnPointChanged
            {
                add
                {
                    if (value == null)
                        return;

                    // Only the change from no listeners to one triggers Register, so the group's
                    // handler is attached once per member entry, however many listeners the group
                    // has.
                    bool needRegister = (this.onPointChanged == null);
                    this.onPointChanged += value;
                    if (needRegister)
                        this.Register();
                }
                remove
                {
                    if (value == null)
                        return;
                    
                    bool needUnregister = (this.onPointChanged != null);
                    this.onPointChanged -= value;

                    // Unregisters only when the listener list goes from non-empty to empty.
                    if (needUnregister && this.onPointChanged == null)
                    {
                        this.Unregister();
                    }
                }
            }

            private void Register()
            {
                foreach (var child in this.RedPointHolders)
                {
                    child.OnPointChanged += this.InternalOnPointChanged;
                }
            }

            private void Unregister()
            {
                foreach (var child in this.RedPointHolders)
                {
                    child.OnPointChanged -= this.InternalOnPointChanged;
                }
            }

            /// <summary>
            /// The member that changed is discarded, and listeners receive the group itself.
            /// </summary>
            private void InternalOnPointChanged(IRedPointHolder node)
            {
                this.onPointChanged?.Invoke(this);
            }

            /// <summary>
            /// Clears listeners and members without detaching from the members' events. The
            /// container recycles a group only after CanRemove shows no listeners, and by then
            /// Unregister has run.
            /// </summary>
            void IPoolObject.OnTake()
            {
                this.onPointChanged = null;
                this.RedPointHolders.Clear();
            }
            
            void IPoolObject.OnRecycle()
            {
                
            }
        }
    }
}
