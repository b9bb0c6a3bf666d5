using DevExpress.CodeRush.StructuralParser;

namespace RalsaBex
{
	/// <summary>
	/// Visual Basic from release 8 (Visual Studio 2005) on: its loops end early with Continue. The
	/// releases that derive from it bring their parser, code generator and tokens.
	/// </summary>
	public abstract class VB80LanguageExtension : VBLanguageExtensionBase
	{
		/// <summary>The statement that goes on to a loop's next pass (Continue For, Continue Do, Continue While).</summary>
		public override string GetContinueStatement()
		{
			return "Continue";
		}
	}
}
