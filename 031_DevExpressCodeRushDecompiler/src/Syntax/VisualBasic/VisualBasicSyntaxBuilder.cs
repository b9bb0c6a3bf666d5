using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using Microsoft.CodeAnalysis.Classification;

using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic;
using DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Attributes;
using DevExpress.Xpf.CodeView.Categorized;

using AttributeSyntax = Microsoft.CodeAnalysis.VisualBasic.Syntax.AttributeSyntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic {
    public class VisualBasicSyntaxBuilder : SyntaxBuilder {
        /// <summary>
        /// Numeric keys passed as the first argument to WithAnnotations in the accessor and
        /// constructor definition methods, one per definition kind, next to the navigation-link
        /// annotation.
        /// </summary>
        const ushort AddAccessorAnnotations = 413;
        const ushort GetAccessorAnnotations = 479;
        const ushort ConstructorAnnotations = 511;
        const ushort RemoveAccessorAnnotations = 541;
        const ushort SetAccessorAnnotations = 546;

        /// <summary>
        /// Passes "Visual Basic" as the language name to the base class and builds the compilation
        /// right away, so Compilation is set before any other member runs.
        /// </summary>
        public VisualBasicSyntaxBuilder(IAssemblyItem item, Context context)
            : base(item, "Visual Basic", context) {
            Compilation = CreateCompilation();
        }

        /// <summary>
        /// Each non-null comment becomes a comment trivia followed by an end of line, while an
        /// empty string adds only the end of line. For example, {"a", "", null} yields comment a,
        /// EOL, EOL. The list replaces the node's existing leading trivia rather than adding to it.
        /// </summary>
        public override SyntaxNode AddComments(SyntaxNode node, IEnumerable<string> comments) {
            var triviaList = new List<SyntaxTrivia>();
            foreach (var comment in comments) {
                // Null entries are skipped entirely and add no blank line.
                if (comment != null) {
                    if (!string.IsNullOrEmpty(comment))
                        triviaList.Add(SyntaxFactoryUtil.CommentTrivia(comment));
                    triviaList.Add(EOL);
                }
            }

            // For Sub, Function, constructor, operator and accessor blocks, the trivia goes on the
            // End statement, not on the block, and no extra EOL is added.
            var method = node as MethodBlockBaseSyntax;
            if (method != null) {
                //NOTE: VB Syntax requires a strange ordering for trivia and statement keywords.
                var endSubStatement = method.EndBlockStatement.WithLeadingTrivia(triviaList);
                return method.ReplaceNode(method.EndBlockStatement, endSubStatement);
            }

            // Other nodes get one extra blank line after the comments, separating them from the
            // declaration.
            triviaList.Add(EOL);
            return node.WithLeadingTrivia(triviaList);
        }

        /// <summary>
        /// Places the initializer call as the first statement of a constructor block. When the node
        /// is not a constructor or the initializer is not a statement, the constructor is returned
        /// untouched.
        /// </summary>
        protected override SyntaxNode AddConstructorInitializer(SyntaxNode constructor, SyntaxNode initializer) {
            var ctor = constructor as ConstructorBlockSyntax;
            if (ctor == null) return constructor;
            var init = initializer as StatementSyntax;
            if (init == null) return constructor;
            var statements = ctor.Statements;
            // An empty body has no first statement to insert before, so the initializer is
            // appended instead.
            return statements.Count == 0
                ? ctor.AddStatements(init)
                : ctor.InsertStatementsBefore(statements.First(), new List<StatementSyntax>() { init });
        }

        /// <summary>
        /// With withBody true an empty statement sequence is passed, and with false null is passed,
        /// so the code generator is told whether a body is wanted.
        /// </summary>
        protected override SyntaxNode AdderDefinition(MethodDefinitionInfo addAccessorInfo, bool withBody) {
            var stmts = withBody ? System.Linq.Enumerable.Empty<SyntaxNode>() : null;
            return CodeGenerator.Adder(stmts)
                .WithAnnotations(AddAccessorAnnotations,
                    Annotations.NavLinkAnnotation(Assembly, addAccessorInfo.Definition));
        }

        /// <summary>
        /// Tries the four block kinds that own a statement list, in order: Sub/Function, operator,
        /// accessor, constructor. Any other node comes back unchanged and the statements are
        /// dropped.
        /// </summary>
        protected override SyntaxNode AddStatements(SyntaxNode method, IEnumerable<SyntaxNode> statements) {
            var stmts = statements.Select(statement => statement as StatementSyntax).ToArray();
            var sub = method as MethodBlockSyntax;
            if (sub != null) return sub.AddStatements(stmts);
            var block = method as OperatorBlockSyntax;
            if (block != null) return block.AddStatements(stmts);
            var accessor = method as AccessorBlockSyntax;
            if (accessor != null) return accessor.AddStatements(stmts);
            var ctor = method as ConstructorBlockSyntax;
            if (ctor != null) return ctor.AddStatements(stmts);
            return method;
        }

        /// <summary>
        /// The name must already be a VB TypeSyntax, or the cast throws.
        /// </summary>
        protected override SyntaxNode AttributeInternal(SyntaxNode name) {
            return Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.Attribute((TypeSyntax) name);
        }

        /// <summary>
        /// The attributes flag decides where the declarations go: with false they become the unit's
        /// member statements, with true they become its attribute statements and the unit has no
        /// members.
        /// </summary>
        protected override SyntaxNode CompilationUnitInternal(IEnumerable<SyntaxNode> usings, IEnumerable<SyntaxNode> declarations, bool attributes) {
            if (!attributes)
                return Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.CompilationUnit().WithImports(usings.ToSyntaxList<ImportsStatementSyntax>())
                    .WithMembers(declarations.ToSyntaxList<StatementSyntax>());
            else
                return Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.CompilationUnit().WithImports(usings.ToSyntaxList<ImportsStatementSyntax>())
                    .WithAttributes(declarations.ToSyntaxList<AttributesStatementSyntax>());
        }


        /// <summary>
        /// Builds the constructor through the base implementation, then adds the constructor
        /// annotation key plus the method's navigation and declaration annotations.
        /// </summary>
        protected override SyntaxNode ConstructorDefinition(MethodDefinitionInfo methodInfo, IEnumerable<SyntaxNode> parameters, List<SyntaxNode> statements) {
            return base.ConstructorDefinition(methodInfo, parameters, statements)
                .WithAnnotations(ConstructorAnnotations, methodInfo.NavLinkAnnotation, methodInfo.DeclarationAnnotation);
        }

        protected override Compilation CreateCompilation() {
            return VisualBasicCompilation.Create(CompilationName);
        }

        protected override ExpressionSyntaxBuilder CreateExpressionSyntaxBuilder() {
            return new VisualBasicExpressionSyntaxBuilder(this);
        }

        protected override TypeExpressionSyntaxBuilder CreateTypeExpressionSyntaxBuilder() {
            return new VisualBasicTypeExpressionSyntaxBuilder(this);
        }

        /// <summary>
        /// Rules are yielded lazily in this fixed order, so any reordering changes the sequence the
        /// caller receives. Only the last rule depends on the handle: it gets the local-variable
        /// name map that PdbHelper returns for this method.
        /// </summary>
        protected override IEnumerable<INormalizeRule> GetNormalizeRules(MethodDefinitionHandle handle) {
            yield return new RemoveUnusedVariablesRule();
            yield return new MoveDeclarationNearReferenceRule();
            yield return new RemoveRedundantReturnRule();
            yield return new RemoveEmptyIfRule();
            yield return new ConditionalExpressionRule();
            yield return new SimplifyExpressionRule();
            yield return new ArrayInitializerExpressionRule();
            yield return new FlattenTryCatchFinallyRule();
            yield return new WhileToForRule();
            yield return new TryFinallyToUsingRule();
            yield return new UsingToForEachRule();
            yield return new MoveInitializationToDeclarationRule();
            yield return new InlineAnonymousDelegateRule(this);
            yield return new IfToConditionalExpressionRule();
            yield return new InlineTempVariableRule();
            yield return new RenameLocalVariablesRule(PdbHelper.GetLocalVariablesNamesMap(handle));
        }

        /// <summary>
        /// Same pattern as AdderDefinition: empty statements when a body is wanted, null otherwise,
        /// plus the getter annotation key and a link to the accessor's definition.
        /// </summary>
        protected override SyntaxNode GetterDefinition(MethodDefinitionInfo getAccessorInfo, bool withBody) {
            var accessors = withBody ? System.Linq.Enumerable.Empty<SyntaxNode>() : null;

            return CodeGenerator.Getter(accessors)
                .WithAnnotations(GetAccessorAnnotations,
                    Annotations.NavLinkAnnotation(Assembly, getAccessorInfo.Definition));
        }

        /// <summary>
        /// Mirrors AdderDefinition for the remove accessor, using its own annotation key.
        /// </summary>
        protected override SyntaxNode RemoverDefinition(MethodDefinitionInfo removeAcessorInfo, bool withBody) {
            var stmts = withBody ? System.Linq.Enumerable.Empty<SyntaxNode>() : null;
            return CodeGenerator.Remover(stmts)
                .WithAnnotations(RemoveAccessorAnnotations,
                    Annotations.NavLinkAnnotation(Assembly, removeAcessorInfo.Definition));
        }

        /// <summary>
        /// The isPrivateSetter flag goes straight to the code generator's setter; body handling and
        /// annotations follow the other accessors.
        /// </summary>
        protected override SyntaxNode SetterDefinition(MethodDefinitionInfo setAccessorInfo, bool withBody, bool isPrivateSetter) {
            var stmts = withBody ? System.Linq.Enumerable.Empty<SyntaxNode>() : null;
            return CodeGenerator.Setter(stmts, isPrivateSetter)
                .WithAnnotations(SetAccessorAnnotations,
                    Annotations.NavLinkAnnotation(Assembly, setAccessorInfo.Definition));
        }

        /// <summary>
        /// Each read creates a new end-of-line trivia from the base class's strEOL text.
        /// </summary>
        protected override SyntaxTrivia EOL {
            get {
                return Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.EndOfLine(strEOL);
            }
        }

        /// <summary>
        /// These flags report which language features this builder has: only modules are reported
        /// as supported, while auto-property accessors, extension methods, out parameters and the
        /// dynamic type are reported as unsupported.
        /// </summary>
        protected override bool SupportsAutoImplementedPropertiesAccessors {
            get { return false; }
        }

        protected override bool SupportsExtensionMethod {
            get { return false; }
        }

        protected override bool SupportsModule {
            get { return true; }
        }

        protected override bool SupportsOutParameter {
            get { return false; }
        }

        protected override bool SupportsDynamicType {
            get { return false; }
        }

        /// <summary>
        /// Finds the node that actually carries attribute lists. Enum members and accessor
        /// statements take them directly. An accessor block passes its header statement back
        /// through this method, which then hits the accessor-statement branch. A constructor block
        /// passes its header through again, and that header reaches the general code generator. Any
        /// other declaration goes to the code generator right away.
        /// </summary>
        public override SyntaxNode AddAttributes(SyntaxNode declaration, SyntaxNode attributeList) {
            var enumMember = declaration as EnumMemberDeclarationSyntax;
            if (enumMember != null) {
                return enumMember.AddAttributeLists((Microsoft.CodeAnalysis.VisualBasic.Syntax.AttributeListSyntax) attributeList);
            } else {
                var accessor = declaration as AccessorBlockSyntax;
                if (accessor != null) {
                    var property = accessor.BlockStatement;
                    // ReplaceNode rebuilds the block with the new header, because syntax nodes are
                    // immutable.
                    return accessor.ReplaceNode(property, AddAttributes(property, attributeList));
                }
                var node = declaration as AccessorStatementSyntax;
                if (node != null)
                    return node.AddAttributeLists((Microsoft.CodeAnalysis.VisualBasic.Syntax.AttributeListSyntax) attributeList);
                var method = declaration as ConstructorBlockSyntax;
                if (method != null) {
                    var statement = method.BlockStatement;
                    return method.ReplaceNode(statement, AddAttributes(statement, attributeList));
                }
                return CodeGenerator.AddAttributes(declaration, attributeList);
            }
        }

        /// <summary>
        /// Forwards a single member to the code generator without any VB-specific handling.
        /// </summary>
        public override SyntaxNode AddMember(SyntaxNode typeSyntax, SyntaxNode member) {
            return CodeGenerator.AddMembers(typeSyntax, member);
        }

        /// <summary>
        /// Delegate statements have no member body, so they are returned as they are. Enums get
        /// their members from CombineEnumMembers, and all other types get theirs from
        /// CombineMembers.
        /// </summary>
        public override SyntaxNode AddMembers(SyntaxNode typeSyntax, TypeDefinitionInfo typeDef) {
            if (typeSyntax is DelegateStatementSyntax) {
                return typeSyntax;
            }
            var enumBlock = typeSyntax as EnumBlockSyntax;
            if (enumBlock != null) {
                SyntaxNode node;
                var enumMembers = this.CombineEnumMembers<EnumMemberDeclarationSyntax>(typeDef, out node);
                // A non-null node from CombineEnumMembers becomes the enum's As clause, for
                // example adding "As Byte" to the Enum statement, before the members are added.
                if (node != null) {
                    var enumStatement = enumBlock.EnumStatement.WithUnderlyingType(Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.SimpleAsClause((TypeSyntax) node));
                    enumBlock = enumBlock.WithEnumStatement(enumStatement);
                }
                return enumBlock.AddMembers(enumMembers.ToArray());
            }
            var members = CombineMembers<DeclarationStatementSyntax>(typeDef);
            return CodeGenerator.AddMembers(typeSyntax, members);
        }

        /// <summary>
        /// Wraps a single attribute in one attribute list that ends with an end of line and puts
        /// that list in a standalone attributes statement. The empty default list only serves as a
        /// starting point for Add, which returns a new list.
        /// </summary>
        public override SyntaxNode AssemblyAttributeList(IAttributeInfo info) {
            var attribute = Attribute(info);
            SyntaxList<Microsoft.CodeAnalysis.VisualBasic.Syntax.AttributeListSyntax> list = default(SyntaxList<Microsoft.CodeAnalysis.VisualBasic.Syntax.AttributeListSyntax>);
            return Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.AttributesStatement(list.Add(
                Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.AttributeList()
                    .AddAttributes((AttributeSyntax)attribute)
                    .WithTrailingTrivia(EOL)));
        }

        /// <summary>
        /// Every attribute must be a VB AttributeSyntax for ToArray to succeed. With withEOL the
        /// list starts on a new line through its leading trivia.
        /// </summary>
        public override SyntaxNode AttributeList(IEnumerable<SyntaxNode> attributes, AttributeTarget target, bool withEOL) {
            var attributeList = Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.AttributeList().AddAttributes(attributes.ToArray<AttributeSyntax>());
            if (withEOL)
                attributeList = attributeList.WithLeadingTrivia(EOL);
            return attributeList;
        }

        /// <summary>
        /// Returns null for anything that is not an assignment statement, so callers must check for
        /// null before using the result.
        /// </summary>
        public override SyntaxNode CompressAssignment(SyntaxNode statement) {
            var assignment = statement as AssignmentStatementSyntax;
            if (assignment == null)
                return null;
            return assignment.CompressAssignment();
        }

        /// <summary>
        /// Returns the declared name for six declaration kinds and throws for any other kind. For a
        /// field, the first name of the first declarator is used, so "Dim a, b As Integer" yields
        /// a.
        /// </summary>
        public override SyntaxToken ExtractIdentifier(SyntaxNode declaration) {
            if (declaration is TypeStatementSyntax)
                return ((TypeStatementSyntax) declaration).Identifier;
            if (declaration is FieldDeclarationSyntax)
                return ((FieldDeclarationSyntax) declaration).Declarators.First().Names.First().Identifier;
            if (declaration is EnumMemberDeclarationSyntax)
                return ((EnumMemberDeclarationSyntax) declaration).Identifier;
            if (declaration is MethodBlockSyntax)
                return ((MethodBlockSyntax) declaration).SubOrFunctionStatement.Identifier;
            if (declaration is PropertyStatementSyntax)
                return ((PropertyStatementSyntax) declaration).Identifier;
            if (declaration is EventBlockSyntax)
                return ((EventBlockSyntax) declaration).EventStatement.Identifier;
            throw new System.Exception();
        }

        /// <summary>
        /// Builds an otherwise empty compilation unit whose only content is the comments, held as
        /// leading trivia of the end-of-file token, each followed by an end of line. Unlike
        /// AddComments, entries are not checked for null here.
        /// </summary>
        public override SyntaxNode GetCompilationUnitWithComments(IEnumerable<string> comments) {
            var triviaList = new List<SyntaxTrivia>();
            foreach (var comment in comments) {
                triviaList.Add(SyntaxFactoryUtil.CommentTrivia(comment));
                triviaList.Add(EOL);
            }
            var endOfFileToken = Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.Token(SyntaxKind.EndOfFileToken).WithLeadingTrivia(triviaList);
            return Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.CompilationUnit(default(SyntaxList<OptionStatementSyntax>), default(SyntaxList<ImportsStatementSyntax>), default(SyntaxList<AttributesStatementSyntax>), default(SyntaxList<StatementSyntax>),
                endOfFileToken);
        }

        /// <summary>
        /// A null node or a null temp list leaves the node as it is. The temps are walked from last
        /// to first, so a later temp is inlined before the earlier ones its value may refer to.
        /// </summary>
        public override SyntaxNode InlineTempVariables(SyntaxNode node, IEnumerable<SyntaxNode> tempVariables) {
            if (node == null || tempVariables == null)
                return node;

            foreach (var tempVar in tempVariables.Reverse().FilterOutFlowBreaks()) {
                var assignment = tempVar as AssignmentStatementSyntax;
                // One entry that is not an assignment makes the whole inlining give up with null,
                // even if earlier temps were already inlined.
                if (assignment == null)
                    return null;
                node = InlineTempVariable(node, assignment.Left, assignment.Right);
                // A failed inline also aborts with null, so callers never get a partly inlined
                // node from this method.
                if (node == null)
                    return null;
            }
            return node;
        }

        /// <summary>
        /// Only multi-line If blocks are handled, and the statement is appended to the end of the
        /// Then part. Single-line Ifs and non-statement nodes are returned unchanged.
        /// </summary>
        public override SyntaxNode AddIfStatement(SyntaxNode ifElse, SyntaxNode trueNode) {
            var blockIf = ifElse as MultiLineIfBlockSyntax;
            if (blockIf == null)
                return ifElse;
            var statement = trueNode as StatementSyntax;
            if (statement == null)
                return ifElse;
            return blockIf.AddStatements(statement);
        }

        /// <summary>
        /// Appends to the Else block of a multi-line If under the same rules as AddIfStatement.
        /// </summary>
        public override SyntaxNode AddElseStatement(SyntaxNode ifElse, SyntaxNode falseNode) {
            var blockIf = ifElse as MultiLineIfBlockSyntax;
            if (blockIf == null)
                return ifElse;
            var statement = falseNode as StatementSyntax;
            if (statement == null)
                return ifElse;
            return blockIf.AddElseBlockStatements(statement);
        }

        /// <summary>
        /// Builds an "Implements Interface.Member" clause and attaches it to the first header found
        /// among method, property and event, each accepted as a bare statement or as a block.
        /// Blocks are rebuilt around their new header. An interface name that is not a NameSyntax,
        /// or any other member kind, leaves the member unchanged.
        /// </summary>
        protected override SyntaxNode AddExplicitInterfaceSpecifier(SyntaxNode member, SyntaxNode interfaceName, string mebmerName) {
            TypeSyntax type = interfaceName as NameSyntax;
            if (type == null) {
                return member;
            }
            var vbClause = Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.ImplementsClause(Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.QualifiedName((NameSyntax) type, (SimpleNameSyntax) Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.IdentifierName(mebmerName.ToIdentifierToken())));
            MethodBlockBaseSyntax methodBase = null;
            var methodSyntax = member as MethodStatementSyntax;
            if (methodSyntax == null) {
                // A block whose header is not a MethodStatementSyntax, such as a constructor's Sub
                // New, leaves methodSyntax null and goes on to the property and event checks.
                methodBase = member as MethodBlockBaseSyntax;
                if (methodBase != null)
                    methodSyntax = methodBase.BlockStatement as MethodStatementSyntax;
            }
            if (methodSyntax != null) {
                var withClause = methodSyntax.WithImplementsClause(vbClause);
                // methodBase is set only when the member came in as a block, which tells a bare
                // statement apart from a header inside a block.
                if (methodBase != null)
                    return methodBase.ReplaceNode(methodSyntax, withClause);
                else
                    return withClause;
            }

            PropertyBlockSyntax propertyBlock = null;
            var propSyntax = member as PropertyStatementSyntax;
            if (propSyntax == null) {
                propertyBlock = member as PropertyBlockSyntax;
                if (propertyBlock != null)
                    propSyntax = propertyBlock.PropertyStatement;
            }
            if (propSyntax != null) {
                var propertyStmt = propSyntax.WithImplementsClause(vbClause);
                if (propertyBlock != null) {
                    return propertyBlock.ReplaceNode(propSyntax, propertyStmt);
                } else
                    return propertyStmt;
            }

            EventBlockSyntax eventBlock = null;
            var eventSyntax = member as EventStatementSyntax;
            if (eventSyntax == null) {
                eventBlock = member as EventBlockSyntax;
                if (eventBlock != null)
                    eventSyntax = eventBlock.EventStatement;
            }
            if (eventSyntax != null) {
                var eventStmt = eventSyntax.WithImplementsClause(vbClause);
                if (eventBlock != null) {
                    return eventBlock.ReplaceNode(eventSyntax, eventStmt);
                } else
                    return eventStmt;
            }
            return member;
        }

        /// <summary>
        /// These three hooks return their input unchanged, so no destructor, unsafe or extern
        /// changes are made to the node.
        /// </summary>
        protected override SyntaxNode DestructorDefinitionIfNeeded(SyntaxNode method, TypeDefinitionInfo declaringType) {
            return method;
        }

        protected override SyntaxNode MarkUnsafeIfNeeded(SyntaxNode node) {
            return node;
        }

        protected override SyntaxNode MarkExternIfNeed(SyntaxNode node, MethodDefinitionInfo definitionInfo) {
            return node;
        }

        protected override SyntaxToken IdentifierToken(string name) {
            return name.ToIdentifierToken();
        }

        /// <summary>
        /// Only the Name node of an attribute counts as navigable here, and it is classified as a
        /// class name. Every other node gets a null category and false, whatever the annotation
        /// holds.
        /// </summary>
        protected override bool IsNavigableReference(SyntaxNodeOrToken node, SyntaxAnnotation annotation, out object category) {
            AttributeSyntax attributeNode;
            if (node.IsParentedBy<AttributeSyntax>(out attributeNode) && attributeNode.Name == node.AsNode()) {
                category = ClassificationTypeNames.ClassName;
                return true;
            }
            category = null;
            return false;
        }

        /// <summary>
        /// Delegates the XML documentation text to the AddDocumentationComment extension for the
        /// node.
        /// </summary>
        protected override SyntaxNode AddDocumentationComment(SyntaxNode node, string xmlDocComment) {
            return node.AddDocumentationComment(xmlDocComment);
        }
    }
}
