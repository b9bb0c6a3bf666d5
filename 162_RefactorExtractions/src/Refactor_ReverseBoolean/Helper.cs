/*
 * Starts the Rename refactoring on a declaration found at the caret by name. It reparses changed
 * text, moves the caret to the start of the declaration's name, refreshes the smart-tag context
 * and runs the provider as a nested one if it reports itself available.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
namespace Refactor_ReverseBoolean
{
    class Helper
    {
        public static void ApplyRenameRefactoring(string declarationName)
        {
            CodeRush.Source.ParseIfTextChanged();
            IElement element = CodeRush.Source.GetDeclarationAtCaret(declarationName);
            // When no declaration matches, nothing happens and no error is raised.
            if (element != null)
            {
                CodeRush.Caret.MoveTo(element.FirstNameRange.Start);
                RefactoringProviderBase renameRefactoring = CodeRush.Refactoring.Get("Rename");
                CodeRush.SmartTags.UpdateContext();
                if ((renameRefactoring != null) && renameRefactoring.IsAvailable)
                {
                    try
                    {
                        renameRefactoring.IsNestedProvider = true;
                        renameRefactoring.Execute();
                    }
                    finally
                    {
                        // Runs in finally so the nested flag is cleared even if Execute throws.
                        renameRefactoring.IsNestedProvider = false;
                    }
                }
            }
        }
    }
}
