/*
 * Wraps delegates as callback objects behind the ICallback and IResultCallback interfaces,
 * optionally binding a fixed user-data value that becomes the first argument on every call. The
 * Callback and UserDataCallback variants skip the call when their delegate is null. The
 * ResultCallback variants invoke theirs directly, so a null delegate makes their Invoke throw
 * NullReferenceException.
 */
using System;

namespace FrameworkNs
{
    
public class Callback : ICallback
{
    
    System.Action callback;

    public Callback(System.Action callback)
    {
        this.callback = callback;
    }

    public void Invoke()
    {
        // The null-conditional call makes a Callback built from a null Action do nothing when
        // invoked.
        callback?.Invoke();
    }
}

public class Callback<P1> : ICallback<P1>
{
    
    System.Action<P1> callback;

    public Callback(System.Action<P1> callback)
    {
        this.callback = callback;
    }

    public void Invoke(P1 p1)
    {
        callback?.Invoke(p1);
    }
}

public class Callback<P1, P2> : ICallback<P1, P2>
{
    
    System.Action<P1, P2> callback;

    public Callback(System.Action<P1, P2> callback)
    {
        this.callback = callback;
    }

    public void Invoke(P1 p1, P2 p2)
    {
        callback?.Invoke(p1, p2);
    }
}


public class UserDataCallback<TUserData> : ICallback
{
    
    TUserData userData;
    System.Action<TUserData> callback;

    public UserDataCallback(TUserData userData, System.Action<TUserData> callback)
    {
        // userData is captured once here and put first in the argument list on each Invoke; for
        // example, new UserDataCallback<int>(7, f).Invoke() calls f(7).
        this.userData = userData;
        this.callback = callback;
    }

    public void Invoke()
    {
        callback?.Invoke(userData);
    }
}

public class UserDataCallback<TUserData, P1> : ICallback<P1>
{
    
    TUserData userData;
    System.Action<TUserData, P1> callback;

    public UserDataCallback(TUserData userData, System.Action<TUserData, P1> callback)
    {
        this.userData = userData;
        this.callback = callback;
    }

    public void Invoke(P1 p1)
    {
        callback?.Invoke(userData, p1);
    }
}





public class ResultCallback<TResult> : IResultCallback<TResult>
{
    
    System.Func<TResult> callback;

    public ResultCallback(System.Func<TResult> callback)
    {
        this.callback = callback;
    }

    public TResult Invoke()
    {
        // Precondition: the delegate must be non-null, because it is called without a check,
        // unlike in the Callback classes.
        return callback.Invoke();
    }
}

public class ResultCallback<P1, TResult> : IResultCallback<P1, TResult>
{
    
    System.Func<P1, TResult> callback;

    public ResultCallback(System.Func<P1, TResult> callback)
    {
        this.callback = callback;
    }

    public TResult Invoke(P1 p1)
    {
        return callback.Invoke(p1);
    }
}

public class UserDataResultCallback<TUserData, TResult> : IResultCallback<TResult>
{
    
    TUserData userData;
    System.Func<TUserData, TResult> callback;


    /// <summary>
    /// Being settable lets one delegate be reused with a different bound value; a change here
    /// affects the next Invoke.
    /// </summary>
    public TUserData UserData
        {
            get => userData;
            set => userData = value;
        }
    
    public UserDataResultCallback(TUserData userData, System.Func<TUserData, TResult> callback)
    {
        this.userData = userData;
        this.callback = callback;
    }

    public TResult Invoke()
    {
        return callback.Invoke(userData);
    }
}

public class ResultCallback<P1, P2, TResult> : IResultCallback<P1, P2, TResult>
{
    
    System.Func<P1, P2, TResult> callback;

    public ResultCallback(System.Func<P1, P2, TResult> callback)
    {
        this.callback = callback;
    }

    public TResult Invoke(P1 p1, P2 p2)
    {
        return callback.Invoke(p1, p2);
    }
}
}
