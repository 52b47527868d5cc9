/*
 * Defines a Unity property attribute with an optional Text; the parameterless constructor leaves
 * Text null.
 */
using UnityEngine;
using System;


namespace FrameworkNs
{
[AttributeUsage(AttributeTargets.All)]
public class BoolButtonAttribute : PropertyAttribute
{
    
    public string Text;

    public BoolButtonAttribute()
    {
        
    }
    
    public BoolButtonAttribute(string text)
    {
        this.Text = text;
    }
}

}
