using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic {
	public class VisualBasicSyntaxNodeFacts : SyntaxNodeFacts {
		protected override SyntaxNode GetArgumentExpression(SyntaxNode argument) => (argument as SimpleArgumentSyntax)?.Expression ?? argument as ExpressionSyntax;

		public override bool HasIdentifier(SyntaxNode node, out SyntaxToken identifier) {
			switch(node) {
				case SimpleNameSyntax name: identifier = name.Identifier; break;
				case TypeBlockSyntax type: identifier = type.BlockStatement.Identifier; break;
				case TypeStatementSyntax typeStatement: identifier = typeStatement.Identifier; break;
				case EnumBlockSyntax @enum: identifier = @enum.EnumStatement.Identifier; break;
				case EnumStatementSyntax enumStatement: identifier = enumStatement.Identifier; break;
				case MethodBlockSyntax method: identifier = method.SubOrFunctionStatement.Identifier; break;
				case MethodStatementSyntax methodStatement: identifier = methodStatement.Identifier; break;
				case DelegateStatementSyntax @delegate: identifier = @delegate.Identifier; break;
				case PropertyBlockSyntax property: identifier = property.PropertyStatement.Identifier; break;
				case PropertyStatementSyntax propertyStatement: identifier = propertyStatement.Identifier; break;
				case EventBlockSyntax @event: identifier = @event.EventStatement.Identifier; break;
				case EventStatementSyntax eventStatement: identifier = eventStatement.Identifier; break;
				case ModifiedIdentifierSyntax variable: identifier = variable.Identifier; break;
				case FieldDeclarationSyntax field when field.Declarators.Count > 0 && field.Declarators[0].Names.Count > 0: identifier = field.Declarators[0].Names[0].Identifier; break;
				case ParameterSyntax parameter: identifier = parameter.Identifier.Identifier; break;
				case TypeParameterSyntax typeParameter: identifier = typeParameter.Identifier; break;
				case EnumMemberDeclarationSyntax enumMember: identifier = enumMember.Identifier; break;
				default: identifier = default(SyntaxToken); return false;
			}
			return !identifier.IsMissing;
		}

		public override bool IsPrimitive(SyntaxNode node) {
			if(node is PredefinedTypeSyntax)
				return true;
			return node?.Parent is PredefinedTypeSyntax;
		}
	}
}
