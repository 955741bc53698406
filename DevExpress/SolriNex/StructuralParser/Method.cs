namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A method; its parameters are the Parameter nodes added to it.
	/// </summary>
	public partial class Method : Member, IMethodElement {
		public Method(string returnType, string name) : base(returnType, name) {
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.Method; }
		}

		public IParameterElementCollection Parameters {
			get {
				ParameterElementCollection parameters = new ParameterElementCollection();
				foreach(IElement node in Children)
					if(node is IParameterElement)
						parameters.Add((IParameterElement)node);
				return parameters;
			}
		}
	}
}
