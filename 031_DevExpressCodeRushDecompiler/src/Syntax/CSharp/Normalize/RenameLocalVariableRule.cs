/*
 * Renames the local variables, catch variables and foreach variables of a method or accessor to
 * names derived from how they are used. The protected CollectChanges walks the member once,
 * listing each declaration in document order and grouping every other identifier by its text. For
 * each declaration, GetNameSuggestions, AddTypeNameSuggestion and AddPdbSuggestion build candidate
 * names, GetBestSuggestion picks one, and MakeUniqueName adds a numeric suffix if that name
 * clashes. The renames are registered with ChangeManager for the declaration token and for every
 * identifier grouped under the old name. The declarator list is shared across iterations, and each
 * entry's Identifier is updated after its rename, so later declarations are checked against that
 * same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Annotations.CodeStyle;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeAnalysis.Naming;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
    class RenameLocalVariableRule : CSharpNormalizeRule {
        /// <summary>
        /// Names keyed by the int Address of a declaration's VariableInfo; each declaration looks
        /// up its entry once, and a found name contributes a Pdb-type suggestion.
        /// </summary>
        Dictionary<int, string> pdbSuggestions;

        /// <summary>
        /// A null map is replaced by an empty one so the TryGetValue lookup in CollectChanges needs
        /// no null check.
        /// </summary>
        public RenameLocalVariableRule(Dictionary<int, string> pdbSuggestions) {
            this.pdbSuggestions = pdbSuggestions ?? new Dictionary<int, string>();
        }

        /// <summary>
        /// True when the reference lies inside one of the incrementor expressions of the for
        /// statement that GetParent finds for it, such as the i in the i++ of for(...; ...; i++); a
        /// for statement with no incrementors gives false.
        /// </summary>
        bool IsLoopIterator(SyntaxNode reference) {
            ForStatementSyntax forStatement = reference.GetParent<ForStatementSyntax>();
            if(forStatement == null || forStatement.Incrementors.Count == 0)
                return false;
            foreach(ExpressionSyntax incrementor in forStatement.Incrementors) {
                if(reference.IsParentedBy(incrementor))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Only a reference whose direct parent is an argument tagged with a ParameterName
        /// annotation qualifies; the first such annotation's Data becomes parameterName, which may
        /// still be null or empty, so the caller checks it.
        /// </summary>
        bool IsMethodCallArgument(SyntaxNode node, out string parameterName) {
            parameterName = null;
            if(node == null)
                return false;
            ArgumentSyntax argument = node.Parent as ArgumentSyntax;
            if(argument == null || !argument.HasAnnotations("ParameterName"))
                return false;

            IEnumerable<SyntaxAnnotation> annotations = argument.GetAnnotations("ParameterName");
            if(annotations == null || !annotations.Any())
                return false;
            parameterName = annotations.First().Data;
            return true;
        }
        /// <summary>
        /// Derives a name from an expression: an identifier gives its text, and a member access
        /// recurses into its Name, so a.b.Count gives Count. An invocation takes the invoked
        /// expression's name and passes it through GetMemberAssignmentSuggestion, which can yield
        /// null. Anything else, including a null expression, gives null.
        /// </summary>
        string GetNameFromExpression(ExpressionSyntax expression) {
            IdentifierNameSyntax identifier = expression as IdentifierNameSyntax;
            if(identifier != null)
                return identifier.Identifier.Text;

            MemberAccessExpressionSyntax memberAccess = expression as MemberAccessExpressionSyntax;
            if(memberAccess != null)
                return GetNameFromExpression(memberAccess.Name); 

            InvocationExpressionSyntax invocation = expression as InvocationExpressionSyntax;
            if(invocation != null) {
                string name = GetNameFromExpression(invocation.Expression);
                name = GetMemberAssignmentSuggestion(name);
                return name;
            }
            return null;
        }
        /// <summary>
        /// True when the reference is the left side of an assignment whose right side is not a bare
        /// identifier and yields a name; for example, x = list.Count sets memberName to count,
        /// while copying another variable with x = y is skipped.
        /// </summary>
        bool IsMemberAssignment(SyntaxNode reference, out string memberName) {
            memberName = string.Empty;

            AssignmentExpressionSyntax assigment = reference.Parent as AssignmentExpressionSyntax;
            if(assigment == null || assigment.Left != reference)
                return false;

            ExpressionSyntax expression = assigment.Right;
            if(expression == null)
                return false;
            if(expression is IdentifierNameSyntax)
                return false;

            memberName = FirstCharToLower(GetNameFromExpression(expression));
            return !string.IsNullOrEmpty(memberName);
        }
        /// <summary>
        /// Lowercases only the first character, using the current culture's ToLower; null and empty
        /// strings pass through unchanged, and Count becomes count.
        /// </summary>
        string FirstCharToLower(string typeName) {
            if(string.IsNullOrEmpty(typeName))
                return typeName;
            string first = typeName.Substring(0, 1);
            first = first.ToLower();
            if(typeName.Length == 1) return first;
            return first + typeName.Substring(1);
        }
        /// <summary>
        /// Returns null for names the helper rejects; otherwise it strips the helper's standard
        /// prefix before lowering the first character.
        /// </summary>
        string GetMemberAssignmentSuggestion(string memberName) {
            if(NamingSuggestionHelper.ShouldBeRejected(memberName))
                return null;
            memberName = NamingSuggestionHelper.ClearFromStandardPrefix(memberName);
            return FirstCharToLower(memberName);
        }
        /// <summary>
        /// Matches only a reference that is the whole expression of a return statement, as in
        /// return x;.
        /// </summary>
        bool IsReturnTarget(SyntaxNode reference) {
            return reference != null && reference.Parent is ReturnStatementSyntax;
        }
        /// <summary>
        /// Collects usage-based candidates for one declaration. A non-identifier initializer
        /// contributes first; after that, a catch declaration adds ex and a foreach adds current,
        /// and both return before references are examined. Otherwise each reference adds at most
        /// one suggestion, checked in this order: for-loop incrementor (i), annotated call
        /// argument, member assignment, return statement. Duplicate names are kept.
        /// </summary>
        List<VariableNameSuggestion> GetNameSuggestions(SyntaxNode declarator, IEnumerable<SyntaxNode> references) {
            List<VariableNameSuggestion> suggestions = new List<VariableNameSuggestion>();
            VariableDeclaratorSyntax variableDeclarator = declarator as VariableDeclaratorSyntax;
            if(variableDeclarator != null) {
                ExpressionSyntax value = variableDeclarator.Initializer?.Value;
                // A missing initializer gives a null value, which GetNameFromExpression turns into
                // null; var x = y is skipped in the same way as an assignment from a bare
                // identifier.
                string name = (value is IdentifierNameSyntax) ? null : GetNameFromExpression(value);
                if(!string.IsNullOrEmpty(name))
                    suggestions.Add(new VariableNameSuggestion(FirstCharToLower(name), VariableSuggestionType.UsageContext));
            }

            if(declarator is CatchDeclarationSyntax) {
                suggestions.Add(new VariableNameSuggestion("ex", VariableSuggestionType.UsageContext));
                return suggestions;
            }
            if(declarator is ForEachStatementSyntax) {
                suggestions.Add(new VariableNameSuggestion("current", VariableSuggestionType.UsageContext));
                return suggestions;
            }
            if(references == null)
                return suggestions;
            foreach(SyntaxNode reference in references) {
                string parameterName = string.Empty;
                if(IsLoopIterator(reference))
                    suggestions.Add(new VariableNameSuggestion("i", VariableSuggestionType.UsageContext));
                else if(IsMethodCallArgument(reference, out parameterName) && !string.IsNullOrEmpty(parameterName))
                    suggestions.Add(new VariableNameSuggestion(parameterName, VariableSuggestionType.Argument));
                else if(IsMemberAssignment(reference, out parameterName))
                    suggestions.Add(new VariableNameSuggestion(parameterName, VariableSuggestionType.MemberAssignment));
                else if(IsReturnTarget(reference))
                    suggestions.Add(new VariableNameSuggestion("result", VariableSuggestionType.ReturnContext));
            }
            return suggestions;
        }
        /// <summary>
        /// Maps predefined keyword types to short names; other keywords, such as float or uint,
        /// fall back to their own text.
        /// </summary>
        string GetSimpleTypeName(SyntaxToken typeToken) {
            switch(typeToken.Kind()) {
                case SyntaxKind.StringKeyword: return "str";
                case SyntaxKind.BoolKeyword: return "flag";
                case SyntaxKind.ShortKeyword: return "shortNum";
                case SyntaxKind.IntKeyword: return "intNum";
                case SyntaxKind.LongKeyword: return "longNum";
                case SyntaxKind.DecimalKeyword: return "decimalNum";
                case SyntaxKind.ObjectKeyword: return "obj";
                case SyntaxKind.CharKeyword: return "ch";
                case SyntaxKind.DoubleKeyword: return "dblNum";
                case SyntaxKind.ByteKeyword: return "byteNum";
                default:
                return typeToken.Text;
            }
        }
        /// <summary>
        /// Builds a name from a declared type by recursion: int[] gives intNumArr, int? gives
        /// intNumNull, and a qualified name uses only its right part. An identifier is passed
        /// through WithoutInterfacePrefix and then lowered. Null and unhandled type forms give an
        /// empty string, which AddTypeNameSuggestion ignores.
        /// </summary>
        string GetTypeNameSuggestion(TypeSyntax type) {
            if(type == null)
                return string.Empty;
            ArrayTypeSyntax arrayType = type as ArrayTypeSyntax;
            if(arrayType != null)
                return GetTypeNameSuggestion(arrayType.ElementType) + "Arr";
            PointerTypeSyntax pointerType = type as PointerTypeSyntax;
            if(pointerType != null)
                return GetTypeNameSuggestion(pointerType.ElementType) + "Ptr";
            NullableTypeSyntax nullableType = type as NullableTypeSyntax;
            if(nullableType != null)
                return GetTypeNameSuggestion(nullableType.ElementType) + "Null";
            PredefinedTypeSyntax predefined = type as PredefinedTypeSyntax;
            if(predefined != null)
                return GetSimpleTypeName(predefined.Keyword);
            QualifiedNameSyntax qualified = type as QualifiedNameSyntax;
            if(qualified != null)
                return GetTypeNameSuggestion(qualified.Right);
            IdentifierNameSyntax identifier = type as IdentifierNameSyntax;
            if(identifier != null)
                return FirstCharToLower(NamingSuggestionHelper.WithoutInterfacePrefix(identifier.Identifier.Text));
            GenericNameSyntax generic = type as GenericNameSyntax;
            if(generic != null)
                return GetGenericNameSuggestion(generic);
            return string.Empty;
        }

        /// <summary>
        /// Only a single-argument generic named list, in any letter case, gets the element prefix:
        /// List&lt;string&gt; gives str plus List, lowered to strList. Any other generic, such as
        /// Dictionary&lt;K, V&gt;, gives its lowered name, dictionary.
        /// </summary>
        string GetGenericNameSuggestion(GenericNameSyntax name) {
            string nameText = name.Identifier.Text;
            var arguments = name.TypeArgumentList.Arguments;
            if(nameText.Equals("list", StringComparison.InvariantCultureIgnoreCase) && arguments.Count == 1) {
                string argSuggestion = GetTypeNameSuggestion(arguments.Single());
                return FirstCharToLower(argSuggestion + nameText);
            }
            return FirstCharToLower(nameText);
        }

        /// <summary>
        /// Only variable declarations carry a type here; the caller passes the declarator's parent,
        /// which the cast turns into null for catch and foreach declarations.
        /// </summary>
        void AddTypeNameSuggestion(List<VariableNameSuggestion> suggestions, VariableDeclarationSyntax variable) {
            if(variable == null) return;
            string typeSuggestion = GetTypeNameSuggestion(variable.Type);
            if(!string.IsNullOrEmpty(typeSuggestion))
                suggestions.Add(new VariableNameSuggestion(typeSuggestion, VariableSuggestionType.Type));
        }
        /// <summary>
        /// Appends iterator as a suffix when it is above zero, and retries with the next number
        /// whenever the result equals another declarator's Name or a parameter of the enclosing
        /// method. With str and str1 taken, the calls try str, then str1, and return str2. The
        /// entry being renamed is skipped, so its own current name does not count as a clash.
        /// </summary>
        string MakeUniqueName(string newName, int iterator, VariableInfo variableToRename, List<VariableInfo> allDeclarators) {
            string result = newName;
            if (iterator > 0)
                result += iterator.ToString();
            foreach(VariableInfo info in allDeclarators) {
                if(info == variableToRename)
                    continue;
                if(info.Name == result)
                    return MakeUniqueName(newName, iterator + 1, variableToRename, allDeclarators);
            }
            BaseMethodDeclarationSyntax method = variableToRename.Node.GetParent<BaseMethodDeclarationSyntax>();
            if(method != null) {
                foreach(ParameterSyntax parameter in method.ParameterList.Parameters) {
                    if(result == parameter.GetName())
                        return MakeUniqueName(newName, iterator + 1, variableToRename, allDeclarators);
                }
            }
            return result;
        }

        /// <summary>
        /// PDB names containing $ are dropped, because $ cannot appear in a C# identifier.
        /// </summary>
        void AddPdbSuggestion(List<VariableNameSuggestion> suggestions, string pdbSuggestion) {
            if(!string.IsNullOrEmpty(pdbSuggestion) && !pdbSuggestion.Contains("$"))
                suggestions.Add(new VariableNameSuggestion(pdbSuggestion, VariableSuggestionType.Pdb));
        }
        /// <summary>
        /// Returns the declared identifier for the same three declaration kinds that
        /// GetInfoFromNode recognizes; any other node gives a default token.
        /// </summary>
        SyntaxToken GetIdentifier(SyntaxNode node) {
            VariableDeclaratorSyntax decalarator = node as VariableDeclaratorSyntax;
            if(decalarator != null)
                return decalarator.Identifier;
            CatchDeclarationSyntax decl = node as CatchDeclarationSyntax;
            if(decl != null)
                return decl.Identifier;
            ForEachStatementSyntax iterator = node as ForEachStatementSyntax;
            if(iterator != null)
                return iterator.Identifier;
            return default(SyntaxToken);
        }
        /// <summary>
        /// Returns a copy of the declaration with its identifier replaced; other node kinds come
        /// back unchanged.
        /// </summary>
        SyntaxNode ChangeIdentifierName(SyntaxNode node, string newName) {
            SyntaxToken newIdentifier = SyntaxFactory.Identifier(newName);
            VariableDeclaratorSyntax decalarator = node as VariableDeclaratorSyntax;
            if(decalarator != null)
                return decalarator.WithIdentifier(newIdentifier);
            CatchDeclarationSyntax decl = node as CatchDeclarationSyntax;
            if(decl != null)
                return decl.WithIdentifier(newIdentifier);
            ForEachStatementSyntax iterator = node as ForEachStatementSyntax;
            if(iterator != null)
                return iterator.WithIdentifier(newIdentifier);
            return node;
        }
        /// <summary>
        /// Picks the suggestion with the highest numeric VariableSuggestionType value. The
        /// comparison is strict, so among suggestions of equal type the earliest one wins. Empty
        /// input gives null.
        /// </summary>
        static VariableNameSuggestion GetBestSuggestion(IEnumerable<VariableNameSuggestion> suggestions) {
            VariableNameSuggestion result = null;
            foreach(VariableNameSuggestion suggestion in suggestions) {
                if(result == null || (int)suggestion.Type > (int)result.Type)
                    result = suggestion;
            }
            return result;
        }
        /// <summary>
        /// Prefers candidates whose names clash with no declarator's initial name and no parameter
        /// of the enclosing method. If every candidate clashes, the best of all candidates is
        /// taken, and MakeUniqueName later adds a suffix.
        /// </summary>
        static VariableNameSuggestion GetBestSuggestion(List<VariableInfo> declarators, VariableInfo variableToRename, List<VariableNameSuggestion> suggestions) {
            BaseMethodDeclarationSyntax method = variableToRename.Node.GetParent<BaseMethodDeclarationSyntax>();
            VariableNameSuggestion result = GetBestSuggestion(GetUniqueSuggestions(suggestions, declarators, method));
            if(result != null)
                return result;
            return GetBestSuggestion((IEnumerable<VariableNameSuggestion>)suggestions);
        }

        /// <summary>
        /// The filter is lazy and re-projects the declarator and parameter names for each candidate
        /// it tests.
        /// </summary>
        static IEnumerable<VariableNameSuggestion> GetUniqueSuggestions(IEnumerable<VariableNameSuggestion> suggestions, List<VariableInfo> declarators, BaseMethodDeclarationSyntax parentMember) {
            return suggestions.Where(s => {
                if(declarators.Select(d => d.InitialName).Contains(s.Name))
                    return false;
                if(parentMember != null) {
                    if(parentMember.ParameterList.Parameters.Select(p => p.GetName()).Contains(s.Name))
                        return false;
                }
                return true; });
        }
        /// <summary>
        /// Recognizes the three declaration forms this rule renames; a null result tells the caller
        /// to treat the node as a possible reference instead.
        /// </summary>
        static VariableInfo GetInfoFromNode(SyntaxNode descendant) {
            VariableDeclaratorSyntax decalarator = descendant as VariableDeclaratorSyntax;
            if(decalarator != null)
                return new VariableInfo(decalarator, decalarator.Identifier);
            CatchDeclarationSyntax decl = descendant as CatchDeclarationSyntax;
            if(decl != null)
                return new VariableInfo(decl, decl.Identifier);
            ForEachStatementSyntax iterator = descendant as ForEachStatementSyntax;
            if(iterator != null)
                return new VariableInfo(iterator, iterator.Identifier);
            return null;
        }
        /// <summary>
        /// Renames the declaration at index. It gathers candidates and returns false without
        /// registering anything when there are none. Otherwise it registers the new identifier
        /// token on the declaration and an IdentifierName replacement for each grouped reference.
        /// References are looked up by the current name text only.
        /// </summary>
        bool CollectChanges(List<VariableInfo> declarators, int index, Dictionary<string, List<SyntaxNode>> references, string pdbSuggestion) {
            VariableInfo info = declarators[index];
            string name = info.Name;
            List<SyntaxNode> nodes = references.ContainsKey(name) ? references[name] : null;
            List<VariableNameSuggestion> suggestions = GetNameSuggestions(info.Node, nodes);
            AddTypeNameSuggestion(suggestions, info.Node.Parent as VariableDeclarationSyntax);
            AddPdbSuggestion(suggestions, pdbSuggestion);
            if(suggestions.Count == 0)
                return false;
            VariableNameSuggestion suggestion = GetBestSuggestion(declarators, info, suggestions);
            string newName = MakeUniqueName(suggestion.Name, 0, info, declarators);
            SyntaxToken newNameToken = newName.ToIdentifierToken(false);
            ChangeManager.RegisterTokenReplacement(info.Node, info.Identifier, newNameToken);
            // The shared entry keeps the new token for the checks made while handling the
            // following declarations.
            info.Identifier = newNameToken;
            IdentifierNameSyntax target = SyntaxFactory.IdentifierName(newNameToken);
            if(nodes != null) {
                foreach(SyntaxNode reference in nodes)
                    ChangeManager.RegisterReplacement(reference, target, true);
            }
            return true;
        }
        /// <summary>
        /// A single pass over all descendants puts declarations into declarators in document order
        /// and groups every other identifier by its text. An identifier that is the Name of a
        /// member access, such as b in a.b, is not a local reference and is skipped, while a is
        /// kept.
        /// </summary>
        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            Dictionary<string, List<SyntaxNode>> usages = new Dictionary<string, List<SyntaxNode>>();
            List<VariableInfo> declarators = new List<VariableInfo>();
            foreach(SyntaxNode descendant in node.DescendantNodes(null, false)) {
                VariableInfo info = GetInfoFromNode(descendant);
                if(info != null) {
                    declarators.Add(info);
                    continue;
                }
                IdentifierNameSyntax reference = (descendant as IdentifierNameSyntax);
                if(reference == null)
                    continue;
                MemberAccessExpressionSyntax member = reference.Parent as MemberAccessExpressionSyntax;
                if(member != null && member.Name == reference)
                    continue;
                string name = reference.Identifier.Text;
                List<SyntaxNode> nodes;
                if(usages.ContainsKey(name)) {
                    nodes = usages[name];
                } else {
                    nodes = new List<SyntaxNode>();
                    usages.Add(name, nodes);
                }
                nodes.Add(reference);
            }
            bool hasChanges = false;
            for(int i = 0; i < declarators.Count; i++) {
                string pdbSuggestion;
                // A missing key leaves pdbSuggestion null, which AddPdbSuggestion ignores.
                pdbSuggestions.TryGetValue(declarators[i].Address, out pdbSuggestion);
                // The call comes before the || operator, so every declarator is processed even
                // after an earlier one has produced a change.
                hasChanges = CollectChanges(declarators, i, usages, pdbSuggestion) || hasChanges;
            }
            return hasChanges;
        }
        /// <summary>
        /// Runs only on base method declarations (methods, constructors, operators and the like)
        /// and on accessors.
        /// </summary>
        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            return node is BaseMethodDeclarationSyntax || node is AccessorDeclarationSyntax;
        }
    }
}
