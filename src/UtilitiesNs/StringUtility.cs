/*
 * Keeps a pool of StringBuilders and hands them out directly or inside Scope values. It also
 * splits strings lazily. A builder taken with TakeStringBuilder must be returned through Recycle.
 */
using System.Text;
using FrameworkNs.PoolNs;

namespace FrameworkNs.UtilitiesNs
{
	/// <summary>
	/// 字符串工具类
	/// </summary>
	public static partial class StringUtility
	{
		/// <summary>
		/// Both callbacks after the factory empty a builder by setting its Length to 0.
		/// </summary>
		private static ObjectPool <StringBuilder> sbPool = new ObjectPool <StringBuilder>(
			() => new StringBuilder(),
			sb => sb.Length = 0,
			sb => sb.Length = 0);

		public static readonly StringBuilder StringBuilderCache = new StringBuilder();

		/// <summary>
		/// 获取一个字符串缓存，用完后记得放回去
		/// </summary>
		public static StringBuilder TakeStringBuilder()
		{
			return sbPool.TakeOne();
		}

		/// <summary>
		/// 回收字符串缓存
		/// </summary>
		public static void Recycle(StringBuilder sb)
		{
			sbPool.Recycle(sb);
		}

		#region Method

		#region Scope

		/// <summary>
		/// 获取一个新的字符串缓存域
		/// </summary>
		public static Scope NewStringBuilderScope()
		{
			// The returned scope holds no builder until its Sb is first read.
			return new Scope();
		}

		/// <summary>
		/// 获取一个字符串缓存域
		/// </summary>
		public static Scope TakeStringBuilderScope()
		{
			return new Scope();
		}

		/// <summary>
		/// 获取一个字符串缓存域
		/// </summary>
		public static Scope TakeStringBuilderScope(out StringBuilder sb)
		{
			// The builder is shared with the caller, so disposing the scope returns it to the pool
			// while sb still points at it.
			sb = sbPool.TakeOne();
			return new Scope(sb);
		}

		#endregion

		#region Split

		/// <summary>
		/// 字符串按照某个字符分隔
		/// </summary>
		/// <param name="text"></param>
		/// <param name="separator"></param>
		/// <param name="removeEmpty"></param>
		/// <returns></returns>
		public static SplitEnumerable Split(string text, char separator, bool removeEmpty)
		{
			// Example: splitting "a,,b" on ',' yields a and b with removeEmpty set, and a, an
			// empty string and b without it.
			return new SplitEnumerable(text, separator, removeEmpty);
		}

		#endregion

		#endregion
	}
}
