/*
 * Holds a value that callers can override for a while, keeping the raw value underneath.
 * OverridableProperty keeps a stack of overrides tagged with an owner; the newest wins, and
 * removing it exposes the one below. OneOverridableProperty has a single override slot. Each
 * mutator compares the current value before and after, and raises OnValueChanged only when it
 * differs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace FrameworkNs.UtilitiesNs
{
	/// <summary>
	/// 可覆盖的属性（对应的属性值需要实现IEquitable接口）
	/// </summary>
	/// <typeparam name="T">属性值类型</typeparam>
	public class OverridableProperty<T> : IOverridableProperty <T>
	{
		/// <summary>
		/// 当前值
		/// </summary>
		public T Value
		{
			get
			{
				// With no overrides the raw value is current; otherwise the last item in the list
				// wins.
				if (items.Count <= 0)
					return rawValue;
				var item = items[items.Count - 1];
				return item.Value;
			}
		}

		/// <summary>
		/// 原始值
		/// </summary>
		public T RawValue => rawValue;

		/// <summary>
		/// 原始值
		/// </summary>
		private T rawValue;

		/// <summary>
		/// When this is null, Equals falls back to EqualityComparer&lt;T&gt;.Default.
		/// </summary>
		private readonly EqualityComparer<T> equalityComparer;

		/// <summary>
		/// 实体
		/// </summary>
		private readonly List<Item> items = new List<Item>(2);

		/// <summary>
		/// 数值变化事件
		/// </summary>
		public event Action<T> OnValueChanged = null;

		public OverridableProperty(T rawValue, EqualityComparer<T> equalityComparer = null)
		{
			this.rawValue = rawValue;
			this.equalityComparer = equalityComparer;
		}

		/// <summary>
		/// 设置原始值
		/// </summary>
		/// <param name="value"></param>
		public bool SetRawValue(T value)
		{
			// While an override is active, the raw value is stored silently, because the current
			// value does not change.
			if (items.Count > 0)
			{
				rawValue = value;
				return false;
			}
			if (Equals(rawValue, value))
				return false;
			rawValue = value;
			OnValueChanged?.Invoke(value);
			return true;
		}

		/// <summary>
		/// 注册覆盖
		/// </summary>
		public bool RegisterOverride(object owner, T value)
		{
			var length = items.Count;
			if (length > 0)
			{
				var item = items[items.Count - 1];
				// When the top owner updates its own value, the current value changes, so this
				// case raises the event.
				if (item.Owner == owner)
				{
					if (Equals(item.Value, value))
						return false;
					item.Value = value;
					items[items.Count - 1] = item;
					OnValueChanged?.Invoke(value);
					return true;
				}
				// An owner lower in the stack only has its value replaced in place. It stays
				// hidden under the top item and keeps its position, so no event is raised.
				for (int i = length - 2; i >= 0; i--)
				{
					var entry = items[i];
					if (entry.Owner != owner) continue;
					entry.Value = value;
					items[i] = entry;
					return false;
				}
			}
			// A new owner is pushed on top. Example: with raw 1, pushing A=5 fires with 5; then
			// pushing B=5 returns false because the value was already 5.
			var oldValue = Value;
			items.Add(new Item()
			{
				Owner = owner,
				Value = value,
			});
			if (Equals(oldValue, value))
				return false;
			OnValueChanged?.Invoke(value);
			return true;
		}

		/// <summary>
		/// 撤销覆盖
		/// </summary>
		/// <param name="owner"></param>
		public bool UnregisterOverride(object owner)
		{
			if (items.Count <= 0)
				return false;
			// Removing the top item exposes the one below it. Example: with raw 1, A=5 and B=7,
			// removing B fires with 5, while removing A first returns false.
			for (int i = items.Count - 1; i >= 0; i--)
			{
				var item = items[i];
				if (item.Owner != owner)
					continue;
				var oldValue = Value;
				items.RemoveAt(i);
				var value = Value;
				if (Equals(oldValue, value))
					return false;
				OnValueChanged?.Invoke(value);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 清空所有覆盖
		/// </summary>
		public bool ClearOverride()
		{
			if (items.Count <= 0)
				return false;
			// Only the top item was visible, so comparing it with the raw value decides whether
			// clearing changes anything.
			var item = items[items.Count - 1];
			items.Clear();
			if (Equals(rawValue, item.Value))
				return false;
			OnValueChanged?.Invoke(rawValue);
			return true;
		}

		/// <summary>
		/// 清空所有覆盖并且赋值
		/// </summary>
		public bool CleanSetRawValue(T value)
		{
			// The comparison is against the previous current value. So clearing an override of 5
			// while setting raw to 5 raises nothing.
			var oldValue = Value;
			items.Clear();
			rawValue = value;
			if (Equals(oldValue, rawValue))
				return false;
			OnValueChanged?.Invoke(value);
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool Equals(T t1, T t2)
		{
			return equalityComparer?.Equals(t1, t2) ?? EqualityComparer<T>.Default.Equals(t1, t2);
		}

		private struct Item
		{
			/// <summary>
			/// Owners are matched by reference equality on object.
			/// </summary>
			public object Owner;
			public T Value;
		}
	}

	/// <summary>
	/// 一个可覆盖属性
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class OneOverridableProperty<T> : IOverridableProperty <T>
	{
		/// <summary>
		/// 当前值
		/// </summary>
		public T Value
		{
			get
			{
				if (overrideOwner == null)
					return rawValue;
				return overrideValue;
			}
		}

		/// <summary>
		/// 原始值
		/// </summary>
		public T RawValue => rawValue;

		/// <summary>
		/// 原始值
		/// </summary>
		private T rawValue;

		/// <summary>
		/// 覆盖值
		/// </summary>
		private T overrideValue;

		/// <summary>
		/// 覆盖持有者
		/// </summary>
		private object overrideOwner;

		private readonly EqualityComparer<T> equalityComparer;

		/// <summary>
		/// 数值变化事件
		/// </summary>
		public event Action<T> OnValueChanged = null;

		public OneOverridableProperty(T rawValue, EqualityComparer<T> equalityComparer = null)
		{
			this.rawValue = rawValue;
			this.equalityComparer = equalityComparer;
		}

		/// <summary>
		/// 设置原始值
		/// </summary>
		/// <param name="value"></param>
		public bool SetRawValue(T value)
		{
			if (overrideOwner != null)
			{
				rawValue = value;
				return false;
			}
			if (Equals(rawValue, value))
				return false;
			rawValue = value;
			OnValueChanged?.Invoke(value);
			return true;
		}

		/// <summary>
		/// 注册覆盖
		/// </summary>
		public bool RegisterOverride(object owner, T value)
		{
			var oldValue = Value;
			// Any owner takes the slot, replacing another owner's override without notice.
			overrideOwner = owner;
			overrideValue = value;
			if (Equals(oldValue, value))
				return false;
			OnValueChanged?.Invoke(value);
			return true;
		}

		/// <summary>
		/// 撤销覆盖
		/// </summary>
		/// <param name="owner"></param>
		public bool UnregisterOverride(object owner)
		{
			// Only the owner holding the slot can release it. The stored value is compared with
			// raw to decide whether Value changed.
			if (overrideOwner != owner)
				return false;
			overrideOwner = null;
			var equals = Equals(rawValue, overrideValue);
			overrideValue = default;
			if (equals)
				return false;
			OnValueChanged?.Invoke(rawValue);
			return true;
		}

		/// <summary>
		/// 清空所有覆盖
		/// </summary>
		public bool ClearOverride()
		{
			if (overrideOwner == null)
				return false;
			overrideOwner = null;
			var equals = Equals(rawValue, overrideValue);
			overrideValue = default;
			if (equals)
				return false;
			OnValueChanged?.Invoke(rawValue);
			return true;
		}

		/// <summary>
		/// 清空所有覆盖并且赋值
		/// </summary>
		public bool CleanSetRawValue(T value)
		{
			var oldValue = Value;
			overrideOwner = null;
			overrideValue = default;
			rawValue = value;
			if (Equals(oldValue, rawValue))
				return false;
			OnValueChanged?.Invoke(value);
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool Equals(T t1, T t2)
		{
			return equalityComparer?.Equals(t1, t2) ?? EqualityComparer<T>.Default.Equals(t1, t2);
		}
	}
}
