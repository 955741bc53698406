/*
 * Holds a method from the project's source in lite form. The constructor and extension flags are
 * stored alongside the base name and return type. They are copied on clone, and after the base
 * data they are written as two booleans and read back in the same order. The parameter list is not
 * stored but is rebuilt from the children on each request.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite method of the project's source; its parameters are its children.
	/// </summary>
	[Serializable]
	class LiteMethodElement : LiteSolidElement, IMethodElement
	{
		bool _IsConstructor;
		bool _IsExtension;

		public LiteMethodElement()
		{
		}

		public LiteMethodElement(string name, LiteTypeReferenceExpression returnType, bool isConstructor, bool isExtension)
			: base(name, returnType)
		{
			_IsConstructor = isConstructor;
			_IsExtension = isExtension;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			// The source must be a LiteMethodElement, because this direct cast throws for any
			// other type.
			LiteMethodElement method = (LiteMethodElement)source;
			_IsConstructor = method._IsConstructor;
			_IsExtension = method._IsExtension;
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The constructor flag is written first and then the extension flag; ReadData reads
			// them in this order.
			writer.Write(_IsConstructor);
			writer.Write(_IsExtension);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_IsConstructor = reader.ReadBoolean();
			_IsExtension = reader.ReadBoolean();
		}

		public bool IsExtensionMethod()
		{
			return _IsExtension;
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Method; }
		}

		public bool IsConstructor
		{
			get { return _IsConstructor; }
		}

		public bool IsDestructor
		{
			get { return false; }
		}

		public bool HasImplicitVariable
		{
			get { return false; }
		}

		public IBaseVariable ImplicitVariable
		{
			get { return null; }
		}

		public IParameterElementCollection Parameters
		{
			get
			{
				// A new collection is built on each call. Children that are not parameters are
				// skipped, and the parameters keep their child order.
				ParameterElementCollection parameters = new ParameterElementCollection();
				foreach (IElement child in Children)
					if (child is IParameterElement)
						parameters.Add((IParameterElement)child);
				return parameters;
			}
		}
	}
}
