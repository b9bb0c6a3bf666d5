/*
 * Supplies the Visual Basic syntax for a refactoring that splits a parameter into the members it
 * is used through, overriding DecomposeParameterHelper's language hooks. One group of methods
 * builds new VB nodes: parameters, arguments, Dim declarations, member-access chains and type
 * names. Another group reads existing code: it locates the method, statement or invocation around
 * a node and maps a parameter or argument to its IParameterSymbol through the semantic model.
 * AccessorOf ties FindNode, GetPropertyOrFieldSymbol and GetFullAccessExpression together to
 * describe one property or field access on a parameter. The class keeps no state, so its methods
 * can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using DevExpress.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter {
	sealed class VisualBasicDecomposeParameterHelper : DecomposeParameterHelper {
		/// <summary>
		/// Returns 0 when the node is outside a method block or the block has no statements;
		/// otherwise it returns one past the start of the statement list's span, which is a
		/// position inside the first statement.
		/// </summary>
		public override int GetMethodBodySpanStart(SyntaxNode node) {
			var methodBody = node.GetParentOrSelf<MethodBlockSyntax>();
			if(methodBody == null || !methodBody.Statements.Any()) return 0;
			return methodBody.Statements.Span.Start + 1;
		}

		public override SyntaxNode GetStatement(SyntaxNode node) {
			return node.GetParentOrSelf<StatementSyntax>();
		}

		protected override SyntaxNodeOrToken CreateIdentifierInternal(string name) {
			return SyntaxFactory.ModifiedIdentifier(name);
		}

		/// <summary>
		/// Builds "name As Type". Both inputs are cast with "as", so they are expected to come from
		/// CreateIdentifierInternal and CreateTypeSyntaxInternal.
		/// </summary>
		protected override SyntaxNode CreateParameterSyntaxInternal(SyntaxNodeOrToken name, SyntaxNode typeSyntax) {
			return SyntaxFactory.Parameter(name.AsNode() as ModifiedIdentifierSyntax)
				.WithAsClause(SyntaxFactory.SimpleAsClause(typeSyntax as TypeSyntax));
		}

		protected override SyntaxNode CreateTypeSyntaxInternal(string name) {
			return SyntaxFactory.ParseTypeName(name, consumeFullText: true);
		}

		/// <summary>
		/// A null or whitespace nameColon gives a positional argument; any other value gives the VB
		/// named form, e.g. "count" and x give "count:=x".
		/// </summary>
		protected override SyntaxNode CreateArgumentSyntaxInternal(SyntaxNode expression, string nameColon) {
			SimpleArgumentSyntax arg = SyntaxFactory.SimpleArgument(expression as ExpressionSyntax);
			if(!string.IsNullOrWhiteSpace(nameColon)) {
				var identifier = CreateIdentifierSyntax(nameColon) as IdentifierNameSyntax;
				arg = arg.WithNameColonEquals(SyntaxFactory.NameColonEquals(identifier));
			}
			return arg;
		}

		/// <summary>
		/// Produces "Dim name As Type = creation"; used for object creation, where the As clause
		/// repeats the created type.
		/// </summary>
		SyntaxNode CreateObjectDeclarationSyntax(ModifiedIdentifierSyntax identifierSyntax, TypeSyntax type, ExpressionSyntax creation) {
			var modifiers = SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.DimKeyword));
			var identifiers = SyntaxFactory.SeparatedList<ModifiedIdentifierSyntax>().Add(identifierSyntax);
			var declarators = SyntaxFactory.SeparatedList<VariableDeclaratorSyntax>()
				.Add(SyntaxFactory.VariableDeclarator(identifiers, SyntaxFactory.SimpleAsClause(type), SyntaxFactory.EqualsValue(creation)));
			return SyntaxFactory.LocalDeclarationStatement(modifiers, declarators);
		}

		/// <summary>
		/// Same shape as CreateObjectDeclarationSyntax but takes a ready As clause, which may be
		/// null so the declaration's type is left to inference.
		/// </summary>
		SyntaxNode CreateArrayDeclarationSyntax(ModifiedIdentifierSyntax identifierSyntax, SimpleAsClauseSyntax asClause, ExpressionSyntax creation) {
			var modifiers = SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.DimKeyword));
			var identifiers = SyntaxFactory.SeparatedList<ModifiedIdentifierSyntax>().Add(identifierSyntax);
			var declarators = SyntaxFactory.SeparatedList<VariableDeclaratorSyntax>()
				.Add(SyntaxFactory.VariableDeclarator(identifiers, asClause, SyntaxFactory.EqualsValue(creation)));
			return SyntaxFactory.LocalDeclarationStatement(modifiers, declarators);
		}

		/// <summary>
		/// Only three creation kinds are handled and any other kind returns null. Examples: "New
		/// Integer(2) {}" gives "Dim name As Integer() = New Integer(2) {}", "New Foo()" gives "Dim
		/// name As Foo = New Foo()", and "{1, 2}" gives "Dim name = {1, 2}". The annotations go on
		/// the new identifier, and the statement ends with a line break so it can be inserted as
		/// its own line.
		/// </summary>
		protected override SyntaxNode CreateDeclarationSyntaxInternal(string name, SyntaxNode creation, params SyntaxAnnotation[] identifierAnnotations) {
			SyntaxNode declaration = null;
			var identifierSyntax = SyntaxFactory.ModifiedIdentifier(name).WithAdditionalAnnotations(identifierAnnotations);

			switch(creation.Kind()) {
				case SyntaxKind.ArrayCreationExpression:
					var arrayNode = (ArrayCreationExpressionSyntax)creation;
					// The array type is rebuilt from the element type plus the rank specifiers so
					// that the As clause keeps the array's dimensions.
					var asClause = SyntaxFactory.SimpleAsClause(SyntaxFactory.ArrayType(arrayNode.Type, arrayNode.RankSpecifiers));
					declaration = CreateArrayDeclarationSyntax(identifierSyntax, asClause, arrayNode);
					break;
				case SyntaxKind.ObjectCreationExpression:
					var typeNode = (ObjectCreationExpressionSyntax)creation;
					declaration = CreateObjectDeclarationSyntax(identifierSyntax, typeNode.Type, typeNode);
					break;
				case SyntaxKind.CollectionInitializer:
					declaration = CreateArrayDeclarationSyntax(identifierSyntax, null, creation as ExpressionSyntax);
					break;
			}

			if(declaration == null) return null;
			return declaration.WithTrailingTrivia(SyntaxFactoryUtil.EndOfLineTrivia());
		}

		/// <summary>
		/// Builds a dotted chain one member at a time. Each step converts the accumulated
		/// expression to text by string concatenation and passes it to CreateIdentifierSyntax as
		/// the left side of the next access. For expression p, names A and B and firstIsConditional
		/// true, the seed is "p?.A" and the final result is "p?.A.B". A trailing '?' is trimmed
		/// only from the last name in the projected sequence, and that sequence supplies every name
		/// except the first, which seeds the chain.
		/// </summary>
		protected override SyntaxNode CreateAccessSyntaxInternal(SyntaxNode expression, IEnumerable<string> names, bool firstIsConditional) {
			Func<SyntaxNode, string, bool, MemberAccessExpressionSyntax> CreateAccessSyntaxCore = (expr, name, conditional) =>
				SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, CreateIdentifierSyntax(expr + (conditional ? "?" : "")) as IdentifierNameSyntax, SyntaxFactory.Token(SyntaxKind.DotToken), (SimpleNameSyntax)(CreateIdentifierSyntax(name) as IdentifierNameSyntax));
			var numberOfNames = names.Count();
			return
				names
					.Select((x, i) => i != numberOfNames - 1 ? x : x.TrimEnd('?'))
					.Skip(1)
					.Aggregate(
						CreateAccessSyntaxCore(expression, names.First(), firstIsConditional),
						(accumulator, x) => CreateAccessSyntaxCore(accumulator, x, false)
					);
		}

		protected override SyntaxNode CreateIdentifierSyntaxInternal(string name) {
			return SyntaxFactory.IdentifierName(name);
		}

		/// <summary>
		/// Accepts either a method block or a bare method statement, so declarations without a body
		/// (interface or MustOverride members) are found too.
		/// </summary>
		public override SyntaxNode GetMethodDeclarationNode(SyntaxNode node) {
			return node.GetParentOrSelf(typeof(MethodBlockBaseSyntax), typeof(MethodStatementSyntax));
		}

		public override SyntaxNode GetInvocationSyntax(SyntaxNode node) {
			var invocation = node.GetParentOrSelf<InvocationExpressionSyntax>();
			return invocation;
		}

		/// <summary>
		/// The whole access chain that starts at the node: p in p.A.B gives p.A.B, and p in p?.A.B the conditional
		/// access that holds it all.
		/// </summary>
		static SyntaxNode GetFullAccessExpression(SyntaxNode node) {
			var current = node;
			while(current.Parent is MemberAccessExpressionSyntax memberAccess && memberAccess.Expression == current
				|| current.Parent is ConditionalAccessExpressionSyntax conditional && conditional.Expression == current)
				current = current.Parent;
			return current;
		}

		/// <summary>
		/// A null node or a node outside any method block gives the default (empty, zero-position)
		/// span.
		/// </summary>
		public override TextSpan GetMethodDeclarationSpan(SyntaxNode node) {
			return node?.GetParentOrSelf<MethodBlockBaseSyntax>()?.Span ?? default(TextSpan);
		}

		public override bool IsAccessSyntax(SyntaxNode node) {
			return node is MemberAccessExpressionSyntax || node is ConditionalAccessExpressionSyntax;
		}

		public override bool IsCreationSyntax(SyntaxNode node) {
			return node is ObjectCreationExpressionSyntax;
		}

		public override SyntaxNode GetExpressionSyntax(SyntaxNode node) {
			return (node as SimpleArgumentSyntax)?.Expression;
		}

		/// <summary>
		/// Resolves the parameter the span points at, whether the node is a declaration or a
		/// call-site argument. The switch uses goto to funnel each case into one of two resolving
		/// cases. ParameterList and ArgumentList first pick the item whose span contains the given
		/// span. Parameter asks the semantic model for the declared symbol. SimpleArgument resolves
		/// the called method and matches by name or by position. The default case climbs to an
		/// enclosing parameter or argument. Any failed lookup breaks out and returns null.
		/// </summary>
		public override async System.Threading.Tasks.Task<IParameterSymbol> GetParameterSymbol(TextSpan span, SyntaxNode fromNode, Solution solution, CancellationToken cancellationToken) {
			IParameterSymbol parameterSymbol = null;
			Func<SyntaxNode, bool> predicate = x => x.Span.Contains(span);
			switch(fromNode.Kind()) {
				case SyntaxKind.ParameterList:
					fromNode = ((ParameterListSyntax)fromNode).Parameters.FirstOrDefault(predicate);
					if(fromNode == null)
						break;
					goto case SyntaxKind.Parameter;
				case SyntaxKind.Parameter:
					var parameter = fromNode as ParameterSyntax;
					var semanticOfParameter = await GetSemanticModelAsync(parameter, solution, cancellationToken).ConfigureAwait(false);
					parameterSymbol = semanticOfParameter.GetDeclaredSymbol(parameter);
					break;
				case SyntaxKind.ArgumentList:
					fromNode = ((ArgumentListSyntax)fromNode).Arguments.FirstOrDefault(predicate);
					if(fromNode != null)
						goto case SyntaxKind.SimpleArgument;
					break;
				case SyntaxKind.SimpleArgument:
					var argument = fromNode as SimpleArgumentSyntax;
					if(argument == null)
						break;
					var invocationExpr = GetInvocationSyntax(argument) as InvocationExpressionSyntax;
					if(invocationExpr == null || invocationExpr.ArgumentList == null)
						break;
					var arguments = invocationExpr.ArgumentList.Arguments;
					// Guards against the argument belonging to a nested invocation rather than the
					// one GetInvocationSyntax found.
					if(!arguments.Contains(argument))
						break;
					var semanticOfArgument = await GetSemanticModelAsync(invocationExpr, solution, cancellationToken).ConfigureAwait(false);
					var symbol = semanticOfArgument.GetSymbolInfo(invocationExpr).Symbol as IMethodSymbol;
					if(symbol == null)
						break;
					if(argument.IsNamed) {
						// VB names are case-insensitive, so "Count:=" must match a parameter
						// declared as "count".
						parameterSymbol = symbol.Parameters.FirstOrDefault(x => string.Equals(x.Name, argument.NameColonEquals.Name.Identifier.ValueText, StringComparison.OrdinalIgnoreCase));
						break;
					}
					arguments = argument.GetParentOrSelf<ArgumentListSyntax>().Arguments;
					int argIndex = arguments.IndexOf(argument);
					// Positional mapping by index; an index past the method's parameter count
					// yields null.
					if(argIndex < 0 || argIndex >= symbol.Parameters.Length)
						break;
					parameterSymbol = symbol.Parameters[argIndex];
					break;
				default:
					var parentParameter = fromNode.GetParentOrSelf<ParameterSyntax>();
					if(parentParameter != null) {
						fromNode = parentParameter;
						goto case SyntaxKind.Parameter;
					}
					var parentArgument = fromNode.GetParentOrSelf<ArgumentSyntax>();
					if(parentArgument == null)
						break;
					fromNode = parentArgument;
					goto case SyntaxKind.SimpleArgument;
			}
			return parameterSymbol;
		}

		/// <summary>
		/// Looks first for a named argument whose name matches the parameter, ignoring case, and
		/// otherwise takes the argument at parameterIndex. Both paths require the list to have more
		/// than parameterIndex entries. Only a SimpleArgumentSyntax succeeds; any other argument
		/// kind sets both outputs to null and returns false.
		/// </summary>
		public override bool TryGetArgumentSyntax(int parameterIndex, IParameterSymbol parameterSymbol, SyntaxNode invocation, out SyntaxNode argument, out SyntaxNode expression) {
			var invocationExpr = invocation as InvocationExpressionSyntax;
			var arguments = invocationExpr?.ArgumentList;
			if(arguments != null) {
				SeparatedSyntaxList<ArgumentSyntax> args = arguments.Arguments;
				if(args.Count > parameterIndex) {
					string parameterName = parameterSymbol.Name;
					argument = args
						.OfType<SimpleArgumentSyntax>()
						.FirstOrDefault(x => x.IsNamed && string.Equals(x.NameColonEquals.Name.Identifier.ValueText, parameterName, StringComparison.OrdinalIgnoreCase));
					if(argument == null)
						argument = args[parameterIndex];
					if(argument is SimpleArgumentSyntax) {
						expression = (argument as SimpleArgumentSyntax).Expression;
						return true;
					}
				}
			}
			argument = null;
			expression = null;
			return false;
		}

		/// <summary>
		/// Finds the first member accessed to the right of a receiver. For "p.A" it returns the
		/// name A. For a conditional access it reads WhenNotNull, taking the inner Expression when
		/// WhenNotNull is itself a conditional access. An invocation is unwrapped to its callee. A
		/// member-access chain is then walked leftward to its innermost receiver, or to the
		/// innermost access itself when that access has no receiver, as in VB's leading ".A" inside
		/// "p?.A.B". Nodes of other kinds give null.
		/// </summary>
		public override SyntaxNode GetFirstRightSyntaxOrDefault(SyntaxNode node) {
			ExpressionSyntax result = null;
			if(node is ConditionalAccessExpressionSyntax) {
				var conditional = node as ConditionalAccessExpressionSyntax;
				if(conditional.WhenNotNull != null && conditional.WhenNotNull is ConditionalAccessExpressionSyntax) {
					result = ((ConditionalAccessExpressionSyntax)conditional.WhenNotNull).Expression;
				}
				else {
					result = conditional.WhenNotNull;
				}
			}
			if(node is MemberAccessExpressionSyntax) {
				result = (node as MemberAccessExpressionSyntax).Name;
			}
			if(result is InvocationExpressionSyntax) {
				result = ((InvocationExpressionSyntax)result).Expression;
			}
			if(result is MemberAccessExpressionSyntax) {
				var main = result as MemberAccessExpressionSyntax;
				while(main.Expression != null && main.Expression is MemberAccessExpressionSyntax)
					main = main.Expression as MemberAccessExpressionSyntax;
				if(main.Expression != null)
					result = main.Expression;
				else
					result = main;
			}
			return result;
		}

		/// <summary>
		/// Walks a conditional-access chain to find the node to treat as the accessed property or
		/// field. The while loop repeats only when WhenNotNull is another conditional access; every
		/// other path reaches the break after one pass. When the receiver is an invocation, its
		/// callee chain is searched leftward for a receiver that IsPropertyOfFieldAccessNode
		/// accepts.
		/// </summary>
		bool TryGetCorrespondingNodeFromConditionalAccessExpression(ConditionalAccessExpressionSyntax expression, SemanticModel semantic, out SyntaxNode node) {
			node = null;
			while(expression != null && expression.Expression != null) {
				if(expression.Expression.IsKind(SyntaxKind.InvocationExpression)) {
					InvocationExpressionSyntax invocationNode = expression.Expression as InvocationExpressionSyntax;
					if(invocationNode.Expression.IsKind(SyntaxKind.SimpleMemberAccessExpression)) {
						for(MemberAccessExpressionSyntax access = invocationNode.Expression as MemberAccessExpressionSyntax; access != null; access = access.Expression as MemberAccessExpressionSyntax) {
							if(IsPropertyOfFieldAccessNode(access.Expression, semantic)) {
								node = access.Expression;
								break;
							}
						}
					}
				} else {
					// Starts from the receiver, which stays the result when the part after "?." is
					// an invocation or when the accessed member isn't accepted as a property or
					// field access.
					node = expression.Expression;
					if(expression.WhenNotNull.IsKind(SyntaxKind.ConditionalAccessExpression)) {
						expression = expression.WhenNotNull as ConditionalAccessExpressionSyntax;
						continue;
					}
					if(expression.WhenNotNull.IsKind(SyntaxKind.InvocationExpression))
						node = expression.Expression;
					else if(expression.WhenNotNull.IsKind(SyntaxKind.SimpleMemberAccessExpression)) {
						var access = expression.WhenNotNull as MemberAccessExpressionSyntax;
						// A member access with a receiver tests the receiver; one without a
						// receiver (the leading ".A" form) tests its name.
						if(access.Expression != null) {
							if(IsPropertyOfFieldAccessNode(access.Expression, semantic))
								node = access.Expression;
						}
						else if(IsPropertyOfFieldAccessNode(access.Name, semantic))
							node = access.Name;
					}
					else node = expression.WhenNotNull;
				}
				break;
			}
			if(node == null) return false;
			// A member-access result is narrowed to the first receiver, walking leftward, that is
			// accepted as a property or field access; if none is accepted the member access itself
			// is kept.
			if(node.IsKind(SyntaxKind.SimpleMemberAccessExpression))
				for(MemberAccessExpressionSyntax access = node as MemberAccessExpressionSyntax; access != null; access = access.Expression as MemberAccessExpressionSyntax) {
					if(IsPropertyOfFieldAccessNode(access.Expression, semantic)) {
						node = access.Expression;
						break;
					}
				}
			return node != null;
		}

		/// <summary>
		/// Climbs from the given access through parent accesses for as long as
		/// IsPropertyOfFieldAccessNode accepts the parent, so in "p.A.B.Method()" the result stops
		/// at the longest accepted chain. A null input returns false.
		/// </summary>
		bool TryGetCorrespondingNodeFromMemberAccessExpression(MemberAccessExpressionSyntax expression, SemanticModel semantic, out SyntaxNode node) {
			node = null;
			while(expression != null) {
				if(expression.Parent is MemberAccessExpressionSyntax && IsPropertyOfFieldAccessNode(expression.Parent, semantic)) {
					expression = (MemberAccessExpressionSyntax)expression.Parent;
					continue;
				}
				node = expression;
				break;
			}
			return node != null;
		}
		/// <summary>
		/// The conditional form is tried first because a node inside "p?.A" may also sit inside a
		/// member access. When neither form yields a node the result is null.
		/// </summary>
		public SyntaxNode FindNode(SyntaxNode from, SemanticModel semantic) {
			SyntaxNode result;
			var conditionalExpression = from.GetParentOrSelf<ConditionalAccessExpressionSyntax>();
			if(TryGetCorrespondingNodeFromConditionalAccessExpression(conditionalExpression, semantic, out result))
				return result;
			var memberAccessExpression = from.GetParentOrSelf<MemberAccessExpressionSyntax>();
			if(TryGetCorrespondingNodeFromMemberAccessExpression(memberAccessExpression, semantic, out result))
				return result;
			return null;
		}
		/// <summary>
		/// Builds an Expression for the access that starts at node, or null when the node, semantic
		/// model, resolved node or its property or field symbol is missing. Tail and Path come from
		/// text. For example, with node p in "p.A.B" and Node resolved to "p.A", Full is "p.A.B",
		/// Tail is "B" and Path is ["A"], since the leading receiver segment is skipped.
		/// </summary>
		public override Expression AccessorOf(SyntaxNode node, SemanticModel semantic) {
			if(node == null) return null;
			if(semantic == null) return null;
			Expression result = new Expression(node);
			result.Node = FindNode(node, semantic);
			if(result.Node == null) return null;
			result.Symbol = GetPropertyOrFieldSymbol(result.Node, semantic);
			if(result.Symbol == null) return null;
			result.Full = GetFullAccessExpression(node);
			string full = result.Full.ToString();
			string tted = result.Node.ToString();
			// Uses the first textual occurrence of Node's text inside Full and trims the separator
			// ('.' or '?') that follows it.
			result.Tail = full.Substring(full.IndexOf(tted) + tted.Length).TrimStart('.', '?');
			result.Path = full.Substring(0, full.IndexOf(tted) + tted.Length).Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Skip(1);
			result.IsConditional = result.Full is ConditionalAccessExpressionSyntax;
			// Marks whether the chain begins with "?." and still has members after the resolved
			// node.
			result.FirstIsConditionalAccess = result.IsConditional && !string.IsNullOrWhiteSpace(result.Tail);
			return result;
		}
		public override bool IsArgumentSyntax(SyntaxNode node) {
			// An identifier that is the name in "name:=value" is mapped to its whole argument: the
			// parent is NameColonEquals, and its parent is the argument.
			if(node.IsKind(SyntaxKind.IdentifierName) && node.Parent.IsKind(SyntaxKind.NameColonEquals))
				node = node.Parent.Parent;
			return node.IsKind(SyntaxKind.SimpleArgument);
		}
		public override bool IsAssignmentSyntax(SyntaxNode node) {
			return node.IsKind(SyntaxKind.SimpleAssignmentStatement);
		}
		public override bool IsIdentifierSyntax(SyntaxNode node) {
			return node.IsKind(SyntaxKind.IdentifierName);
		}
		public override bool IsLeftPartOfAssignmentSyntax(SyntaxNode assignment, SyntaxNode left) {
			var assignNode = assignment.GetParentOrSelf<AssignmentStatementSyntax>();
			if(assignNode == null) return false;
			return assignNode.Left == left;
		}
		public override bool IsNamedArgumentSyntax(SyntaxNode node) {
			// Repeats the climb from IsArgumentSyntax so that both an argument and the identifier
			// of its "name:=" part are recognised.
			return IsArgumentSyntax(node) && ((node as SimpleArgumentSyntax) ?? (SimpleArgumentSyntax)node.Parent.Parent).IsNamed;
		}
		/// <summary>
		/// Locals may be introduced inside any enclosing block except a constructor block.
		/// </summary>
		public override bool CanIntroduceLocal(SyntaxNode node) {
			var body = node.GetParentOrSelfBlock();
			return body != null && !body.IsKind(SyntaxKind.ConstructorBlock);
		}
		public override bool IsImplementsClause(SyntaxNode node) {
			var implements = node.GetParentOrSelf<ImplementsClauseSyntax>();
			return implements != null;
		}

		/// <summary>
		/// Only a method statement that carries a Handles clause counts; a method block or any
		/// other node gives false.
		/// </summary>
		public override bool IsEventHandler(SemanticModel semantic, SyntaxNode node) {
			var method = node as MethodStatementSyntax;
			if(method == null) return false;
			return method.HandlesClause != null;
		}

		/// <summary>
		/// Rewrites C#-style or lower-case type names into VB spelling, ignoring case and matching
		/// only whole words. For example, "List&lt;int&gt;" becomes "List&lt;Integer&gt;", then
		/// "List(Of Integer&gt;", then "List(Of Integer)". Words outside the alternation, and
		/// matches not listed in the switch, are left unchanged.
		/// </summary>
		protected override string EnsureTypeNameIsCorrect(string typeName) {
			return Regex.Replace(
				Regex.Replace(
					Regex.Replace(typeName, @"\b(?:object|datetime|date|boolean|bool|byte|char|decimal|double|short|integer|int|long|sbyte|float|single|string|ushort|uinteger|uint|ulong)\b",
					x => {
						if(x == null) return string.Empty;
						if(string.IsNullOrWhiteSpace(x.Value)) return string.Empty;
						switch(x.Value.ToLower()) {
							case "object": return "Object";
							case "date":
							case "datetime": return "Date";
							case "bool":
							case "boolean": return "Boolean";
							case "byte": return "Byte";
							case "char": return "Char";
							case "decimal": return "Decimal";
							case "double": return "Double";
							case "short": return "Short";
							case "int":
							case "integer": return "Integer";
							case "long": return "Long";
							case "sbyte": return "SByte";
							case "float":
							case "single": return "Single";
							case "string": return "String";
							case "ushort": return "UShort";
							case "uint":
							case "uinteger": return "UInteger";
							case "ulong": return "ULong";
							default: return x.Value;
						}
					},
					RegexOptions.IgnoreCase),
						@"<", @"(Of "),
					@">", @")");
		}
	}
}
