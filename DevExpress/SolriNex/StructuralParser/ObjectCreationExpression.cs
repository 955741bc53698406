/*
 * Models a "new" expression: the type reference and the arguments are kept in fields and also
 * added as child nodes, so a tree walk sees the type first and then each argument in the order
 * AddArgument is called.
 */
namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// "new T(args)": the type reference and the arguments are child nodes.
	/// </summary>
	public class ObjectCreationExpression : Expression, IObjectCreationExpression, IWithArguments {
		TypeReferenceExpression _ObjectType;
		ExpressionCollection _Arguments = new ExpressionCollection();

		/// <summary>
		/// A null type gives the element a null name and adds no child node.
		/// </summary>
		public ObjectCreationExpression(TypeReferenceExpression objectType) : base(objectType == null ? null : objectType.Name) {
			_ObjectType = objectType;
			if (objectType != null)
				AddNode(objectType);
		}
		public void AddArgument(Expression argument) {
			_Arguments.Add(argument);
			AddNode(argument);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.ObjectCreationExpression; }
		}
		public ITypeReferenceExpression ObjectType {
			get { return _ObjectType; }
		}
		/// <summary>
		/// No initializer is ever returned; Arguments and Args expose one and the same collection.
		/// </summary>
		public IObjectInitializerExpression ObjectInitializer {
			get { return null; }
		}
		public IExpressionCollection Arguments {
			get { return _Arguments; }
		}
		public IExpressionCollection Args {
			get { return _Arguments; }
		}
	}
}
