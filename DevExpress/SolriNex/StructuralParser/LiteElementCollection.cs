using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The children of a lite element, in the order they were added.
	/// </summary>
	[Serializable]
	class LiteElementCollection : CollectionBase
	{
		public int Add(LiteElement element)
		{
			return List.Add(element);
		}

		public void Remove(LiteElement element)
		{
			List.Remove(element);
		}

		/// <summary>
		/// A new collection of the same kind holding a clone of each element; the clones are not
		/// parented yet.
		/// </summary>
		public LiteElementCollection DeepClone(ElementCloneOptions options)
		{
			LiteElementCollection result = LiteCollectionRegistry.CreateInstance(LiteCollectionRegistry.GetCollectionType(this));
			foreach (LiteElement element in List)
				result.Add(element.Clone(options));
			return result;
		}

		public static implicit operator IElementCollection(LiteElementCollection elements)
		{
			return elements == null ? null : elements.ToIElementCollection();
		}

		public IElementCollection ToIElementCollection()
		{
			IElementCollection result = new IElementCollection();
			foreach (LiteElement element in List)
				result.Add(element);
			return result;
		}

		public LiteElement this[int index]
		{
			get { return (LiteElement)List[index]; }
		}
	}
}
