using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Resources.Tools;

namespace DevExpress.ImageCreator {
	/// <summary>
	/// Turns a .resx file into the source of its strongly typed resource class (named after the
	/// file), images included.
	/// </summary>
	public class ResXCodeGenerator {
		public string GenerateFromFile(string fileName, string language) {
			CodeDomProvider provider = CodeDomProvider.CreateProvider(language);
			string[] unmatchable;
			CodeCompileUnit unit = StronglyTypedResourceBuilder.Create(fileName, Path.GetFileNameWithoutExtension(fileName),
				"Resources", provider, true, out unmatchable);
			using (StringWriter writer = new StringWriter()) {
				provider.GenerateCodeFromCompileUnit(unit, writer, new CodeGeneratorOptions());
				return writer.ToString();
			}
		}
	}
}
