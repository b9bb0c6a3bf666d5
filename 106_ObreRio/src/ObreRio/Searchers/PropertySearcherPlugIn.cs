/*
 * Finds every place a property's name appears so that CodeRush can navigate to it or rename it,
 * and exposes this as a search provider for C#, Basic and XAML. The provider's CheckAvailability
 * handler runs IsAvailable to decide whether the caret is on a property this searcher handles. Its
 * search and preview handlers both call GetRanges, which gathers the property's name, the
 * declarations it overrides, string literals naming it in INotifyPropertyChanged calls, and plain
 * references. CorrectRanges then adjusts ranges that begin with a backing-field prefix.
 * InitializeComponent must run first, since it creates the provider and attaches every handler.
 */
using System;
using System.IO;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using Replacement = DevExpress.CodeRush.Core.Replacement;

namespace ObreRio.Searchers {
    public class PropertySearcherPlugIn : StandardPlugIn {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Created and wired in InitializeComponent; its event handlers are the only entry points
        /// into the search logic.
        /// </summary>
        private SearchProvider spProperty;

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// True only when the declaration's first file is a designer file named like X.Designer.ext
        /// and the project also holds X.resx next to it.
        /// </summary>
        private bool IsResourceProperty(IElement declaration) {
            ISourceFile declarationFile = declaration.FirstFile;
            if (!SourceModelUtils.IsDesignerFile(declarationFile))
                return false;
            string fileName = declarationFile.Name;
            if (String.IsNullOrEmpty(fileName))
                return false;
            string extension = Path.GetExtension(fileName);
            if (String.IsNullOrEmpty(extension))
                return false;
            string designer = ".Designer" + extension;
            if (!fileName.EndsWith(designer))
                return false;
            // For example, "Strings.Designer.cs" gives the suffix ".Designer.cs", so this looks
            // for "Strings.resx".
            string resourceFileName = fileName.Substring(0, fileName.Length - designer.Length) + ".resx";
            ISourceFile resourceFile = declaration.Project.FindDiskFile(resourceFileName);
            return resourceFile != null;
        }
        /// <summary>
        /// An indexer qualifies when the search targets Item, or when the indexer's own name is
        /// something other than "Item".
        /// </summary>
        private bool CanRenameIndexerProperty(CheckSearchAvailabilityEventArgs ea, IPropertyElement property) {
            if (ea.Target == SearchTarget.Item)
                return true;
            return property != null && property.Name != "Item";
        }
        private bool IsIndexerProperty(IPropertyElement property) {
            return property != null && property.IsIndexed;
        }
        /// <summary>
        /// Each check either rejects the request or passes it on. A selection inside a XAML
        /// attribute value is accepted early; otherwise the caret must sit on the name of the
        /// active code.
        /// </summary>
        private bool IsAvailable(CheckSearchAvailabilityEventArgs ea) {
            if (ea == null || ea.InMacroCall)
                return false;
            LanguageElement active = ea.CodeActive;
            if (active == null)
                return false;

            IElement member = MemberWithParametersSearcherHelper.GetDeclaration(ea.CodeActive, ea.Caret, ea.SelectionRange);
            if (member == null || (ea.OnlyProjectDeclaration && member.Project == null))
                return false;
            IPropertyElement property = member as IPropertyElement;
            if (property == null || (IsIndexerProperty(property) && !CanRenameIndexerProperty(ea, property)))
                return false;
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            if (resolver.IsTypeReference(member, ea.CodeActive))
                return false;
            if (DeclarationTester.IsTypeReference(member))
                return false;
            // When the cascade searcher is on and only project declarations count, a member that
            // resolves into a referenced assembly is rejected.
            if (MemberWithParametersSearcherHelper.UseCascadeSearcher && ea.OnlyProjectDeclaration && MemberWithParametersSearcherHelper.CascadeSearcher.InReferencedAssembly(member as IMemberElement, SearcherHelper.GetSearchScope(active, true)))
                return false;
            // Returning true here also skips the resource-property check and the
            // name-contains-selection check below.
            if (SourceModelUtils.IsXamlFile(active.FileNode)) {
                HtmlAttribute attr = active as HtmlAttribute;
                if (attr != null && ea.RangeContainsSelection(attr.ValueRange))
                    return true;
            }
            // Get or Set searches are refused for properties generated alongside a .resx file.
            if (ea.Target == SearchTarget.Set || ea.Target == SearchTarget.Get) {
                if (IsResourceProperty(member))
                    return false;
            }
            return ea.CodeActiveNameContainsSelection;
        }
        private SearcherBase CreateSearcher() {
            return new OverridenPropertySearcher(ParserServices.SourceTreeResolver);
        }

        /// <summary>
        /// Looks at each element enumerated from the property's setter. For each method call that
        /// names the property in a string literal, it adds the text inside the quotes as a range
        /// and records the literal as a reference.
        /// </summary>
        private void AddINotifyPropertyChangedName(FileSourceRangeCollection result, IElementCollection references, IElement declaration) {
            Property declaredProperty = declaration as Property;
            if (declaredProperty == null)
                return;
            Set setter = declaredProperty.Setter;
            if (setter == null)
                return;
            foreach (IElement element in setter) {
                MethodCall methodCall = element as MethodCall;
                if (methodCall != null) {
                    PrimitiveExpression declarationNameExpression = RetrieveDeclarationNameExpression(methodCall, result, references, declaration);
                    if (declarationNameExpression != null) {
                        // The offsets are trimmed by one at each end to drop the quotes: a literal
                        // "Name" spanning offsets 20 to 26 yields 21 to 25.
                        SourceRange nameRange = new SourceRange(declarationNameExpression.StartLine, declarationNameExpression.StartOffset + 1, declarationNameExpression.EndLine, declarationNameExpression.EndOffset - 1);
                        // The range is attached to the declaration's first file.
                        result.Add(new FileSourceRange(declaration.FirstFile as SourceFile, nameRange));
                        if (references != null)
                            references.Add(declarationNameExpression);
                    }
                }
            }
        }
        /// <summary>
        /// Only calls whose name ends in "PropertyChanged" are examined, such as
        /// OnPropertyChanged("Name") with one argument or PropertyChanged(this, new
        /// PropertyChangedEventArgs("Name")) with two. Calls with any other argument count return
        /// null.
        /// </summary>
        private PrimitiveExpression RetrieveDeclarationNameExpression(MethodCall methodCall, FileSourceRangeCollection result, IElementCollection references, IElement declaration) {
            string methodName = methodCall.Name;
            if (String.IsNullOrEmpty(methodName) || !methodName.EndsWith("PropertyChanged"))
                return null;
            if (methodCall.ArgumentsCount == 1)
                return ProcessMethodCallWithSingleArg(methodCall, result, references, declaration);

            if (methodCall.ArgumentsCount == 2)
                return ProcessMethodCallWithTwoArgs(methodCall, result, references, declaration);

            return null;
        }
        private PrimitiveExpression ProcessMethodCallWithSingleArg(MethodCall methodCall, FileSourceRangeCollection result, IElementCollection references, IElement declaration) {
            if (methodCall.ArgumentsCount != 1)
                return null;
            PrimitiveExpression pe = methodCall.Arguments[0] as PrimitiveExpression;
            if (pe == null || pe.PrimitiveType != PrimitiveType.String)
                return null;
            // Plain string equality, so "name" does not match a property called "Name".
            if ((string)pe.PrimitiveValue != declaration.Name)
                return null;
            return pe;
        }
        private PrimitiveExpression ProcessMethodCallWithTwoArgs(MethodCall methodCall, FileSourceRangeCollection result, IElementCollection references, IElement declaration) {
            if (methodCall.ArgumentsCount != 2)
                return null;
            ObjectCreationExpression oce = methodCall.Arguments[1] as ObjectCreationExpression;
            // The event-args type is matched by its simple name alone.
            if (oce == null || oce.ObjectType == null || oce.ObjectType.Name != "PropertyChangedEventArgs")
                return null;
            if (oce.ArgumentsCount != 1)
                return null;
            PrimitiveExpression pe = oce.Arguments[0] as PrimitiveExpression;
            if (pe == null || pe.PrimitiveType != PrimitiveType.String)
                return null;
            if ((string)pe.PrimitiveValue != declaration.Name)
                return null;
            return pe;
        }
        /// <summary>
        /// Non-preview form, used by the full reference search.
        /// </summary>
        private FileSourceRangeCollection GetRanges(Replacement.CascadeReplacementManager manager, IElementCollection references, LanguageElement active, SourcePoint caret, SourceRange selection, SearchTarget target) {
            return GetRanges(manager, references, active, caret, selection, false, target);
        }
        /// <summary>
        /// Returns an empty collection when no search scope or declaration is found. Otherwise it
        /// adds ranges in a fixed order: the declaration's own name first, then overridden
        /// declarations, then INotifyPropertyChanged literals, then references. CorrectRanges runs
        /// last so that it sees every collected range.
        /// </summary>
        private FileSourceRangeCollection GetRanges(Replacement.CascadeReplacementManager manager, IElementCollection references, LanguageElement active, SourcePoint caret, SourceRange selection, bool isPreview, SearchTarget target) {
            FileSourceRangeCollection result = new FileSourceRangeCollection();
            LanguageElement parentElement = active.GetParentClassInterfaceStructOrModule();
            LanguageElement searchScope = SearcherHelper.GetSearchScope(active, isPreview);
            IElement member = MemberWithParametersSearcherHelper.GetDeclaration(active, caret, selection);
            if (searchScope == null || member == null)
                return result;
            FileSourceRange range = SearcherHelper.GetNameRange(member);
            if (range != null) {
                result.Add(range);
                if (references != null)
                    references.Add(member);
            }
            MemberWithParametersSearcherHelper.AddOverridenDeclarations(manager, result, references, member, searchScope, CreateSearcher(), target);
            AddINotifyPropertyChangedName(result, references, member);
            // Plain references are added here only when the cascade searcher is off.
            if (!MemberWithParametersSearcherHelper.UseCascadeSearcher)
                SearcherHelper.AddReferenceRanges(result, references, member, searchScope, isPreview);
            CorrectRanges(result, member);
            return result;
        }
        /// <summary>
        /// Applies only to auto-implemented properties in languages that support backing-field
        /// references and report a non-empty prefix. Any range whose text starts with the prefix
        /// has its start moved right by exactly one character, whatever the prefix length. For
        /// example, with a prefix "_", the text "_Value" at offsets 10 to 16 becomes 11 to 16.
        /// </summary>
        private void CorrectRanges(FileSourceRangeCollection result, IElement declaration) {
            IPropertyElement property = declaration as IPropertyElement;
            if (property == null || !property.IsAutoImplemented)
                return;
            if (!CodeRush.Language.SupportsBackingFieldReferences())
                return;
            string backingFieldPrefix = CodeRush.Language.GetBackingFieldPrefix();
            if (String.IsNullOrEmpty(backingFieldPrefix))
                return;
            foreach (FileSourceRange range in result) {
                // A range whose file has no text buffer is left unchanged.
                DevExpress.ZenmeRix.TextBuffers.ITextBuffer buffer = CodeRush.TextBuffers[range.File.Name];
                if (buffer == null)
                    continue;
                string text = buffer.GetText(range.Range);
                if (String.IsNullOrEmpty(text) || !text.StartsWith(backingFieldPrefix))
                    continue;
                SourceRange sr = range.Range;
                int startLine = sr.Start.Line;
                int startOffset = sr.Start.Offset;
                SourceRange correctedRange = new SourceRange(startLine, startOffset + 1, sr.End.Line, sr.End.Offset);
                range.Range = correctedRange;
            }
        }

        private void spProperty_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
            // Availability is recomputed from scratch on each request.
            ea.Available = IsAvailable(ea);
        }
        private void spProperty_SearchReferences(object sender, SearchEventArgs ea) {
            IElementCollection references = new IElementCollection();
            Replacement.CascadeReplacementManager manager = ea.GetCascadeManager();
            // The same references collection is filled by GetRanges and then handed back to
            // CodeRush along with the ranges.
            ea.AddRanges(GetRanges(manager, references, ea.CodeActive, ea.Caret, ea.SelectionRange, ea.SearchTarget));
            ea.AddReferences(references);
        }
        private void spProperty_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea) {
            Replacement.CascadeReplacementManager manager = ea.GetCascadeManager();
            // Preview passes null references, so no elements are collected. isPreview is true, and
            // the resulting ranges are converted to ranges in the preview document.
            FileSourceRangeCollection searchRanges = GetRanges(manager, null, ea.CodeActive, ea.Caret, ea.SelectionRange, true, ea.SearchTarget);
            ea.AddRanges(SearcherHelper.GetDocumentRanges(ea.TextDocument, searchRanges));
        }
        private void spProperty_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea) {
            ea.RangeToSelect = SearcherHelper.GetRangeToSelect(ea.CodeActive);
        }
        private void spProperty_LanguageSupported(LanguageSupportedEventArgs ea) {
            string languageID = ea.LanguageID;
            // The search is handled only for these three language IDs.
            ea.Handled = (languageID == "CSharp") || (languageID == "Basic") || (languageID == "XAML");
        }

        /// <summary>
        /// Building the component here creates the provider and attaches its handlers.
        /// </summary>
        public PropertySearcherPlugIn() : base() {
            InitializeComponent();
        }
        /// <summary>
        /// Releases the component container when it exists, then lets the base plug-in dispose.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// The provider's settings and handlers are applied between BeginInit and EndInit. Register
        /// makes the provider available, and UseForNavigation and UseForRenaming let both features
        /// use its ranges.
        /// </summary>
        private void InitializeComponent() {
            this.spProperty = new SearchProvider();
            ((System.ComponentModel.ISupportInitialize)(this.spProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            this.spProperty.ActiveFileOnly = false;
            this.spProperty.AffectProjectItems = false;
            this.spProperty.Description = "";
            this.spProperty.ProviderName = "Property References Searcher";
            this.spProperty.Register = true;
            this.spProperty.UseForNavigation = true;
            this.spProperty.UseForRenaming = true;

            this.spProperty.LanguageSupported += new LanguageSupportedEventHandler(spProperty_LanguageSupported);
            this.spProperty.CheckAvailability += new CheckSearchAvailabilityEventHandler(spProperty_CheckAvailability);
            this.spProperty.SearchReferences += new SearchReferencesEventHandler(spProperty_SearchReferences);
            this.spProperty.SearchPreviewReferences += new SearchPreviewReferencesEventHandler(spProperty_SearchPreviewReferences);
            this.spProperty.GetRangeToSelect += new GetRangeToSelectEventHandler(spProperty_GetRangeToSelect);
            ((System.ComponentModel.ISupportInitialize)(this.spProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
    }
}
