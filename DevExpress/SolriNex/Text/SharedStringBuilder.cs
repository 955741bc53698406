/*
 * A thin wrapper over one StringBuilder. Its constructor is internal, so callers obtain instances
 * elsewhere. The Append and Insert methods return the same instance so calls can be chained, and
 * Length exposes the builder's length both for reading and for writing.
 */
using System;
using System.Text;

namespace DevExpress.SolriNex.Text
{
	/// <summary>
	/// A string builder handed out again by its SharedStringBuilderManager, cleared each time.
	/// </summary>
	public class SharedStringBuilder
	{
		private StringBuilder _Builder = new StringBuilder();

		internal SharedStringBuilder()
		{
		}

		/// <summary>
		/// Returns this rather than a new builder, so a chain of calls keeps writing into the same
		/// buffer.
		/// </summary>
		public SharedStringBuilder Append(char value)
		{
			_Builder.Append(value);
			return this;
		}

		public SharedStringBuilder Append(string value)
		{
			_Builder.Append(value);
			return this;
		}

		/// <summary>
		/// The index is a position in the current text and must lie between 0 and Length, otherwise
		/// StringBuilder throws.
		/// </summary>
		public SharedStringBuilder Insert(int index, char value)
		{
			_Builder.Insert(index, value);
			return this;
		}

		public override string ToString()
		{
			return _Builder.ToString();
		}

		public int Length
		{
			get { return _Builder.Length; }
			// Setting 0 empties the builder while keeping its capacity. A value larger than the
			// current length pads the text with '\0' characters.
			set { _Builder.Length = value; }
		}
	}
}
