using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Follows ranges through a set of replacements.
	/// </summary>
	public class DocumentHistory
	{
		/// <summary>
		/// Returns where each range lies after every range was replaced by single-line text of the
		/// given length: the ranges that follow an edit move with it.
		/// </summary>
		public SourceRange[] UpdateRanges(SourceRange[] ranges, int[] newLengths)
		{
			int count = ranges.Length;
			SourcePoint[] starts = new SourcePoint[count];
			SourcePoint[] ends = new SourcePoint[count];
			int[] order = new int[count];
			for (int i = 0; i < count; i++)
			{
				starts[i] = ranges[i].Start;
				ends[i] = ranges[i].End;
				order[i] = i;
			}
			Array.Sort(order, delegate(int a, int b) { return starts[a].CompareTo(starts[b]); });

			SourceRange[] result = new SourceRange[count];
			for (int k = 0; k < count; k++)
			{
				int i = order[k];
				SourcePoint oldEnd = ends[i];
				SourcePoint newEnd = new SourcePoint(starts[i].Line, starts[i].Offset + newLengths[i]);
				result[i] = new SourceRange(starts[i], newEnd);
				for (int m = k + 1; m < count; m++)
				{
					int j = order[m];
					starts[j] = Move(starts[j], oldEnd, newEnd);
					ends[j] = Move(ends[j], oldEnd, newEnd);
				}
			}
			return result;
		}

		private static SourcePoint Move(SourcePoint point, SourcePoint oldEnd, SourcePoint newEnd)
		{
			if (point < oldEnd)
				return point;
			if (point.Line == oldEnd.Line)
				return new SourcePoint(newEnd.Line, newEnd.Offset + point.Offset - oldEnd.Offset);
			return new SourcePoint(point.Line - oldEnd.Line + newEnd.Line, point.Offset);
		}
	}
}
