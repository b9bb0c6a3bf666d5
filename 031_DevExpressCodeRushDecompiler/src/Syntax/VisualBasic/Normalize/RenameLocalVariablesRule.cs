/*
 * Renames local variables inside Visual Basic method blocks and registers each change with
 * ChangeManager instead of editing the tree directly. The override of CollectChanges walks the
 * block once and gathers two things: a VariableInfo for each local, catch or For Each variable,
 * and every IdentifierName grouped by its text. Each variable then collects candidate names from
 * its initializer, its loop or catch context, its references, its declared type and an optional
 * PDB name. The highest-ranked candidate is made unique against the other variables and the
 * method's parameters. The declaring token and every same-text identifier are then replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis.Naming;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
	/// <summary>
	/// The PDB names are keyed by VariableInfo.Address, and the rule only runs on nodes accepted by
	/// CanApply.
	/// </summary>
	class RenameLocalVariablesRule : VisualBasicNormalizeRule {
		Dictionary<int, string> pdbSuggestions;

		public RenameLocalVariablesRule(Dictionary<int, string> pdbSuggestions) {
			// A null dictionary becomes an empty one, so the TryGetValue lookups later never need
			// a null check.
			this.pdbSuggestions = pdbSuggestions ?? new Dictionary<int, string>();
		}

		/// <summary>
		/// Gets a name from a plain identifier, from the member after the dot (order.Total gives
		/// "Total"), or from the invoked expression of a call. A call's name also passes through
		/// GetMemberAssignmentSuggestion, so it can come back null if rejected. Any other
		/// expression kind returns null.
		/// </summary>
		string GetNameFromExpression(ExpressionSyntax expression) {
			IdentifierNameSyntax identifierName = expression as IdentifierNameSyntax;
			if(identifierName != null)
				return identifierName.Identifier.Text;

			MemberAccessExpressionSyntax memberAccessExpression = expression as MemberAccessExpressionSyntax;
			if(memberAccessExpression != null)
				return GetNameFromExpression(memberAccessExpression.Name);

			InvocationExpressionSyntax invocationExpression = expression as InvocationExpressionSyntax;
			if(invocationExpression != null) {
				string name = GetNameFromExpression(invocationExpression.Expression);
				name = GetMemberAssignmentSuggestion(name);
				return name;
			}
			return null;
		}
		/// <summary>
		/// Succeeds only when the node's parent is an argument carrying a "ParameterName"
		/// annotation; the first annotation's Data becomes the suggested name.
		/// </summary>
		bool IsMethodCallArgument(SyntaxNode node, out string parameterName) {
			parameterName = null;
			if(node == null)
				return false;
			ArgumentSyntax argument = node.Parent as ArgumentSyntax;
			if(argument == null || !argument.HasAnnotations("ParameterName"))
				return false;
			IEnumerable<SyntaxAnnotation> parameterNameAnnotations = argument.GetAnnotations("ParameterName");
			if(parameterNameAnnotations == null || !parameterNameAnnotations.Any())
				return false;
			parameterName = parameterNameAnnotations.First().Data;
			return true;
		}
		/// <summary>
		/// Matches only when the reference is the assignment's left side. A right side that is a
		/// bare identifier gives no suggestion, so copying one variable into another yields
		/// nothing. For x = customer.Name the result is "Name".
		/// </summary>
		bool IsMemberAssignment(SyntaxNode reference, out string memberName) {
			memberName = string.Empty;
			AssignmentStatementSyntax assignmentStatement = reference.Parent as AssignmentStatementSyntax;
			if(assignmentStatement == null || assignmentStatement.Left != reference)
				return false;
			ExpressionSyntax expression = assignmentStatement.Right;
			if(expression == null)
				return false;
			if(expression is IdentifierNameSyntax)
				return false;
			memberName = GetNameFromExpression(expression);
			return !string.IsNullOrEmpty(memberName);
		}
		string FirstCharToLower(string typeName) {
			if(string.IsNullOrEmpty(typeName))
				return typeName;
			// ToLower here uses the current culture; "Total" becomes "total", and a one-letter "X"
			// returns just "x".
			string firstChar = typeName.Substring(0, 1);
			firstChar = firstChar.ToLower();
			if(typeName.Length == 1)
				return firstChar;
			return firstChar + typeName.Substring(1);
		}
		string GetMemberAssignmentSuggestion(string memberName) {
			// Returns null for rejected names; otherwise the helper's prefix stripping is applied
			// before lower-casing.
			if(NamingSuggestionHelper.ShouldBeRejected(memberName))
				return null;
			memberName = NamingSuggestionHelper.ClearFromStandardPrefix(memberName);
			return FirstCharToLower(memberName);
		}
		bool IsReturnTarget(SyntaxNode reference) {
			return reference != null && reference.Parent is ReturnStatementSyntax;
		}
		List<VariableNameSuggestion> GetNameSuggestions(SyntaxNode declarator, IEnumerable<SyntaxNode> references) {
			List<VariableNameSuggestion> suggestions = new List<VariableNameSuggestion>();
			// An initializer that is a plain identifier is ignored here as well; Dim t =
			// order.Total suggests "total".
			if(declarator is VariableDeclaratorSyntax) {
				ExpressionSyntax expression = ((VariableDeclaratorSyntax)declarator).Initializer?.Value;
				string name = expression is IdentifierNameSyntax ? null : GetNameFromExpression(expression);
				if(!string.IsNullOrEmpty(name))
					suggestions.Add(new VariableNameSuggestion(FirstCharToLower(name), VariableSuggestionType.UsageContext));
			}
			// For loop and catch variables, the context name is added after any initializer
			// suggestion and the method returns at once, so their references are never scanned.
			SyntaxNode forParent = declarator.Parent;
			if(declarator is ForEachStatementSyntax || forParent is ForEachStatementSyntax) {
				suggestions.Add(new VariableNameSuggestion("current", VariableSuggestionType.UsageContext));
				return suggestions;
			}
			if(forParent is ForStatementSyntax) {
				suggestions.Add(new VariableNameSuggestion("i", VariableSuggestionType.UsageContext));
				return suggestions;
			}
			if(declarator is CatchStatementSyntax || forParent is CatchStatementSyntax) {
				suggestions.Add(new VariableNameSuggestion("ex", VariableSuggestionType.UsageContext));
				return suggestions;
			}
			if(references == null) return suggestions;
			// Each reference can add at most one suggestion, checked in order: argument name,
			// member assignment, return. A variable used many times therefore gets many, possibly
			// duplicate, candidates.
			foreach(SyntaxNode reference in references) {
				string argumentName = string.Empty;
				if(IsMethodCallArgument(reference, out argumentName) && !string.IsNullOrEmpty(argumentName))
					suggestions.Add(new VariableNameSuggestion(argumentName, VariableSuggestionType.Argument));
				else if(IsMemberAssignment(reference, out argumentName))
					suggestions.Add(new VariableNameSuggestion(FirstCharToLower(argumentName), VariableSuggestionType.MemberAssignment));
				else if(IsReturnTarget(reference))
					suggestions.Add(new VariableNameSuggestion("result", VariableSuggestionType.ReturnContext));
			}
			return suggestions;
		}
		string GetSimpleTypeName(SyntaxToken typeToken) {
			// Maps the listed keyword kinds to fixed short names; any other keyword returns its
			// own token text unchanged.
			switch(typeToken.Kind()) {
				case SyntaxKind.BooleanKeyword:
					return "flag";
				case SyntaxKind.IntegerKeyword:
					return "intNum";
				case SyntaxKind.LongKeyword:
					return "longNum";
				case SyntaxKind.DecimalKeyword:
					return "decimalNum";
				case SyntaxKind.CharKeyword:
					return "ch";
				case SyntaxKind.DoubleKeyword:
					return "dblNum";
				case SyntaxKind.ByteKeyword:
					return "byteNum";
				case SyntaxKind.ShortKeyword:
					return "shortNum";
				case SyntaxKind.ObjectKeyword:
					return "obj";
				case SyntaxKind.StringKeyword:
					return "str";
			}
			return typeToken.Text;
		}
		/// <summary>
		/// Builds a name from the declared type by recursion: String() gives "strArr", Integer?
		/// gives "intNumNull", and a qualified name uses only its right part. Unhandled type kinds
		/// give an empty string, which the caller drops.
		/// </summary>
		string GetTypeNameSuggestion(TypeSyntax type) {
			if(type == null)
				return string.Empty;
			ArrayTypeSyntax arrayType = type as ArrayTypeSyntax;
			if(arrayType != null)
				return GetTypeNameSuggestion(arrayType.ElementType) + "Arr";
			NullableTypeSyntax nullableType = type as NullableTypeSyntax;
			if(nullableType != null)
				return GetTypeNameSuggestion(nullableType.ElementType) + "Null";
			PredefinedTypeSyntax predefinedType = type as PredefinedTypeSyntax;
			if(predefinedType != null)
				return GetSimpleTypeName(predefinedType.Keyword);
			QualifiedNameSyntax qualified = type as QualifiedNameSyntax;
			if(qualified != null)
				return GetTypeNameSuggestion(qualified.Right);
			IdentifierNameSyntax identifierName = type as IdentifierNameSyntax;
			if(identifierName != null)
				return FirstCharToLower(NamingSuggestionHelper.WithoutInterfacePrefix(identifierName.Identifier.Text));
			GenericNameSyntax genericName = type as GenericNameSyntax;
			if(genericName != null)
				return GetGenericNameSuggestion(genericName);
			return string.Empty;
		}
		string GetGenericNameSuggestion(GenericNameSyntax name) {
			string identifierText = name.Identifier.Text;
			var typeArguments = name.TypeArgumentList.Arguments;
			// Only a List with exactly one type argument puts the element name first: List(Of
			// Integer) gives "intNum" + "List", so "intNumList". Other generics use just their
			// lower-cased identifier.
			if(identifierText.Equals("list", StringComparison.InvariantCultureIgnoreCase) && typeArguments.Count == 1) {
				string genericTypeName = GetTypeNameSuggestion(typeArguments.Single());
				return FirstCharToLower(genericTypeName + identifierText);
			}
			return FirstCharToLower(identifierText);
		}
		void AddTypeNameSuggestion(List<VariableNameSuggestion> suggestions, VariableDeclaratorSyntax variable) {
			if(variable == null)
				return;
			// Catch and For Each variables are not VariableDeclaratorSyntax nodes, so they never
			// get a type suggestion. A variable without an As clause gets none either.
			string typeSuggestion = GetTypeNameSuggestion(variable.AsClause?.Type());
			if(!string.IsNullOrEmpty(typeSuggestion))
				suggestions.Add(new VariableNameSuggestion(typeSuggestion, VariableSuggestionType.Type));
		}
		/// <summary>
		/// Appends a counter starting at 1 until the name clashes with neither another variable's
		/// current Name nor a parameter of the enclosing method. If "item" is taken, it tries
		/// "item1", then "item2". The variable being renamed is excluded so it does not clash with
		/// itself.
		/// </summary>
		string MakeUniqueName(string newName, int iterator, VariableInfo variableToRename, List<VariableInfo> allDeclarators) {
			string unique = newName;
			if(iterator > 0) unique += iterator.ToString();
			foreach(VariableInfo variable in allDeclarators) {
				if(!ReferenceEquals(variable, variableToRename))
					if(variable.Name == unique)
						return MakeUniqueName(newName, iterator + 1, variableToRename, allDeclarators);
			}
			var methodBase = variableToRename.Node.GetParent<MethodBlockBaseSyntax>();
			if(methodBase != null) {
				var parameters = methodBase.GetParameters();
				if(parameters != null)
					foreach(var parameter in parameters)
						if(unique == parameter.GetName())
							return MakeUniqueName(newName, iterator + 1, variableToRename, allDeclarators);
			}
			return unique;
		}
		void AddPdbSuggestion(List<VariableNameSuggestion> suggestions, string pdbSuggestion) {
			// Names containing a dollar sign are not used.
			if(!string.IsNullOrEmpty(pdbSuggestion) && !pdbSuggestion.Contains("$"))
				suggestions.Add(new VariableNameSuggestion(pdbSuggestion, VariableSuggestionType.Pdb));
		}
		/// <summary>
		/// Picks the suggestion with the highest VariableSuggestionType value, so the enum's
		/// declared order sets priority. On a tie the earliest suggestion in the list is kept, and
		/// an empty sequence returns null.
		/// </summary>
		static VariableNameSuggestion GetBestSuggestion(IEnumerable<VariableNameSuggestion> suggestions) {
			VariableNameSuggestion bestSuggestion = null;
			foreach(VariableNameSuggestion suggestion in suggestions) {
				if(bestSuggestion == null || suggestion.Type > bestSuggestion.Type)
					bestSuggestion = suggestion;
			}
			return bestSuggestion;
		}
		static VariableNameSuggestion GetBestSuggestion(List<VariableInfo> declarators, VariableInfo variableToRename, List<VariableNameSuggestion> suggestions) {
			MethodBlockBaseSyntax parentMember = variableToRename.Node.GetParent<MethodBlockBaseSyntax>();
			var uniqueSuggestions = GetUniqueSuggestions(suggestions, declarators, parentMember);
			// If every candidate clashes, the best of all candidates is used anyway.
			// MakeUniqueName then appends a number to it.
			return GetBestSuggestion(uniqueSuggestions) ?? GetBestSuggestion((IEnumerable<VariableNameSuggestion>)suggestions);
		}
		static IEnumerable<VariableNameSuggestion> GetUniqueSuggestions(IEnumerable<VariableNameSuggestion> suggestions, List<VariableInfo> declarators, MethodBlockBaseSyntax parentMember) {
			return suggestions.Where(s => {
				// Checks against the InitialName of every variable, including the one being
				// renamed, and against the parameter names. This filter is evaluated lazily each
				// time GetBestSuggestion enumerates it.
				if(declarators.Select(d => d.InitialName).Contains(s.Name))
					return false;
				var parameterList = parentMember?.GetParameterList();
				if(parameterList != null) {
					string[] parameterNames = parameterList.Parameters.Select(p => p.GetName()).ToArray();
					if(parameterNames.Contains(s.Name))
						return false;
				}
				return true;
			});
		}
		static IEnumerable<VariableInfo> GetInfoFromNode(SyntaxNode descendant) {
			VariableDeclaratorSyntax variableDeclarator = descendant as VariableDeclaratorSyntax;
			// Declarators under a For Each are skipped here so that the loop variable is reported
			// once, through the For Each branch below, with the statement as its node.
			if(variableDeclarator != null && !(variableDeclarator.Parent is ForEachStatementSyntax))
				foreach(ModifiedIdentifierSyntax name in variableDeclarator.Names)
					yield return new VariableInfo(variableDeclarator, name.Identifier);
			CatchStatementSyntax catchStatement = descendant as CatchStatementSyntax;
			if(catchStatement != null)
				if(catchStatement.IdentifierName != null)
					yield return new VariableInfo(catchStatement, catchStatement.IdentifierName.Identifier);
			ForEachStatementSyntax forEachStatement = descendant as ForEachStatementSyntax;
			if(forEachStatement != null) {
				variableDeclarator = forEachStatement.ControlVariable as VariableDeclaratorSyntax;
				if(variableDeclarator != null)
					foreach(ModifiedIdentifierSyntax name in variableDeclarator.Names)
						yield return new VariableInfo(forEachStatement, name.Identifier);
			}
		}
		/// <summary>
		/// References are looked up by the variable's current name at the time of the call.
		/// </summary>
		bool CollectChanges(List<VariableInfo> declarators, int index, Dictionary<string, List<SyntaxNode>> references, string pdbSuggestion) {
			VariableInfo variableToRename = declarators[index];
			SyntaxToken oldToken = variableToRename.Identifier;
			string oldName = variableToRename.Name;
			var referencesForVariable = references.ContainsKey(oldName) ? references[oldName] : null;
			List<VariableNameSuggestion> suggestions = GetNameSuggestions(variableToRename.Node, referencesForVariable);
			AddTypeNameSuggestion(suggestions, variableToRename.Node as VariableDeclaratorSyntax);
			AddPdbSuggestion(suggestions, pdbSuggestion);
			// Nothing is renamed when no source gave a candidate, for example a local with no
			// initializer, no As clause, no telling usage and no PDB name.
			if(suggestions.Count == 0)
				return false;
			var bestSuggestion = GetBestSuggestion(declarators, variableToRename, suggestions);
			SyntaxToken newToken = MakeUniqueName(bestSuggestion.Name, 0, variableToRename, declarators).ToIdentifierToken(false, null, false);
			ChangeManager.RegisterTokenReplacement(oldToken.Parent, oldToken, newToken);
			// The stored identifier is updated so that later MakeUniqueName checks for other
			// variables compare against the new name.
			variableToRename.Identifier = newToken;
			// One IdentifierName node is built and registered as the replacement for every
			// reference.
			var identifierName = SyntaxFactory.IdentifierName(newToken);
			if(referencesForVariable != null)
				foreach(SyntaxNode reference in referencesForVariable)
					ChangeManager.RegisterReplacement(reference, identifierName, true);
			return true;
		}
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, System.Threading.CancellationToken cancelationToken) {
			var identifiers = new Dictionary<string, List<SyntaxNode>>();
			var declarators = new List<VariableInfo>();
			// Declarations and identifier uses are gathered in one pass over all descendants of
			// the method block.
			foreach(SyntaxNode descendant in node.DescendantNodes()) {
				var variables = GetInfoFromNode(descendant);
				declarators.AddRange(variables);
				var identifier = descendant as IdentifierNameSyntax;
				if(identifier != null) {
					var name = identifier.Parent as MemberAccessExpressionSyntax;
					// An identifier that is the member part of a member access, such as Name in
					// obj.Name, is not a local reference and is skipped; the part before the dot
					// is still recorded.
					if(name == null || name.Name != identifier) {
						string text = identifier.Identifier.Text;
						List<SyntaxNode> list;
						if(identifiers.ContainsKey(text)) {
							list = identifiers[text];
						} else {
							list = new List<SyntaxNode>();
							identifiers.Add(text, list);
						}
						list.Add(identifier);
					}
				}
			}
			bool result = false;
			for(int i = 0; i < declarators.Count; i++) {
				string pdbSuggestion;
				// A missing entry leaves pdbSuggestion null, which AddPdbSuggestion ignores.
				pdbSuggestions.TryGetValue(declarators[i].Address, out pdbSuggestion);
				// The |= keeps the loop running over every variable, and the result is true if at
				// least one rename was registered.
				result |= CollectChanges(declarators, i, identifiers, pdbSuggestion);
			}
			return result;
		}

		public override bool CanApply(SyntaxNode node, System.Threading.CancellationToken cancelationToken) {
			return node is MethodBlockBaseSyntax;
		}
	}
}
