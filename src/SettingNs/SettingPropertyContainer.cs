/*
 * Groups setting properties in insertion order and forwards Revert, Apply and Reset to each in
 * that order; being an ISettingProperty itself, a container can hold other containers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.SettingNs
{
    public class SettingPropertyContainer : ISettingProperty
    {
        [SerializeField]
        private LinkedList<ISettingProperty> settingProperties = new LinkedList<ISettingProperty>();

        public T AddProperty<T>() where T : class, ISettingProperty, new()
        {
            var settingProperty = new T();
            this.settingProperties.AddLast(settingProperty);
            return settingProperty;
        }

        public T AddProperty<T>(T settingProperty) where T : class, ISettingProperty
        {
            // A null argument is ignored and null returned, so the loops below never meet a null
            // entry.
            if (settingProperty == null)
            {
                return null;
            }

            this.settingProperties.AddLast(settingProperty);
            return settingProperty;
        }

        public void Revert()
        {
            foreach (var settingProperty in this.settingProperties)
            {
                settingProperty.Revert();
            }
        }

        /// <summary>
        /// A property that throws ends the loop, leaving the properties after it unapplied.
        /// </summary>
        public void Apply()
        {
            foreach (var settingProperty in this.settingProperties)
            {
                settingProperty.Apply();
            }
        }

        public void Reset()
        {
            foreach (var settingProperty in this.settingProperties)
            {
                settingProperty.Reset();
            }
        }
    }
}
