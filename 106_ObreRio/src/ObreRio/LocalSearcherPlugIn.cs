/*
 * Registers a search provider, limited to the active file, that finds a local variable or
 * parameter and its references for navigation and renaming. Each provider event leads back into
 * shared helpers. Availability resolves the element under the caret, its enclosing code block and
 * its declaration, then checks that the declaration is a variable that is neither an implicit
 * returned value nor an arg-list parameter. The search events collect several kinds of range: the
 * declaration's name, matching XML doc param tags, parameter names across prototype and
 * implementation methods, references within the search scope, and string literals that name the
 * parameter in thrown object creations. No state is kept between calls beyond the configured
 * provider.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;
using DevExpress.Refactor.Core;

namespace ObreRio {
    public class LocalSearcherPlugIn : StandardPlugIn {
        private IContainer components;
        /// <summary>
        /// The single search provider; everything it does comes from the five event handlers wired
        /// in InitializeComponent.
        /// </summary>
        private SearchProvider spLocal;

        public LocalSearcherPlugIn() {
            InitializeComponent();
        }
        /// <summary>
        /// The container is released only on explicit disposal and only when it is non-null.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Settings and handlers are applied between BeginInit and EndInit, so the provider and the
        /// plug-in finish initializing only after every property and event is set.
        /// </summary>
        private void InitializeComponent() {
            this.spLocal = new SearchProvider();
            ((ISupportInitialize)(this.spLocal)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.spLocal.ActiveFileOnly = true;
            this.spLocal.Description = "";
            this.spLocal.ProviderName = "Local References Searcher";
            this.spLocal.Register = true;
            this.spLocal.UseForNavigation = true;
            this.spLocal.UseForRenaming = true;
            this.spLocal.GetRangeToSelect += new GetRangeToSelectEventHandler(this.spLocal_GetRangeToSelect);
            this.spLocal.SearchPreviewReferences += new SearchPreviewReferencesEventHandler(this.spLocal_SearchPreviewReferences);
            this.spLocal.LanguageSupported += new LanguageSupportedEventHandler(this.spLocal_LanguageSupported);
            this.spLocal.CheckAvailability += new CheckSearchAvailabilityEventHandler(this.spLocal_CheckAvailability);
            this.spLocal.SearchReferences += new SearchReferencesEventHandler(this.spLocal_SearchReferences);
            ((ISupportInitialize)(this.spLocal)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #region Searching
        /// <summary>
        /// Resolves the element under the caret or selection; an array name modifier is replaced by
        /// its parent so the search works on the element that owns it.
        /// </summary>
        private LanguageElement GetActiveElement(LanguageElement element, SourcePoint caret, SourceRange selectionRange) {
            var lang = SearcherHelper.GetActiveElement(element, caret, selectionRange);
            if (lang is ArrayNameModifier)
                return lang.Parent;
            return lang;
        }
        /// <summary>
        /// True only for an element or method reference without a qualifier, so a member access
        /// such as obj.x is rejected; a qualified reference still passes when IsMulOperator is set.
        /// </summary>
        bool IsLocalReferenceExpression(LanguageElement active) {
            if (active == null)
                return false;
            if (!(active is ElementReferenceExpression || active is MethodReferenceExpression))
                return false;
            ReferenceExpressionBase referenceExpressionBase = active as ReferenceExpressionBase;
            if (referenceExpressionBase == null)
                return false;
            if (referenceExpressionBase != null) {
                IHasQualifier hasQualifier = (IHasQualifier)active;
                if (hasQualifier.Qualifier != null && ! referenceExpressionBase.IsMulOperator)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Detects a reference used as a named argument inside an attribute, whose declaration is
        /// resolved through the general declaration lookup rather than the local one.
        /// </summary>
        bool IsReferenceOnNamedParam(LanguageElement active) {
            if (!(active is ElementReferenceExpression))
                return false;
            return active.Parent is AttributeVariableInitializer;
        }
        /// <summary>
        /// Visual Basic references inside a for loop also take the general lookup; a null element
        /// gives false.
        /// </summary>
        bool IsInVisualBasicForLoop(LanguageElement active) {
            return active != null && CodeRush.Language.IsInVisualBasic(active) && active.GetParent(LanguageElementType.ForLoop) != null;
        }
        /// <summary>
        /// Linear search with a case-sensitive culture comparison; the first match wins, and a null
        /// member or parameter list gives null.
        /// </summary>
        IParameterElement FindParameter(IWithParameters member, string name) {
            if (member == null)
                return null;
            var parameters = member.Parameters;
            if (parameters == null)
                return null;
            for (int i = 0, count = parameters.Count; i < count; i++) {
                var parameter = parameters[i];
                if (parameter != null && string.Compare(parameter.Name, name) == 0)
                    return parameter;
            }
            return null;
        }
        /// <summary>
        /// Maps the active element to its declaration. Local references use the general lookup for
        /// named attribute arguments and VB for loops, and the local-declaration lookup otherwise.
        /// A param or paramref doc attribute resolves to the method parameter named by its value,
        /// but only while the caret is inside that value. Anything else is returned unchanged, so a
        /// declaration under the caret is its own declaration.
        /// </summary>
        LanguageElement GetDeclaration(LanguageElement active, LanguageElement method, SourcePoint caret) {
            if (active == null || method == null)
                return null;
            if (IsLocalReferenceExpression(active)) {
                if (IsReferenceOnNamedParam(active) || IsInVisualBasicForLoop(active)) {
                    IElement declaration = CodeRush.Source.GetDeclaration(active);
                    if (declaration != null)
                        return LanguageElementRestorer.ConvertToLanguageElement(declaration);
                    return null;
                }
                return CodeRush.Refactoring.FindLocalDeclaration(active);
            }
            if (active is XmlAttribute) {
                XmlAttribute xmlAttribute = (XmlAttribute) active;
                XmlElement xmlElement =  xmlAttribute.Parent as XmlElement;
                if (xmlElement.XmlElementType == XmlElementType.Param || xmlElement.XmlElementType == XmlElementType.ParamRef)
                    if (xmlAttribute.ValueRange.Contains(caret))
                        return FindParameter(method as IWithParameters, xmlAttribute.Value) as LanguageElement;
            }
            return active;
        }
        /// <summary>
        /// Finds the block that bounds the search. For an XML attribute it is the node its doc
        /// comment documents. Otherwise the nearest anonymous expression is tried, then the method,
        /// property and event, and for code inside an HTML attribute the whole file. The result is
        /// null when none of these apply.
        /// </summary>
        LanguageElement GetTargetCodeBlock(LanguageElement active) {
            if (active == null)
                return null;
            LanguageElement active2;
            if (active is XmlAttribute) {
                XmlAttribute xmlAttribute = (XmlAttribute) active;
                XmlDocComment xmlDocComment = xmlAttribute.GetParent(LanguageElementType.XmlDocComment) as XmlDocComment;
                if (xmlDocComment == null)
                    return null;
                return xmlDocComment.TargetNode;
            }
            active2 = active.GetParent(LanguageElementType.AnonymousExpression);
            if (active2 == null)
                active2 = active.GetParentMethod();
            if (active2 == null)
                active2 = active.GetParentProperty();
            if (active2 == null)
                active2 = active.GetParentEvent();
            if (active2 == null)
                active2 = active.GetParentAnonymousExpression();
            if (active2 == null && active.GetParent(LanguageElementType.HtmlAttribute) is HtmlAttribute)
                active2 = active.FileNode;
            return active2;
        }
        /// <summary>
        /// Search is offered on the declaration itself, or on a reference or XML attribute that
        /// resolved to it.
        /// </summary>
        bool IsAvailableOnActiveElement(LanguageElement active, LanguageElement declaration) {
            if (active == declaration)
                return true;
            if (active is ElementReferenceExpression)
                return true;
            if (active is MethodReferenceExpression)
                return true;
            if (active is XmlAttribute)
                return true;
            return false;
        }
        /// <summary>
        /// Empty ranges are skipped so that they never match the caret.
        /// </summary>
        bool RangeContainsPoint(SourceRangeCollection ranges, SourcePoint point) {
            if (ranges == null)
                return false;
            foreach (SourceRange range in ranges) {
                if (!range.IsEmpty && range.Contains(point))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True when the caret lies in a param or paramref tag of the target's doc comment that
        /// names the declared parameter.
        /// </summary>
        bool IsOnXmlDocParam(LanguageElement target, LanguageElement declaration, SourcePoint caret) {
            XmlDocComment xmlDocComment = null;
            if (target is CodeElement)
                xmlDocComment = ((CodeElement) target).DocComment;
            if (xmlDocComment != null && declaration is Param) {
                SourceRangeCollection coll = SearcherHelper.GetXmlParamSourceRanges(xmlDocComment, new string[]{"param", "paramref"}, declaration.Name);
                return RangeContainsPoint(coll, caret);
            }
            return false;
        }
        /// <summary>
        /// Each step needs the previous result, and any null stops with false; macro calls are
        /// excluded outright. At the end the caret must be on the active element's name, or failing
        /// that on the parameter's XML doc tag.
        /// </summary>
        bool IsAvailable(CheckSearchAvailabilityEventArgs ea) {
            if (ea == null || ea.InMacroCall)
                return false;
            var active = GetActiveElement(ea.CodeActive, ea.Caret, ea.SelectionRange);
            if (active == null)
                return false;
            var target = GetTargetCodeBlock(active);
            if (target == null)
                return false;
            var declaration = GetDeclaration(active, target, ea.Caret);
            BaseVariable baseVariable = declaration as BaseVariable;
            // Only variables qualify, and implicit variables that hold a returned value are
            // excluded.
            if(baseVariable == null || (baseVariable.IsImplicit && baseVariable.IsReturnedValue))
                return false;
            Param param = baseVariable as Param;
            // An arg-list parameter is excluded as well.
            if (param != null && param.IsArgList)
                return false;
            if (!IsAvailableOnActiveElement(active, declaration))
                return false;
            bool avail = ea.NameRangeContainsSelection(active);
            if (!avail)
                avail = IsOnXmlDocParam(target, declaration, ea.Caret);
            return avail;
        }
        /// <summary>
        /// Returns the first entry that is not a prototype and converts to a language element, or
        /// null if there is none.
        /// </summary>
        LanguageElement GetImplementation(IElementCollection methods) {
            if (methods == null)
                return null;
            foreach (IElement method in methods) {
                if (!(method is IMethodPrototypeElement)) {
                    LanguageElement lang = method.ToLanguageElement();
                    if (lang != null)
                        return lang;
                }
            }
            return null;
        }
        /// <summary>
        /// For each method in the set, adds the name range of its parameter that has the
        /// declaration's name; entries that are not methods, or that lack such a parameter, are
        /// skipped.
        /// </summary>
        void AddPrototypeImplementationNameRanges(FileSourceRangeCollection result, LanguageElement declaration, IElementCollection methods) {
            if (result == null || declaration == null || methods == null)
                return;
            for (int i = 0; i < methods.Count; i++) {
                IMethodElement method = methods[i] as IMethodElement;
                if (method != null) {
                    IParameterElement parameter = FindParameter(method, declaration.Name);
                    if (parameter != null) {
                        FileSourceRange nameRange = SearcherHelper.GetNameRange(parameter);
                        if (nameRange != null)
                            result.Add(nameRange);
                    }
                }
            }
        }
        /// <summary>
        /// Adds the doc-comment ranges of param tags that name the parameter. It does nothing
        /// unless the target has a doc comment and the element is a Param, and empty ranges are
        /// dropped.
        /// </summary>
        void AddXmlDocRange(FileSourceRangeCollection coll, IElementCollection references, LanguageElement target, LanguageElement active) {
            XmlDocComment xmlDocComment = null;
            if (target is CodeElement)
                xmlDocComment = ((CodeElement) target).DocComment;
            if (xmlDocComment == null || !(active is Param))
                return;
            SourceRangeCollection paramXmlDocRanges = SearcherHelper.GetXmlParamSourceRanges(xmlDocComment, references, new string[]{"param", "paramref"}, active.Name);
            foreach (SourceRange range in paramXmlDocRanges) {
                if (!range.IsEmpty)
                    coll.Add(new FileSourceRange(active.FileNode, range));
            }
        }
        bool IsParameter(LanguageElement element) {
            return element is IParameterElement;
        }
        bool IsParamAttribute(LanguageElement element) {
            XmlAttribute xmlAttribute = element as XmlAttribute;
            if (xmlAttribute == null)
                return false;
            XmlElement xmlElement = xmlAttribute.Parent as XmlElement;
            return xmlElement != null && xmlElement.XmlElementType == XmlElementType.Param;
        }
        bool IsLambdaImplicitlyTypedParam(LanguageElement element) {
            return element.ElementType == LanguageElementType.VariableDeclaration;
        }
        /// <summary>
        /// Parameters, param doc attributes and named attribute arguments use the helper's scope.
        /// The exception is implicitly typed lambda parameters, which are variable declarations and
        /// so fall back to the enclosing code block like locals.
        /// </summary>
        LanguageElement GetSearchScope(LanguageElement element, bool isPreview) {
            if (IsReferenceOnNamedParam(element) || IsParameter(element) || IsParamAttribute(element)) {
                if (!IsLambdaImplicitlyTypedParam(element))
                    return SearcherHelper.GetSearchScope(element, isPreview);
            }
            return GetTargetCodeBlock(element);
        }
        /// <summary>
        /// Strips the quotes from a literal's text: "x" gives x, and @"x" gives x through
        /// Substring(2, len - 3). Empty text gives an empty string. Text too short to cut, such as
        /// a lone quote where Substring(1, -1) throws, is returned as it is.
        /// </summary>
        string GetStringExpressionName(string name) {
            if (CodeRush.StrUtil.IsNullOrEmpty(name))
                return string.Empty;
            char ch1 = name[0];
            int len = name.Length;
            try {
                if (ch1 == '@')
                    return name.Substring(2, len - 3);
                return name.Substring(1, len - 2);
            } catch {
                return name;
            }
        }
        /// <summary>
        /// Matches a string literal passed directly to an object creation inside a throw whose
        /// unquoted text equals the parameter name, e.g. throw new ArgumentNullException("value")
        /// for a parameter named value.
        /// </summary>
        bool IsExceptionArgumentExpression(Expression exp, LanguageElement active) {
            if (exp == null || active == null)
                return false;
            PrimitiveExpression strExp = exp as PrimitiveExpression;
            if (strExp == null || strExp.Parent == null)
                return false;
            if (strExp.PrimitiveType != PrimitiveType.String)
                return false;
            LanguageElement parent = strExp.Parent;
            if (! (parent is ObjectCreationExpression))
                return false;
            if (! (parent.Parent is Throw))
                return false;
            string name = GetStringExpressionName(strExp.Name);
            return name == active.Name;
        }
        /// <summary>
        /// Computes the range of the literal's content without its quotes: the start moves past one
        /// character, or two for a verbatim @ literal, and the end moves back by one.
        /// </summary>
        SourceRange GetStringRange(Expression exp) {
            if (exp == null)
                return SourceRange.Empty;
            SourcePoint start = exp.Range.Start;
            SourcePoint end = exp.Range.End;
            string s = exp.Name;
            char c = s[0];
            if (c == '@')
                return new SourceRange(new SourcePoint(start.Line, start.Offset + 2), new SourcePoint(end.Line, end.Offset - 1));
            return new SourceRange(new SourcePoint(start.Line, start.Offset + 1), new SourcePoint(end.Line, end.Offset - 1));
        }
        /// <summary>
        /// Scans every expression of the member and adds the inner range of each matching literal,
        /// so the parameter name inside an exception argument is found along with the parameter.
        /// </summary>
        void AddExceptionArgumentRanges(FileSourceRangeCollection coll, LanguageElement target, LanguageElement active) {
            Member member = target as Member;
            if (member == null)
                return;
            Param param = active as Param;
            if (param == null)
                return;
            var allExpressions = member.AllExpressions;
            foreach (Expression exp in allExpressions) {
                if (IsExceptionArgumentExpression(exp, param)) {
                    var sr = GetStringRange(exp);
                    if (!sr.IsEmpty) {
                        FileSourceRange fsr = new FileSourceRange(exp.FileNode, sr);
                        coll.Add(fsr);
                    }
                }
            }
        }
        FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references, SourcePoint caret, SourceRange selection) {
            return GetRanges(element, references, caret, selection, false);
        }
        /// <summary>
        /// Builds the result in a fixed order: the declaration name, XML doc tags, parameter names
        /// across prototypes and implementations, references in scope, then exception argument
        /// literals. The declaration joins the references only when its name range exists and it
        /// does not belong to a prototype. An empty collection is returned when no declaration or
        /// scope is found.
        /// </summary>
        FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references, SourcePoint caret, SourceRange selection, bool isPreview) {
            FileSourceRangeCollection coll = new FileSourceRangeCollection();
            LanguageElement searchScope = GetSearchScope(element, isPreview);
            LanguageElement active = GetActiveElement(element, caret, selection);
            LanguageElement target = GetTargetCodeBlock(active);
            LanguageElement declaration = GetDeclaration(active, target, caret);
            if (declaration == null || searchScope == null)
                return coll;
            if (!(declaration.Parent is IMethodPrototypeElement)) {
                FileSourceRange nameRange = SearcherHelper.GetNameRange(declaration);
                if (nameRange != null) {
                    coll.Add(nameRange);
                    if (references != null)
                        references.Add(declaration);
                }
            }
            AddXmlDocRange(coll, references, declaration.Parent, declaration);
            // Only for languages with separate prototypes and implementations is a parameter's
            // name gathered across all matching methods of the project.
            if (CodeRush.Language.SupportsPrototypesAndImplementations()) {
                IMethodElement methodElement = declaration.Parent as IMethodElement;
                if (methodElement != null) {
                    IElementCollection methods = SearcherHelper.GetAllMethods(searchScope.Project as ProjectElement, methodElement);
                    AddPrototypeImplementationNameRanges(coll, declaration, methods);
                    // When the declaration belongs to a prototype, references are searched in the
                    // first implementation, using its parameter of the same name. If that
                    // parameter is missing, the ranges gathered so far are returned.
                    if (methodElement is IMethodPrototypeElement) {
                        LanguageElement firstImplementation = GetImplementation(methods);
                        if (firstImplementation != null) {
                            searchScope = firstImplementation;
                            declaration = FindParameter(firstImplementation as IWithParameters, declaration.Name) as LanguageElement;
                            if (declaration == null)
                                return coll;
                        }
                    }
                }
            }
            SearcherHelper.AddReferenceRanges(coll, references, declaration, searchScope, isPreview);
            AddExceptionArgumentRanges(coll, declaration.Parent, declaration);
            return coll;
        }
        /// <summary>
        /// Availability is recomputed on every request.
        /// </summary>
        private void spLocal_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea);
        }
        /// <summary>
        /// GetRanges fills the references collection while it builds the ranges, and the collection
        /// is handed to the event afterwards.
        /// </summary>
        private void spLocal_SearchReferences(object sender, SearchEventArgs ea) {
            IElementCollection references = new IElementCollection();
            ea.AddRanges(GetRanges(ea.CodeActive, references, ea.Caret, ea.SelectionRange));
            ea.AddReferences(references);
        }
        /// <summary>
        /// Preview passes no reference list and sets isPreview, then converts the file ranges into
        /// ranges of the open text document.
        /// </summary>
        private void spLocal_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea) {
            FileSourceRangeCollection ranges = GetRanges(ea.CodeActive, null, ea.Caret, ea.SelectionRange, true);
            ea.AddRanges(SearcherHelper.GetDocumentRanges(ea.TextDocument, ranges));
        }
        #endregion
        /// <summary>
        /// Uses the same active-element resolution as searching, including the array-modifier
        /// adjustment.
        /// </summary>
        private void spLocal_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea) {
            ea.RangeToSelect = SearcherHelper.GetRangeToSelect(GetActiveElement(ea.CodeActive, ea.Caret, ea.SelectionRange), true);
        }
        private void spLocal_LanguageSupported(LanguageSupportedEventArgs ea) {
            var langID = ea.LanguageID;
            // True only for these four language IDs, compared exactly and case-sensitively.
            ea.Handled = langID == "CSharp" || langID == "Basic" || langID == "C/C++" || langID == "HTML";
        }
    }
}
