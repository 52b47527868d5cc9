/*
 * Removes a previously registered callback given as an untyped Delegate.
 */
using System;

namespace FrameworkNs.EventNs
{
    internal interface ICallbackHandler
    {
        void RemoveCallback(Delegate callback);
    }
}
