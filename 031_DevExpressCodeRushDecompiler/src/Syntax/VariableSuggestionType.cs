/*
 * Values start at 1, so default(VariableSuggestionType), which is 0, matches none of the named
 * members.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    internal enum VariableSuggestionType {
        Type = 1,
        MemberAssignment = 2,
        UsageContext = 3,
        ReturnContext = 4,
        Pdb = 5,
        Argument = 6,
    }
}
