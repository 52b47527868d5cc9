/*
 * Hands out UI elements by index and creates them through a callback until the list is long
 * enough. Elements are reused across redraws: take indices 0 to n-1, then call HideAll(n) to reset
 * and hide the rest. Elements are never removed from the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.UINs
{
    /// <summary>
    /// 按序号复用的元素容器: 不足时创建, 取出即显示, 多余的隐藏
    /// </summary>
    public class SimpleElementContainer<TElement> where TElement : Behaviour
    {
        private readonly System.Func<TElement> createElementCallback;
        private readonly System.Action<TElement> resetElementCallback;
        private readonly List<TElement> elements = new List<TElement>();

        public SimpleElementContainer(System.Func<TElement> createElementCallback, System.Action<TElement> resetElementCallback)
        {
            this.createElementCallback = createElementCallback;
            this.resetElementCallback = resetElementCallback;
        }

        public TElement TakeElement(int index)
        {
            // TakeElement(3) on an empty container creates four elements, for indices 0 to 3;
            // later calls with a lower index create none.
            while (elements.Count <= index)
            {
                elements.Add(createElementCallback());
            }

            var element = elements[index];
            element.gameObject.SetActive(true);
            return element;
        }

        public void HideAll(int startIndex)
        {
            for (var i = startIndex; i < elements.Count; i++)
            {
                // The reset callback is optional and runs before each element is hidden;
                // startIndex past the end hides nothing.
                resetElementCallback?.Invoke(elements[i]);
                elements[i].gameObject.SetActive(false);
            }
        }
    }
}
