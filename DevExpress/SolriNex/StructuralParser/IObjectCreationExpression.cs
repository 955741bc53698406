/*
 * An object creation expression exposing the created ObjectType, its Arguments and its
 * ObjectInitializer.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IObjectCreationExpression : IExpression {
		ITypeReferenceExpression ObjectType { get; }
		IObjectInitializerExpression ObjectInitializer { get; }
		IExpressionCollection Arguments { get; }
	}
}
