/*
 * Declares a single call, Handle, which takes no arguments and returns a string.
 */
namespace DevExpress.CodeRush.Intellisense {
    public interface ICommittedCharacterHandler {
        string Handle();
    }
}
