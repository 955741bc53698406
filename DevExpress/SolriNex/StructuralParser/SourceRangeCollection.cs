/*
 * A CollectionBase list of SourceRange values, filled through InnerList.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	public class SourceRangeCollection : CollectionBase
	{
		public int Add(SourceRange range)
		{
			// Returns the index the range was stored at.
			return InnerList.Add(range);
		}

		public void CopyTo(SourceRange[] array, int index)
		{
			InnerList.CopyTo(array, index);
		}
	}
}
