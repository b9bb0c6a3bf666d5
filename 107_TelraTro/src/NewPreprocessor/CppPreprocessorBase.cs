using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppCompileUnit;
using TelraTro.CppScanner;

namespace TelraTro.NewPreprocessor
{
	/// <summary>
	/// The base of the C++ preprocessor: the compile unit whose symbols it defines and tests, the
	/// errors it reports (CppPreprocessorErrors' numbers), and the macro uses found in a macro's
	/// definition.
	/// </summary>
	public abstract class CppPreprocessorBase
	{
		readonly CppPreprocessorErrors _Errors = new CppPreprocessorErrors();

		protected CppPreprocessorBase(CompileUnit unit)
		{
			FileCompileUnit = unit;
		}

		/// <summary>The compile unit the directives read so far have defined symbols in.</summary>
		public CompileUnit FileCompileUnit { get; private set; }
		public ParserErrorsBase Errors { get { return _Errors; } }

		/// <summary>True for the token of a directive (#define, #if ...).</summary>
		public static bool IsDirective(Token token)
		{
			return token != null && token.Type >= TokenId.If && token.Type <= TokenId.MSIncludeAs;
		}
		protected void SynErr(Token at, int n)
		{
			if (at != null)
				_Errors.SynErr(at.Line, at.Column, n);
		}

		/// <summary>
		/// Records, in the file's macro uses, each macro the definition uses: its range is found
		/// from where the definition starts (a definition is one line).
		/// </summary>
		public static void GetMacrosesFromDefinition(string definition, SourcePoint definitionStart, SourceFile file, CompileUnit unit)
		{
			if (string.IsNullOrEmpty(definition) || file == null || unit == null || definitionStart.IsEmpty)
				return;
			Scanner scanner = new Scanner(new SourceStringReader(definition, definitionStart.Line, definitionStart.Offset));
			scanner.IsPreprocessorDeclaration = true;
			for (Token token = scanner.Scan(); token.Type != 0; token = scanner.Scan())
			{
				DefineBase define = unit.ReturnDefineLocal(token.Value);
				if (token.Type != 6 || !(define is DefineConst || define is DefineMacro))
					continue;
				MacroInfo info = new MacroInfo(token.Range, define.Path);
				info.MacroNameRange = token.Range;
				info.MacroDefinitionNameRange = define.NameRange;
				info.MacroExpansion = define.ConstantDefinition;
				file.MacroRanges[token.Range] = info;
			}
		}
	}
}
