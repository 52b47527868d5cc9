/*
 * Callback delegates taking zero to six arguments. Parameters are contravariant, so for example an
 * EventCallback<object> can be assigned where an EventCallback<string> is expected.
 */
namespace FrameworkNs.EventNs
{
    public delegate void EventCallback();

    public delegate void EventCallback<in T1>(T1 args);

    public delegate void EventCallback<in T1, in T2>(T1 t1, T2 t2);

    public delegate void EventCallback<in T1, in T2, in T3>(T1 t1, T2 t2, T3 t3);

    public delegate void EventCallback<in T1, in T2, in T3, in T4>(T1 t1, T2 t2, T3 t3, T4 t4);

    public delegate void EventCallback<in T1, in T2, in T3, in T4, in T5>(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5);

    public delegate void EventCallback<in T1, in T2, in T3, in T4, in T5, in T6>(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6);
}
