/*
 * Internal Unity property attribute that carries a text value and is usable on any target.
 */
using UnityEngine;
using System;

namespace FrameworkNs
{


    [AttributeUsage(AttributeTargets.All)]
    class LabelTextAttribute : PropertyAttribute
    {
        public string Text;

        public LabelTextAttribute(string text)
        {
                
            this.Text = text;
        }
    }
}
