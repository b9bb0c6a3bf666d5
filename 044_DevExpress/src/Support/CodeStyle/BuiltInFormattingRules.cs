using System;

namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting {
	/// <summary>
	/// The built-in formatting rules of each language, at their defaults: the rules the code style
	/// plug-in names (its context, its auto-format hook and the editor's C# settings it reads).
	/// </summary>
	static class BuiltInFormattingRules {
		public static readonly Type[] CSharp = {
			typeof(CSharpAdjustCodeStyleOnAutoformatRule),
			typeof(CSharpIndentCodeBlockContentsRule),
			typeof(CSharpIndentOpenAndCloseBracesRule),
			typeof(CSharpIndentCaseStatementContentsRule),
			typeof(CSharpIndentCaseStatementFromSwitchStatementRule),
			typeof(CSharpIndentLabelsRule),
			typeof(CSharpPlaceOpenBraceOnNewLineForTypeDeclarationsRule),
			typeof(CSharpPlaceOpenBraceOnNewLineForNamespacesRule),
			typeof(CSharpPlaceOpenBraceOnNewLineForMethodsRule),
			typeof(CSharpPlaceOpenBraceOnNewLineForPropertiesRule),
			typeof(CSharpPlaceOpenBraceOnNewLineForAnonymousMethodsRule),
			typeof(CSharpPlaceOpenBraceOnNewLineForAnonymousTypesRule),
			typeof(CSharpPlaceOpenBraceOnNewLineForLambdaExpressionsRule),
			typeof(CSharpPlaceOpenBraceOnNewLineForCodeBlocksRule),
			typeof(CSharpPlaceCatchStatementOnNewLineRule),
			typeof(CSharpPlaceElseStatementOnNewLineRule),
			typeof(CSharpPlaceFinallyStatementOnNewLineRule),
			typeof(CSharpAlignWithFirstQueryExpressionItemRule),
			typeof(CSharpBeforeOpeningParenthesisOfAMethodWithoutParametersRule),
			typeof(CSharpBeforeOpeningParenthesisOfAMethodWithParametersRule),
			typeof(CSharpWithinMethodDeclarationParenthesesRule),
			typeof(CSharpWithinEmptyMethodDeclarationParenthesesRule),
			typeof(CSharpBeforeOpeningParenthesisOfAMethodCallWithArgumentsRule),
			typeof(CSharpBeforeOpeningParenthesisOfAMethodCallWithoutArgumentsRule),
			typeof(CSharpWithinArgumentListParenthesesRule),
			typeof(CSharpWithinEmptyArgumentListParenthesesRule),
			typeof(CSharpWithinIfParenthesesRule),
			typeof(CSharpWithinForForeachParenthesesRule),
			typeof(CSharpWithinFixedParenthesesRule),
			typeof(CSharpWithinUsingLockParenthesesRule),
			typeof(CSharpWithinWhileParenthesesRule),
			typeof(CSharpWithinTypeCastParenthesesRule),
			typeof(CSharpWithinExpressionParenthesesRule),
			typeof(CSharpAfterTypeCastParenthesesRule),
			typeof(CSharpBeforeOpenSquareBracketRule),
			typeof(CSharpWithinEmptySquareBracketsRule),
			typeof(CSharpWithinSquareBracketsRule),
			typeof(CSharpAfterColonForAncestorsListInTypeDeclarationRule),
			typeof(CSharpAfterCommaRule),
			typeof(CSharpAfterDotRule),
			typeof(CSharpAfterSemicolonInForStatementRule),
			typeof(CSharpBeforeColonForAncestorsListInTypeDeclarationRule),
			typeof(CSharpBeforeCommaRule),
			typeof(CSharpBeforeDotRule),
			typeof(CSharpBeforeSemicolonInForStatementRule),
			typeof(CSharpAroundOneCharOperatorsRule),
			typeof(CSharpAroundLambdaExpressionOperatorRule)
		};
		public static readonly Type[] VisualBasic = {
			typeof(VBAdjustCodeStyleOnAutoformatRule),
			typeof(VBDoNotGenerateTheByvalModifierRule)
		};
	}

	sealed class CSharpAdjustCodeStyleOnAutoformatRule : BaseFormattingRule {
		public CSharpAdjustCodeStyleOnAutoformatRule() : base("Adjust code style on autoformat", FormattingCategory.General, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpIndentCodeBlockContentsRule : BaseFormattingRule {
		public CSharpIndentCodeBlockContentsRule() : base("Indent code block contents", FormattingCategory.Indentation, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpIndentOpenAndCloseBracesRule : BaseFormattingRule {
		public CSharpIndentOpenAndCloseBracesRule() : base("Indent open and close braces", FormattingCategory.Indentation, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpIndentCaseStatementContentsRule : BaseFormattingRule {
		public CSharpIndentCaseStatementContentsRule() : base("Indent case statement contents", FormattingCategory.Indentation, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpIndentCaseStatementFromSwitchStatementRule : BaseFormattingRule {
		public CSharpIndentCaseStatementFromSwitchStatementRule() : base("Indent case statement from switch statement", FormattingCategory.Indentation, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpIndentLabelsRule : BaseFormattingRule {
		public CSharpIndentLabelsRule() : base("Indent labels", FormattingCategory.Indentation, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpPlaceOpenBraceOnNewLineForTypeDeclarationsRule : BaseFormattingRule {
		public CSharpPlaceOpenBraceOnNewLineForTypeDeclarationsRule() : base("Place open brace on new line for type declarations", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpPlaceOpenBraceOnNewLineForNamespacesRule : BaseFormattingRule {
		public CSharpPlaceOpenBraceOnNewLineForNamespacesRule() : base("Place open brace on new line for namespaces", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpPlaceOpenBraceOnNewLineForMethodsRule : BaseFormattingRule {
		public CSharpPlaceOpenBraceOnNewLineForMethodsRule() : base("Place open brace on new line for methods", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpPlaceOpenBraceOnNewLineForPropertiesRule : BaseFormattingRule {
		public CSharpPlaceOpenBraceOnNewLineForPropertiesRule() : base("Place open brace on new line for properties", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpPlaceOpenBraceOnNewLineForAnonymousMethodsRule : BaseFormattingRule {
		public CSharpPlaceOpenBraceOnNewLineForAnonymousMethodsRule() : base("Place open brace on new line for anonymous methods", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpPlaceOpenBraceOnNewLineForAnonymousTypesRule : BaseFormattingRule {
		public CSharpPlaceOpenBraceOnNewLineForAnonymousTypesRule() : base("Place open brace on new line for anonymous types", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpPlaceOpenBraceOnNewLineForLambdaExpressionsRule : BaseFormattingRule {
		public CSharpPlaceOpenBraceOnNewLineForLambdaExpressionsRule() : base("Place open brace on new line for lambda expressions", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpPlaceOpenBraceOnNewLineForCodeBlocksRule : BaseFormattingRule {
		public CSharpPlaceOpenBraceOnNewLineForCodeBlocksRule() : base("Place open brace on new line for code blocks", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpPlaceCatchStatementOnNewLineRule : BaseFormattingRule {
		public CSharpPlaceCatchStatementOnNewLineRule() : base("Place 'catch' statement on new line", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpPlaceElseStatementOnNewLineRule : BaseFormattingRule {
		public CSharpPlaceElseStatementOnNewLineRule() : base("Place 'else' statement on new line", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpPlaceFinallyStatementOnNewLineRule : BaseFormattingRule {
		public CSharpPlaceFinallyStatementOnNewLineRule() : base("Place 'finally' statement on new line", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpAlignWithFirstQueryExpressionItemRule : BaseFormattingRule {
		public CSharpAlignWithFirstQueryExpressionItemRule() : base("Align with first query expression item", FormattingCategory.LineBreaks, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpBeforeOpeningParenthesisOfAMethodWithoutParametersRule : BaseFormattingRule {
		public CSharpBeforeOpeningParenthesisOfAMethodWithoutParametersRule() : base("Before opening parenthesis of a method without parameters", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpBeforeOpeningParenthesisOfAMethodWithParametersRule : BaseFormattingRule {
		public CSharpBeforeOpeningParenthesisOfAMethodWithParametersRule() : base("Before opening parenthesis of a method with parameters", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinMethodDeclarationParenthesesRule : BaseFormattingRule {
		public CSharpWithinMethodDeclarationParenthesesRule() : base("Within method declaration parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinEmptyMethodDeclarationParenthesesRule : BaseFormattingRule {
		public CSharpWithinEmptyMethodDeclarationParenthesesRule() : base("Within empty method declaration parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpBeforeOpeningParenthesisOfAMethodCallWithArgumentsRule : BaseFormattingRule {
		public CSharpBeforeOpeningParenthesisOfAMethodCallWithArgumentsRule() : base("Before opening parenthesis of a method call with arguments", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpBeforeOpeningParenthesisOfAMethodCallWithoutArgumentsRule : BaseFormattingRule {
		public CSharpBeforeOpeningParenthesisOfAMethodCallWithoutArgumentsRule() : base("Before opening parenthesis of a method call without arguments", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinArgumentListParenthesesRule : BaseFormattingRule {
		public CSharpWithinArgumentListParenthesesRule() : base("Within argument list parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinEmptyArgumentListParenthesesRule : BaseFormattingRule {
		public CSharpWithinEmptyArgumentListParenthesesRule() : base("Within empty argument list parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinIfParenthesesRule : BaseFormattingRule {
		public CSharpWithinIfParenthesesRule() : base("Within 'if' parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinForForeachParenthesesRule : BaseFormattingRule {
		public CSharpWithinForForeachParenthesesRule() : base("Within 'for', 'foreach' parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinFixedParenthesesRule : BaseFormattingRule {
		public CSharpWithinFixedParenthesesRule() : base("Within 'fixed' parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinUsingLockParenthesesRule : BaseFormattingRule {
		public CSharpWithinUsingLockParenthesesRule() : base("Within 'using', 'lock' parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinWhileParenthesesRule : BaseFormattingRule {
		public CSharpWithinWhileParenthesesRule() : base("Within 'while' parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinTypeCastParenthesesRule : BaseFormattingRule {
		public CSharpWithinTypeCastParenthesesRule() : base("Within type cast parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinExpressionParenthesesRule : BaseFormattingRule {
		public CSharpWithinExpressionParenthesesRule() : base("Within expression parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpAfterTypeCastParenthesesRule : BaseFormattingRule {
		public CSharpAfterTypeCastParenthesesRule() : base("After type cast parentheses", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpBeforeOpenSquareBracketRule : BaseFormattingRule {
		public CSharpBeforeOpenSquareBracketRule() : base("Before open square bracket", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinEmptySquareBracketsRule : BaseFormattingRule {
		public CSharpWithinEmptySquareBracketsRule() : base("Within empty square brackets", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpWithinSquareBracketsRule : BaseFormattingRule {
		public CSharpWithinSquareBracketsRule() : base("Within square brackets", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpAfterColonForAncestorsListInTypeDeclarationRule : BaseFormattingRule {
		public CSharpAfterColonForAncestorsListInTypeDeclarationRule() : base("After colon for ancestors list in type declaration", FormattingCategory.Spacing, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpAfterCommaRule : BaseFormattingRule {
		public CSharpAfterCommaRule() : base("After comma", FormattingCategory.Spacing, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpAfterDotRule : BaseFormattingRule {
		public CSharpAfterDotRule() : base("After dot", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpAfterSemicolonInForStatementRule : BaseFormattingRule {
		public CSharpAfterSemicolonInForStatementRule() : base("After semicolon in 'for' statement", FormattingCategory.Spacing, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpBeforeColonForAncestorsListInTypeDeclarationRule : BaseFormattingRule {
		public CSharpBeforeColonForAncestorsListInTypeDeclarationRule() : base("Before colon for ancestors list in type declaration", FormattingCategory.Spacing, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpBeforeCommaRule : BaseFormattingRule {
		public CSharpBeforeCommaRule() : base("Before comma", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpBeforeDotRule : BaseFormattingRule {
		public CSharpBeforeDotRule() : base("Before dot", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpBeforeSemicolonInForStatementRule : BaseFormattingRule {
		public CSharpBeforeSemicolonInForStatementRule() : base("Before semicolon in 'for' statement", FormattingCategory.Spacing, FormattingOption.YesNo, false) { }
	}
	sealed class CSharpAroundOneCharOperatorsRule : BaseFormattingRule {
		public CSharpAroundOneCharOperatorsRule() : base("Around one char operators (=, +, *, ^, |)", FormattingCategory.Spacing, FormattingOption.YesNo, true) { }
	}
	sealed class CSharpAroundLambdaExpressionOperatorRule : BaseFormattingRule {
		public CSharpAroundLambdaExpressionOperatorRule() : base("Around lambda expression operator '=>'", FormattingCategory.Spacing, FormattingOption.YesNo, true) { }
	}
	sealed class VBAdjustCodeStyleOnAutoformatRule : BaseFormattingRule {
		public VBAdjustCodeStyleOnAutoformatRule() : base("Adjust code style on autoformat", FormattingCategory.General, FormattingOption.YesNo, false) { }
	}
	sealed class VBDoNotGenerateTheByvalModifierRule : BaseFormattingRule {
		public VBDoNotGenerateTheByvalModifierRule() : base("Do not generate the ByVal modifier", FormattingCategory.OtherAndLanguageSpecific, FormattingOption.YesNo, false) { }
	}
}
