/*
 * Generates typed DataSet source in C# or Visual Basic from an XSD schema given as a file or as
 * text. Both file overloads read the whole file and pass its text to GenerateDataSetFromXsd. That
 * method has TypedDataSetGenerator fill a namespace with no name and writes the compile unit
 * through the chosen CodeDom provider. An unknown language writes nothing.
 */
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Data.Design;
using System.IO;
using System.Text;

namespace DevExpress.CodeRush.StructuralParser {
	public class SchemaGenerator {
		#region Static
		public const string StrCSharp = "CSharp";
		public const string StrBasic = "Basic";
		/// <summary>
		/// Encoding.Default is the system's default encoding, and a byte order mark in the file
		/// still overrides it.
		/// </summary>
		string GetXsdCode(string xsdFile) {
			string result = string.Empty;
			using(StreamReader reader = new StreamReader(xsdFile, Encoding.Default))
				result = reader.ReadToEnd();
			return result;
		}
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
		public void GenerateDataSetFromFile(string xsdFile, StreamWriter writer, string language) {
			GenerateDataSetFromXsd(GetXsdCode(xsdFile), writer, language);
		}
		/// <summary>
		/// Returns an empty string for an unknown language, since nothing is written.
		/// </summary>
		public string GenerateDataSetFromFile(string xsdFile, string language) {
			StringBuilder sb = new StringBuilder();
			StringWriter sw = new StringWriter(sb);
			GenerateDataSetFromXsd(GetXsdCode(xsdFile), sw, language);
			return sb.ToString();
		}
		public void GenerateDataSetFromXsd(string xsdCode, TextWriter writer, string language) {
			CodeDomProvider codeProvider = GetCodeProvider(language);
			if(codeProvider == null)
				return;
			CodeCompileUnit unit = new CodeCompileUnit();
			CodeNamespace nSpace = new CodeNamespace(string.Empty);
			TypedDataSetGenerator.Generate(xsdCode, unit, nSpace, codeProvider);
			// The generated namespace is placed first in the unit.
			unit.Namespaces.Insert(0, nSpace);
			CodeGeneratorOptions options = new CodeGeneratorOptions();
			codeProvider.GenerateCodeFromCompileUnit(unit, writer, options);
		}
	}
}
