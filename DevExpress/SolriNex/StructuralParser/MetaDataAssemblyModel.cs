/*
 * Reads an assembly's metadata tables through a MetaDataScope and builds a tree of lite metadata
 * elements from them. Load walks every TypeDef row after the module row, making namespaces and
 * enclosing types first, and fills lookup tables keyed by row or coded index that later calls
 * share. Members come later: CompleteElement finds a type's row once and adds its fields,
 * properties and methods, decoding signature blobs through ReadMethodSignature, ReadParameterType
 * and ReadType. FindElementByFullName, FriendAssemblyNames and Write call LoadIfNeeded first,
 * while CompleteElement does nothing until a load has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DevExpress.DXCore.AssemblyParser;
using DevExpress.DXCore.MetaData;
using DevExpress.DXCore.MetaData.Internal;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The model of an assembly file read from its metadata tables (the assembly reader's
	/// MetaDataScope) into lite metadata elements: the namespaces and types when it loads, the
	/// fields, properties, methods and constructors that code outside the assembly can reach when
	/// a type is completed. Types are named as the metadata names them ("List`1", nested types by
	/// "Outer.Inner"); a generic instance in a signature keeps its type arguments.
	/// </summary>
	public class MetaDataAssemblyModel : AssemblyModelBase {
		/// <summary>
		/// Type visibility is the low three bits of the flags; Abstract and Sealed together on a
		/// non-interface type mark a static class.
		/// </summary>
		const uint TypeInterface = 0x20, TypeAbstract = 0x80, TypeSealed = 0x100;
		/// <summary>
		/// Member access is the low three bits of the flags, with Family 4 and FamORAssem 5; Static
		/// is read the same way for fields and methods.
		/// </summary>
		const ushort Family = 4, FamORAssem = 5, Static = 0x10, FieldLiteral = 0x40, FieldSpecialName = 0x200;
		const ushort MethodFinal = 0x20, MethodVirtual = 0x40, MethodAbstract = 0x400, MethodSpecialName = 0x800;
		const ushort ParamOut = 0x2, ParamOptional = 0x10;
		// Tags of HasCustomAttribute parents.
		const uint AttributeOnMethod = 0, AttributeOnParam = 4, AttributeOnAssembly = 14;
		/// <summary>
		/// Indexed by a signature's element type code, from 0x01 Void to 0x0E String; slot 0 is
		/// null, so code 0 is not taken as a primitive.
		/// </summary>
		static readonly string[] s_Primitives = { null, "Void", "Boolean", "Char", "SByte", "Byte", "Int16", "UInt16", "Int32", "UInt32", "Int64", "UInt64", "Single", "Double", "String" };

		MetaDataScope _Scope;
		/// <summary>
		/// Full name to the name as first registered and its element; the comparer ignores case,
		/// and the stored key lets a case-sensitive lookup reject a name that differs in case.
		/// </summary>
		Dictionary<string, KeyValuePair<string, LiteElement>> _Elements;
		/// <summary>
		/// Top-level namespaces, and types that have neither a namespace nor an enclosing type.
		/// </summary>
		LiteElementCollection _Roots;
		/// <summary>
		/// One slot per TypeDef row at index row - 1, null until GetType builds that row.
		/// </summary>
		LiteMetaDataTypeElement[] _Types;
		/// <summary>
		/// Reverse of _Types, so CompleteElement can find the row of an element it is given.
		/// </summary>
		Dictionary<LiteElement, int> _TypeRows;
		/// <summary>
		/// Types whose members have been added, so a second CompleteElement call adds nothing.
		/// </summary>
		HashSet<LiteElement> _Completed;
		/// <summary>
		/// Nested TypeDef row to its enclosing TypeDef row.
		/// </summary>
		Dictionary<uint, uint> _Enclosing;
		/// <summary>
		/// Class row to the TypeDefOrRef coded indexes of the interfaces it implements.
		/// </summary>
		Dictionary<uint, List<uint>> _Interfaces;
		/// <summary>
		/// Parent type row to its 0-based PropertyMap index.
		/// </summary>
		Dictionary<uint, int> _PropertyMaps;
		/// <summary>
		/// TypeOrMethodDef coded owner to its generic parameter names, in table order.
		/// </summary>
		Dictionary<uint, List<string>> _GenericParams;
		/// <summary>
		/// HasCustomAttribute coded parent to the 0-based rows of its attributes.
		/// </summary>
		Dictionary<uint, List<int>> _Attributes;
		string[] _FriendAssemblyNames = new string[0];
		SourceCacheManager _CacheManager;
		TypeMembersManager _MembersManager;

		public MetaDataAssemblyModel(AssemblyReference assembly) : base(assembly) {
		}

		#region Load
		protected override void Load(ScopeOptions options) {
			// Every table later read by row comes from this scope, so it must be opened before the
			// lookup tables are filled.
			_Scope = ScopeManager.OpenScope(AssemblyReferenceManager.Instance.GetAssemblyPath(Assembly), options);
			_Elements = new Dictionary<string, KeyValuePair<string, LiteElement>>(StringComparer.OrdinalIgnoreCase);
			_Roots = new LiteElementCollection();
			_Types = new LiteMetaDataTypeElement[_Scope.TypeName.Length];
			_TypeRows = new Dictionary<LiteElement, int>();
			_Completed = new HashSet<LiteElement>();
			_Enclosing = new Dictionary<uint, uint>();
			// NestedClass rows pair each nested row with its enclosing row at the same index.
			for (int i = 0; i < _Scope.NestedType.Length; i++)
				_Enclosing[_Scope.NestedType[i]] = _Scope.EnclosingType[i];
			_Interfaces = new Dictionary<uint, List<uint>>();
			for (int i = 0; i < _Scope.InterfaceClass.Length; i++)
				GetList(_Interfaces, _Scope.InterfaceClass[i]).Add(_Scope.InterfaceType[i]);
			_PropertyMaps = new Dictionary<uint, int>();
			for (int i = 0; i < _Scope.PropertyMapParent.Length; i++)
				_PropertyMaps[_Scope.PropertyMapParent[i]] = i;
			_GenericParams = new Dictionary<uint, List<string>>();
			for (int i = 0; i < _Scope.GenericParamOwner.Length; i++)
				GetList(_GenericParams, _Scope.GenericParamOwner[i]).Add(_Scope.GenericParamName[i]);
			_Attributes = new Dictionary<uint, List<int>>();
			for (int i = 0; i < _Scope.AttributeParent.Length; i++) {
				// The low five bits of a HasCustomAttribute index are its table tag; attributes on
				// methods, parameters and the assembly are kept, the ones that AddAttributes,
				// HasAttribute and ReadFriendAssemblyNames ask for.
				uint tag = _Scope.AttributeParent[i] & 0x1F;
				if (tag == AttributeOnMethod || tag == AttributeOnParam || tag == AttributeOnAssembly)
					GetList(_Attributes, _Scope.AttributeParent[i]).Add(i);
			}
			// Needs _Attributes filled above, and runs before the types are built.
			_FriendAssemblyNames = ReadFriendAssemblyNames();
			// Row 1 is the <Module> pseudo type.
			for (uint row = 2; row <= _Types.Length; row++)
				GetType(row);
		}
		/// <summary>
		/// Returns the key's list, adding an empty one on its first use, so grouping loops need no
		/// separate check.
		/// </summary>
		static List<T> GetList<T>(Dictionary<uint, List<T>> lists, uint key) {
			List<T> list;
			if (!lists.TryGetValue(key, out list))
				lists.Add(key, list = new List<T>());
			return list;
		}
		string Intern(string name) {
			return AssemblyReferenceManager.Instance.Strings.Get(name);
		}
		/// <summary>
		/// The first element to take a name keeps it; a later element with the same name, even one
		/// differing only in case, is not registered.
		/// </summary>
		void Register(string fullName, LiteElement element) {
			if (!_Elements.ContainsKey(fullName))
				_Elements.Add(fullName, new KeyValuePair<string, LiteElement>(fullName, element));
		}
		/// <summary>
		/// Recurses on the prefix, so for "A.B.C" it finds or makes "A", then "A.B", then adds "C"
		/// under "A.B". An entry is reused only when it is a namespace; when a type holds the name,
		/// a new namespace is made but Register leaves it out of the lookup.
		/// </summary>
		LiteElement GetNamespace(string fullName) {
			KeyValuePair<string, LiteElement> entry;
			if (_Elements.TryGetValue(fullName, out entry) && entry.Value is LiteMetaDataNamespaceElement)
				return entry.Value;
			LiteMetaDataNamespaceElement ns = new LiteMetaDataNamespaceElement();
			int index = fullName.LastIndexOf('.');
			ns.Name = Intern(index < 0 ? fullName : fullName.Substring(index + 1));
			AddTo(index < 0 ? null : GetNamespace(fullName.Substring(0, index)), ns);
			Register(fullName, ns);
			return ns;
		}
		/// <summary>
		/// Only elements with no parent are given this model directly; children are reached through
		/// their parent.
		/// </summary>
		void AddTo(LiteElement parent, LiteElement element) {
			if (parent != null) {
				parent.AddChild(element);
				return;
			}
			element.SetAssemblyModel(this);
			_Roots.Add(element);
		}
		/// <summary>
		/// Builds a TypeDef row's element once; the call for a nested type's enclosing row makes
		/// the outer type first, whatever the order of the rows.
		/// </summary>
		LiteMetaDataTypeElement GetType(uint row) {
			if (_Types[row - 1] != null)
				return _Types[row - 1];
			uint flags = _Scope.TypeFlags[row - 1];
			// Zero means no base type, as for interfaces and System.Object.
			string baseName = _Scope.TypeExtends[row - 1] == 0 ? null : GetTypeName(_Scope.TypeExtends[row - 1]);
			string fullName = GetTypeDefName(row);
			LiteMetaDataTypeElement result;
			// The kind follows the base type's name; System.Enum itself extends System.ValueType
			// but stays a class, which the check on fullName keeps.
			if ((flags & TypeInterface) != 0)
				result = new LiteMetaDataInterfaceElement();
			else if (baseName == "System.Enum")
				result = new LiteMetaDataEnumerationElement();
			else if (baseName == "System.ValueType" && fullName != "System.Enum")
				result = new LiteMetaDataStructElement();
			else if (baseName == "System.MulticastDelegate")
				result = new LiteMetaDataDelegateElement();
			else
				result = new LiteMetaDataClassElement();
			// Stored before the rest is read, so any later call for this row returns this element
			// and CompleteElement can find its row.
			_Types[row - 1] = result;
			_TypeRows.Add(result, (int)row);
			result.Name = Intern(_Scope.TypeName[row - 1]);
			result.Visibility = GetTypeVisibility(flags & 7);
			result.IsStatic = (flags & TypeInterface) == 0 && (flags & TypeAbstract) != 0 && (flags & TypeSealed) != 0;
			uint enclosing;
			string ns = _Scope.TypeNamespace[row - 1];
			// A nested type goes under its enclosing type, never under a namespace, even when the
			// row carries one.
			if (_Enclosing.TryGetValue(row, out enclosing))
				GetType(enclosing).AddChild(result);
			else
				AddTo(ns.Length == 0 ? null : GetNamespace(ns), result);
			List<string> typeParameters;
			// The type's own generic parameters, keyed by its row shifted left once, become its
			// first children.
			if (_GenericParams.TryGetValue(row << 1, out typeParameters))
				foreach (string name in typeParameters)
					result.AddChild(new LiteMetaDataTypeParameterElement { Name = Intern(name) });
			if (baseName != null)
				result.SetPrimaryAncestor(CreateTypeReference(_Scope.TypeExtends[row - 1], row));
			List<uint> interfaces;
			if (_Interfaces.TryGetValue(row, out interfaces))
				foreach (uint implemented in interfaces)
					result.AddSecondaryAncestor(CreateTypeReference(implemented, row));
			Register(fullName, result);
			return result;
		}
		/// <summary>
		/// Nested visibility codes: 2 public, 3 private, 4 and 6 protected, 7 protected internal; 1
		/// is a public top-level type, and 0, 5 and any other value give internal.
		/// </summary>
		static MemberVisibility GetTypeVisibility(uint visibility) {
			switch (visibility) {
				case 1:
				case 2:
					return MemberVisibility.Public;
				case 3:
					return MemberVisibility.Private;
				case 4:
				case 6:
					return MemberVisibility.Protected;
				case 7:
					return MemberVisibility.ProtectedInternal;
			}
			return MemberVisibility.Internal;
		}
		string[] ReadFriendAssemblyNames() {
			List<string> result = new List<string>();
			List<int> attributes;
			// The key is row 1 of the Assembly table with tag 14, which is where assembly-level
			// attributes sit.
			if (_Attributes.TryGetValue((1 << 5) | AttributeOnAssembly, out attributes))
				foreach (int i in attributes) {
					if (GetAttributeTypeName(_Scope.AttributeType[i]) != "System.Runtime.CompilerServices.InternalsVisibleToAttribute")
						continue;
					// Prolog 0x0001, then the assembly name as a length-prefixed UTF-8 string.
					ByteReader value = _Scope.GetBlob(_Scope.AttributeValue[i]);
					// Skips the two-byte prolog before the single string argument.
					value.ReadUInt16();
					string name = Encoding.UTF8.GetString(value.Read(ReadCompressed(value)));
					// Keeps only the assembly name, so "Tests, PublicKey=…" gives "Tests".
					result.Add(name.Split(',')[0].Trim());
				}
			return result.ToArray();
		}
		#endregion

		#region Names and signatures
		/// <summary>
		/// Nested names join the chain of enclosing names with dots, so a type Inner in Outer of
		/// namespace N gives "N.Outer.Inner".
		/// </summary>
		string GetTypeDefName(uint row) {
			uint enclosing;
			if (_Enclosing.TryGetValue(row, out enclosing))
				return GetTypeDefName(enclosing) + "." + _Scope.TypeName[row - 1];
			string ns = _Scope.TypeNamespace[row - 1];
			return ns.Length == 0 ? _Scope.TypeName[row - 1] : ns + "." + _Scope.TypeName[row - 1];
		}
		string GetTypeRefName(uint row) {
			// A ResolutionScope tag of 3 means the reference is nested in another TypeRef, whose
			// row is the index shifted right by two.
			uint scope = _Scope.TypeRefScope[row - 1];
			if ((scope & 3) == 3)
				return GetTypeRefName(scope >> 2) + "." + _Scope.TypeRefName[row - 1];
			string ns = _Scope.TypeRefNamespace[row - 1];
			return ns.Length == 0 ? _Scope.TypeRefName[row - 1] : ns + "." + _Scope.TypeRefName[row - 1];
		}
		/// <summary>
		/// The name of a TypeDefOrRef coded index; a TypeSpec is named by the type it stands for.
		/// </summary>
		string GetTypeName(uint coded) {
			// The low two bits tag the table: 0 TypeDef, 1 TypeRef, 2 TypeSpec.
			if ((coded & 3) == 0)
				return GetTypeDefName(coded >> 2);
			if ((coded & 3) == 1)
				return GetTypeRefName(coded >> 2);
			// A TypeSpec is read with no type or method row, so a generic parameter in it is named
			// "!0", "!1" and so on, and a generic instance takes the name of its open type.
			return CreateTypeReference(coded, 0).Name;
		}
		/// <summary>
		/// The type that declares the method: the last type whose method list starts at or before it.
		/// </summary>
		uint GetMethodOwner(uint methodRow) {
			// Binary search on the ascending method list starts for the last type whose run starts
			// at or before the method.
			uint[] lists = _Scope.TypeMethodList;
			int low = 0, high = lists.Length - 1;
			while (low < high) {
				// The middle rounds up so that when high is low + 1 the search still moves and
				// cannot loop.
				int middle = (low + high + 1) / 2;
				if (lists[middle] <= methodRow)
					low = middle;
				else
					high = middle - 1;
			}
			// With TypeMethodList {1, 1, 3, 7} and method 5, low ends at index 2, giving type row
			// 3.
			return (uint)low + 1;
		}
		string GetAttributeTypeName(uint coded) {
			// CustomAttributeType: tag 2 is a MethodDef, 3 a MemberRef (whose parent is 0 TypeDef, 1 TypeRef).
			if ((coded & 7) == 2)
				return GetTypeDefName(GetMethodOwner(coded >> 3));
			if ((coded & 7) != 3)
				return null;
			// A MemberRef here is the attribute's constructor; its class is a MemberRefParent
			// index with a three-bit tag.
			uint parent = _Scope.MemberRefClass[(coded >> 3) - 1];
			if ((parent & 7) == 0)
				return GetTypeDefName(parent >> 3);
			return (parent & 7) == 1 ? GetTypeRefName(parent >> 3) : null;
		}
		/// <summary>
		/// Each attribute is added by type name alone; its arguments are not read.
		/// </summary>
		void AddAttributes(LiteMetaDataMemberElement element, uint parent) {
			List<int> attributes;
			if (_Attributes.TryGetValue(parent, out attributes))
				foreach (int i in attributes)
					element.AddAttribute(new LiteMetaDataAttributeElement { Name = GetAttributeTypeName(_Scope.AttributeType[i]) });
		}
		bool HasAttribute(uint parent, string typeName) {
			List<int> attributes;
			if (_Attributes.TryGetValue(parent, out attributes))
				foreach (int i in attributes)
					if (GetAttributeTypeName(_Scope.AttributeType[i]) == typeName)
						return true;
			return false;
		}
		/// <summary>
		/// Reads a compressed unsigned integer: the first byte tells how many bytes the value
		/// takes.
		/// </summary>
		static int ReadCompressed(ByteReader reader) {
			return ByteReader.DecodeLengthByte(reader, reader.ReadByte());
		}
		static LiteMetaDataTypeReferenceExpression CreateTypeReference(string fullName) {
			LiteMetaDataSimpleTypeReferenceExpression result = new LiteMetaDataSimpleTypeReferenceExpression();
			result.Name = fullName;
			return result;
		}
		/// <summary>
		/// A TypeSpec is parsed from its signature blob so generic instances keep their type
		/// arguments; other indexes become a simple name.
		/// </summary>
		LiteMetaDataTypeReferenceExpression CreateTypeReference(uint coded, uint typeRow) {
			if ((coded & 3) == 2)
				return ReadType(_Scope.GetBlob(_Scope.TypeSpecSignature[(coded >> 2) - 1]), typeRow, 0);
			return CreateTypeReference(GetTypeName(coded));
		}
		/// <summary>
		/// A number beyond the known names, or an owner with none, gives "!" and the number.
		/// </summary>
		string GetGenericParamName(uint owner, int number) {
			List<string> names;
			if (_GenericParams.TryGetValue(owner, out names) && number < names.Count)
				return names[number];
			return "!" + number;
		}
		/// <summary>
		/// A type of a signature (ECMA-335 II.23.2.12); a by-reference or pointer type stands for
		/// the type it points to.
		/// </summary>
		LiteMetaDataTypeReferenceExpression ReadType(ByteReader reader, uint typeRow, uint methodRow) {
			byte code = reader.ReadByte();
			if (code < s_Primitives.Length && s_Primitives[code] != null)
				return CreateTypeReference("System." + s_Primitives[code]);
			switch (code) {
				// Pointer, by-reference and pinned types are read as the type they wrap.
				case 0x0F:
				case 0x10:
				case 0x45:
					return ReadType(reader, typeRow, methodRow);
				case 0x11:
				case 0x12:
					// Class and value type references carry a TypeDefOrRef coded index.
					return CreateTypeReference(GetTypeName((uint)ReadCompressed(reader)));
				case 0x13:
					// A type parameter is looked up among the enclosing type's names.
					return CreateTypeReference(GetGenericParamName(typeRow << 1, ReadCompressed(reader)));
				case 0x1E:
					// A method parameter is looked up among the method's own names.
					return CreateTypeReference(GetGenericParamName((methodRow << 1) | 1, ReadCompressed(reader)));
				// The sizes and lower bounds are read only to move past them; the array keeps its
				// element type and rank.
				case 0x14: {
					LiteMetaDataTypeReferenceExpression element = ReadType(reader, typeRow, methodRow);
					int rank = ReadCompressed(reader);
					for (int sizes = ReadCompressed(reader); sizes > 0; sizes--)
						ReadCompressed(reader);
					for (int bounds = ReadCompressed(reader); bounds > 0; bounds--)
						ReadCompressed(reader);
					return new LiteMetaDataArrayTypeReferenceExpression(element, rank);
				}
				case 0x1D:
					return new LiteMetaDataArrayTypeReferenceExpression(ReadType(reader, typeRow, methodRow), 1);
				case 0x15: {
					// Skips the byte that says whether the generic type is a class or a value
					// type.
					reader.ReadByte();
					LiteMetaDataGenericTypeReferenceExpression instance = new LiteMetaDataSimpleGenericTypeReferenceExpression();
					instance.Name = GetTypeName((uint)ReadCompressed(reader));
					for (int arguments = ReadCompressed(reader); arguments > 0; arguments--)
						instance.AddTypeArgument(ReadType(reader, typeRow, methodRow));
					return instance;
				}
				// A custom modifier's type index is skipped and the modified type is returned.
				case 0x1F:
				case 0x20:
					ReadCompressed(reader);
					return ReadType(reader, typeRow, methodRow);
				// A function pointer's signature is read only to move past it, and the pointer is
				// modeled as System.IntPtr.
				case 0x1B: {
					bool[] byRef;
					List<LiteMetaDataTypeReferenceExpression> parameters;
					ReadMethodSignature(reader, typeRow, methodRow, out parameters, out byRef);
					return CreateTypeReference("System.IntPtr");
				}
				case 0x16:
					return CreateTypeReference("System.TypedReference");
				case 0x18:
					return CreateTypeReference("System.IntPtr");
				case 0x19:
					return CreateTypeReference("System.UIntPtr");
				case 0x1C:
					return CreateTypeReference("System.Object");
			}
			// Any other code stops the read, since the reader's position can no longer be trusted.
			throw new InvalidOperationException("Unknown element type 0x" + code.ToString("X2") + " in a signature.");
		}
		/// <summary>
		/// A parameter or return type with its custom modifiers and by-reference mark.
		/// </summary>
		LiteMetaDataTypeReferenceExpression ReadParameterType(ByteReader reader, uint typeRow, uint methodRow, out bool byRef) {
			// Modifiers and the by-reference mark may come in any number before the type.
			byRef = false;
			while (true) {
				byte code = reader.ReadByte();
				if (code == 0x1F || code == 0x20)
					ReadCompressed(reader);
				else if (code == 0x10)
					byRef = true;
				else {
					// The byte that starts the type was already read, so the reader steps back one
					// so ReadType sees it.
					reader.Position -= 1;
					return ReadType(reader, typeRow, methodRow);
				}
			}
		}
		/// <summary>
		/// A method or property signature: the return (property) type first, then the parameter types.
		/// </summary>
		LiteMetaDataTypeReferenceExpression ReadMethodSignature(ByteReader reader, uint typeRow, uint methodRow, out List<LiteMetaDataTypeReferenceExpression> parameters, out bool[] byRef) {
			// The 0x10 bit marks a generic method, whose generic parameter count comes before the
			// parameter count and is skipped.
			byte callingConvention = reader.ReadByte();
			if ((callingConvention & 0x10) != 0)
				ReadCompressed(reader);
			// For a property signature this is the indexer parameter count, zero for a plain
			// property.
			int count = ReadCompressed(reader);
			bool returnByRef;
			LiteMetaDataTypeReferenceExpression result = ReadParameterType(reader, typeRow, methodRow, out returnByRef);
			parameters = new List<LiteMetaDataTypeReferenceExpression>();
			byRef = new bool[count];
			for (int i = 0; i < count; i++)
				parameters.Add(ReadParameterType(reader, typeRow, methodRow, out byRef[i]));
			return result;
		}
		#endregion

		#region Members
		/// <summary>
		/// The run of a row ends where the next row's run starts, or past the last table row; with
		/// TypeFieldList {1, 1, 4} and five fields, row 3 takes fields 4 and 5, and row 1 takes
		/// none.
		/// </summary>
		static uint GetEnd(uint[] lists, uint row, int rowCount) {
			return row < lists.Length ? lists[row] : (uint)rowCount + 1;
		}
		static MemberVisibility GetMemberVisibility(ushort flags) {
			// Only access 4 and up reaches this point, so 4 is protected, 5 protected internal,
			// and 6 public.
			int access = flags & 7;
			return access == FamORAssem ? MemberVisibility.ProtectedInternal : access == Family ? MemberVisibility.Protected : MemberVisibility.Public;
		}
		void AddMembers(LiteMetaDataTypeElement type, uint row) {
			bool isEnum = type is LiteMetaDataEnumerationElement;
			for (uint field = _Scope.TypeFieldList[row - 1]; field < GetEnd(_Scope.TypeFieldList, row, _Scope.FieldName.Length); field++) {
				ushort flags = _Scope.FieldFlags[field - 1];
				// Fields below family access are dropped, and so is any special-name field such as
				// an enum's value__.
				if ((flags & 7) < Family || (flags & FieldSpecialName) != 0)
					continue;
				// Every field of an enum becomes an enum member; elsewhere a literal field becomes
				// a constant.
				LiteMetaDataFieldElement element = isEnum ? new LiteMetaDataEnumElement() : (flags & FieldLiteral) != 0 ? new LiteMetaDataFieldConstElement() : new LiteMetaDataFieldElement();
				element.Name = _Scope.FieldName[field - 1];
				element.Visibility = GetMemberVisibility(flags);
				// A literal is stored as static in metadata, but a constant is not marked static
				// here.
				element.IsStatic = (flags & Static) != 0 && (flags & FieldLiteral) == 0;
				ByteReader signature = _Scope.GetBlob(_Scope.FieldSignature[field - 1]);
				// Skips the byte that opens a field signature.
				signature.ReadByte();
				bool byRef;
				element.SetMemberType(ReadParameterType(signature, row, 0, out byRef));
				type.AddChild(element);
			}
			int map;
			if (_PropertyMaps.TryGetValue(row, out map))
				for (uint property = _Scope.PropertyMapList[map]; property < GetEnd(_Scope.PropertyMapList, (uint)map + 1, _Scope.PropertyName.Length); property++)
					AddProperty(type, row, property);
			// The method row is passed to AddMethod, so generic method parameters resolve against
			// that method.
			for (uint method = _Scope.TypeMethodList[row - 1]; method < GetEnd(_Scope.TypeMethodList, row, _Scope.MethodName.Length); method++)
				AddMethod(type, row, method);
		}
		void AddProperty(LiteMetaDataTypeElement type, uint row, uint property) {
			PropertyContainer accessors = _Scope.PropertyAccessors[property - 1];
			uint setter, getter;
			// A property whose accessors GetAccessorsIfVisible rejects is left out.
			if (!accessors.GetAccessorsIfVisible(out setter, out getter, _Scope))
				return;
			// The getter is preferred; its flags and Param rows stand for the whole property.
			uint accessor = accessors.Getter != 0 ? accessors.Getter : accessors.Setter;
			List<LiteMetaDataTypeReferenceExpression> parameters;
			bool[] byRef;
			// No method row is given, since a property signature names no method type parameters.
			LiteMetaDataTypeReferenceExpression propertyType = ReadMethodSignature(_Scope.GetBlob(_Scope.PropertySignature[property - 1]), row, 0, out parameters, out byRef);
			LiteMetaDataTypedMemberElement element;
			if (parameters.Count > 0) {
				LiteMetaDataIndexerPropertyElement indexer = new LiteMetaDataIndexerPropertyElement();
				// An indexer's parameter names come from its accessor's Param rows.
				AddParameters(indexer, accessor, parameters, byRef);
				element = indexer;
			}
			else
				element = new LiteMetaDataPropertyElement();
			ushort flags = _Scope.GetMethodFlags(accessor);
			element.Name = _Scope.PropertyName[property - 1];
			element.Visibility = GetMemberVisibility(flags);
			element.IsStatic = (flags & Static) != 0;
			element.SetMemberType(propertyType);
			type.AddChild(element);
		}
		void AddMethod(LiteMetaDataTypeElement type, uint row, uint method) {
			ushort flags = _Scope.GetMethodFlags(method);
			string name = _Scope.MethodName[method - 1];
			bool isConstructor = name == ".ctor";
			// Static constructors are skipped, and so are special-name methods other than instance
			// constructors and operators, which drops accessors such as get_Name.
			if (_Scope.IsInvisibleMember(method) || name == ".cctor" || ((flags & MethodSpecialName) != 0 && !isConstructor && !name.StartsWith("op_")))
				return;
			List<LiteMetaDataTypeReferenceExpression> parameters;
			bool[] byRef;
			LiteMetaDataTypeReferenceExpression returnType = ReadMethodSignature(_Scope.GetBlob(_Scope.MethodSignature[method - 1]), row, method, out parameters, out byRef);
			LiteMetaDataMethodElement element;
			if (isConstructor)
				element = new LiteMetaDataConstructorElement();
			else if (returnType.Name == "System.Void")
				element = new LiteMetaDataProcedureElement();
			else
				element = new LiteMetaDataFunctionElement();
			// A constructor takes its type's name, so the constructor of List`1 is named "List`1".
			element.Name = isConstructor ? type.Name : name;
			element.Visibility = GetMemberVisibility(flags);
			element.IsStatic = (flags & Static) != 0;
			// A virtual method marked final, such as a sealed override, is not counted virtual.
			element.IsVirtual = (flags & MethodVirtual) != 0 && (flags & MethodFinal) == 0;
			element.IsAbstract = (flags & MethodAbstract) != 0;
			if (!isConstructor)
				element.SetMemberType(returnType);
			// The key is the method row with the MethodDef tag 0 in the low five bits.
			AddAttributes(element, (method << 5) | AttributeOnMethod);
			AddParameters(element, method, parameters, byRef);
			type.AddChild(element);
		}
		/// <summary>
		/// The parameters of a method (or of the accessor of an indexer), named from its Param rows.
		/// </summary>
		void AddParameters(LiteMetaDataWithParametersElement element, uint method, List<LiteMetaDataTypeReferenceExpression> types, bool[] byRef) {
			// Slot i holds the Param row for parameter i, or 0 when there is none.
			uint[] rows = new uint[types.Count];
			for (uint param = _Scope.MethodParamList[method - 1]; param < GetEnd(_Scope.MethodParamList, method, _Scope.ParamName.Length); param++) {
				int sequence = _Scope.ParamSequence[param - 1];
				// Sequence 0 names the return value and larger sequences have no parameter, so
				// both are skipped.
				if (sequence > 0 && sequence <= rows.Length)
					rows[sequence - 1] = param;
			}
			for (int i = 0; i < types.Count; i++) {
				// A parameter with no Param row gets no flags, so it is not optional and not out.
				ushort flags = rows[i] == 0 ? (ushort)0 : _Scope.ParamFlags[rows[i] - 1];
				LiteMetaDataParameterElement parameter = (flags & ParamOptional) != 0 ? new LiteMetaDataOptionalParameterElement() : new LiteMetaDataParameterElement();
				// With no Param row the name is built from the index, as "arg0", "arg1".
				parameter.Name = rows[i] == 0 ? "arg" + i : _Scope.ParamName[rows[i] - 1];
				// A by-reference parameter is out only when its Param flags say so, otherwise ref;
				// a params array is found by its attribute.
				if (byRef[i])
					parameter.Direction = (flags & ParamOut) != 0 ? ArgumentDirection.Out : ArgumentDirection.Ref;
				else if (rows[i] != 0 && HasAttribute((rows[i] << 5) | AttributeOnParam, "System.ParamArrayAttribute"))
					parameter.Direction = ArgumentDirection.ParamArray;
				parameter.SetMemberType(types[i]);
				element.AddParameter(parameter);
			}
		}
		#endregion

		public override string[] FriendAssemblyNames {
			get {
				LoadIfNeeded();
				return _FriendAssemblyNames;
			}
		}
		/// <summary>
		/// Returns null for a null or empty name and for any name no element was registered under.
		/// </summary>
		public override IElement FindElementByFullName(string fullName, bool searchInNestedTypes, bool caseSensitive) {
			if (string.IsNullOrEmpty(fullName))
				return null;
			LoadIfNeeded();
			KeyValuePair<string, LiteElement> entry;
			// The lookup ignores case; with caseSensitive set, the stored key must match exactly,
			// so "system.string" fails where "System.String" was registered.
			if (!_Elements.TryGetValue(fullName, out entry) || (caseSensitive && entry.Key != fullName))
				return null;
			// A type nested in another type is hidden unless nested types are asked for.
			if (!searchInNestedTypes && entry.Value.Parent is ITypeElement)
				return null;
			return entry.Value;
		}
		public override void CompleteElement(IElement element, bool full) {
			LiteMetaDataTypeElement type = element as LiteMetaDataTypeElement;
			if (type == null)
				return;
			// The lock keeps two threads from adding the same type's members at once.
			lock (this) {
				int row;
				// Before Load, or for a type of another model, _TypeRows has no row and nothing is
				// added.
				if (_TypeRows == null || !_TypeRows.TryGetValue(type, out row) || _Completed.Contains(type))
					return;
				// Marked before the members are read, so it is not completed twice even if reading
				// them throws.
				_Completed.Add(type);
				AddMembers(type, (uint)row);
			}
		}
		/// <summary>
		/// Writes the cache version and the namespaces and types of the model (with the members of
		/// the types completed so far) to "cachePath.cache"; the file stays open until the cache
		/// manager closes it.
		/// </summary>
		public void Write(string cachePath) {
			// Loads first so the written tree is never empty for lack of a load.
			LoadIfNeeded();
			lock (this) {
				Stream stream = CacheManager.Create(cachePath + ".cache");
				CacheUtils.WriteCacheVersion(stream);
				// The writer is flushed but not disposed, because disposing a BinaryWriter closes
				// its stream, which the cache manager is to close.
				BinaryWriter writer = new BinaryWriter(stream);
				LiteElement.Write(writer, _Roots);
				writer.Flush();
			}
		}
		/// <summary>
		/// Created on first use and then kept, so Write and MembersManager share one cache manager.
		/// </summary>
		internal SourceCacheManager CacheManager {
			get {
				if (_CacheManager == null)
					_CacheManager = new SourceCacheManager();
				return _CacheManager;
			}
		}
		/// <summary>
		/// Built on first use over the same cache manager that Write uses.
		/// </summary>
		public TypeMembersManager MembersManager {
			get {
				if (_MembersManager == null)
					_MembersManager = new TypeMembersManager(CacheManager);
				return _MembersManager;
			}
		}
	}
}
