using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp {
	public class CSharpSyntaxNodeFacts : SyntaxNodeFacts {
		protected override SyntaxNode GetArgumentExpression(SyntaxNode argument) => (argument as ArgumentSyntax)?.Expression ?? argument as ExpressionSyntax;

		public override bool HasIdentifier(SyntaxNode node, out SyntaxToken identifier) {
			switch(node) {
				case SimpleNameSyntax name: identifier = name.Identifier; break;
				case BaseTypeDeclarationSyntax type: identifier = type.Identifier; break;
				case DelegateDeclarationSyntax @delegate: identifier = @delegate.Identifier; break;
				case MethodDeclarationSyntax method: identifier = method.Identifier; break;
				case ConstructorDeclarationSyntax constructor: identifier = constructor.Identifier; break;
				case DestructorDeclarationSyntax destructor: identifier = destructor.Identifier; break;
				case PropertyDeclarationSyntax property: identifier = property.Identifier; break;
				case EventDeclarationSyntax @event: identifier = @event.Identifier; break;
				case VariableDeclaratorSyntax variable: identifier = variable.Identifier; break;
				case BaseFieldDeclarationSyntax field when field.Declaration.Variables.Count > 0: identifier = field.Declaration.Variables[0].Identifier; break;
				case ParameterSyntax parameter: identifier = parameter.Identifier; break;
				case TypeParameterSyntax typeParameter: identifier = typeParameter.Identifier; break;
				case EnumMemberDeclarationSyntax enumMember: identifier = enumMember.Identifier; break;
				case LocalFunctionStatementSyntax localFunction: identifier = localFunction.Identifier; break;
				case SingleVariableDesignationSyntax designation: identifier = designation.Identifier; break;
				default: identifier = default(SyntaxToken); return false;
			}
			return !identifier.IsMissing;
		}

		public override bool IsPrimitive(SyntaxNode node) {
			if(node is PredefinedTypeSyntax predefined)
				return !predefined.Keyword.IsKind(SyntaxKind.VoidKeyword);
			return node?.Parent is PredefinedTypeSyntax parent && IsPrimitive(parent);
		}
	}
}
