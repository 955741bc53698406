namespace DevExpress.SolriNex.StructuralParser {
	// The modifiers and the declared type name of a member, as the resolver reads them.
	public abstract partial class Member {
		bool _IsStatic;
		bool _IsAbstract;
		bool _IsVirtual;
		bool _IsNew;
		IExpression _NameQualifier;
		TypeReferenceExpression _Type;

		/// <summary>
		/// The type name the member was declared with ("int", "List&lt;T&gt;"); null for types and
		/// namespaces.
		/// </summary>
		public string MemberType {
			get { return _MemberType; }
		}
		/// <summary>
		/// The declared type as a reference standing under the member, so it resolves in the
		/// member's scope; a dotted name becomes a chain of qualified references.
		/// </summary>
		public ITypeReferenceExpression Type {
			get {
				if (_Type == null && !string.IsNullOrEmpty(_MemberType)) {
					TypeReferenceExpression reference = null;
					foreach (string part in _MemberType.Split('.'))
						reference = new TypeReferenceExpression(reference, part);
					reference.SetParent(this);
					_Type = reference;
				}
				return _Type;
			}
		}
		public IExpression NameQualifier {
			get { return _NameQualifier; }
			set { _NameQualifier = value; }
		}
		public bool IsStatic {
			get { return _IsStatic; }
			set { _IsStatic = value; }
		}
		public bool IsAbstract {
			get { return _IsAbstract; }
			set { _IsAbstract = value; }
		}
		public bool IsVirtual {
			get { return _IsVirtual; }
			set { _IsVirtual = value; }
		}
		public bool IsNew {
			get { return _IsNew; }
			set { _IsNew = value; }
		}
	}
}
