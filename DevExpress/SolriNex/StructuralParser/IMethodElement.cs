namespace DevExpress.SolriNex.StructuralParser {
	public interface IMethodElement : IMemberElement, IWithParameters {
		bool IsConstructor { get; }
		bool IsDestructor { get; }
		/// <summary>
		/// The variable a Basic function declares implicitly under its own name; none in C#.
		/// </summary>
		bool HasImplicitVariable { get; }
		IBaseVariable ImplicitVariable { get; }
		/// <summary>
		/// True for a static method whose first parameter is marked "this".
		/// </summary>
		bool IsExtensionMethod();
	}
}
