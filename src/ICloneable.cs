/*
 * Routes the non-generic Clone to the typed GenericClone through a default interface
 * implementation.
 */
using System;
namespace FrameworkNs
{




public interface ICloneable<out T> : System.ICloneable
{
    
    T GenericClone();

    object System.ICloneable.Clone()
    {
        return GenericClone();
    }
}
}
