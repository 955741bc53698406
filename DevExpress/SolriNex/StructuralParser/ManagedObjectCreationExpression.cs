namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A C++/CLI gcnew expression: creates a managed object.
	/// </summary>
	public class ManagedObjectCreationExpression : ObjectCreationExpression {
		public ManagedObjectCreationExpression(TypeReferenceExpression objectType) : base(objectType) {
		}
	}
}
