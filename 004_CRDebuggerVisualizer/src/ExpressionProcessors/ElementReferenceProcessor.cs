/*
 * Decides how references to named elements such as variables, fields, properties, types, methods
 * and events are treated by the visualizer, and expands qualified references. Both predicate
 * methods first reject attribute argument names and references that ReferencesBaseCall flags. They
 * then resolve the declaration through the declaration cache and reject types, method groups,
 * namespaces and events being subscribed or unsubscribed. They differ only on enum members, which
 * can be visualized but are not valid top expressions. FillExpressionInfo records out/ref status,
 * the referenced variable's name range and whether a field or property is referenced, and
 * ExpandCore turns a qualifier into a templated child node.
 */
using DevExpress.CodeRush.StructuralParser;
using System;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    class ElementReferenceProcessor : BasePreRoslynExpressionProcessor<ElementReferenceExpression>
    {
        protected override bool IsValidTopExpressionCore(ElementReferenceExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            if (ReferencesAttributeName(expression) || ReferencesBaseCall(expression))
                return false;
            IElement declaration = cache.FindDeclaration(expression);
            // When the cache finds no declaration, every check below returns false, so an
            // unresolved reference is accepted.
            if (ReferencesType(expression, declaration) ||
                ReferencesMethodAsDelegate(expression, declaration) ||
                ReferencesEnumElement(expression, declaration) ||
                ReferencesNamespace(expression, declaration) ||
                ReferencesEventInLeftSideOfAssignment(expression, declaration))
                return false;
            return true;
        }

        protected override bool CanBeVisualizedCore(ElementReferenceExpression expression, IDeclarationCache cache)
        {
            if (ReferencesAttributeName(expression) || ReferencesBaseCall(expression))
                return false;
            IElement declaration = cache.FindDeclaration(expression);
            // Enum members are checked before the other exclusions, so a reference such as
            // Color.Red is accepted here even though IsValidTopExpressionCore rejects it.
            if (ReferencesEnumElement(expression, declaration))
                return true;
            if (ReferencesType(expression, declaration) || ReferencesMethodAsDelegate(expression, declaration) || ReferencesNamespace(expression, declaration) ||
                ReferencesEventInLeftSideOfAssignment(expression, declaration))
                return false;
            return true;
        }

        protected override void FillExpressionInfo(ExpressionInfo info, ElementReferenceExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            info.IsOutOrRefArgument = IsOutOrRefArgument(expression, cache, vsDebugger);
            // Only out or ref arguments are marked as valid nested top expressions; every other
            // reference leaves that flag false.
            info.IsValidNestedTopExpression = info.IsOutOrRefArgument;
            IElement declaration = cache.FindDeclaration(expression);
            info.ReferencedVariableRange = GetReferencedVariableRange(expression, declaration);
            info.IsFieldReference = ReferencesField(expression, declaration);
            info.IsPropertyReference = ReferencesProperty(expression, declaration);
        }

        protected override void ExpandCore(ExpressionInfo info, ElementReferenceExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            // An unqualified reference such as x has nothing to expand, so it adds no child nodes
            // and leaves TemplatedCode untouched by this processor.
            if (expression.Qualifier == null)
                return;
            PreRoslynRuntimeCodeGenerator codeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
            ElementReferenceExpression sanitizedExpression = (ElementReferenceExpression)codeGenerator.SanitizeExpression(expression, cache);
            string qualifierTemplate = info.CreateTemplateCode();
            // The placeholder replaces only the qualifier in the sanitized expression, so for
            // obj.Value the generated code keeps the member name and uses the placeholder in place
            // of obj.
            ReplaceWithTemplate(sanitizedExpression.Qualifier, qualifierTemplate);
            // The child keeps the original qualifier node rather than the sanitized one and is
            // flagged IsQualifier.
            info.Add(new PreRoslynExpressionTreeNodeData(expression.Qualifier, qualifierTemplate) { IsQualifier = true });
            info.TemplatedCode = codeGenerator.GenerateSanitizedExpression(sanitizedExpression);
            // Only the qualifier's range is passed as repeated code, matching the single
            // placeholder created above.
            FillRepeatedCode(info, expression, new SourceRange[] { expression.Qualifier.Range });
        }

        private static bool ReferencesAttributeName(ElementReferenceExpression expression)
        {
            if (expression == null)
                return false;
            AttributeVariableInitializer attributeVariableInitializer = expression.Parent as AttributeVariableInitializer;
            return attributeVariableInitializer != null && attributeVariableInitializer.LeftSide == expression;
        }

        private static bool ReferencesEnumElement(IElementReferenceExpression expression, IElement declaration)
        {
            if (expression == null || declaration == null)
                return false;
            return declaration is IEnumElement;
        }

        private static bool ReferencesType(IElementReferenceExpression expression, IElement declaration)
        {
            // Dynamic types are excluded before the ITypeElement test, so a reference resolving to
            // a dynamic type is not treated as a type reference.
            if (expression == null || declaration == null || declaration is IDynamicTypeElement)
                return false;
            return declaration is ITypeElement;
        }

        private static bool ReferencesNamespace(IElementReferenceExpression expression, IElement declaration)
        {
            if (expression == null || declaration == null)
                return false;
            return declaration is INamespaceElement;
        }

        private static bool ReferencesMethodAsDelegate(IElementReferenceExpression expression, IElement declaration)
        {
            if (expression == null || declaration == null)
                return false;
            if (!(declaration is IMethodElement))
                return false;
            // A method reference counts as a delegate use when it has no parent, or its parent is
            // neither a call expression nor a call statement, as on the right side of handler =
            // OnClick.
            return expression.Parent == null || (!(expression.Parent is IMethodCallExpression) && !(expression.Parent is IMethodCallStatement));
        }

        private static bool ReferencesEventInLeftSideOfAssignment(IElementReferenceExpression expression, IElement declaration)
        {
            if (expression == null || declaration == null)
                return false;
            if (!(declaration is IEventElement))
                return false;

            // Both the expression form and the statement form of assignment are checked, and only
            // += and -= with the event on the left side qualify; reading the event elsewhere does
            // not.
            IAssignmentExpression binExp = expression.Parent as IAssignmentExpression;
            if (binExp != null && binExp.LeftSide == expression)
            {
                if (binExp.AssignmentOperatorType == AssignmentOperatorType.AddEventHandler ||
                    binExp.AssignmentOperatorType == AssignmentOperatorType.RemoveEventHandler)
                {
                    return true;
                }
            }
            IAssignmentStatement assign = expression.Parent as IAssignmentStatement;
            if (assign != null && assign.LeftSide == expression)
            {
                if (assign.AssignmentOperator == AssignmentOperatorType.AddEventHandler ||
                    assign.AssignmentOperator == AssignmentOperatorType.RemoveEventHandler)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool ReferencesField(IElementReferenceExpression expression, IElement declaration)
        {
            if (expression == null || declaration == null)
                return false;
            return declaration is IFieldElement;
        }

        private static bool ReferencesProperty(IElementReferenceExpression expression, IElement declaration)
        {
            if (expression == null || declaration == null)
                return false;
            return declaration is IPropertyElement;
        }

        private static bool IsOutOrRefArgument(IExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            string language = vsDebugger.Language;
            DevExpress.CodeRush.Core.LanguageExtensionBase languge = DevExpress.CodeRush.Core.CodeRush.Language.GetLanguageExtension(language);
            if (languge != null && languge.SupportsOutParameters)
                return false;
            // By default the argument list is the direct parent; for an attribute initializer such
            // as [Attr(Name = value)] the list is the initializer's parent and the match is made
            // by name.
            IWithArguments withArguments = expression.Parent as IWithArguments;
            string argumentName = string.Empty;
            IAttributeVariableInitializer attributeVariableInitializer = expression as IAttributeVariableInitializer;
            if (attributeVariableInitializer != null)
            {
                withArguments = attributeVariableInitializer.Parent as IWithArguments;
                if (attributeVariableInitializer.LeftSide != null)
                    argumentName = attributeVariableInitializer.LeftSide.Name;
            }
            if (withArguments != null)
            {
                // An expression not found in the argument list cannot be matched to a parameter,
                // so it is not treated as out or ref.
                int index = withArguments.Args.IndexOf(expression);
                if (index == -1) return false;

                // The call's declaration must expose parameters; a call that resolves to nothing
                // or to a declaration with no parameters yields false.
                IWithParameters methodDeclaration = cache.FindDeclaration(withArguments as IElement) as IWithParameters;
                if (methodDeclaration != null && methodDeclaration.Parameters != null && methodDeclaration.Parameters.Count > 0)
                {
                    // Named arguments are matched by parameter name; if no name matches, the
                    // result is false with no fallback to position.
                    if (!string.IsNullOrEmpty(argumentName))
                    {
                        foreach (IParameterElement parameter in methodDeclaration.Parameters)
                        {
                            if (parameter.Name == argumentName)
                            {
                                return parameter.Direction == ArgumentDirection.Out || parameter.Direction == ArgumentDirection.Ref;
                            }
                        }
                        return false;
                    }
                    // A positional argument beyond the declared parameter count, such as an extra
                    // value passed to a params array, returns false.
                    if (methodDeclaration.Parameters.Count <= index) return false;
                    IParameterElement param = methodDeclaration.Parameters[index];
                    if (param == null) return false;
                    return param.Direction == ArgumentDirection.Out || param.Direction == ArgumentDirection.Ref;
                }
            }
            return false;
        }

        private static SourceRange GetReferencedVariableRange(ElementReferenceExpression expression, IElement declaration)
        {
            BaseVariable variable = declaration as BaseVariable;
            // Only variable-like declarations have a name range; anything else, including an
            // unresolved reference, gives SourceRange.Empty.
            if (variable == null)
                return SourceRange.Empty;
            return variable.NameRange;
        }
    }
}
