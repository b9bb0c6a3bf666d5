/*
 * Adapts the C++ language extension to managed C++/CLI: the managed primitive-type table replaces
 * the default one unless the language service reports native C++, and null becomes a null literal
 * only in managed projects.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;

namespace TelraTro
{
	public class CppCLILanguageExtension : CppLanguageExtension
	{
		protected override void ChooseConversionTables()
		{
			base.ChooseConversionTables();
			if (!ParserServices.LanguageService.IsNativeCPlusPlus)
				_FullToPrimitiveTypes = _FullToPrimitiveTypesManaged;
		}

		public override Expression GetNullReferenceExpression()
		{
			ProjectElement project = CodeRush.Source.ActiveProject;
			// With no active project, or with native compile options, null is written as the zero
			// expression.
			if ((project == null) || (project.HasNativeCompileOptions))
				return GetZeroExpression();
			PrimitiveExpression nullExp = new PrimitiveExpression((string)null);
			nullExp.PrimitiveType = PrimitiveType.Null;
			return nullExp;
		}
	}
}
