/*
 * An element with type parameters; GenericElementActivator leaves it unchanged when
 * IsActivatedGeneric is set or IsGeneric is false.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IGenericElement : IElement {
		bool IsGeneric { get; }
		bool IsActivatedGeneric { get; }
		IGenericElement GenericTemplate { get; }
		ITypeParameterCollection TypeParameters { get; }
	}
}
