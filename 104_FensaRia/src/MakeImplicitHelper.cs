/*
 * Decides whether an explicitly typed local declaration can be turned into an implicitly typed one
 * (var in C#, inferred Dim in Visual Basic). IsAvailable runs a fixed chain of checks and rejects
 * at the first failure: the declaration kind, not a field, the initializer and declared type, the
 * parent statement, the Visual Basic compiler options, and for foreach loop variables whether the
 * element type would differ. Type lookups go through ResolveType, which prefers the scope's
 * reference-to-declaration mapping over the source tree resolver. When the initializer's type
 * differs from the declared type, every reference to the variable is checked to confirm it would
 * still compile once the variable takes the initializer's type.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using System;

namespace FensaRia
{
    public partial class MakeImplicitHelper : ContentAvailabilityHelperBase
    {
        /// <summary>
        /// Each check is cheap to reject with, so the order only affects speed except that
        /// IsValidVariableType runs first to ensure the element is an initialized variable or a
        /// foreach declaration before the later checks inspect its Expression and Parent.
        /// </summary>
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            var variable = element as IVariableDeclarationStatement;
            if (variable == null)
                return false;

            if (IsValidVariableType(variable) == false)
                return false;

            if (variable.IsField)
                return false;

            if (AreValidVariableTypeAndExpression(resolveResult, variable) == false)
                return false;

            if (IsValidVariableParent(variable) == false)
                return false;

            if (AreValidCompilerOptions(variable) == false)
                return false;

            // A foreach loop variable takes the collection's element type when made implicit, so
            // it is only offered when that would not change the variable's type in an incompatible
            // way.
            if (IsForEachLoopIterator(variable))
            {
                if (NeedToReplaceReferences(variable))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the declared loop variable type is neither the iteration element
        /// type nor a base of it, e.g. foreach (Derived d in listOfBase): the element type Base
        /// does not descend from Derived, so var would type d as Base and its uses would need
        /// rewriting. Any resolution failure returns false.
        /// </summary>
        private bool NeedToReplaceReferences(IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return false;

            IForEachStatement forEachStatment = variable.Parent as IForEachStatement;
            if (forEachStatment == null || forEachStatment.Expression == null)
                return false;

            if (variable == null || variable.Type == null)
                return false;

            // The cast is needed because ResolveIterationElementType lives on the concrete
            // SourceTreeResolver; if the cast yields null the Resolve call below receives null.
            var sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            var expressionElement = forEachStatment.Expression.Resolve(sourceTreeResolver);
            if (expressionElement == null)
                return false;

            ITypeElement iteratorExpressionType = sourceTreeResolver.ResolveIterationElementType(expressionElement) as ITypeElement;
            if (iteratorExpressionType == null)
                return false;

            ITypeElement variableType = variable.Type.Resolve(sourceTreeResolver) as ITypeElement;
            if (variableType == null)
                return false;

            // Types are compared both by identity and by full name, since the same type can be
            // resolved to distinct element instances.
            if (variableType == iteratorExpressionType || variableType.FullName == iteratorExpressionType.FullName)
                return false;

            if (iteratorExpressionType.DescendsFrom(variableType))
                return false;

            return true;
        }

        /// <summary>
        /// Returns null for a null expression; when a scope result with a mapping is present its
        /// answer is used even if null, and the source tree resolver is consulted only when no
        /// mapping is available.
        /// </summary>
        private ITypeElement ResolveType(ScopeResolveResult scopeResolveResult, IExpression expression)
        {
            if (expression == null)
                return null;

            if (scopeResolveResult != null)
            {
                ReferenceDeclarationMapping referenceDeclarationMapping = scopeResolveResult.GetReferenceDeclarationMapping();
                if (referenceDeclarationMapping != null)
                    return referenceDeclarationMapping[expression] as ITypeElement;
            }

            return expression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
        }

        /// <summary>
        /// Returns the argument list of any of the four argument-bearing element kinds checked, or
        /// null for anything else.
        /// </summary>
        private IExpressionCollection GetArguments(IElement element)
        {
            if (element is IWithArguments)
                return (element as IWithArguments).Args;

            if (element is IHasArguments)
                return (element as IHasArguments).Arguments;

            if (element is IObjectCreationExpression)
                return (element as IObjectCreationExpression).Arguments;

            if (element is IConstructorInitializerElement)
                return (element as IConstructorInitializerElement).Arguments;

            return null;
        }

        /// <summary>
        /// Returns true when dropping the declared type keeps the code's meaning; a declaration
        /// with no initializer passes here and is judged by the other checks instead.
        /// </summary>
        private bool AreValidVariableTypeAndExpression(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return false;

            IExpression variableExpression = variable.Expression;
            if (variableExpression == null)
                return true;

            ITypeReferenceExpression variableTypeRef = variable.Type;
            if (variableTypeRef == null)
                return false;

            // Lambdas, anonymous methods and address-of expressions have no type of their own, so
            // var cannot infer one from them.
            if (variableExpression is ILambdaExpression)
                return false;

            if (variableExpression is IAnonymousMethodExpression)
                return false;

            if (variableExpression is IAddressOfExpression)
                return false;

            if (variableExpression is IObjectCreationExpression)
            {
                // Rejects creations whose name range contains the start of the declared type
                // reference, meaning the type is written only once as part of the creation rather
                // than as a separate declared type.
                if (variableExpression.FirstNameRange.Contains(variableTypeRef.FirstNameRange.Start))
                    return false;
            }

            // Handles the case like Color Color = Color.Red: once the type name is gone, the
            // qualifier Color would bind to the variable itself instead of the type.
            if (variableTypeRef.Name == variable.Name && ContainsSameNameQualifier(variableExpression, variable.Name))
                return false;

            ITypeElement variableExpressionType = ResolveType(resolveResult, variableExpression);
            ITypeElement referenceType = ResolveType(resolveResult, variableTypeRef);
            // True when both types resolve and differ, e.g. object o = "text" gives String versus
            // Object; if either type fails to resolve, no cast is assumed.
            bool mustCastTypes = variableExpressionType != null && referenceType != null && variableExpressionType.FullName != referenceType.FullName;

            // Dynamic members whose declaration carries the referenced DispIdAttribute are
            // rejected.
            if (variableExpressionType is IDynamicTypeElement)
            {
                var memberElement = variableExpression.GetDeclaration(false) as IMemberElement;
                if (memberElement != null && memberElement.Attributes != null && memberElement.Attributes.Count > 0)
                {
                    for (int i = 0; i < memberElement.Attributes.Count; i++)
                    {
                        IAttributeElement attributeElement = memberElement.Attributes[i];
                        if (attributeElement != null)
                        {
                            ITypeElement attributeType = attributeElement.GetDeclaration() as ITypeElement;
                            if (attributeType != null &&
                                attributeType.InReferencedAssembly &&
                                attributeType.FullName == "System.Runtime.InteropServices.DispIdAttribute")
                                return false;
                        }
                    }
                }
            }

            // For creations and plain references a type mismatch means the declared type
            // deliberately widens the value, so making it implicit would change the variable's
            // type; dynamic providers and delegate-typed declarations are also refused.
            if (variableExpression is IObjectCreationExpression ||
                variableExpression is IElementReferenceExpression)
            {
                if (variableExpressionType != null)
                {
                    if (variableExpressionType.Is("System.Dynamic.IDynamicMetaObjectProvider"))
                        return false;

                    if (mustCastTypes)
                        return false;
                }

                if (referenceType is IDelegateElement)
                    return false;
            }

            // Beyond this point mustCastTypes is true, so variableExpressionType is known to be
            // non-null for the comparison in the loop below.
            if (mustCastTypes == false)
                return true; // Don't think we need to replace the references.

            // Check all the references.
            NodeList references = variable.FindAllReferences() as NodeList;
            if (references == null || references.Count <= 0)
                return true; // No references to use. safe to implicitly declare.

            // Each reference that is assigned or used as an argument must accept the narrower
            // type, e.g. object o = "a"; o = 5; resolves the other side to Int32, which has no
            // implicit conversion to String, so the refactoring is refused.
            foreach (IElement element in references)
            {
                if (element.Parent is IReferenceExpression)
                    return false; // We would need to handle replacing these - bail out for now.

                // When the reference is not part of an assignment, the argument-based lookup is
                // tried; a reference found by neither is not checked.
                IExpression element2 = GetTypeExpressionFromAssignment(element);
                if (element2 == null)
                    element2 = GetTypeExpressionFromArgument(element);

                if (element2 != null)
                {
                    var element2Type = ResolveType(resolveResult, element2);
                    if (element2Type != null && variableExpressionType.FullName != element2Type.FullName && // Types don't match.
                        TypeComparer.HasImplicitConversion(ParserServices.SourceTreeResolver, element2Type, variableExpressionType) == false) // No implicit cast available.
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Searches each expression in the list, returning true at the first one whose tree holds a
        /// qualifier whose generated code equals the variable name.
        /// </summary>
        private bool ContainsSameNameQualifier(NodeList nodes, string variableName)
        {
            if (nodes == null)
                return false;

            for (int i = 0; i < nodes.Count; ++i)
            {
                IExpression expression = nodes[i] as IExpression;
                if (expression != null && ContainsSameNameQualifier(expression, variableName))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks this expression's own qualifier by comparing its generated source text with the
        /// name, then recurses into both the child nodes and the detail nodes of the language
        /// element.
        /// </summary>
        private bool ContainsSameNameQualifier(IExpression expression, string variableName)
        {
            if (expression == null)
                return false;

            ReferenceExpressionBase referenceExpression = expression as ReferenceExpressionBase;
            if (referenceExpression != null && referenceExpression.Qualifier != null &&
                DevExpress.CodeRush.Core.CodeRush.Language.GenerateExpressionCode(referenceExpression.Qualifier) == variableName)
                return true;

            LanguageElement languageElement = expression.ToLanguageElement();
            if (languageElement == null)
                return false; // Language element could be null if not in ref assemblies.

            if (ContainsSameNameQualifier(languageElement.Nodes, variableName))
                return true;

            if (ContainsSameNameQualifier(languageElement.DetailNodes, variableName))
                return true;

            return false;
        }

        /// <summary>
        /// Returns the opposite side of the assignment the reference appears in, whichever side the
        /// reference is on, or null when its parent is not an assignment statement.
        /// </summary>
        private IExpression GetTypeExpressionFromAssignment(IElement element)
        {
            if (element == null)
                return null;

            IAssignmentStatement assignment = element.Parent as IAssignmentStatement;
            if (assignment == null)
                return null;

            if (assignment.LeftSide == element)
                return assignment.Expression;

            if (assignment.Expression == element)
                return assignment.LeftSide;

            return null;
        }

        private bool IsValidVariableParent(IElement variable)
        {
            if (variable == null)
                return false;

            IElement variableParent = variable.Parent;
            if (variableParent == null)
                return false;

            // Only a variable that is a direct child of the fixed statement, i.e. its header
            // declaration, is refused.
            if (variableParent is IFixedStatement && variableParent.Children.Contains(variable))
                return false; // Header variable (cannot make it implicit).

            IUsingStatement usingStatment = variableParent as IUsingStatement;
            if (usingStatment != null)
            {
                // Implicitly typed declarations cannot declare several variables at once, so a
                // using header with more than one initializer is refused.
                IElementCollection initializers = usingStatment.Initializers;
                if (initializers != null && initializers.Count > 1)
                    return false; // Using statement header with multiple initializers (cannot make it implicit).
            }

            return true;
        }

        private bool IsForEachLoopIterator(IElement declaration)
        {
            if (declaration == null)
                return false;

            // The element is mapped into the snapshot structure before comparing, so the identity
            // check against LoopVariable is made within the same tree.
            declaration = LiteModelUtils.FindElementInSnapshotStructure(declaration);
            if (declaration == null)
                return false;

            IForEachStatement forEachStatement = declaration.Parent as IForEachStatement;

            if (forEachStatement == null || forEachStatement.LoopVariable == null)
                return false;

            return forEachStatement.LoopVariable == declaration;
        }

        /// <summary>
        /// Accepts initialized variables, and full variable declarations only when they are the
        /// declaration of a foreach loop.
        /// </summary>
        private bool IsValidVariableType(IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return false;

            if (variable.ElementType == LanguageElementType.InitializedVariable)
                return true;

            if (variable.ElementType == LanguageElementType.VariableDeclarationStatement && variable.Parent is IForEachStatement) // For Each Full Statment
                return true;

            return false;
        }

        /// <summary>
        /// Returns true for any non-Visual Basic code; Option Infer and Option Strict both count as
        /// off when the file is not a SourceFile.
        /// </summary>
        private bool AreValidCompilerOptions(IVariableDeclarationStatement variable)
        {
            if (!ParserServices.IsInVisualBasic(variable))
                return true; // C# has no options.

            bool optionInfer = false;
            bool optionStrict = false;

            SourceFile file = variable.FirstFile as SourceFile;
            if (file != null)
            {
                optionInfer = (file.OptionInfer == OptionInfer.On);
                optionStrict = (file.OptionStrict == OptionStrict.On);
            }

            if (!optionInfer)
                return false; // Without Option Infer the implicit variable would be an Object.

            ProjectElement projectElement = variable.Project as ProjectElement;
            // Framework 3.5 projects carrying this project type GUID are refused.
            if (projectElement != null && projectElement.TargetFramework == FrameworkVersion.Framework3_5)
            {
                if (projectElement.ContainsProjectTypeGuid("{68B1623D-7FB9-47D8-8664-7ECEA3297D4F}"))
                    return false;
            }

            if (optionStrict && variable.Expression == null)
                return false; // AS Clause Required in strict.

            return true;
        }
    }
}
