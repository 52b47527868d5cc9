using System;
using System.Collections.Generic;

namespace FrameworkNs.UtilitiesNs
{
	public static partial class StringUtility
	{
		#region Split

		[Serializable]
		public readonly struct SplitEnumerable : IEnumerable<string>
		{
			public SplitEnumerable(string text, char separator, bool removeEmpty)
			{
				this.text = text;
				this.separator = separator;
				this.removeEmpty = removeEmpty;
			}

			/// <summary>
			/// Returns the struct enumerator, so foreach over SplitEnumerable does not box.
			/// </summary>
			public SplitEnumerator GetEnumerator()
			{
				return new SplitEnumerator(text, separator, removeEmpty);
			}

			IEnumerator <string> IEnumerable <string>.GetEnumerator()
			{
				return GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			private readonly string text;
			private readonly char separator;
			private readonly bool removeEmpty;

			public struct SplitEnumerator : IEnumerator <string>
			{
				private readonly string text;
				private readonly char separator;
				private readonly bool removeEmpty;
				private int start;
				private int end;

				// the enumerator always starts on the element before the start (which has special behaviour)
				internal SplitEnumerator(string text, char separator, bool removeEmpty)
				{
					this.text = text;
					this.separator = separator;
					this.removeEmpty = removeEmpty;
					start = 0;
					end = -1;
				}

				public void Dispose()
				{
				}

				public bool MoveNext()
				{
					// Null or empty text yields no entries at all, not one empty entry.
					if (string.IsNullOrEmpty(text))
						return false;
					do
					{
						// Example: "a," yields "a" then "" without removeEmpty, then stops here
						// once end reaches the length; with removeEmpty it yields only "a".
						if (start >= text.Length || end >= text.Length)
							return false;
						// advance previous end past the last separator (if any), to be the new start
						start = end += 1;
						// look for the *next* index of the specified separator, setting that as the new 'end'
						end = text.IndexOf(separator, end);
						// if no index found, just set end to [rest of] the text
						if (end == -1) end = text.Length;
						// check if we're removing empty entries, and if so check for a 0-length string
						//  loop if we are and we are, otherwise end, which actually ends the sequence
					} while (removeEmpty && start == end);

					// we only actually end (using the above logic) when we are at the very end of the string
					return end >= 0; // note we start with -1, giving a yield of "start" and "end == 0"
				}

				public void Reset()
				{
					start = 0;
					end = -1;
				}

				/// <summary>
				/// Valid only after MoveNext returned true; before that end is -1 and Substring
				/// throws.
				/// </summary>
				public string Current => text.Substring(start, end - start);
				object System.Collections.IEnumerator.Current => Current;
			}
		}

		#endregion
	}
}
