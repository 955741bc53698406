/*
 * An ordered line-and-offset position. CompareTo ranks by line first and by offset only within the
 * same line, and Equals and every comparison operator are built on that one method. Empty, the
 * default value, is (0, 0), which IsEmpty tests for.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A position in text: a one-based line and a one-based offset within that line.
	/// </summary>
	public struct SourcePoint : IComparable
	{
		public static readonly SourcePoint Empty = new SourcePoint();

		private int _Line;
		private int _Offset;

		public SourcePoint(int line, int offset)
		{
			_Line = line;
			_Offset = offset;
		}

		/// <summary>
		/// Line decides first, so (2, 90) sorts before (3, 1).
		/// </summary>
		public int CompareTo(SourcePoint other)
		{
			if (_Line != other._Line)
				return _Line.CompareTo(other._Line);
			return _Offset.CompareTo(other._Offset);
		}

		/// <summary>
		/// Unboxes the argument, so passing anything other than a SourcePoint throws instead of
		/// returning an ordering.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			return CompareTo((SourcePoint)obj);
		}

		public override bool Equals(object obj)
		{
			return obj is SourcePoint && CompareTo((SourcePoint)obj) == 0;
		}

		public override int GetHashCode()
		{
			// For example, (2, 5) hashes to (2 << 12) ^ 5 = 8197. Equal points always give equal
			// hashes.
			return (_Line << 12) ^ _Offset;
		}

		public override string ToString()
		{
			return "(" + _Line + ", " + _Offset + ")";
		}

		public static bool operator ==(SourcePoint a, SourcePoint b) { return a.CompareTo(b) == 0; }
		public static bool operator !=(SourcePoint a, SourcePoint b) { return a.CompareTo(b) != 0; }
		public static bool operator <(SourcePoint a, SourcePoint b) { return a.CompareTo(b) < 0; }
		public static bool operator >(SourcePoint a, SourcePoint b) { return a.CompareTo(b) > 0; }
		public static bool operator <=(SourcePoint a, SourcePoint b) { return a.CompareTo(b) <= 0; }
		public static bool operator >=(SourcePoint a, SourcePoint b) { return a.CompareTo(b) >= 0; }

		public int Line { get { return _Line; } }
		public int Offset { get { return _Offset; } }
		/// <summary>
		/// A parsed position has a line of at least one, so only the default (0, 0) counts as
		/// empty.
		/// </summary>
		public bool IsEmpty { get { return _Line == 0 && _Offset == 0; } }
	}
}
