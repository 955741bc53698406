namespace DevExpress.SolriNex.StructuralParser {
	// A property's accessors are Method nodes named get and set; parameters make it indexed.
	public partial class Property {
		IMethodElement FindAccessor(string name) {
			foreach (IElement child in Children)
				if (child is IMethodElement && child.Name == name)
					return (IMethodElement)child;
			return null;
		}
		public bool IsIndexed {
			get {
				foreach (IElement child in Children)
					if (child is IParameterElement)
						return true;
				return false;
			}
		}
		public IMethodElement GetMethod {
			get { return FindAccessor("get"); }
		}
		public IMethodElement SetMethod {
			get { return FindAccessor("set"); }
		}
	}
}
