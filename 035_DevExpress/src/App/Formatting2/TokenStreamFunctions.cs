/*
 * Computes the column where a token starts by walking backwards over the tokens before it, and
 * wraps token content lookup as an F# function. Both hand the actual measuring to members of the
 * passed SyntaxTokenStream.
 */
namespace App.Formatting2
{
    using DevExpress.CodeRush.Formatting.Core;
    using Microsoft.CodeAnalysis;
    using Microsoft.FSharp.Core;
    using System;

    internal static class TokenStreamFunctions
    {
        internal static int GetColumnBeforeToken<TTriviaInfo>(SyntaxTokenStream @this, ISyntaxTokenStream stream, ITokenInfo info, FSharpFunc<Tuple<ITokenInfo, ITokenInfo>, TTriviaInfo> getTriviaInfo, int column) where TTriviaInfo : ITriviaInfo
        {
            // Each pass adds the trivia between the previous and current token, then the previous
            // token's length, and steps one token back. It stops at a previous token with RawKind
            // 0, at trivia where containsLineBreaks holds, or when getTokenLength returns true as
            // its second item. Example: column 0, trivia worth 1 and a length of 3 with the flag
            // set gives 4.
            while (true)
            {
                ITokenInfo previous = info.GetPrevious();
                TTriviaInfo trivia = getTriviaInfo.Invoke(new Tuple<ITokenInfo, ITokenInfo>(previous, info));
                SyntaxToken token = previous.Token;
                if (token.RawKind == 0)
                {
                    return (column + @this.calcSpaces(trivia));
                }
                if (@this.containsLineBreaks(trivia))
                {
                    return (column + @this.calcSpaces(trivia));
                }
                int num = column + @this.calcSpaces(trivia);
                Tuple<int, bool> tuple = @this.getTokenLength(stream, previous.Token);
                int item = tuple.Item1;
                if (tuple.Item2)
                {
                    return (num + item);
                }
                column = num + item;
                info = previous;
            }
        }

        internal static FSharpFunc<ITokenInfo, TokenContentInfo> CreateTokenContentMapper(SyntaxTokenStream @this, ISyntaxTokenStream stream)
        {
            return FSharpFunc<ITokenInfo, TokenContentInfo>.FromConverter(token => @this.getTokenContentInfo(stream, token));
        }
    }
}
