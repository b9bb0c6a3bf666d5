namespace DevExpress.CodeRush.Formatting.Core {
    using System;
    using System.Collections.Generic;
    using Microsoft.FSharp.Core;

    public static partial class FormattingOptionsRepository {
        // identifiers
        public static readonly string ternaryExpressionOptionId = "{cd721fc1-23fb-4d88-a9f0-42d6b318a32b}";
        /// <summary>
        /// These identifiers must stay above the preview dictionary and the option fields. Static
        /// field initializers run in textual order within this file, so moving an identifier below
        /// its users would hand them null.
        /// </summary>
        public static readonly string queryExpressionOptionId = "{48f3f6c0-b3c2-4567-b071-33af7480c9a3}";
        /// <summary>
        /// Each identifier keys nameToPreviewRepository and is passed as the id of one exported
        /// option. Editing a value here changes both at once, so the dictionary entry and the
        /// option stay paired.
        /// </summary>
        public static readonly string binaryExpressionOptionId = "{a2c75ad7-ba6a-49ca-8070-6d9e3c52e3c6}";
        public static readonly string assignmentExpressionOptionId = "{10e904ea-f51d-4c32-9320-1b93fa557564}";
        public static readonly string logicalExpressionOptionId = "{4246b900-cbb3-44f4-b59e-b3055fb4f7bc}";
        /// <summary>
        /// This identifier is upper-case while the others are lower-case. Whoever compares
        /// identifiers must account for that, since ordinary string equality is case-sensitive.
        /// </summary>
        public static readonly string wrapParametersOptionId = "{5A186AB9-03A5-4BFE-83B1-B99B3B8408BC}";
        public static readonly string wrapArgumentsOptionId = "{25746bdc-0a43-4741-a740-20784691314b}";
        public static readonly string wrapArrayInitializerOptionId = "{8739877d-3674-40ae-90c4-38b2b160e92b}";
        public static readonly string wrapCollectionInitializerOptionId = "{a940ae15-f98a-4b7d-8357-2214eb421250}";
        public static readonly string wrapObjectInitializerOptionId = "{0414181a-3915-4d0c-81d3-3bc7718da90f}";
        /// <summary>
        /// The same identifier string is used by the dictionary and by
        /// wrapChainedMethodCallsOption, so both agree on it as written.
        /// </summary>
        public static readonly string wrapChainedMethodCallsOptionId = "{ea60e2ab-d67a-45e8-ab42-36d747c494c}";
        public static readonly string wrapLambdaExpressionOptionId = "{5f4ed422-88b9-4e95-8401-cef404d645d6}";
        public static readonly string arrowExpressionOptionId = "{0531de5e-ff20-4043-a67c-eeef76a8f3c3}";

        // previews
        public static readonly IDictionary<string, string> nameToPreviewRepository =
            ExtraTopLevelOperators.CreateDictionary(new[] {
                Tuple.Create(ternaryExpressionOptionId, "var value = condition ? FromSomeMethod() : FromAnotherMethod();"),
                Tuple.Create(queryExpressionOptionId, "var value = from ch in name where char.IsLetter(ch) orderby ch select char.ToLower(ch);"),
                Tuple.Create(binaryExpressionOptionId, "var value = 1 + 2 + 3 + 4 + 5;"),
                Tuple.Create(assignmentExpressionOptionId, "var value = a = b = c = d = e;"),
                Tuple.Create(logicalExpressionOptionId, "var value = a && b || c && d || e;"),
                Tuple.Create(wrapParametersOptionId, "void MethodName(int a, int b, int c, int d)"),
                Tuple.Create(wrapArgumentsOptionId, "var value = MethodCall(a, b, c, d);"),
                Tuple.Create(wrapArrayInitializerOptionId, "var letters = new string[] { \"A\", \"B\", \"C\", \"D\", \"E\", \"F\" };"),
                Tuple.Create(wrapCollectionInitializerOptionId, "var digits = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };"),
                Tuple.Create(wrapObjectInitializerOptionId, "var country = new Country() { Name = \"Iceland\", Area = 102775, Population = 332529 };"),
                Tuple.Create(wrapChainedMethodCallsOptionId, "var value = MethodCall1().MethodCall2().MethodCall3();"),
                Tuple.Create(wrapLambdaExpressionOptionId, "var value = () => { MethodCall(); };"),
                Tuple.Create(arrowExpressionOptionId, "public string GetGreeting() => \"Hello, World!\";")
            });

        /// <summary>The sample code the options page previews the rule of this id on; null for a rule with no sample.</summary>
        public static string GetPreviewCode(string optionId) {
            string code;
            return nameToPreviewRepository.TryGetValue(optionId, out code) ? code : null;
        }
    }
}
