/*
 * Maps a lite collection object to a CollectionType code and back, so that a collection of the
 * right class can be recreated from its code.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Maps element collection classes to their one-byte codes and back.
	/// </summary>
	static class LiteCollectionRegistry
	{
		public static CollectionType GetCollectionType(LiteElementCollection collection)
		{
			// Only the attribute subclass gets its own code; any other collection, including
			// another subclass, maps to ElementCollection.
			if (collection is LiteAttributeElementCollection)
				return CollectionType.AttributeElementCollection;
			return CollectionType.ElementCollection;
		}

		public static LiteElementCollection CreateInstance(CollectionType collectionType)
		{
			switch (collectionType)
			{
				case CollectionType.ElementCollection:
					return new LiteElementCollection();
				case CollectionType.AttributeElementCollection:
					return new LiteAttributeElementCollection();
			}
			// An unknown code gives null rather than throwing, so a caller has to check the
			// result.
			return null;
		}
	}
}
