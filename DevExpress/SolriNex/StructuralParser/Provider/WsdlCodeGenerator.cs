/*
 * Reads a .wsdl file and imports its service description into one empty CodeDOM namespace. It then
 * writes the proxy source with the CodeDom provider for the given language name and returns that
 * source as a string.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Web.Services.Description;

namespace DevExpress.SolriNex.StructuralParser.Provider {
	/// <summary>
	/// Turns a web service description (.wsdl) into the source of its client proxy.
	/// </summary>
	public class WsdlCodeGenerator {
		public string GenerateCodeFromFile(string fileName, string language) {
			ServiceDescriptionImporter importer = new ServiceDescriptionImporter();
			// The two nulls give no configuration key or base URL for the service address.
			importer.AddServiceDescription(ServiceDescription.Read(fileName), null, null);
			CodeNamespace codeNamespace = new CodeNamespace();
			CodeCompileUnit unit = new CodeCompileUnit();
			unit.Namespaces.Add(codeNamespace);
			importer.Import(codeNamespace, unit);
			// CreateProvider throws when no provider is registered for the language name.
			CodeDomProvider provider = CodeDomProvider.CreateProvider(language);
			using (StringWriter writer = new StringWriter()) {
				provider.GenerateCodeFromCompileUnit(unit, writer, new CodeGeneratorOptions());
				return writer.ToString();
			}
		}
	}
}
