namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Converts a parsed source tree into the lite elements of the project symbol cache: namespaces,
	/// classes and structs with their ancestors, type parameters and members (methods with their
	/// parameters, properties, fields), and attributes with their arguments. Each element keeps its
	/// location in the project's file; statements, locals and expressions are left out.
	/// </summary>
	class LiteConverter
	{
		static LiteTypeReferenceExpression ConvertType(string typeName)
		{
			return string.IsNullOrEmpty(typeName) ? null : new LiteTypeReferenceExpression(typeName);
		}

		static LiteTypeReferenceExpression ConvertType(ITypeReferenceExpression type)
		{
			return type == null ? null : ConvertType(type.Name);
		}

		static void AddLocation(LiteElement lite, LanguageElement element, SourceRange nameRange)
		{
			SourceFile file = SourceModelUtils.GetSourceFileProxy(element);
			if (file != null)
				lite.AddLocation(file, element.Range, nameRange);
		}

		static LiteElement Create(LanguageElement element)
		{
			if (element is Method)
			{
				Method method = (Method)element;
				return new LiteMethodElement(method.Name, ConvertType(method.MemberType), method.IsConstructor, method.IsExtensionMethod());
			}
			if (element is Property)
				return new LitePropertyElement(element.Name, ConvertType(((Property)element).MemberType));
			if (element is Parameter)
				return new LiteParameterElement(element.Name, ConvertType(((Parameter)element).MemberType), ((Parameter)element).Direction);
			if (element is BaseVariable && !ElementFilters.IsLocal(element))
				return new LiteFieldElement(element.Name, ConvertType(((BaseVariable)element).MemberType));
			if (element is TypeParameter)
				return new LiteTypeParameterElement(element.Name);
			if (element.ElementType == LanguageElementType.Class)
				return new LiteClassElement(element.Name);
			if (element.ElementType == LanguageElementType.Struct)
				return new LiteStructElement(element.Name);
			if (element is IAttributeElement)
				return new LiteAttributeElement(element.Name, ((IAttributeElement)element).Arguments);
			return null;
		}

		void ConvertChildren(LiteElement lite, LanguageElement element)
		{
			if (lite is LitePropertyElement || lite is LiteFieldElement || lite is LiteParameterElement)
				return;
			foreach (IElement node in element.Nodes)
			{
				LanguageElement child = node as LanguageElement;
				if (child == null || (lite is LiteMethodElement && !(child is Parameter)))
					continue;
				LiteElement liteChild = ConvertElement(child);
				if (liteChild != null)
					lite.AddChild(liteChild);
			}
		}

		static void CopyType(LiteTypeElement liteType, TypeDeclaration type)
		{
			liteType.SetPrimaryAncestor(ConvertType(type.PrimaryAncestor));
			for (int i = 0; i < type.SecondaryAncestors.Count; i++)
				liteType.AddSecondaryAncestor(ConvertType(type.SecondaryAncestors[i]));
		}

		public LiteElement ConvertElement(LanguageElement element)
		{
			if (element == null)
				return null;
			if (element is Namespace)
				return RequestNamespace((Namespace)element);
			LiteElement result = Create(element);
			if (result == null)
				return null;
			Member member = element as Member;
			LiteMemberElement liteMember = result as LiteMemberElement;
			if (member != null && liteMember != null)
			{
				liteMember.Visibility = member.Visibility;
				liteMember.IsStatic = member.IsStatic;
				liteMember.IsAbstract = member.IsAbstract;
				liteMember.IsVirtual = member.IsVirtual;
				liteMember.IsNew = member.IsNew;
			}
			if (result is LiteTypeElement && element is TypeDeclaration)
				CopyType((LiteTypeElement)result, (TypeDeclaration)element);
			AddLocation(result, element, element.NameRange);
			ConvertChildren(result, element);
			return result;
		}

		/// <summary>
		/// A dotted namespace ("A.B") becomes one lite namespace per part, each nested in the one
		/// before and located at the declaration, with the part's own name range when the name is
		/// written on one line as it is; the declaration's content goes into the last. The
		/// outermost is returned.
		/// </summary>
		public LiteElement RequestNamespace(Namespace ns)
		{
			if (ns == null)
				return null;
			LiteNamespaceElement outer = null;
			LiteNamespaceElement inner = null;
			SourceRange nameRange = ns.NameRange;
			bool splitRange = nameRange.Start.Line == nameRange.End.Line && nameRange.End.Offset - nameRange.Start.Offset == ns.Name.Length;
			int offset = nameRange.Start.Offset;
			foreach (string part in ns.Name.Split('.'))
			{
				LiteNamespaceElement lite = new LiteNamespaceElement(part);
				AddLocation(lite, ns, splitRange ? new SourceRange(nameRange.Start.Line, offset, nameRange.Start.Line, offset + part.Length) : nameRange);
				offset += part.Length + 1;
				if (inner == null)
					outer = lite;
				else
					inner.AddChild(lite);
				inner = lite;
			}
			ConvertChildren(inner, ns);
			return outer;
		}
	}
}
