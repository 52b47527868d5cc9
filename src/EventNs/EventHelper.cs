/*
 * Routes events from senders to listener callbacks through handlers obtained from Framework.Event
 * on each call. The A-methods look up a handler by argument type; the enum-keyed methods look one
 * up by enum value together with a handler class chosen by callback arity, from no arguments to
 * six. Registering hands the delegate to the handler's AddCallback and unregistering to
 * RemoveCallback. Dispatch copies the callbacks into a pooled list, runs each in its own try block
 * so an exception is logged and the rest still run, then returns the list and clears the handler's
 * reentrancy flag.
 */
using System;
using System.Collections.Generic;

namespace FrameworkNs.EventNs
{
    public static partial class EventHelper
    {
        /// <summary>
        /// The handler is looked up by TArgs alone, so all callbacks for one argument type share
        /// one handler whoever sends it.
        /// </summary>
        public static void RegisterA<TArgs>(this IEventListener eventListener, AEventCallback<TArgs> eventCallback) where TArgs : IEventArgs
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<TArgs, CallbackHandlerArgs<TArgs>>();
            Register(eventListener, callbackHandler, eventCallback);
            callbackHandler.AddCallback(eventCallback);
        }

        /// <summary>
        /// Needs the same TArgs and an equal delegate as RegisterA, otherwise it reaches another
        /// handler or removes nothing.
        /// </summary>
        public static void UnregisterA<TArgs>(this IEventListener eventListener, AEventCallback<TArgs> eventCallback)
            where TArgs : IEventArgs
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<TArgs, CallbackHandlerArgs<TArgs>>();
            Unregister(eventListener, callbackHandler, eventCallback);
            callbackHandler.RemoveCallback(eventCallback);
        }

        /// <summary>
        /// Returns the same args object after all callbacks ran, so with a reference type the
        /// sender can read fields the callbacks changed; pooled args are not recycled here, that is
        /// left to the caller.
        /// </summary>
        public static TArgs DispatchA<TArgs>(this IEventSender eventSender, TArgs args) where TArgs : IEventArgs
        {
            // TArgs comes from the argument's static type, so a derived args object passed through
            // a base-typed variable reaches the base type's handler.
            Framework.Event.GetCallbackHandler<TArgs, CallbackHandlerArgs<TArgs>>().Invoke(args);

            return args;
        }

        private static void Register(IEventListener eventListener, ICallbackHandler callbackHandler,
            Delegate callback)
        {
        }

        private static void Unregister(IEventListener eventListener, ICallbackHandler callbackHandler,
            Delegate callback)
        {
        }

        /// <summary>
        /// Handler used by the A-methods, holding one callback signature per argument type.
        /// </summary>
        private class CallbackHandlerArgs<TArgs> : CallbackHandlerBase<AEventCallback<TArgs>>
        {
            /// <summary>
            /// Example: three callbacks where the second throws; the first runs, the exception is
            /// logged, the third still runs, and EndInvoke then releases the list and clears the
            /// flag.
            /// </summary>
            public void Invoke(TArgs value)
            {
                var list = this.BeginInvoke();
                foreach (var callback in list)
                {
                    try
                    {
                        callback.Invoke(value);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }

                EndInvoke(list);
            }
        }

        /// <summary>
        /// The in modifier makes the delegate contravariant, so a method taking a base args type
        /// fits here; it still lands in the handler for the TArgs named in the call.
        /// </summary>
        public delegate void AEventCallback<in TArgs>(TArgs args);

        #region Event

        /// <summary>
        /// Events without payload, keyed by an enum value; Register, Unregister and Dispatch must
        /// use the same value and arity to meet the same handler.
        /// </summary>
        public static void Register<E>(this IEventListener eventListener, E eventIndex, EventCallback eventCallback)
            where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler>(eventIndex);
            Register(eventListener, callbackHandler, eventCallback);
            callbackHandler.AddCallback(eventCallback);
        }

        public static void Unregister<E>(this IEventListener eventListener, E eventIndex, EventCallback eventCallback)
            where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler>(eventIndex);
            Unregister(eventListener, callbackHandler, eventCallback);
            callbackHandler.RemoveCallback(eventCallback);
        }

        public static void Dispatch<E>(this IEventSender eventSender, E eventIndex) where E : struct, Enum, IConvertible
        {
            // With nothing registered the copied list is empty and the loop runs zero times.
            Framework.Event.GetCallbackHandler<E, E, CallbackHandler>(eventIndex).Invoke();
        }

        /// <summary>
        /// Handler for zero-argument events; its callbacks are plain EventCallback delegates.
        /// </summary>
        private class CallbackHandler : CallbackHandlerBase<EventCallback>
        {
            public void Invoke()
            {
                var list = this.BeginInvoke();
                foreach (var callback in list)
                {
                    try
                    {
                        callback.Invoke();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }

                EndInvoke(list);
            }
        }

        #endregion

        #region PreviewEvent

        /// <summary>
        /// One-argument events; the handler type is CallbackHandler&lt;T1&gt;, so the payload type
        /// is part of which handler is requested.
        /// </summary>
        public static void Register<E, T1>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1>>(eventIndex);
            Register(eventListener, callbackHandler, eventCallback);
            callbackHandler.AddCallback(eventCallback);
        }

        public static void Unregister<E, T1>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1>>(eventIndex);
            Unregister(eventListener, callbackHandler, eventCallback);
            callbackHandler.RemoveCallback(eventCallback);
        }

        /// <summary>
        /// Returns t1 unchanged so a reference-type payload changed by callbacks can be read back
        /// by the sender.
        /// </summary>
        public static T1 Dispatch<E, T1>(this IEventSender eventSender, E eventIndex, T1 t1)
            where E : struct, Enum, IConvertible
        {
            // T1 is inferred from the argument's static type: passing the literal 5 asks for
            // CallbackHandler<int>, a different handler type from CallbackHandler<long> that
            // EventCallback<long> callbacks were added to.
            Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1>>(eventIndex).Invoke(t1);

            return t1;
        }

        private class CallbackHandler<T1> : CallbackHandlerBase<EventCallback<T1>>
        {
            /// <summary>
            /// Each callback gets the same value in turn; with a reference type, changes made by an
            /// earlier callback are visible to later ones.
            /// </summary>
            public void Invoke(T1 value)
            {
                var list = this.BeginInvoke();
                foreach (var callback in list)
                {
                    try
                    {
                        callback.Invoke(value);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }

                EndInvoke(list);
            }
        }

        #endregion

        #region PreviewEvent

        /// <summary>
        /// Two-argument events; T1 and T2 must both match the registration exactly for Dispatch to
        /// reach these callbacks.
        /// </summary>
        public static void Register<E, T1, T2>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1, T2> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2>>(eventIndex);
            Register(eventListener, callbackHandler, eventCallback);
            callbackHandler.AddCallback(eventCallback);
        }

        public static void Unregister<E, T1, T2>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1, T2> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2>>(eventIndex);
            Unregister(eventListener, callbackHandler, eventCallback);
            callbackHandler.RemoveCallback(eventCallback);
        }

        /// <summary>
        /// Unlike the one-argument form, this and the higher-arity Dispatch overloads return
        /// nothing.
        /// </summary>
        public static void Dispatch<E, T1, T2>(this IEventSender eventSender, E eventIndex, T1 t1, T2 t2)
            where E : struct, Enum, IConvertible
        {
            Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2>>(eventIndex).Invoke(t1, t2);
        }

        private class CallbackHandler<T1, T2> : CallbackHandlerBase<EventCallback<T1, T2>>
        {
            /// <summary>
            /// The arguments are evaluated once by the caller, so every callback receives the same
            /// t1 and t2.
            /// </summary>
            public void Invoke(T1 t1, T2 t2)
            {
                var list = BeginInvoke();
                foreach (var callback in list)
                {
                    try
                    {
                        callback(t1, t2);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }

                EndInvoke(list);
            }
        }

        #endregion

        #region PreviewEvent

        /// <summary>
        /// Three-argument events; unregister with a delegate equal to the registered one, since
        /// removal goes by delegate equality.
        /// </summary>
        public static void Register<E, T1, T2, T3>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1, T2, T3> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3>>(eventIndex);
            Register(eventListener, callbackHandler, eventCallback);
            callbackHandler.AddCallback(eventCallback);
        }

        public static void Unregister<E, T1, T2, T3>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1, T2, T3> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3>>(eventIndex);
            Unregister(eventListener, callbackHandler, eventCallback);
            callbackHandler.RemoveCallback(eventCallback);
        }

        /// <summary>
        /// Example: Dispatch(evt, 1, "a", 2f) asks for CallbackHandler&lt;int, string, float&gt;
        /// under evt.
        /// </summary>
        public static void Dispatch<E, T1, T2, T3>(this IEventSender eventSender, E eventIndex, T1 t1, T2 t2, T3 t3)
            where E : struct, Enum, IConvertible
        {
            Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3>>(eventIndex).Invoke(t1, t2, t3);
        }

        private class CallbackHandler<T1, T2, T3> : CallbackHandlerBase<EventCallback<T1, T2, T3>>
        {
            public void Invoke(T1 t1, T2 t2, T3 t3)
            {
                // The copy is taken before the loop, so a callback that unregisters itself still
                // finishes this round and is absent from the next dispatch.
                var list = BeginInvoke();
                foreach (var callback in list)
                {
                    try
                    {
                        callback(t1, t2, t3);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }

                EndInvoke(list);
            }
        }

        #endregion

        #region PreviewEvent

        /// <summary>
        /// Four-argument events; a callback added during a dispatch of this same handler is first
        /// called on the next dispatch, because the loop runs over the copy.
        /// </summary>
        public static void Register<E, T1, T2, T3, T4>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1, T2, T3, T4> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3, T4>>(eventIndex);
            Register(eventListener, callbackHandler, eventCallback);
            callbackHandler.AddCallback(eventCallback);
        }

        public static void Unregister<E, T1, T2, T3, T4>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1, T2, T3, T4> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3, T4>>(eventIndex);
            Unregister(eventListener, callbackHandler, eventCallback);
            callbackHandler.RemoveCallback(eventCallback);
        }

        /// <summary>
        /// The handler is fetched again through Framework.Event on every call; nothing is cached in
        /// this class.
        /// </summary>
        public static void Dispatch<E, T1, T2, T3, T4>(this IEventSender eventSender, E eventIndex, T1 t1, T2 t2,
            T3 t3, T4 t4) where E : struct, Enum, IConvertible
        {
            Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3, T4>>(eventIndex)
                .Invoke(t1, t2, t3, t4);
        }

        private class CallbackHandler<T1, T2, T3, T4> : CallbackHandlerBase<EventCallback<T1, T2, T3, T4>>
        {
            /// <summary>
            /// A callback may dispatch an event that maps to a different handler; only re-entering
            /// this same handler throws.
            /// </summary>
            public void Invoke(T1 t1, T2 t2, T3 t3, T4 t4)
            {
                var list = BeginInvoke();
                foreach (var callback in list)
                {
                    try
                    {
                        callback(t1, t2, t3, t4);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }

                EndInvoke(list);
            }
        }

        #endregion

        #region PreviewEvent

        /// <summary>
        /// Five-argument events, using the same register, unregister and dispatch steps as the
        /// lower arities.
        /// </summary>
        public static void Register<E, T1, T2, T3, T4, T5>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1, T2, T3, T4, T5> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler =
                Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3, T4, T5>>(eventIndex);
            Register(eventListener, callbackHandler, eventCallback);
            callbackHandler.AddCallback(eventCallback);
        }

        public static void Unregister<E, T1, T2, T3, T4, T5>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1, T2, T3, T4, T5> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler =
                Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3, T4, T5>>(eventIndex);
            Unregister(eventListener, callbackHandler, eventCallback);
            callbackHandler.RemoveCallback(eventCallback);
        }

        public static void Dispatch<E, T1, T2, T3, T4, T5>(this IEventSender eventSender, E eventIndex, T1 t1, T2 t2,
            T3 t3, T4 t4, T5 t5) where E : struct, Enum, IConvertible
        {
            Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3, T4, T5>>(eventIndex)
                .Invoke(t1, t2, t3, t4, t5);
        }

        private class CallbackHandler<T1, T2, T3, T4, T5> : CallbackHandlerBase<EventCallback<T1, T2, T3, T4, T5>>
        {
            /// <summary>
            /// Exceptions are caught per callback, so EndInvoke is reached even when callbacks
            /// fail; only an exception from the logging call itself would skip it.
            /// </summary>
            public void Invoke(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5)
            {
                var list = BeginInvoke();
                foreach (var callback in list)
                {
                    try
                    {
                        callback(t1, t2, t3, t4, t5);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }

                EndInvoke(list);
            }
        }

        #endregion

        #region PreviewEvent

        /// <summary>
        /// Six arguments is the largest arity here; more values must be packed into one payload or
        /// sent with the A-methods and an args class.
        /// </summary>
        public static void Register<E, T1, T2, T3, T4, T5, T6>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1, T2, T3, T4, T5, T6> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3, T4, T5, T6>>(
                eventIndex);
            Register(eventListener, callbackHandler, eventCallback);
            callbackHandler.AddCallback(eventCallback);
        }

        public static void Unregister<E, T1, T2, T3, T4, T5, T6>(this IEventListener eventListener, E eventIndex,
            EventCallback<T1, T2, T3, T4, T5, T6> eventCallback) where E : struct, Enum, IConvertible
        {
            var callbackHandler = Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3, T4, T5, T6>>(
                eventIndex);
            Unregister(eventListener, callbackHandler, eventCallback);
            callbackHandler.RemoveCallback(eventCallback);
        }

        public static void Dispatch<E, T1, T2, T3, T4, T5, T6>(this IEventSender eventSender, E eventIndex, T1 t1,
            T2 t2, T3 t3, T4 t4, T5 t5, T6 t6) where E : struct, Enum, IConvertible
        {
            Framework.Event.GetCallbackHandler<E, E, CallbackHandler<T1, T2, T3, T4, T5, T6>>(eventIndex)
                .Invoke(t1, t2, t3, t4, t5, t6);
        }

        private class CallbackHandler<T1, T2, T3, T4, T5, T6> : CallbackHandlerBase<EventCallback<T1, T2, T3, T4, T5,
            T6>>
        {
            /// <summary>
            /// Same loop as the lower arities; the pooled list goes back only through EndInvoke.
            /// </summary>
            public void Invoke(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6)
            {
                var list = BeginInvoke();
                foreach (var callback in list)
                {
                    try
                    {
                        callback(t1, t2, t3, t4, t5, t6);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }

                EndInvoke(list);
            }
        }

        #endregion

        private partial class CallbackHandlerBase<T> : ICallbackHandler where T : Delegate
        {
            /// <summary>
            /// Registered delegates, held in a set so an equal delegate is present only once; set
            /// order is unspecified, so callbacks must not rely on running in registration order.
            /// </summary>
            private HashSet<T> callbacks = new HashSet<T>(1);

            /// <summary>
            /// True between BeginInvoke and EndInvoke; used to detect a dispatch of this handler
            /// from inside one of its own callbacks.
            /// </summary>
            private bool inInvoke = false;
            void ICallbackHandler.RemoveCallback(Delegate callback)
            {
                // A delegate of another type cannot be in this set, so it is ignored instead of
                // throwing.
                if (callback is not T tCallback)
                {
                    return;
                }

                // Removal goes by delegate equality: the same method on the same target matches,
                // but a second lambda written the same way is a different delegate and removes
                // nothing.
                callbacks.Remove(tCallback);
            }

            /// <summary>
            /// Copies the set into a pooled list so callbacks may register or unregister during
            /// dispatch without breaking enumeration; such changes apply from the next dispatch.
            /// </summary>
            protected List<T> BeginInvoke()
            {
                // Re-entry example: a callback of this handler dispatches the same event; the
                // throw happens inside that callback, the outer loop's catch logs it, and the
                // nested dispatch runs no callbacks.
                if (inInvoke)
                {
                    // StackFrame(true) with no skip count describes this method's own frame, with
                    // file and line when symbols exist.
                    throw new Exception($"循环调用同一事件: {new System.Diagnostics.StackFrame(true)}");
                }

                var rList = PoolNs.CollectionPool.GetCollection<List<T>>();
                // Copying from the set fixes the callback order for this one dispatch.
                rList.AddRange(callbacks);

                // Set only after the copy, so a failure while getting or filling the list leaves
                // the flag clear.
                inInvoke = true;

                return rList;
            }

            /// <summary>
            /// Every Invoke calls this after its loop; if skipped, inInvoke would stay true and
            /// every later dispatch of this handler would throw.
            /// </summary>
            protected void EndInvoke(List<T> list)
            {
                // After this call the list belongs to the pool again and must not be used by the
                // caller.
                PoolNs.CollectionPool.Recycle(list);
                inInvoke = false;
            }
        }
    }
}
