/*
 * A pair of SourcePoints whose tests all go through SourcePoint ordering. Equality and the hash
 * use both points, and Empty is two empty points.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A span of text from Start up to (not including) End.
	/// </summary>
	public struct SourceRange
	{
		public static readonly SourceRange Empty = new SourceRange();

		private SourcePoint _Start;
		private SourcePoint _End;

		public SourceRange(SourcePoint start, SourcePoint end)
		{
			_Start = start;
			_End = end;
		}

		public SourceRange(int startLine, int startOffset, int endLine, int endOffset)
			: this(new SourcePoint(startLine, startOffset), new SourcePoint(endLine, endOffset))
		{
		}

		/// <summary>
		/// Builds a new range from another range's start and end points.
		/// </summary>
		public SourceRange(SourceRange range) : this(range._Start, range._End)
		{
		}

		/// <summary>
		/// The point comparisons rank by line before offset, so (3, 1) lies inside (2, 8)-(4, 0).
		/// </summary>
		public bool Contains(SourcePoint point)
		{
			return point >= _Start && point <= _End;
		}

		/// <summary>
		/// Checks only the other range's two ends, each with Contains(point).
		/// </summary>
		public bool Contains(SourceRange range)
		{
			return Contains(range._Start) && Contains(range._End);
		}

		public override bool Equals(object obj)
		{
			return obj is SourceRange && this == (SourceRange)obj;
		}

		public override int GetHashCode()
		{
			// Shifting the end hash keeps the ranges a-b and b-a from hashing alike, unless a
			// equals b.
			return _Start.GetHashCode() ^ (_End.GetHashCode() << 7);
		}

		public override string ToString()
		{
			return _Start + "-" + _End;
		}

		public static bool operator ==(SourceRange a, SourceRange b) { return a._Start == b._Start && a._End == b._End; }
		public static bool operator !=(SourceRange a, SourceRange b) { return !(a == b); }

		public SourcePoint Start { get { return _Start; } }
		public SourcePoint End { get { return _End; } }
		public bool IsEmpty { get { return _Start.IsEmpty && _End.IsEmpty; } }
	}
}
