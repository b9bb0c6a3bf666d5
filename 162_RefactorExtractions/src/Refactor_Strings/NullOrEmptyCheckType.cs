/*
 * Lists the kinds of null-or-empty check; Unknown, being zero, is the default value.
 */
namespace Refactor_Strings {
    /// <summary>
    /// Типы операторов.
    /// </summary>
    public enum NullOrEmptyCheckType {
        Unknown,
        StringReferenceNull,
        StringReferenceEmpty,
        IntReferenceAndZero,
        IntReferenceAndOne
    }
} 
