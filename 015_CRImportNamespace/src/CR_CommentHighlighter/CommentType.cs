/*
 * Declares two enums: the kinds of tagged comment, and the parts a comment token is split into.
 */
namespace CR_CommentHighlighter {
    enum CommentTypeEnum {
        TODO,
        HACK,
        UNDONE
    }

    enum CommentTokenType {
        LeadingChars, TokenType, TrailingChars, CommentText
    }
}
