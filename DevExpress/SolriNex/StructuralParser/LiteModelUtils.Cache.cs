using System;

namespace DevExpress.SolriNex.StructuralParser
{
	// The location test the project symbol cache merges declarations with.
	static partial class LiteModelUtils
	{
		/// <summary>
		/// True when the element's first location (file and range) is one the lite element already
		/// has.
		/// </summary>
		public static bool LocationsAreEqual(IElement lite, IElement element)
		{
			if (lite == null || element == null || element.FirstFile == null)
				return false;
			for (int i = 0; i < lite.Files.Count; i++)
				if (String.Compare(lite.Files[i].Name, element.FirstFile.Name, StringComparison.OrdinalIgnoreCase) == 0 &&
					lite.Ranges[i].ToSourceRange() == element.FirstRange)
					return true;
			return false;
		}
	}
}
