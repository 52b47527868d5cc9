/*
 * Invokes the inspector-assigned OnSetup event once, when the component awakes.
 */
using UnityEngine;
using UnityEngine.Events;

namespace FrameworkNs
{
    public class RuntimeSetup : MonoBehaviour
    {
        public UnityEvent OnSetup;

        public void Awake()
        {
            OnSetup?.Invoke();
        }
    }
}
