/*
 * Covers the property helpers: Property applies its registered modifiers to the raw value and
 * keeps the result in BufferdValue; the override properties let owners replace the value and raise
 * OnValueChanged; PropertyAccessorUtility reaches non-public properties by name; ObjectManager
 * tracks IObject instances. Each test builds its own objects, except ObjectManager, whose
 * singleton is removed before and after use.
 */
using System;
using System.Collections.Generic;
using FrameworkNs;
using FrameworkNs.UtilitiesNs;
using UnityEngine;
using Xunit;

namespace Framework.Tests
{
    public class PropertyTests : TestBase
    {
        [Fact]
        public void PropertyAppliesModifierStacksAndKeepsItsBufferedValue()
        {
            var property = new Property<int> { RawValue = 5 };
            var plus = new PlusIntPropertyModifier(3);
            property.RegisterModifier(plus);
            property.RegisterModifier(new MultiplyIntPropertyModifier(2));
            property.RegisterModifier(plus);
            // (5 + 3) × 2 = 16: registering the same plus instance a second time does not add
            // another step.
            Assert.Equal(16, property.BufferdValue);
            // The extra modifiers go on top of the registered ones: (5 + 3) × 2 + 10 = 26, with
            // the clamp leaving values in range.
            Assert.Equal(26, property.GetModifiedValue(property.RawValue, new IntPropertyModifier[] { new ClampIntPropertyModifier { Min = 0, Max = 30 }, new PlusIntPropertyModifier(10) }));
            property.UnregisterModifier(plus);
            // One unregister removes plus entirely, leaving 5 × 2 = 10.
            Assert.Equal(10, property.BufferdValue);
            var times = new Property<int> { RawValue = 4 };
            times.RegisterModifier(new MathIntPropertyModifier { Type = MathIntPropertyModifier.MathType.Multiply, Value = 1.5f, UseIntValue = true });
            // The expected 4 matches 1.5 being taken as 1 when UseIntValue is set.
            Assert.Equal(4, times.BufferdValue);

            var stored = 7;
            // The raw value now comes from the proxy: 7 × 2 = 14.
            property.RawValueProxy = new CommonValueProxy<int>(() => stored, v => stored = v);
            Assert.Equal(14, property.BufferdValue);
            // Setting RawValue writes through the proxy's setter into stored.
            property.RawValue = 1;
            Assert.Equal(1, stored);
            Assert.Equal(2, property.GetModifiedValue());

            var math = new MathIntPropertyModifier { Type = MathIntPropertyModifier.MathType.Subtract, IsFirst = true, Value = 2.5f };
            // IsFirst puts Value first: 2.5 − 10 = −7.5, which becomes −8.
            Assert.Equal(-8, math.ApplyModify(10));
            math.Type = MathIntPropertyModifier.MathType.Divide;
            // Divide with IsFirst gives 2.5 / 10 = 0.25, or 0; without it, 10 / 2.5 = 4.
            Assert.Equal((0, 4), (math.ApplyModify(10), new MathIntPropertyModifier { Type = math.Type, Value = 2.5f }.ApplyModify(10)));

            var nested = new NestedFloatPropertyModifier();
            nested.modifierProperty.RawValue = 0.4f;
            var speed = new CommonProperty<float>(() => 2f, null);
            // 9 / 2 = 4.5, then the nested modifier driven by its own 0.4 property, then the floor
            // gives 4.
            speed.RegisterModifier(new MathFloatPropertyModifier { Type = MathFloatPropertyModifier.MathType.Divide, IsFirst = true, Value = 9f });
            speed.RegisterModifier(nested);
            speed.RegisterModifier(new FloorFloatPropertyModifier());
            Assert.Equal(4f, speed.Value);
        }

        [Fact]
        public void OverridesStackByOwnerAndReportTheValueTheyReturnTo()
        {
            var changes = new List<int>();
            var property = new OverridableProperty<int>(1);
            property.OnValueChanged += changes.Add;
            object a = new object(), b = new object();

            // Overrides stack by owner, and the latest owner decides the value.
            Assert.True(property.RegisterOverride(a, 2));
            Assert.True(property.RegisterOverride(b, 3));
            // Re-registering a returns false, yet its value becomes 4, which shows once b is
            // removed.
            Assert.False(property.RegisterOverride(a, 4));
            // The raw value is stored, but it returns false because an override still hides it.
            Assert.False(property.SetRawValue(5));
            Assert.True(property.UnregisterOverride(b));
            Assert.Equal(4, property.Value);
            Assert.True(property.ClearOverride());
            Assert.Equal(5, property.Value);
            Assert.False(property.ClearOverride());
            // Only the calls that returned true raised OnValueChanged, each with the new value.
            Assert.Equal(new[] { 2, 3, 4, 5 }, changes);

            changes.Clear();
            var one = new OneOverridableProperty<int>(1);
            one.OnValueChanged += changes.Add;
            Assert.True(one.RegisterOverride(a, 2));
            // b owns no override here, so nothing changes.
            Assert.False(one.UnregisterOverride(b));
            Assert.False(one.SetRawValue(3));
            // CleanSetRawValue drops the override and sets the raw value in one step, so no
            // override remains for ClearOverride.
            Assert.True(one.CleanSetRawValue(4));
            Assert.False(one.ClearOverride());
            Assert.Equal(new[] { 2, 4 }, changes);
        }

        [Fact]
        public void AccessorsReadAndWriteNonPublicPropertiesByNameStaticOrNot()
        {
            var target = new Target();
            // The private instance property is found by name; writes go through its setter into
            // HiddenValue.
            var hidden = (IPropertyAccessor<int>)PropertyAccessorUtility.GetPropertyAccessor(typeof(Target), target, "Hidden");
            hidden.Value = 4;
            Assert.Equal(4, hidden.Value);
            Assert.Equal(4, target.HiddenValue);

            // A null target reaches the static property.
            var shared = PropertyAccessorUtility.GetPropertyAccessor(typeof(Target), null, "Shared");
            shared.SetObject(new Vector2(1, 2));
            Assert.Equal(new Vector2(1, 2), (Vector2)shared.GetObject());

            Assert.Null(PropertyAccessorUtility.GetPropertyAccessor(typeof(Target), target, "Missing"));
            // A missing name yields null, and so does a DateTime property until a factory for
            // DateTime is registered.
            Assert.Null(PropertyAccessorUtility.GetPropertyAccessor(typeof(Target), target, nameof(Target.When)));
            PropertyAccessorUtility.RegisterPropertyAccessor<DateTime>((p, o) => new ReflectionPropertyAccessor<DateTime>(p, o));
            Assert.NotNull(PropertyAccessorUtility.GetPropertyAccessor(typeof(Target), target, nameof(Target.When)));
        }

        [Fact]
        public void ObjectManagerTracksObjectsAndHandsThemOutInScopes()
        {
            // The singleton is removed first so registrations from other tests do not count.
            ObjectManager.RemoveInstance();
            var manager = ObjectManager.Instance;
            var events = new List<string>();
            manager.OnRegister += o => events.Add("+");
            manager.OnUnregister += o => events.Add("-");
            var first = new Obj();
            manager.Register(first);
            manager.Register(new Obj());
            // Registering null raises no event, so only two "+" appear.
            manager.Register(null);
            manager.Unregister(first);
            Assert.Equal(new[] { "+", "+", "-" }, events);

            // One Obj is left after unregistering first, and the result wraps it in a disposable
            // Collection.
            var list = manager.GetObjectsToList<Obj>();
            Assert.Single(list.Collection);
            list.Dispose();
            // Lookup by the IObject interface finds the same single object.
            var set = manager.GetObjectsToHashSet<IObject>();
            Assert.Single(set.Collection);
            set.Dispose();
            manager.GetObjectsToList<Obj>().Dispose();
            manager.GetObjectsToHashSet<Obj>().Dispose();
            ObjectManager.RemoveInstance();
        }

        private class Obj : IObject
        {
        }

        /// <summary>
        /// Its properties are private, static or of an unregistered type, so each accessor lookup
        /// above hits a different case.
        /// </summary>
        private class Target
        {
            private static Vector2 shared;

            public int HiddenValue;

            public DateTime When { get; set; }

            private int Hidden { get => HiddenValue; set => HiddenValue = value; }

            private static Vector2 Shared { get => shared; set => shared = value; }
        }
    }
}
