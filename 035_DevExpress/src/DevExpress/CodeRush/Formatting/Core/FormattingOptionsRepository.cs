/*
 * Declares the exported formatting options for wrapping C# expressions and initializers. Each one
 * is a static readonly field built by one of two helpers: BracedExpressionWrapOptions for
 * operator, parameter and call wrapping, and BraceWrapOptions for constructs delimited by curly
 * braces. Every field pairs an id with a single-line preview and a wrapped preview, and adds
 * lambdas that read the wrap mode, alignment kind and indent level from a formatting options
 * object. The Export attribute publishes each field through MEF under the FormattingOptionWithInfo
 * contract, so code that imports that contract receives all of them together rather than naming
 * fields.
 */
namespace DevExpress.CodeRush.Formatting.Core {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Microsoft.CodeAnalysis;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    using Microsoft.CodeAnalysis.CSharp;
    using Microsoft.CodeAnalysis.CSharp.Syntax;
    using Microsoft.CodeAnalysis.Formatting;

    public static partial class FormattingOptionsRepository {

        // options
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo ternaryExpressionOption =
            BracedExpressionWrapOptions(
                id: ternaryExpressionOptionId,
                singlePreview: "var value = condition ? FromSomeMethod() : FromAnotherMethod();",
                multiPreview: @"var value =
    condition
        ? FromSomeMethod()
        : FromAnotherMethod();",
                getWrapOption: options => options.TernaryExpressionOptions,
                getAlignKind: options => options.TernaryExpressionOptions,
                getIndentLevelWrap: options => options.TernaryExpressionOptions);


        /// <summary>
        /// Like the ternary entry, this passes the same property, QueryExpressionOptions, to the
        /// wrap, align and indent selectors. That single value must therefore serve all three
        /// readers. The wrapped preview is a verbatim string, so its leading spaces, which line
        /// each clause up under the from clause, are part of the text shown.
        /// </summary>
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo queryExpressionOption =
            BracedExpressionWrapOptions(
                id: queryExpressionOptionId,
                singlePreview: "var value = from ch in name where char.IsLetter(ch) orderby ch select char.ToLower(ch);",
                multiPreview: @"var value = from ch in name
                      where char.IsLetter(ch)
                      orderby ch
                      select char.ToLower(ch);",
                getWrapOption: options => options.QueryExpressionOptions,
                getAlignKind: options => options.QueryExpressionOptions,
                getIndentLevelWrap: options => options.QueryExpressionOptions);


        /// <summary>
        /// Here the wrap mode and the alignment come from two different properties. The indent
        /// level is derived from NewLineBeforeOperator: when it is true, operators start the
        /// continuation lines and IndentLevel1 is used; when it is false, IndentLevel2 is used. For
        /// example, with the flag set to true, the lines "+ 2" through "+ 5" get a single indent
        /// level.
        /// </summary>
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo binaryExpressionOption =
            BracedExpressionWrapOptions(
                id: binaryExpressionOptionId,
                singlePreview: "var value = 1 + 2 + 3 + 4 + 5;",
                multiPreview: @"var value = 1
                      + 2
                      + 3
                      + 4
                      + 5;",
                getWrapOption: options => options.BinaryExpressionOptions,
                getAlignKind: options => options.BinaryOperatorAlignment,
                getIndentLevelWrap: options => options.NewLineBeforeOperator
                                             ? IndentLevelWrap.IndentLevel1
                                             : IndentLevelWrap.IndentLevel2);


        /// <summary>
        /// Follows the same single-property pattern as the ternary and query entries.
        /// AssignmentExpressionOptions feeds the wrap, align and indent selectors alike.
        /// </summary>
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo assignmentExpressionOption =
            BracedExpressionWrapOptions(
                id: assignmentExpressionOptionId,
                singlePreview: "var value = a = b = c = d = e;",
                multiPreview: @"var value = a
                      = b
                      = c
                      = d
                      = e;",
                getWrapOption: options => options.AssignmentExpressionOptions,
                getAlignKind: options => options.AssignmentExpressionOptions,
                getIndentLevelWrap: options => options.AssignmentExpressionOptions);


        /// <summary>
        /// Derives the indent level from NewLineBeforeOperator exactly as the binary entry does,
        /// and reads the same flag. Toggling it changes the indent of both binary and logical
        /// wrapping at once, while alignment still comes from the separate
        /// LogicalOperatorAlignment.
        /// </summary>
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo logicalExpressionOption =
            BracedExpressionWrapOptions(
                id: logicalExpressionOptionId,
                singlePreview: "var value = a && b || c && d || e;",
                multiPreview: @"var value = a && b
                      || c && d
                      || e;",
                getWrapOption: options => options.LogicalExpressionOptions,
                getAlignKind: options => options.LogicalOperatorAlignment,
                getIndentLevelWrap: options => options.NewLineBeforeOperator
                                             ? IndentLevelWrap.IndentLevel1
                                             : IndentLevelWrap.IndentLevel2);


        /// <summary>
        /// The indent level is fixed at IndentLevel2 whatever the options say. Alignment comes from
        /// the shared AlignmentStrategy, which the argument, initializer and lambda entries read
        /// too.
        /// </summary>
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo wrapParametersOption =
            BracedExpressionWrapOptions(
                id: wrapParametersOptionId,
                singlePreview: "void MethodName(int a, int b, int c, int d)",
                multiPreview: @"void MethodName(int a, 
                      int b,
                      int c,
                      int d)",
                getWrapOption: options => options.WrapParameters,
                getAlignKind: options => options.AlignmentStrategy,
                getIndentLevelWrap: options => IndentLevelWrap.IndentLevel2);


        /// <summary>
        /// Has the same shape as the parameter entry, with WrapArguments as the wrap source.
        /// Because both entries read AlignmentStrategy and a fixed IndentLevel2, changing that
        /// strategy re-aligns wrapped arguments and wrapped parameters together.
        /// </summary>
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo wrapArgumentsOption =
            BracedExpressionWrapOptions(
                id: wrapArgumentsOptionId,
                singlePreview: "var value = MethodCall(a, b, c, d);",
                multiPreview: @"var value = MethodCall(a, 
                      b,
                      c,
                      d);",
                getWrapOption: options => options.WrapArguments,
                getAlignKind: options => options.AlignmentStrategy,
                getIndentLevelWrap: options => IndentLevelWrap.IndentLevel2);


        /// <summary>
        /// Brace options supply token factories for the open brace, comma and close brace, plus a
        /// syntax kind. This entry passes SyntaxKind.ArrayInitializerExpression as createToken.
        /// spacesBefore is empty, so no spacing options are attached.
        /// </summary>
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo wrapArrayInitializerOption =
            BraceWrapOptions(
                id: wrapArrayInitializerOptionId,
                singlePreview: @"var letters = new string[] { ""A"", ""B"", ""C"", ""D"", ""E"", ""F"" };",
                multiPreview: @"var letters = new string[]
                           {
                               ""A"",
                               ""B"",
                               ""C"",
                               ""D"",
                               ""E"", 
                               ""F""
                           };",
                getSeparateBrace: options => options.NewLineBeforeOpenBraceOfArrayInitializer,
                getPlaceSingleValueInCurlies: options => options.PlaceSingleElementInCurliesOfArrayInitializer,
                getWrapOption: options => options.WrapOfArrayInitializer,
                getAlignKind: options => options.AlignmentStrategy,
                getIndentLevelWrap: options => IndentLevelWrap.IndentLevel2,
                createOpenBraceToken: x => TokenKind.NewOpenBraceOfArrayInitializer(x),
                createCommaToken: x => TokenKind.NewCommaOfArrayInitializer(x),
                createCloseBraceToken: x => TokenKind.NewCloseBraceOfArrayInitializer(x),
                createToken: SyntaxKind.ArrayInitializerExpression,
                spacesBefore: Enumerable.Empty<FormattingOptionWithInfo>());


        /// <summary>
        /// Mirrors the array initializer entry, but every selector reads the collection initializer
        /// properties. The three token factories build the collection initializer kinds of
        /// TokenKind, and the syntax kind is CollectionInitializerExpression. An empty spacesBefore
        /// again attaches no spacing options.
        /// </summary>
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo wrapCollectionInitializerOption =
            BraceWrapOptions(
                id: wrapCollectionInitializerOptionId,
                singlePreview: "var digits = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };",
                multiPreview: @"var digits = new List<int>
                           {
                               0,
                               1,
                               2,
                               3,
                               4,
                               5,
                               6,
                               7, 
                               8,
                               9
                           };",
                getSeparateBrace: options => options.NewLineBeforeOpenBraceOfCollectionInitializer,
                getPlaceSingleValueInCurlies: options => options.PlaceSingleElementInCurliesOfCollectionInitializer,
                getWrapOption: options => options.WrapOfCollectionInitializer,
                getAlignKind: options => options.AlignmentStrategy,
                getIndentLevelWrap: options => IndentLevelWrap.IndentLevel2,
                createOpenBraceToken: x => TokenKind.NewOpenBraceOfCollectionInitializer(x),
                createCommaToken: x => TokenKind.NewCommaOfCollectionInitializer(x),
                createCloseBraceToken: x => TokenKind.NewCloseBraceOfCollectionInitializer(x),
                createToken: SyntaxKind.CollectionInitializerExpression,
                spacesBefore: Enumerable.Empty<FormattingOptionWithInfo>());


        /// <summary>
        /// Same structure as the other initializer entries, bound to the object initializer
        /// properties, token factories and ObjectInitializerExpression. In the verbatim previews
        /// the doubled quotes produce single quote characters, so the preview shows Name =
        /// "Iceland".
        /// </summary>
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo wrapObjectInitializerOption =
            BraceWrapOptions(
                id: wrapObjectInitializerOptionId,
                singlePreview: @"var country = new Country() { Name = ""Iceland"", Area = 102775, Population = 332529 };",
                multiPreview: @"var country = new Country()
                           {
                               Name = ""Iceland"",
                               Area = 102775, 
                               Population = 332529
                           };",
                getSeparateBrace: options => options.NewLineBeforeOpenBraceOfObjectInitializer,
                getPlaceSingleValueInCurlies: options => options.PlaceSingleElementInCurliesOfObjectInitializer,
                getWrapOption: options => options.WrapOfObjectInitializer,
                getAlignKind: options => options.AlignmentStrategy,
                getIndentLevelWrap: options => IndentLevelWrap.IndentLevel2,
                createOpenBraceToken: x => TokenKind.NewOpenBraceOfObjectInitializer(x),
                createCommaToken: x => TokenKind.NewCommaOfObjectInitializer(x),
                createCloseBraceToken: x => TokenKind.NewCloseBraceOfObjectInitializer(x),
                createToken: SyntaxKind.ObjectInitializerExpression,
                spacesBefore: Enumerable.Empty<FormattingOptionWithInfo>());


        /// <summary>
        /// The indent level comes from IndentChainedMethodCalls: true gives IndentLevel1, and false
        /// gives NoIndentLevelWrap, so the wrapped ".MethodCall" lines get no extra indent level.
        /// This is the only entry here that can yield NoIndentLevelWrap.
        /// </summary>
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo wrapChainedMethodCallsOption =
            BracedExpressionWrapOptions(
                id: wrapChainedMethodCallsOptionId,
                singlePreview: "var value = MethodCall1().MethodCall2().MethodCall3();",
                multiPreview: @"var value = MethodCall1()
                           .MethodCall2()
                           .MethodCall3();",
                getWrapOption: options => options.WrapChainedMethodCalls,
                getAlignKind: options => options.AlignChainedMethodCalls,
                getIndentLevelWrap: options => options.IndentChainedMethodCalls
                                                    ? IndentLevelWrap.IndentLevel1
                                                    : IndentLevelWrap.NoIndentLevelWrap);


        /// <summary>
        /// The lambda body is a Block, so createCommaToken is null: a block has no comma-separated
        /// items to build tokens for. The wrapped preview is an ordinary string with \r\n escapes,
        /// so its line breaks are always CRLF, whereas the verbatim previews take their line
        /// endings from the source file. The fixed IndentLevel1 differs from the IndentLevel2 used
        /// by the initializer entries. The single-value selector reads
        /// PlaceSingleExpressionInCurlies rather than an element property.
        /// </summary>
        [Export(typeof(FormattingOptionWithInfo))]
        public readonly static FormattingOptionWithInfo wrapLambdaExpressionOption =
            BraceWrapOptions(
                id: wrapLambdaExpressionOptionId,
                singlePreview: "var value = () => { MethodCall(); };",
                multiPreview: "var value = () =>\r\n{\r\n    MethodCall();\r\n};",
                getSeparateBrace: options => options.NewLineBeforeOpenBraceOfLambdaExpression,
                getPlaceSingleValueInCurlies: options => options.PlaceSingleExpressionInCurlies,
                getWrapOption: options => options.WrapOfLambdaExpression,
                getAlignKind: options => options.AlignmentStrategy,
                getIndentLevelWrap: options => IndentLevelWrap.IndentLevel1,
                createOpenBraceToken: x => TokenKind.NewOpenBraceOfLambdaExpression(x),
                createCommaToken: null,
                createCloseBraceToken: x => TokenKind.NewCloseBraceOfLambdaExpression(x),
                createToken: SyntaxKind.Block,
                spacesBefore: Enumerable.Empty<FormattingOptionWithInfo>());

    }
}
