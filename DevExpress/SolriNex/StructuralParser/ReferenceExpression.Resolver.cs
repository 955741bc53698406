namespace DevExpress.SolriNex.StructuralParser {
	// The dotted signature of a reference and the kinds the resolver tells apart.
	public abstract partial class ReferenceExpression {
		IExpression IWithSource.Source {
			get { return Source; }
		}
		/// <summary>
		/// The qualifier written between source and name (C++ "A::B"); none in a C#-like tree.
		/// </summary>
		public IExpression NameQualifier {
			get { return null; }
		}
		/// <summary>
		/// True for a C++ pointer-to-member operator; never in a C#-like tree.
		/// </summary>
		public bool IsMulOperator {
			get { return false; }
		}
		/// <summary>
		/// The whole dotted name: the source's signature, a dot, and the name ("a.b.c").
		/// </summary>
		public string FullSignature {
			get {
				IReferenceExpression source = Source as IReferenceExpression;
				return source == null ? Name : source.FullSignature + "." + Name;
			}
		}
	}
}
