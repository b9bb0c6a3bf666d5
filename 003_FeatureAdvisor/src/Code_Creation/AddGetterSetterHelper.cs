/*
 * Checks whether the property at the caret lacks a getter or a setter and whether one may be
 * added, then builds that accessor and puts it into the code. IsAvailable filters the property by
 * its modifiers, its existing accessors, a readonly backing field, the caret position and any
 * interface it belongs to or implements. Apply builds the new accessor with GetGetterNode or
 * GetSetterNode. Each builder copies the shape of the other accessor when it is a single
 * assignment or a single return, and otherwise writes a body that throws NotImplementedException.
 * For C# the accessor text is inserted into the existing property block and the property is
 * reformatted. For other languages a clone of the property gets the accessor, is regenerated and
 * replaces the original text.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;

namespace Code_Creation
{
    internal sealed class AddGetterSetterHelper
    {
        /// <summary>
        /// Name of the generated setter's parameter, also used as the right side of a copied
        /// assignment.
        /// </summary>
        const string STR_Value = "value";

        // we do not want to add getters/setters for:
        // abstract, explicit interface members, external auto-implemented, new, overloads, override, virtual properties
        static bool AreValidProperties(Property property)
        {
            if (property == null)
            {
                return false;
            }

            return !property.IsAbstract && !property.IsAutoImplemented && !property.IsExplicitInterfaceMember
                && !property.IsExtern && !property.IsNew && !property.IsOverloads && !property.IsOverride && !property.IsVirtual;
        }

        /// <summary>
        /// Returns the element itself when it is a property, otherwise its nearest Property
        /// ancestor, or null when there is neither.
        /// </summary>
        static Property GetActiveProperty(LanguageElement element)
        {
            if (element == null)
            {
                return null;
            }
            return element as Property ?? element.GetParent(LanguageElementType.Property) as Property;
        }

        static void AddAccessorBody(PropertyAccessor accessor, LanguageElement nodeToAdd)
        {
            // A null body means nothing could be copied from the other accessor, so the accessor
            // gets a throw statement instead.
            if (nodeToAdd == null)
            {
                nodeToAdd = GetThrowNode();
            }
            string codeToInserted = CodeRush.CodeMod.GenerateCode(nodeToAdd, true);
            // Caret - privent braces formatting removing, BlockAnchor - keeps line containing braces in place
            string snippet = string.Empty;
            if (CodeRush.Language.IsCSharp)
            {
                snippet = TextCommands.Caret + codeToInserted + TextCommands.BlockAnchor;
            }
            else
            {
                // Outside C#, a CRLF follows the block anchor, so the generated statement ends its
                // own line.
                snippet = TextCommands.Caret + codeToInserted + TextCommands.BlockAnchor + "\r\n";
            }            
            nodeToAdd = new SnippetCodeElement(snippet);
            // The snippet element is the only node added, so the new accessor holds exactly one
            // statement.
            accessor.AddNode(nodeToAdd);
        }

        /// <summary>
        /// Builds a getter. When the setter holds exactly one assignment, the getter returns a
        /// clone of its left side. For example, a setter `_name = value` gives `return _name`. Any
        /// other setter, or no setter at all, gives a throw body.
        /// </summary>
        static LanguageElement GetGetterNode(Property property)
        {
            var getter = new Get();
            LanguageElement nodeToAdd = null;
            Set setter = property.Setter;
            // create return statement if setter instance consist of only assignment statement
            if (setter != null && setter.NodeCount == 1 && setter.Nodes[0] is Assignment assignment && assignment.LeftSide != null)
            {
                nodeToAdd = new Return(assignment.LeftSide.Clone() as Expression);
            }
            AddAccessorBody(getter, nodeToAdd);
            return getter;
        }

        /// <summary>
        /// Builds a setter with a `value` parameter of the property's type. A getter made of a
        /// single return of a field reference, such as `return _count`, gives `_count = value`. A
        /// single return of a reference that is not a field gives a throw. Any other getter shape
        /// leaves nodeToAdd null, which AddAccessorBody also turns into a throw.
        /// </summary>
        static LanguageElement GetSetterNode(Property property)
        {
            var setter = new Set();
            setter.AddParameter(new Param(property.MemberType, STR_Value));
            LanguageElement nodeToAdd = null;
            Get getter = property.Getter;
            // create assignment statement if getter instance contains only return statement having left side as a field reference
            if (getter != null && getter.NodeCount == 1 && getter.Nodes[0] is Return retStatement && retStatement.Expression is ElementReferenceExpression)
            {
                if (retStatement.Expression.GetDeclaration(false) is IFieldElement)
                {
                    nodeToAdd = new Assignment()
                    {
                        LeftSide = retStatement.Expression.Clone() as Expression,
                        Expression = new SnippetExpression(STR_Value)
                    };
                }
                else
                {
                    nodeToAdd = GetThrowNode();
                }
            }
            AddAccessorBody(setter, nodeToAdd);
            return setter;
        }

        /// <summary>
        /// The exception type name is unqualified, which is why both Apply paths declare a
        /// reference to the System namespace.
        /// </summary>
        static Throw GetThrowNode()
        {
            // Native C++ gets a bare `throw` with no expression and no exception type.
            if (CodeRush.Language.IsNativeCPlusPlus)
            {
                return new Throw();
            }

            var throwNode = new Throw();
            var exceptionTypeRef = new TypeReferenceExpression("NotImplementedException");
            // Managed C++ needs its managed creation form; every other language uses an ordinary
            // object creation.
            if (CodeRush.Language.IsCPlusPlus)
            {
                throwNode.Expression = new ManagedObjectCreationExpression(exceptionTypeRef);
            }
            else
            {
                throwNode.Expression = new ObjectCreationExpression(exceptionTypeRef);
            }
            return throwNode;
        }

        /// <summary>
        /// True when the Return found in the getter's children yields an expression declared as a
        /// readonly field. IsAvailable uses this to refuse a setter, because that field cannot be
        /// assigned from a setter.
        /// </summary>
        static bool IsReadOnlyFieldDeclaration(Property property)
        {
            Get getter = property.Getter;
            if (getter != null)
            {
                if (getter.FindChildByElementType(LanguageElementType.Return) is Return retStatement && retStatement.Expression != null)
                {
                    if (retStatement.Expression.GetDeclaration(false) is IFieldElement fieldElement && fieldElement.IsReadOnly)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Refuses whenever any text is selected. Otherwise it accepts when the caret lies in the
        /// property name or the property's start word range. It also accepts when the caret sits
        /// exactly at the start or end of the first accessor, or inside a readonly or writeonly
        /// range.
        /// </summary>
        static bool IsValidSelection(Property property, TextViewSelection selection, SourcePoint caret)
        {
            if (property == null || selection == null)
            {
                return false;
            }

            if (selection.Exists)
            {
                return false;
            }
            if (property.NameRange.Contains(caret))
            {
                return true;
            }
            var range = CodeRush.Source.GetStartWordRange(property);
            if (range.Contains(caret))
            {
                return true;
            }
            // The getter is used when present, otherwise the setter, and only that one accessor's
            // bounds are tested. A property with neither accessor is refused here.
            PropertyAccessor methodElement = (PropertyAccessor)property.Getter ?? property.Setter;
            if (methodElement == null)
            {
                return false;
            }
            if (methodElement.Range.Start == caret)
            {
                return true;
            }
            if (methodElement.Range.End == caret)
            {
                return true;
            }
            // An empty range means the property has no such part, so Contains is tested only on a
            // range that is not empty.
            SourceRange readOnlyRange = property.ReadOnlyRange;
            if (!readOnlyRange.IsEmpty && readOnlyRange.Contains(caret))
            {
                return true;
            }
            SourceRange writeOnlyRange = property.WriteOnlyRange;
            if (!writeOnlyRange.IsEmpty && writeOnlyRange.Contains(caret))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tells whether the refactoring provider is available in given context.
        /// </summary>
        /// <param name="ea">RefactoringEventArgs which contains context information.</param>
        /// <returns>Returns true if the provider is available in given context and can be executed; otherwise returns false.</returns>
        public static bool IsAvailable(CheckContentAvailabilityEventArgs ea, Accessor accessor)
        {
            Property activeProperty = GetActiveProperty(ea.Element);
            if (activeProperty == null)
            {
                return false;
            }

            // A setter is offered only when none exists and the getter does not return a readonly
            // field.
            if (accessor == Accessor.Setter && activeProperty.Setter != null)
            {
                return false;
            }

            if (accessor == Accessor.Setter && IsReadOnlyFieldDeclaration(activeProperty))
            {
                return false;
            }

            // Any accessor value other than Setter is treated as a getter request, so a getter is
            // offered only when none exists.
            if (accessor != Accessor.Setter && activeProperty.Getter != null)
            {
                return false;
            }

            // The modifier check runs after the accessor checks; any one failing check makes the
            // provider unavailable.
            if (!AreValidProperties(activeProperty))
            {
                return false;
            }
            if (!IsValidSelection(activeProperty, ea.TextView.Selection, ea.Caret))
            {
                return false;
            }
            // Properties declared inside an interface of any kind are refused, and so are
            // properties that implement an interface member.
            if (activeProperty.GetParent(LanguageElementType.Interface, LanguageElementType.ManagedInterface, LanguageElementType.UnmanagedInterface) != null)
            {
                return false;
            }

            if (SourceModelUtils.IsInterfaceImplementedMember(activeProperty))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts the generated text into the existing block instead of rebuilding the property. A
        /// getter goes at the block start and a setter at the block end, so the getter always comes
        /// before an existing setter.
        /// </summary>
        static void ApplyCSharp(ApplyContentEventArgs ea, Accessor accessor)
        {
            var activeProperty = GetActiveProperty(ea.Element);
            if (activeProperty == null)
            {
                return;
            }

            LanguageElement nodeToAdd = accessor == Accessor.Setter ? GetSetterNode(activeProperty) : GetGetterNode(activeProperty);
            string codeToInserted = CodeRush.CodeMod.GenerateCode(nodeToAdd, true);
            SourcePoint insertPos = accessor == Accessor.Getter ? activeProperty.BlockCodeRange.Start :
                activeProperty.BlockCodeRange.End;
            // The cloned range is bound to the document before the insertion and unbound after
            // formatting, so Format covers the property as it stands after the new text is in.
            SourceRange propertyRange = activeProperty.Range.Clone();
            propertyRange.BindToCode(ea.TextDocument);
            CodeRush.TextExpansions.Insert(ea.TextDocument, insertPos, codeToInserted, false, true);
            // The whole property is laid out: on a one-line property the accessor after the new
            // getter and the closing brace go to lines of their own.
            ea.TextDocument.Format(propertyRange);
            propertyRange.RemoveBinding();
            // Needed for the unqualified NotImplementedException that the throw body may contain.
            CodeRush.Source.DeclareNamespaceReference("System");
        }

        /// <summary>
        /// Applies the refactoring.
        /// </summary>
        /// <param name="ea">RefactoringEventArgs which contains last-minute context information.</param>
        public static void Apply(ApplyContentEventArgs ea, Accessor accessor)
        {
            // For C#, adding the getter (or setter) to the end of the property will automatically turn it
            // into an auto property. So we need to perform this differently.
            if (CodeRush.Language.IsCSharp)
            {
                ApplyCSharp(ea, accessor);
                return;
            }

            // For languages other than C#, the whole property is regenerated from an edited clone.
            var originalProperty = GetActiveProperty(ea.Element);
            if (originalProperty == null)
            {
                return;
            }

            // Build the accessor and clone
            var modifiedProperty = (Property)originalProperty.Clone();

            if (accessor == Accessor.Setter)
            {
                modifiedProperty.AddNode(GetSetterNode(originalProperty));
                // With a setter added, the property can no longer be marked read-only.
                modifiedProperty.IsReadOnly = false;
            }
            else
            {
                // The setter is taken out and added back after the new getter, so the generated
                // code lists the getter first.
                Set setter = modifiedProperty.Setter;
                if (setter != null)
                {
                    modifiedProperty.RemoveNode(setter);
                }
                modifiedProperty.AddNode(GetGetterNode(originalProperty));
                // With a getter added, the property can no longer be marked write-only.
                modifiedProperty.IsWriteOnly = false;
                if (setter != null)
                {
                    modifiedProperty.AddNode(setter);
                }
            }

            // Generate the code and replace the original
            string code = CodeRush.CodeMod.GenerateCode(modifiedProperty, true);

            // The original range is cloned before its text is deleted, and the regenerated code is
            // inserted at that range's start.
            SourceRange propertyRange = originalProperty.Range.Clone();
            ea.TextDocument.DeleteText(propertyRange);
            CodeRush.TextExpansions.Insert(ea.TextDocument, propertyRange.Start, code, false, true);

            // Native C++ throw bodies name no exception type, so no System reference is declared
            // for them.
            if (!CodeRush.Language.IsNativeCPlusPlus)
            {
                CodeRush.Source.DeclareNamespaceReference("System");
            }
        }
    }
}
