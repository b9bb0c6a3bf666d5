/*
 * Applies an added parameter to Visual Basic syntax: it inserts the new parameter into recorded
 * parameter lists and a matching argument into recorded argument lists of calls, object creations
 * and attributes. It also adds a param tag to an existing XML doc comment and turns recorded
 * AddressOf method groups into lambdas that pass the new argument. When field info is set and a
 * class holds more than one recorded method group, it declares a private read-only field holding
 * that lambda instead, assigns it in constructors and puts the field name in place of each
 * AddressOf. Nodes written without parentheses are first rebuilt with an empty list and
 * re-registered in the container, so the later visit of that list still finds its entry.
 */
#pragma warning disable IDE0044
#pragma warning disable IDE1006

using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Refactorings.AddParameter;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.Simplification;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using static Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory;

namespace DevExpress.CodeAnalysis.VisualBasic.Refactorings.AddParameter {
    /// <summary>
    /// A syntax rewriter driven entirely by the lookups in the container; each visit override falls
    /// back to the default visit when the node is not registered.
    /// </summary>
    public class VisualBasicRewriter : VisualBasicSyntaxRewriter, ISyntaxRewriter {
        /// <summary>
        /// Lookups keyed by syntax nodes; the rewriter edits its Arguments, Parameters and
        /// Declarations maps whenever it swaps in a rebuilt node.
        /// </summary>
        Container container;
        /// <summary>
        /// Passing false keeps the base rewriter out of structured trivia, so doc comments are
        /// edited by hand in VisitMethodStatement. A null binder is replaced by a fresh
        /// AnnotationBinder.
        /// </summary>
        public VisualBasicRewriter(Container container, AnnotationBinder binder = null) : base(false) {
            this.container = container;
            if(binder == null)
                binder = new AnnotationBinder();
            Binder = binder;
        }
        /// <summary>
        /// Looked up again on every access and may be null, which is why callers check it before
        /// use.
        /// </summary>
        IAddParameterLanguageHelper Helper { get { return AddParameterLanguageService.GetLanguageHelper(LanguageNames.VisualBasic); } }
        /// <summary>
        /// Tolerates a null container by passing null symbol, model and document with position 0 to
        /// the helper.
        /// </summary>
        SyntaxNode GetDefaultValue(ParamTypeContainer typeTuple) {
            return Helper.GetArgumentValue(typeTuple?.TypeSymbol, typeTuple?.SemanticModel, typeTuple?.Document, typeTuple?.Position ?? 0);
        }
        /// <summary>
        /// A creation whose only argument is AddressOf on a recorded method group, such as New
        /// EventHandler(AddressOf Foo), is replaced as a whole by whatever VisitUnaryExpression
        /// returns for that AddressOf: the lambda or the field name.
        /// </summary>
        public override SyntaxNode VisitObjectCreationExpression(ObjectCreationExpressionSyntax node) {
            // Rebuilt first so a creation written without parentheses can still receive the new
            // argument.
            node = RecreateNodeForArgumentIfNeeded(node) as ObjectCreationExpressionSyntax;
            var list = node.ArgumentList;
            if(list != null && list.Arguments.Count == 1) {
                var arg = node.ArgumentList.Arguments[0] as SimpleArgumentSyntax;
                if(arg != null && arg.Expression is UnaryExpressionSyntax unary && unary.Kind() == SyntaxKind.AddressOfExpression)
                    if(container.ContainsMethodGroup(unary.Operand))
                        return Visit(unary);
            }
            return base.VisitObjectCreationExpression(node);
        }
        public override SyntaxNode VisitInvocationExpression(InvocationExpressionSyntax node) {
            node = RecreateNodeForArgumentIfNeeded(node) as InvocationExpressionSyntax;
            return base.VisitInvocationExpression(node);
        }
        /// <summary>
        /// Gives a recorded node that has no argument list an empty "()" and moves its ParamInfo
        /// onto the new list, so VisitArgumentList, reached through the base visit, inserts the
        /// argument there. Dynamic lets one body serve invocations, object creations and
        /// attributes. Trailing trivia is dropped so the parentheses sit right after the name, and
        /// the formatter annotation restores layout. Any exception, such as a runtime binding
        /// failure, is swallowed and the node is returned unchanged.
        /// </summary>
        SyntaxNode RecreateNodeForArgumentIfNeeded(SyntaxNode node) {
            try {
                if(container.ContainsArgument(node) && ((dynamic)node).ArgumentList == null) {
                    var newNode = ((dynamic)node.WithoutTrailingTrivia())?.WithArgumentList(ArgumentList()) as SyntaxNode;
                    newNode = newNode.WithAdditionalAnnotations(Formatter.Annotation);
                    var paramInfo = container.Arguments[node];
                    container.Arguments.Remove(node);
                    container.AddArgument(((dynamic)newNode).ArgumentList, paramInfo);
                    return newNode;
                }
            }
            catch { }
            return node;
        }
        public override SyntaxNode VisitAttribute(AttributeSyntax node) {
            node = RecreateNodeForArgumentIfNeeded(node) as AttributeSyntax;
            return base.VisitAttribute(node);
        }
        /// <summary>
        /// Skips to the default visit when the list is unregistered, has null info, no helper is
        /// available, or there is neither a reusable original argument nor a type to build a
        /// default value from.
        /// </summary>
        public override SyntaxNode VisitArgumentList(ArgumentListSyntax list) {
            if(!container.ContainsArgument(list))
                return base.VisitArgumentList(list);
            var info = container.Arguments[list];
            if(info == null)
                return base.VisitArgumentList(list);
            var languageService = Helper;
            if(languageService == null)
                return base.VisitArgumentList(list);
            if(!(info.OriginalArgument is SimpleArgumentSyntax) && info.TypeContainer == null)
                return base.VisitArgumentList(list);
            // The position is worked out on the original list before the children are visited; the
            // nested visit rewrites the arguments but does not change how many this list holds.
            var pos = info.OrderNumber;
            var newArgument = CreateNewArgument(info, list, languageService, ref pos);
            list = (ArgumentListSyntax)base.VisitArgumentList(list);
            SeparatedSyntaxList<ArgumentSyntax> arguments = list.Arguments.Insert(pos, newArgument.WithAdditionalAnnotations(Formatter.Annotation) as ArgumentSyntax);
            return list.WithArguments(arguments);
        }
        /// <summary>
        /// Reuses the argument carried by ParamInfo when there is one, marking it for the initial
        /// span and marker. Otherwise it builds a default-value argument and may move pos through
        /// the ref parameter, which callers then use as the insertion index.
        /// </summary>
        SimpleArgumentSyntax CreateNewArgument(ParamInfo info, ArgumentListSyntax list, IAddParameterLanguageHelper languageService, ref int pos) {
            SimpleArgumentSyntax newArgument = info.OriginalArgument as SimpleArgumentSyntax;
            if(newArgument == null) {
                bool namedArgsUsed = false;
                var arguments = list.Arguments;
                // A position past the end is clamped to append; with two arguments and position 5,
                // pos becomes 2.
                if(arguments.Count <= pos - 1)
                    pos = arguments.Count;
                // Walks back over a trailing run of named arguments and moves pos to its start,
                // because a positional argument cannot follow named ones. For (1, b:=2, c:=3) at
                // position 3, pos goes from 3 to 2 to 1, then stops at the positional 1, and the
                // new argument is named.
                if(pos > 0) {
                    for(int i = pos - 1; i >= 0; i--) {
                        if(!languageService.IsNamedArgument(arguments[i]))
                            break;
                        namedArgsUsed = true;
                        pos = i;
                    }
                }
                newArgument = SimpleArgument(GetDefaultValue(info.TypeContainer) as ExpressionSyntax);
                if(namedArgsUsed)
                    newArgument = newArgument.WithNameColonEquals(NameColonEquals((IdentifierNameSyntax)IdentifierName(info.ParamName(LanguageNames.VisualBasic))));
                // When enabled, every generated argument gets the same "ArgumentGroup" navigation
                // link, plus a selection-for-init annotation.
                if(NeedAddLinks)
                    newArgument = newArgument.WithAdditionalAnnotations(new SyntaxAnnotation[] { LinksAnnotation.CreateNavLinkAnnotation("ArgumentGroup", false), SelectionAnnotations.SelectionForInitAnnotation });
            }
            else
                newArgument = newArgument.WithAdditionalAnnotations(new SyntaxAnnotation[] {
                    SelectionAnnotations.InitSpanAnnotation,
                    MarkersAnnotation.MarkerAnnotation
                });
            // Applies to both reused and generated arguments: it adds a selection and a binder
            // field annotation built from the activator and deactivator callbacks.
            if(info.argumentActivator != null)
                newArgument = newArgument.WithAdditionalAnnotations(new SyntaxAnnotation[] { SelectionAnnotations.SelectionAnnotation, Binder.CreateFieldAnnotation(info.argumentActivator, info.argumentDeactivator, AddParameterHelper.STR_ArgumentMessage, null, null) });
            return newArgument;
        }
        /// <summary>
        /// True only for the type block that directly or indirectly encloses the recorded old
        /// constructor; null inputs give false.
        /// </summary>
        public bool IsDefaultConstructorType(TypeBlockSyntax node) {
            if(node != null)
                return node == container?.DefaultConstructor?.OldConstructor?.GetParent<TypeBlockSyntax>();
            return false; 
        }
        /// <summary>
        /// True when field info is set and more than one recorded method group lies in this type; a
        /// single one is inlined as a lambda instead. A null MethodGroups makes the lifted
        /// comparison false.
        /// </summary>
        bool NeedsFieldForMethodGroup(TypeBlockSyntax node) {
            if(node != null) {
                if(container?.FieldInfo != null)
                    return container.MethodGroups?.Count(kvp => kvp.Key.GetParent<TypeBlockSyntax>() == node) > 1;
            }
            return false;
        }
        /// <summary>
        /// Checks every recorded method group, not only those in one type, and reports Shared when
        /// any of them sits in a Shared method, property block, property statement or field. The
        /// nearest enclosing method is tested first, then the property kinds, then a field.
        /// </summary>
        bool IsMethodGroupFieldShared() {
            return container.MethodGroups.Any(kvp =>
            {
                var method = kvp.Key.GetParent<MethodBlockBaseSyntax>();
                if(method != null)
                    return method.BlockStatement.Modifiers.Any(m => m.Kind() == SyntaxKind.SharedKeyword);
                var prop = kvp.Key.GetParent<PropertyBlockSyntax>();
                if(prop != null)
                    return prop.PropertyStatement.Modifiers.Any(m => m.Kind() == SyntaxKind.SharedKeyword);
                var propSt = kvp.Key.GetParent<PropertyStatementSyntax>();
                if(propSt != null)
                    return propSt.Modifiers.Any(m => m.Kind() == SyntaxKind.SharedKeyword);
                var field = kvp.Key.GetParent<FieldDeclarationSyntax>();
                if(field != null)
                    return field.Modifiers.Any(m => m.Kind() == SyntaxKind.SharedKeyword);
                return false;
            });
        }
        /// <summary>
        /// Children are visited first, so existing constructors already carry the field assignment
        /// from VisitConstructorBlock. The original node is kept for its member indexes and its
        /// identity checks, and the rewritten one is edited.
        /// </summary>
        public override SyntaxNode VisitClassBlock(ClassBlockSyntax node) {
            var result = base.VisitClassBlock(node);
            var defaultCtor = IsDefaultConstructorType(node);
            var needField = NeedsFieldForMethodGroup(node);
            if((!defaultCtor && !needField) || !(result is ClassBlockSyntax))
                return result;
            var originalNode = node;
            node = result as ClassBlockSyntax;
            // Adds a parameterless constructor, built from the old Sub New statement with an empty
            // parameter list, whose body is Me.New(defaultValue) and so chains to the constructor
            // that takes the new parameter.
            if(defaultCtor) {
                var th = MeExpression();
                var simpleMemberExpr = SimpleMemberAccessExpression(th, IdentifierName("New"));
                var arg1 = SimpleArgument(GetDefaultValue(container.DefaultConstructor.ParamInfo.TypeContainer) as ExpressionSyntax);
                var args = ArgumentList(SeparatedList<ArgumentSyntax>(new ArgumentSyntax[] { arg1 }));
                var statement = ExpressionStatement(InvocationExpression(simpleMemberExpr, args));
                var oldCtor = container.DefaultConstructor.OldConstructor as SubNewStatementSyntax;
                var ctorBlock = container.DefaultConstructor?.OldConstructor?.GetParent<ConstructorBlockSyntax>();
                var ctor = ConstructorBlock(oldCtor.WithParameterList(ParameterList())).AddStatements(statement).WithTrailingTrivia(EndOfLineTrivia());
                if(needField) {
                    var method = CreateLambda(Helper, container.FieldInfo.ParamInfo, IdentifierName((container.OriginalMethod).Name));
                    var leftOp = IdentifierName(container.GetFieldName());
                    var assignment = AssignmentStatement(SyntaxKind.SimpleAssignmentStatement, leftOp, Token(SyntaxKind.EqualsToken), method).WithAdditionalAnnotations(Formatter.Annotation);
                    // The chaining constructor also assigns the field when one is needed.
                    ctor = ctor.AddStatements(assignment);
                }
                // The rebuilt constructor goes where the old constructor block is found among the
                // class members, or first if it is not found there.
                var index = originalNode.Members.IndexOf(ctorBlock);
                if(index < 0)
                    index = 0;
                // The index comes from the original members but is applied to the rewritten list,
                // which still has the same members in the same order at this point.
                node = node.WithMembers(node.Members.Insert(index, ctor)).WithAdditionalAnnotations(Formatter.Annotation);
            }
            // The field is Private ReadOnly, plus Shared when any method group lives in a Shared
            // member.
            if(needField) {
                var isShared = IsMethodGroupFieldShared();
                var modifiers = isShared ? TokenList(Token(SyntaxKind.PrivateKeyword), Token(SyntaxKind.SharedKeyword), Token(SyntaxKind.ReadOnlyKeyword)) : TokenList(Token(SyntaxKind.PrivateKeyword), Token(SyntaxKind.ReadOnlyKeyword));
                // The type name arrives with angle brackets and is turned into VB generic syntax,
                // so "Func<Integer>" becomes "Func(Of Integer)"; simplifier and import annotations
                // then shorten the name and add the import.
                var typeSyntax = ParseTypeName(container.GetFieldType().Replace("<", "(Of ").Replace(">", ")"));
                var fieldDecl = FieldDeclaration(default(SyntaxList<AttributeListSyntax>), modifiers, SingletonSeparatedList<VariableDeclaratorSyntax>(VariableDeclarator(SingletonSeparatedList<ModifiedIdentifierSyntax>(ModifiedIdentifier(container.GetFieldName())), SimpleAsClause(typeSyntax.WithAdditionalAnnotations(Simplifier.Annotation, AddUsingOrImportAnnotations.Annotation)), null))).WithTrailingTrivia(EndOfLineTrivia());
                // The field goes just before the first existing field declaration, or first among
                // the members when the class has none.
                var index = Microsoft.CodeAnalysis.VisualBasicExtensions.IndexOf(node.Members, SyntaxKind.FieldDeclaration);
                if(index < 0)
                    index = 0;
                node = node.WithMembers(node.Members.Insert(index, fieldDecl)).WithAdditionalAnnotations(Formatter.Annotation);
                // With no constructor able to assign it, a public parameterless one is added so the
                // read-only field still gets assigned.
                if(!node.Members.OfType<ConstructorBlockSyntax>().Any(c => isShared || !c.SubNewStatement.Modifiers.Any(m => m.Kind() == SyntaxKind.SharedKeyword))) {
                    var leftOp = IdentifierName(container.GetFieldName());
                    var method = CreateLambda(Helper, container.FieldInfo.ParamInfo, IdentifierName((container.OriginalMethod).Name));
                    var assignment = AssignmentStatement(SyntaxKind.SimpleAssignmentStatement, leftOp, Token(SyntaxKind.EqualsToken), method).WithAdditionalAnnotations(Formatter.Annotation);
                    // The added constructor is appended after all other members.
                    var ctor = ConstructorBlock(SubNewStatement(default(SyntaxList<AttributeListSyntax>), TokenList(Token(SyntaxKind.PublicKeyword)), ParameterList()), SingletonList<StatementSyntax>(assignment)).WithAdditionalAnnotations(Formatter.Annotation);
                    node = node.AddMembers(ctor);
                }
            }
            return node;
        }
        public SyntaxTrivia EndOfLineTrivia() {
            return EndOfLine(Environment.NewLine);
        }
        /// <summary>
        /// Upper-cases the first character, so "integer" becomes "Integer"; null or empty input is
        /// returned as it is.
        /// </summary>
        static string GetParamType(string type) {
            if(string.IsNullOrEmpty(type))
                return type;
            return char.ToUpperInvariant(type[0]).ToString() + type.Substring(1);
        }
        /// <summary>
        /// Both Ref and Out become ByRef because VB has no separate out modifier; every other kind
        /// gives no token.
        /// </summary>
        SyntaxToken? GetRefOutToken(RefKind refKind) {
            if(refKind == RefKind.Out)
                return Token(SyntaxKind.ByRefKeyword);
            else if(refKind == RefKind.Ref)
                return Token(SyntaxKind.ByRefKeyword);
            return null;
        }
        /// <summary>
        /// For a registered list, builds "name As Type" with ByRef when needed, or reuses the
        /// original parameter, and inserts it at OrderNumber. The base visit is not run for such
        /// lists, so their existing parameters are not rewritten.
        /// </summary>
        public override SyntaxNode VisitParameterList(ParameterListSyntax list) {
            if(!container.ContainsParameter(list))
                return base.VisitParameterList(list);
            var info = container.Parameters[list];
            var oldNode = info.OriginalParameter as ParameterSyntax;
            SyntaxToken? refOutToken = GetRefOutToken(info.RefKind);
            if(oldNode == null) {
                // The type is annotated for simplification, formatting, import addition and code
                // style application.
                var generatedNode = ParseTypeName(GetParamType(info.ParamTypeName(LanguageNames.VisualBasic))).WithAdditionalAnnotations(Simplifier.Annotation, Formatter.Annotation, AddUsingOrImportAnnotations.Annotation, Annotations.CodeStyle.ApplyCodeStyleAnnotation.Annotation);
                var parameterIdentifier = Identifier(info.ParamName(LanguageNames.VisualBasic));
                // When enabled, every generated parameter name shares the "ParamGroup" navigation
                // link.
                if(NeedAddLinks)
                    parameterIdentifier = parameterIdentifier.WithAdditionalAnnotations(new SyntaxAnnotation[] { LinksAnnotation.CreateNavLinkAnnotation("ParamGroup", false), SelectionAnnotations.SelectionForInitAnnotation });
                oldNode = Parameter(ModifiedIdentifier(parameterIdentifier)).WithAsClause(SimpleAsClause(generatedNode));
                if(refOutToken != null)
                    oldNode = oldNode.AddModifiers(refOutToken.Value);
            }
            else
                oldNode = oldNode.WithAdditionalAnnotations(new SyntaxAnnotation[] {
                    SelectionAnnotations.InitSpanAnnotation,
                    MarkersAnnotation.MarkerAnnotation
                }
);
            // Turns the type and the name into two input fields, step one and step two, each
            // checked by the info's Validate callback; the name field also gets the
            // ParamNameActivator.
            if(info.AddTextField) {
                var typeAnnotation = oldNode.AsClause.Type.WithAdditionalAnnotations(new SyntaxAnnotation[] {
                        SelectionAnnotations.SelectionAnnotation,
                        Binder.CreateFieldAnnotation(null, null, AddParameterHelper.STR_Step1Message, null, info.Validate)
                });
                var newId = oldNode.Identifier.WithAdditionalAnnotations(new[] {
                        Binder.CreateFieldAnnotation(null, null, AddParameterHelper.STR_Step2Message, info.ParamNameActivator, info.Validate)
                });
                oldNode = oldNode.WithIdentifier(newId).WithAsClause(oldNode.AsClause.WithType(typeAnnotation));
            }
            oldNode = oldNode.WithAdditionalAnnotations(Formatter.Annotation);
            var arguments = list.Parameters.Insert(info.OrderNumber, oldNode);
            return list.WithParameters(arguments).WithAdditionalAnnotations(Formatter.Annotation);
        }
        /// <summary>
        /// Parameter-side counterpart of RecreateNodeForArgumentIfNeeded for Sub New and method
        /// statements without parentheses. It also moves any Declarations entry to the new node, so
        /// VisitMethodStatement still finds it for the doc update. Failures are swallowed and the
        /// node is returned unchanged.
        /// </summary>
        T RecreateNodeForParameterIfNeeded<T>(T node) where T : MethodBaseSyntax {
            try {
                if(container.ContainsParameter(node) && node.ParameterList == null) {
                    var newNode = ((dynamic)node.WithoutTrailingTrivia())?.WithParameterList(ParameterList()) as T;
                    newNode = newNode.WithAdditionalAnnotations(Formatter.Annotation);
                    var paramInfo = container.Parameters[node];
                    container.Parameters.Remove(node);
                    container.AddParameter(newNode.ParameterList, paramInfo);
                    if(container.ContainsDeclaration(node)) { 
                        var declInfo = container.Declarations[node];
                        container.Declarations.Remove(node);
                        container.AddDeclaration(newNode, declInfo);
                    }
                    return newNode;
                }
            }
            catch { }
            return node;
        }
        /// <summary>
        /// Prepends the field assignment to each constructor of a type that needs the field. A
        /// Shared constructor is skipped unless the field is Shared, and the type is taken from the
        /// original node because the rewritten one is detached.
        /// </summary>
        public override SyntaxNode VisitConstructorBlock(ConstructorBlockSyntax node) {
            var newNode = base.VisitConstructorBlock(node);
            var result = newNode as ConstructorBlockSyntax;
            if(result == null)
                return newNode;
            if(NeedsFieldForMethodGroup(node.GetParent<TypeBlockSyntax>()) && (IsMethodGroupFieldShared() || !node.SubNewStatement.Modifiers.Any(m => m.Kind() == SyntaxKind.SharedKeyword))) {
                var method = CreateLambda(Helper, container.FieldInfo.ParamInfo, IdentifierName((container.OriginalMethod).Name));
                var leftOp = IdentifierName(container.GetFieldName());
                var assignment = AssignmentStatement(SyntaxKind.SimpleAssignmentStatement, leftOp, Token(SyntaxKind.EqualsToken), method).WithAdditionalAnnotations(Formatter.Annotation);
                var statements = result.Statements.Insert(0, assignment);
                result = result.WithStatements(statements);
            }
            return result;
        }
        public override SyntaxNode VisitSubNewStatement(SubNewStatementSyntax node) {
            node = RecreateNodeForParameterIfNeeded(node) as SubNewStatementSyntax;
            return base.VisitSubNewStatement(node);
        }
        /// <summary>
        /// After the normal rewrite, a registered declaration with an XML doc comment gets an empty
        /// param element for the parameter now at OrderNumber, named from the rewritten parameter
        /// list.
        /// </summary>
        public override SyntaxNode VisitMethodStatement(MethodStatementSyntax node) {
            node = RecreateNodeForParameterIfNeeded(node) as MethodStatementSyntax;
            var result = base.VisitMethodStatement(node) as MethodStatementSyntax;
            if(!container.ContainsDeclaration(node))
                return result;
            var declInfo = container.Declarations[node];
            // The doc comment lives in the leading trivia of the statement's first token, whether
            // that is an attribute, modifier or keyword; only the first doc comment trivia found
            // is edited.
            var defNextToken = result.GetFirstToken();
            var refCmtTrivia = defNextToken.LeadingTrivia.Where(t => t.Kind() == SyntaxKind.DocumentationCommentTrivia).FirstOrDefault();
            if(refCmtTrivia == default(SyntaxTrivia))
                return result;
            var xmlDoc = refCmtTrivia.GetStructure() as DocumentationCommentTriviaSyntax;
            if(xmlDoc == null)
                return result;
            var paramName = Helper.GetName(result.ParameterList.Parameters[declInfo.OrderNumber]);
            var paramKeyword = XmlNameToken("param", SyntaxKind.XmlNameToken);
            var paramName1 = XmlName(null, paramKeyword);
            var nt = XmlNameToken("name", SyntaxKind.XmlNameToken);
            // Builds the element <param name="x"></param> with separate start and end tags and no
            // content.
            var n = XmlNameAttribute(XmlName(null, nt), Token(SyntaxKind.DoubleQuoteToken), IdentifierName(paramName), Token(SyntaxKind.DoubleQuoteToken));
            var attributes = SyntaxFactory.List<XmlNodeSyntax>(new[] { n });
            var xmlTeg = XmlElementStartTag(paramName1.WithTrailingTrivia(Whitespace(" ")), attributes);
            XmlElementEndTagSyntax xmlEndTeg = XmlElementEndTag(paramName1);
            var xml = XmlElement(xmlTeg, xmlEndTeg).WithAdditionalAnnotations(Formatter.Annotation);
            // Collects the existing param elements in document order by their local tag name.
            IEnumerable<XmlElementSyntax> paramsXml = xmlDoc.Content.OfType<XmlElementSyntax>().Where(element => element.Kind() == SyntaxKind.XmlElement && (element?.StartTag?.Name as XmlNameSyntax)?.LocalName.ToString() == "param");
            var paramsList = paramsXml?.ToList();
            int ind = 0;
            bool beforeFirst = false;
            // With no param tags, the new tag goes before the last content node. Otherwise it goes
            // right after the param just before OrderNumber, clamped to the last one, or before the
            // first one at OrderNumber 0. With three tags and OrderNumber 5, it follows the third.
            if(paramsList == null || paramsList.Count == 0) {
                ind = xmlDoc.Content.Count - 1;
            }
            else {
                // Tags are matched by count, not by name: orderNumber points at the tag of the
                // parameter that precedes the new one.
                var orderNumber = declInfo.OrderNumber - 1;
                var maxIndex = paramsList.Count - 1;
                if(maxIndex < orderNumber)
                    orderNumber = maxIndex;
                beforeFirst = orderNumber < 0;
                var paramCmt = paramsList[beforeFirst ? 0 : orderNumber];
                ind = xmlDoc.Content.IndexOf(paramCmt);
                if(!beforeFirst)
                    ind = ind + 1;
            }
            var content = xmlDoc.Content.Insert(ind, xml);
            // One line break followed by a text token that carries the "'''" exterior and a single
            // space, making one new doc comment line.
            var txtToken = XmlText(TokenList(DocumentationCommentLineBreakToken(TriviaList(), Environment.NewLine, Environment.NewLine, TriviaList()),
                                             XmlTextLiteralToken(TriviaList(DocumentationCommentExteriorTrivia("'''")),
                                                                " ",
                                                                " ",
                                                                TriviaList())
                                             ));
            // The line break and "'''" prefix are inserted at the same index, so they end up just
            // before the new param element and start a fresh doc line; before the first tag they
            // go after the new element so that tag starts its own line.
            content = content.Insert(beforeFirst ? ind + 1 : ind, txtToken);
            var xmlParamTrivia = DocumentationCommentTrivia(content);
            var trivia = Trivia(xmlParamTrivia.WithAdditionalAnnotations(Formatter.Annotation));
            var newTrivia = trivia.WithAdditionalAnnotations(Formatter.Annotation);
            // The edited trivia replaces the old one inside the same token's leading trivia, and
            // that token is then swapped into the rewritten statement.
            var newDefNextToken = defNextToken.WithLeadingTrivia(defNextToken.LeadingTrivia.Replace(refCmtTrivia, newTrivia)).WithAdditionalAnnotations(Formatter.Annotation);
            result = result.ReplaceToken(defNextToken, newDefNextToken);
            return result.WithAdditionalAnnotations(Formatter.Annotation);
        }
        /// <summary>
        /// Only AddressOf on a recorded method group is changed. Without a field, a simple
        /// identifier operand is wrapped in a lambda, so AddressOf Foo becomes Sub(a) Foo(a,
        /// newArg); other operand shapes are left to the default visit. With a field, the whole
        /// AddressOf expression becomes the field name.
        /// </summary>
        public override SyntaxNode VisitUnaryExpression(UnaryExpressionSyntax node) {
            if(node.Kind() != SyntaxKind.AddressOfExpression)    // VB.Net delegate "AddressOf"
                return base.VisitUnaryExpression(node);
            if(!container.ContainsMethodGroup(node.Operand))
                return base.VisitUnaryExpression(node);
            var languageService = Helper;
            if(languageService == null)
                return base.VisitUnaryExpression(node);
            if(!NeedsFieldForMethodGroup(node.GetParent<TypeBlockSyntax>())) {
                var operand = node.Operand as IdentifierNameSyntax;
                if(operand == null)
                    return base.VisitUnaryExpression(node);
                var info = container.MethodGroups[operand];
                var newIdentifier = (IdentifierNameSyntax)base.VisitIdentifierName(operand).WithoutTrivia();
                var lambda = CreateLambda(languageService, info, newIdentifier);
                return lambda;
            }
            else
                return IdentifierName(container.GetFieldName());
        }
        /// <summary>
        /// Forwards the original method's parameters by name and inserts the new argument using the
        /// same position and named-argument rules as call sites. A void method gives a Sub lambda
        /// and any other a Function lambda, both without As clauses. Null is returned when the
        /// helper or original method is missing.
        /// </summary>
        SingleLineLambdaExpressionSyntax CreateLambda(IAddParameterLanguageHelper languageService, ParamInfo info, IdentifierNameSyntax newIdentifier) {
            if(languageService == null || container.OriginalMethod == null)
                return null;
            var pos = info.OrderNumber;
            var argumentList = ArgumentList(CreateArguments(container.OriginalMethod.Parameters));
            var newArgument = CreateNewArgument(info, argumentList, languageService, ref pos);
            var arguments = argumentList.Arguments.Insert(pos, newArgument.WithAdditionalAnnotations(Formatter.Annotation));
            argumentList = argumentList.WithArguments(arguments);
            var parameters = CreateParameters(container.OriginalMethod.Parameters);
            var invocation = InvocationExpression(newIdentifier, argumentList);
            if(container.OriginalMethod.ReturnsVoid)
                return SingleLineSubLambdaExpression(SubLambdaHeader(default(SyntaxList<AttributeListSyntax>), default(SyntaxTokenList), ParameterList(parameters), (SimpleAsClauseSyntax)null), invocation);
            return SingleLineFunctionLambdaExpression(FunctionLambdaHeader(default(SyntaxList<AttributeListSyntax>), default(SyntaxTokenList), ParameterList(parameters), (SimpleAsClauseSyntax)null), invocation);
        }
        /// <summary>
        /// Parameters carry names only, with no types or ByRef, so the lambda's parameter types are
        /// left to inference; no parameters give an empty list.
        /// </summary>
        SeparatedSyntaxList<ParameterSyntax> CreateParameters(ImmutableArray<IParameterSymbol> parameters) {
            if(parameters.Length == 0)
                return default(SeparatedSyntaxList<ParameterSyntax>);
            if(parameters.Length == 1)
                return SingletonSeparatedList(Parameter(ModifiedIdentifier(parameters[0].Name)));
            var result = SeparatedList<ParameterSyntax>();
            foreach(var parameter in parameters)
                result = result.Add(Parameter(ModifiedIdentifier(parameter.Name)));
            return result;
        }
        /// <summary>
        /// Each parameter becomes a positional argument of the same name, in declaration order.
        /// </summary>
        SeparatedSyntaxList<ArgumentSyntax> CreateArguments(ImmutableArray<IParameterSymbol> parameters) {
            if(parameters.Length == 0)
                return default(SeparatedSyntaxList<ArgumentSyntax>);
            if(parameters.Length == 1)
                return SingletonSeparatedList<ArgumentSyntax>(SimpleArgument(IdentifierName(parameters[0].Name)));
            var result = SeparatedList<ArgumentSyntax>();
            foreach(var parameter in parameters)
                result = result.Add(SimpleArgument(IdentifierName(parameter.Name)));
            return result;
        }
        /// <summary>
        /// Creates the field annotations that drive the interactive input steps; set in the
        /// constructor, or replaced later through the setter.
        /// </summary>
        public AnnotationBinder Binder { get; set; }
        /// <summary>
        /// Off by default; when set, generated parameters and arguments get navigation link
        /// annotations that group them.
        /// </summary>
        public bool NeedAddLinks { get; set; } = false;
    }
}
