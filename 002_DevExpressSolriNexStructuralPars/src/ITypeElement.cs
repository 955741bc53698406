namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A type declaration: class, struct, interface, module, enumeration or delegate.
	/// </summary>
	public interface ITypeElement : IMemberElement {
	}
}
