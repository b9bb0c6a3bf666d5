/*
 * Applies the C# code style options to the tokens that code generation produced for one language
 * element, by adding or removing whitespace and line-break formatting elements attached to those
 * tokens. The public SetFormattingElements entry switches on the element's ElementType to a
 * per-kind handler. It then runs three passes over the same tokens: preprocessor directives held
 * in the tokens' formatting lists, punctuation spacing, and the line break before a simple
 * embedded statement. Most handlers locate tokens by numeric type and end in
 * EnsureFormattingElements, which grows or shrinks the run of one formatting element type to a
 * target count, with -1 meaning leave it as it is. Every option value is read through the CodeGen
 * passed to the constructor.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace DevExpress.CodeRush.StructuralParser.CSharp.New
{
    /// <summary>
    /// Holds no formatting state beyond the CodeGen reference. Each call reads the current options
    /// through it and edits the formatting element lists of the tokens it is handed in place.
    /// </summary>
    public class CSharpCodeGenFormatter
    {
        /// <summary>
        /// Supplies every style setting consulted below through the Options property; it is
        /// assigned only in the constructor.
        /// </summary>
        private CodeGen _CodeGen;

        /// <summary>
        /// Only stores the generator and reads no options, so options changed later on the same
        /// CodeGen are seen by later formatting calls.
        /// </summary>
        public CSharpCodeGenFormatter(CodeGen codeGen)
        {
            _CodeGen = codeGen;
        }

        /// <summary>
        /// Forwards to EnsureFormattingElements with keepExisting false, so unlike
        /// EnsureWhiteSpaces and EnsureLineBreaks it ignores the Keep Existing options and may
        /// remove surplus elements of the given type from the token's list; a count of -1 still
        /// leaves the list untouched.
        /// </summary>
        public void EnshureFormatingElements(FormattingToken token, FormattingElementType formattingElementType, int count)
        {
            EnsureFormattingElements(token.NewFormattingElements, formattingElementType, count, false);
        }

        /// <summary>
        /// Returns false only for Try and Catch elements and true for every other element,
        /// including a null one; Try and Catch have their own SetTrailingLineBreakForLastToken
        /// handlers further down, driven by the catch and finally line-break options.
        /// </summary>
        public bool NeedToAddTrailingNewLineToLastToken(LanguageElement element, CodeGenTokens tokens)
        {
            if (element == null)
            {
                return true;
            }

            switch (element.ElementType)
            {
                case LanguageElementType.Try:
                    return false;

                case LanguageElementType.Catch:
                    return false;

                default:
                    return true;
            }
        }

        #region Formatting elements recovery static functions

        /// <summary>
        /// Collects, in list order, the FormattingElement entries of the requested type, scanning
        /// only up to the first PreprocessorDirective. Entries that are neither a FormattingElement
        /// nor a directive, such as a comment element mixed into the list, are stepped over. The
        /// result is a new List, so the caller may later remove entries from newFormattingElements
        /// while iterating over this list.
        /// </summary>
        private static List<FormattingElement> GetExistingFormatinElements(FormattingElements newFormattingElements, FormattingElementType formattingElementType)
        {
            List<FormattingElement> result = new List<FormattingElement>();

            foreach (IFormattingElement item in newFormattingElements)
            {
                FormattingElement formatingElement = item as FormattingElement;

                if (formatingElement == null)
                {
                    // Stopping at a directive means only the run in front of it is measured: with
                    // [WS, directive, WS] and type WS only the first WS is returned, so removals
                    // never reach spacing on the far side of the directive.
                    if (item is PreprocessorDirective)
                    {
                        break;
                    }
                    
                    continue;
                }

                if (formatingElement.Type == formattingElementType)
                {
                    result.Add(formatingElement);
                }
            }

            return result;
        }
        #endregion

        #region Formatting elements check functions

        /// <summary>
        /// A field is a BaseVariable whose IsField is set; any other element, including a
        /// non-variable, gives false.
        /// </summary>
        private bool IsField(LanguageElement element)
        {
            BaseVariable variable = element as BaseVariable;
            if (variable == null)
            {
                return false;
            }

            return variable.IsField;
        }

        /// <summary>
        /// Only a Const element counts; the blank-line rules below use this to route members to
        /// AfterConstants instead of AfterSingleLineMembers.
        /// </summary>
        private bool IsConst(LanguageElement element)
        {
            return (element is Const);
        }
        #endregion

        #region Formatting utility functions

        /// <summary>
        /// Brings the total of one formatting element type in the list to count, summing
        /// CountConsecutive rather than counting entries, with -1 meaning no change. When too many
        /// exist it removes trailing entries unless keepExisting is set; when too few exist it
        /// inserts the missing amount in a single Insert or Add call. Callers in this class go
        /// through EnsureWhiteSpaces or EnsureLineBreaks, which take keepExisting from the general
        /// options, or pass false directly where the Keep Existing settings must not apply.
        /// </summary>
        public void EnsureFormattingElements(FormattingElements newFormattingElements, FormattingElementType formattingElementType, int count, bool keepExisting)
        {
            // The -1 sentinel is passed by the Catch trailing break, the For semicolon spacing,
            // the BeforeSemicolon spacing and the constructor initializer when their option is
            // off; the existing elements then stay exactly as they are.
            if (count == -1)
            {
                return;
            }

            // get all tokens of the given type
            List<FormattingElement> existingTokens = GetExistingFormatinElements(newFormattingElements, formattingElementType);
                                       
            // Counting existed elements
            int countExisting = 0;
            // One FormattingElement can stand for a run of identical units, so the total is the
            // sum of CountConsecutive: entries with counts 2 and 1 make countExisting 3 even
            // though existingTokens.Count is 2.
            foreach (FormattingElement element in existingTokens)
            {
                countExisting += element.CountConsecutive;
            }

            // Count tokens is set correctly. Fast close solution
            if (countExisting == count) return;

            // More tokens as needed. 
            if (countExisting >= count)
            {
                // With keepExisting the method only ever adds, so extra blank lines or spaces
                // survive even when the option asks for fewer.
                if (keepExisting)
                {
                    return; // do not remove any formatting element
                }

                // The elements past the first count go (none where fewer elements hold more than one unit each).
                int surplus = System.Math.Max(0, existingTokens.Count - System.Math.Max(0, count));
                // Worked numbers: three WS entries of 1 each with count 1 give surplus 3 - 1 = 2,
                // so the last two entries are candidates; count 0 makes every entry a candidate. A
                // single entry with CountConsecutive 3 and count 1 gives surplus 0, so that run
                // stays at 3. GetRange returns a separate list, which lets Remove edit
                // newFormattingElements during the loop.
                foreach (FormattingElement element in existingTokens.GetRange(existingTokens.Count - surplus, surplus))
                {
                    // Entries flagged CreatedByFormattingEngine are kept, so the total can still
                    // exceed count after this step; only elements not made by the formatting
                    // engine are removed.
                    if (!element.CreatedByFormattingEngine)
                    {
                        newFormattingElements.Remove(element);
                    }
                }

                return;
            }

            //Counting less token as expected. Adding new tokens to the list
            int insertIndex = -1;

            if (existingTokens.Count > 0)
            {
                // When elements of the type already exist, the new units go in front of the first
                // of them, keeping the run together; IndexOf searches the whole list and gives -1
                // only if that entry is no longer in it.
                insertIndex = newFormattingElements.IndexOf(existingTokens[0]);
            }
            
            if (insertIndex != -1) // token exists but not enough
            {
                // For example, an EOL run summing 1 with count 2 inserts one EOL unit at the index
                // of the first EOL; the third argument is the shortfall, count - countExisting.
                newFormattingElements.Insert(insertIndex, formattingElementType, count - countExisting, true);
            }
            else
            {
                // With none of the type present, line breaks are inserted at index 0, while spaces
                // and every other type are passed to Add instead.
                if (formattingElementType == FormattingElementType.EOL)
                {
                    newFormattingElements.Insert(0, formattingElementType, count - countExisting, true);
                }
                else
                {
                    newFormattingElements.Add(formattingElementType, count - countExisting, true);
                }
            }
        }
        
        /// <summary>
        /// keepExisting comes from Options.General.KeepExistingWhiteSpace, so with that option on
        /// this path can add spaces but never remove them.
        /// </summary>
        public void EnsureWhiteSpaces(FormattingElements formattingElements, int count)
        {
            EnsureFormattingElements(formattingElements, FormattingElementType.WS, count, Options.General.KeepExistingWhiteSpace);
        }

        /// <summary>
        /// Expects a non-null token; the callers in this class test the lookup result for null
        /// before calling it.
        /// </summary>
        public void EnsureWhiteSpaces(FormattingToken formattingToken, int count)
        {
            EnsureWhiteSpaces(formattingToken.NewFormattingElements, count);
        }

        /// <summary>
        /// Returns quietly on a null token, so a handler may pass a lookup result unchecked, as the
        /// Method handler does with the token found under the method's brace.
        /// </summary>
        public void EnsureLineBreaks(FormattingToken token, int count)
        {
            if (token == null)
            {
                return;
            }

            EnsureLineBreaks(token.NewFormattingElements, count);
        }

        public void EnsureLineBreaks(FormattingElements formattingElements, int count)
        {
            if (formattingElements == null)
            {
                return;
            }

            // keepExisting follows Options.General.KeepExistingLineBreaks, so with it on a request
            // such as 2 for a blank line can add breaks but never remove any.
            EnsureFormattingElements(formattingElements, FormattingElementType.EOL, count, Options.General.KeepExistingLineBreaks);
        }
        #endregion

        #region Formatting based on String Labels

        /// <summary>
        /// Formats a using directive: the type-78 token gets one space; the type-118 token after
        /// the last directive of a consecutive run gets two line breaks, one blank line, when
        /// AfterImportedNamespacesSection is on; alias forms get spacing at the alias name and at
        /// the type-87 token.
        /// </summary>
        private void SetFormattingElements(NamespaceReference element, CodeGenTokens resultTokens)
        {
            FormattingToken usingToken = resultTokens.FindToken(78);
            if (usingToken != null)
            {
                EnsureWhiteSpaces(usingToken, 1);
            }

            // NextSibling is tested by type, so the blank line is added only after the last of
            // several consecutive namespace references, and also when nothing follows, since a
            // null sibling fails the is test.
            if (!(element.NextSibling is NamespaceReference))
            {
                if (Options.BlankLines.AfterImportedNamespacesSection)
                {
                    FormattingToken semicolonToken = resultTokens.FindToken(118);

                    if (semicolonToken != null)
                    {
                        EnsureLineBreaks(semicolonToken, 2);
                    }
                }
            }

            if (element.IsAlias)
            {
                // FindToken with type 1 and the alias text picks out the alias name token by its
                // text; it and the type-87 token both get 1 or 0 from
                // AroundEqualsInNamespaceAliasDeclaration, so the two gaps always match.
                FormattingToken aliasNameToken = resultTokens.FindToken(1, element.AliasName);
                if (aliasNameToken != null)
                {
                    EnsureWhiteSpaces(aliasNameToken, Options.Spacing.AroundEqualsInNamespaceAliasDeclaration ? 1 : 0);
                }

                FormattingToken operatorToken = resultTokens.FindToken(87);
                if (operatorToken != null)
                {
                    EnsureWhiteSpaces(operatorToken, Options.Spacing.AroundEqualsInNamespaceAliasDeclaration ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Formats a namespace declaration: one space after the type-47 token, brace placement from
        /// the namespace line-break options, and a blank line after the type-115 token when another
        /// sibling follows and AfterNamespaces is on.
        /// </summary>
        private void SetFormattingElements(Namespace element, CodeGenTokens resultTokens)
        {
            FormattingToken namespaceToken = resultTokens.FindToken(47);
            if (namespaceToken != null)
            {
                EnsureWhiteSpaces(namespaceToken, 1);
            }

            FormattingToken lbraceToken = resultTokens.FindLeadingToken(100, element);
            if (lbraceToken != null)
            {
                // On a new line the leading token gets one break; otherwise its breaks are reduced
                // to 0, unless KeepExistingLineBreaks keeps them, and its spaces are set from
                // BeforeOpenCurlyBraceOnTheSameLine, so the brace joins the preceding line with
                // one space or none.
                if (Options.LineBreaks.PlaceOpenBraceOnNewLineForNamespaces)
                {
                    EnsureLineBreaks(lbraceToken, 1);
                }
                else
                {
                    EnsureLineBreaks(lbraceToken, 0);
                    EnsureWhiteSpaces(lbraceToken, Options.Spacing.BeforeOpenCurlyBraceOnTheSameLine ? 1 : 0);
                }
            }

            FormattingToken rbraceToken = resultTokens.FindLeadingToken(115, element);
            if (rbraceToken != null)
            {
                EnsureLineBreaks(rbraceToken, Options.LineBreaks.PlaceCloseBraceOnNewLineForNamespaces ? 1 : 0);
            }

            FormattingToken followingRBraceToken = resultTokens.FindToken(115);

            // The blank line is requested only when element.NextSibling is non-null, so the last
            // namespace gets no extra line after it.
            if (followingRBraceToken != null && element.NextSibling != null)
            {
                if (Options.BlankLines.AfterNamespaces)
                {
                    EnsureLineBreaks(followingRBraceToken, 2);
                }
            }
        }

        /// <summary>
        /// Used by the Class handler: each brace's leading token gets one break or none from the
        /// type-declaration options, and a lookup that finds nothing is skipped.
        /// </summary>
        private void SetBracesLineBreaksForTypeDeclaration(TypeDeclaration element, CodeGenTokens resultTokens)
        {
            FormattingToken lbraceToken = resultTokens.FindLeadingToken(100, element);
            if (lbraceToken != null)
            {
                EnsureLineBreaks(lbraceToken, Options.LineBreaks.PlaceOpenBraceOnNewLineForTypeDeclarations ? 1 : 0);
            }

            FormattingToken rbraceToken = resultTokens.FindLeadingToken(115, element);
            if (rbraceToken != null)
            {
                EnsureLineBreaks(rbraceToken, Options.LineBreaks.PlaceCloseBraceOnNewLineForTypeDeclarations ? 1 : 0);
            }
        }

        /// <summary>
        /// Same pattern as the type-declaration version, driven by the code-block brace options
        /// instead.
        /// </summary>
        private void SetBracesLineBreaksForBlock(LanguageElement element, CodeGenTokens resultTokens)
        {
            FormattingToken lbraceToken = resultTokens.FindLeadingToken(100, element);
            if (lbraceToken != null)
            {
                EnsureLineBreaks(lbraceToken, Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks ? 1 : 0);
            }

            FormattingToken rbraceToken = resultTokens.FindLeadingToken(115, element);
            if (rbraceToken != null)
            {
                EnsureLineBreaks(rbraceToken, Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks ? 1 : 0);
            }
        }

        /// <summary>
        /// Spaces the type-argument angle tokens of element: the type-104 token gets the within
        /// count, the token before it the before count, and the token before the type-97 token the
        /// within count again. With WithinTypeArgumentAngles and BeforeTypeArgumentAngles both off,
        /// every one of those gaps is set to 0. A null element or token collection returns at once.
        /// </summary>
        private void FormatTypeArguments(LanguageElement element, CodeGenTokens resultTokens)
        {
            if (element == null || resultTokens == null)
            {
                return;
            }

            FormattingToken lAngleToken = resultTokens.FindToken(104, element);
            if (lAngleToken != null)
            {
                EnsureWhiteSpaces(lAngleToken, Options.Spacing.WithinTypeArgumentAngles ? 1 : 0);

                FormattingToken prevToken = resultTokens.GetPreviousToken(lAngleToken);
                if (prevToken != null)
                {
                    EnsureWhiteSpaces(prevToken, Options.Spacing.BeforeTypeArgumentAngles ? 1 : 0);
                }
            }

            FormattingToken rAngleToken = resultTokens.FindToken(97, element);
            if (rAngleToken != null)
            {
                FormattingToken prevToken = resultTokens.GetPreviousToken(rAngleToken);
                if (prevToken != null)
                {
                    EnsureWhiteSpaces(prevToken, Options.Spacing.WithinTypeArgumentAngles ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Same lookups and null guard as FormatTypeArguments, but for type-parameter lists,
        /// reading the TypeParameter option pair instead of the TypeArgument pair.
        /// </summary>
        private void SetFormattingElements(GenericModifier element, CodeGenTokens resultTokens)
        {
            if (element == null || resultTokens == null)
            {
                return;
            }

            FormattingToken lAngleToken = resultTokens.FindToken(104, element);
            if (lAngleToken != null)
            {
                EnsureWhiteSpaces(lAngleToken, Options.Spacing.WithinTypeParameterAngles ? 1 : 0);

                FormattingToken prevToken = resultTokens.GetPreviousToken(lAngleToken);
                if (prevToken != null)
                {
                    EnsureWhiteSpaces(prevToken, Options.Spacing.BeforeTypeParameterAngles ? 1 : 0);
                }
            }

            FormattingToken rAngleToken = resultTokens.FindToken(97, element);
            if (rAngleToken != null)
            {
                FormattingToken prevToken = resultTokens.GetPreviousToken(rAngleToken);
                if (prevToken != null)
                {
                    EnsureWhiteSpaces(prevToken, Options.Spacing.WithinTypeParameterAngles ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Class formatting: brace breaks come from SetBracesLineBreaksForTypeDeclaration; the
        /// leading and the found type-90 tokens get the before and after ancestor-list spacing; and
        /// when another sibling follows, the type-115 token may get a blank line.
        /// </summary>
        private void SetFormattingElements(Class element, CodeGenTokens resultTokens)
        {
            SetBracesLineBreaksForTypeDeclaration(element, resultTokens);

            FormattingToken leadingColonToken = resultTokens.FindLeadingToken(90, element);
            if (leadingColonToken != null)
            {
                EnsureWhiteSpaces(leadingColonToken, Options.Spacing.BeforeColonForAncestorsListInTypeDeclaration ? 1 : 0);
            }

            FormattingToken followingColonToken = resultTokens.FindToken(90, element);
            if (followingColonToken != null)
            {
                EnsureWhiteSpaces(followingColonToken, Options.Spacing.AfterColonForAncestorsListInTypeDeclaration ? 1 : 0);
            }

            FormattingToken rbraceToken = resultTokens.FindToken(115, element);

            if (rbraceToken != null && element.NextSibling != null)
            {
                bool isMultiline = element.Range.LineCount > 1;
                bool isField = IsField(element);
                bool isConst = IsConst(element);

                bool afterMultilineMembers = Options.BlankLines.AfterMultiLineMembers && isMultiline;
                bool afterSingleliineMembers = Options.BlankLines.AfterSingleLineMembers && !(isMultiline || isField || isConst);
                bool afterFields = Options.BlankLines.AfterFields && isField;
                bool afterConstants = Options.BlankLines.AfterConstants && isConst;

                // AfterTypeDeclarations alone is enough to add the blank line; the member flags
                // are ORed in, so a class spanning several lines with AfterTypeDeclarations off
                // but AfterMultiLineMembers on still gets 2 breaks.
                if (Options.BlankLines.AfterTypeDeclarations || afterMultilineMembers || afterSingleliineMembers || afterConstants || afterFields)
                {
                    EnsureLineBreaks(rbraceToken, 2);
                }
            }
        }

        /// <summary>
        /// Adds a blank line after a member whose shape matches a member blank-line option. The
        /// anchor is the type-118 token within element or, when there is none, the type-115 token;
        /// nothing happens when element has no next sibling.
        /// </summary>
        private void SetBlankLinesTokensAfterMember(LanguageElement element, CodeGenTokens resultTokens)
        {
            FormattingToken memberFollowingToken = resultTokens.FindToken(118, element);
            if (memberFollowingToken == null)
            {
                memberFollowingToken = resultTokens.FindToken(115, element);
            }

            if (memberFollowingToken != null && element.NextSibling != null)
            {
                bool isMultiline = element.Range.LineCount > 1;
                bool isField = IsField(element);
                bool isConst = IsConst(element);

                // AfterSingleLineMembers applies only when the element is neither multiline, a
                // field nor a const, while the other three flags can hold together: a multiline
                // field matches both AfterMultiLineMembers and AfterFields, and either one is
                // enough for the blank line.
                bool afterMultilineMembers = Options.BlankLines.AfterMultiLineMembers && isMultiline;
                bool afterSingleliineMembers = Options.BlankLines.AfterSingleLineMembers && !(isMultiline || isField || isConst);
                bool afterFields = Options.BlankLines.AfterFields && isField;
                bool afterConstants = Options.BlankLines.AfterConstants && isConst;

                if (afterMultilineMembers || afterSingleliineMembers || afterConstants || afterFields)
                {
                    EnsureLineBreaks(memberFollowingToken, 2);
                }
            }
        }

        /// <summary>
        /// Const and plain Variable elements get only the member blank-line rule here.
        /// </summary>
        private void SetFormattingElements(BaseVariable element, CodeGenTokens resultTokens)
        {
            SetBlankLinesTokensAfterMember(element, resultTokens);
        }

        /// <summary>
        /// Counts an EOL only if the formatting engine created it or KeepExistingLineBreaks is on,
        /// which matches the EOL elements EnsureLineBreaks will not remove; a null token or list
        /// gives false.
        /// </summary>
        private bool ContainsLineBreaks(FormattingToken token)
        {
            if (token == null || token.NewFormattingElements == null)
            {
                return false;
            }

            for (int i = 0; i < token.NewFormattingElements.Count; i++)
            {
                FormattingElement formattingElement = token.NewFormattingElements[i] as FormattingElement;

                if (
                    formattingElement != null &&
                    formattingElement.Type == FormattingElementType.EOL &&
                    (formattingElement.CreatedByFormattingEngine || Options.General.KeepExistingLineBreaks)
                )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any WS or Tab element is present, whoever created it; the Else handler uses it
        /// to add a space only where the gap would otherwise have none.
        /// </summary>
        private bool ContainsWsOrTabs(FormattingToken token)
        {
            if (token == null || token.NewFormattingElements == null)
            {
                return false;
            }

            for (int i = 0; i < token.NewFormattingElements.Count; i++)
            {
                FormattingElement formattingElement = token.NewFormattingElements[i] as FormattingElement;

                if (formattingElement != null)
                {
                    if (formattingElement.Type.Equals(FormattingElementType.WS) || formattingElement.Type == FormattingElementType.Tab)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Method formatting in four parts: opening and closing brace placement, with single-line
        /// handling for methods CurlyBraceHelper treats as simple; the blank line after the method;
        /// and spacing around the parameter parentheses, which is skipped when no type-102 token is
        /// found.
        /// </summary>
        private void SetFormattingElements(Method element, CodeGenTokens resultTokens)
        {
            FormattingToken lbraceToken = resultTokens.FindLeadingToken(100, element);
            bool isSimpleElement = CurlyBraceHelper.IsSimpleElement(element, Options);

            if (lbraceToken != null)
            {
                if (isSimpleElement)
                {

                    // With PlaceSimpleMemberOnSingleLine on, both the token leading to the brace
                    // and the brace token found under the method lose their breaks, so a simple
                    // body joins the signature line.
                    FormattingToken openBraceTokenUnderMethod = resultTokens.FindToken(100, element);

                    if (Options.LineBreaks.PlaceSimpleMemberOnSingleLine)
                    {
                        EnsureLineBreaks(lbraceToken, Options.LineBreaks.PlaceSimpleMemberOnSingleLine ? 0 : 1);
                        EnsureLineBreaks(openBraceTokenUnderMethod, 0);
                    }
                    else
                    {
                        EnsureLineBreaks(lbraceToken, Options.LineBreaks.PlaceOpenBraceOnNewLineForMethods ? 1 : 0);
                    }

                    // Inner spacing is applied only when ContainsLineBreaks finds no counted break
                    // in the brace token's elements, that is, when the body really stays on that
                    // line.
                    if (openBraceTokenUnderMethod != null && !this.ContainsLineBreaks(openBraceTokenUnderMethod))
                    {
                        EnsureWhiteSpaces(openBraceTokenUnderMethod, Options.Spacing.WithinSingleLineMethod ? 1 : 0);
                    }
                }
                else
                {
                    EnsureLineBreaks(lbraceToken, Options.LineBreaks.PlaceOpenBraceOnNewLineForMethods ? 1 : 0);
                }
            }

            FormattingToken rbraceToken = resultTokens.FindLeadingToken(115, element);
            if (rbraceToken != null)
            {
                // The closing side mirrors the opening: single-line placement takes precedence
                // over PlaceCloseBraceOnNewLineForMethods, and when neither option is on nothing
                // is changed, leaving the existing breaks.
                if (isSimpleElement)
                {
                    if (Options.LineBreaks.PlaceSimpleMemberOnSingleLine)
                    {
                        EnsureLineBreaks(rbraceToken, Options.LineBreaks.PlaceSimpleMemberOnSingleLine ? 0 : 1);
                    }
                    else if (Options.LineBreaks.PlaceCloseBraceOnNewLineForMethods)
                    {
                        EnsureLineBreaks(rbraceToken, Options.LineBreaks.PlaceCloseBraceOnNewLineForMethods ? 1 : 0);
                    }

                    // Here the WithinSingleLineMethod spacing goes on the token leading to the
                    // closing brace, and again only when that gap holds no counted break.
                    if (rbraceToken != null && !this.ContainsLineBreaks(rbraceToken))
                    {
                        EnsureWhiteSpaces(rbraceToken, Options.Spacing.WithinSingleLineMethod ? 1 : 0);
                    }
                }
                else if (Options.LineBreaks.PlaceCloseBraceOnNewLineForMethods)
                {
                    EnsureLineBreaks(rbraceToken, Options.LineBreaks.PlaceCloseBraceOnNewLineForMethods ? 1 : 0);
                }
            }

            // Same blank-line rule as SetBlankLinesTokensAfterMember, but anchored only on the
            // type-115 token within the method.
            FormattingToken memeberRBraceToken = resultTokens.FindToken(115, element);

            if (memeberRBraceToken != null && element.NextSibling != null)
            {
                bool isMultiline = element.Range.LineCount > 1;
                bool isField = IsField(element);
                bool isConst = IsConst(element);

                bool afterMultilineMembers = Options.BlankLines.AfterMultiLineMembers && isMultiline;
                bool afterSingleliineMembers = Options.BlankLines.AfterSingleLineMembers && !(isMultiline || isField || isConst);
                bool afterFields = Options.BlankLines.AfterFields && isField;
                bool afterConstants = Options.BlankLines.AfterConstants && isConst;

                if (afterMultilineMembers || afterSingleliineMembers || afterConstants || afterFields)
                {
                    EnsureLineBreaks(memeberRBraceToken, 2);
                }
            }

            FormattingToken openParenToken = resultTokens.FindToken(102, element);
            if (openParenToken == null)
            {
                return;
            }

            // ParameterCount picks the option set: a method with parameters reads the
            // WithParameters and WithinMethodDeclarationParentheses options, an empty list the
            // WithoutParameters and WithinEmpty ones. Three gaps are set each time: before the
            // type-102 token, before the type-117 token, and the type-102 token's own elements.
            if (element.ParameterCount > 0)
            {
                this.EnsureWhiteSpaceBeforeToken(element, 102, resultTokens, Options.Spacing.BeforeOpeningParenthesisOfAMethodWithParameters ? 1 : 0);
                this.EnsureWhiteSpaceBeforeToken(element, 117, resultTokens, Options.Spacing.WithinMethodDeclarationParentheses ? 1 : 0);
                this.EnsureWhiteSpaces(openParenToken, Options.Spacing.WithinMethodDeclarationParentheses ? 1 : 0);
            }
            else
            {
                this.EnsureWhiteSpaceBeforeToken(element, 102, resultTokens, Options.Spacing.BeforeOpeningParenthesisOfAMethodWithoutParameters ? 1 : 0);
                this.EnsureWhiteSpaceBeforeToken(element, 117, resultTokens, Options.Spacing.WithinEmptyMethodDeclarationParentheses ? 1 : 0);
                this.EnsureWhiteSpaces(openParenToken, Options.Spacing.WithinEmptyMethodDeclarationParentheses ? 1 : 0);
            }
        }

        private void SetFormattingElements(ElementReferenceExpression element, CodeGenTokens resultTokens)
        {
            FormatTypeArguments(element, resultTokens);
        }

        private void SetFormattingElements(MethodReferenceExpression element, CodeGenTokens resultTokens)
        {
            FormatTypeArguments(element, resultTokens);
        }

        /// <summary>
        /// Same three-gap scheme as for method declarations, chosen by ArgumentsCount and reading
        /// the method-call options; nothing changes if no type-102 token is found.
        /// </summary>
        private void SetFormattingElements(MethodCall element, CodeGenTokens resultTokens)
        {
            FormattingToken openParenToken = resultTokens.FindToken(102, element);
            if (openParenToken == null)
            {
                return;
            }

            if (element.ArgumentsCount > 0)
            {
                this.EnsureWhiteSpaceBeforeToken(element, 102, resultTokens, Options.Spacing.BeforeOpeningParenthesisOfAMethodCallWithArguments ? 1 : 0);
                this.EnsureWhiteSpaceBeforeToken(element, 117, resultTokens, Options.Spacing.WithinArgumentsListParentheses ? 1 : 0);
                this.EnsureWhiteSpaces(openParenToken, Options.Spacing.WithinArgumentsListParentheses ? 1 : 0);
            }
            else
            {
                this.EnsureWhiteSpaceBeforeToken(element, 102, resultTokens, Options.Spacing.BeforeOpeningParenthesisOfAMethodCallWithoutArguments ? 1 : 0);
                this.EnsureWhiteSpaceBeforeToken(element, 117, resultTokens, Options.Spacing.WithinEmptyArgumentsListParentheses ? 1 : 0);
                this.EnsureWhiteSpaces(openParenToken, Options.Spacing.WithinEmptyArgumentsListParentheses ? 1 : 0);
            }
        }

        /// <summary>
        /// Only casts with a TypeReference are formatted. The type-102 token and the token before
        /// the type-117 token both get WithinTypeCastParentheses, while the type-117 token's own
        /// elements get AfterTypeCastParentheses.
        /// </summary>
        private void SetFormattingElements(TypeCastExpression element, CodeGenTokens resultTokens)
        {
            if (element.TypeReference != null)
            {
                FormattingToken leftParenToken = resultTokens.FindToken(102, element);
                if (leftParenToken != null)
                {
                    EnsureWhiteSpaces(leftParenToken, Options.Spacing.WithinTypeCastParentheses ? 1 : 0);
                }

                FormattingToken rightParenToken = resultTokens.FindToken(117, element);
                if (rightParenToken != null)
                {
                    EnsureWhiteSpaces(rightParenToken, Options.Spacing.AfterTypeCastParentheses ? 1 : 0);
                    FormattingToken prevToken = resultTokens.GetPreviousToken(rightParenToken);
                    if (prevToken != null)
                    {
                        EnsureWhiteSpaces(prevToken, Options.Spacing.WithinTypeCastParentheses ? 1 : 0);
                    }
                }
            }
        }

        private void SetFormattingElements(TypeParameter element, CodeGenTokens resultTokens)
        {
        }

        /// <summary>
        /// From the second attribute of a section on, a line break may be put in front of the
        /// attribute; attributes with a target also get spacing at both type-90 tokens. Null
        /// element or tokens, or an empty token collection, return at once.
        /// </summary>
        private void SetFormattingElements(Attribute element, CodeGenTokens resultTokens)
        {
            if (element == null || resultTokens == null || resultTokens.Count == 0)
            {
                return;
            }

            if (element.Parent is AttributeSection)
            {
                AttributeSection section = element.Parent as AttributeSection;

                // IndexOf above 0 means the attribute is not first in its section; the first
                // attribute, or one IndexOf does not find (-1), gets no break.
                if (section.AttributeCollection != null && section.AttributeCollection.IndexOf(element) > 0)
                {
                    if (Options.LineBreaks.PlaceMultipleAttributesOnTheirOwnLine)
                    {
                        CodeGenTokens tokens = null;
                        // GetFirstToken also hands back, through its out argument, the collection
                        // holding that first token; the previous token is looked up in that
                        // collection rather than in resultTokens, and both must be non-null for
                        // the break to be set.
                        FormattingToken token = resultTokens.GetFirstToken(out tokens);

                        if (token != null && tokens != null)
                        {
                            FormattingToken prevToken = tokens.GetPreviousToken(token);
                            if (prevToken != null)
                            {
                                EnsureLineBreaks(prevToken, 1);
                            }
                        }
                    }
                }
            }

            // Attributes without a target have no target colon to space.
            if (element.TargetType != AttributeTargetType.None)
            {
                FormattingToken leftColonToken = resultTokens.FindLeadingToken(90, element);
                if (leftColonToken != null)
                {
                    EnsureWhiteSpaces(leftColonToken, Options.Spacing.BeforeAttributeTargetColon ? 1 : 0);
                }

                FormattingToken rightColonToken = resultTokens.FindToken(90, element);
                if (rightColonToken != null)
                {
                    EnsureWhiteSpaces(rightColonToken, Options.Spacing.AfterAttributeTargetColon ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Named attribute arguments use the general BeforeColon and AfterColon options for their
        /// type-90 tokens rather than the attribute target options.
        /// </summary>
        private void SetFormattingElements(AttributeVariableInitializer element, CodeGenTokens resultTokens)
        {
            FormattingToken leftColonToken = resultTokens.FindLeadingToken(90, element);
            if (leftColonToken != null)
            {
                EnsureWhiteSpaces(leftColonToken, Options.Spacing.BeforeColon ? 1 : 0);
            }

            FormattingToken rightColonToken = resultTokens.FindToken(90, element);
            if (rightColonToken != null)
            {
                EnsureWhiteSpaces(rightColonToken, Options.Spacing.AfterColon ? 1 : 0);
            }
        }

        /// <summary>
        /// The token from FindLeadingToken and the operator token from FindToken both get the same
        /// count, taken from AroundOneCharOperators when isOneCharOperator is set and from
        /// AroundTwoCharOperators otherwise; either lookup that finds nothing is skipped.
        /// </summary>
        private void SetSpacesAroundOperator(LanguageElement element, CodeGenTokens resultTokens,
            int operatorTokenType, bool isOneCharOperator)
        {
            FormattingToken leftToken = resultTokens.FindLeadingToken(operatorTokenType, element);
            if (leftToken != null)
            {
                if (isOneCharOperator)
                {
                    EnsureWhiteSpaces(leftToken, Options.Spacing.AroundOneCharOperators ? 1 : 0);
                }
                else
                {
                    EnsureWhiteSpaces(leftToken, Options.Spacing.AroundTwoCharOperators ? 1 : 0);
                }
            }

            FormattingToken rightToken = resultTokens.FindToken(operatorTokenType, element);
            if (rightToken != null)
            {
                if (isOneCharOperator)
                {
                    EnsureWhiteSpaces(rightToken, Options.Spacing.AroundOneCharOperators ? 1 : 0);
                }
                else
                {
                    EnsureWhiteSpaces(rightToken, Options.Spacing.AroundTwoCharOperators ? 1 : 0);
                }
            }
        }

        private void SetFormattingElements(BinaryOperatorExpression element, CodeGenTokens resultTokens)
        {
            int operatorTokenType = TokensHelper.GetBinaryOperatorTokenType(element);
            // Operator text length picks the option: '+' has length 1 and uses
            // AroundOneCharOperators, while '==' (length 2) and '<<=' (length 3) both use
            // AroundTwoCharOperators.
            SetSpacesAroundOperator(element, resultTokens, operatorTokenType, element.OperatorText.Length == 1);
        }

        private void SetFormattingElements(Assignment element, CodeGenTokens resultTokens)
        {
            int operatorTokenType = TokensHelper.GetTokenTypeForAssignmentOperator(element.AssignmentOperator);

            bool isOneCharOperator = true;
            if (element != null)
            {
                // The length of the text returned by CStatementCodeGenBase for the assignment
                // operator decides the option in the same way as for binary operators.
                isOneCharOperator = CStatementCodeGenBase.GetAssignmentOperatorText(element.AssignmentOperator).Length == 1;
            }

            SetSpacesAroundOperator(element, resultTokens, operatorTokenType, isOneCharOperator);
        }

        private void SetFormattingElements(LogicalOperation element, CodeGenTokens resultTokens)
        {
            int operatorTokenType = TokensHelper.GetLogicalOperationTokenType(element, element.LogicalOperator);
            SetSpacesAroundOperator(element, resultTokens, operatorTokenType, element.OperatorText.Length == 1);
        }

        /// <summary>
        /// Initialized variables get one-char operator spacing around the type-87 token; the member
        /// blank-line rule applies only when the parent is a TypeDeclaration, so a variable with
        /// any other parent gets no blank line from here.
        /// </summary>
        private void SetFormattingElements(InitializedVariable element, CodeGenTokens resultTokens)
        {
            SetSpacesAroundOperator(element, resultTokens, 87, true);
            if (element != null)
            {
                if (element.Parent is TypeDeclaration)
                {
                    SetBlankLinesTokensAfterMember(element, resultTokens);
                }
            }
        }

        private void SetFormattingElements(ImplicitVariable element, CodeGenTokens resultTokens)
        {
            SetSpacesAroundOperator(element, resultTokens, 87, true);
        }

        /// <summary>
        /// Both type-85 tokens, the leading one and the one found within element, take
        /// AroundUnsafeOperators.
        /// </summary>
        private void SetFormattingElements(AddressOfExpression element, CodeGenTokens resultTokens)
        {
            FormattingToken leadingAndToken = resultTokens.FindLeadingToken(85, element);
            if (leadingAndToken != null)
            {
                EnsureWhiteSpaces(leadingAndToken, Options.Spacing.AroundUnsafeOperators ? 1 : 0);
            }

            FormattingToken followingAndToken = resultTokens.FindToken(85, element);
            if (followingAndToken != null)
            {
                EnsureWhiteSpaces(followingAndToken, Options.Spacing.AroundUnsafeOperators ? 1 : 0);
            }
        }

        /// <summary>
        /// Bracket spacing first: the type-101 token and the token before the type-116 token share
        /// WithinAttributeBrackets. Then the last token of the section gets one break or none
        /// according to what the section is attached to, each target kind with its own option.
        /// </summary>
        private void SetFormattingElements(AttributeSection element, CodeGenTokens resultTokens)
        {
            FormattingToken openBracketToken = resultTokens.FindToken(101, element);
            if (openBracketToken != null)
            {
                EnsureWhiteSpaces(openBracketToken, Options.Spacing.WithinAttributeBrackets ? 1 : 0);
            }

            FormattingToken closeBracketToken = resultTokens.FindToken(116, element);
            if (closeBracketToken != null)
            {
                FormattingToken prevToken = resultTokens.GetPreviousToken(closeBracketToken);
                if (prevToken != null)
                {
                    EnsureWhiteSpaces(prevToken, Options.Spacing.WithinAttributeBrackets ? 1 : 0);
                }
            }

            // The target checks are separate ifs, so if TargetNode matched several of these types,
            // each matching check would run in turn and the last one's count would be the one that
            // stands on the same last token.
            if (element.TargetNode != null && element.TargetNode is TypeDeclaration)
            {
                FormattingToken lastToken = resultTokens.GetLastToken();

                if (lastToken != null)
                {
                    EnsureLineBreaks(lastToken, Options.LineBreaks.PlaceTypeAttributeOnSeparateLine ? 1 : 0);
                }
            }

            if (element.TargetNode != null && element.TargetNode is Property)
            {
                FormattingToken lastToken = resultTokens.GetLastToken();
 
                if (lastToken != null)
                {                    
                    EnsureLineBreaks(lastToken, Options.LineBreaks.PlacePropertyAttributeOnSeparateLine ? 1 : 0);
                }
            }

            if (element.TargetNode != null && element.TargetNode is Method)
            {
                FormattingToken lastToken = resultTokens.GetLastToken();
 
                if (lastToken != null)
                {                    
                    EnsureLineBreaks(lastToken, Options.LineBreaks.PlaceMethodAttributeOnSeparateLine ? 1 : 0);
                }
            }

            if (element.TargetNode != null && element.TargetNode is Event)
            {
                FormattingToken lastToken = resultTokens.GetLastToken();
                if (lastToken != null)
                {
                    EnsureLineBreaks(lastToken, Options.LineBreaks.PlaceEventAttributeOnSeparateLine ? 1 : 0);
                }
            }

            if (element.TargetNode != null && element.TargetNode is EnumElement)
            {
                FormattingToken lastToken = resultTokens.GetLastToken();
                if (lastToken != null)
                {
                    EnsureLineBreaks(lastToken, Options.LineBreaks.PlaceEnumElementAttributeOnSeparateLine ? 1 : 0);
                }
            }

            if (element.TargetNode != null && element.TargetNode is BaseVariable)
            {
                FormattingToken lastToken = resultTokens.GetLastToken();
                if (lastToken != null)
                {
                    EnsureLineBreaks(lastToken, Options.LineBreaks.PlaceFieldConstantAttributeOnSeparateLine ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// A member counts as an interface member when its direct Parent has ElementType Interface;
        /// a null Parent gives false.
        /// </summary>
        private static bool IsInterfaceMember(Member element)
        {
            return element.Parent != null && element.Parent.ElementType == LanguageElementType.Interface;
        }

        /// <summary>
        /// Property formatting: square-bracket spacing via SetBracketsFormatting, then brace and
        /// accessor placement governed by whether the whole property should sit on one line, then
        /// the member blank-line rule.
        /// </summary>
        private void SetFormattingElements(Property element, CodeGenTokens resultTokens)
        {
            SetBracketsFormatting(element, resultTokens);

            bool isAutoImplementedProperty = element.IsAutoImplemented;
            bool isAbstractOrInterfaceProperty = element.IsAbstract || IsInterfaceMember(element);
            bool isSimpleElement = CurlyBraceHelper.IsSimpleElement(element, Options);

            // isElementOnOneLine is true when any of three shape and option pairs holds; an
            // auto-implemented property with PlaceAutoImplementedPropertyOnSingleLine on is
            // one-line even when it is not simple. When true it forces 0 breaks before the braces
            // and accessors, whatever PlaceOpenBraceOnNewLineForProperties says.
            bool isElementOnOneLine =
                (isAbstractOrInterfaceProperty &&
                 Options.LineBreaks.PlaceAbstractInterfaceMemberOnSingleLine) ||
                (isAutoImplementedProperty &&
                 Options.LineBreaks.PlaceAutoImplementedPropertyOnSingleLine) ||
                (isSimpleElement &&
                 Options.LineBreaks.PlaceSimpleMemberOnSingleLine);

            // First open brace
            FormattingToken openBraceTokenUnderProperty = resultTokens.FindLeadingToken(100, element);
            FormattingToken openBraceToken = resultTokens.FindToken(100, element);

            // For a simple property with PlaceSimpleMemberOnSingleLine on, the brace token's own
            // breaks are also cleared, apart from the one-line flag used for the other gaps.
            if (openBraceToken != null && isSimpleElement && Options.LineBreaks.PlaceSimpleMemberOnSingleLine)
            {
                EnsureLineBreaks(openBraceToken, 0);
            }

            if (openBraceTokenUnderProperty != null)
            {
                EnsureLineBreaks(openBraceTokenUnderProperty, Options.LineBreaks.PlaceOpenBraceOnNewLineForProperties && !isElementOnOneLine ? 1 : 0);
            }

            // getter and setter
            if (element.Getter != null)
            {
                // The get and set keywords are found by their text, with token type 1, among all
                // result tokens; the break goes before the accessor's own modifiers (private set).
                FormattingToken getterLeadingToken = resultTokens.FindLeadingToken(1, "get");
                // If every earlier token belongs to the getter, the walk back ends at null and no
                // break is set.
                while (getterLeadingToken != null && getterLeadingToken.Element == element.Getter)
                    getterLeadingToken = resultTokens.GetPreviousToken(getterLeadingToken);
                if (getterLeadingToken != null)
                {
                    EnsureLineBreaks(getterLeadingToken, isElementOnOneLine ? 0 : 1);
                }
            }

            if (element.Setter != null)
            {
                FormattingToken setterLeadingToken = resultTokens.FindLeadingToken(1, "set");
                while (setterLeadingToken != null && setterLeadingToken.Element == element.Setter)
                    setterLeadingToken = resultTokens.GetPreviousToken(setterLeadingToken);
                if (setterLeadingToken != null)
                {
                    EnsureLineBreaks(setterLeadingToken, isElementOnOneLine ? 0 : 1);
                }
            }

            // The closing brace uses the same rule as the opening one: one break only when
            // PlaceCloseBraceOnNewLineForProperties is on and the property is not one-line.
            FormattingToken closeBraceTokenUnderProperty = resultTokens.FindLeadingToken(115, element);

            if (closeBraceTokenUnderProperty != null)
            {
                EnsureLineBreaks(closeBraceTokenUnderProperty, Options.LineBreaks.PlaceCloseBraceOnNewLineForProperties && !isElementOnOneLine ? 1 : 0);
            }

            SetBlankLinesTokensAfterMember(element, resultTokens);
        }

        /// <summary>
        /// Event formatting follows the Property handler, with one-line placement coming only from
        /// the abstract or interface case and the simple case, and it reads the property brace
        /// options for its braces. The add and remove tokens are found by their text without the
        /// walk-back over accessor tokens used for get and set.
        /// </summary>
        private void SetFormattingElements(Event element, CodeGenTokens resultTokens)
        {
            SetBracketsFormatting(element, resultTokens);

            bool isAbstractOrInterfaceEvent = element.IsAbstract || IsInterfaceMember(element);
            bool isSimpleElement = CurlyBraceHelper.IsSimpleElement(element, Options);

            bool isElementOnOneLine = (isAbstractOrInterfaceEvent &&
                                       Options.LineBreaks.PlaceAbstractInterfaceMemberOnSingleLine) ||
                                      (isSimpleElement && Options.LineBreaks.PlaceSimpleMemberOnSingleLine);

            // First open brace
            FormattingToken openBraceTokenUnderEvent = resultTokens.FindLeadingToken(100, element);
            FormattingToken openBraceToken = resultTokens.FindToken(100, element);

            if (openBraceToken != null && isSimpleElement && Options.LineBreaks.PlaceSimpleMemberOnSingleLine)
            {
                EnsureLineBreaks(openBraceToken, 0);
            }

            if (openBraceTokenUnderEvent != null)
            {
                EnsureLineBreaks(openBraceTokenUnderEvent, Options.LineBreaks.PlaceOpenBraceOnNewLineForProperties && !isElementOnOneLine ? 1 : 0);
            }

            if (element.Adder != null)
            {
                FormattingToken adderLeadingToken = resultTokens.FindLeadingToken(1, "add");
                if (adderLeadingToken != null)
                {
                    EnsureLineBreaks(adderLeadingToken, isElementOnOneLine ? 0 : 1);
                }
            }

            if (element.Remover != null)
            {
                FormattingToken removerLeadingToken = resultTokens.FindLeadingToken(1, "remove");
                if (removerLeadingToken != null)
                {
                    EnsureLineBreaks(removerLeadingToken, isElementOnOneLine ? 0 : 1);
                }
            }

            FormattingToken closeBraceTokenUnderEvent = resultTokens.FindLeadingToken(115, element);

            if (closeBraceTokenUnderEvent != null)
            {
                EnsureLineBreaks(closeBraceTokenUnderEvent, Options.LineBreaks.PlaceCloseBraceOnNewLineForProperties && !isElementOnOneLine ? 1 : 0);
            }

            SetBlankLinesTokensAfterMember(element, resultTokens);
        }

        /// <summary>
        /// Handles one brace token type per call: 100 and 115 map to the type-declaration open and
        /// close options, and any other tokenType falls through the switch with no effect.
        /// </summary>
        private void SetFormattingElements(Interface element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForTypeDeclarations ? 1 : 0);
                    break;

                case 115:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForTypeDeclarations ? 1 : 0);
                    break;
            }
        }

        /// <summary>
        /// Interfaces get only brace placement here, without the ancestor-list spacing and
        /// blank-line rule applied to classes.
        /// </summary>
        private void SetFormattingElements(Interface element, CodeGenTokens resultTokens)
        {
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
        }

        private void SetFormattingElements(EventAccessor element, CodeGenTokens resultTokens)
        {
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
        }

        /// <summary>
        /// A simple accessor may sit on one line when PlaceSimpleAccessorOnSingleLine is on, with
        /// WithinSingleLineAccessor spacing inside its braces; otherwise the code-block brace
        /// options apply. For a simple accessor with that option off, type 100 gets a break only
        /// when PlaceOpenBraceOnNewLineForCodeBlocks is on and is otherwise left unchanged.
        /// </summary>
        private void SetFormattingElements(Accessor element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:

                    if (CurlyBraceHelper.IsSimpleElement(element, Options))
                    {
                        if (Options.LineBreaks.PlaceSimpleAccessorOnSingleLine)
                        {
                            EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceSimpleAccessorOnSingleLine ? 0 : 1);

                            // The brace token itself also loses its breaks so the body follows on
                            // the same line; spacing is then added only if no counted break
                            // remains, which can happen when KeepExistingLineBreaks keeps an
                            // existing one.
                            FormattingToken lbraceToken = resultTokens.FindToken(tokenType, element);

                            if (lbraceToken != null)
                            {
                                EnsureLineBreaks(lbraceToken, 0);
                            }

                            if (lbraceToken != null && !this.ContainsLineBreaks(lbraceToken))
                            {
                                EnsureWhiteSpaces(lbraceToken, Options.Spacing.WithinSingleLineAccessor ? 1 : 0);
                            }
                        }
                        else if (Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks)
                        {
                            EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, 1);
                        }
                    }
                    else
                    {
                        EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks ? 1 : 0);
                    }
                    break;

                case 115:
                    if (CurlyBraceHelper.IsSimpleElement(element, Options))
                    {
                        if (Options.LineBreaks.PlaceSimpleAccessorOnSingleLine)
                        {
                            this.EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceSimpleAccessorOnSingleLine ? 0 : 1);

                            FormattingToken rbraceToken = resultTokens.FindToken(tokenType, element);

                            if (rbraceToken != null)
                            {
                                // On the closing side the WithinSingleLineAccessor spacing goes on
                                // the token before the type-115 token, and only when that gap
                                // holds no counted break.
                                FormattingToken prevToken = resultTokens.GetPreviousToken(rbraceToken);

                                if (prevToken != null && !this.ContainsLineBreaks(prevToken))
                                {
                                    EnsureWhiteSpaces(prevToken, Options.Spacing.WithinSingleLineAccessor ? 1 : 0);
                                    break;
                                }
                            }
                        }
                        else if (Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks)
                        {
                            this.EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, 1);
                            break;
                        }
                    }
                    else
                    {
                        this.EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks ? 1 : 0);
                    }
                    break;
            }
        }

        private void SetFormattingElements(PropertyAccessor element, CodeGenTokens resultTokens)
        {
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
        }

        private void SetFormattingElements(Try element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;

                case 115:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;
            }
        }

        /// <summary>
        /// Gives the last token of the try one break when a Catch follows with
        /// PlaceCatchStatementOnNewLine on, or a Finally follows with
        /// PlaceFinallyStatementOnNewLine on; in every other case the token is left unchanged.
        /// </summary>
        private void SetTrailingLineBreakForLastToken(Try element, CodeGenTokens resultTokens)
        {
            FormattingToken lastToken = resultTokens.GetLastToken();
            if (lastToken != null)
            {
                Catch catchElement = element.NextSibling as Catch;
                Finally finallyElement = element.NextSibling as Finally;

                if (catchElement != null && Options.LineBreaks.PlaceCatchStatementOnNewLine)
                {
                    EnsureLineBreaks(lastToken, 1);
                }
                else if (finallyElement != null && Options.LineBreaks.PlaceFinallyStatementOnNewLine)
                {
                    EnsureLineBreaks(lastToken, 1);
                }
            }
        }

        private void SetFormattingElements(Try element, CodeGenTokens resultTokens)
        {
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
            this.SetTrailingLineBreakForLastToken(element, resultTokens);
        }

        private void SetFormattingElements(Catch element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;

                case 115:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;
            }
        }

        private void SetTrailingLineBreakForLastToken(Catch element, CodeGenTokens resultTokens)
        {
            FormattingToken lastToken = resultTokens.GetLastToken();

            if (lastToken != null)
            {
                Finally finallyElement = element.NextSibling as Finally;
                // Passes -1 when no Finally follows or the option is off, and
                // EnsureFormattingElements treats -1 as no change, so this step never removes
                // breaks from a catch.
                EnsureLineBreaks(lastToken, finallyElement != null && Options.LineBreaks.PlaceFinallyStatementOnNewLine ? 1 : -1);
            }
        }

        private void SetFormattingElements(Catch element, CodeGenTokens resultTokens)
        {
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeCatchParentheses);
            SetTrailingLineBreakForLastToken(element, resultTokens);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinCatchParentheses);
        }

        private void SetFormattingElements(Finally element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;

                case 115:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;
            }
        }

        private void SetFormattingElements(Finally element, CodeGenTokens resultTokens)
        {
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
        }

        private void SetFormattingElements(If element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;

                case 115:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;
            }
        }

        /// <summary>
        /// When the if directly follows an Else sibling, the gap before its type-38 token becomes
        /// one break with no spaces, or, with PlaceIfStatementFollowedByElseOnNewLine off, no break
        /// and one space; a missing keyword or previous token leaves everything unchanged.
        /// </summary>
        private void SetIfStatementFollowedByElseFormatting(If element, CodeGenTokens resultTokens)
        {
            FormattingToken keywordToken = resultTokens.FindToken(38, element);

            if (keywordToken == null)
            {
                return;
            }

            if (!(element.PreviousSibling is Else))
            {
                return;
            }

            FormattingToken prevToken = resultTokens.GetPreviousToken(keywordToken);

            if (prevToken == null)
            {
                return;
            }

            if (Options.LineBreaks.PlaceIfStatementFollowedByElseOnNewLine)
            {
                EnsureLineBreaks(prevToken, 1);
                EnsureWhiteSpaces(prevToken, 0);
            }
            else
            {
                // Calls EnsureFormattingElements directly with keepExisting false, so the break is
                // removed even when KeepExistingLineBreaks is on, which EnsureLineBreaks would
                // have honoured.
                EnsureFormattingElements(prevToken.NewFormattingElements, FormattingElementType.EOL, 0, false);
                EnsureWhiteSpaces(prevToken, 1);
            }

        }

        private void SetFormattingElements(If element, CodeGenTokens resultTokens)
        {
            SetIfStatementFollowedByElseFormatting(element, resultTokens);
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeIfParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinIfParentheses);
        }

        private void SetFormattingElements(Else element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;

                case 115:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;
            }
        }

        private void SetElseStatementOnNewLine(Else element, CodeGenTokens resultTokens)
        {
            // The break or space for the else is set on the token GetPreviousToken returns for
            // type 26 within element; if there is none, nothing changes.
            FormattingToken prevToken = resultTokens.GetPreviousToken(26, element);

            if (prevToken == null)
            {
                return;
            }

            // Off the new-line option the breaks are stripped regardless of
            // KeepExistingLineBreaks, and one space is added only if no WS or Tab is present, so
            // an existing tab or several spaces stay, unlike the else-if case above, which asks
            // for exactly one space.
            if (Options.LineBreaks.PlaceElseStatementOnNewLine)
            {
                EnsureLineBreaks(prevToken, 1);
                EnsureWhiteSpaces(prevToken, 0);
            }
            else
            {
                EnsureFormattingElements(prevToken.NewFormattingElements, FormattingElementType.EOL, 0, false);
                if (!this.ContainsWsOrTabs(prevToken))
                {
                    EnsureWhiteSpaces(prevToken, 1); // If the set of fromating elements does not contains white spaces, add one.
                }
            }                                             
        }

        private void SetFormattingElements(Else element, CodeGenTokens resultTokens)
        {
            SetElseStatementOnNewLine(element, resultTokens);
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
        }

        private void SetFormattingElements(Do element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;

                case 115:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;
            }
        }

        private void SetFormattingElements(Do element, CodeGenTokens resultTokens)
        {
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeWhileParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinWhileParentheses);

            // After the braces and the while parentheses, the token before the type-82 token gets
            // one break or none from PlaceWhileStatementOnNewLine; the parenthesis options used
            // for Do are the While ones.
            FormattingToken elementToken = resultTokens.FindToken(82, element);

            if (elementToken == null)
            {
                return;
            }

            FormattingToken prevToken = resultTokens.GetPreviousToken(elementToken);
            if (prevToken == null)
            {
                return;
            }

            EnsureLineBreaks(prevToken, Options.LineBreaks.PlaceWhileStatementOnNewLine ? 1 : 0);
        }

        private void SetFormattingElements(While element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;

                case 115:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;
            }
        }

        private void SetFormattingElements(While element, CodeGenTokens resultTokens)
        {
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeWhileParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinWhileParentheses);
        }

        private void SetFormattingElements(LambdaExpression element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForLambdaExpressions ? 1 : 0);
                    break;

                case 115:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForLambdaExpressions ? 1 : 0);
                    break;
            }
        }

        /// <summary>
        /// Brace placement comes from the lambda options, then the type-136 token and the token
        /// before it both get AroundLambdaExpressionOperator; if no type-136 token is found neither
        /// side is touched.
        /// </summary>
        private void SetFormattingElements(LambdaExpression element, CodeGenTokens resultTokens)
        {
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);

            FormattingToken rightToken = resultTokens.FindToken(136, element);

            if (rightToken == null)
            {
                return;
            }

            EnsureWhiteSpaces(rightToken, Options.Spacing.AroundLambdaExpressionOperator ? 1 : 0);

            FormattingToken leftToken = resultTokens.GetPreviousToken(rightToken);
            if (leftToken == null)
            {
                return;
            }

            EnsureWhiteSpaces(leftToken, Options.Spacing.AroundLambdaExpressionOperator ? 1 : 0);
        }

        /// <summary>
        /// When the anonymous method is simple and PlaceSimpleAnonymousMethodOnSingleLine is on,
        /// the breaks on the tokens leading to both braces and on the type-100 token itself are set
        /// to 0; otherwise the anonymous-method brace options apply.
        /// </summary>
        private void SetFormattingElements(AnonymousMethodExpression element, CodeGenTokens resultTokens)
        {
            bool isSimpleElement = CurlyBraceHelper.IsSimpleElement(element, Options);
            FormattingToken openBraceToken = resultTokens.FindToken(100, element);

            if (isSimpleElement && Options.LineBreaks.PlaceSimpleAnonymousMethodOnSingleLine)
            {
                EnsureLineBreaksBeforeToken(element, 100, resultTokens, 0);
                EnsureLineBreaksBeforeToken(element, 115, resultTokens, 0);

                if (openBraceToken != null)
                {
                    EnsureLineBreaks(openBraceToken, 0);
                }
            }
            else
            {
                EnsureLineBreaksBeforeToken(element, 100, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForAnonymousMethods ? 1 : 0);
                EnsureLineBreaksBeforeToken(element, 115, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForAnonymousMethods ? 1 : 0);
            }

            // For any simple anonymous method, whatever the single-line option,
            // WithinSingleLineAnonymousMethod spacing is set on each inner brace gap that holds no
            // counted break.
            if (isSimpleElement)
            {
                if (openBraceToken != null && !this.ContainsLineBreaks(openBraceToken))
                {
                    EnsureWhiteSpaces(openBraceToken, Options.Spacing.WithinSingleLineAnonymousMethod ? 1 : 0);
                }

                FormattingToken closeBraceToken = resultTokens.FindLeadingToken(115, element);
                if (closeBraceToken != null && !this.ContainsLineBreaks(closeBraceToken))
                {
                    EnsureWhiteSpaces(closeBraceToken, Options.Spacing.WithinSingleLineAnonymousMethod ? 1 : 0);
                }
            }
        }

        private void SetFormattingElements(Switch element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;

                case 115:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;
            }
        }

        private void SetFormattingElements(Switch element, CodeGenTokens resultTokens)
        {
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeSwitchParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinSwitchParentheses);
        }

        private void SetFormattingElements(For element, int tokenType, string value, CodeGenTokens resultTokens)
        {
            switch (tokenType)
            {
                case 100:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceOpenBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;

                case 115:
                    EnsureLineBreaksBeforeToken(element, tokenType, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForCodeBlocks ? 1 : 0);
                    break;
            }
        }

        private void SetFormattingElements(For element, CodeGenTokens resultTokens)
        {
            SetFormattingElements(element, 100, string.Empty, resultTokens);
            SetFormattingElements(element, 115, string.Empty, resultTokens);
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeForForeachParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinForForeachParentheses);
        }

        private void EnsureLineBreaksBeforeToken(LanguageElement element, int tokenType, CodeGenTokens resultTokens, int lineBreaksCount)
        {
            string newValue = string.Empty;
            EnsureLineBreaksBeforeToken(element, tokenType, newValue, resultTokens, lineBreaksCount);
        }

        /// <summary>
        /// Finds the leading token for tokenType within element and sets its line-break count; a
        /// missing token is ignored.
        /// </summary>
        private void EnsureLineBreaksBeforeToken(LanguageElement element, int tokenType, string value, CodeGenTokens resultTokens, int lineBreaksCount)
        {
            FormattingToken token = resultTokens.FindLeadingToken(tokenType, element);
            if (token != null)
            {
                this.EnsureLineBreaks(token, lineBreaksCount);
            }
        }

        private void EnsureWhiteSpaceBeforeToken(LanguageElement element, int tokenType, CodeGenTokens resultTokens, int whiteSpaceCount)
        {
            string newValue = string.Empty;
            this.EnsureWhiteSpaceBeforeToken(element, tokenType, newValue, resultTokens, whiteSpaceCount);
        }

        /// <summary>
        /// Whitespace counterpart of EnsureLineBreaksBeforeToken, used for the gaps before the
        /// parenthesis tokens of method declarations and calls.
        /// </summary>
        private void EnsureWhiteSpaceBeforeToken(LanguageElement element, int tokenType, string value, CodeGenTokens resultTokens, int whiteSpaceCount)
        {
            FormattingToken token = resultTokens.FindLeadingToken(tokenType, element);
            if (token != null)
            {
                this.EnsureWhiteSpaces(token, whiteSpaceCount);
            }
        }
        #endregion

        #region Formatting comments and preprocessor directives
        private void SetFormattingElementsForComment(Comment comment)
        {
        }

        /// <summary>
        /// Returns the last token of element.NewTokens, descending one level into its NestedTokens
        /// when it has any; deeper nesting is not followed, and a null element or NewTokens gives
        /// null.
        /// </summary>
        private FormattingToken GetLastToken(LanguageElement element)
        {
            if (element == null || element.NewTokens == null)
            {
                return null;
            }

            FormattingToken lastToken = (FormattingToken)element.NewTokens.GetLastToken();

            if (lastToken == null || lastToken.NestedTokensCount == 0)
            {
                return lastToken;
            }

            return (FormattingToken)lastToken.NestedTokens.GetLastToken();
        }

        /// <summary>
        /// Makes the EOL run directly in front of a directive in a formatting element list at least
        /// count long. The scan resets whenever another language element such as a comment appears,
        /// so only EOLs between the last such element and the directive are counted. It only adds:
        /// a longer run is left alone.
        /// </summary>
        private void EnsureLineBreaksBeforeDirective(
            PreprocessorDirective directive, FormattingElements formattingElements, int count, bool keepExisting
        )
        {
            if (directive == null || formattingElements == null)
            {
                return;
            }

            int countExisting = 0;
            int firstIndex = -1;
            int directiveIndex = -1;

            for (int i = 0; i < formattingElements.Count; i++)
            {
                LanguageElement languageElement = formattingElements[i] as LanguageElement;
                if (languageElement == directive)
                {
                    directiveIndex = i;
                    break;
                }

                if (languageElement != null)
                {
                    countExisting = 0;
                    firstIndex = -1;
                }
                else
                {
                    FormattingElement formattingElement = formattingElements[i] as FormattingElement;

                    if (formattingElement.IsEol())
                    {
                        if (firstIndex == -1)
                        {
                            firstIndex = i;
                        }

                        countExisting += formattingElement.CountConsecutive;
                    }
                }
            }

            // Example: [comment, EOL(1), directive] with count 2 resets at the comment, counts 1
            // at index 1, and inserts one new EOL at index 1, giving two EOL entries before the
            // directive; with no EOL there, insertion happens at directiveIndex, right in front of
            // the directive. If the directive is absent and no EOL was seen, nothing is inserted.
            if (count == countExisting)
            {
                return;
            }

            if (count > countExisting)
            {
                int countMissing = count - countExisting;
                int insertAt = firstIndex;

                if (insertAt == -1)
                {
                    insertAt = directiveIndex;
                }

                if (insertAt == -1)
                {
                    return;
                }

                for (int i = 0; i < countMissing; i++)
                {
                    formattingElements.Insert(insertAt, new FormattingElement(FormattingElementType.EOL));
                }
            }
        }

        /// <summary>
        /// Counts EOL elements from just past the directive up to the next language element and
        /// inserts the shortfall, one element per missing unit, at the first of them or, if none,
        /// right after the directive; a directive not in the list ends the call, and a longer run
        /// is left alone.
        /// </summary>
        private void EnsureLineBreaksAfterDirective(
            PreprocessorDirective directive, FormattingElements formattingElements, int count, bool keepExisting
        )
        {
            if (directive == null || formattingElements == null)
            {
                return;
            }

            int countExisting = 0;
            int firstIndex = -1;
            int directiveIndex = formattingElements.IndexOf(directive);

            if (directiveIndex == -1)
            {
                return;
            }

            // directiveIndex now points one past the directive, serving both as the scan start and
            // as the fallback insertion point, so new EOLs land after the directive rather than
            // before it.
            directiveIndex++;

            for (int i = directiveIndex; i < formattingElements.Count; i++)
            {
                if (formattingElements[i] is LanguageElement)
                {
                    break;
                }

                FormattingElement formattingElement = formattingElements[i] as FormattingElement;

                if (formattingElement.IsEol())
                {
                    if (firstIndex == -1)
                    {
                        firstIndex = i;
                    }

                    countExisting += formattingElement.CountConsecutive;
                }
            }

            if (count == countExisting)
            {
                return;
            }

            if (count > countExisting)
            {
                int countMissing = count - countExisting;
                int insertAt = firstIndex;

                if (insertAt == -1)
                {
                    insertAt = directiveIndex;
                }

                if (insertAt == -1)
                {
                    return;
                }

                for (int i = 0; i < countMissing; i++)
                {
                    formattingElements.Insert(insertAt, new FormattingElement(FormattingElementType.EOL));
                }
            }
        }

        /// <summary>
        /// Region directives get blank lines from two options: at a region start
        /// AroundRegionDirectives adds them before the directive and InsideRegionDirectives after
        /// it; at an end region the sides swap. Each request is for 2 EOL units, and other
        /// directive types are left alone.
        /// </summary>
        private void SetFormattingElementsForDirective(PreprocessorDirective directive)
        {
            if (directive == null)
            {
                return;
            }

            ILanguageFormattingElement element = directive;

            if (element == null)
            {
                return;
            }

            switch (directive.ElementType)
            {
                case LanguageElementType.EndRegionDirective:

                    if (Options.BlankLines.AroundRegionDirectives)
                    {
                        EnsureLineBreaksAfterDirective(directive, element.ParentFormattingElements, 2, Options.General.KeepExistingLineBreaks);
                    }

                    if (Options.BlankLines.InsideRegionDirectives && element.ParentFormattingElements != null)
                    {
                        EnsureLineBreaksBeforeDirective(directive, element.ParentFormattingElements, 2, Options.General.KeepExistingLineBreaks);
                    }

                    break;

                case LanguageElementType.Region:
                    if (Options.BlankLines.AroundRegionDirectives)
                    {
                        if (element.ParentFormattingElements != null)
                        {
                            EnsureLineBreaksBeforeDirective(directive, element.ParentFormattingElements, 2, Options.General.KeepExistingLineBreaks);
                        }
                    }

                    if (Options.BlankLines.InsideRegionDirectives)
                    {
                        EnsureLineBreaksAfterDirective(directive, element.ParentFormattingElements, 2, Options.General.KeepExistingLineBreaks);
                    }

                    break;
            }
        }

        private void SetFormattingElementsForCommentsAndDirectives(FormattingElements newFormattingElements)
        {
            if (newFormattingElements == null || newFormattingElements.Count == 0)
            {
                return;
            }

            // Count is read again on each pass, since the directive handlers may insert EOL
            // elements into this same list while it is being walked.
            for (int i = 0; i < newFormattingElements.Count; i++)
            {
                LanguageElement languageElement = newFormattingElements[i] as LanguageElement;

                if (languageElement != null)
                {
                    if (languageElement is PreprocessorDirective)
                    {
                        this.SetFormattingElementsForDirective(languageElement as PreprocessorDirective);
                    }
                    else if (languageElement is Comment)
                    {
                        this.SetFormattingElementsForComment(languageElement as Comment);
                    }
                }
            }
        }

        /// <summary>
        /// Applies directive handling to every token of the generated output, whatever element kind
        /// was dispatched; an empty or null collection does nothing.
        /// </summary>
        private void SetFormattingElementsForCommentsAndDirectives(CodeGenTokens resultTokens)
        {
            if (resultTokens == null || resultTokens.Count == 0)
            {
                return;
            }

            for (int i = 0; i < resultTokens.Count; i++)
            {
                FormattingToken token = resultTokens[i] as FormattingToken;
                if (token != null)
                {
                    this.SetFormattingElementsForCommentsAndDirectives(token.NewFormattingElements);
                }
            }
        }
        #endregion

        #region Formatting punctuation tokens

        /// <summary>
        /// Comma spacing puts AfterComma on the comma token and BeforeComma on the token before it;
        /// inside an Enumeration both are skipped, so its commas keep their spacing.
        /// </summary>
        private void SetCommaPunctuationsRules(LanguageElement element, FormattingToken commaToken, FormattingToken previousToken)
        {
            if (element is Enumeration)
            {
                return;
            }

            if (commaToken != null)
            {
                EnsureWhiteSpaces(commaToken, Options.Spacing.AfterComma ? 1 : 0);
            }

            if (previousToken != null)
            {
                EnsureWhiteSpaces(previousToken, Options.Spacing.BeforeComma ? 1 : 0);
            }
        }

        private void SetDotPunctuationsRules(LanguageElement element, FormattingToken dotToken, FormattingToken previousToken)
        {
            if (dotToken != null)
            {
                EnsureWhiteSpaces(dotToken, Options.Spacing.AfterDot ? 1 : 0);
            }

            if (previousToken != null)
            {
                EnsureWhiteSpaces(previousToken, Options.Spacing.BeforeDot ? 1 : 0);
            }
        }

        private void SetSemicolonPunctuationsRules(LanguageElement element, FormattingToken semicolonToken, FormattingToken previousToken)
        {
            if (semicolonToken != null)
            {
                // In a For, both semicolon options use -1 instead of 0 when off, so spacing in a
                // for header is never removed; elsewhere a false AfterSemicolon removes spaces,
                // while a false BeforeSemicolon also passes -1.
                if (element is For)
                {
                    EnsureWhiteSpaces(semicolonToken, Options.Spacing.AfterSemicolonInForStatement ? 1 : -1);
                }
                else
                {
                    EnsureWhiteSpaces(semicolonToken, Options.Spacing.AfterSemicolon ? 1 : 0);
                }

                // For an accessor of an auto-implemented property, or of an abstract or interface
                // property, under the matching single-line option, one space is requested after
                // the semicolon on top of the AfterSemicolon result just set, so 'get; set;' keeps
                // its gap.
                if (element is PropertyAccessor)
                {
                    Property property = element.Parent as Property;
                    if (property != null)
                    {
                        if ((Options.LineBreaks.PlaceAutoImplementedPropertyOnSingleLine && property.IsAutoImplemented) ||
                            (Options.LineBreaks.PlaceAbstractInterfaceMemberOnSingleLine && (property.IsAbstract || property.Parent is Interface)))
                        {
                            EnsureWhiteSpaces(semicolonToken, 1);
                        }
                    }
                }
            }

            if (previousToken != null)
            {
                if (element is For)
                {
                    EnsureWhiteSpaces(previousToken, Options.Spacing.BeforeSemicolonInForStatement ? 1 : -1);
                }
                else
                {
                    EnsureWhiteSpaces(previousToken, Options.Spacing.BeforeSemicolon ? 1 : -1);
                }
            }
        }

        /// <summary>
        /// Colon spacing by context: attributes, type declarations, conditional expressions and
        /// type parameters have their own option pairs; labels and case statements have only a
        /// before option, so the gap after their colon falls back to AfterColon. Any other element
        /// uses BeforeColon and AfterColon.
        /// </summary>
        private void SetColonPunctuationsRules(LanguageElement element, FormattingToken colonToken, FormattingToken previousToken)
        {
            if (colonToken != null)
            {
                if (element is Attribute)
                {
                    EnsureWhiteSpaces(colonToken, Options.Spacing.AfterAttributeTargetColon ? 1 : 0);
                }
                else if (element is TypeDeclaration)
                {
                    EnsureWhiteSpaces(colonToken, Options.Spacing.AfterColonForAncestorsListInTypeDeclaration ? 1 : 0);
                }
                else if (element is ConditionalExpression)
                {
                    EnsureWhiteSpaces(colonToken, Options.Spacing.AroundTernaryColonOperator ? 1 : 0);
                }
                else if (element is TypeParameter)
                {
                    EnsureWhiteSpaces(colonToken, Options.Spacing.AfterTypeParameterConstraintColon ? 1 : 0);
                }
                else
                {
                    EnsureWhiteSpaces(colonToken, Options.Spacing.AfterColon ? 1 : 0);
                }
            }

            if (previousToken != null)
            {
                if (element is Attribute)
                {
                    EnsureWhiteSpaces(previousToken, Options.Spacing.BeforeAttributeTargetColon ? 1 : 0);
                }
                else if (element is TypeDeclaration)
                {
                    EnsureWhiteSpaces(previousToken, Options.Spacing.BeforeColonForAncestorsListInTypeDeclaration ? 1 : 0);
                }
                else if (element is ConditionalExpression)
                {
                    EnsureWhiteSpaces(previousToken, Options.Spacing.AroundTernaryColonOperator ? 1 : 0);
                }
                else if (element is TypeParameter)
                {
                    EnsureWhiteSpaces(previousToken, Options.Spacing.BeforeTypeParameterConstraintColon ? 1 : 0);
                }
                else if (element is Label)
                {
                    EnsureWhiteSpaces(previousToken, Options.Spacing.BeforeColonInLabels ? 1 : 0);
                }
                else if (element is Case)
                {
                    EnsureWhiteSpaces(previousToken, Options.Spacing.BeforeColonInCaseStatement ? 1 : 0);
                }
                else
                {
                    EnsureWhiteSpaces(previousToken, Options.Spacing.BeforeColon ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// When BeforeOpenCurlyBraceOnTheSameLine is on, one space is requested on the previous
        /// token, but only if that gap holds no counted break and the element is not a Property,
        /// Event or Accessor; with the option off nothing is changed, so spaces are never removed
        /// here.
        /// </summary>
        private void SetOpenCurlyBracePunctuationsRules(LanguageElement element, FormattingToken lbraceToken, FormattingToken previousToken)
        {
            if (element == null || lbraceToken == null || previousToken == null)
            {
                return;
            }

            if (ContainsLineBreaks(previousToken))
            {
                return;
            }

            if (element is Property || element is Event || element is Accessor)
            {
                return;
            }

            if (Options.Spacing.BeforeOpenCurlyBraceOnTheSameLine)
            {
                EnsureWhiteSpaces(previousToken, 1);
            }
        }

        /// <summary>
        /// Visits every token of resultTokens and applies the rule for types 91, 94, 118, 90 and
        /// 100, each paired with its previous token, while element only selects the
        /// context-specific options. Because this pass runs after the per-kind handler, it can
        /// overwrite spacing those handlers put on the same gaps.
        /// </summary>
        private void SetFormattingElementsForPunctuations(LanguageElement element, CodeGenTokens resultTokens)
        {
            if (element == null || resultTokens == null)
            {
                return;
            }

            FormattingToken formattingToken = null;

            for (int i = 0; i < resultTokens.Count; i++)
            {
                formattingToken = resultTokens[i] as FormattingToken;

                if (formattingToken != null)
                {
                    if (formattingToken.Type == 91)
                    {
                        SetCommaPunctuationsRules(element, formattingToken, resultTokens.GetPreviousToken(formattingToken));
                    }
                    else if (formattingToken.Type == 94)
                    {
                        SetDotPunctuationsRules(element, formattingToken, resultTokens.GetPreviousToken(formattingToken));
                    }
                    else if (formattingToken.Type == 118)
                    {
                        SetSemicolonPunctuationsRules(element, formattingToken, resultTokens.GetPreviousToken(formattingToken));
                    }
                    else if (formattingToken.Type == 90)
                    {
                        SetColonPunctuationsRules(element, formattingToken, resultTokens.GetPreviousToken(formattingToken));
                    }
                    else if (formattingToken.Type == 100)
                    {
                        SetOpenCurlyBracePunctuationsRules(element, formattingToken, resultTokens.GetPreviousToken(formattingToken));
                    }
                }
            }
        }
        #endregion
        
        /// <summary>
        /// The type-114 token and the token before it share AroundTernaryQuestionOperator; the
        /// other half of the ternary is spaced by the type-90 colon rule in the punctuation pass.
        /// </summary>
        private void SetFormattingElements(ConditionalExpression element, CodeGenTokens resultTokens)
        {
            FormattingToken rightToken = resultTokens.FindToken(114, element);

            if (rightToken == null)
            {
                return;
            }

            EnsureWhiteSpaces(rightToken, Options.Spacing.AroundTernaryQuestionOperator ? 1 : 0);

            FormattingToken leftToken = resultTokens.GetPreviousToken(rightToken);
            if (leftToken == null)
            {
                return;
            }

            EnsureWhiteSpaces(leftToken, Options.Spacing.AroundTernaryQuestionOperator ? 1 : 0);
        }

        /// <summary>
        /// Sets the gap before the first type-102 token of element to 1 or 0; a null element, empty
        /// tokens, or a missing parenthesis or previous token leaves everything unchanged.
        /// </summary>
        private void SetSpacesBeforeStatementParenthesis(LanguageElement element, CodeGenTokens resultTokens, bool insertSpacesBeforeParenthesis)
        {
            if (element == null || resultTokens == null || resultTokens.Count == 0)
            {
                return;
            }

            FormattingToken lParen = resultTokens.FindToken(102, element);
            if (lParen == null)
            {
                return;
            }

            FormattingToken prevToken = resultTokens.GetPreviousToken(lParen);
            if (prevToken == null)
            {
                return;
            }

            EnsureWhiteSpaces(prevToken, insertSpacesBeforeParenthesis ? 1 : 0);
        }

        /// <summary>
        /// The type-102 token's own gap and the gap before the type-117 token get the same count;
        /// the open side is applied even when no type-117 token is found.
        /// </summary>
        private void SetSpacesWithinStatementParenthesis(LanguageElement element, CodeGenTokens resultTokens, bool insertSpacesWithinParenthesis)
        {
            if (element == null || resultTokens == null || resultTokens.Count == 0)
            {
                return;
            }

            FormattingToken lParen = resultTokens.FindToken(102, element);
            if (lParen != null)
            {
                EnsureWhiteSpaces(lParen, insertSpacesWithinParenthesis ? 1 : 0);
            }

            FormattingToken rParen = resultTokens.FindToken(117, element);
            if (rParen == null)
            {
                return;
            }

            FormattingToken prevToken = resultTokens.GetPreviousToken(rParen);
            if (prevToken == null)
            {
                return;
            }

            EnsureWhiteSpaces(prevToken, insertSpacesWithinParenthesis ? 1 : 0);
        }

        /// <summary>
        /// Type references get type-argument spacing, array rank bracket spacing, and spacing
        /// before the type-120 and type-114 tokens. Empty-bracket spacing applies only when the
        /// parent is an ArrayCreateExpression with no dimensions, while BeforeArrayRankBrackets is
        /// applied for any parent.
        /// </summary>
        private void SetFormattingElements(TypeReferenceExpression element, CodeGenTokens resultTokens)
        {
            FormatTypeArguments(element, resultTokens);

            FormattingToken leftToken = resultTokens.FindToken(101, element);
            if (leftToken != null)
            {
                ArrayCreateExpression arrayCreateExpression = element.Parent as ArrayCreateExpression;
                if (arrayCreateExpression != null)
                {
                    if (arrayCreateExpression.Dimensions == null || arrayCreateExpression.Dimensions.Count == 0)
                    {
                        EnsureWhiteSpaces(leftToken, Options.Spacing.WithinArrayRankEmptyBrackets ? 1 : 0);
                    }
                }

                FormattingToken prevToken = resultTokens.GetPreviousToken(leftToken);
                if (prevToken != null)
                {
                    EnsureWhiteSpaces(prevToken, Options.Spacing.BeforeArrayRankBrackets ? 1 : 0);
                }
            }

            // unsafe pointer type 
            FormattingToken mulToken = resultTokens.FindToken(120, element);
            FormattingToken beforeUnsafeToken = null;
            if (mulToken != null)
            {
                beforeUnsafeToken = resultTokens.GetPreviousToken(mulToken);
            }

            if (beforeUnsafeToken != null)
            {
                EnsureWhiteSpaces(beforeUnsafeToken, Options.Spacing.BeforeUnsafePointerDeclarationOperator ? 1 : 0);
            }

            // Cleared so the token found for type 120 is not reused when no type-114 token is
            // found.
            beforeUnsafeToken = null;

            FormattingToken nTypeToken = resultTokens.FindToken(114, element);
            if (nTypeToken != null)
            {
                beforeUnsafeToken = resultTokens.GetPreviousToken(nTypeToken);
            }

            if (beforeUnsafeToken != null)
            {
                EnsureWhiteSpaces(beforeUnsafeToken, Options.Spacing.BeforeNullableTypeOperator ? 1 : 0);
            }
        }

        private void SetFormattingElements(Checked statement, CodeGenTokens resultTokens)
        {
            SetSpacesBeforeStatementParenthesis(statement, resultTokens, Options.Spacing.BeforeCheckedUncheckedParentheses);
            SetSpacesWithinStatementParenthesis(statement, resultTokens, Options.Spacing.WithinCheckedUncheckedParentheses);
        }

        private void SetFormattingElements(Unchecked statement, CodeGenTokens resultTokens)
        {
            SetSpacesBeforeStatementParenthesis(statement, resultTokens, Options.Spacing.BeforeCheckedUncheckedParentheses);
            SetSpacesWithinStatementParenthesis(statement, resultTokens, Options.Spacing.WithinCheckedUncheckedParentheses);
        }

        private void SetFormattingElements(CheckedExpression element, CodeGenTokens resultTokens)
        {
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeCheckedUncheckedParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinCheckedUncheckedParentheses);
        }

        private void SetFormattingElements(UncheckedExpression element, CodeGenTokens resultTokens)
        {
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeCheckedUncheckedParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinCheckedUncheckedParentheses);
        }

        private void SetFormattingElements(DefaultValueExpression element, CodeGenTokens resultTokens)
        {
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeDefaultParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinDefaultParentheses);
        }

        private void SetFormattingElements(Fixed statement, CodeGenTokens resultTokens)
        {
            SetSpacesBeforeStatementParenthesis(statement, resultTokens, Options.Spacing.BeforeFixedParentheses);
            SetSpacesWithinStatementParenthesis(statement, resultTokens, Options.Spacing.WithinFixedParentheses);
        }

        private void SetFormattingElements(TypeOfExpression element, CodeGenTokens resultTokens)
        {
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeTypeofSizeofParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinTypeofSizeofParentheses);
        }

        private void SetFormattingElements(SizeOfExpression element, CodeGenTokens resultTokens)
        {
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeTypeofSizeofParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinTypeofSizeofParentheses);
        }

        private void SetFormattingElements(ForEach element, CodeGenTokens resultTokens)
        {
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeForForeachParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinForForeachParentheses);
        }

        private void SetFormattingElements(UsingStatement element, CodeGenTokens resultTokens)
        {
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeUsingLockParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinUsingLockParentheses);
        }

        private void SetFormattingElements(Lock element, CodeGenTokens resultTokens)
        {
            SetSpacesBeforeStatementParenthesis(element, resultTokens, Options.Spacing.BeforeUsingLockParentheses);
            SetSpacesWithinStatementParenthesis(element, resultTokens, Options.Spacing.WithinUsingLockParentheses);
        }

        private void SetFormattingElements(ArrayCreateExpression element, CodeGenTokens resultTokens)
        {
            // WithinArrayRankEmptyBrackets replaces WithinArrayRankBrackets when Dimensions is
            // null or empty; the chosen value is applied inside both brackets.
            bool withinBrackets = Options.Spacing.WithinArrayRankBrackets;
            if (element.Dimensions == null || element.Dimensions.Count == 0)
            {
                withinBrackets = Options.Spacing.WithinArrayRankEmptyBrackets;
            }

            FormattingToken leftToken = resultTokens.FindToken(101, element);
            if (leftToken != null)
            {
                EnsureWhiteSpaces(leftToken, withinBrackets ? 1 : 0);
            }

            FormattingToken rightToken = resultTokens.FindToken(116, element);
            if (rightToken != null)
            {
                FormattingToken prevToken = resultTokens.GetPreviousToken(rightToken);
                if (prevToken != null)
                {
                    EnsureWhiteSpaces(prevToken, withinBrackets ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Shared by Property, Event and IndexerExpression: WithinSquareBrackets for both inner
        /// gaps and BeforeOpenSquareBracket for the gap before the type-101 token; null or empty
        /// input returns at once.
        /// </summary>
        private void SetBracketsFormatting(LanguageElement element, CodeGenTokens resultTokens)
        {
            if (element == null || resultTokens == null || resultTokens.Count == 0)
            {
                return;
            }

            FormattingToken leftToken = resultTokens.FindToken(101, element);
            if (leftToken != null)
            {
                EnsureWhiteSpaces(leftToken, Options.Spacing.WithinSquareBrackets ? 1 : 0);

                FormattingToken prevToken = resultTokens.GetPreviousToken(leftToken);
                if (prevToken != null)
                {
                    EnsureWhiteSpaces(prevToken, Options.Spacing.BeforeOpenSquareBracket ? 1 : 0);
                }
            }

            FormattingToken rightToken = resultTokens.FindToken(116, element);
            if (rightToken != null)
            {
                FormattingToken prevToken = resultTokens.GetPreviousToken(rightToken);
                if (prevToken != null)
                {
                    EnsureWhiteSpaces(prevToken, Options.Spacing.WithinSquareBrackets ? 1 : 0);
                }
            }
        }

        private void SetFormattingElements(IndexerExpression element, CodeGenTokens resultTokens)
        {
            SetBracketsFormatting(element, resultTokens);
        }

        /// <summary>
        /// Array initializer braces get inner spacing from WithinArrayInitializerBraces and line
        /// breaks before each brace from the initializer options; on the closing side both the
        /// break and the space are set on the same previous token.
        /// </summary>
        private void SetFormattingElements(ArrayInitializerExpression element, CodeGenTokens resultTokens)
        {
            FormattingToken leftBrace = resultTokens.FindToken(100, element);
            if (leftBrace != null)
            {
                EnsureWhiteSpaces(leftBrace, Options.Spacing.WithinArrayInitializerBraces ? 1 : 0);

                FormattingToken prevToken = resultTokens.GetPreviousToken(leftBrace);

                if (prevToken != null)
                {
                    EnsureLineBreaks(prevToken, Options.LineBreaks.PlaceOpenBraceOnNewLineForArrayObjectAndCollInitializers ? 1 : 0);
                }
            }

            FormattingToken rightBrace = resultTokens.FindToken(115, element);

            if (rightBrace != null)
            {
                FormattingToken prevToken = resultTokens.GetPreviousToken(rightBrace);

                if (prevToken != null)
                {
                    EnsureLineBreaks(prevToken, Options.LineBreaks.PlaceCloseBraceOnNewLineForArrayObjectAndCollInitializers ? 1 : 0);
                    EnsureWhiteSpaces(prevToken, Options.Spacing.WithinArrayInitializerBraces ? 1 : 0);
                }
            }
        }

        private void SetFormattingElements(ParenthesizedExpression element, CodeGenTokens resultTokens)
        {
            FormattingToken lParen = resultTokens.FindToken(102, element);
            if (lParen != null)
            {
                EnsureWhiteSpaces(lParen, Options.Spacing.WithinExpressionParentheses ? 1 : 0);
            }

            FormattingToken rParen = resultTokens.FindToken(117, element);
            if (rParen != null)
            {
                FormattingToken prevToken = resultTokens.GetPreviousToken(rParen);
                if (prevToken != null)
                {
                    EnsureWhiteSpaces(prevToken, Options.Spacing.WithinExpressionParentheses ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// With PlaceConstructorInitializerOnSameLine off the count is -1, leaving the type-90
        /// token's breaks as they are, so this option only ever removes breaks and never adds them.
        /// </summary>
        private void SetFormattingElements(ConstructorInitializer element, CodeGenTokens resultTokens)
        {
            FormattingToken leftToken = resultTokens.FindToken(90, element);
            
            if (leftToken == null)
            {
                return;
            }

            EnsureLineBreaks(leftToken, Options.LineBreaks.PlaceConstructorInitializerOnSameLine ? 0 : -1);
        }

        /// <summary>
        /// Object initializers read the anonymous-type brace options; the opening side is found
        /// with GetPreviousToken(100, element), while the closing side goes through
        /// EnsureLineBreaksBeforeToken and its FindLeadingToken lookup.
        /// </summary>
        private void SetFormattingElements(ObjectInitializerExpression element, CodeGenTokens resultTokens)
        {
            FormattingToken lbraceToken = resultTokens.GetPreviousToken(100, element);
            if (lbraceToken != null)
            {
                EnsureLineBreaks(lbraceToken, Options.LineBreaks.PlaceOpenBraceOnNewLineForAnonymousTypes ? 1 : 0);
            }

            this.EnsureLineBreaksBeforeToken(element, 115, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForAnonymousTypes ? 1 : 0);
        }

        /// <summary>
        /// Only blocks whose direct parent is a Case are formatted here; any other block returns
        /// unchanged.
        /// </summary>
        private void SetFormattingElements(Block element, CodeGenTokens resultTokens)
        {
            if (!(element.Parent is Case))
            {
                return;
            }

            FormattingToken lbraceToken = resultTokens.GetPreviousToken(100, element);
            if (lbraceToken != null)
            {
                EnsureLineBreaks(lbraceToken, Options.LineBreaks.PlaceOpenBraceOnNewLineForBlocksUnderCaseStatement ? 1 : 0);
            }

            this.EnsureLineBreaksBeforeToken(element, 115, resultTokens, Options.LineBreaks.PlaceCloseBraceOnNewLineForBlocksUnderCaseStatement ? 1 : 0);
        }

        /// <summary>
        /// Puts a braceless simple statement on its owner's line or on the next one by setting the
        /// breaks on the token before the statement's first token. It applies only to statements
        /// whose parent is a Statement, or to an Else, and skips statements directly under an
        /// Accessor and those CurlyBraceHelper does not treat as simple.
        /// </summary>
        private void SetFormattingForSimpleEmbeddedStatement(Statement element, CodeGenTokens resultTokens)
        {
            if (element == null)
            {
                return;
            }

            // before return;
            // if (1 != 2)
            //     return;
            if (!(element.Parent is Statement || element is Else))
            {
                return;
            }

            if (element.Parent is Accessor)
            {
                return;
            }

            if (!CurlyBraceHelper.IsSimpleElement(element, Options))
            {
                return;
            }

            CodeGenTokens tokens = null;

            FormattingToken firstToken = resultTokens.GetFirstToken(out tokens);
            if (firstToken == null || tokens == null)
            {
                return;
            }

            FormattingToken prevToken = tokens.GetPreviousToken(firstToken);
            if (prevToken == null)
            {
                return;
            }

            EnsureLineBreaks(prevToken, Options.LineBreaks.PlaceSimpleEmbeddedStatementOnSingleLine ? 0 : 1);
        }

        /// <summary>
        /// Entry point for one generated element; element must not be null, since ElementType is
        /// read first. Kinds with no case skip straight to the shared passes.
        /// </summary>
        public void SetFormattingElements(LanguageElement element, CodeGenTokens resultTokens)
        {
            switch (element.ElementType)
            {
                case LanguageElementType.For:
                    this.SetFormattingElements(element as For, resultTokens);
                    break;

                case LanguageElementType.Switch:
                    this.SetFormattingElements(element as Switch, resultTokens);
                    break;

                case LanguageElementType.LambdaExpression:
                    this.SetFormattingElements(element as LambdaExpression, resultTokens);
                    break;

                case LanguageElementType.AnonymousMethodExpression:
                    this.SetFormattingElements(element as AnonymousMethodExpression, resultTokens);
                    break;

                case LanguageElementType.If:
                    this.SetFormattingElements(element as If, resultTokens);
                    break;

                case LanguageElementType.Else:
                    this.SetFormattingElements(element as Else, resultTokens);
                    break;

                case LanguageElementType.Do:
                    SetFormattingElements(element as Do, resultTokens);
                    break;

                case LanguageElementType.While:
                    SetFormattingElements(element as While, resultTokens);
                    break;

                case LanguageElementType.Try:
                    this.SetFormattingElements(element as Try, resultTokens);
                    break;

                case LanguageElementType.Catch:
                    this.SetFormattingElements(element as Catch, resultTokens);
                    break;

                case LanguageElementType.Finally:
                    this.SetFormattingElements(element as Finally, resultTokens);
                    break;

                case LanguageElementType.PropertyAccessorGet:
                case LanguageElementType.PropertyAccessorSet:
                    SetFormattingElements(element as PropertyAccessor, resultTokens);
                    break;

                case LanguageElementType.Interface:
                    this.SetFormattingElements(element as Interface, resultTokens);
                    break;

                case LanguageElementType.Property:
                    this.SetFormattingElements(element as Property, resultTokens);
                    break;

                case LanguageElementType.AttributeSection:
                    this.SetFormattingElements(element as AttributeSection, resultTokens);
                    break;

                case LanguageElementType.AddressOfExpression:
                    this.SetFormattingElements(element as AddressOfExpression, resultTokens);
                    break;

                case LanguageElementType.Assignment:
                    this.SetFormattingElements(element as Assignment, resultTokens);
                    break;

                case LanguageElementType.BinaryOperatorExpression:
                    this.SetFormattingElements(element as BinaryOperatorExpression, resultTokens);
                    break;

                case LanguageElementType.LogicalOperation:
                    this.SetFormattingElements(element as LogicalOperation, resultTokens);
                    break;

                case LanguageElementType.AttributeVariableInitializer:
                    this.SetFormattingElements(element as AttributeVariableInitializer, resultTokens);
                    break;

                case LanguageElementType.Attribute:
                    this.SetFormattingElements(element as Attribute, resultTokens);
                    break;

                case LanguageElementType.NamespaceReference:
                    this.SetFormattingElements(element as NamespaceReference, resultTokens);
                    break;

                case LanguageElementType.Namespace:
                    this.SetFormattingElements(element as Namespace, resultTokens);
                    break;

                case LanguageElementType.Class:
                    this.SetFormattingElements(element as Class, resultTokens);
                    break;

                case LanguageElementType.Const:
                case LanguageElementType.Variable:
                    this.SetFormattingElements(element as BaseVariable, resultTokens);
                    break;

                case LanguageElementType.InitializedVariable:
                    this.SetFormattingElements(element as InitializedVariable, resultTokens);
                    break;

                case LanguageElementType.ImplicitVariable:
                    this.SetFormattingElements(element as ImplicitVariable, resultTokens);
                    break;

                case LanguageElementType.Method:
                    this.SetFormattingElements(element as Method, resultTokens);
                    break;

                case LanguageElementType.ElementReferenceExpression:
                    this.SetFormattingElements(element as ElementReferenceExpression, resultTokens);
                    break;

                case LanguageElementType.MethodReferenceExpression:
                    this.SetFormattingElements(element as MethodReferenceExpression, resultTokens);
                    break;

                case LanguageElementType.MethodCall:
                    this.SetFormattingElements(element as MethodCall, resultTokens);
                    break;

                case LanguageElementType.TypeCastExpression:
                    this.SetFormattingElements(element as TypeCastExpression, resultTokens);
                    break;

                case LanguageElementType.TypeParameter:
                    this.SetFormattingElements(element as TypeParameter, resultTokens);
                    break;

                case LanguageElementType.ConditionalExpression:
                    this.SetFormattingElements(element as ConditionalExpression, resultTokens);
                    break;

                case LanguageElementType.TypeReferenceExpression:
                    this.SetFormattingElements(element as TypeReferenceExpression, resultTokens);
                    break;

                case LanguageElementType.Checked:
                    SetFormattingElements(element as Checked, resultTokens);
                    break;

                case LanguageElementType.Unchecked:
                    SetFormattingElements(element as Unchecked, resultTokens);
                    break;

                case LanguageElementType.UsingStatement:
                    SetFormattingElements(element as UsingStatement, resultTokens);
                    break;

                case LanguageElementType.Lock:
                    SetFormattingElements(element as Lock, resultTokens);
                    break;

                case LanguageElementType.ForEach:
                    SetFormattingElements(element as ForEach, resultTokens);
                    break;

                case LanguageElementType.Fixed:
                    SetFormattingElements(element as Fixed, resultTokens);
                    break;

                case LanguageElementType.TypeOfExpression:
                    SetFormattingElements(element as TypeOfExpression, resultTokens);
                    break;

                case LanguageElementType.SizeOfExpression:
                    SetFormattingElements(element as SizeOfExpression, resultTokens);
                    break;

                case LanguageElementType.DefaultValueExpression:
                    SetFormattingElements(element as DefaultValueExpression, resultTokens);
                    break;

                case LanguageElementType.CheckedExpression:
                    SetFormattingElements(element as CheckedExpression, resultTokens);
                    break;

                case LanguageElementType.UncheckedExpression:
                    SetFormattingElements(element as UncheckedExpression, resultTokens);
                    break;

                case LanguageElementType.GenericModifier:
                    SetFormattingElements(element as GenericModifier, resultTokens);
                    break;

                case LanguageElementType.ArrayCreateExpression:
                    SetFormattingElements(element as ArrayCreateExpression, resultTokens);
                    break;

                case LanguageElementType.ArrayInitializerExpression:
                    SetFormattingElements(element as ArrayInitializerExpression, resultTokens);
                    break;

                case LanguageElementType.IndexerExpression:
                    SetFormattingElements(element as IndexerExpression, resultTokens);
                    break;

                case LanguageElementType.ParenthesizedExpression:
                    SetFormattingElements(element as ParenthesizedExpression, resultTokens);
                    break;

                case LanguageElementType.Event:
                    this.SetFormattingElements(element as Event, resultTokens);
                    break;

                case LanguageElementType.EventAccessor:
                case LanguageElementType.EventAdd:
                case LanguageElementType.EventRemove:
                case LanguageElementType.EventRaise:
                    this.SetFormattingElements(element as EventAccessor, resultTokens);
                    break;

                case LanguageElementType.ConstructorInitializer:
                    SetFormattingElements(element as ConstructorInitializer, resultTokens);
                    break;

                case LanguageElementType.ObjectInitializerExpression:
                    SetFormattingElements(element as ObjectInitializerExpression, resultTokens);
                    break;

                case LanguageElementType.Block:
                    SetFormattingElements(element as Block, resultTokens);
                    break;
            }

            // These passes run for every element after its handler: directives first, then
            // punctuation spacing, then the embedded-statement break, where the as cast yields
            // null for non-statements and that pass returns at once.
            this.SetFormattingElementsForCommentsAndDirectives(resultTokens);
            this.SetFormattingElementsForPunctuations(element, resultTokens);
            this.SetFormattingForSimpleEmbeddedStatement(element as Statement, resultTokens);
        }


        #region Properties
        /// <summary>
        /// Read from CodeGen on every access, so option changes on the generator take effect on the
        /// next call.
        /// </summary>
        private CodeGenOptions Options
        {
            get
            {
                return CodeGen.Options;
            }
        }

        public CodeGen CodeGen
        {
            get
            {
                return _CodeGen;
            }
        }
        #endregion
    }
}
