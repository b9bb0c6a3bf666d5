/*
 * Lists the C# formatting rules handled by this settings class, pairing each rule name with an
 * English caption through AddRule calls in the Initialize override. Several rule names appear more
 * than once with different captions, so one rule covers several captions;
 * Space_WithinOtherParentheses alone covers five. FormattingService builds its C# default rules
 * from this class. It calls Load on a new instance and, only when Load returns true, calls Assign
 * on a fresh rule collection.
 */
namespace DorbeVia.Formatting
{
    internal class CSharpVSFormattingSettings : VSFormattingSettings
    {
        protected override void Initialize()
        {
            // Each call pairs a rule name, the first argument, with a caption, the second. Rule
            // names are not unique in this list, so only the caption tells apart the entries that
            // share a name.
            AddRule("Indent_BlockContents", "Indent code block contents");
            AddRule("Indent_Braces", "Indent open and close braces");
            AddRule("Indent_CaseContents", "Indent case statement contents");
            AddRule("Indent_CaseLabels", "Indent case statement from switch statement");
            // This is the only entry that passes a third argument, true. Every other call leaves
            // it out.
            AddRule("Indent_FlushLabelsLeft", "Indent labels", true);
            // Type declarations and namespaces are both listed under NewLines_Braces_Type, so the
            // two captions name one rule.
            AddRule("NewLines_Braces_Type", "Place open brace on new line for type declarations");
            AddRule("NewLines_Braces_Type", "Place open brace on new line for namespaces");
            // Methods and properties are both listed under NewLines_Braces_Method.
            AddRule("NewLines_Braces_Method", "Place open brace on new line for methods");
            AddRule("NewLines_Braces_Method", "Place open brace on new line for properties");
            AddRule("NewLines_Braces_AnonymousMethod", "Place open brace on new line for anonymous methods");
            AddRule("NewLines_Braces_AnonymousTypeInitializer", "Place open brace on new line for anonymous types");
            AddRule("NewLines_Braces_LambdaExpressionBody", "Place open brace on new line for lambda expressions");
            AddRule("NewLines_Braces_ControlFlow", "Place open brace on new line for code blocks");
            AddRule("NewLines_Keywords_Catch", "Place 'catch' statement on new line");
            AddRule("NewLines_Keywords_Else", "Place 'else' statement on new line");
            AddRule("NewLines_Keywords_Finally", "Place 'finally' statement on new line");
            AddRule("NewLines_QueryExpression_EachClause", "Align with first query expression item");
            // Declarations with and without parameters share Space_AfterMethodDeclarationName.
            // Method calls with and without arguments share Space_AfterMethodCallName in the same
            // way below.
            AddRule("Space_AfterMethodDeclarationName", "Before opening parenthesis of a method without parameters");
            AddRule("Space_AfterMethodDeclarationName", "Before opening parenthesis of a method with parameters");
            AddRule("Space_WithinMethodDeclarationParentheses", "Within method declaration parentheses");
            AddRule("Space_BetweenEmptyMethodDeclarationParentheses", "Within empty method declaration parentheses");
            AddRule("Space_AfterMethodCallName", "Before opening parenthesis of a method call with arguments");
            AddRule("Space_AfterMethodCallName", "Before opening parenthesis of a method call without arguments");
            AddRule("Space_WithinMethodCallParentheses", "Within argument list parentheses");
            AddRule("Space_BetweenEmptyMethodCallParentheses", "Within empty argument list parentheses");
            // The 'if', 'for'/'foreach', 'fixed', 'using'/'lock' and 'while' captions are all
            // listed under Space_WithinOtherParentheses.
            AddRule("Space_WithinOtherParentheses", "Within 'if' parentheses");
            AddRule("Space_WithinOtherParentheses", "Within 'for', 'foreach' parentheses");
            AddRule("Space_WithinOtherParentheses", "Within 'fixed' parentheses");
            AddRule("Space_WithinOtherParentheses", "Within 'using', 'lock' parentheses");
            AddRule("Space_WithinOtherParentheses", "Within 'while' parentheses");
            AddRule("Space_WithinCastParentheses", "Within type cast parentheses");
            AddRule("Space_WithinExpressionParentheses", "Within expression parentheses");
            AddRule("Space_AfterCast", "After type cast parentheses");
            AddRule("Space_BeforeOpenSquare", "Before open square bracket");
            AddRule("Space_BetweenEmptySquares", "Within empty square brackets");
            AddRule("Space_WithinSquares", "Within square brackets");
            AddRule("Space_AfterBasesColon", "After colon for ancestors list in type declaration");
            AddRule("Space_AfterComma", "After comma");
            AddRule("Space_AfterDot", "After dot");
            AddRule("Space_AfterSemicolonsInForStatement", "After semicolon in 'for' statement");
            AddRule("Space_BeforeBasesColon", "Before colon for ancestors list in type declaration");
            AddRule("Space_BeforeComma", "Before comma");
            AddRule("Space_BeforeDot", "Before dot");
            AddRule("Space_BeforeSemicolonsInForStatement", "Before semicolon in 'for' statement");
            AddRule("Space_AroundBinaryOperator", "Around one char operators (=, +, *, ^, |)");
            AddRule("Space_AfterLambdaArrow", "Around lambda expression operator '=>'");
        }
    }
}
