/*
 * Lists the two code-behind languages, C# and Visual Basic, as plain enum values.
 */
namespace Refactor_MoveToCodeBehind {
    public enum CodingLanguages { CSharp, VisualBasic };
}
