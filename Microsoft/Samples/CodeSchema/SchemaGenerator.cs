/*
 * Reads an XML schema file and returns the source code of its typed DataSet, written in the
 * CodeDOM language named by the caller.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Data.Design;
using System.IO;

namespace Microsoft.Samples.CodeSchema {
	/// <summary>
	/// Turns an XML schema into the source of its typed DataSet.
	/// </summary>
	public class SchemaGenerator {
		public string GenerateDataSetFromFile(string fileName, string language) {
			CodeNamespace codeNamespace = new CodeNamespace();
			// The language is a CodeDOM name such as "CSharp" or "VB"; CreateProvider throws for a
			// name it does not know.
			CodeDomProvider provider = CodeDomProvider.CreateProvider(language);
			// Generate puts the DataSet types into codeNamespace, so only that namespace is
			// written out below.
			TypedDataSetGenerator.Generate(File.ReadAllText(fileName), new CodeCompileUnit(), codeNamespace, provider);
			using (StringWriter writer = new StringWriter()) {
				provider.GenerateCodeFromNamespace(codeNamespace, writer, new CodeGeneratorOptions());
				return writer.ToString();
			}
		}
	}
}
