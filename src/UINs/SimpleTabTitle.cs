/*
 * A TabTitle with optional setters for its TMP text and image, plus a typed open callback.
 * SetOpenCallback wraps the user data and callback in a UserDataCallback and hooks one cached
 * UnityAction to Events.OnOpened, so the most recently set callback runs when the tab opens.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FrameworkNs.UINs
{
    public class SimpleTabTitle : TabTitle
    {
        private ICallback openEventCallback;
        private UnityAction openEvent;
        [SerializeField] 
        private TMP_Text text;
        [SerializeField]
        private Image img;
        public ICallback OpenEventCallback => openEventCallback;
        public void SetContent(string content)
        {
            if (text)
            {
                text.text = content;
            }
        }
        public void SetContent(string content,Sprite sprite)
        {
            if (text)
            {
                text.text = content;
            }
            if (img)
            {
                img.sprite = sprite;
            }
        }
        public void SetSprite(Sprite sprite)
        {
            if (img)
            {
                img.sprite = sprite;
            }
        }

        public void SetOpenCallback<T>(T userData,System.Action<T> callback)
        {
            // A null callback leaves any earlier callback in place.
            if (callback == null) return;

            openEventCallback = new UserDataCallback<T>(userData, callback);
            // The same delegate is kept so RemoveListener matches what was added. Removing before
            // adding keeps a single registration however often this is called.
            if (openEvent == null)
            {
                openEvent = Invoke;
            }
            Events.OnOpened.RemoveListener(openEvent);
            Events.OnOpened.AddListener(openEvent);
        }

        private void Invoke()
        {
            openEventCallback?.Invoke();
        }
    }
}
