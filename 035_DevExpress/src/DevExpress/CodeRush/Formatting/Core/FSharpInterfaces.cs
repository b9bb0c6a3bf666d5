/*
 * Declares the contracts for formatting Roslyn documents. A provider maps a relative path to
 * FormattingOptions, and a service formats documents with those options. A token stream exposes
 * tokens by index, together with the trivia between pairs of tokens, their columns and their text.
 * ITokenInfo and ITriviaInfo each refer back to their owning ISyntaxTokenStream, so moving to
 * neighboring tokens and replacing trivia go through that stream. ISyntaxTreeInfo offers token
 * enumeration and column lookups over the tree.
 */
namespace DevExpress.CodeRush.Formatting.Core
{
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.Text;
    using Microsoft.FSharp.Core;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface IFormattingOptionsProvider
    {
        FormattingOptions GetOptions(string relativePath);
    }

    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface IFormattingService
    {
        void FormatActiveDocument();
        /// <summary>
        /// Roslyn Document instances are immutable, so callers must use the returned Document; the
        /// argument is not changed in place.
        /// </summary>
        Document FormatDocument(Document doc);
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        Document FormatDocumentWithOptions(Document doc, FormattingOptions options);
    }

    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface ISyntaxTokenStream
    {
        /// <summary>
        /// Trivia can be addressed either by its integer index or by a SyntaxToken; both overloads
        /// take the replacement as an ITriviaInfo.
        /// </summary>
        void ChangeTrivia(int triviaTokenIndex, ITriviaInfo newTrivia);
        void ChangeTrivia(SyntaxToken triviaToken, ITriviaInfo newTrivia);
        int GetCurrentColumn(SyntaxToken token);
        int GetCurrentColumn(ITokenInfo tokenInfo);
        ITokenContentInfo GetTokenContentInfo(SyntaxToken token);
        int GetTokenIndex(SyntaxToken token);
        ITokenInfo GetTokenInfo(SyntaxToken token);
        int GetSourceColumn(SyntaxToken token);
        int GetSourceColumn(ITokenInfo tokenInfo);
        int GetSourceTreeColumn(int triviaIndex, SyntaxToken token);
        string GetSourceText(SyntaxToken token1, SyntaxToken token2);
        ITriviaInfo GetTriviaInfo(int triviaTokenIndex);
        /// <summary>
        /// Trivia is identified by the pair of tokens that surround it, which matches Token1 and
        /// Token2 on ITriviaInfo.
        /// </summary>
        ITriviaInfo GetTriviaInfo(ITokenInfo leadingTokenInfo, ITokenInfo trailingTokenInfo);
        ITriviaInfo GetTriviaInfo(SyntaxToken leadingToken, SyntaxToken trailingToken);
        bool IsMultiLineToken(SyntaxToken token);
        string ToFullString();
        string ToFullStringWithLeadingAndTrailing();
        ITokenInfo GetPrevTokenInfo(ITokenInfo currentToken);
        ITokenInfo GetNextTokenInfo(ITokenInfo currentToken);
        SyntaxToken GetToken(int index);
        int Count { get; }
        int TabSize { get; set; }
    }

    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface ISyntaxTreeInfo
    {
        int GetColumn(int triviaIndex, SyntaxToken syntaxToken);
        IEnumerable<SyntaxToken> GetAllTokens();
        string GetText(SyntaxToken current, SyntaxToken next);
        /// <summary>
        /// Unlike GetAllTokens, this limits enumeration to the tokens within the given TextSpan.
        /// </summary>
        IEnumerable<SyntaxToken> GetTokens(TextSpan span);
        bool IsFirst(SyntaxToken token);
        bool IsLast(SyntaxToken token);
    }

    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface ITokenContentInfo
    {
        bool IsMultiLine { get; }
        int Length { get; }
    }

    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface ITokenInfo
    {
        ITokenInfo GetNext();
        ITokenInfo GetPrevious();
        int Index { get; }
        ISyntaxTokenStream Stream { get; }
        SyntaxToken Token { get; }
    }

    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface ITriviaInfo
    {
        int GetSpaces();
        string ToFullString();
        bool ContainsLineBreaks { get; }
        ISyntaxTokenStream Stream { get; }
        SyntaxToken Token1 { get; }
        SyntaxToken Token2 { get; }
    }
}
