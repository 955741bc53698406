/*
 * Builds three trees of lite elements, writes them with a BinaryWriter, reads them back with
 * LiteElement.Read and compares a text dump of both sides. The dump walks each element
 * recursively, printing what the binary form keeps and asserting that every child and parameter
 * points back at its parent. A lost field or a broken parent link therefore makes the two dumps
 * differ or an assertion fail. Other tests check that the registry maps each enum kind to an
 * instance and back, that metadata elements drop locations, that Clone copies into an unparented
 * element, and that unknown codes fail on read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.MetaData;
using Xunit;

// The lite elements and their binary form: metadata kinds come from LiteMetaDataElementRegistry,
// the others (array and anonymous types) from LiteElement.Read.
public class LiteElementTests
{
	/// <summary>
	/// A bare property read is not a valid C# statement, so GC.KeepAlive only gives Instance a
	/// place to be read; the static constructor runs before the first test of this class.
	/// </summary>
	static LiteElementTests()
	{
		// The registry takes each class once per process: the program's own path registers them,
		// when AssemblyReferenceManager is first created.
		GC.KeepAlive(AssemblyReferenceManager.Instance);
	}

	/// <summary>
	/// Sets a simple type reference named typeName as the member type and hands back the same
	/// member, so it can be built inline inside AddChild or AddParameter; the generic return keeps
	/// the caller's static type, which is why the result stored in add can still take parameters.
	/// </summary>
	static T Typed<T>(T member, string typeName) where T : LiteMetaDataTypedMemberElement
	{
		member.SetMemberType(new LiteMetaDataSimpleTypeReferenceExpression { Name = typeName });
		return member;
	}

	// namespace N { [Serializable] public sealed class C : Object { Int32 _f; const Int32 Max;
	//   List<String> P; Int32[,] Grid; public Int32 Add(Int32 a, ref Int32 b); } }
	static LiteMetaDataNamespaceElement BuildNamespace()
	{
		LiteMetaDataNamespaceElement ns = new LiteMetaDataNamespaceElement { Name = "N" };
		LiteMetaDataClassElement c = new LiteMetaDataClassElement { Name = "C", Visibility = MemberVisibility.Public, IsSealed = true };
		c.SetPrimaryAncestor(new LiteMetaDataQualifiedTypeReferenceExpression { Name = "System.Object" });
		// Dump reads PrimaryAncestor and SecondaryAncestors[0] of every type element, so a class
		// here needs both or the dump throws.
		c.AddSecondaryAncestor(new LiteMetaDataSimpleTypeReferenceExpression { Name = "IDisposable" });
		c.AddAttribute(new LiteMetaDataAttributeElement { Name = "Serializable" });
		ns.AddChild(c);
		c.AddChild(Typed(new LiteMetaDataFieldElement { Name = "_f" }, "Int32"));
		c.AddChild(Typed(new LiteMetaDataFieldConstElement { Name = "Max", IsStatic = true }, "Int32"));
		LiteMetaDataSimpleGenericTypeReferenceExpression list = new LiteMetaDataSimpleGenericTypeReferenceExpression { Name = "List" };
		list.AddTypeArgument(new LiteMetaDataSimpleTypeReferenceExpression { Name = "String" });
		LiteMetaDataPropertyElement p = new LiteMetaDataPropertyElement { Name = "P" };
		p.SetMemberType(list);
		c.AddChild(p);
		LiteMetaDataFieldElement grid = new LiteMetaDataFieldElement { Name = "Grid" };
		// A rank-2 array of Int32; Dump prints it as "rank 2 of Int32", which the round-trip test
		// looks for.
		grid.SetMemberType(new LiteMetaDataArrayTypeReferenceExpression(new LiteMetaDataSimpleTypeReferenceExpression { Name = "Int32" }, 2) { Name = "Int32[,]" });
		c.AddChild(grid);
		// Add is the class's fifth child after _f, Max, P and Grid, so it is Children[4] when the
		// read tree is checked.
		LiteMetaDataFunctionElement add = Typed(new LiteMetaDataFunctionElement { Name = "Add", Visibility = MemberVisibility.Public, IsVirtual = true }, "Int32");
		add.AddParameter(Typed(new LiteMetaDataParameterElement { Name = "a" }, "Int32"));
		// The Ref direction shows in the dump as the "(Ref)" prefix of this parameter's line.
		add.AddParameter(Typed(new LiteMetaDataParameterElement { Name = "b", Direction = ArgumentDirection.Ref }, "Int32"));
		c.AddChild(add);
		return ns;
	}

	static TextRange Range(int line, int start, int end)
	{
		// A single-line range from column start to column end; Range(3, 5, 20) dumps as (3, 5)-(3,
		// 20).
		return new TextRange(new SourceRange(line, start, line, end));
	}

	// Everything the binary form keeps, one line per element, children indented.
	static void Dump(StringBuilder text, IElement element, string indent)
	{
		LiteElement lite = (LiteElement)element;
		text.Append(indent).Append(lite.GetType().Name).Append(' ').Append(lite.Name).Append(' ').Append(lite.ElementType);
		// Files, Ranges and NameRanges are parallel lists read by the same index; each location
		// adds " @file(range)(name range)".
		for (int i = 0; i < lite.Files.Count; i++)
			text.Append(" @").Append(lite.Files[i].Name).Append(lite.Ranges[i].ToSourceRange()).Append(lite.NameRanges[i].ToSourceRange());
		LiteMetaDataMemberElement member = lite as LiteMetaDataMemberElement;
		if (member != null)
			text.Append(' ').Append(member.Visibility).Append(member.IsSealed ? " sealed" : "").Append(member.IsVirtual ? " virtual" : "")
				.Append(member.IsStatic ? " static" : "").Append(member.IsConst ? " const" : "").Append(" [").Append(member.Attributes.Count).Append(']');
		if (lite is LiteMemberElement)
			text.Append(' ').Append(((LiteMemberElement)lite).Visibility);
		LiteMetaDataTypedMemberElement typed = lite as LiteMetaDataTypedMemberElement;
		// The member type goes on the following lines, four spaces deeper, which is why the
		// expected lines for Add, b and Grid end in " :" and a line break.
		if (typed != null && typed.MemberType != null)
			Dump(text.Append(" :\n"), typed.MemberType, indent + "    ");
		LiteMetaDataTypeElement type = lite as LiteMetaDataTypeElement;
		if (type != null)
			text.Append(" : ").Append(((LiteElement)type.PrimaryAncestor).Name).Append(", ").Append(((LiteElement)type.SecondaryAncestors[0]).Name);
		// Only the first type argument is printed, so List<String> shows as " <String>".
		if (lite is LiteMetaDataGenericTypeReferenceExpression)
			text.Append(" <").Append(((LiteElement)((LiteMetaDataGenericTypeReferenceExpression)lite).TypeArguments[0]).Name).Append('>');
		if (lite is LiteMetaDataArrayTypeReferenceExpression)
			text.Append(" rank ").Append(((LiteMetaDataArrayTypeReferenceExpression)lite).Rank).Append(" of ").Append(((LiteMetaDataArrayTypeReferenceExpression)lite).BaseType.Name);
		if (lite is LiteArrayTypeElement)
			text.Append(" rank ").Append(((LiteArrayTypeElement)lite).Rank);
		if (lite is LitePropertyElement)
			text.Append(" : ").Append(((LitePropertyElement)lite).MemberType.Name);
		// Each parameter starts a new line whose indent carries its direction in parentheses, so a
		// ref parameter's line has "(Ref)" right before its class name.
		if (lite is IWithParameters)
			for (int i = 0; i < ((IWithParameters)lite).Parameters.Count; i++)
			{
				IParameterElement parameter = ((IWithParameters)lite).Parameters[i];
				Assert.Same(lite, parameter.Parent);
				Dump(text.Append('\n'), parameter, indent + "  (" + parameter.Direction + ")");
			}
		text.Append('\n');
		// Children follow the element's own line, two spaces deeper, so sibling order in the dump
		// is the order of Children.
		foreach (IElement child in lite.Children)
		{
			Assert.Same(lite, child.Parent);
			Dump(text, child, indent + "  ");
		}
	}

	static string Dump(IEnumerable<LiteElement> roots)
	{
		StringBuilder text = new StringBuilder();
		foreach (LiteElement root in roots)
			Dump(text, root, "");
		return text.ToString();
	}

	[Fact]
	public void RegistryCreatesEachKindItLists()
	{
		// The literal 0 converts to the enum; no element is registered for it, so CreateInstance
		// gives null.
		Assert.Null(LiteMetaDataElementRegistry.CreateInstance(0));
		foreach (LiteMetaDataElementType kind in Enum.GetValues(typeof(LiteMetaDataElementType)))
		{
			LiteMetaDataElement element = LiteMetaDataElementRegistry.CreateInstance(kind);
			Assert.NotNull(element);
			// Each listed kind must map back to itself, so a class registered under the wrong kind
			// fails here.
			Assert.Equal(kind, LiteMetaDataElementRegistry.GetMetaDataElementType(element));
		}
	}

	[Fact]
	public void TreeWrittenAndReadBackIsEqual()
	{
		// The array has no base type and two locations in two files, both of which must survive
		// the round trip.
		LiteArrayTypeElement array = new LiteArrayTypeElement(null, 2) { Name = "Int32[,]", Visibility = MemberVisibility.Public };
		array.AddLocation(new SourceFile(@"c:\p\a.cs"), Range(3, 5, 20), Range(3, 5, 10));
		array.AddLocation(new SourceFile(@"c:\p\b.cs"), Range(7, 1, 9), Range(7, 1, 6));
		LiteAnonymousTypeElement anonymous = new LiteAnonymousTypeElement();
		anonymous.AddLocation(new SourceFile(@"c:\p\a.cs"), Range(12, 10, 40), Range(12, 10, 13));
		anonymous.AddMember(new LitePropertyElement("Name", new LiteTypeReferenceExpression("String")));
		anonymous.AddMember(new LitePropertyElement("Age", new LiteTypeReferenceExpression("Int32")));
		LiteElement[] roots = { BuildNamespace(), array, anonymous };

		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		foreach (LiteElement root in roots)
			root.Write(writer);
		// A null element is written after the three roots, and reading it back gives null, which
		// the fourth Read checks.
		LiteMetaDataElement.Write(writer, null);
		stream.Position = 0;
		BinaryReader reader = new BinaryReader(stream);
		// Reads come back in write order: the namespace, the array, then the anonymous type.
		LiteElement[] read = { LiteElement.Read(reader), LiteElement.Read(reader), LiteElement.Read(reader) };
		Assert.Null(LiteElement.Read(reader));
		// Every byte written has been consumed, so no element wrote more than it read back.
		Assert.Equal(stream.Length, stream.Position);

		string expected = Dump(roots);
		Assert.Equal(expected, Dump(read));
		Assert.Contains("LiteMetaDataFunctionElement Add Method Public virtual [0] :\n", expected);
		Assert.Contains("(Ref)LiteMetaDataParameterElement b Parameter Param [0] :", expected);
		// Grid was given no visibility and dumps as Private.
		Assert.Contains("Grid Variable Private [0] :\n", expected);
		Assert.Contains("rank 2 of Int32", expected);
		Assert.Contains(@"LiteArrayTypeElement Int32[,] TypeDeclaration @c:\p\a.cs(3, 5)-(3, 20)(3, 5)-(3, 10) @c:\p\b.cs(7, 1)-(7, 9)(7, 1)-(7, 6) Public rank 2", expected);
		Assert.Contains("  LitePropertyElement Age Property Private : Int32", expected);
		// Children[0] is class C and its Children[4] is Add; the signature lists parameter types
		// only, with no names and no ref.
		Assert.Equal("Add(Int32, Int32)", ((LiteMetaDataMemberElement)read[0].Children[0].Children[4]).Signature);
	}

	[Fact]
	public void MetaDataElementsKeepNoLocations()
	{
		LiteMetaDataClassElement c = new LiteMetaDataClassElement { Name = "C" };
		// A metadata element ignores AddLocation, so its location lists stay empty.
		c.AddLocation(new SourceFile("a.cs"), Range(1, 1, 5), Range(1, 1, 2));
		Assert.Equal(0, c.Files.Count);
		Assert.Null(c.FirstFile);
	}

	[Fact]
	public void CloneCopiesDataAndReparentsClonedMembers()
	{
		LiteAnonymousTypeElement anonymous = new LiteAnonymousTypeElement();
		anonymous.AddLocation(new SourceFile("a.cs"), Range(2, 1, 9), Range(2, 1, 4));
		anonymous.AddMember(new LitePropertyElement("Name", new LiteTypeReferenceExpression("String")));
		LiteAnonymousTypeElement clone = (LiteAnonymousTypeElement)anonymous.Clone();
		Assert.Equal(Dump(new LiteElement[] { anonymous }), Dump(new LiteElement[] { clone }));
		// Equal dumps with distinct member objects show the members were cloned, and Dump's parent
		// checks show each cloned member points at the clone.
		Assert.NotSame(anonymous.Children[0], clone.Children[0]);

		LiteMetaDataNamespaceElement ns = BuildNamespace();
		LiteMetaDataClassElement c = (LiteMetaDataClassElement)ns.Children[0];
		LiteMetaDataClassElement copy = (LiteMetaDataClassElement)c.Clone();
		// The source class sits under ns, yet its clone starts with no parent.
		Assert.Null(copy.Parent);
		Assert.Equal(Dump(new LiteElement[] { c }), Dump(new LiteElement[] { copy }));
		// Flags are copied, not shared: changing the clone leaves the original sealed.
		copy.IsSealed = false;
		Assert.True(c.IsSealed);
	}

	[Fact]
	public void UnknownElementTypeInStreamTakesTheErrorPath()
	{
		// An unknown code makes CreateInstance return null and Read fails on it; a kind missing from
		// the registry cannot be written.
		foreach (byte code in new byte[] { 77, 200 })
		{
			// Codes 77 and 200 are both outside the registry; the general reader and the metadata
			// reader both throw on them.
			Assert.Throws<NullReferenceException>(() => LiteElement.Read(new BinaryReader(new MemoryStream(new byte[] { code, 1, (byte)'X' }))));
			Assert.Throws<NullReferenceException>(() => LiteMetaDataElement.Read(new BinaryReader(new MemoryStream(new byte[] { code, 1, (byte)'X' }))));
		}
		Assert.Throws<KeyNotFoundException>(() => new LiteMetaDataPrimitiveExpression("1").Write(new BinaryWriter(new MemoryStream())));
	}
}
