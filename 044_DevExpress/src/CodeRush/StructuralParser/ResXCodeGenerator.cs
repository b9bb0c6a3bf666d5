/*
 * Turns a .resx file into source for a strongly typed resource class in C# or Visual Basic.
 * GenerateFromFile chooses a CodeDom provider from the language name and checks that the file
 * exists and is not empty. It then builds the class from a temporary copy with
 * StronglyTypedResourceBuilder and writes it out as a string. It returns null for an unknown
 * language, a missing or empty file, or a build that yields no unit.
 */
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Resources.Tools;
using System.Text;

namespace DevExpress.CodeRush.StructuralParser {
	class ResXCodeGenerator {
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
		public string GenerateFromFile(string resXFile, string language) {
			CodeDomProvider codeProvider = GetCodeProvider(language);
			if(codeProvider == null)
				return null;
			FileInfo file = new FileInfo(resXFile);
			try {
				if(!file.Exists || file.Length == 0)
					return null;
			}
			catch {
				// Any exception while reading the file's existence or length also yields null.
				return null;
			}
			string tempFile = Path.GetTempFileName();
			try {
				File.Copy(resXFile, tempFile, true);
				string className = Path.GetFileNameWithoutExtension(resXFile);
				string[] unmatchable;
				// The class is named after the file without its extension and placed in namespace
				// Resources. It is generated public because internalClass is false, and the names
				// that could not become properties are discarded.
				CodeCompileUnit ccu = StronglyTypedResourceBuilder.Create(tempFile, className,
					"Resources", codeProvider, false, out unmatchable);
				if(ccu == null)
					return null;
				StringBuilder sb = new StringBuilder();
				StringWriter sw = new StringWriter(sb);
				CodeGeneratorOptions options = new CodeGeneratorOptions();
				codeProvider.GenerateCodeFromCompileUnit(ccu, sw, options);
				return sb.ToString();
			}
			finally {
				// The temporary copy is deleted even when generation throws.
				File.Delete(tempFile);
			}
		}
	}
}
