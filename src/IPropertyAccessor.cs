/*
 * Provides typed read and write access to a value, with a default Value property that forwards to
 * Get and Set. PropertyAccessor wraps delegates the caller gives it. ReflectionPropertyAccessor
 * builds delegates once from a reflected property bound to a target, so later reads and writes
 * skip reflection calls.
 */
using UnityEngine;

namespace FrameworkNs
{








public interface IPropertyAccessor<T> :
    IPropertyAccessor, IGetter, ISetter, IGetter<T>, ISetter<T>
{
    public T Value { set => Set(value); get => this.Get();}
}





public sealed class PropertyAccessor<T> : IPropertyAccessor<T>
{
    private readonly System.Func<T> getter;
    private readonly System.Action<T> setter;

    public PropertyAccessor(System.Func<T> getter, System.Action<T> setter)
    {
        this.getter = getter;
        this.setter = setter;
    }

    public T Get()
    {
        // A missing getter yields default(T) and a missing setter drops the write, so passing null
        // builds a read-only or write-only accessor.
        if (getter == null) return default;
        return getter.Invoke();
    }

    public void Set(T value)
    {
        setter?.Invoke(value);
    }
}

public sealed class ReflectionPropertyAccessor<T> : IPropertyAccessor<T>
{
    public delegate T GetValueDelegate();
    public delegate void SetValueDelegate(T value);
    
    private System.Reflection.PropertyInfo propertyInfo;
    
    private GetValueDelegate getValueDelegate;
    private SetValueDelegate setValueDelegate;


    public System.Reflection.PropertyInfo PropertyInfo
        { get => propertyInfo; }
    
    public ReflectionPropertyAccessor(System.Reflection.PropertyInfo propertyInfo, object target)
    {
        this.propertyInfo = propertyInfo;

        if (propertyInfo.CanRead)
        {
            // Passing true also accepts non-public accessors, so private getters and setters get
            // bound as well.
            var getMethod = propertyInfo.GetGetMethod(true);
            if (getMethod != null)
            {
                try
                {
                    // Binds the accessor to target as a closed delegate; if the types do not
                    // match, the exception is logged and the delegate stays null.
                    getValueDelegate = System.Delegate.CreateDelegate(typeof(GetValueDelegate), target, getMethod) as GetValueDelegate;
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        if (propertyInfo.CanWrite)
        {
            var setMethod = propertyInfo.GetSetMethod(true);
            if (setMethod != null)
            {
                try
                {
                    setValueDelegate = System.Delegate.CreateDelegate(typeof(SetValueDelegate), target, setMethod) as SetValueDelegate;
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public T Get()
    {
        // When no getter could be bound, reads return default(T) instead of failing.
        if (getValueDelegate == null) return default;
        return getValueDelegate.Invoke();
    }

    public void Set(T value)
    {
        if (setValueDelegate == null) return;
        setValueDelegate.Invoke(value);
    }
}

}
