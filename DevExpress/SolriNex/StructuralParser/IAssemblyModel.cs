namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The types read from a referenced assembly.
	/// </summary>
	public interface IAssemblyModel {
		string Name { get; }
		IElement Assembly { get; }
		string[] FriendAssemblyNames { get; }
		IElement FindElementByFullName(string fullName, bool caseSensitive);
		/// <summary>
		/// Loads the members of an element that was read lazily (only its name at first).
		/// </summary>
		void CompleteElement(IElement element, bool full);
		void CompleteElementIfNeeded(IElement element);
	}
}
