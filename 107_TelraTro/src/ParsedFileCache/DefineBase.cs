using DevExpress.CodeRush.StructuralParser;

namespace TelraTro
{
	/// <summary>
	/// A symbol a #define (or the project's settings) defines. A plain definition (#define X)
	/// keeps its name as definition text and expands to nothing; DefineConst and DefineMacro are
	/// the ones with text to expand. Path and NameRange tell where the #define stands, and
	/// TokenList keeps the definition's tokens once they were scanned.
	/// </summary>
	public class DefineBase
	{
		readonly NodeList _TokenList = new NodeList();

		public DefineBase(string constantDefinition)
		{
			ConstantDefinition = constantDefinition;
			NameRange = SourceRange.Empty;
		}

		public string ConstantDefinition { get; set; }
		public string Path { get; set; }
		public SourceRange NameRange { get; set; }
		/// <summary>Where the definition's text starts in its file.</summary>
		public SourcePoint DefinitionStartPoint { get; set; }
		public NodeList TokenList { get { return _TokenList; } }
	}

	/// <summary>An object-like macro: #define NAME text.</summary>
	public class DefineConst : DefineBase
	{
		public DefineConst(string constantDefinition)
			: base(constantDefinition)
		{
		}
	}

	/// <summary>A function-like macro: #define NAME(a, b) text.</summary>
	public class DefineMacro : DefineBase
	{
		public DefineMacro(string constantDefinition, ParamsStringCollection parameters)
			: base(constantDefinition)
		{
			Params = parameters ?? new ParamsStringCollection();
		}

		public ParamsStringCollection Params { get; private set; }
	}
}
