using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Adds and replaces children in a lite element's collections, keeping their parent links.
	/// </summary>
	static class LiteElementHelper
	{
		public static void AddElement(LiteElement parent, IList collection, LiteElement element)
		{
			if (element == null)
				return;
			element.SetParent(parent);
			collection.Add(element);
		}

		public static void AddElements(LiteElement parent, IList collection, IList elements)
		{
			foreach (LiteElement element in elements)
				AddElement(parent, collection, element);
		}

		public static bool Contains(IList collection, LiteElement element)
		{
			return collection != null && collection.Contains(element);
		}

		/// <summary>
		/// The new element takes the old one's place and parent.
		/// </summary>
		public static void Replace(IList collection, LiteElement oldElement, LiteElement newElement)
		{
			int index = collection.IndexOf(oldElement);
			if (index < 0)
				return;
			if (newElement != null)
				newElement.SetParent(oldElement.Parent);
			collection[index] = newElement;
		}
	}
}
