using DevExpress.CodeRush.StructuralParser;

namespace Refactor_WidenScope {
    // The plug-in's own lookups.
    public partial class WidenScopePlugIn {
        /// <summary>The local the element is, or the one it stands in (its type, name or initializer).</summary>
        Variable GetActiveVariable(LanguageElement element) {
            if (element == null)
                return null;
            return element as Variable ?? element.GetParentStatementOrVariable() as Variable;
        }
        /// <summary>
        /// Whether the initialization stays where the declaration was, in the loop that holds it: the loop
        /// uses the variable (each pass starts from the initial value), or the initializer reads what the loop
        /// declares before the variable.
        /// </summary>
        bool AreReferencesUsesInLoop(Variable variable, Expression expression) {
            if (variable == null || expression == null)
                return false;
            LanguageElement loop = variable.ParentLoop;
            if (loop == null)
                return false;
            LanguageElementCollection references = new ReferenceSearcher().FindReferences(loop, variable);
            if (references != null && references.Count > 0)
                return true;
            return !AreValidExpressionReferences(variable, expression);
        }
    }

    public partial class PromoteToFieldPlugIn {
        /// <summary>The variable the element is, or the one it stands in (its type, name or initializer).</summary>
        BaseVariable GetActiveVariable(LanguageElement element) {
            if (element == null)
                return null;
            return element as BaseVariable ?? element.GetParentStatementOrVariable() as BaseVariable;
        }
        /// <summary>
        /// Whether the local can become a field of the type around it: a statement of a member's body (not
        /// the variable of a statement's head: foreach, using, catch, fixed), in a class, struct or module.
        /// </summary>
        bool IsValidParent(BaseVariable variable) {
            if (variable == null || variable.Parent == null || variable.IsDetailNode)
                return false;
            if (variable.GetParentMethodOrPropertyOrEvent() == null)
                return false;
            TypeDeclaration type = variable.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            return type != null && !(type is Interface);
        }
    }
}
