/*
 * Generates candidate identifier names for a Roslyn type symbol, optionally completing a prefix
 * the user has already typed. Suggest wraps the symbol in TypeSymbolWrapper, cleans the prefix and
 * passes both to SuggestInternal, which chooses the output case and removes duplicates.
 * GenerateInternal first tries to read the prefix as an abbreviation of the type name's parts and
 * otherwise falls back to GenerateInternalCore. The core splits the type name into case-delimited
 * parts, builds suffix combinations with Combinate and attaches the prefix through WithPrefix.
 * Suggest then applies the length filter, reserved-word handling and per-type default names to the
 * resulting sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Extensions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Suggester
{
    public abstract class NameSuggester
    {
        /// <summary>
        /// Reads the naming-relevant facts of a type symbol once, so the generators work with plain
        /// properties instead of querying the symbol.
        /// </summary>
        class TypeSymbolWrapper
        {
            const string STR_INTERFACE_PREFIX = "I";

            /// <summary>
            /// Interfaces lose one leading I, so IComparer becomes Comparer. Array symbols are
            /// named from their display string, cut after the last dot, so System.String[] becomes
            /// String[].
            /// </summary>
            static string NormalizeName(ITypeSymbol symbol)
            {
                string result = symbol.Name;
                if (symbol.TypeKind == Microsoft.CodeAnalysis.TypeKind.Interface && result.StartsWith(STR_INTERFACE_PREFIX))
                    result = result.Substring(1);
                if (symbol.Kind == SymbolKind.ArrayType)
                {
                    result = symbol.ToString();
                    if (!string.IsNullOrEmpty(result))
                    {
                        int pos = result.LastIndexOf('.');
                        if (pos > -1)
                            result = result.Substring(pos + 1);
                    }
                }
                return result;
            }

            public TypeSymbolWrapper(ITypeSymbol symbol)
            {
                Name = NormalizeName(symbol);
                FullName = symbol.GetFullName();
                if (symbol is INamedTypeSymbol namedTypeSymbol)
                {
                    // ArgumentsNames stays null unless the type is a named type with type
                    // arguments, and HasGenericParameters checks for that. When set, it is a lazy
                    // query that normalizes the arguments again on each enumeration and drops
                    // blank names.
                    if (!namedTypeSymbol.TypeArguments.IsDefaultOrEmpty)
                        ArgumentsNames = namedTypeSymbol.TypeArguments.Select(NormalizeName).Where(x => !string.IsNullOrWhiteSpace(x));
                }
                IsArray = symbol.Kind == SymbolKind.ArrayType;
                IsIEnumerable = symbol.IsIEnumerable();
                IsIDictionary = symbol.IsIDictionary();
                IsClass = symbol.TypeKind == Microsoft.CodeAnalysis.TypeKind.Class;
                IsBuiltInType = symbol.IsBuiltInTypeForAllLanguages();
            }
            public string Name { get; }
            public string FullName { get; }
            public bool IsClass { get; }
            public bool IsBuiltInType { get; }
            public bool IsArray { get; }
            public bool IsIEnumerable { get; }
            public bool IsIDictionary { get; }
            public IEnumerable<string> ArgumentsNames { get; }

            public bool HasGenericParameters { get { return ArgumentsNames != null && ArgumentsNames.Any(); } }
        }

        /// <summary>
        /// Describes the typed prefix: whether it is blank, whether it contains any letter, and the
        /// case style of its first letter. A blank prefix keeps the defaults of UpperCamel and no
        /// letters.
        /// </summary>
        struct Affix
        {
            bool empty;
            bool hasLetters;
            string value;
            CaseKind caseKind;

            public Affix(string value)
            {
                this.value = value;
                empty = string.IsNullOrWhiteSpace(value);
                caseKind = CaseKind.UpperCamel;
                hasLetters = false;
                if (!empty)
                {
                    // Only the first letter decides the case kind, so a prefix such as _myVar is
                    // classified by its m.
                    caseKind = value.FirstOrDefault(char.IsLetter).ToString().CaseKind();
                    hasLetters = value.Any(char.IsLetter);
                }
            }

            public bool IsEmpty { get { return empty; } }
            public string Value { get { return value; } }
            public bool HasLetters { get { return hasLetters; } }
            public CaseKind CaseKind { get { return caseKind; } }

            public override string ToString()
            {
                return Value;
            }
        }

        /// <summary>
        /// Returns an empty sequence for a null symbol, for a type whose normalized name is blank,
        /// or for a full name listed in TypeNamesToSkip. The length, reserved-word and default-name
        /// steps are deferred LINQ queries, so they run only when the caller enumerates the result.
        /// </summary>
        public static IEnumerable<string> Suggest(ITypeSymbol typeSymbol, NameSuggesterOptions options = null, string prefix = null)
        {
            IEnumerable<string> emptyResult = Enumerable.Empty<string>();
            if (typeSymbol == null)
                return emptyResult;
            TypeSymbolWrapper wrapper = new TypeSymbolWrapper(typeSymbol);
            if (string.IsNullOrWhiteSpace(wrapper.Name))
                return emptyResult;
            if (options == null)
                options = new NameSuggesterOptions();
            if (options.TypeNamesToSkip != null && options.TypeNamesToSkip.Any() && options.TypeNamesToSkip.Contains(wrapper.FullName))
                return emptyResult;
            if (!string.IsNullOrWhiteSpace(prefix))
            {
                if (!options.AllowNumbers)
                    prefix = prefix.TrimNumbers();
                else
                    prefix = prefix.TrimLeadingNumbers();
                if (!options.AllowUnderscores)
                    prefix = prefix.TrimUnderscores();
            }
            IEnumerable<string> result = SuggestInternal(wrapper, options, new Affix(prefix));
            if (options.MinLength > 0)
                result = result.Where(x => x.Length >= options.MinLength);
            if (options.Reserved != null && options.Reserved.Any())
            {
                if (options.SkipReserved)
                    result = result.Where(x => !options.Reserved.Contains(x));
                else if (!string.IsNullOrWhiteSpace(options.Escaper))
                    result = result.Select(x => !options.Reserved.Contains(x) ? x : options.Escaper + x);
            }
            IList<string> additionalResult;
            // Per-type default names come first, and Union drops any generated candidate equal to
            // one of them. Defaults are added after the filters, so MinLength and the
            // reserved-word rules do not apply to them.
            if (options.DefaultNamesForTypes != null && options.DefaultNamesForTypes.Any() && options.DefaultNamesForTypes.TryGetValue(wrapper.FullName, out additionalResult))
                result = additionalResult.Union(result);
            return result;
        }

        /// <summary>
        /// The output case follows the prefix's first letter unless IgnorePrefixCase is set or the
        /// prefix has no letters, in which case options.Case is used. ToCaseKind may give several
        /// spellings per candidate, and the culture-aware Distinct collapses repeats across
        /// candidates.
        /// </summary>
        static IEnumerable<string> SuggestInternal(TypeSymbolWrapper typeWrapper, NameSuggesterOptions options, Affix prefix)
        {
            CaseKind outputKind = options.Case;
            if (!options.IgnorePrefixCase && prefix.HasLetters)
                outputKind = prefix.CaseKind;
            return GenerateInternal(typeWrapper, options, prefix).SelectMany(x => x.ToCaseKind(outputKind)).Distinct(StringComparer.CurrentCulture);
        }

        /// <summary>
        /// A prefix with letters is first tried as an abbreviation of the type's name parts, and
        /// the core generator runs only when that yields nothing. A prefix without letters goes
        /// straight to the core.
        /// </summary>
        static IEnumerable<string> GenerateInternal(TypeSymbolWrapper typeWrapper, NameSuggesterOptions options, Affix prefix)
        {
            if (prefix.HasLetters)
            {
                IEnumerable<string> typeNamePartsResult = SplitByCase(typeWrapper.Name, options);
                if (typeNamePartsResult.Any())
                {
                    IEnumerable<string> result = MatchAbbreviations(prefix.Value, typeNamePartsResult.ToList(), options);
                    if (result.Any())
                        return result;
                }
            }
            return GenerateInternalCore(typeWrapper, options, prefix);
        }


        /// <summary>
        /// Without a prefix this returns Combinate's suffix chain, and a letterless prefix is
        /// simply placed in front of that chain. A prefix with letters is matched against the parts
        /// so that its typed tail is completed by the part it begins.
        /// </summary>
        static IEnumerable<string> GenerateInternalCore(TypeSymbolWrapper typeWrapper, NameSuggesterOptions options, Affix prefix)
        {
            IEnumerable<string> typeNamePartsResult = SplitByCase(typeWrapper.Name, options);
            IEnumerable<string> emptyResult = Enumerable.Empty<string>();
            if (!typeNamePartsResult.Any())
                return emptyResult;
            List<string> typeNameParts = typeNamePartsResult.ToList();
            if (prefix.IsEmpty)
                return Combinate(typeNameParts);
            if (!prefix.HasLetters)
                return WithPrefix(prefix.Value, Combinate(typeNameParts));
            string input = prefix.Value;
            // Indexes of the parts that occur anywhere in the prefix, ignoring case.
            List<int> indexes = typeNameParts.Select((_, i) => i).Where(i => input.OrdinalIgnoreCaseContains(typeNameParts[i])).ToList();
            bool trimFirstWasPerformed = false;
            if (indexes.Count > 0)
            {
                // Each matched part that does not end the prefix is rewritten inside it with the
                // part's own casing, so for FileStreamReader the prefix streamX becomes StreamX.
                // The search uses the lowercased part, so an occurrence typed in mixed case is
                // left as it is.
                foreach (int index in indexes)
                {
                    string str = typeNameParts[index];
                    if (!input.OrdinalIgnoreCaseEndsWith(str))
                    {
                        int caseInsensitiveIndex = input.IndexOf(str.ToLowerInvariant());
                        if (caseInsensitiveIndex >= 0)
                        {
                            string s = input.Substring(caseInsensitiveIndex, str.Length);
                            if (!str.OrdinalEquals(s))
                                input = input.Substring(0, caseInsensitiveIndex) + str + input.Substring(caseInsensitiveIndex + s.Length);
                        }
                    }
                }
                string abbr = string.Join("", indexes.Select(i => typeNameParts[i]));
                // If the matched parts, joined together, do not end the prefix, only the parts
                // after the last matched one are kept for completion, so streamX leaves just
                // Reader. If the last matched part is already the final part, nothing remains to
                // complete and no names are returned.
                if (!input.OrdinalIgnoreCaseEndsWith(abbr))
                {
                    int lastIndex = indexes.Max();
                    if (lastIndex == typeNameParts.Count - 1)
                        return emptyResult;
                    trimFirstWasPerformed = true;
                    typeNameParts = typeNameParts.Skip(lastIndex + 1).ToList();
                }
            }
            // Finds the part that begins with the longest tail of the input and splits the input
            // into a head and that tail. For parts File, Stream, Reader and the input myStr, the
            // tail Str selects Stream and the head is my.
            if (TryFindLastItemStartsWithInputTail(typeNameParts, input, out int startIndex, out int delta))
            {
                string lastItem = typeNameParts[startIndex];
                string inputTail = input.Substring(input.Length - delta);
                string head = input.Substring(0, input.Length - delta);
                // lastItemWasMatched means the tail begins the final part. lastItemIsSimilar means
                // the tail spells the whole part, ignoring case. lastItemDoesntEqualInputTaiil
                // holds exact ordinal equality.
                bool lastItemWasMatched = startIndex == typeNameParts.Count - 1;
                bool lastItemIsSimilar = lastItem.OrdinalIgnoreCaseEquals(inputTail);
                bool lastItemDoesntEqualInputTaiil = lastItem.OrdinalEquals(inputTail);
                input = head;
                // A part equal to the head is removed so that it is not offered again after the
                // prefix. startIndex moves down when the removed part came before it.
                int indexOfHead = typeNameParts.FindIndex(x => x.OrdinalIgnoreCaseEquals(head));
                if (indexOfHead > -1 && indexOfHead != startIndex)
                {
                    typeNameParts.RemoveAt(indexOfHead);
                    if (indexOfHead == startIndex)
                        startIndex--;
                    if (indexOfHead < startIndex)
                        startIndex--;
                }
                // The tail spells the whole part in a different casing and a head exists, as with
                // myreader against Reader. The part is offered alone first, followed by the longer
                // combinations that start with it.
                if (lastItemIsSimilar && !lastItemDoesntEqualInputTaiil && !string.IsNullOrWhiteSpace(input))
                    return WithPrefix(input, Enumerable.Repeat(lastItem, 1).Union(Combinate(typeNameParts, startIndex)));
                // The tail begins a part other than the last one. Combinations starting with that
                // part are offered, preceded by the part alone unless the tail already spells it
                // out, so myStr gives Stream and StreamReader after the head my.
                if (!lastItemWasMatched)
                {
                    if (lastItemIsSimilar)
                        return WithPrefix(input, Combinate(typeNameParts, startIndex));
                    return WithPrefix(input, Enumerable.Repeat(lastItem, 1).Union(Combinate(typeNameParts, startIndex)));
                }
                else if (lastItemWasMatched && !lastItemIsSimilar)
                {
                    return WithPrefix(input, Enumerable.Repeat(lastItem, 1).Union(Combinate(typeNameParts, startIndex)));
                }
                else if (lastItemWasMatched && lastItemIsSimilar && string.IsNullOrWhiteSpace(head))
                {
                    // The prefix is exactly the last part, as reader for FileStreamReader, so the
                    // bare part is skipped and only the longer suffixes are offered. The other
                    // fully typed case, such as myReader with matching casing, falls through to
                    // the end and yields nothing.
                    return WithPrefix(input, Combinate(typeNameParts).Skip(1));
                }
            }
            else
            {
                // No part starts with any tail of the input, so the whole input is the head. The
                // first part is dropped unless the earlier trim already shortened the list. The
                // rest after the new first part are then offered singly in reverse order, followed
                // by combinations starting with that first part, so xyz with FileStreamReader
                // offers Reader and StreamReader after xyz.
                if (!trimFirstWasPerformed)
                    typeNameParts = typeNameParts.Skip(1).ToList();
                return WithPrefix(input, Enumerable.Reverse(typeNameParts.Skip(1)).Union(Combinate(typeNameParts, 0)));
            }
            return emptyResult;
        }

        /// <summary>
        /// Only the candidates pass through ToTitleCase; the prefix is concatenated as given.
        /// </summary>
        static IEnumerable<string> WithPrefix(string prefix, IEnumerable<string> items)
        {
            return items.Select(x => prefix + x.ToTitleCase());
        }

        /// <summary>
        /// Reads the end of the prefix as the first letters of the name parts, in part order, and
        /// yields at most one name. For FileStreamReader, myfsr matches Reader, Stream and File,
        /// keeps the head my and appends the title-cased parts. Both thresholds are raised to at
        /// least 2, so at least two matched parts of at least two letters each are needed.
        /// </summary>
        static IEnumerable<string> MatchAbbreviations(string input, IEnumerable<string> camelParts, NameSuggesterOptions options)
        {
            List<string> reversedParts = camelParts.ToList();
            List<char> camelLetters = new List<char>(camelParts.Select(x => char.ToLower(x.First())));
            string inputLowerCase = input.ToLowerInvariant();
            uint abbrPartLetterCount = Math.Max(2, options.MinPartLength);
            uint abbrLettersCount = Math.Max(2, options.MinAbbrLettersCount);
            List<string> parts = MatchAbbreviationInTheEnd(inputLowerCase, camelLetters, reversedParts).Where(x => x.Length >= abbrPartLetterCount).Distinct().Select(x => x.ToLowerInvariant()).ToList();
            if (parts.Count >= abbrLettersCount)
            {
                string result = string.Concat(parts.AsEnumerable().Reverse().Select(x => x.ToTitleCase()));
                // One character is cut from the prefix for each part kept after filtering. The
                // head is cut from input rather than from its lowercase copy, so it keeps its
                // original casing.
                result = input.Substring(0, input.Length - parts.Count) + result;
                yield return result;
            }
        }

        protected NameSuggester() { }

        /// <summary>
        /// Walks the input backwards. For each character it searches the first letters backwards,
        /// starting just before the previous match, and yields the matched part. It stops at the
        /// first character that matches no letter, so only a trailing abbreviation is read.
        /// </summary>
        static IEnumerable<string> MatchAbbreviationInTheEnd(string input, List<char> letters, List<string> names)
        {
            int oldIndex = -1;
            for (int i = input.Length - 1; i > -1; i--)
            {
                int index = -1;
                for (int x = (oldIndex > 0) ? oldIndex - 1 : letters.Count - 1; x > -1; x--)
                {
                    if (input[i].Equals(letters[x]))
                    {
                        index = x;
                        break;
                    }
                }
                if (index < 0)
                    yield break;
                // When the previous match was the first part, the search restarted from the end. A
                // match lying after the previous one ends the sequence, so the yielded parts never
                // move from an earlier part to a later one.
                if (i < input.Length - 1 && oldIndex < index)
                    yield break;
                yield return names[index];
                oldIndex = index;
            }
        }

        /// <summary>
        /// Tries every tail of the input, growing from its last character, against the start of
        /// every part, ignoring case, and keeps the longest match. Because the test uses &gt;=, a
        /// later part wins a tie. index is the part and delta is the tail length; an empty input or
        /// no match returns false with both at -1.
        /// </summary>
        static bool TryFindLastItemStartsWithInputTail(List<string> names, string input, out int index, out int delta)
        {
            delta = -1;
            index = -1;
            int itemIndex = -1;
            foreach (string item in names)
            {
                itemIndex++;
                StringBuilder previous = new StringBuilder();
                for (int i = input.Length - 1; i > -1; i--)
                {
                    previous.Insert(0, input[i]);
                    if (item.OrdinalIgnoreCaseStartsWith(previous.ToString()) && previous.Length >= delta)
                    {
                        index = itemIndex;
                        delta = previous.Length;
                    }
                }
            }
            return index > -1;
        }

        /// <summary>
        /// Drops parts shorter than MinPartLength and materializes the list, so callers can test
        /// and copy it without splitting the name again.
        /// </summary>
        static IEnumerable<string> SplitByCase(string typename, NameSuggesterOptions options)
        {
            IEnumerable<string> result = typename.SplitByCase(options.AllowUnderscores, options.AllowNumbers);
            if (options.MinPartLength > 0)
                result = result.Where(x => x.Length >= options.MinPartLength);
            return result.ToList();
        }

        /// <summary>
        /// Builds the suffix chain from the last part outward, with the first word lowercase and
        /// the rest title-cased. File, Stream, Reader give reader, then stream plus the title-cased
        /// Reader, then file plus the title-cased Stream and Reader. Last throws on an empty
        /// sequence, so at least one part is required.
        /// </summary>
        static IEnumerable<string> Combinate(IEnumerable<string> parts)
        {
            if (parts == null)
                throw new ArgumentNullException(nameof(parts), $"{nameof(parts)} is null.");
            string tail = parts.Last().ToLowerInvariant();
            yield return tail;
            tail = tail.ToTitleCase();
            foreach (string item in parts.Reverse().Skip(1))
            {
                string part = item.ToLowerInvariant();
                yield return part + tail;
                tail = part.ToTitleCase() + tail;
            }
        }

        /// <summary>
        /// Joins parts[startIndex] with each contiguous run parts[i..j] for every i after
        /// startIndex, so parts in between can be skipped, then sorts stably by length. For A, B, C
        /// from index 0 this gives AB, AC, ABC; a startIndex at the last part gives nothing.
        /// </summary>
        static IEnumerable<string> Combinate(List<string> parts, int startIndex)
        {
            if (parts == null)
                throw new ArgumentNullException(nameof(parts), $"{nameof(parts)} is null.");

            var result = new List<string>();
            for (int i = startIndex + 1; i < parts.Count; i++)
            {
                StringBuilder sb = new StringBuilder(parts[startIndex]);
                sb.Append(parts[i]);
                result.Add(sb.ToString());
                for (int j = i + 1; j < parts.Count; j++)
                {
                    sb.Append(parts[j]);
                    result.Add(sb.ToString());
                }
                sb.Clear();
            }
            return result.OrderBy(x => x.Length);
        }
    }
}
