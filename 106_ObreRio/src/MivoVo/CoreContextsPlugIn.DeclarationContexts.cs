/*
 * Answers editor context queries: each ContextSatisfied handler inspects the caret, selection,
 * clipboard, parsed source tree, active project or IDE state through the CodeRush services and
 * writes the answer to ea.Satisfied. Many handlers only ever set Satisfied to true, so on a
 * failing path the result is whatever value the event args already carry. Parameterized contexts
 * read their inputs by name through GetRequiredParameter. Private helpers are shared between
 * handlers: IsCaretInParens serves both delegate checks, NextCharIs drives the block-follows
 * check, IsNative backs the native and managed checks, and the name-range helpers at the end
 * combine GetNameRange with the active caret or selection.
 */
using System;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using System.Collections.Specialized;

namespace MivoVo {
    public partial class CoreContextsPlugIn : StandardPlugIn {
        #region Context Implementations

        /// <summary>
        /// Either source of truth is enough: the source service's view of the active element or the
        /// caret's own test for being inside an XML doc comment.
        /// </summary>
        void ctxInXmlDocComment_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CodeRush.Source.InsideXMLDocComment
                        || CodeRush.Caret.InsideXmlDocComment;
        }

        void ctxActiveLanguageSupported_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            // Language support is judged only by whether a parser is active for the current
            // document.
            ea.Satisfied = CodeRush.Language.ActiveParser != null;
        }

        void ctxCaretInVirtualSpace_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CodeRush.Caret.InsideVirtualSpace;
        }

        void ctxInExpression_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            LanguageElement element = CodeRush.Source.Active;
            // The `is Expression` test also accepts subclasses of Expression; with no active
            // element the result is false.
            ea.Satisfied = element != null && element is Expression;
        }

        void ctxIsKeyword_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            Parameter parameter = ea.Parameters["keyword"];
            // The context's "keyword" parameter is passed as raw text to the active language's
            // keyword test, so the answer depends on the current language.
            ea.Satisfied = CodeRush.Language.IsKeyword(parameter.ValueAsStr);
        }

        void ctxWaitingForSecondKeyOfChord_ContextSatisfied(ContextSatisfiedEventArgs e) {
            e.Satisfied = CodeRush.Key.WaitingForSecondKeyOfChord;
        }

        void ctxDesignMode_ContextSatisfied(ContextSatisfiedEventArgs e) {
            e.Satisfied = CodeRush.IDE.Mode == IDEMode.Design;
        }

        void ctxDebugMode_ContextSatisfied(ContextSatisfiedEventArgs e) {
            e.Satisfied = CodeRush.IDE.Mode == IDEMode.Debug;
        }

        /// <summary>
        /// Compares the version as text; the VS-version handlers below use the enum overload
        /// instead.
        /// </summary>
        bool VSVersionMatches(string version) {
            return CodeRush.VSSettings.Version == version;
        }

        bool VSVersionMatches(VisualStudioVersion version) {
            return CodeRush.VSSettings.VisualStudioVersion == version;
        }

        void ctxVSVersion2002_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = VSVersionMatches(VisualStudioVersion.VS2002);
        }

        void ctxVSVersion2003_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = VSVersionMatches(VisualStudioVersion.VS2003);
        }

        void ctxVSVersion2005_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = VSVersionMatches(VisualStudioVersion.VS2005);
        }

        void ctxVSVersion2008_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = VSVersionMatches(VisualStudioVersion.VS2008);
        }

        /// <summary>
        /// Satisfied is only ever set to true here; with no active element or no enclosing delegate
        /// definition it is left as it arrived.
        /// </summary>
        void ctxInDelegateDeclaration_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            LanguageElement node = CodeRush.Source.Active;
            if (node == null) return;

            node = node.GetParent(LanguageElementType.DelegateDefinition);
            if (node == null) return;

            if (node.ElementType == LanguageElementType.DelegateDefinition)
                ea.Satisfied = true;
        }

        /// <summary>
        /// Works on the node's raw text: finds the last ')' and the last '(' before it, turns the
        /// caret into an index into that text, and accepts indexes after '(' up to and including
        /// ')'. Example: for "delegate void D(int x);" the '(' is at 15 and ')' at 21, so caret
        /// indexes 16 to 21 pass and 15, just before '(', fails.
        /// </summary>
        private bool IsCaretInParens(LanguageElement node) {
            if (node == null) return false;

            string nodeText = CodeRush.Documents.ActiveTextDocument.GetText(node.Range);

            int CloseParenIndex = nodeText.LastIndexOf(')');
            int OpenParenIndex = nodeText.LastIndexOf('(', CloseParenIndex - 1);

            SourcePoint CaretPoint = CodeRush.Caret.SourcePoint;
            // Re-expresses the caret relative to the node's start so it can be turned into an
            // index into nodeText rather than into the whole document.
            CaretPoint = CaretPoint.ExtractFromDocument(node.Range.Start);
            int caretLinearPos = CodeRush.StrUtil.ToIndex(nodeText, CaretPoint);
            return (caretLinearPos > OpenParenIndex && caretLinearPos <= CloseParenIndex);
        }

        /// <summary>
        /// Unlike the delegate-declaration context, this one sets false explicitly on every failing
        /// path.
        /// </summary>
        void ctxInDelegateParameters_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            LanguageElement node = CodeRush.Source.Active;
            if (node == null)
            {
                ea.Satisfied = false;
                return;
            }

            node = node.GetParent(LanguageElementType.DelegateDefinition);
            if (node == null || node.ElementType != LanguageElementType.DelegateDefinition)
            {
                ea.Satisfied = false;
                return;
            }

            ea.Satisfied = IsCaretInParens(node);
        }

        void ctxInParameterBlock_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Tests run in a fixed order: attribute block, attribute inside an attribute block,
            // method parentheses, property index brackets, delegate parentheses; any other element
            // gives false.
            LanguageElement node = CodeRush.Source.Active;
            if (node == null)
            {
                ea.Satisfied = false;
                return;
            }

            SourcePoint CaretPoint = CodeRush.Caret.SourcePoint;

            // Inside attributes.
            LanguageElement parent = node.GetParent(LanguageElementType.DelegateDefinition);
            // Being anywhere on an attribute counts as being in a parameter block, checked before
            // the member kinds so attributes win.
            if (node.ElementType == LanguageElementType.AttributeBlock)
            {
                ea.Satisfied = true;
                return;
            }
            else
            if (node.ElementType == LanguageElementType.Attribute && node.Parent != null && node.Parent.ElementType == LanguageElementType.AttributeBlock)
            {
                ea.Satisfied = true;
                return;
            }

            // Inside of methods and indexers.
            if (node.ElementType == LanguageElementType.Method) {
                Method method = (Method)node;
                // Both bounds are inclusive, so the caret just after '(' or just before ')'
                // counts; for empty "()" the two points coincide and the caret between them
                // passes.
                if (CaretPoint >= method.ParamOpenRange.End && CaretPoint <= method.ParamCloseRange.Start) {
                    ea.Satisfied = true;
                    return;
                } else {
                    ea.Satisfied = false;
                    return;
                }
            } else if (node.ElementType == LanguageElementType.Property) {
                Property indexer = (Property)node;
                // Uses the index bracket ranges of the property, the same inclusive test as for
                // methods.
                if (CaretPoint >= indexer.IndexOpenRange.End && CaretPoint <= indexer.IndexCloseRange.Start)
                {
                    ea.Satisfied = true;
                    return;
                }
                else
                {
                    ea.Satisfied = false;
                    return;
                }
            } else if (node.ElementType == LanguageElementType.DelegateDefinition) {
                // Inside of delegates.
                DelegateDefinition delDef = (DelegateDefinition)node;
                // Delegates use the text-based paren search instead of stored parenthesis ranges.
                ea.Satisfied = IsCaretInParens(delDef);
            } else {
                ea.Satisfied = false;
            }
        }

        bool CheckAfterNonWhiteSpace() {
            // While a template is expanding or its availability is being checked, the template
            // engine's left text is used; otherwise the text left of the caret. Example: "   "
            // trims to empty and gives false, "  foo" gives true; null gives false.
            string caretLeftText = CodeRush.TextExpansions.IsExpanding || CodeRush.Templates.CheckingAvailability ? CodeRush.Templates.LeftText : CodeRush.Caret.LeftText;
            if (caretLeftText == null)
                return false;
            return caretLeftText.Trim() != string.Empty;
        }
        void ctxAfterNonWhiteSpace_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CheckAfterNonWhiteSpace();
        }

        void ctxAtRegionStart_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            RegionDirective region = CodeRush.Source.ActiveRegion;
            // Only an exact match with the region's start point satisfies this.
            if (region != null && region.Range.Start == CodeRush.Caret.SourcePoint)
                ea.Satisfied = true;
        }

        void ctxAtRegionEnd_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            RegionDirective region = CodeRush.Source.ActiveRegion;
            if (region != null) {
                if (region.Range.Height == 1) // Let the ctxAtRegionStart handle case where nothing is between directives.
                    return;
                SourcePoint caretPoint = CodeRush.Caret.SourcePoint;
                SourcePoint endOfDirective = region.Range.End;
                // Builds the point EndTokenLength characters before the region's end, so the caret
                // at the very end or just before the closing token both count. Example: end offset
                // 30 with EndTokenLength 10 gives offset 20.
                SourcePoint beforeEndOfDirective = new SourcePoint(endOfDirective.Line, endOfDirective.Offset - region.EndTokenLength);
                if (caretPoint == endOfDirective || caretPoint == beforeEndOfDirective)
                    ea.Satisfied = true;
            }
        }

        void ctxHasEnum_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ITypeElement cbType = CodeRush.Clipboard.LastType;
            // Only the last type recorded by the clipboard service is tested; a non-enum or null
            // type leaves Satisfied unchanged.
            if (cbType is IEnumerationElement)
                ea.Satisfied = true;
        }

        void ctxInCodeSnippetField_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CodeRush.Caret.InCodeSnippetField();
        }

        void ctxIncrementalSearchActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CodeRush.Editor.IncrementalSearchActive;
        }

        void ctxOnFirstLine_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CodeRush.Caret.Line == 1;
        }

        void ctxOnLastLine_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            TextDocument td = CodeRush.Documents.ActiveTextDocument;
            // The last line is the one equal to the document's LineCount; with no active text
            // document Satisfied is left unchanged.
            if (td != null)
                ea.Satisfied = CodeRush.Caret.Line == td.LineCount;
        }

        bool ClipboardTypeImplements(string interfaceName) {
            ITypeElement type = CodeRush.Clipboard.LastType;
            return CodeRush.Source.Implements(type, interfaceName);
        }

        /// <summary>
        /// Returns true as soon as a second constructor is seen, whatever its parameters, or when
        /// any constructor has at least one parameter. A null collection, no constructors or a
        /// single parameterless one give false. Example: ctor() then ctor(int) returns true at the
        /// count check on the second.
        /// </summary>
        bool ConstructorHasParameter(IMemberElementCollection members) {
            if (members == null) return false;
            int ctorCount = 0;
            
            foreach (IMemberElement member in members) {
                if (DeclarationTester.IsConstructor(member)) 
                {
                    ctorCount += 1;
                    if (ctorCount > 1)
                        return true;
                    IMethodElement mbr = (IMethodElement)member;
                    IParameterElementCollection pec = mbr.Parameters;
                    if (pec != null && pec.Count > 0)
                        return true;
                }
            }
            return false;
        }

        bool HasStaticMember(ITypeElement type, string memberName) {
            if (type == null) return false;
            // Only the one member FindMember returns is tested; true just when it exists and is
            // static, false for a null type or no match.
            IMemberElement member = type.FindMember(memberName);
            if (member == null) return false;

            if (member.IsStatic)
                return true;

            return false;
        }

        void ctxHasIdentifierWithProperty_ContextSatisfied(ContextSatisfiedEventArgs ea)  {
            // The type name comes from the clipboard text; anything that is not a simple
            // identifier leaves Satisfied unchanged before any lookup.
            string typeName = CodeRush.Clipboard.GetText();
            string propertyName = ea.GetRequiredParameter("HasIdentifierWithProperty", "propertyName");

            if (!CodeRush.Language.IsSimpleIdentifier(typeName))
                return;

            // The name is resolved relative to the active element, and the property test is made
            // on whatever declaration that yields.
            IElement describeElement = CodeRush.Source.GetDeclaration(CodeRush.Source.Active, typeName);
            bool hasProperty = CodeRush.Source.HasProperty(describeElement, propertyName);
            ea.Satisfied = hasProperty;
        }

        void ctxDeclaresLocal_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CodeRush.Source.DeclaresLocal(ea.GetRequiredParameter("DeclaresLocal", "localName"));
        }

        void ctxDeclaresMember_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CodeRush.Source.DeclaresMember(ea.GetRequiredParameter("DeclaresMember", "memberName"));
        }
    
        void ctxHasMember_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CodeRush.Source.HasMember(ea.GetRequiredParameter("HasMember", "memberName"));
        }

        void ctxInheritsFrom_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CodeRush.Source.DescendsFrom(ea.GetRequiredParameter("InheritsFrom", "typeName"));
        }

        void ctxClipboardImplements_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = ClipboardTypeImplements(ea.GetRequiredParameter("Implements", "interfaceName"));
        }

        void ctxEnumerableTypeIsObject_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            // Reset to false first, so every early exit below reports false.
            ea.Satisfied = false;
            ITypeElement type = CodeRush.Clipboard.LastType;
            if (type == null) return;
            TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReference(type);
            // The clipboard type is turned into a type reference and rendered as code in the
            // active language, and that text keys the "EnumerableType" string lookup.
            string elementTypeText = CodeRush.Language.GenerateExpressionCode(typeReference);
            string enumerableEntry = CodeRush.Strings.Get("EnumerableType", elementTypeText);

            // ToLower makes the match case-insensitive. Example: an entry of "System.Object"
            // lowers to "system.object" and passes.
            if (enumerableEntry.ToLower() == "object" || enumerableEntry.ToLower() == "system.object") {
                ea.Satisfied = true;
            }
        }

        void ctxInStaticClass_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            Class currentClass = CodeRush.Source.ActiveClass;
            // No active class leaves Satisfied unchanged.
            if (currentClass == null)
                return;
            ea.Satisfied = currentClass.IsStatic;
        }

        void ctxHasStaticInitializer_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string typeFullName = ea.GetRequiredParameter("HasStaticInitializer", "typeFullName");
            ea.Satisfied = CodeRush.Source.HasStaticInitializer(typeFullName);
            // Each check is logged with the type name and its result.
            Log.SendBool(ImageTypeClass.Green, "HasStaticInitializer -- " + typeFullName, ea.Satisfied);
        }

        void ctxIsBuiltInType_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string typeFullName = ea.GetRequiredParameter("IsBuiltInType", "typeFullName");
            ea.Satisfied = CodeRush.Language.IsBuiltInType(typeFullName);
        }

        void ctxConstructorHasParameter_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string typeFullName = ea.GetRequiredParameter("ConstructorHasParameter", "typeFullName");
            ITypeElement type = CodeRush.Source.FindType(typeFullName);
            // A type that is not found still flows through, since ConstructorHasParameter returns
            // false for a null member collection.
            IMemberElementCollection members = CodeRush.Source.GetMemberElements(type);
            ea.Satisfied = ConstructorHasParameter(members);
            Log.SendBool(ImageTypeClass.Green, "ConstructorHasParameter -- " + typeFullName, ea.Satisfied);
        }

        void ctxInMethodBlock_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            Method currentMethod = CodeRush.Source.ActiveMethod;
            if (currentMethod == null) return;
            SourcePoint caret = CodeRush.Caret.SourcePoint;
            // The range runs from the end of the block's opening token to the start of its closing
            // token, so the caret on either brace token itself is outside.
            SourceRange rng = new SourceRange(currentMethod.BlockStart.End, 
                                              currentMethod.BlockEnd.Start);
            if (rng.IsEmpty) {
                // When that range is empty, the method's BlockCodeRange is used instead.
                rng = currentMethod.BlockCodeRange;
            }
            ea.Satisfied = rng.Contains(caret);
        }
        
        void ctxHasStaticMember_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string typeFullName = ea.GetRequiredParameter("HasStaticMember", "typeFullName");
            string memberName = ea.GetRequiredParameter("HasStaticMember", "memberName");
            ITypeElement type = CodeRush.Source.FindType(typeFullName);
            ea.Satisfied = HasStaticMember(type, memberName);
        }

        void ctxIsNamespaceReferenced_ContextSatisfied(ContextSatisfiedEventArgs ea)  {
            string namespaceName = ea.GetRequiredParameter("IsNamespaceReferenced", "namespace");
            // Every namespace reference in the active file is collected and compared by name.
            LanguageElementCollection nsrefs = CodeRush.Refactoring.FindAllNamespaceReferences(CodeRush.Source.ActiveFileNode, false);
            if (nsrefs == null) return;
            foreach (NamespaceReference reference in nsrefs) {
                // Plain string equality, so the match is exact and case-sensitive; the first hit
                // sets true and stops.
                if (reference.Name == namespaceName) {
                    ea.Satisfied = true;
                    return;
                }
            }
        }

        void ctxIsDisposable_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            // The type named by the "fullTypeName" parameter is tested by name against
            // System.IDisposable.
            ea.Satisfied = CodeRush.Source.Implements(ea.GetRequiredParameter("IsDisposable", "fullTypeName"), "System.IDisposable");
        }

        void ctxIsValueType_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            string fullTypeName = ea.GetRequiredParameter("IsValueType", "fullTypeName");
            // The active element is passed as the context for resolving the type name.
            ea.Satisfied = DefaultValueGenerator.IsValueType(CodeRush.Source.Active, fullTypeName);
        }

        void ctxInSwitch_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            LanguageElement node = CodeRush.Source.Active;
            if (node == null)
                return;
            // Satisfied when the active element is a switch or has a switch ancestor; it is never
            // set to false.
            if (node.ElementType == LanguageElementType.Switch)
                ea.Satisfied = true;
            else {
                LanguageElement parent = node.GetParent(LanguageElementType.Switch);
                if (parent != null) {
                    ea.Satisfied = true;
                    return;
                }
            }
        }

        void ctxInCase_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            LanguageElement node = CodeRush.Source.Active;
            if (node == null)
                return;
            // Same shape as the switch check, but for case labels: the element itself or any
            // case-label ancestor.
            if (node.ElementType == LanguageElementType.CaseLabel)
                ea.Satisfied = true;
            else {
                LanguageElement parent = node.GetParent(LanguageElementType.CaseLabel);
                if (parent != null) {
                    ea.Satisfied = true;
                    return;
                }
            }
        }

        void ctxDeclaresLocalOfType_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CodeRush.Source.DeclaresLocalOfType(ea.GetRequiredParameter("DeclaresLocalOfType", "fullName"));
        }

        /// <summary>
        /// Scans forward from startPos, skipping whitespace across lines, and reports whether the
        /// first non-whitespace character equals nextChar. On success nextCharPos is the start
        /// offset plus the skipped whitespace plus one. Example: offset 5 with surrounding text "
        /// {" skips 2 and yields offset 8.
        /// </summary>
        bool NextCharIs(TextDocument document, SourcePoint startPos, char nextChar, out SourcePoint nextCharPos) {
            nextCharPos = SourcePoint.Empty;
            if (document == null) return false;
            string artificialSpace;
            string surroundingText;
            SourcePoint pos = startPos;
            int offset;
            string trimSurroundingText;
            do {
                document.GetSurroundingText(pos, out artificialSpace, out surroundingText);
                trimSurroundingText = surroundingText.TrimStart();
                if (trimSurroundingText.Length > 0) {
                    // A different first non-whitespace character ends the search with false
                    // instead of continuing.
                    if (trimSurroundingText[0] != nextChar)
                        break;
                    offset = pos.Offset + (surroundingText.Length - trimSurroundingText.Length) + 1;
                    nextCharPos = new SourcePoint(pos.Line, offset);
                    return true;
                }
                // An empty or whitespace-only remainder moves the scan to column 1 of the next
                // line, until the line count is passed.
                pos = new SourcePoint(pos.Line + 1, 1);
            } while (pos.Line <= document.LineCount);
            return false;
        }

        void ctxBlockFollowsCaret_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            TextDocument td = CodeRush.Documents.ActiveTextDocument;
            if (td == null) return;
            SourcePoint caretPoint = CodeRush.Caret.SourcePoint;
            SourcePoint nextBracePoint;
            // Satisfied when the next non-whitespace text after the caret is '{', even if that
            // brace is on a later line.
            if (NextCharIs(td, caretPoint, '{', out nextBracePoint))
                ea.Satisfied = true;
        }

        void ctxImeCompositionActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = CodeRush.TextViews.ImeCompositionActive;
        }

        bool IsNative() {
            ProjectElement project = CodeRush.Source.ActiveProject;
            // With no active project, the code counts as native only when the active language is
            // C++; otherwise the project's native compile options decide.
            if (project == null) {
                if (CodeRush.Language.IsCPlusPlus)
                    return true;
                return false;
            }
            return project.HasNativeCompileOptions;
        }


        void ctxIsNativeCppApp_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = IsNative();
        }

        void ctxIsManagedApp_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            // The exact negation of IsNative, so in any state exactly one of the native and
            // managed contexts is satisfied.
            ea.Satisfied =  !IsNative();
        }

        void ctxHasArrayType_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ClipboardEntry entry = CodeRush.Clipboard.LastEntry;
            // No clipboard entry gives false.
            ea.Satisfied = entry != null && entry.HoldsArrayType;
        }

        void ctxAssemblyReferenced_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            string assemblyName = ea.GetRequiredParameter("AssemblyReferenced", "assemblyName");
            ea.Satisfied = CodeRush.Source.AssemblyReferenced(assemblyName);
        }

        void ctxInStaticMember_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            // Active members that are not a Member leave Satisfied unchanged.
            Member member = CodeRush.Source.ActiveMember as Member;
            if (member == null)
                return;
            ea.Satisfied = member.IsStatic;
        }

        void ctxFirstCharacterIsUppercase_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            string lineOfCode, remainingString;
            CodeRush.Caret.GetSurroundingText(out lineOfCode, out remainingString);
            // The text around the caret is handed to the template engine, and the last of its
            // possible template names is the one examined.
            StringCollection possibleTemplateNames = CodeRush.Templates.GetPossibleTemplateNames(lineOfCode);
            if (possibleTemplateNames == null || possibleTemplateNames.Count < 1)
                return;
            int AddedStringIndex = possibleTemplateNames.Count - 1;
            string addedString = possibleTemplateNames[AddedStringIndex];
            // A null or empty collection, or an empty last name, leaves Satisfied unchanged.
            if (addedString == null || addedString.Length < 1)
                return;
            ea.Satisfied = Char.IsUpper(addedString, 0);
        }

        /// <summary>
        /// Normally the element's NameRange; for an HTML attribute the value range replaces it. A
        /// null element yields an empty range.
        /// </summary>
        SourceRange GetNameRange(LanguageElement element) {
            SourceRange target = SourceRange.Empty;
            if (element == null)
                return target;

            target = element.NameRange;

            // Special case for HTML Attributes.
            if (element is HtmlAttribute) {
                HtmlAttribute htmlAttrib = (HtmlAttribute)element;
                target = htmlAttrib.ValueRange;
            }
            return target;
        }

        SourcePoint GetActiveCaret() {
            TextView tv = CodeRush.Documents.ActiveTextView;
            // Returns Empty when no text view is active; callers treat an empty point as having no
            // caret.
            if (tv == null)
                return SourcePoint.Empty;
            return tv.Caret.SourcePoint;
        }

        SourceRange GetActiveSelection() {
            TextView tv = CodeRush.Documents.ActiveTextView;
            // Returns Empty when no text view is active, and the selection otherwise.
            if (tv == null)
                return SourceRange.Empty;
            return tv.Selection.LogicalRange;
        }

        // Various Name Range Contexts
        bool CaretInNameRange(LanguageElement element) {
            // Fails when there is no active caret or the element has no usable name range;
            // otherwise the name range must contain the caret.
            SourcePoint caret = GetActiveCaret();
            if (caret.IsEmpty)
                return false;

            SourceRange target = GetNameRange(element);
            if (target.IsEmpty)
                return false;

            return target.Contains(caret);

        }

        bool SelectionEqualsNameRange(LanguageElement element) {
            SourceRange selection = GetActiveSelection();
            // A caret-only selection (a point) or an empty one never matches, so a real selection
            // is required.
            if (selection.IsEmpty || selection.IsPoint)
                return false;

            SourceRange target = GetNameRange(element);
            if (target.IsEmpty)
                return false;
            // The selection must cover exactly the name range, not merely overlap it.
            return target == selection;
        }

        LanguageElement GetGenericParentIfNeeded(LanguageElement element) {
            if (element == null) return null;
            
            // A generic modifier is replaced by its parent; any other element, and null, is
            // returned as given.
            if (element is GenericModifier)
                return element.Parent;
            
            return element;
        }

        #endregion
    }
}
