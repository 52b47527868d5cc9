/*
 * Hands out pooled UI elements grouped by key, with one SimpleElementContainer per key built the
 * first time that key is taken, from the template callback. A pass runs inside an
 * InitElementScope: each TakeOne returns the element at the next index for its key, and disposing
 * the scope passes each key's count to HideAll and resets the counts for the next pass.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.UINs
{
    public class MultipleSimpleElementContainer<TKey, TElement> where TElement : Behaviour
    {
        /// <summary>
        /// MultipleSimpleElementContainer构造器
        /// </summary>
        /// <param name="getTemplateMethod">获取Element创建的模板方法，类型为泛型方法，第一个类型为泛型类型中的TKey用于筛选使用哪种Template</param>
        public MultipleSimpleElementContainer(System.Func<TKey, (System.Func<TElement> createElementCallback, System.Action<TElement> resetElementCallback)> getTemplateMethod)
        {
            this.getTemplateMethod = getTemplateMethod;
        }

        /// <summary>
        /// 用于获取Element模板的回调方法
        /// </summary>
        private System.Func<TKey, (System.Func<TElement> createElementCallback, System.Action<TElement> resetElementCallback)> getTemplateMethod;

        /// <summary>
        /// Keys are never removed, so every key seen before gets HideAll at the end of each later
        /// pass, with 0 when unused.
        /// </summary>
        private Dictionary<TKey, State> states = new Dictionary<TKey, State>();

        private class State
        {
            public SimpleElementContainer<TElement> Container;
            /// <summary>
            /// Number of elements taken for this key in the current pass, which is also the index
            /// the next TakeOne uses.
            /// </summary>
            public int Index;
        }

        private SimpleElementContainer<TElement> CreateElementContainer(TKey key)
        {
            var (createElementCallback, resetElementCallback) = getTemplateMethod(key);
            return new SimpleElementContainer<TElement>(createElementCallback, resetElementCallback);
        }

        public InitElementScope InitVisibleElementByScope()
        {
            return new InitElementScope(this);
        }

        public struct InitElementScope : System.IDisposable
        {
            private MultipleSimpleElementContainer<TKey, TElement> container;

            public InitElementScope(MultipleSimpleElementContainer<TKey, TElement> container)
            {
                this.container = container;
            }

            public TElement TakeOne(TKey key)
            {
                if (!container.states.TryGetValue(key, out var state))
                {
                    state = new State();
                    state.Container = container.CreateElementContainer(key);
                    container.states[key] = state;
                }

                // Example: three TakeOne calls for key A use indices 0, 1 and 2, leaving Index at
                // 3 for Dispose.
                return state.Container.TakeElement(state.Index++);
            }

            public void Dispose()
            {
                foreach (var (key, state) in this.container.states)
                {
                    state.Container?.HideAll(state.Index);
                    state.Index = 0;
                }

                // After Dispose, TakeOne on this scope throws NullReferenceException.
                container = null;
            }
        }
    }
}
