using DevExpress.CodeAnalysis.CSharp.LanguageSyntax;
using Microsoft.CodeAnalysis;
using CS = Microsoft.CodeAnalysis.CSharp;
using VB = Microsoft.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeAnalysis {
	public static partial class TypeSymbolExt {
		/// <summary>
		/// The expression of the type's default value in the semantic model's language, as written at the position:
		/// false for a Boolean, 0 for a number, null for a reference or nullable type, and otherwise the default literal
		/// (from C# 7.1, as the syntax service's language version says) or default(T); Visual Basic's is Nothing.
		/// </summary>
		public static SyntaxNode GetDefaultValueExpression<TService>(this ITypeSymbol type, SemanticModel semantic, TService syntaxService, int position) where TService : class {
			bool isVisualBasic = semantic?.Language == LanguageNames.VisualBasic;
			if(type == null || type.TypeKind == TypeKind.Error)
				return isVisualBasic ? (SyntaxNode)VB.SyntaxFactory.NothingLiteralExpression(VB.SyntaxFactory.Token(VB.SyntaxKind.NothingKeyword)) : CS.SyntaxFactory.LiteralExpression(CS.SyntaxKind.NullLiteralExpression);
			switch(type.SpecialType) {
				case SpecialType.System_Boolean:
					return isVisualBasic ? VB.SyntaxFactory.ParseExpression("False") : (SyntaxNode)CS.SyntaxFactory.LiteralExpression(CS.SyntaxKind.FalseLiteralExpression);
				case SpecialType.System_SByte: case SpecialType.System_Byte: case SpecialType.System_Int16: case SpecialType.System_UInt16:
				case SpecialType.System_Int32: case SpecialType.System_UInt32: case SpecialType.System_Int64: case SpecialType.System_UInt64:
				case SpecialType.System_Single: case SpecialType.System_Double: case SpecialType.System_Decimal:
					return isVisualBasic ? VB.SyntaxFactory.ParseExpression("0") : (SyntaxNode)CS.SyntaxFactory.ParseExpression("0");
			}
			if(isVisualBasic)
				return VB.SyntaxFactory.ParseExpression("Nothing");
			bool isReference = type.IsReferenceType || type.OriginalDefinition.SpecialType == SpecialType.System_Nullable_T || type.TypeKind == TypeKind.Pointer;
			if(isReference)
				return CS.SyntaxFactory.LiteralExpression(CS.SyntaxKind.NullLiteralExpression);
			var csharp = syntaxService as ICSharpSyntaxService;
			if(csharp != null && csharp.LanguageVersion >= CS.LanguageVersion.CSharp7_1)
				return CS.SyntaxFactory.LiteralExpression(CS.SyntaxKind.DefaultLiteralExpression);
			string typeName = semantic != null ? type.ToMinimalDisplayString(semantic, position) : type.ToDisplayString();
			return CS.SyntaxFactory.DefaultExpression(CS.SyntaxFactory.ParseTypeName(typeName));
		}
	}
}
