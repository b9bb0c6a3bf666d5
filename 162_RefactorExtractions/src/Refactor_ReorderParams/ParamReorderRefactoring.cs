/*
 * Drives an interactive reorder of one method's parameters, built by FromCaret or FromMethod
 * around a MethodChanger that holds the editable declaration, its code editor and text view.
 * Almost every public member delegates to that changer and returns a neutral value once
 * ClearFields has dropped it. A stripped copy of the starting signature is kept as InitialMethod.
 * ApplyChanges commits in a fixed order: re-parse, suppress reformatting, update a separate
 * prototype or its implementations, then the method itself, then capture the new name link list.
 * BeginCascadeChanges and EndCascadeChanges bracket a cascade manager that receives a replacement
 * instruction built from the final signature.
 */
using System.Collections.Specialized;
using System.Collections;
using System.Drawing;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Core;

namespace Refactor_ReorderParams
{
    public partial class ParamReorderRefactoring : IFeatureInfo
    {
        /// <summary>
        /// Text fed to GetBasicDefaultReturnParamText by both the painter and the redraw code, so
        /// the invalidated width matches the overlay that was drawn.
        /// </summary>
        private const string STR_ObjectTypeText = "object";
        /// <summary>
        /// Snapshot built by PrepareInitialMethod: it has no child nodes and placeholder ranges of
        /// (1,1), so only signature data remains.
        /// </summary>
        private Method _InitialMethod = null;
        /// <summary>
        /// Becomes null after ClearFields; every public member checks it first and then returns a
        /// default such as null, false, Empty or string.Empty.
        /// </summary>
        private MethodChanger _MethodChanger = null;
        /// <summary>
        /// Refreshed after every ApplyChanges attempt by SaveMethodNameLinkList, and null when the
        /// declaration is not a link.
        /// </summary>
        private ILinkedIdentifierList _NewNameLinkList = null;
        /// <summary>
        /// Reset to zero by Initialize and raised by one only when every step inside ApplyChanges's
        /// try block completes; internal code may also set it through ApplyChangesCount.
        /// </summary>
        private int _ApplyChangesCount = 0;
        /// <summary>
        /// Set by BeginCascadeChanges, read by EndCascadeChanges and cleared by ClearFields.
        /// </summary>
        private CascadeReplacementManager _CascadeManager = null;
        /// <summary>
        /// Private, so instances come only from the two factories, which have already rejected a
        /// null method.
        /// </summary>
        private ParamReorderRefactoring(Method method)
        {
            Initialize(method);
        }

        /// <summary>
        /// Returns null when no method encloses the given element, so callers must test the result
        /// before use.
        /// </summary>
        public static ParamReorderRefactoring FromCaret(LanguageElement active)
        {
            Method method = RefactorUtils.GetActiveMethod(active);
            if(method == null) return null;
            return new ParamReorderRefactoring(method);
        }

        public static ParamReorderRefactoring FromMethod(Method method)
        {
            if(method == null) return null;
            return new ParamReorderRefactoring(method);
        }

        private void Initialize(Method method)
        {
            _MethodChanger = new MethodChanger(method);
            _ApplyChangesCount = 0;
            _InitialMethod = PrepareInitialMethod(method);
        }

        /// <summary>
        /// Clones the method, parents the clone to the file node and attaches deep-cloned
        /// attributes. For a qualified non-constructor it then replaces the result with a clone of
        /// its prototype when one is found, which also discards the attributes copied above. Either
        /// way the children are stripped and the ranges set to (1,1).
        /// </summary>
        private Method PrepareInitialMethod(Method method)
        {
            Method result = method.Clone() as Method;
            result.SetParent(method.FileNode);
            if(method.Attributes != null)
            {
                NodeList attributes = method.Attributes.DeepClone();
                for(int i = 0; i < attributes.Count; i++)
                {
                    // Nodes in the cloned list that are not attributes are skipped; each kept copy
                    // is reparented to the clone so it belongs to the snapshot rather than to the
                    // source method.
                    DevExpress.CodeRush.StructuralParser.Attribute attribute = attributes[i] as DevExpress.CodeRush.StructuralParser.Attribute;
                    if(attribute != null)
                    {
                        result.Attributes.Add(attribute);
                        attribute.SetParent(result);
                    }
                }
            }

            // A qualified name marks a definition whose signature is also declared in a separate
            // prototype; constructors are excluded from this substitution.
            if(method.NameQualifier != null && method.ElementType != LanguageElementType.Constructor)
            {
                Method prototype = RefactorUtils.GetMethodPrototype(method);
                if(prototype != null)
                {
                    result = prototype.Clone() as Method;
                    result.SetParent(prototype.FileNode);
                }
            }
            // These three steps match PrepareElementForInject with clearNodes true.
            result.RemoveAllNodes();
            result.SetRange(new SourceRange(1, 1));
            result.NameRange = new SourceRange(1, 1);
            return result;
        }

        private void SaveMethodNameLinkList()
        {
            // Cleared first so a list from an earlier apply cannot survive when the current
            // declaration is not a link or has no name link list.
            _NewNameLinkList = null;
            if(_MethodChanger == null || !_MethodChanger.MethodDeclaration.IsLink || _MethodChanger.MethodDeclaration.NameLinkList == null) return;
            _NewNameLinkList = _MethodChanger.CodeEditor.GetNewLinkList(_MethodChanger.MethodDeclaration.NameLinkList);
        }

        /// <summary>
        /// Returns null, not an empty array, for a null or empty collection or when conversion
        /// yields nothing; elements that are not methods are dropped, so an empty array is still
        /// possible.
        /// </summary>
        private Method[] GetMethods(IElementCollection implementations)
        {
            if(implementations == null || implementations.Count == 0) return null;
            LanguageElementCollection items = LanguageElementRestorer.ConvertToLanguageElements(implementations);
            if(items == null || items.Count == 0) return null;
            LanguageElementCollection methods = new LanguageElementCollection();
            for(int i = 0, count = items.Count; i < count; i++)
            {
                Method method = items[i] as Method;
                if(method != null) methods.Add(method);
            }
            return methods.ToArray(typeof(Method)) as Method[];
        }

        /// <summary>
        /// Rewrites each method to the current signature and returns the resulting declaration
        /// texts. xmlPresence is parallel to the result, with entry i true when method i has an XML
        /// comment range; both are null when there are no methods.
        /// </summary>
        private StringCollection GetImplementationReplacements(Method[] methods, out bool[] xmlPresence)
        {
            xmlPresence = null;
            if(methods == null || methods.Length == 0) return null;
            string newMethodName;
            int newReturnParamNumber;
            ArrayList paramOrder;
            // The signature is read once from the active declaration and applied unchanged to
            // every method in the array.
            GetNewMethodSignature(out newMethodName, out newReturnParamNumber, out paramOrder);
            StringCollection expansions = new StringCollection();
            ArrayList presenceList = new ArrayList();
            for(int i = 0, count = methods.Length; i < count; i++)
            {
                MethodChanger changer = new MethodChanger(methods[i]);
                changer.ChangeSignature(newMethodName, newReturnParamNumber, paramOrder);
                string expansion = changer.Expansion;
                presenceList.Add(changer.XmlCommentRange != null);
                expansions.Add(expansion);
            }
            xmlPresence = presenceList.ToArray(typeof(bool)) as bool[];
            return expansions;
        }

        /// <summary>
        /// Same per-method rewrite as GetImplementationReplacements, but it gathers file edits into
        /// the caller's collection instead of producing text, so the caller can apply them all in
        /// one batch.
        /// </summary>
        private void CollectImplementationChanges(FileChangeCollection changes, Method[] methods)
        {
            if(methods == null || methods.Length == 0) return;
            string newMethodName;
            int newReturnParamNumber;
            ArrayList paramOrder;
            GetNewMethodSignature(out newMethodName, out newReturnParamNumber, out paramOrder);
            for(int i = 0, count = methods.Length; i < count; i++)
            {
                MethodChanger changer = new MethodChanger(methods[i]);
                changer.ChangeSignature(newMethodName, newReturnParamNumber, paramOrder);
                FileChangeCollection fileChanges = changer.GetFileChanges();
                // Methods that produce no changes are skipped. Every other method contributes
                // to the changes collection.
                if(fileChanges == null) continue;
                changes.AddRange(fileChanges);
            }
        }

        private void ChangePrototypeIfNeeded()
        {
            // Acts only for a qualified non-constructor method, where the signature also lives in
            // a separate prototype that must be kept in step.
            Method method = this.GetActiveMethod();
            if(method == null || method.NameQualifier == null || method.ElementType == LanguageElementType.Constructor || _MethodChanger == null) return;
            CodeEditor codeEditor = _MethodChanger.CodeEditor;
            // Bindings are held while the prototype is resolved and replaced, and the finally
            // block removes them even when resolving or replacing throws.
            codeEditor.MakeCodeRangeBindings();
            try
            {
                IMethodPrototypeElement prototype = ParserServices.SourceTreeResolver.FindPrototype(method);
                MethodPrototype oldPrototype = null;
                if(prototype != null)
                {
                    oldPrototype = LanguageElementRestorer.ConvertToLanguageElement(prototype) as MethodPrototype;
                }
                // oldPrototype is still null when no prototype was resolved; it is passed to
                // CreateMethodPrototype either way.
                MethodPrototype newPrototype = _MethodChanger.MethodDeclaration.CreateMethodPrototype(oldPrototype);
                string newStrPrototype = CodeRush.Language.GenerateElement(newPrototype);
                CodeRush.Source.ReplacePrototype(method, newStrPrototype);
            }
            finally
            {
                codeEditor.RemoveCodeRangeBindings();
            }
        }

        /// <summary>
        /// The inverse of ChangePrototypeIfNeeded: when the active element is a prototype, every
        /// implementation found is rewritten and the edits go through one ApplyChanges call. When
        /// GetMethods returns null the collection stays empty.
        /// </summary>
        private void ChangeImplementationsIfNeeded()
        {
            MethodPrototype prototype = GetActiveMethod() as MethodPrototype;
            if(prototype == null || _MethodChanger == null) return;
            IElementCollection implementations = RefactorUtils.GetMethodImplementations(prototype);
            Method[] methods = GetMethods(implementations);
            FileChangeCollection changes = new FileChangeCollection();
            CollectImplementationChanges(changes, methods);
            CodeRush.File.ApplyChanges(changes);
        }

        /// <summary>
        /// Places a hint point beside the method body. It starts at the end of the paste range's
        /// first line; when Height exceeds 2 it instead takes the longest line in the range plus
        /// one, still on the first line. Example: line lengths 10, 30 and 20 give offsets 11, then
        /// 31, then 31 stays, so the point is at column 31, shifted by (5,5). Returns Point.Empty
        /// when there is no code range or GetPoint fails.
        /// </summary>
        public Point GetCodeRangeHintPoint()
        {
            if(_MethodChanger == null || _MethodChanger.MethodCode == null || _MethodChanger.MethodCode.CodeRange == null) return Point.Empty;
            SourceRange range = _MethodChanger.MethodCode.CodeRange.PasteRange;
            TextView textView = _MethodChanger.CodeEditor.TextView;
            int lineNumber = range.Start.Line;
            int offset = textView.LengthOfLine(lineNumber);
            if(range.Height > 2)
            {
                offset = textView.LengthOfLine(lineNumber) + 1;
                for(int i = range.Start.Line + 1; i <= range.End.Line; i++)
                {
                    int currOffset = textView.LengthOfLine(i) + 1;
                    if(currOffset > offset)
                    {
                        offset = currOffset;
                    }
                }
            }
            Point p;
            if(textView.GetPoint(lineNumber, offset, out p))
            {
                p.Offset(5, 5);
                return p;
            }
            return Point.Empty;
        }

        /// <summary>
        /// Draws the default return text in the keyword colour over the empty return-type slot;
        /// nothing is drawn when the return type is present or its range has an empty start.
        /// </summary>
        public void PaintEmptyObjectType(EditorPaintEventArgs ea)
        {
            if(_MethodChanger == null || !_MethodChanger.MethodDeclaration.HasEmptyReturnType) return;
            SourceRange range = _MethodChanger.MethodDeclaration.GetReturnParamenterRange();
            if(range.Start.IsEmpty) return;
            Color color = CodeRush.VSSettings.Keyword.ForegroundColor;
            string text = ParamDeclaration.GetBasicDefaultReturnParamText(STR_ObjectTypeText);
            SourcePoint pt = range.Start;
            ea.OverlayText(text, pt.Line, pt.Offset, color);
        }

        public void RedrawEmptyReturnType()
        {
            if(_MethodChanger == null || !_MethodChanger.MethodDeclaration.HasEmptyReturnType) return;
            SourceRange range = _MethodChanger.MethodDeclaration.GetReturnParamenterRange();
            TextView textView = _MethodChanger.CodeEditor.TextView;
            string text = ParamDeclaration.GetBasicDefaultReturnParamText(STR_ObjectTypeText);
            if(range.Start.IsEmpty || textView == null || text == null) return;
            // The redraw span runs from the slot start for exactly the overlay text's length on
            // one line, matching what PaintEmptyObjectType drew.
            SourceRange rangeToRedraw = new SourceRange(range.Start.Line, range.Start.Offset, range.Start.Line, range.Start.Offset + text.Length);
            try
            {
                // Only GDI text views can be invalidated here; any exception is logged rather than
                // thrown, so a failed redraw does not abort the caller.
                IGdiTextView gdiTextView = textView as IGdiTextView;
                if(gdiTextView != null) gdiTextView.Invalidate(rangeToRedraw);
            }
            catch(System.Exception e)
            {
                Log.SendException("Exception during clearing object return type", e);
            }
        }

        public void ChangeActiveMoveableParameter(MoveDirection direction)
        {
            if(_MethodChanger != null) _MethodChanger.MethodDeclaration.ChangeActiveMovableParam(direction);
        }

        public void MakeActiveParameterVisible()
        {
            if(_MethodChanger == null || _MethodChanger.CodeEditor == null) return;
            TextView tv = _MethodChanger.CodeEditor.TextView;
            if(tv == null) return;
            // An empty range means there is no active parameter, and nothing is scrolled;
            // exceptions from EnsureSpanIsVisible are discarded.
            SourceRange range = this.ActiveParameterRange;
            if(!range.IsEmpty)
            {
                try
                {
                    tv.EnsureSpanIsVisible(range);
                }
                catch
                {
                }
            }
        }

        public void MoveActiveParameter(MoveDirection direction)
        {
            // Shorthand that moves the active parameter by one position.
            MoveActiveParameter(direction, 1);
        }

        public void MoveActiveParameter(MoveDirection direction, int positionsCount)
        {
            if(_MethodChanger != null) _MethodChanger.MoveActiveParameter(direction, positionsCount);
        }

        public void ChangeActiveMethodCode()
        {
            // Updates the editor text from the current parameter order without committing;
            // ApplyChanges performs the commit.
            if(_MethodChanger != null) _MethodChanger.ApplyTemporaryChanges();
        }

        public void ApplyChanges(bool leaveChanges)
        {
            if(_MethodChanger == null) return;
            // Re-parsing first lets the prototype and implementation lookups see the current text.
            CodeRush.Source.ParseIfTextChanged();
            Persistence.ForbidReformatting();
            try
            {
                // Order matters: related declarations are updated before the active method is
                // committed. If any step throws, the counter is not raised, but the finally block
                // still saves the link list and restores reformatting.
                ChangePrototypeIfNeeded();
                ChangeImplementationsIfNeeded();
                _MethodChanger.ApplyChanges();
                _ApplyChangesCount++;
            }
            finally
            {
                SaveMethodNameLinkList();
                Persistence.RestoreReformatting();
            }
        }

        public void BeginCascadeChanges(CascadeReplacementManager manager, LanguageElement target)
        {
            // Must precede EndCascadeChanges, which does nothing while no manager is stored.
            _CascadeManager = manager;
            _CascadeManager.BeginChanges(target);
        }

        /// <summary>
        /// Resets an element to the same placeholder state used for the initial snapshot,
        /// optionally stripping its children.
        /// </summary>
        private void PrepareElementForInject(LanguageElement element, bool clearNodes)
        {
            if(clearNodes) element.RemoveAllNodes();
            element.SetRange(new SourceRange(1, 1));
            element.NameRange = new SourceRange(1, 1);
        }

        public void EndCascadeChanges()
        {
            if(_CascadeManager == null || _MethodChanger == null) return;
            // The manager's active declaration must be a method; otherwise no change is applied
            // and no instruction is sent.
            Method currentMethod = _CascadeManager.ActiveDeclaration as Method;
            if(currentMethod == null) return;
            Persistence.ForbidReformatting();
            try
            {
                string newMethodName;
                int newReturnParamNumber;
                ArrayList paramsOrder;
                // The signature is read before the method is committed, and the source is
                // re-parsed afterwards so AnalyzeReplacements works on the updated tree.
                GetNewMethodSignature(out newMethodName, out newReturnParamNumber, out paramsOrder);
                _MethodChanger.ApplyChanges();
                CodeRush.Source.ParseIfTextChanged();
                ParamReorderInstruction instruction = AnalyzeReplacements(currentMethod, newMethodName, newReturnParamNumber, paramsOrder);
                // The manager is called only when AnalyzeReplacements produced an instruction.
                if(instruction != null) _CascadeManager.EndChanges(this, instruction, true, true);
            }
            finally
            {
                Persistence.RestoreReformatting();
            }
        }

        /// <summary>
        /// Leaves the instance inert: nothing here re-creates the changer, so later calls return
        /// defaults.
        /// </summary>
        public void ClearFields()
        {
            _InitialMethod = null;
            _CascadeManager = null;
            if(_MethodChanger == null) return;
            _MethodChanger.ClearFields();
            _MethodChanger = null;
        }

        public void GetReplacementDescriptions(MoveDirection direction, out AnimationDescription srcDescription,
            out AnimationDescription destDescription, out AnimationDescription srcCommaDescription,
            out AnimationDescription destCommaDescription)
        {
            srcDescription = null;
            destDescription = null;
            srcCommaDescription = null;
            destCommaDescription = null;
            // All four outputs stay null when there is no changer or when the declaration gives no
            // source description for the direction; the destination and comma descriptions are
            // queried only when a source description exists.
            if(_MethodChanger == null) return;
            MethodDeclaration declaration = _MethodChanger.MethodDeclaration;
            srcDescription = declaration.GetSourceAnimationDescription(direction);
            if(srcDescription == null)
            {
                destDescription = null;
                srcCommaDescription = null;
                destCommaDescription = null;
                return;
            }
            destDescription = declaration.GetDestinationAnimationDescription(direction);
            srcCommaDescription = declaration.GetSourceCommaAnimationDescription(direction);
            destCommaDescription = declaration.GetDestinationCommaAnimationDescription(direction);
        }

        /// <summary>
        /// With no changer the outputs are an empty name, -2 and a null order; otherwise the name
        /// and order come from the live declaration.
        /// </summary>
        public void GetNewMethodSignature(out string newMethodName, out int newReturnParamNumber, out ArrayList newParamsOrder)
        {
            newMethodName = string.Empty;
            newReturnParamNumber = -2;
            newParamsOrder = null;
            if(_MethodChanger == null) return;
            newMethodName = _MethodChanger.MethodDeclaration.Name;
            _MethodChanger.MethodDeclaration.GetParamsOrder(out newParamsOrder, out newReturnParamNumber);
        }

        public string GetInitialReturnParamName()
        {
            if(_MethodChanger == null) return string.Empty;
            return _MethodChanger.MethodDeclaration.GetInitialReturnParamName();
        }

        public void RestoreInitialMethodLinks()
        {
            if(_MethodChanger != null) _MethodChanger.CodeEditor.RestoreInitialLinks();
        }

        public void RestoreInitialMethodExpansion()
        {
            if(_MethodChanger != null) _MethodChanger.CodeEditor.RestoreState();
        }

        internal int ApplyChangesCount { get { return _ApplyChangesCount; } set { _ApplyChangesCount = value; } }
        /// <summary>
        /// True only when a changer exists and its declaration has at least one parameter
        /// declaration.
        /// </summary>
        public bool RunAbility { get { return (_MethodChanger == null) ? false : (_MethodChanger.MethodDeclaration != null && _MethodChanger.MethodDeclaration.ParamDeclarations != null && _MethodChanger.MethodDeclaration.ParamDeclarations.Count > 0); } }
        public ILinkedIdentifierList NewNameLinkList { get { return _NewNameLinkList; } }
        public TextDocument Document { get { return (_MethodChanger == null) ? null : _MethodChanger.CodeEditor.TextDocument; } }
        public TextView TextView { get { return (_MethodChanger == null) ? null : _MethodChanger.CodeEditor.TextView; } }
        public Method InitialMethod { get { return _InitialMethod; } }
        public bool CodeIsEqualToInitial { get { return (_MethodChanger == null) ? false : _MethodChanger.CodeIsEqualToInitial; } }
        public bool NeedChangeMethodCalls { get { return (_MethodChanger == null) ? false : (_MethodChanger.MethodDeclaration != null && _MethodChanger.MethodDeclaration.GetChangeMethodCallsNecessity()); } }
        public SourceRange ActiveParameterRange { get { return (_MethodChanger == null) ? SourceRange.Empty : _MethodChanger.ActiveParamenterRange; } }
        public SelectorPosition ActiveParameterPosition { get { return (_MethodChanger == null) ? SelectorPosition.Unknown : _MethodChanger.ActiveParameterPosition; } }
        /// <summary>
        /// Yields SourceRange.Empty when the changer or its code is missing.
        /// </summary>
        public SourceRange InitialCodeRange { get { return (_MethodChanger == null || _MethodChanger.MethodCode == null) ? SourceRange.Empty : _MethodChanger.MethodCode.CodeRange.SaveTextRange; } }
        public string Description { get { return "Reorders parameters in the current method, and then updates calling code to reflect the new order."; } }
        public ConfirmChangesMode Mode { get { return ConfirmChangesMode.Both; } }
        public string Name { get { return "Reorder Parameters"; } }
    }
}
