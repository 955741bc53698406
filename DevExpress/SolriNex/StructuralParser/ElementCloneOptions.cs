using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Options for cloning lite elements; Default copies the element with its children.
	/// </summary>
	[Serializable]
	public class ElementCloneOptions
	{
		public static readonly ElementCloneOptions Default = new ElementCloneOptions();
	}
}
