/*
 * Adds two CodeRush code providers that switch a method between returning a value and returning
 * nothing, in C# and in Visual Basic. Each provider follows the same path: CheckAvailability
 * decides from the caret and the active element, PreparePreview draws strikethroughs and previews,
 * and Apply edits the document. Convert to Function builds two lists, source ranges and
 * replacement strings, matched by index, and ApplyChanges replaces each range with its string.
 * Convert to Procedure works on a clone of the method instead: it clears the type, strips return
 * values, regenerates the method's text and puts it in place of the old method. Language-specific
 * output depends on CodeRush.Language.IsBasic.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;

namespace Code_Inversion
{
    /// <summary>
    /// Holds no state of its own apart from the two providers built in InitializeComponent; every
    /// other value is read from CodeRush's active source and language on each call.
    /// </summary>
    public class ConvertToFunctionPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
    {
        /// <summary>
        /// Keeps the spaces on both sides so that it can be put straight after a Basic parameter
        /// list, giving text such as ") As Integer".
        /// </summary>
        private const string STR_As = " As ";
        private const string STR_Function = "Function";
        private const string STR_Sub = "Sub";

        /// <summary>
        /// Compared with a resolved type's FullName, so it must be the full framework name and not
        /// the C# keyword.
        /// </summary>
        private const string STR_SystemVoid = "System.Void";
        private const string STR_Void = "void";
        private const string STR_SystemObject = "System.Object";

        /// <summary>
        /// Released in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Offered on a return statement inside a method that returns nothing; its handlers are
        /// hooked up in InitializeComponent.
        /// </summary>
        private DevExpress.CodeRush.Core.CodeProvider cpConvertToFunction;
        /// <summary>
        /// Offered on the name or type of a private function; SupportsAsyncMode is set to true for
        /// it, unlike cpConvertToFunction.
        /// </summary>
        private DevExpress.CodeRush.Core.CodeProvider cpConvertToProcedure;

        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion

        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region ConvertToFunction - CheckAvailability

        /// <summary>
        /// Accepts the caret in two places only: exactly at the end of the return statement, or
        /// inside the span from the start of the return to the start of its expression, which
        /// covers the return keyword and the space after it.
        /// </summary>
        private bool IsValidCaretOnReturn(Return activeReturn, bool selectionExists, SourcePoint caret)
        {
            Expression activeExpression = activeReturn.Expression;

            // A selection cannot exist and the stream position must be valid.
            if (selectionExists || caret.IsEmpty || activeExpression == null)
                return false;

            // mark
            if (activeReturn.Range.IsEmpty || activeExpression.Range.IsEmpty)
                return false;

            // End of the return range, just past its last character; for C# that is after the
            // semicolon.
            if (caret == activeReturn.Range.End)
                return true;

            // range for mark
            SourceRange markerRange = new SourceRange(activeReturn.Range.Start, activeExpression.Range.Start);
            // For "return x;" the marker range runs from the 'r' up to 'x', so a caret on the
            // keyword passes while a caret inside the expression does not.
            return markerRange.Contains(caret);
        }

        /// <summary>
        /// A return qualifies only when it carries an expression, is not in or made of an anonymous
        /// method, and belongs to a method that the parser classes as a procedure.
        /// </summary>
        private bool IsValidReturn(Return activeReturn)
        {
            Expression activeExpression = activeReturn.Expression;
            if (activeExpression == null)
                return false;

            // Or if we are pointing to an anonymous delegate or an anonymous method.
            if (CodeRush.Source.ActiveAnonymousExpression != null || activeExpression is IAnonymousMethodExpression)
                return false;

            // The return must be inside a method that returns nothing.
            Method parentMethod = activeReturn.GetParentMethod();
            // Rejects a return that is already inside a function, and one that is not inside any
            // method.
            if (parentMethod == null || parentMethod.MethodType != MethodTypeEnum.Procedure)
                return false;

            return true;
        }

        /// <summary>
        /// Runs the cheap caret test before IsValidReturn, which resolves the parent method and
        /// reads the active anonymous expression.
        /// </summary>
        private bool IsAvailableConvertToFunction(LanguageElement active, bool selectionExists, SourcePoint caret)
        {
            Return activeReturn = active as Return;
            if (activeReturn == null)
                return false;

            // For Caret.
            if (!IsValidCaretOnReturn(activeReturn, selectionExists, caret))
                return false;

            if (!IsValidReturn(activeReturn))
                return false;

            return true;
        }

        #endregion

        #region ConvertToProcedure - CheckAvailability

        /// <summary>
        /// Any selection disables the provider. Otherwise the caret must be on the method's name or
        /// on its declared return type; an empty range is skipped so that it is not tested with
        /// Contains.
        /// </summary>
        private bool IsValidCaretOnMethod(Method method, bool selectionExists, SourcePoint caret)
        {
            // A selection cannot exist.
            if (selectionExists)
                return false;

            SourceRange nameRange = method.NameRange;
            if (!nameRange.IsEmpty && nameRange.Contains(caret))
                return true;

            SourceRange typeRange = method.TypeRange;
            if (!typeRange.IsEmpty && typeRange.Contains(caret))
                return true;

            return false;
        }

        /// <summary>
        /// Limits the conversion to private, non-virtual, non-override, non-abstract, non-extern
        /// functions that implement no interface member. These limits keep the changed return type
        /// from reaching any signature that is fixed outside the method.
        /// </summary>
        private bool IsValidTypeMethod(Method method)
        {
            if (method.Visibility != MemberVisibility.Private)
                return false;

            // The method must return a value.
            if (method.MethodType != MethodTypeEnum.Function)
                return false;

            if (method.IsVirtual || method.IsOverride ||
                method.IsAbstract || method.IsExtern)
                return false;

            // An explicit or implicit interface implementation must keep the interface's return
            // type, so it is rejected even when it is private.
            if (SourceModelUtils.IsInterfaceImplementedMember(method))
                return false;

            return true;
        }

        /// <summary>
        /// Beyond the signature rules, every reference found inside the enclosing class, interface,
        /// struct or module must be a method call statement, so no caller uses the returned value.
        /// A collection with no references passes.
        /// </summary>
        private bool IsValidMethod(Method method)
        {
            if (!IsValidTypeMethod(method))
                return false;

            LanguageElement parent = method.GetParentClassInterfaceStructOrModule();
            if (parent == null)
                return false;

            // Searches only inside the parent type; a null result means the search could not run,
            // and the provider is then withheld.
            IElementCollection references = method.FindAllReferences(parent);
            if (references == null)
                return false;

            // Stops at the first reference that is not a statement of its own. A use such as "int
            // x = Foo();" blocks the conversion, while "Foo();" on its own line is allowed.
            foreach (IElement element in references)
            {
                if (!(element is IMethodCallStatement))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the method from the active element, so the active element may be the method or any
        /// element nested in it. The caret must still be on the method's name or type.
        /// </summary>
        private bool IsAvailableConvertToProcedure(LanguageElement active, bool selectionExists, SourcePoint caret)
        {
            Method activeMethod = GetActiveMethod(active);
            if (activeMethod == null)
                return false;

            // For Caret.
            if (!IsValidCaretOnMethod(activeMethod, selectionExists, caret))
                return false;

            if (!IsValidMethod(activeMethod))
                return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Returns the element when it is a method, otherwise its nearest enclosing method, or null
        /// when there is none or the element is null.
        /// </summary>
        private Method GetActiveMethod(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element is Method)
                return (Method)element;

            return element.GetParentMethod();
        }

        /// <summary>
        /// Looks up the language alias for a full type name by searching the values of
        /// CodeRush.Source.Aliases and returning the key that holds it. If the aliases map key k to
        /// the value System.Int32, a call with "System.Int32" returns k. When nothing matches, or
        /// the input or table is empty, the result is the empty string.
        /// </summary>
        private string GetAliasTypeName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return string.Empty;

            NameValueCollection aliases = CodeRush.Source.Aliases;

            if (aliases == null || aliases.Count == 0)
                return string.Empty;

            // AllKeys is taken once so that GetValues can be called for each key; a key may carry
            // several values.
            string[] keys = aliases.AllKeys;

            if (keys == null || keys.Length == 0)
                return string.Empty;

            // The first match in key order wins, so a type listed under two keys gets the earlier
            // key.
            foreach (string key in keys)
            {
                string[] values = aliases.GetValues(key);
                if (values == null || values.Length == 0)
                    continue;

                foreach (string value in values)
                {
                    if (value == typeName)
                        return key;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Works out the type text for the new function from the resolved type of the return
        /// expression. An await wraps the type in Task&lt;&gt;, needAddField turns the text into an
        /// editable field, needSelect places the caret and block anchor around it, and Basic gets a
        /// leading " As ". An expression that cannot be resolved gives the empty string.
        /// </summary>
        private string GetNameType(Return activeReturn, bool needSelect, bool needAddField)
        {
            Expression activeExpression = activeReturn.Expression;
            if (activeExpression == null)
                return string.Empty;

            string nameType = string.Empty;

            // Resolution may give a type reference expression, a type element, or another element;
            // only the first two produce a type name.
            IElement element = activeExpression.Resolve(ParserServices.SourceTreeResolver);
            if (element == null)
                return string.Empty;

            // A type reference is rebuilt as a syntax node and generated in the active language,
            // so its text matches that language's syntax.
            if (element is ITypeReferenceExpression)
            {
                TypeReferenceExpression typeReferenceExpression = SourceModelUtils.CreateTypeReferenceExpression(element);
                nameType = CodeRush.Language.GenerateElement(typeReferenceExpression);
            }
            else
            {
                ITypeElement typeElement = element as ITypeElement;
                if (typeElement != null)
                {
                    string typeFullName = element.FullName;

                    // Returning a void call's result cannot give a void function, so the type
                    // becomes object, generated in the active language's spelling.
                    if (typeFullName == STR_SystemVoid)
                    {
                        // Return a resolved "void" expression as "object".
                        TypeReferenceExpression typeReferenceObject = CodeRush.Language.GetActiveElementBuilder().BuildTypeReference(STR_SystemObject);
                        nameType = CodeRush.Language.GenerateElement(typeReferenceObject);
                    }
                    else
                    {
                        // A matching alias is preferred; otherwise StripNamespace shortens the
                        // full name as seen from the return's file. For example,
                        // "System.Collections.Generic.List" can lose its namespace when that
                        // namespace is already imported.
                        string alias = GetAliasTypeName(typeFullName);
                        if (!string.IsNullOrEmpty(alias))
                            nameType = alias;
                        else
                            nameType = CodeRush.Source.StripNamespace(activeReturn.FileNode, typeElement);
                    }
                }
            }

            // Stops before the await, field and selection steps, so an unresolved type never
            // yields a bare "Task<>" or " As ".
            if (string.IsNullOrEmpty(nameType))
                return string.Empty;

            // If we have an 'await' inside. We need to replace a type '...' on "Task<...>".
            if (activeExpression is AwaitExpression)
            {
                // For an awaited expression of type int in C#, the text becomes "Task<int>", and a
                // using or Imports for System.Threading.Tasks is declared so that Task resolves.
                nameType = string.Format("Task<{0}>", nameType);
                CodeRush.Source.DeclareNamespaceReference("System.Threading.Tasks");
            }

            // The field is added before the caret markers, so the caret and block anchor enclose
            // the field and not the other way round.
            if (needAddField == true)
            {
                nameType = TextCommands.Field(nameType);
            }

            if (needSelect == true)
            {
                nameType = TextCommands.Caret + nameType + TextCommands.BlockAnchor;
            }

            // Basic needs " As " before the type. Other languages place the type alone in the type
            // position.
            if (CodeRush.Language.IsBasic == false)
                return nameType;

            // Example in Basic: an Integer expression gives " As Integer", ready to insert at the
            // empty range after the closing parenthesis that GetTypeRnage returns for a Sub.
            return STR_As + nameType;
        }

        private string GetFullNameType(Return activeReturn, bool isNeedSelect)
        {
            Expression activeExpression = activeReturn.Expression;
            if (activeExpression == null)
                return string.Empty;

            ITypeElement typeElement = activeExpression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (typeElement == null)
                return string.Empty;

            return typeElement.FullName;
        }

        /// <summary>
        /// A zero-length range at the start of the return, where the marker or final-target command
        /// is inserted.
        /// </summary>
        private SourceRange GetMarkerRange(Return activeReturn)
        {
            return new SourceRange(activeReturn.Range.Start, activeReturn.Range.Start);
        }

        /// <summary>
        /// Gives the range of the method's declared type, which is replaced or struck through. When
        /// no type reference exists, Basic gets an insertion point after the parameter list and
        /// other languages get SourceRange.Empty.
        /// </summary>
        private SourceRange GetTypeRnage(Method method)
        {
            TypeReferenceExpression typeReferenceExpression = method.MemberTypeReference;
            if (typeReferenceExpression == null)
            {
                // There is no range in c#.
                if (CodeRush.Language.IsBasic == true)
                {
                    // A Sub has no type reference, so the insertion point is an empty range at the
                    // closing parenthesis. GetNameType supplies the leading " As ".
                    SourcePoint start = method.ParamCloseRange.End;
                    return new SourceRange(start, start);
                }

                return SourceRange.Empty;
            }

            // In C# this covers the type before the name, such as "void" or "int".
            return typeReferenceExpression.Range;
        }

        /// <summary>
        /// In Basic this is the "Sub" or "Function" keyword of the declaration.
        /// </summary>
        private SourceRange GetRangeStartSub(Method method)
        {
            return method.MethodKeyWordRange;
        }

        /// <summary>
        /// Covers the last three characters of the method's range, where "End Sub" finishes, so
        /// that "Sub" can become "Function".
        /// </summary>
        private SourceRange GetRangeEndSub(Method method)
        {
            SourcePoint end = method.Range.End;
            SourcePoint start = end;
            // For a method ending at offset 40 on its last line, the range runs from offset 37 to
            // 40.
            start.Offset = start.Offset - "Sub".Length;

            return new SourceRange(start, end);
        }

        /// <summary>
        /// Finds where a &lt;returns&gt; tag can be added in the method's XML doc comment: the end
        /// of the last &lt;param&gt; element, or, with no param, the end of the last
        /// &lt;summary&gt;. A method with no doc comment, no nodes or neither tag gives
        /// SourceRange.Empty, and no tag is added.
        /// </summary>
        private SourceRange GetRangeForReturnsDocComment(Method method)
        {
            if (method == null)
                return SourceRange.Empty;

            XmlDocComment docComment = method.DocComment;
            if (docComment == null)
                return SourceRange.Empty;

            NodeList nodes = docComment.Nodes;
            if (nodes == null || nodes.Count == 0)
                return SourceRange.Empty;

            // The loop overwrites these, so each holds the last element of its name among the
            // top-level nodes.
            XmlElement xmlSummary = null;
            XmlElement xmlParam = null;
            foreach (LanguageElement element in nodes)
            {
                XmlElement xmlElement = element as XmlElement;
                if (xmlElement == null)
                    continue;

                if (xmlElement.Name == "summary")
                    xmlSummary = xmlElement;

                else if (xmlElement.Name == "param")
                    xmlParam = xmlElement;
            }

            if (xmlParam != null)
            {
                SourcePoint end = xmlParam.Range.End;
                return new SourceRange(end, end);
            }

            if (xmlSummary != null)
            {
                SourcePoint end = xmlSummary.Range.End;
                return new SourceRange(end, end);
            }

            return SourceRange.Empty;
        }

        /// <summary>
        /// Lists, in a fixed order, the ranges that Convert to Function replaces. This order must
        /// match GetRefactoringStringsForInsert item by item when isForInsert is true, and
        /// GetRefactoringStringsForPreview when it is false. The order is: marker, type, Basic
        /// keyword, Basic end keyword, doc comment point. When the return has no parent method, the
        /// result is null.
        /// </summary>
        private List<SourceRange> GetRefactoringRanges(Return activeReturn, bool isForInsert)
        {
            Method method = activeReturn.GetParentMethod();
            if (method == null)
                return null;

            List<SourceRange> ranges = new List<SourceRange>();

            // The marker range exists only for a real insert; the preview does not show it.
            if (isForInsert == true)
            {
                SourceRange markerRange = GetMarkerRange(activeReturn);
                ranges.Add(markerRange);
            }

            SourceRange typeRange = GetTypeRnage(method);
            ranges.Add(typeRange);

            // Basic also needs "Sub" replaced, both in the header and, on insert, in "End Sub". C#
            // changes only the type.
            if (CodeRush.Language.IsBasic == true)
            {
                SourceRange rangeKeyWord = GetRangeStartSub(method);
                ranges.Add(rangeKeyWord);

                if (isForInsert == true)
                {
                    SourceRange rangeEnd = GetRangeEndSub(method);
                    ranges.Add(rangeEnd);
                }
            }

            // Added under the same IsEmpty test that GetRefactoringStringsForInsert uses, so both
            // lists gain or skip this entry together.
            if (isForInsert == true)
            {
                SourceRange rangeComment = GetRangeForReturnsDocComment(method);
                if (!rangeComment.IsEmpty)
                    ranges.Add(rangeComment);
            }

            return ranges;
        }

        /// <summary>
        /// Builds the replacement strings matching GetRefactoringRanges(activeReturn, true). With a
        /// doc comment the list is: final target, selected type field, the Basic keywords, and the
        /// &lt;returns&gt; text. Without one it is: marker, selected type, and the Basic keywords.
        /// </summary>
        private List<string> GetRefactoringStringsForInsert(Return activeReturn)
        {
            List<string> strings = new List<string>();

            Method method = activeReturn.GetParentMethod();
            bool isAddDocComment = !GetRangeForReturnsDocComment(method).IsEmpty;

            // With a doc comment, the return's position becomes the final target, and the type and
            // <returns> text become fields the user tabs through. Otherwise only a marker is
            // dropped there.
            string addMarker = isAddDocComment ? TextCommands.FinalTarget : TextCommands.Marker;
            strings.Add(addMarker);

            // The type is selected, and it is made a field only when the <returns> field also
            // exists, so the two fields are visited in turn.
            string nameType = GetNameType(activeReturn, true, isAddDocComment);
            strings.Add(nameType);

            if (CodeRush.Language.IsBasic == true)
            {
                // Added twice: once for the header keyword and once for the "Sub" in "End Sub".
                strings.Add(STR_Function);
                strings.Add(STR_Function);
            }

            if (isAddDocComment)
            {
                // Generates an empty <returns> element holding a field, prefixed with a newline so
                // it sits on its own line after the param or summary end.
                XmlElement element = new XmlElement("returns");
                XmlText text = new XmlText(TextCommands.Field(string.Empty));
                element.AddNode(text);
                string result = System.Environment.NewLine + CodeRush.Language.GenerateElement(element);

                // A trailing line break from generation is removed, because the insertion point is
                // already followed by the existing line end.
                result = CodeRush.StrUtil.EndsWithLineTerminator(result) == true ?
                    CodeRush.StrUtil.RemoveLastLineTerminator(result) : result;

                strings.Add(result);
            }

            return strings;
        }

        /// <summary>
        /// Matches GetRefactoringRanges(activeReturn, false), which gives the type range and, in
        /// Basic, the keyword range; it has no markers, fields or selection.
        /// </summary>
        private List<string> GetRefactoringStringsForPreview(Return activeReturn)
        {
            List<string> strings = new List<string>();

            string nameType = GetNameType(activeReturn, false, false);
            strings.Add(nameType);

            if (CodeRush.Language.IsBasic == true)
                strings.Add(STR_Function);

            return strings;
        }

        #region ConvertToFunction - Apply

        // Removes the expressions of returns and a trailing return of the method.
        private void ChangeReturnsInMethod(LanguageElement element)
        {
            // This runs on the clone, so the original tree is untouched until ReplaceMethod. Every
            // return at any depth loses its expression. A call, assignment, increment, decrement or
            // await keeps its effect as a statement of its own just before the return.
            Return activeReturn = element as Return;
            if (activeReturn != null)
            {
                Expression expression = activeReturn.Expression;
                activeReturn.Expression = null;
                if (expression is MethodCallExpression || expression is AssignmentExpression || expression is UnaryIncrement ||
                    expression is UnaryDecrement || expression is AwaitExpression)
                    element.Parent.InsertNode(element.Parent.Nodes.IndexOf(element), ExpressionStatement.FromExpression(expression));
            }

            NodeList nodes = element.Nodes;
            if (nodes == null)
                return;

            // A copy is walked, as a return inserts a statement into the list of its parent.
            foreach (object obj in nodes.ToArrayList())
            {
                LanguageElement childElement = obj as LanguageElement;
                if (childElement == null)
                    continue;

                ChangeReturnsInMethod(childElement);
            }

            // Runs after the children have been processed, so a trailing return has already handed
            // any call or assignment to a statement before it; only that return is then dropped.
            // Only the method's own last statement is removed, and a return nested in a block
            // stays as an empty "return;".
            int count = nodes.Count;
            if (element is Method && count > 0)
            {
                Return lastReturn = nodes[count - 1] as Return;
                if (lastReturn == null)
                    return;

                nodes.RemoveAt(count - 1);
            }
        }

        /// <summary>
        /// Collects the ranges to strike through in the Convert to Procedure preview. A return that
        /// is the method's last direct child is struck out whole; any other return shows only its
        /// expression struck. Returns with no expression add nothing, and the search does not go
        /// inside a return.
        /// </summary>
        private List<SourceRange> GetRangeReturnsExpressions(LanguageElement element)
        {
            List<SourceRange> ranges = new List<SourceRange>();

            if (element != null)
            {
                Return activeReturn = element as Return;
                if (activeReturn != null)
                {
                    LanguageElement parent = element.Parent;
                    // This matches ChangeReturnsInMethod, which removes only a return that is the
                    // method's last direct node.
                    if (parent is Method && parent.LastChild == element)
                        ranges.Add(element.Range);

                    else
                    {
                        Expression expression = activeReturn.Expression;
                        if (expression != null)
                            ranges.Add(expression.Range);
                    }
                }
                else if (element.Nodes != null && element.NodeCount > 0)
                {
                    foreach (LanguageElement childElement in element.Nodes)
                    {
                        List<SourceRange> childRanges = GetRangeReturnsExpressions(childElement);

                        ranges.AddRange(childRanges);
                    }
                }
            }

            return ranges;
        }
        #endregion

        #region ConvertToProcedure - Apply

        /// <summary>
        /// The keyword shown in the preview in place of the return type.
        /// </summary>
        private string GetStringConvertToProcedure(Method method)
        {
            if (CodeRush.Language.IsBasic == true)
                return STR_Sub;

            return STR_Void;
        }

        /// <summary>
        /// Before as Type.
        /// </summary>
        private SourceRange GetAsTypeRnage(Method method)
        {
            // Covers the text from the closing parenthesis to the end of the type, so ") As
            // Integer" loses " As Integer".
            SourcePoint start = method.ParamCloseRange.End;

            SourcePoint end = GetTypeRnage(method).End;
            return new SourceRange(start, end);
        }

        /// <summary>
        /// Lists the ranges struck through in the Convert to Procedure preview. The first entry is
        /// the one that receives the Sub or void preview: the keyword in Basic, the type in other
        /// languages. The return ranges follow it.
        /// </summary>
        private List<SourceRange> GetRefactoringRangesConvertToProcedure(Method method)
        {
            List<SourceRange> ranges = new List<SourceRange>();

            if (CodeRush.Language.IsBasic == true)
            {
                SourceRange rangeKeyWord = GetRangeStartSub(method);
                SourceRange rangeAsType = GetAsTypeRnage(method);

                ranges.Add(rangeKeyWord);
                ranges.Add(rangeAsType);
            }
            else
            {
                SourceRange typeRange = GetTypeRnage(method);
                ranges.Add(typeRange);
            }

            // Searching from the method itself picks up returns at any depth inside it.
            List<SourceRange> returnsRanges = GetRangeReturnsExpressions(method);
            ranges.AddRange(returnsRanges);

            return ranges;
        }

        #endregion
        /// <summary>
        /// Replaces the first occurrence of name in text with the same name wrapped in caret and
        /// block anchor commands, so the method name is selected after the text expansion. For
        /// "private void Foo()" and "Foo", startIndex is 13 and endIndex is 15, since the end index
        /// is inclusive.
        /// </summary>
        private string CorrectTextChange(string text, string name)
        {
            int startIndex = text.IndexOf(name);
            int endIndex = startIndex + name.Length - 1;
            string pasteText = TextCommands.Caret + name + TextCommands.BlockAnchor;

            text = CodeRush.StrUtil.RemoveText(text, startIndex, endIndex);
            text = CodeRush.StrUtil.PasteText(text, startIndex, pasteText);

            // Generated text ends with a line break, while the old method's range does not include
            // one, so the break is dropped to avoid a blank line.
            text = CodeRush.StrUtil.RemoveLastLineTerminator(text);

            return text;
        }

        /// <summary>
        /// Replaces one range with text and returns the range that the text expansion inserted. An
        /// empty range or empty text gives SourceRange.Empty, and such a pair is skipped.
        /// </summary>
        private SourceRange ChangeDocument(SourceRange range, string text, TextDocument document)
        {
            if (range.IsEmpty)
                return SourceRange.Empty;

            if (string.IsNullOrEmpty(text))
                return SourceRange.Empty;

            SourcePoint start = range.Start;
            // Bound before the delete, so the start point keeps its place as the document changes.
            start.BindToCode(document);

            document.DeleteText(range);

            // TextExpansions.Insert runs the text commands in the string, such as caret, field and
            // marker, and does not insert them as literal text.
            return CodeRush.TextExpansions.Insert(document, start, text, false, true);
        }

        /// <summary>
        /// Applies matched range and string pairs. If the counts differ, nothing is changed. The
        /// ranges are bound to the code before any edit, so earlier replacements move the later
        /// ranges instead of making them stale.
        /// </summary>
        private void ApplyChanges(List<SourceRange> ranges, List<string> strings, TextDocument document)
        {
            if (ranges.Count != strings.Count)
                return;

            foreach (SourceRange range in ranges)
                range.BindToCode(document);

            // Collects the text fields created by these insertions, so fields left over from
            // earlier edits can be discarded.
            List<TextField> tmpList = new List<TextField>();
            TextFields textFields = document.TextFields;
            for (int i = 0; i < ranges.Count; i++)
            {
                SourceRange currentRange = ChangeDocument(ranges[i], strings[i], document);
                if (!currentRange.IsEmpty)
                {
                    // Only the newest field is checked after each insert. It is kept once, and
                    // only when it lies inside the text just inserted.
                    TextField currentField = textFields.Last;
                    if (currentField != null && !tmpList.Contains(currentField) &&
                        currentRange.Contains(currentField.Range))
                    {
                        tmpList.Add(currentField);
                    }

                    document.Format(currentRange, true);
                }
            }

            // Clearing and re-adding leaves exactly the fields kept above, in the order they were
            // created.
            textFields.Clear();

            foreach (TextField field in tmpList)
                textFields.Add(field);
        }

        /// <summary>
        /// Edits happen in place, range by range. A return outside any method, or an empty list of
        /// ranges or strings, leaves the document unchanged.
        /// </summary>
        private void ConvertToFunction(LanguageElement active, TextDocument document)
        {
            Return activeReturn = active as Return;
            if (activeReturn == null)
                return;

            List<SourceRange> ranges = GetRefactoringRanges(activeReturn, true);
            if (ranges == null || ranges.Count == 0)
                return;

            List<string> strings = GetRefactoringStringsForInsert(activeReturn);
            if (strings == null || strings.Count == 0)
                return;

            // ApplyChanges does nothing when the two lists differ in length, for example if a doc
            // comment appears between the range check and the string check.
            ApplyChanges(ranges, strings, document);
        }

        /// <summary>
        /// Regenerates the whole new method in the active language and replaces the old method's
        /// range with it, with the method name selected. Empty generated text or an empty old range
        /// leaves the document unchanged.
        /// </summary>
        private void ReplaceMethod(Method oldMethod, Method newMethod, TextDocument document)
        {
            SourceRange range = oldMethod.Range;
            if (range.IsEmpty)
                return;

            string name = oldMethod.Name;

            string text = CodeRush.Language.GenerateElement(newMethod);
            if (string.IsNullOrEmpty(text))
                return;

            text = CorrectTextChange(text, name);

            document.DeleteText(range);
            // range.Start is taken from the old method before the delete; the inserted text starts
            // at that position.
            CodeRush.TextExpansions.Insert(document, range.Start, text, false, true);
        }

        /// <summary>
        /// Editing a clone lets the text be regenerated from a changed tree while the parsed
        /// original keeps the range that ReplaceMethod deletes.
        /// </summary>
        private void ConvertToProcedure(LanguageElement element, TextDocument document)
        {
            Method method = GetActiveMethod(element);
            if (method == null)
                return;

            // When the clone is not a method, the document is left unchanged.
            Method activeMethod = method.Clone() as Method;
            if (activeMethod == null)
                return;

            activeMethod.MemberTypeReference = null;
            activeMethod.MemberType = null;
            activeMethod.MethodType = MethodTypeEnum.Procedure;
            // Clearing both type fields and the method type makes the generator write void or Sub;
            // the returns are then stripped to match.
            ChangeReturnsInMethod(activeMethod);

            ReplaceMethod(method, activeMethod, document);
        }

        #region cpConvertToFunction

        /// <summary>
        /// Feeds the handler's element, selection state and caret straight into the availability
        /// test.
        /// </summary>
        private void cpConvertToFunction_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailableConvertToFunction(ea.Element, ea.Selection.Exists, ea.Caret);
        }

        private void cpConvertToFunction_Apply(object sender, ApplyContentEventArgs ea)
        {
            ConvertToFunction(ea.Element, ea.TextDocument);
        }

        /// <summary>
        /// Shows each new text at the top of its range and strikes through the old text. Nothing is
        /// drawn unless the range and string lists have the same length.
        /// </summary>
        private void cpConvertToFunction_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            LanguageElement element = ea.Element;
            if (element == null)
                return;

            Return activeReturn = element as Return;
            if (activeReturn == null)
                return;

            List<string> strings = GetRefactoringStringsForPreview(activeReturn);
            List<SourceRange> ranges = GetRefactoringRanges(activeReturn, false);

            if (strings == null || ranges == null || ranges.Count != strings.Count)
                return;

            for (int i = 0; i < ranges.Count; i++)
            {
                SourceRange range = ranges[i];

                // In Basic the first pair previews the " As Type" at the Sub's type position, and
                // the second previews "Function" over "Sub".
                ea.AddCodePreview(range.Top, strings[i]);
                ea.AddStrikethrough(range);
            }
        }
        #endregion

        #region cpConvertToProcedure
        /// <summary>
        /// Availability depends on the caret position and also on a search of the whole enclosing
        /// type for references.
        /// </summary>
        private void cpConvertToProcedure_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailableConvertToProcedure(ea.Element, ea.Selection.Exists, ea.Caret);
        }

        private void cpConvertToProcedure_Apply(object sender, ApplyContentEventArgs ea)
        {
            ConvertToProcedure(ea.Element, ea.TextDocument);
        }

        /// <summary>
        /// Shows void or Sub once, on the first range, and strikes through every non-empty range,
        /// including each return value found in the method.
        /// </summary>
        private void cpConvertToProcedure_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            LanguageElement element = ea.Element;
            if (element == null)
                return;

            Method method = GetActiveMethod(element);
            if (method == null)
                return;

            string voidString = GetStringConvertToProcedure(method);
            List<SourceRange> ranges = GetRefactoringRangesConvertToProcedure(method);

            if (string.IsNullOrEmpty(voidString) || ranges == null || ranges.Count == 0)
                return;

            for (int i = 0; i < ranges.Count; i++)
            {
                SourceRange range = ranges[i];
                if (range.IsEmpty)
                    continue;

                // If the first range is empty, it is skipped before this test runs, and no keyword
                // preview is shown.
                if (i == 0)
                    ea.AddCodePreview(range.Top, voidString);

                ea.AddStrikethrough(range);
            }
        }
        #endregion

        /// <summary>
        /// Building the providers here means their events are hooked up before CodeRush calls
        /// InitializePlugIn.
        /// </summary>
        public ConvertToFunctionPlugIn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases the designer container when disposing, then lets the base plug-in release its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Sets both providers' names, descriptions and options, and hooks each provider's
        /// CheckAvailability, Apply and PreparePreview events to the handlers above, between
        /// BeginInit and EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            this.cpConvertToFunction = new DevExpress.CodeRush.Core.CodeProvider();
            this.cpConvertToProcedure = new DevExpress.CodeRush.Core.CodeProvider();
            ((System.ComponentModel.ISupportInitialize)(this.cpConvertToFunction)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpConvertToProcedure)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpConvertToFunction
            // 
            this.cpConvertToFunction.ActionHintText = "";
            this.cpConvertToFunction.ApplicationSphere.CodeMoving = false;
            this.cpConvertToFunction.ApplicationSphere.CodeSimplification = false;
            this.cpConvertToFunction.ApplicationSphere.MemberSignature = false;
            this.cpConvertToFunction.AutoActivate = true;
            this.cpConvertToFunction.AutoUndo = true;
            this.cpConvertToFunction.CodeIssueMessage = null;
            this.cpConvertToFunction.Description = "Converts a method that returns void (or a Sub in VB) into a function that returns an appropriate type.";
            this.cpConvertToFunction.Image = null;
            this.cpConvertToFunction.NeedsSelection = false;
            this.cpConvertToFunction.ParentMenu = null;
            this.cpConvertToFunction.ProviderName = "Convert to Function";
            this.cpConvertToFunction.Register = true;
            this.cpConvertToFunction.RequiresSubMenuChoice = false;
            this.cpConvertToFunction.SupportsAsyncMode = false;
            this.cpConvertToFunction.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpConvertToFunction_CheckAvailability);
            this.cpConvertToFunction.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpConvertToFunction_Apply);
            this.cpConvertToFunction.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpConvertToFunction_PreparePreview);
            // 
            // cpConvertToProcedure
            // 
            this.cpConvertToProcedure.ActionHintText = "";
            this.cpConvertToProcedure.ApplicationSphere.CodeMoving = false;
            this.cpConvertToProcedure.ApplicationSphere.CodeSimplification = false;
            this.cpConvertToProcedure.ApplicationSphere.MemberSignature = false;
            this.cpConvertToProcedure.AutoActivate = true;
            this.cpConvertToProcedure.AutoUndo = true;
            this.cpConvertToProcedure.CodeIssueMessage = null;
            this.cpConvertToProcedure.Description = "Converts a function that returns an object into a method that returns void (or a Sub in VB).";
            this.cpConvertToProcedure.Image = null;
            this.cpConvertToProcedure.NeedsSelection = false;
            this.cpConvertToProcedure.ParentMenu = null;
            this.cpConvertToProcedure.ProviderName = "Convert to Procedure";
            this.cpConvertToProcedure.Register = true;
            this.cpConvertToProcedure.RequiresSubMenuChoice = false;
            this.cpConvertToProcedure.SupportsAsyncMode = true;
            this.cpConvertToProcedure.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpConvertToProcedure_CheckAvailability);
            this.cpConvertToProcedure.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpConvertToProcedure_Apply);
            this.cpConvertToProcedure.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpConvertToProcedure_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpConvertToFunction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpConvertToProcedure)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
