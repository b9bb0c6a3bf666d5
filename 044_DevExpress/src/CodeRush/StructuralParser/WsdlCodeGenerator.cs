/*
 * Produces SOAP 1.2 client proxy source in C# or Visual Basic from a WSDL file.
 * GenerateCodeFromFile reads the service description and imports it into a namespace named after
 * the file's folder. It then writes the compile unit out as a string. It returns null for an empty
 * path, for any import warning, or for an unknown language.
 */
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Text;
using System.Web.Services.Description;
using System.Xml.Serialization;

namespace DevExpress.CodeRush.StructuralParser {
	public class WsdlCodeGenerator {
		#region Static
		public const string StrCSharp = "CSharp";
		public const string StrBasic = "Basic";
		CodeDomProvider GetCodeProvider(string language) {
			switch(language) {
				case StrCSharp:
					return new CSharpCodeProvider();
				case StrBasic:
					return new VBCodeProvider();
				default:
					return null;
			}
		}
		#endregion
		public string GenerateCodeFromFile(string path, string language) {
			if(string.IsNullOrEmpty(path))
				return null;
			ServiceDescription sd = ServiceDescription.Read(path);
			ServiceDescriptionImporter sdi = new ServiceDescriptionImporter();
			sdi.ProtocolName = "Soap12";
			// No application location or base URL is given for the description.
			sdi.AddServiceDescription(sd, null, null);
			sdi.Style = ServiceDescriptionImportStyle.Client;
			sdi.CodeGenerationOptions = CodeGenerationOptions.GenerateProperties | CodeGenerationOptions.GenerateNewAsync
					| CodeGenerationOptions.GenerateOldAsync | CodeGenerationOptions.GenerateOrder | CodeGenerationOptions.EnableDataBinding;
			CodeNamespace nSpace = new CodeNamespace();
			// For a path like Services\Weather\svc.wsdl, the directory is Services\Weather and its
			// last segment, Weather, becomes the namespace. With no directory part, the namespace
			// keeps its empty name.
			string dir = Path.GetDirectoryName(path);
			if(!string.IsNullOrEmpty(dir)) {
				string s = Path.GetFileName(dir);
				if(!string.IsNullOrEmpty(s))
					nSpace.Name = s;
			}
			CodeCompileUnit unit = new CodeCompileUnit();
			unit.Namespaces.Add(nSpace);
			ServiceDescriptionImportWarnings importWarnings = sdi.Import(nSpace, unit);
			// Any warning flag discards the import, even when code was produced.
			if(importWarnings != 0)
				return null;
			// The provider is picked only after the import, so an unknown language still reads and
			// imports the file before returning null.
			CodeDomProvider codeProvider = GetCodeProvider(language);
			if(codeProvider == null)
				return null;
			StringBuilder sb = new StringBuilder();
			StringWriter sw = new StringWriter(sb);
			CodeGeneratorOptions options = new CodeGeneratorOptions();
			codeProvider.GenerateCodeFromCompileUnit(unit, sw, options);
			return sb.ToString();
		}
	}
}
