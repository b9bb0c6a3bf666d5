using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Statements
{
    public partial class ConditionalToIfPlugIn
    {
        /// <summary>
        /// Available on a conditional expression (the caret in its available range, or the whole
        /// conditional or its parentheses selected) that is not an output expression of a page,
        /// or on a call of Visual Basic's IIf (the caret on its name, or the whole call selected).
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            TextViewSelection selection = ea.TextView == null ? null : ea.TextView.Selection;
            ConditionalExpression conditional = GetConditionalExpression(ea.Element);
            if (conditional != null && !IsPartOfRazorOutputExpression(conditional) && IsValidSelection(conditional, selection, ea.Caret))
                return RefactoringAvailability.Available;
            if (AvailableOnIIfMethodCall(ea.Element, selection, ea.Caret))
                return RefactoringAvailability.Available;
            return RefactoringAvailability.NotAvailable;
        }
    }
}
