/*
 * Data-free Unity property attribute that may be placed only on fields.
 */
using System;
using UnityEngine;


namespace FrameworkNs
{
    [AttributeUsage(AttributeTargets.Field)]
    public class UniqueIdAttribute : PropertyAttribute
    {
    }
}
