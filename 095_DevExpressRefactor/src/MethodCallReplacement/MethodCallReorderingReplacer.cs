/*
 * Turns a collection of located method calls into queued document edits that rewrite each call for
 * a new method name, return parameter and parameter order. Initialize first asks the collection
 * whether anything changes. It then packs the arguments into a MethodCallReplacementInfo, marks
 * calls that share one variable declaration, and has each call define its replacements and paste
 * points. Finally it builds one DocChangeElement per call, adds it to the base CodeReplacer and
 * also stores its file changes by file location. Each element holds insertions for new variables
 * and base expressions, then a set-text change over the call's paste range, with link ranges for
 * tagged variables and the new method name. The collection is dropped once Initialize has run, so
 * an instance serves one pass; BeginUpdate and EndUpdate work on the collection and so only act
 * before that.
 */
namespace DevExpress.Refactor.MethodCallReplacement {
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Core.Replacement;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.Text;
    using DevExpress.Refactor;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    public class MethodCallReorderingReplacer : CodeReplacer {
        /// <summary>
        /// Calls to rewrite; set by the constructor and set to null by CleanUp once Initialize has
        /// run, after which GetChangeNecessity returns false and BeginUpdate does nothing.
        /// </summary>
        private MethodCallCollection _MethodCallCollection;
        /// <summary>
        /// Copied into InitialReturnParamName when Initialize builds the replacement info, so
        /// SetReturnParamName has to be called before Initialize to take effect.
        /// </summary>
        private string _ReturnParamName;
        /// <summary>
        /// Shared link list that new method-name ranges join, used only for calls whose document is
        /// the same object as this list's TextDocument.
        /// </summary>
        private ILinkedIdentifierList _NameLinksList;
        private MethodCallReplacementInfo _ReplacementInfo;
        /// <summary>
        /// Calls captured by BeginUpdate, in collection order, whose paste ranges EndUpdate
        /// reassigns pair by pair.
        /// </summary>
        private ArrayList _RefreshedMethodCalls;
        /// <summary>
        /// File changes per file location, filled while InitializeDocChangeElements builds the
        /// change elements.
        /// </summary>
        private Dictionary<string, FileChangeCollection> _MethodCallChanges;

        public MethodCallReorderingReplacer(MethodCallCollection methodCallCollection) {
            this._NameLinksList = null;
            this._ReplacementInfo = null;
            this._MethodCallCollection = methodCallCollection;
            this._ReturnParamName = string.Empty;
            this._RefreshedMethodCalls = new ArrayList();
            this._MethodCallChanges = new Dictionary<string, FileChangeCollection>();
        }

        private MethodCallReplacementInfo GetMethodCallReplacementInfo(string newMethodName, int newReturnParamNumber, ArrayList paramsOrder) {
            return new MethodCallReplacementInfo { 
                InitialReturnParamName = this._ReturnParamName,
                NewMethodName = newMethodName,
                NewReturnParamNumber = newReturnParamNumber,
                NewParamsOrder = paramsOrder
            };
        }

        /// <summary>
        /// True when both calls sit in a variable declaration list of the same document object and
        /// have the same paste range.
        /// </summary>
        private bool HaveCommonDeclarationList(MethodCallRange firstCall, MethodCallRange secondCall) {
            return ((firstCall.InVariableDeclarationList && secondCall.InVariableDeclarationList) && ((object)firstCall.Document == (object)secondCall.Document)) && (firstCall.PasteRange == secondCall.PasteRange);
        }

        /// <summary>
        /// Stricter than HaveCommonDeclarationList: the calls must also have the same index inside
        /// that declaration list.
        /// </summary>
        private bool HaveCommonDeclaration(MethodCallRange firstCall, MethodCallRange secondCall) {
            return (((firstCall.InVariableDeclarationList && secondCall.InVariableDeclarationList) && ((object)firstCall.Document == (object)secondCall.Document)) && (firstCall.PasteRange == secondCall.PasteRange)) && (firstCall.IndexInDeclarationList == secondCall.IndexInDeclarationList);
        }

        /// <summary>
        /// Collects the calls that directly follow call in the collection and satisfy compareProc,
        /// stopping at the first one that does not. For calls A, B, C, D where B and C match A but
        /// D does not, the result is [B, C], even if a later call would match again. A call outside
        /// a declaration list, a null call or one not found in the collection yields an empty list,
        /// never null.
        /// </summary>
        private ArrayList GetCommonMethodCalls(MethodCallRange call, CompareMethodCallsHandler compareProc) {
            ArrayList list = new ArrayList();
            if ((call != null) && call.InVariableDeclarationList) {
                int index = this._MethodCallCollection.Find(call);
                if (index >= 0) {
                    while (true) {
                        index++;
                        if (index > (this._MethodCallCollection.Count - 1)) {
                            break;
                        }
                        MethodCallRange secondCall = this._MethodCallCollection[index];
                        if (!compareProc(call, secondCall)) {
                            break;
                        }
                        list.Add(secondCall);
                    }
                }
            }
            return list;
        }

        private void CombineCommonReplacements(MethodCallRange call, ArrayList commonReplacements) {
            if (((call != null) && (commonReplacements != null)) && (commonReplacements.Count != 0)) {
                call.CombineWithNewVariables(commonReplacements);
                call.CombineWithCurrentExpressions(commonReplacements);
                this._MethodCallCollection.RemoveCalls(commonReplacements);
            }
        }

        /// <summary>
        /// Lets each call mark the calls that follow it with the same declaration and index, then
        /// jumps past the whole group so grouped calls are not visited again. With five calls where
        /// 0, 1 and 2 match, index goes 0, then 3, then 4 and the loop stops, so the last call is
        /// never a starting point; it has no followers to mark. Fewer than two calls skip marking
        /// entirely.
        /// </summary>
        private void MarkCommonMethodCalls() {
            if ((this._MethodCallCollection != null) && (this._MethodCallCollection.Count >= 2)) {
                int index = 0;
                do {
                    MethodCallRange call = this._MethodCallCollection[index];
                    ArrayList commonMethodCalls = this.GetCommonMethodCalls(call, new CompareMethodCallsHandler(this.HaveCommonDeclaration));
                    call.MarkCommonMethodCalls(commonMethodCalls);
                    if ((commonMethodCalls == null) || (commonMethodCalls.Count == 0)) {
                        index++;
                    }
                    else {
                        index += commonMethodCalls.Count + 1;
                    }
                }
                while (index < (this._MethodCallCollection.Count - 1));
            }
        }

        /// <summary>
        /// Each call defines its own signature replacements from the shared info and the two
        /// marking flags; a null info does nothing.
        /// </summary>
        private void DefineReplacements(MethodCallReplacementInfo info, bool markVariableTags, bool markVariableLinks) {
            if (info != null) {
                for (int i = 0; i < this._MethodCallCollection.Count; i++) {
                    this._MethodCallCollection[i].DefineSignatureReplacements(info, markVariableTags, markVariableLinks);
                }
            }
        }

        private void ReplaceCommonReplacements() {
            if (this._MethodCallCollection.Count >= 2) {
                int index = 0;
                do {
                    MethodCallRange call = this._MethodCallCollection[index];
                    ArrayList commonMethodCalls = this.GetCommonMethodCalls(call, new CompareMethodCallsHandler(this.HaveCommonDeclarationList));
                    this.CombineCommonReplacements(call, commonMethodCalls);
                    index++;
                }
                while (index < (this._MethodCallCollection.Count - 1));
            }
        }

        private void DefinePastePoints() {
            for (int i = 0; i < this._MethodCallCollection.Count; i++) {
                this._MethodCallCollection[i].DefineSignaturePastePoints();
            }
        }

        /// <summary>
        /// Runs the three per-call passes in this fixed order: group marking, signature
        /// replacements, then paste points.
        /// </summary>
        private void ProcessMethodCallCollection(MethodCallReplacementInfo info, bool markVariableTags, bool markVariableLinks) {
            this.MarkCommonMethodCalls();
            this.DefineReplacements(info, markVariableTags, markVariableLinks);
            this.DefinePastePoints();
        }

        /// <summary>
        /// Looks for name only in the part of line before its first '(' and returns its last
        /// occurrence there as a start index and an exclusive end index. For line "x = obj.Foo(a)"
        /// and name "Foo" the prefix is "x = obj.Foo", giving (8, 11). A line without '(' or
        /// without the name, and an empty name or line, give the (-1, -1) tag with empty text.
        /// </summary>
        private TagText GetNameTagFromLine(string name, string line) {
            TagText text = new TagText(-1, -1, string.Empty);
            if ((name != string.Empty) && (line != string.Empty)) {
                int length = line.IndexOf("(");
                if (length < 0) {
                    return text;
                }
                string str = line.Substring(0, length);
                int num2 = str.LastIndexOf(name);
                int num3 = -1;
                if (num2 > -1) {
                    num3 = num2 + name.Length;
                }
                if ((num2 >= 0) && (num3 >= 0)) {
                    text = new TagText(num2, num3, name);
                }
            }
            return text;
        }

        private ArrayList GetNewNameRanges(string name, string text) {
            ArrayList list = new ArrayList();
            StringCollection strings = DevExpress.CodeRush.Core.CodeRush.StrUtil.CollectionFromString(text);
            if ((strings != null) && (strings.Count != 0)) {
                for (int i = 0; i < strings.Count; i++) {
                    string line = strings[i];
                    TagText nameTagFromLine = this.GetNameTagFromLine(name, line);
                    if (((nameTagFromLine.StartIndex >= 0) && (nameTagFromLine.EndIndex >= 0)) && (nameTagFromLine.Text != string.Empty)) {
                        SourceRange range = new SourceRange(i + 1, nameTagFromLine.StartIndex + 1, i + 1, nameTagFromLine.EndIndex + 1);
                        list.Add(range);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// A call takes part in name linking only if it has its own NameLinkList and an open
        /// document, and that document is the same object as the shared list's TextDocument.
        /// </summary>
        private bool MethodCallIsLinked(MethodCallRange methodCallRange) {
            return (((methodCallRange != null) && (methodCallRange.NameLinkList != null)) && (methodCallRange.Document != null)) && ((this._NameLinksList != null) && ((object)this._NameLinksList.TextDocument == (object)methodCallRange.Document));
        }

        /// <summary>
        /// Adds a link to the shared list for each line of the change's new text where the new
        /// method name appears before a '('.
        /// </summary>
        private void SetMethodCallLinks(SmartSetTextChange change, MethodCallRange methodCallRange) {
            if ((change != null) && this.MethodCallIsLinked(methodCallRange)) {
                ArrayList newNameRanges = this.GetNewNameRanges(methodCallRange.NewMethodName, change.NewText);
                for (int i = 0; i < newNameRanges.Count; i++) {
                    SourceRange range = (SourceRange)newNameRanges[i];
                    if (!range.IsEmpty) {
                        LinkRange range2 = new LinkRange(this._NameLinksList, range, methodCallRange.NewMethodName);
                        change.LinkRanges.Add(range2);
                    }
                }
            }
        }

        /// <summary>
        /// Strips name tags out of the change's new text, writes the stripped text back, and turns
        /// each tag into a LinkRange with no linked list; tag offsets are converted to a source
        /// range against the stripped text.
        /// </summary>
        private void SetVariableLinks(SmartSetTextChange change) {
            if (change != null) {
                string newText = change.NewText;
                ArrayList list = DevExpress.CodeRush.Core.CodeRush.StrUtil.RemoveNameTags(ref newText);
                change.NewText = newText;
                for (int i = 0; i < list.Count; i++) {
                    TagText text2 = (TagText)list[i];
                    string name = text2.Text;
                    SourceRange range = DevExpress.CodeRush.Core.CodeRush.StrUtil.ToSourceRange(change.NewText, text2.StartIndex, text2.EndIndex);
                    LinkRange range2 = new LinkRange((ILinkedIdentifierList)null, range, name);
                    change.LinkRanges.Add(range2);
                }
            }
        }

        /// <summary>
        /// Variable tags are removed first, so SetMethodCallLinks searches and measures columns in
        /// the text that will actually be written.
        /// </summary>
        private void SetLinks(SmartSetTextChange change, MethodCallRange methodCallRange) {
            this.SetVariableLinks(change);
            this.SetMethodCallLinks(change, methodCallRange);
        }

        private LineTerminatorOptions GetStartTerminatorOptions(MethodCallRange methodCallRange) {
            LineTerminatorOptions withNewStatement = LineTerminatorOptions.WithNewStatement;
            return withNewStatement;
        }

        /// <summary>
        /// Joins the call's new variable lines into one trimmed string; a null call gives an empty
        /// string.
        /// </summary>
        private string GetVariableExpressions(MethodCallRange methodCallRange) {
            if (methodCallRange == null) {
                return string.Empty;
            }
            string text = DevExpress.CodeRush.Core.CodeRush.StrUtil.JoinLines(methodCallRange.NewVariables);
            return text.Trim();
        }

        /// <summary>
        /// Same as GetVariableExpressions, but for the call's base expressions.
        /// </summary>
        private string GetBaseExpressions(MethodCallRange methodCallRange) {
            if (methodCallRange == null) {
                return string.Empty;
            }
            string text = DevExpress.CodeRush.Core.CodeRush.StrUtil.JoinLines(methodCallRange.BaseExpressions);
            return text.Trim();
        }

        private StringCollection SplitLinesInCollection(StringCollection collection) {
            StringCollection strings = new StringCollection();
            if ((collection != null) && (collection.Count != 0)) {
                for (int i = 0; i < collection.Count; i++) {
                    string[] items = DevExpress.CodeRush.Core.CodeRush.StrUtil.SplitLines(collection[i], true);
                    strings.AddRange(items);
                }
            }
            return strings;
        }

        /// <summary>
        /// The current expressions are joined with a flag that is true only when the text buffer
        /// holds text, and the buffer text is appended after them.
        /// </summary>
        private string GetCurrentText(MethodCallRange methodCallRange) {
            if (methodCallRange == null) {
                return string.Empty;
            }
            string text = methodCallRange.TextBuffer.Text;
            bool isText = (text != null) && (text.Length > 0);
            string str2 = DevExpress.CodeRush.Core.CodeRush.StrUtil.JoinLines(methodCallRange.CurrentExpressions, isText);
            return (str2 + text);
        }

        /// <summary>
        /// Joins two texts with CRLF, or returns whichever one is non-empty; two null or empty
        /// texts give an empty string. For "int a;" and "a = 1;" the result is "int a;\r\na = 1;".
        /// </summary>
        private string GetCommonText(string firstText, string secondText) {
            if ((firstText == null) || (firstText == string.Empty)) {
                if ((secondText == null) || (secondText == string.Empty)) {
                    return string.Empty;
                }
                if ((firstText == null) || (firstText == string.Empty)) {
                    return secondText;
                }
            }
            if ((secondText == null) || (secondText == string.Empty)) {
                return firstText;
            }
            return string.Format("{0}{1}{2}", firstText, "\r\n", secondText);
        }

        /// <summary>
        /// Both insertion points must be set and equal. Then one insertion holding both texts is
        /// used instead of two insertions at the same point, with variables placed before base
        /// expressions.
        /// </summary>
        private bool CanGetCommonChage(MethodCallRange methodCallRange) {
            if (((methodCallRange == null) || methodCallRange.NewVariablesPoint.IsEmpty) || methodCallRange.BaseExpressionsPoint.IsEmpty) {
                return false;
            }
            return (methodCallRange.NewVariablesPoint == methodCallRange.BaseExpressionsPoint);
        }

        /// <summary>
        /// Inserts the new variable text at NewVariablesPoint, or returns null when there is no
        /// text or no point.
        /// </summary>
        private Change GetChangeFromVariables(DocChangeElement parent, MethodCallRange methodCallRange) {
            string variableExpressions = this.GetVariableExpressions(methodCallRange);
            SourcePoint newVariablesPoint = methodCallRange.NewVariablesPoint;
            if (((variableExpressions == null) || (variableExpressions == string.Empty)) || newVariablesPoint.IsEmpty) {
                return null;
            }
            SmartInsertTextChange change = new SmartInsertTextChange(parent, newVariablesPoint, variableExpressions);
            this.SetLinks(change, methodCallRange);
            change.StartTerminatorOptions = LineTerminatorOptions.PrecededWithEmptyLineGetIndent;
            change.EndTerminatorOptions = LineTerminatorOptions.PrecededWithEmptyLineGetIndent;
            return change;
        }

        /// <summary>
        /// Inserts the base expressions at BaseExpressionsPoint, or returns null when there is no
        /// text or no point.
        /// </summary>
        private Change GetChangeFromBaseExpressions(DocChangeElement parent, MethodCallRange methodCallRange) {
            string baseExpressions = this.GetBaseExpressions(methodCallRange);
            SourcePoint baseExpressionsPoint = methodCallRange.BaseExpressionsPoint;
            if (((baseExpressions == null) || (baseExpressions == string.Empty)) || baseExpressionsPoint.IsEmpty) {
                return null;
            }
            SmartInsertTextChange change = new SmartInsertTextChange(parent, baseExpressionsPoint, baseExpressions);
            this.SetLinks(change, methodCallRange);
            change.StartTerminatorOptions = LineTerminatorOptions.PrecededWithEmptyLineGetIndent;
            change.EndTerminatorOptions = LineTerminatorOptions.PrecededWithEmptyLineGetIndent;
            return change;
        }

        /// <summary>
        /// Replaces the call's paste range with the current text, or returns null when the text or
        /// the range is empty. The start border is pushed and the end border is not.
        /// </summary>
        private Change GetChangeFromCurrentExpressions(DocChangeElement parent, MethodCallRange methodCallRange) {
            string currentText = this.GetCurrentText(methodCallRange);
            SourceRange pasteRange = methodCallRange.PasteRange;
            if (((currentText == null) || (currentText == string.Empty)) || pasteRange.IsEmpty) {
                return null;
            }
            SmartSetTextChange change = new SmartSetTextChange(parent, pasteRange, currentText);
            this.SetLinks(change, methodCallRange);
            change.StartTerminatorOptions = this.GetStartTerminatorOptions(methodCallRange);
            change.EndTerminatorOptions = LineTerminatorOptions.WithNewStatement;
            change.PushStartBorder = true;
            change.PushEndBorder = false;
            return change;
        }

        /// <summary>
        /// Single insertion at NewVariablesPoint, used when CanGetCommonChage holds; returns null
        /// when both texts are empty or the point is empty.
        /// </summary>
        private Change GetCommonChage(DocChangeElement parent, MethodCallRange methodCallRange) {
            string variableExpressions = this.GetVariableExpressions(methodCallRange);
            string baseExpressions = this.GetBaseExpressions(methodCallRange);
            string commonText = this.GetCommonText(variableExpressions, baseExpressions);
            SourcePoint newVariablesPoint = methodCallRange.NewVariablesPoint;
            if (((commonText == null) || (commonText == string.Empty)) || newVariablesPoint.IsEmpty) {
                return null;
            }
            SmartInsertTextChange change = new SmartInsertTextChange(parent, newVariablesPoint, commonText);
            this.SetLinks(change, methodCallRange);
            change.StartTerminatorOptions = LineTerminatorOptions.PrecededWithEmptyLineGetIndent;
            change.EndTerminatorOptions = LineTerminatorOptions.PrecededWithEmptyLineGetIndent;
            return change;
        }

        /// <summary>
        /// Targets the open document when the call has one, otherwise its source file. The
        /// insertions are added before the set-text change over the paste range, so each element
        /// lists new variables and base expressions ahead of the rewritten call.
        /// </summary>
        private DocChangeElement GetChangeElementFromMethodCallRange(MethodCallRange methodCallRange) {
            if (methodCallRange == null) {
                return null;
            }
            DocChangeElement element = null;
            if (methodCallRange.Document == null) {
                element = new DocChangeElement(methodCallRange.SourceFile);
            }
            else {
                element = new DocChangeElement(methodCallRange.Document);
            }
            if (this.CanGetCommonChage(methodCallRange)) {
                Change change = this.GetCommonChage(element, methodCallRange);
                element.AddChange(change);
            }
            else {
                Change newChange = this.GetChangeFromVariables(element, methodCallRange);
                Change change3 = this.GetChangeFromBaseExpressions(element, methodCallRange);
                element.AddChange(newChange);
                element.AddChange(change3);
            }
            Change change4 = this.GetChangeFromCurrentExpressions(element, methodCallRange);
            element.AddChange(change4);
            return element;
        }

        /// <summary>
        /// Forms the element's file changes with the shared context and stores them under the
        /// language element's file location. An empty location stores nothing, and Dictionary.Add
        /// throws ArgumentException if that location is already stored.
        /// </summary>
        private void RegisterFileChangesForElement(DocChangeContext context, LanguageElement element, DocChangeElement change) {
            FileChangeCollection changes = change.FormFileChanges(context);
            if (changes != null) {
                string fileLocation = element.GetFileLocation();
                if (!string.IsNullOrEmpty(fileLocation)) {
                    this._MethodCallChanges.Add(fileLocation, changes);
                }
            }
        }

        /// <summary>
        /// Returns the changes Initialize recorded for the element's file; gives null for a null
        /// element, an element without a file location, or a file with no recorded changes.
        /// </summary>
        public FileChangeCollection GetFileChangesForMethodCall(LanguageElement element) {
            if (element == null) {
                return null;
            }
            string fileLocation = element.GetFileLocation();
            if (string.IsNullOrEmpty(fileLocation)) {
                return null;
            }
            FileChangeCollection changes = null;
            if (this._MethodCallChanges.TryGetValue(fileLocation, out changes)) {
                return changes;
            }
            return null;
        }

        /// <summary>
        /// Merges every stored collection into a new one in the dictionary's enumeration order;
        /// before Initialize the result is empty.
        /// </summary>
        public FileChangeCollection GetAllMethodCallChanges() {
            FileChangeCollection changes = new FileChangeCollection();
            foreach (string str in this._MethodCallChanges.Keys) {
                FileChangeCollection changes2;
                if (this._MethodCallChanges.TryGetValue(str, out changes2)) {
                    changes.AddRange(changes2);
                }
            }
            return changes;
        }

        /// <summary>
        /// One DocChangeContext is created per pass and shared by all calls. Null calls are
        /// skipped, and each non-null element is both added to the base replacer and registered per
        /// file.
        /// </summary>
        private void InitializeDocChangeElements() {
            if (this._MethodCallCollection != null) {
                DocChangeContext context = new DocChangeContext();
                for (int i = 0; i < this._MethodCallCollection.Count; i++) {
                    MethodCallRange methodCallRange = this._MethodCallCollection[i];
                    if (methodCallRange != null) {
                        DocChangeElement change = this.GetChangeElementFromMethodCallRange(methodCallRange);
                        if (change != null) {
                            base.AddChangeElement(change);
                            this.RegisterFileChangesForElement(context, methodCallRange.Element, change);
                        }
                    }
                }
            }
        }

        private void CleanUp() {
            this._MethodCallCollection = null;
        }

        /// <summary>
        /// Uses markVariableTags = true and markVariableLinks = false.
        /// </summary>
        public bool Initialize(string newMethodName, int newReturnParamNumber, ArrayList paramsOrder) {
            return this.Initialize(newMethodName, newReturnParamNumber, paramsOrder, true, false);
        }

        /// <summary>
        /// Clears queued change elements first, so a false result leaves none queued. When no
        /// change is needed it returns false before the try and keeps the collection. Otherwise the
        /// collection is processed and turned into change elements, and CleanUp drops it even if a
        /// step throws, so any later call returns false.
        /// </summary>
        public bool Initialize(string newMethodName, int newReturnParamNumber, ArrayList paramsOrder, bool markVariableTags, bool markVariableLinks) {
            bool flag = false;
            base.ClearChangeElements();
            if (!this.GetChangeNecessity(newMethodName, newReturnParamNumber, paramsOrder)) {
                return flag;
            }
            this._ReplacementInfo = this.GetMethodCallReplacementInfo(newMethodName, newReturnParamNumber, paramsOrder);
            try {
                DevExpress.CodeRush.Core.CodeRush.Source.ParseIfTextChanged();
                this.ProcessMethodCallCollection(this._ReplacementInfo, markVariableTags, markVariableLinks);
                this.InitializeDocChangeElements();
                flag = true;
            }
            finally {
                this.CleanUp();
            }
            return flag;
        }

        /// <summary>
        /// False once CleanUp has run; otherwise the collection decides from the new name, return
        /// parameter number and order.
        /// </summary>
        public bool GetChangeNecessity(string newMethodName, int newReturnParamNumber, ArrayList paramsOrder) {
            return ((this._MethodCallCollection != null) && this._MethodCallCollection.GetChangeNecessity(newMethodName, newReturnParamNumber, paramsOrder));
        }

        /// <summary>
        /// Records, in collection order, the calls whose paste range lies inside range. An empty
        /// range or a dropped collection leaves the previous record untouched.
        /// </summary>
        public void BeginUpdate(SourceRange range) {
            if ((range != SourceRange.Empty) && (this._MethodCallCollection != null)) {
                this._RefreshedMethodCalls.Clear();
                for (int i = 0; i < this._MethodCallCollection.Count; i++) {
                    if (range.Contains(this._MethodCallCollection[i].PasteRange)) {
                        this._RefreshedMethodCalls.Add(this._MethodCallCollection[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Expects two edit points per recorded call, start then end, in recording order: with two
        /// calls, points 0 and 1 go to the first and points 2 and 3 to the second. Because of
        /// integer division, a fifth point would be ignored. If the counts do not match, nothing is
        /// applied and the record is kept; otherwise any exception is logged and the record is
        /// cleared in every case.
        /// </summary>
        public void EndUpdate(ArrayList editPoints) {
            if (((editPoints != null) && (editPoints.Count != 0)) && (this._RefreshedMethodCalls.Count != 0)) {
                if ((editPoints.Count / 2) == this._RefreshedMethodCalls.Count) {
                    try {
                        for (int i = 0; i < (editPoints.Count / 2); i++) {
                            EditPoint startPoint = editPoints[2 * i] as EditPoint;
                            EditPoint endPoint = editPoints[(2 * i) + 1] as EditPoint;
                            (this._RefreshedMethodCalls[i] as MethodCallRange).SetPasteRangePoints(startPoint, endPoint);
                        }
                    }
                    catch (Exception exception) {
                        DevExpress.CodeRush.Diagnostics.General.Log.SendError("MethodCallReplacer : can not restore deleted EditPoits {0}", new object[] { exception.Message });
                    }
                    finally {
                        this._RefreshedMethodCalls.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Queues changes with the default flags and runs the base replacer's changes only when
        /// Initialize returned true.
        /// </summary>
        public void ExecuteAllChanges(string newMethodName, int newReturnParamNumber, ArrayList paramsOrder) {
            if (this.Initialize(newMethodName, newReturnParamNumber, paramsOrder)) {
                base.ExecuteAllChanges();
            }
        }

        /// <summary>
        /// A null list is ignored, keeping any list set earlier.
        /// </summary>
        public void SetNameLinkList(ILinkedIdentifierList list) {
            if (list != null) {
                this._NameLinksList = list;
            }
        }

        public void SetReturnParamName(string name) {
            this._ReturnParamName = name;
        }

        public MethodCallReplacementInfo ReplacementInfo {
            get {
                return this._ReplacementInfo;
            }
        }
    }
}
