/*
 * Internal subclasses of Odin Inspector attributes under local names, plus ReadOnlyAttribute,
 * which derives from plain Attribute and carries nothing.
 */
using UnityEngine;
using System;
namespace FrameworkNs
{










[AttributeUsage(AttributeTargets.All)]
class ShowInInspectorAttribute : Sirenix.OdinInspector.ShowInInspectorAttribute
{
}


[AttributeUsage(AttributeTargets.All)]
class HideDuplicateReferenceBoxAttribute : Sirenix.OdinInspector.HideDuplicateReferenceBoxAttribute
{
}

[AttributeUsage(AttributeTargets.All)]
class ButtonAttribute : Sirenix.OdinInspector.ButtonAttribute
{
}


class ReadOnlyAttribute : Attribute
{
}
}
