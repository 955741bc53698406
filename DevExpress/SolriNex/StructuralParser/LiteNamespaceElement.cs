using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A namespace of the project's source; one element stands for all its declarations, with a
	/// location per declaration. Its types and nested namespaces are its children, the namespace
	/// references declared inside it its globals.
	/// </summary>
	[Serializable]
	class LiteNamespaceElement : LiteElement, INamespaceElement
	{
		LiteElementCollection _Globals;

		public LiteNamespaceElement()
		{
		}

		public LiteNamespaceElement(string name)
			: base(name)
		{
		}

		public void AddGlobal(LiteElement element)
		{
			if (_Globals == null)
				_Globals = new LiteElementCollection();
			LiteElementHelper.AddElement(this, _Globals, element);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _Globals);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements<LiteElementCollection>(ref _Globals, reader);
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Namespace; }
		}

		public ITypeElementCollection Types
		{
			get { return TypeElementCollection.FromChildren(this); }
		}
	}
}
