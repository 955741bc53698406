/*
 * Defines the compiled-assembly members that carry parameters: an indexer and a family of method
 * classes. LiteMetaDataWithParametersElement keeps its parameter list beside the children, parents
 * each parameter to itself, deep-clones the list and writes it after the base data. The method
 * classes add nothing but their class, which IsConstructor and IsDestructor test.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	#region LiteMetaDataWithParametersElement
	/// <summary>
	/// A member with parameters: a method or an indexer. The parameters follow the member type in
	/// the binary form.
	/// </summary>
	[Serializable]
	abstract class LiteMetaDataWithParametersElement : LiteMetaDataTypedMemberElement, IWithParameters
	{
		/// <summary>
		/// Null until the first parameter is added or read; until then Parameters gives an empty
		/// collection.
		/// </summary>
		LiteElementCollection _Parameters;

		public void AddParameter(LiteMetaDataParameterElement parameter)
		{
			if (_Parameters == null)
				_Parameters = new LiteElementCollection();
			// AddElement skips a null parameter.
			LiteElementHelper.AddElement(this, _Parameters, parameter);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LiteMetaDataWithParametersElement member = source as LiteMetaDataWithParametersElement;
			// When the source has no parameters, the list stays as it was, which is null on a
			// freshly created clone.
			if (member == null || member._Parameters == null)
				return;
			_Parameters = member._Parameters.DeepClone(options);
			// DeepClone leaves the clones without a parent, so this links them to this member.
			SetParent(_Parameters);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// Written after everything the base classes write, at the point where ReadData expects
			// it; a null list is written as a count of zero.
			Write(writer, _Parameters);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// A zero count leaves _Parameters null.
			ReadElements<LiteElementCollection>(ref _Parameters, reader);
		}

		public IParameterElementCollection Parameters
		{
			get
			{
				// A new collection is built on each call, so callers may change it without
				// touching the member.
				ParameterElementCollection parameters = new ParameterElementCollection();
				if (_Parameters != null)
					foreach (IParameterElement parameter in _Parameters)
						parameters.Add(parameter);
				return parameters;
			}
		}
	}
	#endregion

	#region LiteMetaDataIndexerPropertyElement
	/// <summary>
	/// Reports itself as a Property, so the resolver treats it as a property that also has
	/// parameters.
	/// </summary>
	[Serializable]
	class LiteMetaDataIndexerPropertyElement : LiteMetaDataWithParametersElement, IPropertyElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Property; }
		}
	}
	#endregion

	#region LiteMetaDataMethodElement
	/// <summary>
	/// A method of a compiled assembly; the kinds below differ only in their class.
	/// </summary>
	[Serializable]
	abstract partial class LiteMetaDataMethodElement : LiteMetaDataWithParametersElement, IMethodElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Method; }
		}
	}
	#endregion

	#region LiteMetaDataProcedureElement
	/// <summary>
	/// These empty subclasses exist so that each kind survives Clone, which recreates the exact
	/// runtime class.
	/// </summary>
	[Serializable]
	class LiteMetaDataProcedureElement : LiteMetaDataMethodElement
	{
	}
	#endregion

	#region LiteMetaDataProcedurePrototype
	[Serializable]
	class LiteMetaDataProcedurePrototype : LiteMetaDataMethodElement
	{
	}
	#endregion

	#region LiteMetaDataFunctionElement
	[Serializable]
	class LiteMetaDataFunctionElement : LiteMetaDataMethodElement
	{
	}
	#endregion

	#region LiteMetaDataFunctionPrototype
	[Serializable]
	class LiteMetaDataFunctionPrototype : LiteMetaDataMethodElement
	{
	}
	#endregion

	#region LiteMetaDataConstructorElement
	/// <summary>
	/// IsConstructor is true for this class and for the prototype below.
	/// </summary>
	[Serializable]
	class LiteMetaDataConstructorElement : LiteMetaDataMethodElement
	{
	}
	#endregion

	#region LiteMetaDataConstructorPrototype
	[Serializable]
	class LiteMetaDataConstructorPrototype : LiteMetaDataMethodElement
	{
	}
	#endregion

	#region LiteMetaDataDestructorElement
	/// <summary>
	/// IsDestructor is true for the destructor and finalizer classes, elements and prototypes
	/// alike.
	/// </summary>
	[Serializable]
	class LiteMetaDataDestructorElement : LiteMetaDataMethodElement
	{
	}
	#endregion

	#region LiteMetaDataDestructorPrototype
	[Serializable]
	class LiteMetaDataDestructorPrototype : LiteMetaDataMethodElement
	{
	}
	#endregion

	#region LiteMetaDataFinalizerElement
	[Serializable]
	class LiteMetaDataFinalizerElement : LiteMetaDataMethodElement
	{
	}
	#endregion

	#region LiteMetaDataFinalizerPrototype
	[Serializable]
	class LiteMetaDataFinalizerPrototype : LiteMetaDataMethodElement
	{
	}
	#endregion
}
