/*
 * Builds the leading and trailing trivia lists that go around a formatted element, and turns
 * alignment kinds into indentation trivia. getTrivia fixes the lead and trail space settings and
 * returns a curried function taking a wrap option, an alignment pair and a length flag, which ends
 * in matchAndGetTrivia. That method chooses, for each side, between the getSpaces result for its
 * setting and the getWrap result for the alignment.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace DevExpress.CodeRush.Formatting.Core
{
    public static partial class FormattingDomainHelpers
    {
        #region UserTrivia
        public static UserTrivia toUserTrivia(AlignKind kind, int ind)
        {
            // Tags 1 to 4 each pick a specific base; any other tag, including 0, falls back to
            // Exp, so Tag 3 with ind 4 yields Indent(Decl, 4).
            switch (kind.Tag)
            {
                case 1:
                    return UserTrivia.NewIndent(Tuple.Create<BasedOnKind, int>(DomainHelpers.Stmt, ind));
                case 2:
                    return UserTrivia.NewIndent(Tuple.Create<BasedOnKind, int>(DomainHelpers.DeclName, ind));
                case 3:
                    return UserTrivia.NewIndent(Tuple.Create<BasedOnKind, int>(DomainHelpers.Decl, ind));
                case 4:
                    return UserTrivia.NewIndent(Tuple.Create<BasedOnKind, int>(DomainHelpers.FirstItem, ind));
                default:
                    return UserTrivia.NewIndent(Tuple.Create<BasedOnKind, int>(DomainHelpers.Exp, ind));
            }
        }
        #endregion
        #region Trivia Helpers
        public static Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>> matchAndGetTrivia(FSharpList<UserTrivia> getWrapBeforeTrailing, SpacesKind leadSpace, SpacesKind trailSpace, WrapOption wrap, AlignKind align_0, int align_1, bool isLong)
        {
            // WrapIfLong wraps only when isLong is true; a short element gets spaces on both
            // sides, the same result as the final fallback.
            WrapOption.WrapIfLong wrapIfLong = wrap as WrapOption.WrapIfLong;
            if (wrapIfLong != null)
            {
                if (!isLong)
                    return Tuple.Create<FSharpList<UserTrivia>, FSharpList<UserTrivia>>(getSpaces(leadSpace), getSpaces(trailSpace));
                // Item tag 1 keeps the leading spaces and puts the wrap in the trailing slot; any
                // other tag moves the wrap to the leading slot and uses the precomputed
                // trailing-space list after it.
                return wrapIfLong.item.Tag == 1
                    ? Tuple.Create<FSharpList<UserTrivia>, FSharpList<UserTrivia>>(getSpaces(leadSpace), getWrap(align_0, align_1))
                    : Tuple.Create<FSharpList<UserTrivia>, FSharpList<UserTrivia>>(getWrap(align_0, align_1), getWrapBeforeTrailing);
            }
            // Wrap applies the same tag split as WrapIfLong but ignores isLong.
            WrapOption.Wrap wrapAlways = wrap as WrapOption.Wrap;
            if (wrapAlways != null)
            {
                return wrapAlways.item.Tag == 1
                    ? Tuple.Create<FSharpList<UserTrivia>, FSharpList<UserTrivia>>(getSpaces(leadSpace), getWrap(align_0, align_1))
                    : Tuple.Create<FSharpList<UserTrivia>, FSharpList<UserTrivia>>(getWrap(align_0, align_1), getWrapBeforeTrailing);
            }
            // Any other wrap option ignores the alignment and the length flag.
            return Tuple.Create<FSharpList<UserTrivia>, FSharpList<UserTrivia>>(getSpaces(leadSpace), getSpaces(trailSpace));
        }

        public static FSharpFunc<WrapOption, FSharpFunc<Tuple<AlignKind, int>, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>>> getTrivia(SpacesKind _arg1_0, SpacesKind _arg1_1)
        {
            // Computed once per getTrivia call and shared by every closure it returns, so repeated
            // applications reuse the same trailing list.
            FSharpList<UserTrivia> getWrapBeforeTrailing = getSpaces(_arg1_1);
            return FSharpFunc<WrapOption, FSharpFunc<Tuple<AlignKind, int>, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>>>.FromConverter(delegate (WrapOption wrap)
            {
                return FSharpFunc<Tuple<AlignKind, int>, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>>.FromConverter(delegate (Tuple<AlignKind, int> tupledArg)
                {
                    AlignKind a = tupledArg.Item1;
                    int b = tupledArg.Item2;
                    // The alignment pair is unpacked before the length flag is supplied, so a
                    // partially applied function already holds a and b.
                    return FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>.FromConverter(delegate (bool isLong)
                    {
                        return matchAndGetTrivia(getWrapBeforeTrailing, _arg1_0, _arg1_1, wrap, a, b, isLong);
                    });
                });
            });
        }
        #endregion
    }
}
