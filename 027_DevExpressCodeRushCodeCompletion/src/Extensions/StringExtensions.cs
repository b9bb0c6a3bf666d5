/*
 * Provides string helpers for naming suggestions: detecting and converting identifier casing,
 * case-insensitive comparisons, splitting identifiers into words at case boundaries, and stripping
 * digits or underscores. Most methods go through a small guard helper. For blank input (null,
 * empty or whitespace), that helper returns the input unchanged, or false for comparisons, instead
 * of calling the operation. ToCaseKind builds on ToCamelCase and ToPascalCase, which both change
 * only the first letter found.
 */
namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Extensions {
    using System.Linq;
    using System.Collections.Generic;
    using System.Text;

    public static class StringExtensions {
        /// <summary>
        /// Only the first character decides the result. "fooBar" gives Camel and "FooBar" gives
        /// Pascal. A leading digit or underscore is not lower case, so "_foo" also gives Pascal.
        /// </summary>
        public static CaseKind CaseKind(this string self) {
            if (string.IsNullOrWhiteSpace(self))
                return NamingSuggestions.CaseKind.Undefined;
            bool firstIsLower = char.IsLower(self.First());
            return firstIsLower ? NamingSuggestions.CaseKind.Camel : NamingSuggestions.CaseKind.Pascal;
        }
        /// <summary>
        /// Unlike ToPascalCase, this looks only at index 0, so "_foo" comes back unchanged because
        /// upper-casing '_' leaves it as is.
        /// </summary>
        public static string ToTitleCase(this string self) {
            if (string.IsNullOrWhiteSpace(self))
                return self;
            if (char.IsUpper(self.First()))
                return self;
            char first = char.ToUpperInvariant(self.First());
            string remainder = self.Substring(1);
            return first + remainder;
        }
        /// <summary>
        /// Undefined returns the input as is. Otherwise the method yields one result for each of
        /// the Camel and Pascal flags that is set, camel first. A value with neither flag set
        /// yields nothing.
        /// </summary>
        public static IEnumerable<string> ToCaseKind(this string self, CaseKind caseKind) {
            if (caseKind == NamingSuggestions.CaseKind.Undefined) {
                yield return self;
                yield break;
            }
            if (caseKind.HasFlag(NamingSuggestions.CaseKind.Camel))
                yield return self.ToCamelCase();
            if (caseKind.HasFlag(NamingSuggestions.CaseKind.Pascal))
                yield return self.ToPascalCase();
        }
        public static string ToAllCapsCase(this string self) {
            if (string.IsNullOrWhiteSpace(self))
                return self;
            return self?.ToUpperInvariant();
        }
        /// <summary>
        /// Leading non-letters such as digits or underscores are kept and the first letter is
        /// transformed. For example, "_1foo" with upper-casing becomes "_1Foo". A string with no
        /// letters is returned unchanged.
        /// </summary>
        static string EnsureIsNotNullOrWhiteSpaceAndInvokeForFirstLetter(string x, System.Func<string, string> func) {
            if (string.IsNullOrWhiteSpace(x))
                return x;
            int firstIndexOfLetter = -1;
            for (int i = 0; i < x.Length; ++i) {
                if (!char.IsLetter(x[i]))
                    continue;
                firstIndexOfLetter = i;
                break;
            }
            if (firstIndexOfLetter > -1) {
                string first = x.Substring(0, firstIndexOfLetter);
                string firstLetter = x.Substring(firstIndexOfLetter, 1);
                string remainder = x.Substring(firstIndexOfLetter + 1);
                return first + func(firstLetter) + remainder;
            }
            return x;
        }
        public static string ToCamelCase(this string self) {
            return StringExtensions.EnsureIsNotNullOrWhiteSpaceAndInvokeForFirstLetter(self, x => x.ToLowerInvariant());
        }
        public static string ToPascalCase(this string self) {
            return StringExtensions.EnsureIsNotNullOrWhiteSpaceAndInvokeForFirstLetter(self, x => x.ToUpperInvariant());
        }
        /// <summary>
        /// Blank input on either side gives false. So OrdinalEquals("", "") is false, and an empty
        /// needle never counts as a prefix, suffix or substring.
        /// </summary>
        static bool EnsureBothAreNotNullOrWhiteSpaceAndInvoke(string a, string b, System.Func<string, string, bool> func) {
            if (string.IsNullOrWhiteSpace(a) || string.IsNullOrWhiteSpace(b))
                return false;
            return func(a, b);
        }
        public static bool OrdinalIgnoreCaseStartsWith(this string self, string other) {
            return StringExtensions.EnsureBothAreNotNullOrWhiteSpaceAndInvoke(self, other, (x, y) => x.StartsWith(other, System.StringComparison.OrdinalIgnoreCase));
        }
        public static bool OrdinalIgnoreCaseEndsWith(this string self, string other) {
            return StringExtensions.EnsureBothAreNotNullOrWhiteSpaceAndInvoke(self, other, (x, y) => x.EndsWith(other, System.StringComparison.OrdinalIgnoreCase));
        }
        public static bool OrdinalEquals(this string self, string other) {
            return StringExtensions.EnsureBothAreNotNullOrWhiteSpaceAndInvoke(self, other, (x, y) => string.Equals(x, y, System.StringComparison.Ordinal));
        }
        public static bool OrdinalIgnoreCaseEquals(this string self, string other) {
            return StringExtensions.EnsureBothAreNotNullOrWhiteSpaceAndInvoke(self, other, (x, y) => string.Equals(x, y, System.StringComparison.OrdinalIgnoreCase));
        }
        public static bool OrdinalIgnoreCaseContains(this string self, string other) {
            return StringExtensions.EnsureBothAreNotNullOrWhiteSpaceAndInvoke(self, other, (x, y) => x.IndexOf(y, System.StringComparison.OrdinalIgnoreCase) > -1);
        }
        /// <summary>
        /// Characters that are neither letters, digits nor underscores are dropped without starting
        /// a new word, so "foo-bar" yields "foobar". Digits and underscores, when allowed, are
        /// appended to the current word and never split it.
        /// </summary>
        public static IEnumerable<string> SplitByCase(this string self, bool allowUnderscores = false, bool allowNumbers = false) {
            if (string.IsNullOrWhiteSpace(self))
                yield break;
            bool previousInLower = false;
            var builder = new StringBuilder();
            for (int i = 0; i < self.Length; ++i) {
                var current = self[i];
                bool isNumber = char.IsNumber(current);
                bool isUnderscore = current == '_';
                if (!char.IsLetterOrDigit(current) && !isUnderscore)
                    continue;
                if (!allowNumbers && isNumber)
                    continue;
                if (!allowUnderscores && isUnderscore)
                    continue;
                // Not a number and the next character is in lower, so we are starting a new uppercase block.
                bool nextInLower = i + 1 < self.Length && char.IsLower(self[i + 1]);
                bool currentInLower = char.IsLower(current);
                // Handle "ABc"
                if (builder.Length > 0 && (!isNumber && !isUnderscore)) {
                    // A lower-to-upper boundary closes the word. In "fooBar", 'B' follows lower
                    // 'o', so the method yields "foo" and then "Bar". The next branch covers an
                    // acronym run. In "ABc", 'B' is upper after upper 'A' and is followed by lower
                    // 'c', so the method yields "A" and then "Bc".
                    if (previousInLower && !currentInLower) {
                        yield return builder.ToString();
                        builder.Clear();
                    } else if (!previousInLower && !currentInLower && nextInLower) {
                        yield return builder.ToString();
                        builder.Clear();
                    }
                }
                builder.Append(current);
                // Do not record numbers as previously in lower case because the next character could be lower or upper case. e.g. "a1C" and "a1c".
                if (!isNumber && !isUnderscore)
                    previousInLower = currentInLower;
            }
            // The last word is always yielded, even if empty. For example, "123" with allowNumbers
            // false yields a single empty string.
            yield return builder.ToString();
        }
        static string EnsureIsNotNullOrWhiteSpaceAndInvoke(string value, System.Func<string, string> func) {
            if (string.IsNullOrWhiteSpace(value))
                return value;
            return func(value);
        }
        public static string TrimNumbers(this string self) {
            // Removes every numeric character wherever it appears, so "a1b2" becomes "ab".
            // char.IsNumber also matches non-ASCII numeric characters.
            return StringExtensions.EnsureIsNotNullOrWhiteSpaceAndInvoke(self, x => new string(self.Where(c => !char.IsNumber(c)).ToArray()));
        }
        public static string TrimLeadingNumbers(this string self) {
            // Removes only the digits before the first non-numeric character, so "12ab3" becomes
            // "ab3".
            return StringExtensions.EnsureIsNotNullOrWhiteSpaceAndInvoke(self, x => new string(self.SkipWhile(c => char.IsNumber(c)).ToArray()));
        }
        public static string TrimUnderscores(this string self) {
            // Removes underscores in every position, not just at the ends, so "_my_field" becomes
            // "myfield".
            return StringExtensions.EnsureIsNotNullOrWhiteSpaceAndInvoke(self, x => new string(self.Where(c => c != '_').ToArray()));
        }
    }
}
