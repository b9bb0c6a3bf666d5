/*
 * Suggests identifier names for refactorings such as extracting a method or introducing a
 * variable, working from the selected code, a nearby comment, the assignment that receives the
 * selection, or the shape of an expression. SuggestMethodName tries its sources in a fixed order
 * and uses the first non-empty result. It then strips characters that cannot appear in an
 * identifier and makes the name unique in the enclosing type. SuggestExpressionName walks an
 * expression tree recursively, and FormatVariableName passes a name through the CodeRush
 * naming-style formats. No state is kept between calls; each helper reads only the parse tree and
 * CodeRush services.
 */
using System;
using System.Collections;
using System.Text;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Text;
using System.Collections.Generic;

namespace DevExpress.Refactor.Core {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    /// <summary>
    /// Static-only helper; every member is static and the private constructor prevents instances.
    /// </summary>
    public sealed class NamingHeuristics {
        #region Constants
        /// <summary>
        /// Articles are matched in lower case by IsArticle, so "A", "An" and "THE" also count.
        /// </summary>
        private const string STR_A = "a";
        private const string STR_An = "an";
        private const string STR_The = "the";
        private const string STR_Set = "Set";
        /// <summary>
        /// Composite format for the subtraction heuristic; for example "end.Time - start.Time"
        /// yields "DeltaTime".
        /// </summary>
        private const string STR_Delta = "Delta{0}";
        #endregion

        /// <summary>
        /// Private so the class cannot be instantiated.
        /// </summary>
        private NamingHeuristics() {
        }

        private static string FormatPropertyNameFromParam(string name) {
            return FormatName("PropertyNameFromParam", name);
        }

        private static string FormatPropertyNameFromField(string name) {
            return FormatName("PropertyNameFromField", name);
        }

        private static string FormatLocalName(string name) {
            return FormatName("FormatLocalName", name);
        }

        /// <summary>
        /// Looks up the CodeRush string formatter registered under formatProvider and applies it to
        /// name, so the result follows the user's configured naming style.
        /// </summary>
        private static string FormatName(string formatProvider, string name) {
            return CodeRush.Strings.Get(formatProvider, name);
        }

        /// <summary>
        /// Picks the format from the name's shape: a name that already matches the field style is
        /// formatted as coming from a field, and anything else as coming from a parameter.
        /// </summary>
        private static string FormatName(string name) {
            if (CodeRush.CodeStyle.HasFieldStyle(name))
                return FormatPropertyNameFromField(name);
            return FormatPropertyNameFromParam(name);
        }

        /// <summary>
        /// Recurses into the qualifier first, so a chain is concatenated left to right: for a.b.c,
        /// the qualifier a.b gives "a" then "ab", and appending "c" returns "abc".
        /// </summary>
        private static string SuggestElementReferenceName(ElementReferenceExpression expression) {
            StringBuilder builder = new StringBuilder();
            builder.Append(SuggestExpressionName(expression.Qualifier));
            builder.Append(expression.Name);
            return builder.ToString();
        }
        private static string SuggestMethodReferenceName(MethodReferenceExpression expression) {
            StringBuilder builder = new StringBuilder();
            builder.Append(SuggestExpressionName(expression.Qualifier));
            builder.Append(expression.Name);
            return builder.ToString();
        }
        /// <summary>
        /// A cast adds nothing to the name; the suggestion comes from the casted target alone.
        /// </summary>
        private static string SuggestTypeCastExpressionName(TypeCastExpression expression) {
            if (expression == null)
                return string.Empty;
            return SuggestExpressionName(expression.Target);
        }
        /// <summary>
        /// Prefixes the created type's name with "new", so "new Customer()" suggests "newCustomer".
        /// </summary>
        private static string SuggestObjectCreationExpressionName(ObjectCreationExpression expression) {
            if ((expression == null) || (expression.ObjectType == null))
                return string.Empty;
            return "new" + expression.ObjectType.Name;
        }
        /// <summary>
        /// Handles only subtraction where both operands carry the same name. It returns empty
        /// unless neither operand is an element reference is ruled out and the names match.
        /// </summary>
        private static string SuggestBinaryDeltaName(BinaryOperatorExpression expression) {
            if (expression == null)
                return string.Empty;

            if (expression.BinaryOperator != BinaryOperatorType.Subtract)
                return string.Empty;

            Expression left = expression.LeftSide;
            Expression right = expression.RightSide;

            if ((left == null) || (right == null))
                return string.Empty;

            if ((left.ElementType != LanguageElementType.ElementReferenceExpression) &&
                (right.ElementType != LanguageElementType.ElementReferenceExpression))
                return string.Empty;

            // The comparison is ordinal and case-sensitive, so "Time - time" gives no suggestion.
            if (left.Name != right.Name)
                return string.Empty;

            return string.Format(STR_Delta, left.Name);
        }
        /// <summary>
        /// Handles "reference / integer literal"; for example "total / 4" gives "quarter" followed
        /// by the parameter-formatted form of "total". Any other divisor type, or an integer with
        /// no entry in GetPartName, returns empty.
        /// </summary>
        private static string SuggestBinaryDivisionName(BinaryOperatorExpression expression) {
            if (expression == null)
                return string.Empty;

            if (expression.BinaryOperator != BinaryOperatorType.Divide)
                return string.Empty;

            Expression left = expression.LeftSide;
            Expression right = expression.RightSide;

            if ((left == null) || (right == null))
                return string.Empty;

            if (left.ElementType != LanguageElementType.ElementReferenceExpression)
                return string.Empty;

            PrimitiveExpression primitive = right as PrimitiveExpression;
            if (primitive == null)
                return string.Empty;

            if (!PrimitiveTypeUtils.IsIntegerType(primitive.PrimitiveType))
                return string.Empty;

            // The primitive value is converted to decimal whatever integer type it is boxed as.
            decimal value = Convert.ToDecimal(primitive.PrimitiveValue);

            // An empty part name, for a divisor of 0, 1 or any unlisted value, makes the whole
            // heuristic return empty so the caller can fall through.
            string partName = GetPartName(value);

            if ((partName == null) || (partName.Length == 0))
                return string.Empty;

            return partName + FormatPropertyNameFromParam(left.Name);
        }
        /// <summary>
        /// Maps a divisor to an ordinal fraction word. Indexes 0 and 1 are empty on purpose, so
        /// dividing by zero or one yields no name. Beyond ten, only 16, 100 and 1000 are
        /// recognised.
        /// </summary>
        private static string GetPartName(decimal value) {
            try {
                string[] table = {"",
                                  "",
                                  "half",
                                  "third",
                                  "quarter",
                                  "fifth",
                                  "sixth",
                                  "seventh",
                                  "eighth",
                                  "ninth",
                                  "tenth"
                                 };
                // Convert.ToInt32 on a decimal rounds to the nearest integer and throws
                // OverflowException for values outside the int range; the catch turns that into an
                // empty result.
                int index = Convert.ToInt32(value);
                if ((index >= 0) && (index < table.Length)) return table[index];
                switch (index) {
                    case 16:
                        return "sixteenth";
                    case 100:
                        return "hundredth";
                    case 1000:
                        return "thousandth";
                }
            }
            catch {
                return string.Empty;
            }
            return string.Empty;
        }
        /// <summary>
        /// Tries the delta heuristic before the division heuristic. The two match different
        /// operators, so at most one of them can produce a name for a given expression.
        /// </summary>
        private static string SuggestBinaryOperatorName(BinaryOperatorExpression expression) {
            if (expression == null)
                return string.Empty;
            string value = SuggestBinaryDeltaName(expression);
            if ((value != null) && (value.Length > 0)) return value;
            value = SuggestBinaryDivisionName(expression);
            if ((value != null) && (value.Length > 0)) return value;
            return string.Empty;
        }
        /// <summary>
        /// For other qualified expressions only the qualifier contributes, so the member's own name
        /// is not appended here.
        /// </summary>
        private static string SuggestSourceExpressionName(IHasQualifier expression) {
            if (expression == null)
                return string.Empty;
            return SuggestExpressionName(expression.Qualifier);
        }
        /// <summary>
        /// Returns the first comment in the element's collection that starts on the selection's
        /// first line or on the line just above it. Comments further away are ignored, and null
        /// means the caller falls back to other sources.
        /// </summary>
        private static Comment GetAppropriateComment(LanguageElement element, SourceRange range) {
            CommentCollection comments = SourceModelUtils.GetComments(element as CodeElement);

            for (int i = 0; i < comments.Count; i++) {
                if (range.Start.Line - 1 == comments[i].StartLine)
                    return comments[i];

                if (range.Start.Line == comments[i].StartLine)
                    return comments[i];
            }

            return null;
        }
        private static bool IsArticle(string word) {
            if (word.ToLower() == STR_A)
                return true;

            if (word.ToLower() == STR_An)
                return true;

            if (word.ToLower() == STR_The)
                return true;

            return false;
        }
        /// <summary>
        /// A word is made of letters, with hyphens allowed only between characters, as in
        /// "well-known". A period after the second character ends the scan early as a valid word.
        /// Articles, digits and other symbols disqualify it.
        /// </summary>
        private static bool IsWord(string word) {
            if ((word == null) || (word.Length == 0))
                return false;

            if (IsArticle(word))
                return false;

            int length = word.Length;

            for (int i = 0; i < length; i++) {
                char currentSymbol = word[i];

                if (Char.IsLetter(currentSymbol))
                    continue;

                if ((currentSymbol == '-') && (i > 0) && (i < length - 1))
                    continue;

                if ((currentSymbol == '.') && (i > 1))
                    return true;

                return false;
            }

            return true;
        }
        /// <summary>
        /// True when the raw word contains a period anywhere, which marks the end of a sentence for
        /// ExtractWordsForName.
        /// </summary>
        private static bool IsEndWord(string word) {
            if ((word == null) || (word.Length == 0))
                return false;

            return word.LastIndexOf(".") >= 0;
        }
        /// <summary>
        /// Strips common punctuation, including periods, so "value," and "value." both become
        /// "value". Each character is replaced separately, and characters not listed here are kept.
        /// </summary>
        private static string RemoveSpecialCharacters(string word) {
            if ((word == null) || (word.Length == 0))
                return string.Empty;

            string returnValue = word;

            returnValue = returnValue.Replace(":", string.Empty);
            returnValue = returnValue.Replace("!", string.Empty);
            returnValue = returnValue.Replace(";", string.Empty);
            returnValue = returnValue.Replace("#", string.Empty);
            returnValue = returnValue.Replace("@", string.Empty);
            returnValue = returnValue.Replace("$", string.Empty);
            returnValue = returnValue.Replace("%", string.Empty);
            returnValue = returnValue.Replace(",", string.Empty);
            returnValue = returnValue.Replace("?", string.Empty);
            returnValue = returnValue.Replace(".", string.Empty);

            return returnValue;
        }
        /// <summary>
        /// Skips leading non-words until the first real word, then collects consecutive words,
        /// letting articles through. Collection stops at any other non-word or at a word that ended
        /// a sentence. For example, "the 2 quick fox. jumps" yields ["quick", "fox"].
        /// </summary>
        private static string[] ExtractWordsForName(string[] words) {
            if ((words == null) || (words.Length == 0))
                return words;

            bool checkWords = true;

            ArrayList foundWords = new ArrayList();

            for (int i = 0; i < words.Length; i++) {
                // Punctuation, including periods, is stripped before checking, so the end of a
                // sentence is taken from the original word.
                string word = RemoveSpecialCharacters(words[i]);
                // The period test uses the original word, because RemoveSpecialCharacters has
                // already removed the period from the cleaned copy.
                bool isEndWord = IsEndWord(words[i]);

                bool isWord = IsWord(word);
                if (checkWords) {
                    if (isWord) {
                        checkWords = false;
                        foundWords.Add(word);
                    }

                    if (isEndWord)
                        break;

                    // Before the first real word, anything that does not end a sentence is skipped
                    // rather than stopping the scan.
                    continue;
                }

                if (isWord) {
                    foundWords.Add(word);

                    if (isEndWord)
                        break;

                    continue;
                }

                // After collection has started, an article is skipped but any other non-word stops
                // the phrase.
                if (!IsArticle(word))
                    break;

                if (isEndWord)
                    break;
            }

            return foundWords.ToArray(typeof(string)) as string[];
        }
        private static bool IsSpecialWord(string word) {
            if ((word == null) || (word.Length == 0))
                return false;

            word = word.Trim().ToLower();

            return ((word == "todo") || (word == "todo:"));
        }
        private static string AnalyzeComment(Comment comment) {
            StringBuilder builder = new StringBuilder();
            string[] words = comment.Name.Split(' ');

            if (words.Length == 0)
                return builder.ToString();

            words = ExtractWordsForName(words);

            for (int i = 0; i < words.Length; i++) {
                string currentWord = words[i].Trim();

                if (currentWord.Length <= 0)
                    continue;

                string word = StringUtils.ExtractStartingWord(currentWord);

                if (IsArticle(currentWord) || (word == string.Empty) || IsSpecialWord(currentWord))
                    continue;

                word = StringUtils.SubstringToUpper(word, 0, 1);

                builder.Append(word);
            }

            return builder.ToString();
        }
        /// <summary>
        /// Removes every occurrence of the delimiter, looping until IndexOf finds none. An empty
        /// delimiter is replaced by "." because IndexOf with an empty string always returns 0, so
        /// the loop would never end.
        /// </summary>
        private static string ReplaceDelimitersFromName(string name, string delimiter) {
            string str = name;

            if (CodeRush.StrUtil.IsNullOrEmpty(name))
                return str;

            if (CodeRush.StrUtil.IsNullOrEmpty(delimiter))
                delimiter = ".";

            int index = str.IndexOf(delimiter);

            while (index >= 0) {
                str = str.Remove(index, 1);
                index = str.IndexOf(delimiter);
            }
            return str;
        }
        /// <summary>
        /// Removes the current language's member, pointer and type access operators from the name,
        /// so a qualified name becomes one identifier-like run of characters.
        /// </summary>
        private static void ReplaceAccessDelimitersFromName(ref string name) {
            if (CodeRush.StrUtil.IsNullOrEmpty(name))
                return;

            string memberAccessOperator = CodeRush.Language.MemberAccessOperator;
            string pointerAccessOperator = CodeRush.Language.PointerAccessOperator;
            string typeAccessOperator = CodeRush.Language.TypeAccessOperator;

            name = ReplaceDelimitersFromName(name, memberAccessOperator);
            name = ReplaceDelimitersFromName(name, pointerAccessOperator);
            name = ReplaceDelimitersFromName(name, typeAccessOperator);
        }
        /// <summary>
        /// Last-resort name built from the containing element. Event accessors with no name use
        /// their event's name, and class operators are renamed to SharedText.Operator because
        /// operator symbols cannot form an identifier. The SharedText.Extracted suffix is always
        /// appended.
        /// </summary>
        private static string GetNameFromTarget(LanguageElement target) {
            string returnValue = target.Name;

            if ((returnValue == null) && (target is EventAccessor))
                returnValue = (target as EventAccessor).EventName;

            if (returnValue == null)
                returnValue = string.Empty;

            ReplaceAccessDelimitersFromName(ref returnValue);

            if ((target is Method) && ((target as Method).IsClassOperator))
                returnValue = SharedText.Operator;

            return returnValue + SharedText.Extracted;
        }
        /// <summary>
        /// Chooses a naming format from where the expression's qualifier is declared: a parameter,
        /// a local, or a field. It returns null when the expression is unqualified or the qualifier
        /// is not a plain reference. An unresolved reference falls back to the local format.
        /// </summary>
        private static string GetFormatProvider(Expression expression) {
            if (!(expression is IHasQualifier))
                return null;

            Expression qualifier = expression.GetByLevel(1);

            if (!(qualifier is ElementReferenceExpression))
                return null;

            LanguageElement target = SourceModelUtils.FindLocalDeclaration(qualifier);
            if (target != null) {
                if (target is Param)
                    return "PropertyNameFromParam";
                return "PropertyNameFromLocal";
            }

            target = SourceModelUtils.FindFieldDeclaration(qualifier);
            if (target != null)
                return "PropertyNameFromField";
            return "PropertyNameFromLocal";
        }
        /// <summary>
        /// Suggests "Set" plus the field-formatted name when the last top-level statement in the
        /// selection assigns to an unqualified name. Assignments to locals and to qualified targets
        /// such as this.x are excluded, so only assignments that can resolve beyond the method
        /// qualify.
        /// </summary>
        private static string GetSetPropertyName(LanguageElement target, SourceRange selection) {
            if ((target == null) || selection.IsEmpty)
                return string.Empty;

            NodesSelection nodesSelection = NodesSelection.Get(target, selection);
            LanguageElementCollection statements = nodesSelection.RootNodes;

            if (statements.Count == 0)
                return string.Empty;

            LanguageElement lastStatement = statements[statements.Count - 1];
            if (!(lastStatement is Assignment))
                return string.Empty;

            Assignment assignment = lastStatement as Assignment;
            Expression left = assignment.LeftSide;
            if (!(left is ElementReferenceExpression))
                return string.Empty;

            ElementReferenceExpression reference = left as ElementReferenceExpression;
            if (reference.Qualifier != null)
                return string.Empty;

            LanguageElement local = SourceModelUtils.FindLocalDeclaration(reference, reference.Name);
            if (local != null)
                return string.Empty;

            return STR_Set + FormatPropertyNameFromField(reference.Name);
        }
        /// <summary>
        /// Names the extracted code after the variable receiving it, as "Get" plus the formatted
        /// name. This applies only when the statement at the selection start is an assignment or
        /// initialized variable whose right-hand expression contains the whole selection.
        /// </summary>
        private static string GetNameFromLeftSide(LanguageElement target, SourceRange selection) {
            if ((target == null) || selection.IsEmpty)
                return string.Empty;

            LanguageElement statement = target.GetChildAt(selection.Start);
            if (statement == null)
                return string.Empty;
            statement = statement.GetParentStatementOrVariable();
            if (statement == null)
                return string.Empty;
            if (!(statement is Assignment) && !(statement is InitializedVariable))
                return string.Empty;

            string name = string.Empty;

            if (statement is Assignment) {
                Assignment assignment = statement as Assignment;
                // The containment check stops a selection that covers the left side, or spans past
                // the expression, from being named after the assigned variable.
                if ((assignment.Expression == null) || !assignment.Expression.Range.Contains(selection))
                    return string.Empty;
                if (!(assignment.LeftSide is ElementReferenceExpression))
                    return string.Empty;
                name = (statement as Assignment).LeftSide.Name;
            }
            else if (statement is InitializedVariable) {
                InitializedVariable variable = statement as InitializedVariable;
                if ((variable.Expression == null) || !variable.Expression.Range.Contains(selection))
                    return string.Empty;
                name = variable.Name;
            }

            return SharedText.Get + FormatName(name);
        }
        /// <summary>
        /// Name sources in priority order: a selected XML literal, the caller's param, a comment on
        /// or just above the selection, the Set heuristic, the receiving variable, and finally the
        /// container's name. Each later source is tried only while the name is still empty. Only
        /// comment-derived names are cut to maxLength here.
        /// </summary>
        private static string SuggestMethodNameCore(LanguageElement target, SourceRange selection, string param, int maxLength) {
            string name = string.Empty;

            Expression xmlLiteral = ExtractionUtils.GetSelectedXmlLiteral(target, selection);

            if (xmlLiteral != null) {
                name = SuggestXmlLiteralName(xmlLiteral);

                // An XML literal always returns immediately, even when its suggested name is
                // empty, so none of the later sources are consulted.
                return SharedText.Get + FormatName(name);
            }

            Comment comment = GetAppropriateComment(target, selection);

            // A non-empty param takes precedence over any nearby comment.
            if (param.Length > 0)
                name = SharedText.Get + FormatName(param);
            else if (comment != null) {
                name = AnalyzeComment(comment);

                if (name.Length > maxLength)
                    name = LimitNameLength(name, maxLength);
            }

            if (name.Length == 0)
                name = GetSetPropertyName(target, selection);

            if (name.Length == 0)
                name = GetNameFromLeftSide(target, selection);

            if (name.Length == 0)
                name = GetNameFromTarget(target);

            return name;
        }
        /// <summary>
        /// Keeps only characters the current language accepts after the first character of an
        /// identifier, so spaces and punctuation are dropped. A leading digit is not handled here.
        /// </summary>
        private static string RemoveInvalidCharacters(string name) {
            if ((name == null) || (name.Length == 0))
                return name;

            StringBuilder builder = new StringBuilder();
            foreach (char currentChar in name) {
                if (CodeRush.Language.IsTrailingIdentifierChar(currentChar))
                    builder.Append(currentChar);
            }

            return builder.ToString();
        }
        /// <summary>
        /// Uses the first child node of an XML literal. When that child is text, the name of the
        /// literal's parent element is used instead.
        /// </summary>
        private static string SuggestXmlLiteralName(Expression expression) {
            if (expression == null)
                return string.Empty;
            XmlExpression literal = expression as XmlExpression;
            if (literal == null)
                return string.Empty;
            if (literal.NodeCount == 0)
                return string.Empty;
            LanguageElement child = literal.Nodes[0] as LanguageElement;
            if (child is HtmlText) {
                string elementName = literal.Parent.Name;
                return GetCorrectName(elementName);
            }
            if (child != null)
                return GetCorrectName(child.Name);
            return string.Empty;
        }
        /// <summary>
        /// Normalizes a null name to empty so callers can test Length safely.
        /// </summary>
        private static string GetCorrectName(string name) {
            if (name == null)
                return string.Empty;

            return name;
        }

        /// <summary>
        /// A null scope returns the name unchanged, and an empty name returns empty. Case
        /// sensitivity follows the project's language and defaults to insensitive when there is no
        /// project. A keyword result gets the SharedText.Extracted suffix after the uniqueness
        /// check.
        /// </summary>
        public static string MakeUniqueName(LanguageElement scope, string name) {
            if (scope == null)
                return name;

            if ((name == null) || (name.Length == 0))
                return string.Empty;

            string result = name;
            bool caseSensitive = false;

            ProjectElement project = scope.Project as ProjectElement;
            if (project != null)
                caseSensitive = project.IsCaseSensitiveLanguage;

            result = NameCollision.GetUniqueNameInsideScope(scope, result, caseSensitive);

            if (CodeRush.Language.IsKeyword(result))
                result = string.Format("{0}{1}", result, SharedText.Extracted);

            return result;
        }
        /// <summary>
        /// Truncates from the end; names at or under maxLength come back unchanged.
        /// </summary>
        public static string LimitNameLength(string name, int maxLength) {
            if ((name == null) || (name.Length == 0))
                return string.Empty;

            if (name.Length <= maxLength)
                return name;

            return name.Substring(0, maxLength);
        }
        /// <summary>
        /// Entry point for extract-method naming. The suggestion is cleaned of invalid characters
        /// before the uniqueness check, so collisions are tested on the final spelling. Uniqueness
        /// is checked in the enclosing class, interface or struct, or in the direct parent when
        /// there is none.
        /// </summary>
        public static string SuggestMethodName(LanguageElement target, SourceRange selection, string param, int maxLength) {
            if (target == null)
                return string.Empty;

            string name = SuggestMethodNameCore(target, selection, param, maxLength);

            name = RemoveInvalidCharacters(name);

            LanguageElement scope = target.GetParentClassInterfaceOrStruct();
            if (scope == null)
                scope = target.Parent;

            name = MakeUniqueName(scope, name);

            return name;
        }
        /// <summary>
        /// When newName is too long, removes the excess characters just before the original name's
        /// length, which keeps any suffix added after it. For example, with original "Count", new
        /// "CountExtracted" and maxLength 10, index 1 and length 4 give "CExtracted".
        /// </summary>
        public static string LimitNameLength(string originalName, string newName, int maxLength) {
            if ((originalName == null) || (originalName.Length == 0))
                return originalName;

            if ((newName == null) || (newName.Length == 0))
                return originalName;

            if (newName.Length > maxLength) {
                int sourceDif = newName.Length - originalName.Length;
                int desLength = (newName.Length - maxLength);
                int index = newName.Length - sourceDif - desLength;
                newName = newName.Remove(index, desLength);
            }
            return newName;
        }
        public static string FormatVariableName(Expression initExpression, string name) {
            return FormatVariableName(initExpression, name, true);
        }
        /// <summary>
        /// Applies the qualifier-based format first when one applies, then always the
        /// local-variable format. With makeUniqueName it makes the name unique against the
        /// enclosing method or accessor, and then against the enclosing type.
        /// </summary>
        public static string FormatVariableName(Expression initExpression, string name, bool makeUniqueName) {
            string formatProvider = string.Empty;
            string result = name;

            formatProvider = GetFormatProvider(initExpression);

            if ((formatProvider != null) && (formatProvider.Length > 0))
                result = FormatName(formatProvider, name);

            result = FormatLocalName(result);

            if (makeUniqueName) {
                result = MakeUniqueName(initExpression.GetParentMethodOrAccessor(), result);

                return MakeUniqueName(initExpression.GetParentTypeDeclaration(), result);
            }
            return result;
        }

        /// <summary>
        /// Recursive name builder used both directly and for qualifiers. An XML literal wins first.
        /// The order of the type tests decides which builder handles a node that matches several of
        /// them. A value inside an object member initializer takes the initialized member's name,
        /// and anything unmatched returns empty.
        /// </summary>
        public static string SuggestExpressionName(Expression expression) {
            string returnValue = string.Empty;

            if (expression == null)
                return returnValue;

            returnValue = SuggestXmlLiteralName(expression);

            if ((returnValue != null) && (returnValue.Length > 0))
                return returnValue;

            if (expression.ElementType == LanguageElementType.ElementReferenceExpression)
                returnValue = SuggestElementReferenceName(expression as ElementReferenceExpression);
            else if (expression.ElementType == LanguageElementType.MethodReferenceExpression)
                returnValue = SuggestMethodReferenceName(expression as MethodReferenceExpression);
            else if (expression is IHasQualifier)
                returnValue = SuggestSourceExpressionName(expression as IHasQualifier);
            else if (expression is BinaryOperatorExpression)
                returnValue = SuggestBinaryOperatorName(expression as BinaryOperatorExpression);
            else if (expression is TypeCastExpression)
                returnValue = SuggestTypeCastExpressionName(expression as TypeCastExpression);
            else if (expression is ObjectCreationExpression)
                returnValue = SuggestObjectCreationExpressionName(expression as ObjectCreationExpression);
            else if ((expression.Parent != null) && (expression.Parent is MemberInitializerExpression)) {
                // Only reached when none of the earlier tests matched.
                MemberInitializerExpression memberInit = expression.Parent as MemberInitializerExpression;
                returnValue = memberInit.Name;
            }

            return returnValue;
        }
    }
}
