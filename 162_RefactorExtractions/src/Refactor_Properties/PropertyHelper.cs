/*
 * Static helpers for the property refactorings: finding the enclosing property, a setter's
 * assignment from its value parameter, and an existing value-comparison guard, plus a field and
 * caret check. Setter searches look only at the setter's direct child nodes, so statements nested
 * in blocks are not found. Guard detection compares expression names, not resolved declarations.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Properties {
    /// <summary>
    /// The private constructor keeps this static-only class from being instantiated.
    /// </summary>
    public sealed class PropertyHelper {
        private PropertyHelper() {
        }
        
        /// <summary>
        /// Returns the element itself when it is a property, otherwise the nearest enclosing
        /// property, or null.
        /// </summary>
        public static Property GetActiveProperty(LanguageElement element) {
            if (element == null)
                return null;
            Property prop = element as Property;
            if (prop == null)
                prop = element.GetParent(LanguageElementType.Property) as Property;
            return prop;
        }
        /// <summary>
        /// Returns the first top-level if whose condition is a relational operation matching
        /// IsGuardClauseExpression. It returns null for a null setter or an empty name.
        /// </summary>
        public static If GetSetterGuardClause(Set setter, string referenceName) {
            if (setter == null || CodeRush.StrUtil.IsNullOrEmpty(referenceName))
                return null;
            int nodeCount = setter.NodeCount;
            for (int i = 0; i < nodeCount; i++) {
                If element = setter.Nodes[i] as If;
                if (element == null)
                    continue;
                RelationalOperation operation = (element.Expression) as RelationalOperation;
                if (IsGuardClauseExpression(operation, referenceName))
                    return element;
            }
            return null;
        }
        /// <summary>
        /// Returns the first top-level assignment whose right side resolves to a parameter declared
        /// by this setter. For example, "_name = value;" qualifies, but "_name = other;" does not
        /// when other is a field.
        /// </summary>
        public static Assignment GetSetterAssignment(Set setter) {
            if (setter == null)
                return null;
            int nodeCount = setter.NodeCount;
            for (int i = 0; i < nodeCount; i++) {
                Assignment assignment = setter.Nodes[i] as Assignment;
                if (assignment != null && assignment.LeftSide != null) {
                    Expression expression = assignment.Expression;
                    if (expression != null) {
                        Param param = expression.GetDeclaration(true) as Param;
                        if (param != null && param.Parent == setter)
                            return assignment;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// True only when the reference resolves to a field element that also reports IsField.
        /// </summary>
        public static bool IsFieldReference(Expression reference) {
            if (reference == null)
                return false;
            IFieldElement field = reference.GetDeclaration() as IFieldElement;
            if (field == null)
                return false;
            return field.IsField;
        }
        public static bool IsGuardClauseExpression(RelationalOperation operation, string referenceName) {
            if (operation == null || CodeRush.StrUtil.IsNullOrEmpty(referenceName))
                return false;
            Expression leftSide = operation.LeftSide;
            Expression rightSide = operation.RightSide;
            if (leftSide == null || rightSide == null)
                return false;
            // The right side is lowercased so that "Value", as Basic code often writes it, matches
            // too.
            return (leftSide.Name == referenceName) && (rightSide.Name.ToLower() == "value");
        }
        /// <summary>
        /// Accepts the caret only with no selection, and only on the property's name or its start
        /// word.
        /// </summary>
        public static bool IsValidSelection(Property property, TextViewSelection selection, SourcePoint caret) {
            if (property == null || selection == null)
                return false;
            if (selection.Exists)
                return false;

            SourceRange nameRange = property.NameRange;
            if (nameRange.Contains(caret))
                return true;

            SourceRange startRange = CodeRush.Source.GetStartWordRange(property);
            if (startRange.Contains(caret))
                return true;

            return false;
        }
    }
}
