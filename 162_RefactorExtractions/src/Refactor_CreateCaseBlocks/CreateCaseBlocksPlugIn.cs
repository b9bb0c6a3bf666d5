/*
 * Offers a refactoring that writes a switch with one case per enum member for the variable
 * declaration or enum-typed expression at the caret. CheckAvailability runs the element under the
 * caret through a chain of checks: element kind, enclosing member and loop, selection or caret
 * position, and a resolvable enumeration type. Apply and PreparePreview both normalize the element
 * with GetActiveElement and build the code with GenerateSwitchStatement. GetInsertionPoint then
 * picks the position and may rewrite the code's line breaks, so generation must come first. Inside
 * a switch with no cases only the case body is produced, otherwise a whole switch; the lazily
 * loaded Settings decide whether a default case is added.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using System;

namespace Refactor_CreateCaseBlocks
{
    public partial class CreateCaseBlocksPlugIn : StandardPlugIn
    {
        #region ctor
        public CreateCaseBlocksPlugIn()
        {
            // Creates the code provider and subscribes the Apply, CheckAvailability,
            // PreparePreview and OptionsChanged handlers; without this call the refactoring is
            // never offered.
            InitializeComponent();
        }
        #endregion ctor

        #region Settings
        /// <summary>
        /// Cached settings: null until Settings is first read, and replaced by the options-changed
        /// handler.
        /// </summary>
        private CreateCaseBlocksSettings _Settings;

        private CreateCaseBlocksSettings Settings
        {
            get
            {
                // Loads from the options page's storage only on first use, so later reads reuse
                // the same instance.
                if (_Settings == null)
                    _Settings = CreateCaseBlocksSettings.LoadFrom(OptCreateCaseBlocks.Storage);
                return _Settings;
            }
        }
        #endregion Settings

        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion InitializePlugIn

        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion FinalizePlugIn

        #region Helper Methods
        /// <summary>
        /// Returns false only when the active expression and the expression of its enclosing switch
        /// (or, failing that, enclosing case) resolve to the same element; non-expressions, a
        /// direct Switch parent with no child nodes, and elements with no enclosing switch
        /// expression all give true.
        /// </summary>
        private bool CheckParentSwitchStatement(LanguageElement active)
        {
            Expression expression = active as Expression;
            if (active == null || expression == null)
                return true;

            Expression switchExpression = null;
            LanguageElement language = active.Parent as Switch;
            if (language != null && ((BaseElement)language).NodeCount == 0)
                return true;

            Switch @switch = active.GetParent(LanguageElementType.Switch) as Switch;
            if (@switch != null)
                switchExpression = ((Switch)@switch).Expression;
            else
            {
                Case parentCase = active.GetParent(LanguageElementType.Case) as Case;
                if (parentCase != null)
                    switchExpression = ((Case)parentCase).Expression;
            }

            if (switchExpression == null)
                return true;

            // The two resolved elements are compared by reference, not by their source text.
            SourceTreeResolver resolver = new SourceTreeResolver();
            IElement activeElement = resolver.ResolveExpression(expression);
            IElement switchElement = resolver.ResolveExpression(switchExpression);

            return activeElement != switchElement;
        }

        /// <summary>
        /// The element must lie in a method, property or event body, and is rejected when it is, or
        /// lies within, the loop variable of a foreach or the initializer of a VB For Each.
        /// </summary>
        private bool IsValidElementParent(LanguageElement active)
        {
            if (active == null)
                return false;

            if (!active.InsideMethod && !active.InsideProperty && !active.InsideEvent)
                return false;

            LanguageElement parent = active.Parent;
            ForEach forEach = parent as ForEach;
            if (forEach != null)
            {
                BaseVariable loopVariable = forEach.LoopVariable as BaseVariable;
                if (loopVariable != null)
                {
                    if (active == loopVariable || active.IsParentedBy(loopVariable))
                        return false;
                }
            }

            DevExpress.CodeRush.StructuralParser.VB.VBForEach vbForEach = parent as DevExpress.CodeRush.StructuralParser.VB.VBForEach;
            if (vbForEach != null)
            {
                LanguageElement initializer = vbForEach.Initializer;
                if (initializer != null)
                {
                    if (active == initializer || active.IsParentedBy(initializer))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts variable declarations and expressions, but never a member initializer
        /// expression.
        /// </summary>
        private bool IsValidElement(LanguageElement active)
        {
            if (active == null)
                return false;

            if (active is MemberInitializerExpression)
                return false;

            return (active is BaseVariable) || (active is Expression);
        }

        /// <summary>
        /// A declaration is resolved through its declared type reference and an expression through
        /// the expression itself; the result is null when nothing resolves to an enumeration or the
        /// element is of another kind.
        /// </summary>
        private IEnumerationElement GetEnumerationElement(LanguageElement active)
        {
            if (active is BaseVariable)
                return ResolveEnumeration(((Member)(active as BaseVariable)).MemberTypeReference);

            if (active is Expression)
                return ResolveEnumeration(active as Expression);

            return null;
        }

        /// <summary>
        /// An expression whose declaration is itself an enum or an enum member, such as a reference
        /// to one enum value, is rejected, so only values whose type resolves to an enumeration
        /// qualify.
        /// </summary>
        private bool IsValidElementType(LanguageElement active)
        {
            if (active == null)
                return false;

            if (active is Expression)
            {
                IElement element = active.GetDeclaration(false);
                if (element is IEnumElement || element is IEnumerationElement)
                    return false;
            }

            return GetEnumerationElement(active) != null;
        }

        /// <summary>
        /// With a selection it must equal the element's range exactly; without one the caret must
        /// be inside it. Example: in a declaration of c with the caret on its type name, c's name
        /// range does not contain the caret, so the refactoring is not offered.
        /// </summary>
        private bool IsValidSelection(LanguageElement active, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (active == null)
                return false;

            if (selectionExists)
                return GetActiveElementRange(active) == selectionRange;

            if (active is BaseVariable)
                return active.NameRange.Contains(caret);

            return active.Range.Contains(caret);
        }

        /// <summary>
        /// The checks short-circuit in order, so the enumeration resolution in IsValidElementType
        /// runs only after the structural and caret checks have passed.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            // For Methodcalls, Properties and Fields, the active element is the Methodcall, Property or Field itself, and not the MethodReferenceExpression, PropertyReferenceExpression or FieldReferenceExpression nested within them.
            // Second, the active methodcall is actually the quantifiedelementreference within a methodreferenceexpression, so we need to actually check its parent to get what we need there.
            LanguageElement active = GetActiveElement(ea.Element);
            if (active == null)
                return false;

            if (!IsValidElement(active))
                return false;

            if (!IsValidElementParent(active))
                return false;

            if (!IsValidSelection(active, ea.SelectionExists, ea.SelectionRange, ea.Caret))
                return false;

            if (!IsValidElementType(active))
                return false;

            return true;
        }

        /// <summary>
        /// Climbs only one level from a type, method or qualified reference to its parent; Apply
        /// and PreparePreview use the same step, so they work on the element that passed the
        /// availability check.
        /// </summary>
        private LanguageElement GetActiveElement(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element is TypeReferenceExpression)
                return element.Parent;

            if (element is MethodReferenceExpression)
                return element.Parent;

            if (element is QualifiedElementReference)
                return element.Parent;

            return element;

        }

        /// <summary>
        /// A declaration is measured by its name alone, so selecting just the variable's name
        /// matches it.
        /// </summary>
        private SourceRange GetActiveElementRange(LanguageElement active)
        {
            if (active is BaseVariable)
                return active.NameRange;

            return active.Range;
        }

        /// <summary>
        /// A declaration is switched on by its name as raw snippet text; an expression is cloned
        /// rather than reusing the node that sits in the document's tree.
        /// </summary>
        private Expression GetSwitchExpression(LanguageElement active)
        {
            if (active is BaseVariable)
                return new SnippetExpression(active.Name);

            if (active is Expression)
                return ((BaseElement)active).Clone() as Expression;

            return null;
        }

        /// <summary>
        /// The label is the enum's full name with each '.' replaced by the language's type access
        /// operator, its namespace removed by StripNamespace, then the operator and member name.
        /// Example in C#, where the operator is '.': enum App.Colors with member Red gives
        /// Colors.Red once the namespace App is stripped.
        /// </summary>
        private Case GetCaseBlock(IEnumerationElement enumeration, string enumElementName, bool isFirst, bool isPreview)
        {
            Case caseBlock = new Case();

            // Only null returns a bare Case; the default block passes an empty string and so still
            // gets the body and break below.
            if (enumElementName == null)
                return caseBlock;

            // Get the fully-qualified and scrubbed name of the enumeration
            string name = enumeration.FullName;
            string typeAccessOp = CodeRush.Language.TypeAccessOperator;
            name = name.Replace(".", typeAccessOp);
            string enumName = CodeRush.Source.StripNamespace(name) + typeAccessOp + enumElementName;
            caseBlock.Expression = new SnippetExpression(enumName);

            // Special case for preview generation
            // We don't want the snippet to be split.
            if (!isPreview)
            {
                // Outside preview the first case holds the caret command and every later case a
                // marker, so after insertion the caret lands in the first case.
                if (isFirst)
                    caseBlock.AddNode(new SnippetCodeElement(TextCommands.Caret));
                else
                    caseBlock.AddNode(new SnippetCodeElement(TextCommands.Marker));
            }

            // Basic cases get no break; in other languages every case, the default included, ends
            // with one.
            if (!CodeRush.Language.IsBasic)
                caseBlock.AddNode(new Break());

            return caseBlock;
        }

        /// <summary>
        /// Returns an empty string when the element does not resolve to an enumeration. needBlock
        /// is the inverse of whether the enclosing switch already has a non-empty code block, so
        /// braces are generated only when that block is missing.
        /// </summary>
        private string GenerateSwitchStatement(LanguageElement active, bool isPreview)
        {
            string switchCode = string.Empty;

            IEnumerationElement enumeration = GetEnumerationElement(active);
            if (enumeration == null)
                return switchCode;

            // If active is switch - just generate its body
            if (IsParentedByEmptySwitch(active))
            {
                // Check if current switch have correct switch code block
                // we just generate blocks between '{' and '}'
                bool switchHasCorrectSwitchBlock = false;
                if (active != null)
                    switchHasCorrectSwitchBlock = IsSwitchHasCorrectCodeBlock(active.GetParentStatementOrVariable() as Switch);
                return GenerateSwitchStatementBody(enumeration, isPreview, !switchHasCorrectSwitchBlock);
            }

            return GenerateFullSwitchStatement(active, enumeration, isPreview);
        }

        /// <summary>
        /// Only enum-member children become cases and other children are skipped. In preview, count
        /// is 3 when the fourth member is reached, which adds an ellipsis line and stops; an enum
        /// of five members therefore shows three cases and "...".
        /// </summary>
        private string GenerateFullSwitchStatement(LanguageElement active, IEnumerationElement enumeration, bool isPreview)
        {
            Switch switchElement = new Switch();

            switchElement.Expression = GetSwitchExpression(active);
            int count = 0;
            IElementCollection elements = enumeration.Children;
            for (int i = 0; i < elements.Count; i++)
            {
                IEnumElement enumElement = elements[i] as IEnumElement;
                if (enumElement != null)
                {
                    // Generate max 3 elements in preview
                    if (isPreview && count > 2)
                    {
                        SnippetCodeElement ellipsisText = new SnippetCodeElement("...\r\n");
                        switchElement.AddNode(ellipsisText);
                        break;
                    }

                    bool isFirst = (count == 0);
                    Case caseBlock = GetCaseBlock(enumeration, enumElement.Name, isFirst, isPreview);
                    switchElement.AddNode(caseBlock);
                    count++;
                }
            }

            // The default case is added only when the option is on and the enum is not from a
            // referenced assembly; it always comes last, after the ellipsis in preview.
            if (!enumeration.InReferencedAssembly && Settings.GenerateDefaultBlock)
            {
                Case caseBlock = GetCaseBlock(enumeration, string.Empty, false, isPreview);
                caseBlock.IsDefault = true;
                switchElement.AddNode(caseBlock);
            }

            // The switch stands on lines of its own: its code ends its last line, as the insertion points take it.
            return CodeRush.StrUtil.AddLineTerminatorIfNecessery(CodeRush.Language.GenerateElement(switchElement));
        }

        /// <summary>
        /// Builds the cases with the same loop as the full switch, collected in a flat list; when
        /// needBlock is set they are moved into a Block so the output carries its own delimiters.
        /// Unlike the full switch, the result has its trailing line terminator removed.
        /// </summary>
        private string GenerateSwitchStatementBody(IEnumerationElement enumeration, bool isPreview, bool needBlock)
        {
            ElementList body = new ElementList();
            int count = 0;
            IElementCollection elements = enumeration.Children;
            for (int i = 0; i < elements.Count; i++)
            {
                IEnumElement enumElement = elements[i] as IEnumElement;
                if (enumElement != null)
                {
                    // Generate max 3 elements in preview
                    if (isPreview && count > 2)
                    {
                        SnippetCodeElement ellipsisText = new SnippetCodeElement("...\r\n");
                        body.AddNode(ellipsisText);
                        break;
                    }

                    bool isFirst = (count == 0);
                    Case caseBlock = GetCaseBlock(enumeration, enumElement.Name, isFirst, isPreview);
                    body.AddNode(caseBlock);
                    count++;
                }
            }

            if (!enumeration.InReferencedAssembly && Settings.GenerateDefaultBlock)
            {
                Case caseBlock = GetCaseBlock(enumeration, string.Empty, false, isPreview);
                caseBlock.IsDefault = true;
                body.AddNode(caseBlock);
            }

            string generatedCode = string.Empty;
            if (needBlock)
            {
                Block block = new Block();
                foreach (LanguageElement le in body.Nodes)
                {
                    block.AddNode(le);
                }
                generatedCode = CodeRush.Language.GenerateElement(block);
            }
            else
                generatedCode = CodeRush.Language.GenerateElement(body);

            return CodeRush.StrUtil.RemoveTrailingLineTerminator(generatedCode);
        }

        /// <summary>
        /// Empty means the nearest enclosing statement is a Switch with zero child nodes, that is,
        /// one with no cases yet.
        /// </summary>
        private bool IsParentedByEmptySwitch(LanguageElement active)
        {
            if (active == null)
                return false;

            Switch @switch = active.GetParentStatementOrVariable() as Switch;

            return (@switch != null && ((BaseElement)@switch).NodeCount == 0);
        }

        /// <summary>
        /// Uses the shared parser resolver; a result that is not an enumeration, or no result,
        /// gives null.
        /// </summary>
        private IEnumerationElement ResolveEnumeration(Expression expression)
        {
            if (expression == null)
                return null;

            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;

            IElement element = expression.Resolve(resolver);

            return element as IEnumerationElement;
        }

        /// <summary>
        /// Returns where the code goes and may add or remove line breaks in switchCode to fit that
        /// spot, so the code must already be generated. When no branch applies, SourcePoint.Empty
        /// is returned.
        /// </summary>
        private SourcePoint GetInsertionPoint(LanguageElement active, ref string switchCode)
        {
            SourcePoint insertionPoint = SourcePoint.Empty;

            if (active is Param)
            {
                LanguageElement method = active.GetParentMethodOrAccessor();
                // For a parameter the switch goes at the start of the enclosing method's or
                // accessor's code block.
                CodeRush.Language.GetCodeBlockStart(method, ref insertionPoint);
            }
            else if (active is BaseVariable)
            {
                LanguageElement nextSibling = active.NextCodeSibling;
                // The generated code ends with a line terminator, so placed at the next
                // statement's start it stands on its own line before it.
                if (nextSibling != null)
                    return nextSibling.Range.Start;
                else
                {
                    // With no following statement, the insertion goes at the end of the
                    // declaration, so a line break is put in front to start a new line, in place of
                    // the one the generated code ends with.
                    switchCode = "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(switchCode);
                    return active.Range.End;
                }
            }
            else if (active is Expression)
            {
                LanguageElement language = active.GetParentStatementOrVariable();
                if (language != null)
                {
                    // For 'return' statement we need to validate if switch() should be inserted
                    // before return or after: for i-give-value-to-variable-and-return-it_and_want_to_switch_statement
                    if (language is Return)
                        return language.Range.Start;

                    Switch switchStatement = language as Switch;

                    // For 'switch' expression we should insert switch contents for its code block
                    if (switchStatement != null && ((BaseElement)switchStatement).NodeCount == 0)
                    {
                        // Without a usable code block, the body (generated with its own braces)
                        // goes right after the switch's closing parenthesis.
                        if (!IsSwitchHasCorrectCodeBlock(switchStatement))
                            return ((ParentingStatement)switchStatement).ParensRange.End;
                        // A Basic Select Case's code starts at the end of its opening line, so the
                        // cases start on a new line.
                        if (CodeRush.Language.IsBasic)
                            switchCode = "\r\n" + switchCode;
                        // With a code block, the cases go at the start of its code range.
                        return ((DelimiterCapableBlock)switchStatement).BlockCodeRange.Start;
                    }

                    // This loop deals with elements that must come right after atomic statements,
                    // such as else/catch/finally relative to an if/try statement.  We need to insert
                    // af ter the entire chain.
                    for (int i = 0; i < 100; i++)
                    {
                        LanguageElement nextSibling = language.NextCodeSibling;
                        if (nextSibling == null || !nextSibling.CompletesPrevious)
                            break;
                        language = nextSibling;
                    }

                    // After the whole chain, the code goes before the next statement, or at the
                    // end of the last one with the same line-break swap used for declarations.
                    if (language.NextCodeSibling != null)
                        return language.NextCodeSibling.Range.Start;
                    else
                    {
                        switchCode = "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(switchCode);
                        return language.Range.End;
                    }
                }
            }

            return insertionPoint;
        }

        /// <summary>
        /// True only when the switch has a block whose code range is not empty; a block whose code
        /// start equals its end counts as missing.
        /// </summary>
        private bool IsSwitchHasCorrectCodeBlock(Switch @switch)
        {
            if (@switch == null)
                return false;

            return (@switch.HasBlock && @switch.BlockCodeRange.Start < @switch.BlockCodeRange.End);
        }

        /// <summary>
        /// A null document or element logs an error with a stack trace and inserts nothing.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement active)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (active == null)
            {
                Log.SendErrorWithStackTrace("Active LanguageElement is null.");
                return;
            }

            // Generated before the insertion point is looked up, because GetInsertionPoint may
            // rewrite this string.
            string switchCode = GenerateSwitchStatement(active, false);

            SourcePoint insertionPoint = GetInsertionPoint(active, ref switchCode);

            CodeRush.TextExpansions.Insert(document, insertionPoint, switchCode, false, true);
        }
        #endregion Helper Methods

        #region Event Handlers

        #region rpCreateCaseBlocks_CheckAvailability
        private void rpCreateCaseBlocks_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Availability is recomputed through IsAvailable each time the provider asks.
            ea.Available = IsAvailable(ea);
        }
        #endregion rpCreateCaseBlocks_CheckAvailability

        #region rpCreateCaseBlocks_Apply
        private void rpCreateCaseBlocks_Apply(object sender, ApplyContentEventArgs ea)
        {
            LanguageElement active = GetActiveElement(ea.Element);

            ApplyRefactoring(ea.TextDocument, active);
        }
        #endregion rpCreateCaseBlocks_Apply

        #region rpCreateCaseBlocks_PreparePreview
        /// <summary>
        /// Generates with isPreview set: at most three cases and no caret or marker commands, at
        /// the same insertion point as Apply. The leading and trailing line breaks that generation
        /// or GetInsertionPoint add are trimmed so the preview text starts and ends with code.
        /// </summary>
        private void rpCreateCaseBlocks_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            LanguageElement active = GetActiveElement(ea.Element);

            string switchCode = GenerateSwitchStatement(active, true);

            SourcePoint insertionPoint = GetInsertionPoint(active, ref switchCode);

            switchCode = switchCode.TrimStart(new char[] { '\r', '\n' });
            switchCode = switchCode.TrimEnd(new char[] { '\r', '\n' });

            ea.AddCodePreview(insertionPoint, switchCode, true);
        }
        #endregion rpCreateCaseBlocks_PreparePreview
        #endregion Event Handlers

        #region Options change
        private void CreateCaseBlocksPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Reloads only when this plug-in's page is among the changed pages; the new instance
            // replaces the cache, so later generation uses the new value.
            if (ea.OptionsPages.Contains(typeof(OptCreateCaseBlocks)))
            {
                _Settings = CreateCaseBlocksSettings.LoadFrom(OptCreateCaseBlocks.Storage);
            }
        }
        #endregion Options change
    }
}
