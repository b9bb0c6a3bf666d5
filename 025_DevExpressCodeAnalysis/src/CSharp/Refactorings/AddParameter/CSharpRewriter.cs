/*
 * Rewrites a C# syntax tree so that one method gets a new parameter and every call, attribute use
 * and method-group reference to it gets a matching argument. The shared container maps nodes of
 * the original tree to ParamInfo entries giving what to insert and at which index, and each Visit
 * override checks that map before changing a node. A method group becomes a lambda that forwards
 * the original parameters plus the new argument. When a class holds more than one such reference,
 * a delegate field holding that lambda is declared, assigned in constructors, and used in place of
 * each reference. Inserted nodes carry formatter, simplifier, selection and link annotations that
 * later passes act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Refactorings.AddParameter;
using DevExpress.CodeAnalysis.TextFields;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Simplification;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using DevExpress.CodeAnalysis.Refactorings.CodeFixes;
using DevExpress.CodeAnalysis.Annotations;
using DevExpress.CodeAnalysis.Listener;
using DevExpress.CodeAnalysis.Annotations.CodeStyle;

namespace DevExpress.CodeAnalysis.CSharp.Refactorings.AddParameter {
    public class CSharpRewriter : CSharpSyntaxRewriter, ISyntaxRewriter {
        /// <summary>
        /// Map from original syntax nodes to ParamInfo. Lookups use node identity, so visits must
        /// receive nodes of the original tree or keys re-registered by
        /// RecreateNodeForArgumentIfNeeded.
        /// </summary>
        Container container;
        /// <summary>
        /// Without a binder a new AnnotationBinder is created, so Binder is not null after
        /// construction unless it is set to null later.
        /// </summary>
        public CSharpRewriter(Container container, AnnotationBinder binder = null) {
            this.container = container;
            if (binder == null)
                binder = new AnnotationBinder();
            Binder = binder;
        }
        /// <summary>
        /// Asks the C# language helper for a default argument expression for the new parameter's
        /// type. With no TypeContainer, the type, model and document are null and the position is
        /// 0.
        /// </summary>
        SyntaxNode GetDefaultValue(ParamInfo pi) {
            return Helper.GetArgumentValue(pi?.TypeContainer?.TypeSymbol, pi?.TypeContainer?.SemanticModel, pi?.TypeContainer?.Document, pi.TypeContainer == null ? 0 : pi.TypeContainer.Position);
        }
        /// <summary>
        /// Looked up again on every access; callers copy it to a local and return the node
        /// unchanged when it is null.
        /// </summary>
        IAddParameterLanguageHelper Helper { get { return AddParameterLanguageService.GetLanguageHelper("C#"); } }
        /// <summary>
        /// Inserts the new argument into an attribute's argument list that the container maps. The
        /// existing arguments are not visited further, unlike in VisitArgumentList.
        /// </summary>
        public override SyntaxNode VisitAttributeArgumentList(AttributeArgumentListSyntax list) {
            if (container.ContainsArgument(list)) {
                ParamInfo info = container.Arguments[list];
                if (info == null)
                    return base.VisitAttributeArgumentList(list);
                AttributeArgumentSyntax argument = info.OriginalArgument as AttributeArgumentSyntax;
                // OrderNumber is the parameter index of the new argument; it may be clamped to the
                // list length and moved in front of named arguments below.
                int pos = info.OrderNumber;
                IAddParameterLanguageHelper languageService = Helper;
                if (languageService == null)
                    return base.VisitAttributeArgumentList(list);
                // A recorded original argument is reused and marked as the init span. Otherwise a
                // default-value argument is built.
                if (argument == null) {
                    bool hasNamedArguments = false;
                    SeparatedSyntaxList<AttributeArgumentSyntax> arguments = list.Arguments;
                    // An index beyond the end becomes an append. For example, with 2 arguments and
                    // OrderNumber 5, the check 2 <= 4 holds and pos becomes 2.
                    if (arguments.Count <= pos - 1)
                        pos = arguments.Count;
                    // A positional argument placed after named ones could bind wrongly, so the
                    // insertion point moves in front of the trailing run of named arguments and
                    // the new argument is named too. For (a, b: 1, c: 2) with pos 3, indexes 2 and
                    // 1 are named, index 0 is not, so pos ends at 1.
                    if (pos > 0) {
                        for (int i = pos - 1; i >= 0; i--) {
                            if (!languageService.IsNamedArgument(arguments[i]))
                                break;
                            hasNamedArguments = true;
                            pos = i;
                        }
                    }
                    // Without a type container no default value can be built, so the list is left
                    // as it is.
                    if (info.TypeContainer == null)
                        return base.VisitAttributeArgumentList(list);
                    argument = SyntaxFactory.AttributeArgument(GetDefaultValue(info) as ExpressionSyntax);
                    if (hasNamedArguments)
                        argument = argument.WithNameColon(SyntaxFactory.NameColon(info.ParamName("C#")));
                    // Puts every argument inserted this way into the "ArgumentGroup" link group
                    // and marks it for initial selection.
                    if (NeedAddLinks)
                        argument = argument.WithAdditionalAnnotations(LinksAnnotation.CreateNavLinkAnnotation("ArgumentGroup", true), SelectionAnnotations.SelectionForInitAnnotation);
                } else
                    argument = argument.WithAdditionalAnnotations(SelectionAnnotations.InitSpanAnnotation, MarkersAnnotation.MarkerAnnotation);
                // A ref or out argument's expression is tagged with the local variable annotation.
                if (argument != null && info.RefKind != RefKind.None)
                    argument = argument.WithExpression(argument.Expression.WithAdditionalAnnotations(LocalVariableAnnotation.Annotation));
                // Binds an editable field to the argument, using the activator and deactivator
                // callbacks and the argument prompt text.
                if(info.argumentActivator != null)
                    argument = argument.WithAdditionalAnnotations(SelectionAnnotations.SelectionAnnotation, Binder.CreateFieldAnnotation(info.argumentActivator, info.argumentDeactivator, AddParameterHelper.STR_ArgumentMessage));
                // The formatter annotation lets the formatting pass fix the spacing and commas
                // around the inserted argument.
                SeparatedSyntaxList<AttributeArgumentSyntax> arguments2 = list.Arguments.Insert(pos, argument.WithAdditionalAnnotations(Formatter.Annotation));
                return list.WithArguments(arguments2);
            }
            return base.VisitAttributeArgumentList(list); 
        }
        /// <summary>
        /// The attribute is first given an argument list when it has none, so the base visit
        /// reaches a list the container knows.
        /// </summary>
        public override SyntaxNode VisitAttribute(AttributeSyntax node) {
            node = RecreateNodeForArgumentIfNeeded(node);
            return base.VisitAttribute(node);
        }
        /// <summary>
        /// An attribute written without parentheses has a null ArgumentList. It gets an empty one,
        /// and the container entry moves from the attribute to that list. Any exception leaves the
        /// attribute unchanged.
        /// </summary>
        AttributeSyntax RecreateNodeForArgumentIfNeeded(AttributeSyntax node) {
            try {
                if(container.ContainsArgument(node) && node.ArgumentList == null) {
                    AttributeSyntax newAttribute = node.WithoutTrailingTrivia().WithArgumentList(SyntaxFactory.AttributeArgumentList());
                    newAttribute = newAttribute.WithAdditionalAnnotations(Formatter.Annotation);
                    ParamInfo info = container.Arguments[node];
                    // The old key is removed before the new list is registered, so the entry
                    // exists under one key at a time.
                    container.Arguments.Remove(node);
                    container.AddArgument(newAttribute.ArgumentList, info);
                    return newAttribute;
                }
            } catch {
            }
            return node;
        }
        /// <summary>
        /// Nested arguments are visited first, so an inner call that also needs the argument is
        /// rewritten. The new argument is then inserted into the visited list. pos is computed on
        /// the original list, which has the same count.
        /// </summary>
        public override SyntaxNode VisitArgumentList(ArgumentListSyntax list) {
            if (container.ContainsArgument(list)) {
                ParamInfo info = container.Arguments[list];
                if (info == null)
                    return base.VisitArgumentList(list);
                IAddParameterLanguageHelper languageService = Helper;
                if (languageService == null)
                    return base.VisitArgumentList(list);
                // Nothing can be inserted when there is neither an original argument to reuse nor
                // a type container to build a default from.
                if (!(info.OriginalArgument is ArgumentSyntax) && info.TypeContainer == null)
                    return base.VisitArgumentList(list);
                int pos = info.OrderNumber;
                // pos is passed by ref because CreateNewArgument may clamp it or move it in front
                // of named arguments.
                ArgumentSyntax argument = CreateNewArgument(info, list, languageService, ref pos);
                ArgumentListSyntax visited = (ArgumentListSyntax)base.VisitArgumentList(list);
                SeparatedSyntaxList<ArgumentSyntax> arguments = ((BaseArgumentListSyntax)visited).Arguments.Insert(pos, argument.WithAdditionalAnnotations(Formatter.Annotation));
                return visited.WithArguments(arguments);
            }
            return base.VisitArgumentList(list);
        }
        /// <summary>
        /// Builds the argument to insert, shared by call sites and lambdas. It reuses
        /// OriginalArgument or creates one, and adjusts pos with the same clamping and
        /// named-argument rules as attribute lists.
        /// </summary>
        ArgumentSyntax CreateNewArgument(ParamInfo info, ArgumentListSyntax list, IAddParameterLanguageHelper languageService, ref int pos) {
            ArgumentSyntax argument = info.OriginalArgument as ArgumentSyntax;
            if (argument == null) {
                bool hasNamedArguments = false;
                SeparatedSyntaxList<ArgumentSyntax> arguments = ((BaseArgumentListSyntax)list).Arguments;
                if (arguments.Count <= pos - 1)
                    pos = arguments.Count;
                if (pos > 0) {
                    for (int i = pos - 1; i >= 0; i--) {
                        if (!languageService.IsNamedArgument(arguments[i]))
                            break;
                        hasNamedArguments = true;
                        pos = i;
                    }
                }
                // A ref or out argument must be a variable, so it passes an identifier named after
                // the parameter with the keyword. Any other kind passes the type's default value.
                SyntaxToken? refOutToken = GetRefOutToken(info.RefKind);
                if(refOutToken != null)
                    argument = SyntaxFactory.Argument(SyntaxFactory.IdentifierName(info.ParamName("C#"))).WithRefOrOutKeyword(refOutToken.Value);
                else
                    argument = SyntaxFactory.Argument(GetDefaultValue(info) as ExpressionSyntax);
                if (hasNamedArguments)
                    argument = argument.WithNameColon(SyntaxFactory.NameColon(info.ParamName("C#")));
                if(NeedAddLinks)
                    argument = argument.WithAdditionalAnnotations(LinksAnnotation.CreateNavLinkAnnotation("ArgumentGroup", true), SelectionAnnotations.SelectionForInitAnnotation);
            } else
                argument = argument.WithAdditionalAnnotations(SelectionAnnotations.InitSpanAnnotation, MarkersAnnotation.MarkerAnnotation);
            if (argument != null && info.RefKind != RefKind.None)
                argument = argument.WithExpression(argument.Expression.WithAdditionalAnnotations(LocalVariableAnnotation.Annotation));
            if(info.argumentActivator != null)
                argument = argument.WithAdditionalAnnotations(SelectionAnnotations.SelectionAnnotation, Binder.CreateFieldAnnotation(info.argumentActivator, info.argumentDeactivator, AddParameterHelper.STR_ArgumentMessage));
            return argument;
        }
        /// <summary>
        /// True when node is the type whose original constructor the container records; that type
        /// gets an extra parameterless constructor.
        /// </summary>
        bool IsDefaultConstructorType(TypeDeclarationSyntax node) {
            if (node != null && node == container?.DefaultConstructor?.OldConstructor?.GetParent<TypeDeclarationSyntax>())
                return true;
            return false;
        }
        /// <summary>
        /// A class needs the delegate field only when field info exists and more than one
        /// method-group reference lies in it. A single reference is rewritten to an inline lambda
        /// instead. A null MethodGroups makes the comparison false.
        /// </summary>
        bool NeedsFieldForMethodGroup(TypeDeclarationSyntax node) {
            if (node != null && container?.FieldInfo != null) {
                return container?.MethodGroups?.Count(kvp => kvp.Key.GetParent<TypeDeclarationSyntax>() == node) > 1;
            }
            return false;
        }
        /// <summary>
        /// The field is static if any method-group reference sits in a static member. Each
        /// reference is checked against its enclosing method, then property, then field
        /// declaration.
        /// </summary>
        bool IsMethodGroupFieldStatic() {
            return container.MethodGroups.Any(kvp => {
                BaseMethodDeclarationSyntax method = kvp.Key.GetParent<BaseMethodDeclarationSyntax>();
                if(method != null)
                    return method.Modifiers.Any(m => m.Kind() == SyntaxKind.StaticKeyword);
                BasePropertyDeclarationSyntax property = kvp.Key.GetParent<BasePropertyDeclarationSyntax>();
                if(property != null)
                    return property.Modifiers.Any(m => m.Kind() == SyntaxKind.StaticKeyword);
                BaseFieldDeclarationSyntax field = kvp.Key.GetParent<BaseFieldDeclarationSyntax>();
                return field != null && field.Modifiers.Any(m => m.Kind() == SyntaxKind.StaticKeyword);
            });
        }
        
        /// <summary>
        /// Members are rewritten first. Then the class may get a parameterless constructor chaining
        /// to the changed one, and the delegate field with its assignment. Structs and other type
        /// kinds are not handled here.
        /// </summary>
        public override SyntaxNode VisitClassDeclaration(ClassDeclarationSyntax node) {
            SyntaxNode retVal = base.VisitClassDeclaration(node);
            bool addConstructorWithParam = IsDefaultConstructorType(node);
            bool addField = NeedsFieldForMethodGroup(node);
            // Also stops when the base visit produced something other than a class declaration.
            if((!addConstructorWithParam && !addField) || !(retVal is ClassDeclarationSyntax))
                return retVal;
            // The original node is kept because the recorded constructor belongs to the original
            // member list. Its index there is used in the rewritten list, which has the same
            // number of members.
            ClassDeclarationSyntax originalNode = node;
            node = retVal as ClassDeclarationSyntax;
            if(addConstructorWithParam) {
                // Builds the initializer : this(<default>) passing the default value for the new
                // parameter.
                ConstructorInitializerSyntax init = SyntaxFactory.ConstructorInitializer(SyntaxKind.ThisConstructorInitializer,
                    SyntaxFactory.ArgumentList(SyntaxFactory.SeparatedList<ArgumentSyntax>(new ArgumentSyntax[] { SyntaxFactory.Argument(GetDefaultValue(container.DefaultConstructor.ParamInfo) as ExpressionSyntax) })));
                // The new constructor is a copy of the recorded one, so it keeps that
                // constructor's modifiers and attributes.
                ConstructorDeclarationSyntax original = container.DefaultConstructor.OldConstructor as ConstructorDeclarationSyntax;
                BlockSyntax block = SyntaxFactory.Block();
                // The new constructor's body assigns the forwarding lambda to the delegate field.
                if(addField) {
                    ExpressionStatementSyntax assignment = SyntaxFactory.ExpressionStatement(
                        SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, SyntaxFactory.IdentifierName(container.GetFieldName()) as ExpressionSyntax,
                                                           CreateLambda(Helper, container.FieldInfo.ParamInfo, SyntaxFactory.IdentifierName(container.OriginalMethod.Name))))
                                                           .WithAdditionalAnnotations(Formatter.Annotation);
                    block = block.AddStatements(new[] { assignment });
                }
                // The copy gets an empty parameter list, the chaining initializer, the new body
                // and a trailing newline.
                ConstructorDeclarationSyntax cnstr = original.WithParameterList(SyntaxFactory.ParameterList()).WithInitializer(init).WithBody(block).WithTrailingTrivia(EndOfLineTrivia());
                // Inserted just before the original constructor. If the original cannot be found
                // among the class members, it goes at the top.
                int pos = originalNode.Members.IndexOf(original);
                if(pos < 0)
                    pos = 0;
                node = node.WithMembers(node.Members.Insert(pos, cnstr)).WithAdditionalAnnotations(Formatter.Annotation);
            }
            if(addField) {
                // The field is private, and also static when IsMethodGroupFieldStatic says so.
                SyntaxTokenList tokenList = IsMethodGroupFieldStatic() ? SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PrivateKeyword), SyntaxFactory.Token(SyntaxKind.StaticKeyword)) : SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PrivateKeyword));
                // The type name is parsed from text and marked for simplification and using
                // insertion, so a fully qualified name can be shortened.
                TypeSyntax typeN = SyntaxFactory.ParseTypeName(container.GetFieldType()).WithAdditionalAnnotations(Simplifier.Annotation, AddUsingOrImportAnnotations.Annotation);
                FieldDeclarationSyntax delegateField = SyntaxFactory.FieldDeclaration(new SyntaxList<AttributeListSyntax>(), tokenList, SyntaxFactory.VariableDeclaration(typeN, new SeparatedSyntaxList<VariableDeclaratorSyntax>().Add(SyntaxFactory.VariableDeclarator(container.GetFieldName()))));
                // The field goes in front of the first existing field declaration, or at the top
                // when the class has no fields.
                int pos = node.Members.IndexOf(m => m.IsKind(SyntaxKind.FieldDeclaration));
                if(pos < 0)
                    pos = 0;
                node = node.WithMembers(node.Members.Insert(pos, delegateField)).WithAdditionalAnnotations(Formatter.Annotation);
                // A type with no constructor able to assign the field gets a public one so the
                // field is still assigned. When such constructors exist, VisitConstructorDeclaration
                // prepends the assignment to each of them.
                if(!node.Members.OfType<ConstructorDeclarationSyntax>().Any(c => IsMethodGroupFieldStatic() || !c.Modifiers.Any(m => m.Kind() == SyntaxKind.StaticKeyword))) {
                    ExpressionStatementSyntax assignment = SyntaxFactory.ExpressionStatement(
                        SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, SyntaxFactory.IdentifierName(container.GetFieldName()) as ExpressionSyntax,
                                                           CreateLambda(Helper, container.FieldInfo.ParamInfo, SyntaxFactory.IdentifierName(container.OriginalMethod.Name))))
                                                           .WithAdditionalAnnotations(Formatter.Annotation);
                    BlockSyntax block = SyntaxFactory.Block(assignment);
                    // The public constructor is named after the class and appended after all other
                    // members.
                    ConstructorDeclarationSyntax cnstr = SyntaxFactory.ConstructorDeclaration(node.Identifier)
                                                        .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword)))
                                                        .WithBody(block).WithAdditionalAnnotations(Formatter.Annotation);
                    node = node.AddMembers(new[] { cnstr });
                }
            }
            return node;
        }
        /// <summary>
        /// Uses the platform's newline sequence.
        /// </summary>
        public SyntaxTrivia EndOfLineTrivia() {
            return SyntaxFactory.EndOfLine(Environment.NewLine);
        }        
        /// <summary>
        /// Every constructor of a class that needs the delegate field gets the field assignment as
        /// its first statement, unless the field is per instance and the constructor is static. The
        /// node's parent is looked up in the original tree.
        /// </summary>
        public override SyntaxNode VisitConstructorDeclaration(ConstructorDeclarationSyntax node) {
            SyntaxNode retVal = base.VisitConstructorDeclaration(node);
            ConstructorDeclarationSyntax newConstructor = retVal as ConstructorDeclarationSyntax;
            if(newConstructor == null)
                return retVal;
            if(NeedsFieldForMethodGroup(node.GetParent<TypeDeclarationSyntax>()) && (IsMethodGroupFieldStatic() || !node.Modifiers.Any(m => m.Kind() == SyntaxKind.StaticKeyword))) {
                ExpressionStatementSyntax assignment = SyntaxFactory.ExpressionStatement(
                    SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, SyntaxFactory.IdentifierName(container.GetFieldName()) as ExpressionSyntax,
                                                       CreateLambda(Helper, container.FieldInfo.ParamInfo, SyntaxFactory.IdentifierName(container.OriginalMethod.Name))))
                                                       .WithAdditionalAnnotations(Formatter.Annotation);
                // An expression-bodied constructor is first given a block body holding its
                // expression.
                if(newConstructor.Body == null && newConstructor.ExpressionBody != null)
                    newConstructor = newConstructor.WithBody(SyntaxFactory.Block(SyntaxFactory.ExpressionStatement(newConstructor.ExpressionBody.Expression))).WithExpressionBody(null).WithSemicolonToken(default(SyntaxToken));
                // Inserting at index 0 sets the field before the constructor's other statements
                // run.
                SyntaxList<StatementSyntax> statements = newConstructor.Body.Statements.Insert(0, assignment);
                newConstructor = newConstructor.WithBody(newConstructor.Body.WithStatements(statements));
            }
            return newConstructor;
        }
        /// <summary>
        /// The base visit has already inserted the parameter through VisitParameterList. A mapped
        /// declaration then also gets a param tag in its doc comment.
        /// </summary>
        public override SyntaxNode VisitMethodDeclaration(MethodDeclarationSyntax node) {
            MethodDeclarationSyntax newMethod = base.VisitMethodDeclaration(node) as MethodDeclarationSyntax;
            if(container.ContainsDeclaration(node))
                return AddParamToXmlCommentIfNeeded(container.Declarations[node], newMethod);
            return newMethod;
        }
        /// <summary>
        /// Only a /// documentation comment on the method's first token is updated, and only the
        /// first one. The method is returned unchanged when there is none.
        /// </summary>
        MethodDeclarationSyntax AddParamToXmlCommentIfNeeded(ParamInfo info, MethodDeclarationSyntax newMethod) {
            SyntaxToken oldToken = newMethod.GetFirstToken();
            SyntaxTrivia trivia = oldToken.LeadingTrivia.Where(t => t.Kind() == SyntaxKind.SingleLineDocumentationCommentTrivia).FirstOrDefault();
            // A default SyntaxTrivia means FirstOrDefault found no documentation comment.
            SyntaxTrivia nullTrivia = new SyntaxTrivia();
            if(trivia == nullTrivia)
                return newMethod;
            DocumentationCommentTriviaSyntax trivStr = trivia.GetStructure() as DocumentationCommentTriviaSyntax;
            if(trivStr == null)
                return newMethod;
            // The name is read from the already rewritten parameter list at OrderNumber, which
            // holds the inserted parameter.
            string name = Helper.GetName(newMethod.ParameterList.Parameters[info.OrderNumber]);
            XmlNameSyntax xmlName = SyntaxFactory.XmlName("param").WithTrailingTrivia(SyntaxFactory.Whitespace(" "));
            XmlNameAttributeSyntax nameAttr = SyntaxFactory.XmlNameAttribute(SyntaxFactory.XmlName("name"), SyntaxFactory.Token(SyntaxKind.DoubleQuoteToken), name, SyntaxFactory.Token(SyntaxKind.DoubleQuoteToken));
            var list = SyntaxFactory.List(new XmlAttributeSyntax[] { nameAttr });
            XmlElementStartTagSyntax xmlElementStartTag = SyntaxFactory.XmlElementStartTag(xmlName, list);
            XmlElementEndTagSyntax xmlElementEndTag = SyntaxFactory.XmlElementEndTag(SyntaxFactory.XmlName("param"));
            XmlElementSyntax newElement= SyntaxFactory.XmlElement(xmlElementStartTag, xmlElementEndTag).WithAdditionalAnnotations(Formatter.Annotation);
            // Collects the existing param tags in document order.
            var xmlEl= trivStr.Content.OfType<XmlElementSyntax>()?.Where(n => n.Kind() == SyntaxKind.XmlElement && n.StartTag.Name.LocalName.ToString() == "param")?.ToList();
            int pos = 0;
            bool beforeFirst = false;
            // With no param tags, the new element goes in front of the last content node.
            if(xmlEl == null || xmlEl.Count == 0)
                pos = trivStr.Content.Count - 1;
            else {
                int parPos = info.OrderNumber - 1;
                int elPos = xmlEl.Count - 1;
                // Goes after the param tag just before its index, or after the last one when there
                // are fewer tags than parameters, or before the first tag at index 0. For example,
                // 2 tags with OrderNumber 3 places it after the second tag.
                if(elPos < parPos)
                    parPos = elPos;
                // OrderNumber 0 gives parPos -1, so the element goes in front of the first param
                // tag.
                if(parPos < 0) {
                    pos = trivStr.Content.IndexOf(xmlEl[0]);
                    beforeFirst = true;
                } else {
                    XmlElementSyntax el = xmlEl[parPos];
                    pos = trivStr.Content.IndexOf(el);
                    pos++;
                }
            }
            var newContent = trivStr.Content.Insert(pos, newElement);
            var t = SyntaxFactory.XmlText(SyntaxFactory.TokenList(new[] { SyntaxFactory.XmlTextNewLine(SyntaxFactory.TriviaList(), Environment.NewLine, Environment.NewLine, SyntaxFactory.TriviaList()),  
                                                                          SyntaxFactory.XmlTextLiteral(SyntaxFactory.TriviaList(SyntaxFactory.DocumentationCommentExterior("///")), " ", " ", SyntaxFactory.TriviaList()) }));
            // The newline plus "/// " text is inserted at the same index, so it ends up in front
            // of the new element and starts it on its own doc line; before the first tag it is
            // moved after the new element so that tag starts its own line.
            newContent = newContent.Insert(pos, t);                                         
            // Example with the first param tag at index k: after the inserts the content is [t,
            // new, P1]. RemoveAt(k) leaves [new, P1], and Insert(k + 1, t) gives [new, t, P1].
            if(beforeFirst)
                newContent = newContent.RemoveAt(pos).Insert(pos + 1, t);
            // The comment is rebuilt with the same trivia kind as before.
            trivia = SyntaxFactory.Trivia(SyntaxFactory.DocumentationCommentTrivia(trivStr.Kind(), newContent).WithAdditionalAnnotations(Formatter.Annotation));
            SyntaxTrivia newTrivia = trivia.WithAdditionalAnnotations(Formatter.Annotation);
            // ParentTrivia is the trivia the structure came from, so only the old doc comment is
            // swapped and other leading trivia stays.
            SyntaxToken newToken = oldToken.WithLeadingTrivia(oldToken.LeadingTrivia.Replace(trivStr.ParentTrivia, newTrivia)).WithAdditionalAnnotations(Formatter.Annotation);
            newMethod = newMethod.ReplaceToken(oldToken, newToken);
            return newMethod.WithAdditionalAnnotations(Formatter.Annotation);
        }
        /// <summary>
        /// Returns null for RefKind.None and for any kind other than Out and Ref.
        /// </summary>
        SyntaxToken? GetRefOutToken(RefKind refKind) {
            if(refKind == RefKind.Out)
                return SyntaxFactory.Token(SyntaxKind.OutKeyword);
            else if(refKind == RefKind.Ref)
                return SyntaxFactory.Token(SyntaxKind.RefKeyword);
            return null;
        }
        /// <summary>
        /// Inserts the new parameter into a mapped parameter list at OrderNumber. No clamping is
        /// done, so the index must lie within 0..Count. The existing parameters are not visited.
        /// </summary>
        public override SyntaxNode VisitParameterList(ParameterListSyntax list) {
            if(container.ContainsParameter(list)) {
                ParamInfo info = container.Parameters[list];
                ParameterSyntax param = info.OriginalParameter as ParameterSyntax;
                SyntaxToken? refOutToken = GetRefOutToken(info.RefKind);
                if (param == null) {
                    // The type name is parsed from text and marked for simplification, formatting,
                    // using insertion and code style.
                    TypeSyntax type = SyntaxFactory.ParseTypeName(info.ParamTypeName("C#")).WithAdditionalAnnotations(Simplifier.Annotation, Formatter.Annotation, AddUsingOrImportAnnotations.Annotation, ApplyCodeStyleAnnotation.Annotation);
                    var identifier = SyntaxFactory.Identifier(info.ParamName("C#"));
                    // Puts every inserted parameter name into the "ParamGroup" link group.
                    if(NeedAddLinks)
                        identifier = identifier.WithAdditionalAnnotations(LinksAnnotation.CreateNavLinkAnnotation("ParamGroup", true), SelectionAnnotations.SelectionForInitAnnotation);
                    param = SyntaxFactory.Parameter(identifier).WithType(type);
                    if(refOutToken != null)
                        param = param.AddModifiers(refOutToken.Value);                    
                } else
                    param = param.WithAdditionalAnnotations(SelectionAnnotations.InitSpanAnnotation, MarkersAnnotation.MarkerAnnotation);
                if(param != null) {
                    // An out parameter must be assigned before the method returns; it is tagged
                    // with the out-initializer annotation.
                    if(info.RefKind == RefKind.Out)
                        param = param.WithAdditionalAnnotations(AddOutParameterInitializerAnnotation.Annotation);
                }
                // The type and the name become two editable fields: step 1 for the type, step 2
                // for the name with its activator. Both use info.Validate.
                if(info.AddTextField) {
                    TypeSyntax typ = param.Type.WithAdditionalAnnotations(SelectionAnnotations.SelectionAnnotation, 
                                                                          Binder.CreateFieldAnnotation(null, null, AddParameterHelper.STR_Step1Message, null, info.Validate));
                    SyntaxToken identif = param.Identifier.WithAdditionalAnnotations(Binder.CreateFieldAnnotation(null, null, AddParameterHelper.STR_Step2Message, info.ParamNameActivator, info.Validate));

                    param = param.WithIdentifier(identif).WithType(typ);
                }
                param = param.WithAdditionalAnnotations(Formatter.Annotation);
                SeparatedSyntaxList<ParameterSyntax> parameters = list.Parameters.Insert(info.OrderNumber, param);
                list = list.WithParameters(parameters);
                return list.WithAdditionalAnnotations(Formatter.Annotation);
            }
            return base.VisitParameterList(list);
        }
        /// <summary>
        /// Creating a delegate from a mapped method group, such as new SomeDelegate(M), becomes the
        /// rewritten method group itself (a lambda or the field name), and the creation expression
        /// is dropped.
        /// </summary>
        public override SyntaxNode VisitObjectCreationExpression(ObjectCreationExpressionSyntax node) {
            if(node.ArgumentList?.Arguments.Count == 1 && container.ContainsMethodGroup(node.ArgumentList.Arguments[0].Expression))
                return Visit(node.ArgumentList.Arguments[0].Expression);
            return base.VisitObjectCreationExpression(node);
        }
        /// <summary>
        /// A mapped method-group reference becomes a forwarding lambda. In a class that needs the
        /// delegate field, it becomes the field name instead.
        /// </summary>
        public override SyntaxNode VisitIdentifierName(IdentifierNameSyntax node) {
            if(container.ContainsMethodGroup(node)) {
                IAddParameterLanguageHelper languageService = Helper;
                if(languageService == null)
                    return base.VisitIdentifierName(node);
                if (!NeedsFieldForMethodGroup(node.GetParent<TypeDeclarationSyntax>())) {
                    ParamInfo info = container.MethodGroups[node] as ParamInfo;
                    IdentifierNameSyntax id = (IdentifierNameSyntax)base.VisitIdentifierName(node);
                    return CreateLambda(languageService, info, id);
                }
                return SyntaxFactory.IdentifierName(container.GetFieldName());
            }
            return base.VisitIdentifierName(node);
        }
        /// <summary>
        /// Builds (p1, p2) =&gt; id(p1, p2, ...) from the original method's parameter names, with
        /// the new argument inserted through CreateNewArgument. For M(a, b) with OrderNumber 1 the
        /// result is (a, b) =&gt; M(a, &lt;default&gt;, b). Returns null without a helper or
        /// original method.
        /// </summary>
        ParenthesizedLambdaExpressionSyntax CreateLambda(IAddParameterLanguageHelper languageService, ParamInfo info, IdentifierNameSyntax newIdentifier) {
            if (languageService == null || container.OriginalMethod == null)
                return null;
            int pos = info.OrderNumber;
            ArgumentListSyntax list = SyntaxFactory.ArgumentList(CreateArguments(container.OriginalMethod.Parameters));
            ArgumentSyntax argument = CreateNewArgument(info, list, languageService, ref pos);
            SeparatedSyntaxList<ArgumentSyntax> arguments = ((BaseArgumentListSyntax)list).Arguments.Insert(pos, argument.WithAdditionalAnnotations(Formatter.Annotation));
            list = list.WithArguments(arguments);
            var retVal = SyntaxFactory.ParenthesizedLambdaExpression(SyntaxFactory.ParameterList(CreateParameters(container.OriginalMethod.Parameters)),
                SyntaxFactory.InvocationExpression(newIdentifier, list));
            return retVal;
        }

        /// <summary>
        /// Lambda parameters carry names only, so their types are inferred from the target
        /// delegate. An empty array gives an empty list.
        /// </summary>
        SeparatedSyntaxList<ParameterSyntax> CreateParameters(System.Collections.Immutable.ImmutableArray<IParameterSymbol> parameters) {
            if(parameters.Length == 0)
                return new SeparatedSyntaxList<ParameterSyntax>();
            if(parameters.Length == 1)
                return SyntaxFactory.SingletonSeparatedList(SyntaxFactory.Parameter(SyntaxFactory.Identifier(parameters[0].Name)));
            else {
                SeparatedSyntaxList<ParameterSyntax> list = SyntaxFactory.SeparatedList<ParameterSyntax>();
                for(int i = 0; i < parameters.Length; i++) {
                    list = list.Add(SyntaxFactory.Parameter(SyntaxFactory.Identifier(parameters[i].Name)));
                }
                return list;
            }
        }
        /// <summary>
        /// Passes each original parameter by name, in declaration order, matching CreateParameters.
        /// </summary>
        SeparatedSyntaxList<ArgumentSyntax> CreateArguments(System.Collections.Immutable.ImmutableArray<IParameterSymbol> parameters) {
            if(parameters.Length == 0)
                return new SeparatedSyntaxList<ArgumentSyntax>();
            if(parameters.Length == 1)
                return SyntaxFactory.SingletonSeparatedList(SyntaxFactory.Argument(SyntaxFactory.IdentifierName(parameters[0].Name)));
            else {
                SeparatedSyntaxList<ArgumentSyntax> list = SyntaxFactory.SeparatedList<ArgumentSyntax>();
                for(int i = 0; i < parameters.Length; i++) {
                    list = list.Add(SyntaxFactory.Argument(SyntaxFactory.IdentifierName(parameters[i].Name)));
                }
                return list;
            }
        }

        /// <summary>
        /// Creates the editable-field annotations bound to inserted arguments and parameters.
        /// </summary>
        public AnnotationBinder Binder { get; set; }
        /// <summary>
        /// When true, inserted parameters and arguments get link and initial-selection annotations;
        /// it is false unless set.
        /// </summary>
        public bool NeedAddLinks { get; set; }
    }
}
