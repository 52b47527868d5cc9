/*
 * A disposable struct that takes a pooled StringBuilder on first use and returns it to the pool on
 * Dispose.
 */
using System;
using System.Text;

namespace FrameworkNs.UtilitiesNs
{
	public static partial class StringUtility
	{
		#region Scope

		public struct Scope : IDisposable
		{
			public StringBuilder Sb
			{
				get
				{
					if (sb == null)
					{
						sb = sbPool.TakeOne();
					}

					return sb;
				}
			}

			public bool HasBeenUsed => sb != null;

			private StringBuilder sb;

			public Scope(StringBuilder sb)
			{
				this.sb = sb;
			}

			/// <summary>
			/// Scope is a value type, so a builder taken inside the copy reaches the caller only
			/// through the returned value. Write scope += text.
			/// </summary>
			public static Scope operator +(Scope scope, string value)
			{
				scope.Sb.Append(value);
				return scope;
			}

			public string ToStringAndDispose()
			{
				if (sb == null)
					return string.Empty;
				var result = sb.ToString();
				Dispose();
				return result;
			}

			public void Dispose()
			{
				if (sb == null)
					return;
				sbPool.Recycle(sb);
				sb = null;
			}
		}

		#endregion
	}
}
