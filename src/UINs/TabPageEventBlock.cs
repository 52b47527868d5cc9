/*
 * Serializable event bundle that a TabPage invokes when it opens and closes. It can activate or
 * deactivate the page's GameObject, then fires onOpened or onClosed, followed by onStateChanged
 * with true or false.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace FrameworkNs.UINs
{
    [Serializable]
    public class TabEvent : UnityEvent { }
    [Serializable]
    public class TabStateChanged : UnityEvent<bool> { }
    [Serializable]
    public class TabPageEventBlock
    {
        /// <summary>
        /// When false, the page's active state is left to listeners.
        /// </summary>
        [SerializeField]
        private bool activeTabPageOnStateChanged = true;
        [SerializeField]
        private TabEvent onOpened = new ();
        [SerializeField]
        private TabEvent onClosed = new();
        [SerializeField]
        private TabStateChanged onStateChanged = new();
        public bool ActiveTabPageOnStateChanged
        {
            get => activeTabPageOnStateChanged;
            set => activeTabPageOnStateChanged = value;
        }
        public TabEvent OnOpened => onOpened;
        public TabEvent OnClosed => onClosed;
        public TabStateChanged OnStateChanged => onStateChanged;
        public void OnOpen(TabPage tabPage)
        {
            if (activeTabPageOnStateChanged)
            {
                // Activation happens before the events, so listeners run on an active object when
                // opening. On close, the object is deactivated before its listeners run.
                tabPage.gameObject.SetActive(true); 
            }
            onOpened?.Invoke();
            onStateChanged?.Invoke(true);
        }
        public void OnClose(TabPage tabPage)
        {
            if (activeTabPageOnStateChanged)
            {
                tabPage.gameObject.SetActive(false);
            }
            onClosed?.Invoke();
            onStateChanged?.Invoke(false);
        }
    }

}
