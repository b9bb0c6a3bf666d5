/*
 * Turns call-stack window text and exception stack-trace text into CallStackInfo and StackLineInfo
 * objects by means of regular expressions built from shared pattern fragments. Each entry point
 * splits its input into lines and matches each line against a line pattern. The Match then goes to
 * GetStackLineInfoFromMatch, which reads the named groups and passes the type, generic-argument
 * and parameter substrings to ParseTypeString, ParseGenericParametersString and
 * ParseParametersString. Type parsing recurses through pointer and array suffixes and through
 * generic arguments. The only shared state is five compiled Regex objects, each created on the
 * first read of its property and then cached in a static field.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.CallStack
{
    /// <summary>
    /// All members are static, so the class holds no per-instance state and is used only through
    /// its static entry points.
    /// </summary>
    public class CallStackParser
    {
        #region Constants
        /// <summary>
        /// Matches one exception stack-trace line: an optional leading word of up to ten
        /// characters, the type and member, optional generic arguments and the argument list, then
        /// an optional tail of a short word, a file name, a colon with a short word, and a line
        /// number. Alternatively the whole line can be static info. The empty language and module
        /// groups exist so that Result("${language}") and Result("${module}") return empty text
        /// here, because Result leaves an undefined group name as literal text.
        /// </summary>
        const string STR_StackTraceLineRegex =
            @"(?<language>)(?<module>)^\s*(\S{1,10}\s+)?(" +
            STR_TypeName + STR_MemberName + STR_OptionalGenericParameters + STR_Arguments +
            @"((\s[^\s]{1,10}\s)(?<fileName>.+)(:[^\s]{1,10}\s)(?<lineNumber>[\d]+))?\s*$|" +
            STR_StaticInfo + ")";
        /// <summary>
        /// Matches one call-stack window line: an optional short prefix, an optional module ended
        /// by '!', type, member, generic arguments and arguments, an optional short word with a
        /// line number, and optional trailing text that may name the language. The empty fileName
        /// group lets GetStackLineInfoFromMatch read every group name from either pattern.
        /// </summary>
        const string STR_CallStackLineRegex =
            @"(?<fileName>)^\s*(\S{1,10}\s+)?(((?<module>[^!]+)!)?" +
            STR_TypeName + STR_MemberName + STR_OptionalGenericParameters + STR_Arguments +
            @"(\s[^\s]{1,10}\s(?<lineNumber>\d+))?(\s((?<language>C\#|C\+\+|Basic|Script|Unknown)|.)*)?\s*$|" +
            STR_StaticInfo + ")";
        /// <summary>
        /// Matches a bare frame name with no argument list: an optional type with a member and
        /// generic arguments, a static-info line, or the words "Global Code" with either case of
        /// each first letter.
        /// </summary>
        const string STR_StackFrameNameRegex =
            @"^\s*(" +
            STR_OptionalTypeName + STR_MemberName + STR_OptionalGenericParameters +
            @"\s*$|" +
            STR_StaticInfo + "|" +
            STR_GlobalCode + ")";
        /// <summary>
        /// Each match is one parameter that ends at a comma or at the end of the text: optional ref
        /// or out, an optional type token, the name, and an optional " = value" whose value is
        /// either a brace block or the text up to the next comma. Example: "ref Int32 count = 5"
        /// gives direction ref, type Int32, name count and value 5.
        /// </summary>
        const string STR_ParametersRegex = @"(((?<direction>ref|out)\s)?(?<type>[\S-[,=]]+)\s)?(?<name>[\S-[,=]]+)(\s=\s(?<value>{[^}]*}|[^,]+))?(,|$)";
        /// <summary>
        /// Example: "System.Collections.Generic.List`1" gives namespace
        /// "System.Collections.Generic", name "List" and genericArgsCount 1, because the greedy
        /// namespace runs to the last dot before the name.
        /// </summary>
        const string STR_TypeRegex =
            STR_OptionalNamespace +
            @"(?<name>[\S-[`.,\[<(]]+)(`(?<genericArgsCount>\d+))?" +
            STR_OptionalGenericParameters +
            @"\s*" +
            STR_OptionalCompilerGeneratedClass + STR_OptionalArrayParens;

        /// <summary>
        /// Accepts [], &lt;&gt; or () around the list and an optional "Of" keyword. Each opening
        /// bracket pushes a "number" capture and each closing one pops it, and (?(number)(?!))
        /// fails the match while any bracket stays open, so "&lt;List&lt;Int32&gt;&gt;" is taken
        /// whole.
        /// </summary>
        const string STR_OptionalGenericParameters = @"([\[<(]([Oo]f\s*)?(?<genericParameters>(?>[^\[\]()<>]+|[\[<(](?<number>)|[\]>)](?<-number>))+)(?(number)(?!))[\]>)])?";
        /// <summary>
        /// Optionally matches a dot, an empty bracket pair and a name after the type name.
        /// </summary>
        const string STR_OptionalCompilerGeneratedClass = @"(\.[\[<(][\]>)][\S-[`.,\[<(]]+)?";
        /// <summary>
        /// Matches any number of bracket groups that hold only commas, whitespace or balanced
        /// nested brackets, such as "[]" or "[,]", and captures them together as arrayString.
        /// </summary>
        const string STR_OptionalArrayParens = @"(?<arrayString>([\[<(](?>[,\s]+|[\[<(](?<number>)|[\]>)](?<-number>))*(?(number)(?!))[\]>)])*)";

        /// <summary>
        /// The alternatives are tried in order. The first is "&lt;Name&gt;d__N.MoveNext", which
        /// captures iteratorName. The second is "&lt;Member&gt;b__N" with an optional explicit type
        /// prefix and a hex counter. The third is a plain member (.ctor or .cctor, an indexer get
        /// or set, or a name with an optional .get, .set, .add or .remove) followed by an optional
        /// ".AnonymousMethod__N".
        /// </summary>
        const string STR_MemberName = @"([\[<(](?<iteratorName>[^\s.\[(<]+)[\]>)]d__[\da-fA-F]+\.(?<memberName>MoveNext)|[\[<(]((?<explicitType>\S+?)\.)?(?<memberName>(\.c?ctor|this\[[^\s.\[(<]+\]\.(get|set)|[^\s.\[(<]+(\.get|\.set|\.add|\.remove)?))[\]>)]b__(?<lambdaCounter>[\da-fA-F]+)|(?<memberName>(\.c?ctor|this\[[^\s.\[(<]+\]\.(get|set)|[^\s.\[(<]+(\.get|\.set|\.add|\.remove)?))(\.AnonymousMethod__(?<lambdaCounter>[\da-fA-F]+))?)";
        const string STR_OptionalNamespace = @"((?<namespace>[\S-[`,\[<(]]+)\.)?";
        /// <summary>
        /// The lazy type takes as few characters as it can, so backtracking stretches it only until
        /// the member and argument patterns fit. For "System.String.Concat(...)" the type ends at
        /// the dot before Concat.
        /// </summary>
        const string STR_TypeName = @"(?<type>\S+?)\.";
        const string STR_OptionalTypeName = @"((?<type>\S+?)\.)?";
        const string STR_ExplicitTypeName = @"((?<explicitType>\S+?)\.)?";
        /// <summary>
        /// A ')' inside a {...} value does not close the list, because backtracking can take the
        /// brace alternative instead.
        /// </summary>
        const string STR_Arguments = @"\((?<parameters>([^)]|{[^}]*})*)\)";
        /// <summary>
        /// Matches a line made wholly of bracketed text or of text between "---" markers, followed
        /// only by optional whitespace.
        /// </summary>
        const string STR_StaticInfo = @"(?<staticInfo>(\[[^\]]*\])|(---.*---))\s*$";
        const string STR_GlobalCode = @"(?<memberName>[Gg]lobal\s[Cc]ode)\s*$";

        const string STR_Ctor = @"\.c?ctor";
        const string STR_Indexer = @"this\[[^\s.\[(<]+\]\.(get|set)";
        const string STR_RegularMember = @"[^\s.\[(<]+(\.get|\.set|\.add|\.remove)?";

        /// <summary>
        /// CRLF is listed before LF so that String.Split consumes it as one separator and leaves no
        /// stray '\r' on a line.
        /// </summary>
        static readonly string[] lineDelimiters = new string[] { "\r\n", "\n" };
        #endregion
        #region StackTraceLineRegex
        static Regex _StackTraceLineRegex;
        static Regex StackTraceLineRegex
        {
            get
            {
                if (_StackTraceLineRegex == null)
                {
                    // ExplicitCapture makes only named groups capture, so the many unnamed
                    // grouping parentheses take no part in Result.
                    _StackTraceLineRegex = new Regex(STR_StackTraceLineRegex, RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline);
                }
                return _StackTraceLineRegex;
            }
        }
        #endregion
        #region CallStackLineRegex
        static Regex _CallStackLineRegex;
        static Regex CallStackLineRegex
        {
            get
            {
                if (_CallStackLineRegex == null)
                {
                    // Multiline lets ^ and $ match at line breaks inside the input as well as at
                    // its ends.
                    _CallStackLineRegex = new Regex(STR_CallStackLineRegex, RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
                }
                return _CallStackLineRegex;
            }
        }
        #endregion
        #region StackFrameNameRegex
        static Regex _StackFrameNameRegex;
        static Regex StackFrameNameRegex
        {
            get
            {
                if (_StackFrameNameRegex == null)
                {
                    _StackFrameNameRegex = new Regex(STR_StackFrameNameRegex, RegexOptions.ExplicitCapture | RegexOptions.Compiled);
                }
                return _StackFrameNameRegex;
            }
        }
        #endregion
        #region ParametersRegex
        static Regex _ParametersRegex;
        static Regex ParametersRegex
        {
            get
            {
                if (_ParametersRegex == null)
                {
                    _ParametersRegex = new Regex(STR_ParametersRegex, RegexOptions.ExplicitCapture | RegexOptions.Compiled);
                }
                return _ParametersRegex;
            }
        }
        #endregion
        #region TypeRegex
        static Regex _TypeRegex;
        static Regex TypeRegex
        {
            get
            {
                if (_TypeRegex == null)
                {
                    _TypeRegex = new Regex(STR_TypeRegex, RegexOptions.ExplicitCapture | RegexOptions.Compiled);
                }
                return _TypeRegex;
            }
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Accepts the text only if the lines that parse form one leading run. For "A\nB\njunk" the
        /// result holds frames A and B, but for "A\njunk\nB" it is null.
        /// </summary>
        public static CallStackInfo ParseCallStackString(string callStack)
        {
            // Empty lines are dropped, so blank lines do not end the run of frames.
            string[] lines = callStack.Split(lineDelimiters, StringSplitOptions.RemoveEmptyEntries);
            List<StackLineInfo> stackLines = new List<StackLineInfo>(lines.Length);
            // Becomes true at the first line that fails to parse; any frame after that point makes
            // the whole text rejected.
            bool sawValidCall = false;
            for (int i = 0; i < lines.Length; i++)
            {
                StackLineInfo line = ParseCallStackLine(lines[i]);
                if (line != null)
                {
                    if (sawValidCall)
                        return null;
                    else
                        stackLines.Add(line);
                }
                else
                    sawValidCall = true;
            }

            // Removes lines from the end, one at a time, while CanBeVisualStudioDebugCall returns
            // true for the last one.
            while (stackLines.Count > 0 && stackLines[stackLines.Count - 1].CanBeVisualStudioDebugCall())
                stackLines.RemoveAt(stackLines.Count - 1);

            // Returns null when no frame is left, unlike ParseStackTrace.
            if (stackLines.Count == 0)
                return null;

            return new CallStackInfo(stackLines);
        }
        /// <summary>
        /// Returns null when the pattern fails, or when the line has neither static info nor a type
        /// that has a namespace.
        /// </summary>
        public static StackLineInfo ParseCallStackLine(string callStackLine)
        {
            Match match = CallStackLineRegex.Match(callStackLine);
            if (match == null || !match.Success)
                return null;
            return GetStackLineInfoFromMatch(match);
        }
        /// <summary>
        /// Follows the same leading-run rule as ParseCallStackString with the stack-trace pattern,
        /// but it returns a CallStackInfo even when no line remains.
        /// </summary>
        public static CallStackInfo ParseStackTrace(string stackTrace)
        {
            string[] lines = stackTrace.Split(lineDelimiters, StringSplitOptions.RemoveEmptyEntries);
            List<StackLineInfo> stackLines = new List<StackLineInfo>(lines.Length);
            bool sawValidCall = false;
            for (int i = 0; i < lines.Length; i++)
            {
                StackLineInfo line = ParseStackTraceLine(lines[i]);
                if (line != null)
                {
                    if (sawValidCall)
                        return null;
                    else
                        stackLines.Add(line);
                }
                else
                    sawValidCall = true;
            }

            while (stackLines.Count > 0 && stackLines[stackLines.Count - 1].CanBeVisualStudioDebugCall())
                stackLines.RemoveAt(stackLines.Count - 1);

            return new CallStackInfo(stackLines);
        }
        /// <summary>
        /// Returns an empty list, not null, when nothing matches.
        /// </summary>
        public static IList<ParameterInfo> ParseParametersString(string parameters)
        {
            List<ParameterInfo> result = new List<ParameterInfo>();
            MatchCollection matches = ParametersRegex.Matches(parameters);
            if (matches == null || matches.Count == 0)
                return result;
            for (int i = 0; i < matches.Count; i++)
            {
                Match match = matches[i];
                if (match != null && match.Success)
                {
                    string direction = match.Result("${direction}");
                    string typeString = match.Result("${type}");
                    // A type ending in '&' without a keyword is read as ref, so "Int32& value"
                    // becomes a ref parameter of type Int32.
                    if (String.IsNullOrEmpty(direction) && !String.IsNullOrEmpty(typeString))
                    {
                        if (typeString.EndsWith("&"))
                        {
                            direction = "ref";
                            typeString = typeString.Substring(0, typeString.Length - 1);
                        }
                    }
                    TypeInfo type = ParseTypeString(typeString);
                    // Direction can only be empty, "ref" or "out" here, so each successful match
                    // adds exactly one parameter.
                    if (String.IsNullOrEmpty(direction))
                        result.Add(new ParameterInfo(type, match.Result("${name}"), match.Result("${value}")));
                    else
                        if (direction == "ref")
                            result.Add(new ParameterInfo(type, match.Result("${name}"), match.Result("${value}"), ArgumentDirection.Ref));
                        else
                            if (direction == "out")
                                result.Add(new ParameterInfo(type, match.Result("${name}"), match.Result("${value}"), ArgumentDirection.Out));
                }
            }
            return result;
        }
        /// <summary>
        /// Peels suffixes recursively. "Int32*" becomes a pointer to Int32, and "Int32[][,]"
        /// becomes an array "[,]" of an array "[]" of Int32. Null or empty input gives null.
        /// </summary>
        public static TypeInfo ParseTypeString(string type)
        {
            if (string.IsNullOrEmpty(type))
                return null;
            if (type.EndsWith("*"))
            {
                TypeInfo pointedType = ParseTypeString(type.Substring(0, type.Length - 1));
                return new TypeInfo(pointedType, true);
            }
            else
                if (type.EndsWith("]"))
                {
                    // The last '[' is used, so the outermost suffix is peeled first and the rest
                    // recurses as the element type.
                    int index = type.LastIndexOf("[");
                    if (index < 0)
                        return null;
                    string arrayString = type.Substring(index);
                    TypeInfo arrayElementType = ParseTypeString(type.Substring(0, index));
                    return new TypeInfo(arrayElementType, arrayString);
                }
            // Match searches anywhere in the text, so the first type-shaped run found is used.
            Match match = TypeRegex.Match(type);
            return GetTypeInfoFromMatch(match);
        }
        /// <summary>
        /// Returns null, not an empty list, when nothing matches (for example on empty text), so
        /// non-generic members get null generic arguments. Names cannot contain commas or
        /// whitespace, so "String, Int32" yields two types.
        /// </summary>
        public static IList<TypeInfo> ParseGenericParametersString(string parameters)
        {
            MatchCollection matches = TypeRegex.Matches(parameters);
            if (matches == null || matches.Count == 0)
                return null;
            List<TypeInfo> result = new List<TypeInfo>(matches.Count);
            foreach (Match match in matches)
            {
                TypeInfo newType = GetTypeInfoFromMatch(match);
                if (newType != null)
                    result.Add(newType);
            }
            return result;
        }
        public static StackLineInfo ParseStackFrameName(string name, string languageID)
        {
            // The translated languageID is used only when the frame-name pattern matches.
            languageID = DebuggerServices.TranslateLanguage(languageID);
            Match match = StackFrameNameRegex.Match(name);
            if (match != null && match.Success)
            {
                string typeString = match.Result("${type}");
                string memberName = match.Result("${memberName}");
                string anonymousMethodCounter = match.Result("${lambdaCounter}");
                string genericParametersString = match.Result("${genericParameters}");
                string staticInfo = match.Result("${staticInfo}");
                IList<TypeInfo> genericParameters = ParseGenericParametersString(genericParametersString);
                TypeInfo type = ParseTypeString(typeString);
                return new StackLineInfo
                {
                    Type = type,
                    MemberName = memberName,
                    MemberGenericArguments = genericParameters,
                    AnonymousMethodCounter = anonymousMethodCounter,
                    StaticInfo = staticInfo,
                    Language = languageID,
                };
            }
            // In the fallback the language comes from the call-stack pattern's language group, not
            // from languageID, and the namespace check of GetStackLineInfoFromMatch applies.
            return ParseCallStackLine(name);
        }
        /// <summary>
        /// Builds placeholder names from a backtick arity: "2" gives T1 and T2, "1" gives T, "0"
        /// gives an empty list, and text that does not parse as an int gives null.
        /// </summary>
        private static List<TypeInfo> ParseGenericParametersCountString(string genericParametersCountString)
        {
            int count;
            if (!int.TryParse(genericParametersCountString, out count))
                return null;
            List<TypeInfo> result = new List<TypeInfo>(count);
            for (int i = 1; i <= count; i++)
            {
                TypeInfo parameter = new TypeInfo((count == 1) ? "T" : "T" + i);
                result.Add(parameter);
            }
            return result;
        }
        private static StackLineInfo ParseStackTraceLine(string stackTraceLine)
        {
            Match match = StackTraceLineRegex.Match(stackTraceLine);
            if (match == null || !match.Success)
                return null;
            return GetStackLineInfoFromMatch(match);
        }
        #endregion
        /// <summary>
        /// Keeps a line only if it has static info or a type with a namespace. "Foo.Bar()" is
        /// rejected, while "A.B.Foo.Bar()" gives namespace "A.B", type "Foo" and member "Bar".
        /// </summary>
        private static StackLineInfo GetStackLineInfoFromMatch(Match match)
        {
            if (match == null || !match.Success)
                return null;
            string module = match.Result("${module}");
            string typeString = match.Result("${type}");
            string staticInfo = match.Result("${staticInfo}");
            // The language is empty for stack-trace lines, since that pattern's language group
            // always matches empty text.
            string languageString = match.Result("${language}"); languageString = DebuggerServices.TranslateLanguage(languageString);
            TypeInfo type = ParseTypeString(typeString);
            if (String.IsNullOrEmpty(staticInfo) && (type == null || String.IsNullOrEmpty(type.Namespace)))
                return null;

            string explicitType = match.Result("${explicitType}");
            TypeInfo explicitTypeInfo = ParseTypeString(explicitType);
            string memberName = match.Result("${memberName}");
            string iteratorMethodName = match.Result("${iteratorName}");
            string anonymousMethodCounter = match.Result("${lambdaCounter}");
            string genericParametersString = match.Result("${genericParameters}");
            string parametersString = match.Result("${parameters}");
            string fileName = match.Result("${fileName}");
            string lineNumberString = match.Result("${lineNumber}");
            int lineNumber;
            // LineNumber stays null when the line has no number or the digits overflow an int.
            int? nullableLineNumber = (int.TryParse(lineNumberString, out lineNumber)) ? new int?(lineNumber) : new int?();
            IList<ParameterInfo> parameters = ParseParametersString(parametersString);
            IList<TypeInfo> genericParameters = ParseGenericParametersString(genericParametersString);
            StackLineInfo result = new StackLineInfo
            {
                Module = module,
                Type = type,
                ExplicitInterfaceType = explicitTypeInfo,
                MemberName = memberName,
                IteratorMethodName = iteratorMethodName,
                MemberGenericArguments = genericParameters,
                AnonymousMethodCounter = anonymousMethodCounter,
                Parameters = parameters,
                FileName = fileName,
                LineNumber = nullableLineNumber,
                StaticInfo = staticInfo,
                Language = languageString,
            };
            // Check if we don't have parameter info and this is an iterator method.
            // If so, try to get the parameters from the target method.
            if (!result.MemberHasParameters && result.IsIteratorMethodCall)
            {
                // When the lookup yields no member, or one that does not implement
                // IWithParameters, the parameter list stays empty.
                IWithParameters methodElement = result.GetSingleMatchingMember() as IWithParameters;
                if (methodElement != null)
                {
                    foreach (IParameterElement parameter in methodElement.Parameters)
                    {
                        TypeInfo parType = null;
                        DevExpress.CodeRush.StructuralParser.ITypeReferenceExpression reference = parameter.Type;
                        if (reference != null)
                            parType = CallStackParser.GetTypeInfoFromTypeReference(reference);
                        ParameterInfo parameterInfo = new ParameterInfo(parType, parameter.Name, null);
                        // Parameters is the list returned by ParseParametersString, so the code
                        // member's parameters are appended to it, each with a null value.
                        result.Parameters.Add(parameterInfo);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Builds a TypeInfo from a structural-parser type reference in the same shape
        /// ParseTypeString produces for pointers, arrays and generics, but always with an empty
        /// namespace.
        /// </summary>
        private static TypeInfo GetTypeInfoFromTypeReference(ITypeReferenceExpression reference)
        {
            if (reference == null)
                return null;
            if (reference.IsPointerType)
            {
                TypeInfo pointedType = GetTypeInfoFromTypeReference(reference.BaseType);
                return new TypeInfo(pointedType, true);
            }
            else
                if (reference.IsArrayType)
                {
                    string arrayString = "";
                    // Rank 3 gives "[,,]"; any rank of 1 or less gives "[]".
                    if (reference.Rank > 1)
                        arrayString = "[" + new string(',', reference.Rank - 1) + "]";
                    else
                        arrayString = "[]";
                    TypeInfo arrayElementType = GetTypeInfoFromTypeReference(reference.BaseType);
                    return new TypeInfo(arrayElementType, arrayString);
                }
            List<TypeInfo> genericParameters = new List<TypeInfo>(reference.TypeArity);
            if (reference.TypeArity > 0)
                foreach (DevExpress.CodeRush.StructuralParser.ITypeReferenceExpression refArg in reference.TypeArguments)
                    genericParameters.Add(GetTypeInfoFromTypeReference(refArg));
            TypeInfo result = new TypeInfo(String.Empty, reference.Name, genericParameters);
            return result;
        }
        /// <summary>
        /// A backtick arity takes precedence over any bracketed argument list. "List`1" yields the
        /// single placeholder T, otherwise the bracketed text is parsed, and with neither the
        /// generic list is null.
        /// </summary>
        private static TypeInfo GetTypeInfoFromMatch(Match match)
        {
            if (match == null || !match.Success)
                return null;
            string nameSpace = match.Result("${namespace}");
            string name = match.Result("${name}");
            string genericArgsCount = match.Result("${genericArgsCount}");
            IList<TypeInfo> genericParameters;
            if (String.IsNullOrEmpty(genericArgsCount))
            {
                string genericParametersString = match.Result("${genericParameters}");
                genericParameters = ParseGenericParametersString(genericParametersString);
            }
            else
                genericParameters = ParseGenericParametersCountString(genericArgsCount);
            TypeInfo result = new TypeInfo(nameSpace, name, genericParameters);
            return result;
        }
    }
}
