/*
 * Rewrites each property of a type declaration into an auto-implemented property when the "Convert
 * to Auto-implemented Property" content provider reports the conversion as available. Execute
 * collects those properties first and then converts them one by one. For each property, the
 * backing field is read from the first statement of the getter, or of the setter when the getter
 * is missing or empty. References to that field are renamed to the property name, the property
 * node is replaced by its rewritten form, and the field declaration is marked removed. The rewrite
 * clears accessor bodies, adds any missing accessor and moves a field initializer onto the
 * property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush;
using DevExpress.CodeRush.Core;
using StructuralParser = DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    class MakePropertiesAutoImplemented : CodeCleanupRuleBase
    {
        /// <summary>
        /// Content provider name that IsConvertibleProperty asks whether the conversion applies to
        /// a given property.
        /// </summary>
        const string STR_ContentProviderName = "Convert to Auto-implemented Property";

        /// <summary>
        /// Rewrites one property in place within its parent. A non-private backing field stops the
        /// conversion here, as does a null reference collection, and both checks happen before the
        /// tree is touched.
        /// </summary>
        void ConvertToAutoImplemented(StructuralParser.Property prop)
        {
            StructuralParser.Variable field = GetFieldVariable(prop);
            // Only a private backing field, or no field found at all, lets the conversion go on.
            if (field != null && field.Visibility != StructuralParser.MemberVisibility.Private) return;
            StructuralParser.LanguageElementCollection collection = FindVariableReferences(field);
            if (collection == null) return;
            int count = collection.Count;
            string name = prop.Name;
            StructuralParser.LanguageElement parent = prop.Parent;
            if (parent == null) return;

            // Each reference is renamed by taking the element of the parent at the reference's end
            // position and checking that its name range covers the reference, so an element that
            // merely sits at that position is left alone; a reference to a field named _count
            // inside a method of the type becomes Count when the property is named Count.
            for (int i = 0; i < count; i++)
            {
                StructuralParser.SourceRange range = collection[i].NameRange;
                StructuralParser.LanguageElement identifier = parent.GetChildAt(range.End);
                if (identifier != null)
                {
                    if (identifier.NameRange.Contains(range))
                        identifier.Name = name;
                }
            }

            // The property is replaced before the field is marked removed, and the field node is
            // then looked up by the end position of the field's range within the parent.
            parent.ReplaceNode(prop, GetAutoImplementedProperty(prop, field));
            if (field != null)
            {
                StructuralParser.LanguageElement oldNode = parent.GetNodeAt(field.Range.End);
                if (oldNode != null)
                    oldNode.IsRemoved = true;
            }
        }

        /// <summary>
        /// Turns the given property object into an auto-implemented one instead of building a new
        /// node, so the returned node is the same instance. The getter is prepared first because
        /// AddSetter reads property.Getter when it rebuilds the child list. When the field is an
        /// InitializedValue with an expression, that expression becomes the property initializer.
        /// </summary>
        StructuralParser.Property GetAutoImplementedProperty(StructuralParser.Property property, StructuralParser.Variable field)
        {
            if (property == null) return null;
            property.IsAutoImplemented = true;
            AddGetter(property);
            AddSetter(property, field);
            StructuralParser.InitializedValue initializedValue = field as StructuralParser.InitializedValue;
            if (initializedValue != null)
            {
                StructuralParser.Expression initializer = initializedValue.Expression;
                if (initializer != null)
                    property.Initializer = initializer;
            }
            return property;
        }

        /// <summary>
        /// Adds a private getter when none exists; otherwise the existing getter is kept and only
        /// its tokens are cleared.
        /// </summary>
        static void AddGetter(StructuralParser.Property property)
        {
            if (property == null) return;
            if (property.Getter == null)
            {
                StructuralParser.Get getter = new StructuralParser.Get();
                getter.Visibility = StructuralParser.MemberVisibility.Private;
                property.AddNode(getter);
            }
            else
                property.Getter.Tokens = null;
        }

        /// <summary>
        /// Ensures a setter and reconciles its visibility with the field's: a new setter takes the
        /// field's visibility; an internal setter over a protected field becomes protected
        /// internal; otherwise a setter ranked lower than the field in the visibility enum is
        /// raised to the field's visibility when a getter exists and the setter is not Illegal.
        /// With no field, a new setter stays private.
        /// </summary>
        static void AddSetter(StructuralParser.Property property, StructuralParser.Variable variable)
        {
            if (property == null) return;
            StructuralParser.Get getter = null;
            StructuralParser.Set setter = null;
            if (property.Getter != null)
                getter = property.Getter;
            if (property.Setter != null)
            {
                setter = property.Setter;
                setter.Tokens = null;
            }
            else
            {
                setter = new StructuralParser.Set();
                setter.Visibility = StructuralParser.MemberVisibility.Private;
            }
            if (variable != null)
            {
                StructuralParser.MemberVisibility fieldVisibility = variable.Visibility;
                if (property.Setter == null)
                    setter.Visibility = fieldVisibility;
                else if (setter.Visibility == StructuralParser.MemberVisibility.Internal && fieldVisibility == StructuralParser.MemberVisibility.Protected)
                    setter.Visibility = StructuralParser.MemberVisibility.ProtectedOrInternal;
                else if (setter.Visibility < fieldVisibility && getter != null && setter.Visibility != StructuralParser.MemberVisibility.Illegal)
                    setter.Visibility = fieldVisibility;
            }
            // After this step the property's only children are the getter, when there is one,
            // followed by the setter.
            property.RemoveAllNodes();
            if (getter != null)
                property.AddNode(getter);
            property.AddNode(setter);
        }

        /// <summary>
        /// Searches the scope chosen by GetFieldReferencesScope, with the project cache turned off.
        /// </summary>
        StructuralParser.LanguageElementCollection FindVariableReferences(StructuralParser.Variable field)
        {
            StructuralParser.LanguageElement scope = GetFieldReferencesScope(field);
            StructuralParser.ReferenceSearcher searcher = new StructuralParser.ReferenceSearcher();
            searcher.UseProjectCache = false;
            return searcher.FindReferences(scope, field);
        }

        /// <summary>
        /// A private field is searched for only inside its containing type; any other visibility
        /// widens the search to the whole solution. A null variable gives a null scope.
        /// </summary>
        StructuralParser.LanguageElement GetFieldReferencesScope(StructuralParser.Variable variable)
        {
            if (variable == null) return null;
            if (variable.Visibility == StructuralParser.MemberVisibility.Private)
                return variable.GetParentClassInterfaceStructOrModule();
            else
                return variable.Solution as StructuralParser.LanguageElement;
        }

        /// <summary>
        /// Resolves the field reference found in an accessor to its declaration and returns it only
        /// when that declaration is a Variable; a null at any step gives null.
        /// </summary>
        StructuralParser.Variable GetFieldVariable(StructuralParser.Property property)
        {
            if (property == null) return null;
            StructuralParser.ElementReferenceExpression assignmentExpression = GetFieldReference(property);
            if (assignmentExpression == null) return null;
            StructuralParser.IElement declaration = assignmentExpression.GetDeclaration();
            if (declaration == null)
                return null;
            return declaration.ToLanguageElement() as StructuralParser.Variable;
        }

        /// <summary>
        /// Takes the field reference from the first statement only: a getter whose first node
        /// returns an element reference, or, when the getter is missing or empty, a setter whose
        /// first node assigns to one. A getter whose first node is not a return gives null without
        /// the setter being examined.
        /// </summary>
        StructuralParser.ElementReferenceExpression GetFieldReference(StructuralParser.Property property)
        {
            if (property == null) return null;
            StructuralParser.ElementReferenceExpression assignmentExpr = null;
            StructuralParser.Get getter = property.Getter;
            if (getter != null && getter.NodeCount > 0)
            {
                StructuralParser.Return returnStmt = getter.Nodes[0] as StructuralParser.Return;
                if (returnStmt == null) return null;
                assignmentExpr = returnStmt.Expression as StructuralParser.ElementReferenceExpression;
            }
            else
            {
                StructuralParser.Set setter = property.Setter;
                if (setter != null && setter.NodeCount > 0)
                {
                    StructuralParser.Assignment assignment = setter.Nodes[0] as StructuralParser.Assignment;
                    if (assignment == null) return assignmentExpr;
                    assignmentExpr = assignment.LeftSide as StructuralParser.ElementReferenceExpression;
                }
            }
            return assignmentExpr;
        }

        bool IsConvertibleProperty(StructuralParser.Property prop)
        {
            return CodeRush.Content.IsAvailable(STR_ContentProviderName, prop);
        }

        /// <summary>
        /// Only type declarations and classes reach Execute.
        /// </summary>
        public override bool Supports(StructuralParser.LanguageElement element)
        {
            StructuralParser.LanguageElementType type = element.ElementType;
            return type == StructuralParser.LanguageElementType.TypeDeclaration
                   || type == StructuralParser.LanguageElementType.Class;
        }

        void ConvertToAutoImplemented(List<StructuralParser.Property> properties)
        {
            int count = properties.Count;
            for (int i = 0; i < count; i++)
                ConvertToAutoImplemented(properties[i]);
        }

        #region Overrides
        /// <summary>
        /// Postorder visits an element's children before the element itself.
        /// </summary>
        public override StructuralParser.SourceTreeEnumerationMode EnumerationMode
        {
            get { return StructuralParser.SourceTreeEnumerationMode.Postorder; }
        }

        public override StructuralParser.LanguageElement Execute(StructuralParser.LanguageElement element)
        {
            if (element == null) return null;
            StructuralParser.TypeDeclaration declaration = element as StructuralParser.TypeDeclaration;
            if (declaration == null) return element;
            // All candidates are gathered before any conversion, so replacing nodes does not alter
            // AllProperties while it is being enumerated.
            List<StructuralParser.Property> propertiesToConvert = new List<StructuralParser.Property>();
            foreach (StructuralParser.Property property in declaration.AllProperties)
                if (IsConvertibleProperty(property))
                    propertiesToConvert.Add(property);
            ConvertToAutoImplemented(propertiesToConvert);
            // The same element is returned; all changes are made inside its subtree.
            return element;
        }

        public override string Name
        {
            get { return "Make properties auto-implemented"; }
        }
        #endregion
    }
}
