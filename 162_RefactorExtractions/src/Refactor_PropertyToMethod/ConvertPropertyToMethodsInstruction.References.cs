using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_PropertyToMethod
{
    /// <summary>The instruction's lookups of a use of the property.</summary>
    internal partial class ConvertPropertyToMethodsInstruction
    {
        /// <summary>
        /// The code that takes the place of a use of the property: a setter call where the use is
        /// assigned, else a getter call. replaceRange is the text it replaces, replaced the element it
        /// stands for (the assignment, or the reference itself); null where the use stays as it is.
        /// </summary>
        LanguageElement GetMethodCallForReference(FileChangeCollection changeCollection, Property declaration, LanguageElement reference, out SourceRange replaceRange, out LanguageElement replaced)
        {
            replaceRange = SourceRange.Empty;
            replaced = reference;
            if (declaration == null || reference == null)
                return null;
            ElementBuilder elementBuilder = ElementBuilderFactory.CreateElementBuilder();
            LanguageElement methodCall;
            GetMethodCallCode(changeCollection, declaration, reference, out replaceRange, out methodCall, elementBuilder, GetAssignment(reference), out replaced);
            return methodCall;
        }

        /// <summary>The assignment (statement or expression) whose left side is the reference; null where it is only read.</summary>
        static LanguageElement GetAssignment(LanguageElement reference)
        {
            LanguageElement parent = reference.Parent;
            if (parent is Assignment && ((Assignment)parent).LeftSide == reference)
                return parent;
            if (parent is AssignmentExpression && ((AssignmentExpression)parent).LeftSide == reference)
                return parent;
            return null;
        }

        /// <summary>
        /// What the setter is called on: the setter method's name (linked with the other names of it
        /// unless for a preview), after the assigned reference's qualifier ("obj.P = 1" calls obj.SetP).
        /// </summary>
        Expression GetCallSource(Property declaration, LanguageElement reference, LanguageElement assignment)
        {
            string setterMethodName = DeclarationsHelper.GetMethodName(declaration, _Options.SetterMethodPrefix);
            if (!ForPreview)
                setterMethodName = Utils.GenerateMultiLinkTag(setterMethodName, Propagation.WholeBlock, STR_SetterMethodName);
            return GetCallSourceFromAssignment(assignment, setterMethodName);
        }
    }
}
