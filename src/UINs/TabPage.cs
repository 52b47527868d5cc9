/*
 * A page that tracks an open flag. On Open or Close it runs its TabPageEventBlock, then the OnOpen
 * or OnClose hook. IsOpen is set before the events run, so repeated calls are ignored and
 * listeners already see the new state.
 */
using System;
using FrameworkNs.Common;
using UnityEngine;

namespace FrameworkNs.UINs
{
    public class TabPage : MonoBehaviour
    {
        [SerializeField]
        private TabPageEventBlock tabPageEventBlock = new ();
        [SerializeField]
        private string tabPageName;
        [ReadOnly]
        public bool IsOpen { get; private set; }
        public TabControl Control { get; set; }
        public TabPageEventBlock Events => tabPageEventBlock;
        public string TabPageName 
        { 
            get => tabPageName; 
            set => tabPageName = value; 
        }
        public void Open()
        {
            if (IsOpen) return;
            IsOpen = true;
            // Exceptions from the event block are logged so the subclass hook still runs.
            try
            {
                tabPageEventBlock.OnOpen(this);
            }
            catch (Exception e) { Debug.LogException(e); }
            OnOpen();
        }
        public void Close()
        {
            if (!IsOpen) return;
            IsOpen = false;
            try
            {
                tabPageEventBlock.OnClose(this);
            }
            catch (Exception e) { Debug.LogException(e); }
            OnClose();
        }
        protected virtual void OnOpen()
        {
        }
        protected virtual void OnClose()
        {
        }
    }
}
