/*
 * A document-side wrapper around a single SourceRange. Implicit conversions in both directions let
 * the two types be used interchangeably, and equality, hashing, the endpoints and IsEmpty all come
 * from the wrapped range.
 */
namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A range of text in a document, from Start up to End.
	/// </summary>
	public struct TextRange {
		/// <summary>
		/// The default value wraps SourceRange.Empty, so IsEmpty is true for it.
		/// </summary>
		public static readonly TextRange Empty = new TextRange();

		SourceRange _Range;

		public TextRange(SourceRange range) {
			_Range = range;
		}

		/// <summary>
		/// Both conversions copy the wrapped range as it is, so a round trip gives back an equal
		/// SourceRange.
		/// </summary>
		public static implicit operator SourceRange(TextRange range) {
			return range.ToSourceRange();
		}
		public static implicit operator TextRange(SourceRange range) {
			return new TextRange(range);
		}

		public SourceRange ToSourceRange() {
			return _Range;
		}

		public static bool operator ==(TextRange a, TextRange b) {
			return a._Range == b._Range;
		}
		public static bool operator !=(TextRange a, TextRange b) {
			return a._Range != b._Range;
		}

		/// <summary>
		/// A boxed SourceRange is not a TextRange, so this returns false for it even when the two
		/// ranges match.
		/// </summary>
		public override bool Equals(object obj) {
			return obj is TextRange && ((TextRange)obj)._Range == _Range;
		}

		public override int GetHashCode() {
			return _Range.GetHashCode();
		}

		public SourcePoint Start {
			get { return _Range.Start; }
		}

		public SourcePoint End {
			get { return _Range.End; }
		}

		public bool IsEmpty {
			get { return _Range.IsEmpty; }
		}
	}
}
