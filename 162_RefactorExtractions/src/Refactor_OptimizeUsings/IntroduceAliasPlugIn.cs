/*
 * Registers two CodeRush refactoring providers that replace a type or namespace qualifier with a
 * new file-scoped alias: one works in the scope around the caret, the other across the whole file.
 * Availability checks, previews and application all go through GetQualifierRanges. That method
 * asks RedundantTypeQualifierHelper for the qualifier ranges and stores the helper's namespace and
 * source reference names in two fields that later steps read. Applying builds a unique alias name,
 * replaces every range with it, links the replaced identifiers, inserts the alias declaration near
 * the file's namespace references and selects the active reference. The chosen "Namespace" or
 * "Type" submenu item decides whether the alias targets the namespace or the full type.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Menus;

using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.Refactor.Diagnostics;
using static DevExpress.Refactor.Core.UI;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_OptimizeUsings
{
    public class IntroduceAliasPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Suffix appended to the short type name to form the alias base, so "Text" becomes
        /// "TextAlias" before the file-wide collision check.
        /// </summary>
        private const string STR_Alias = "Alias";
        /// <summary>
        /// Provider for the local form: qualifiers are searched only in the scope around the
        /// element that GetReferencesScope picks.
        /// </summary>
        private RefactoringProvider rpIntroduceAlias;
        /// <summary>
        /// Provider for the replace-all form: the whole file node is the search scope. It shares
        /// the LanguageSupported handler but has its own availability, apply and preview handlers.
        /// </summary>
        private RefactoringProvider rpIntroduceAliasRA;
        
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

        IContainer components;
        /// <summary>
        /// Namespace name reported by the helper on the most recent GetQualifierRanges call. It is
        /// the alias target for the namespace form and is also used in the existing-alias check.
        /// </summary>
        private string _NamespaceReferenceFullName;
        /// <summary>
        /// Full type reference reported by the helper on the most recent GetQualifierRanges call.
        /// It is the alias target for the type form and the source of the alias name, so it must be
        /// set before GetUniqueAliasName runs.
        /// </summary>
        private string _SourceReferenceFullName;

        #region InitializeComponent
        /// <summary>
        /// Creates both providers inside the component container and wires their event handlers,
        /// all between BeginInit and EndInit. The "$"-prefixed descriptions and hints set here are
        /// overwritten by LoadUserInterfaceText.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IntroduceAliasPlugIn));
            this.rpIntroduceAlias = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpIntroduceAliasRA = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceAlias)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceAliasRA)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.rpIntroduceAlias.ActionHintText = "$Introduce Alias";
            this.rpIntroduceAlias.AutoActivate = true;
            this.rpIntroduceAlias.AutoUndo = true;
            this.rpIntroduceAlias.CodeIssueMessage = null;
            this.rpIntroduceAlias.Description = "$Introduces a new file-scoped alias for the current type or namespace name and " +
"replaces it with the newly-created alias.";
            this.rpIntroduceAlias.NeedsSelection = false;
            this.rpIntroduceAlias.ProviderName = "Introduce Alias";
            this.rpIntroduceAlias.Register = true;
            this.rpIntroduceAlias.SupportsAsyncMode = true;
            this.rpIntroduceAlias.LanguageSupported += new LanguageSupportedEventHandler(this.rpIntroduceAlias_LanguageSupported);
            this.rpIntroduceAlias.Apply += new ApplyRefactoringEventHandler(this.rpIntroduceAlias_Apply);
            this.rpIntroduceAlias.CheckAvailability += new CheckAvailabilityEventHandler(this.rpIntroduceAlias_CheckAvailability);
            this.rpIntroduceAlias.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpIntroduceAlias_PreparePreview);
            this.rpIntroduceAliasRA.ActionHintText = "$Introduce Alias";
            this.rpIntroduceAliasRA.AutoActivate = true;
            this.rpIntroduceAliasRA.AutoUndo = true;
            this.rpIntroduceAliasRA.CodeIssueMessage = null;
            this.rpIntroduceAliasRA.Description = "$Introduces a new file-scoped alias for the current type or namespace name and " +
"replaces it with the newly-created alias.";
            this.rpIntroduceAliasRA.NeedsSelection = false;
            this.rpIntroduceAliasRA.ProviderName = "Introduce Alias (replace all)";
            this.rpIntroduceAliasRA.Register = true;
            this.rpIntroduceAliasRA.SupportsAsyncMode = true;
            this.rpIntroduceAliasRA.LanguageSupported += new LanguageSupportedEventHandler(this.rpIntroduceAlias_LanguageSupported);
            this.rpIntroduceAliasRA.Apply += new ApplyRefactoringEventHandler(this.rpIntroduceAliasRA_Apply);
            this.rpIntroduceAliasRA.CheckAvailability += new CheckAvailabilityEventHandler(this.rpIntroduceAliasRA_CheckAvailability);
            this.rpIntroduceAliasRA.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpIntroduceAliasRA_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceAlias)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceAliasRA)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Must run after InitializeComponent, because it writes to the providers created there; it
        /// also supplies the display names, which are not set anywhere else.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpIntroduceAlias.DisplayName = UI.IntroduceAlias.Name;
            this.rpIntroduceAlias.Description = UI.IntroduceAlias.Description;
            this.rpIntroduceAlias.ActionHintText = UI.IntroduceAlias.ActionHintText;
            this.rpIntroduceAliasRA.DisplayName = UI.IntroduceAliasReplaceAll.Name;
            this.rpIntroduceAliasRA.Description = UI.IntroduceAliasReplaceAll.Description;
            this.rpIntroduceAliasRA.ActionHintText = UI.IntroduceAliasReplaceAll.ActionHintText;
        }
        #endregion

        #region .ctor
        public IntroduceAliasPlugIn()
        {
            // Required by DevExpress.CodeRush.PlugInCore.StandardPlugIn
            InitializeComponent();
            LoadUserInterfaceText();
        }
        #endregion

        #region GetAvailability
        /// <summary>
        /// Clears both name fields first, so that names from an earlier check cannot leak into this
        /// one. The refactoring is never offered while text is selected.
        /// </summary>
        RefactoringAvailability GetCommonAvailability(CheckAvailabilityEventArgs ea, bool removeAll)
        {
            InitializeFields();
            if (ea.SelectionExists)
                return RefactoringAvailability.None;

            return GetAvailability(ea, removeAll);
        }

        /// <summary>
        /// Rejects, in order: no element, a Razor view, an element inside a namespace reference, no
        /// qualifier ranges, the VB "My" namespace, and an existing alias whose name equals the
        /// stored namespace and whose alias name equals the stored source reference.
        /// </summary>
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, bool replaceAll)
        {
            LanguageElement active = ea.Element;
            if (active == null)
                return RefactoringAvailability.None;                

            if (CodeRush.Language.IsRazorView)
                return RefactoringAvailability.None;

            if (active.GetParent(LanguageElementType.NamespaceReference) != null)
                return RefactoringAvailability.None;

            IElement declaration;
            // Passes true for onlyOne and false for resolveTypes and allowTypes. The call also
            // refreshes the two name fields read just below.
            SourceRange[] ranges = GetQualifierRanges(active, ea.TextViewRange, replaceAll, true, false, false, out declaration);
            if (ranges == null || ranges.Length == 0)
                return RefactoringAvailability.None;

            if (IsMyNamespace(declaration as INamespaceElement))
                return RefactoringAvailability.None;

            NamespaceReference aliasReference = FindAliasNamespaceReference(_NamespaceReferenceFullName);
            if (aliasReference != null && aliasReference.AliasName == _SourceReferenceFullName)
                return RefactoringAvailability.None;

            // In C++ no submenu items are offered, so AllowTypes finds no selected item and the
            // namespace form is applied.
            if (!CodeRush.Language.IsCPlusPlus)
            {
                ea.AddSubMenuItem("Namespace", "Namespace alias", UI.IntroduceAlias.NamespaceAliasHintText);
                ea.AddSubMenuItem("Type", "Type alias", UI.IntroduceAlias.TypeAliasHintText);
            }

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// True only for a namespace named "My" (ignoring case) that is either top-level or has a
        /// parent whose name matches the project's root namespace, for example RootNs.My. False
        /// when the namespace or its project element is missing.
        /// </summary>
        bool IsMyNamespace(INamespaceElement nsp)
        {
            if (nsp == null)
                return false;

            ProjectElement project = nsp.Project as ProjectElement;
            if (project == null)
                return false;

            string rootNamespace = project.RootNamespace;
            INamespaceElement parent = nsp.ParentNamespace;
            return (String.Compare(nsp.Name, "My", true) == 0) && (parent == null || String.Compare(parent.Name, rootNamespace, true) == 0);
        }

        /// <summary>
        /// Widens the element's own range to the first qualifier range that intersects it, so the
        /// final selection covers the whole qualifier. Falls back to the original range when
        /// nothing intersects.
        /// </summary>
        SourceRange CorrectActiveRange(SourceRange activeRange, SourceRange[] ranges)
        {
            if (ranges == null || ranges.Length == 0)
                return activeRange;

            foreach (SourceRange range in ranges)
                if (range.Intersects(activeRange))
                    return range;

            return activeRange;
        }

        /// <summary>
        /// Builds a NamespaceReference from the alias name and either the type or the namespace
        /// full name, and generates its code in the current language. GetAliasPoint may adjust the
        /// code's line breaks before it is inserted. Does nothing if the document, the file or the
        /// name is missing.
        /// </summary>
        void DeclareAliasReference(TextDocument document, SourceFile file, string aliasName, bool allowTypes)
        {
            if (document == null || file == null || CodeRush.StrUtil.IsNullOrEmpty(aliasName))
                return;

            string referenceFullName = allowTypes ? _SourceReferenceFullName : _NamespaceReferenceFullName;
            NamespaceReference reference = new NamespaceReference(aliasName, referenceFullName);
            string refereceCode = CodeRush.Language.GenerateElement(reference);
            SourcePoint aliasPoint = GetAliasPoint(file, ref refereceCode);
            CodeRush.TextExpansions.Insert(document, aliasPoint, refereceCode, false, true);
        }

        /// <summary>
        /// Searches the active file's namespace references for an alias whose Name equals the given
        /// namespace, returning the first match or null.
        /// </summary>
        NamespaceReference FindAliasNamespaceReference(string namespaceName)
        {
	        LanguageElement parentNode = CodeRush.Source.ActiveFileNode;
	        NodeList namespaceReferences = CodeRush.Refactoring.FindAllNamespaceReferences(parentNode, true);
	        foreach(NamespaceReference reference in namespaceReferences)
            {
                if (reference.IsAlias && reference.Name == namespaceName)
                    return reference;
            }

            return null;
        }

        SourcePoint GetAliasPoint(SourceFile file, ref string aliasCode)
        {
            SourcePoint point = new SourcePoint(1, 1);
            if (file == null)
                return point;

            NamespaceReference lastNamespaceReference = null;
            for (int i = 0; i < file.NodeCount; i++)
            {
                LanguageElement node = (LanguageElement)file.Nodes[i];
                if (node is NamespaceReference)
                    lastNamespaceReference = (NamespaceReference)node;
                else if (!(node is Comment) && lastNamespaceReference != null)
                    break;
            }

            if (lastNamespaceReference != null)
            {
                // The code is inserted at the end of an existing reference, so it gets a leading
                // line break and loses its trailing one; this keeps the new alias on its own line
                // without leaving a blank line.
                aliasCode = "\r\n" + aliasCode;
                aliasCode = CodeRush.StrUtil.RemoveLastLineTerminator(aliasCode);
                point = lastNamespaceReference.Range.End;
            }
            else if (file.IncludeDirectiveList != null && file.IncludeDirectiveList.Count > 0)
            {
                if (!CodeRush.StrUtil.EndsWithLineTerminator(aliasCode))
                    aliasCode = aliasCode + "\r\n";

                point = (file.Nodes[0] as LanguageElement).Range.Start;
            }

            return point;
        }

        /// <summary>
        /// Produces one FileChange per range, all in the same file. The namespace form appends the
        /// language's access operator, since the replaced qualifier text ends with it:
        /// "GenericAlias." in C#. The type form replaces the range with the bare alias. Inputs that
        /// are empty give an empty collection.
        /// </summary>
        FileChangeCollection GetFileChangeCollection(SourceRange[] ranges, string filePath, string aliasName, bool allowTypes)
        {
            FileChangeCollection changes = new FileChangeCollection();
            if (ranges == null || ranges.Length == 0 || CodeRush.StrUtil.IsNullOrEmpty(filePath) || CodeRush.StrUtil.IsNullOrEmpty(aliasName))
                return changes;

            string newName = aliasName + (allowTypes ? string.Empty : CodeRush.Language.TypeAccessOperator);
            for (int i = 0; i < ranges.Length; i++)
            {
                changes.Add(new FileChange(filePath, ranges[i], newName));
            }

            return changes;
        }

        /// <summary>
        /// Convenience overload that drops the declaration output.
        /// </summary>
        SourceRange[] GetQualifierRanges(LanguageElement active, SourceRange textViewRange, bool replaceAll, bool onlyOne, bool resolveTypes, bool allowTypes)  
        {
            IElement declaration;
            return GetQualifierRanges(active, textViewRange, replaceAll, onlyOne, resolveTypes, allowTypes, out declaration);
        }

        /// <summary>
        /// Every call overwrites both name fields with the helper's results, so whatever runs next
        /// sees only the names from the most recent search.
        /// </summary>
        SourceRange[] GetQualifierRanges(LanguageElement active, SourceRange textViewRange, bool replaceAll, bool onlyOne, bool resolveTypes, bool allowTypes, out IElement declaration)  
        {
            declaration = null;
            LanguageElement scope = GetReferencesScope(active, replaceAll);
            RedundantTypeQualifierHelper helper = new RedundantTypeQualifierHelper();
            SourceRange[] ranges = helper.GetRedundantQualifiers(scope, textViewRange, active as Expression, onlyOne, resolveTypes, allowTypes, out declaration);
            _NamespaceReferenceFullName = helper.NamespaceReference;
            _SourceReferenceFullName = helper.SourceReference;
            return ranges;
        }

        /// <summary>
        /// With removeAll, the scope is the whole file. Otherwise it is the nearest enclosing
        /// statement or variable, then the parenting statement, then a parameter, then the code
        /// block. If none exists, it climbs through parent expressions to the outermost expression
        /// that contains the element.
        /// </summary>
        LanguageElement GetReferencesScope(LanguageElement active, bool removeAll)
        {
            LanguageElement scope = active;
            if (active == null)
                return scope;
            
            if (removeAll)
                return active.FileNode;

            scope = active.GetParentStatementOrVariable() ?? active.GetParentParentingStatement();
            if (scope == null)
            {
                Param param = active.GetParent(LanguageElementType.Param) as Param;
                if (param != null)
                    scope = param;
                else
                    scope = active.GetParentCodeBlock();
            }

            if (scope == null)
            {
                scope = active;
                while (true)
                {
                    if (!(active.Parent is Expression))
                        break;
                    scope = active.Parent;
                    active = scope;
                }                
            }
            
            return scope;
        }

        /// <summary>
        /// Reuses a buffer that is already open for the file and opens one only when none exists.
        /// </summary>
        ITextBuffer GetTextBuffer(string fileName)
        {
            ITextBuffer buffer = CodeRush.TextBuffers[fileName];
            if (buffer == null)
                buffer = CodeRush.TextBuffers.Open(fileName);

            return buffer;
        }

        /// <summary>
        /// Takes the text after the last access operator of the source reference. For
        /// "System.Text", the length is 11, the last "." is at 6 and the operator length is 1,
        /// which leaves 4 characters: "Text". Angle brackets and colons are then removed, the
        /// suffix is added, and the name is made unique in the file and wrapped as multi-link text.
        /// </summary>
        string GetUniqueAliasName(SourceFile file)
        {
            string accessOperator = CodeRush.Language.TypeAccessOperator;
            string reference = _SourceReferenceFullName;
            int accessOperatorPosition = reference.LastIndexOf(accessOperator);
            string shortName;
            if (accessOperatorPosition < 0)
                shortName = reference;
            else
            {
                int length = reference.Length;
                int operatorLength = accessOperator.Length;
                int shortNameLength = length - accessOperatorPosition - operatorLength;
                shortName = CodeRush.StrUtil.RightString(reference, shortNameLength);
            }
            shortName = shortName.Replace("<", string.Empty);
            shortName = shortName.Replace(">", string.Empty);
            shortName = shortName.Replace(":", string.Empty);
            return TextCommands.MultiLink(NameCollision.GetUniqueNameInsideScope(file, shortName + STR_Alias));
        }

        /// <summary>
        /// Applies all changes in one call. The returned ranges carry the renamed identifier ranges
        /// in their Data, which SetupLinkedIdentifiers reads.
        /// </summary>
        FileSourceRangeCollection ReplaceQualifiers(FileChangeCollection changes)
        {
            return CodeRush.File.ApplyChanges(changes, false);
        }

        /// <summary>
        /// For the namespace form, the end point moves back by the access operator length so that
        /// the trailing operator stays outside the selection.
        /// </summary>
        void SelectActiveReference(TextView view, SourceRange activeRange, bool allowTypes)
        {
            SourcePoint end = activeRange.End;
            int length = allowTypes ? 0 : CodeRush.Language.TypeAccessOperator.Length;
            SourcePoint caret = new SourcePoint(end.Line, end.Offset - length);
            view.Selection.Set(caret, activeRange.Start);
        }

        /// <summary>
        /// For each changed file, reads the current text at every renamed range and registers it as
        /// a multi-link, so editing one occurrence edits them all. Entries whose Data is not a
        /// SourceRange array are skipped.
        /// </summary>
        void SetupLinkedIdentifiers(FileSourceRangeCollection ranges)
        {
            if (ranges == null)
                return;

            foreach (FileSourceRange range in ranges)
            {
                string fileName = range.File.Name;
                ITextBuffer buffer = GetTextBuffer(fileName);
                if (buffer != null)
                {
                    SourceRange[] renamedIdentifierRanges = range.Data as SourceRange[];
                    if (renamedIdentifierRanges != null)
                    {
                        foreach (SourceRange renamedIdetifierRange in renamedIdentifierRanges)
                        {
                            string renamedIdentifierName = buffer.GetText(renamedIdetifierRange);
                            CodeRush.LinkedIdentifiers.AddMultiLink(buffer, renamedIdetifierRange, renamedIdentifierName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The order matters. The ranges are found first because that refreshes the name fields
        /// GetUniqueAliasName reads. The qualifiers are replaced before the declaration is
        /// inserted, and the selection is made last from the tracked range.
        /// </summary>
        void IntroduceAlias(TextDocument document, TextView view, SourceRange textViewRange, LanguageElement element, bool replaceAll, bool allowTypes)
        {
            SourceFile file = element.FileNode;
            SourceRange activeRange = element.Range;
            try
            {
                SourceRange[] ranges = GetQualifierRanges(element, textViewRange, replaceAll, false, false, allowTypes);
                activeRange = CorrectActiveRange(activeRange, ranges);
                // Binding lets the range follow the document while the qualifiers are replaced and
                // the alias line is inserted above them, which shifts lines.
                activeRange.BindToCode(document);

                string newName = GetUniqueAliasName(file);
                FileChangeCollection changes = GetFileChangeCollection(ranges, file.Name, newName, allowTypes);
                FileSourceRangeCollection renamedRanges = ReplaceQualifiers(changes);
                SetupLinkedIdentifiers(renamedRanges);

                DeclareAliasReference(document, file, newName, allowTypes);
                SelectActiveReference(view, activeRange, allowTypes);
            }
	        finally
	        {
                // Removes the binding even when one of the steps throws.
                activeRange.RemoveAllBindings();
	        }
        }

        /// <summary>
        /// Logs and stops when the arguments, document, element or file node is missing. Otherwise
        /// it wraps the work in a multi-link container group, which is closed even if the work
        /// throws.
        /// </summary>
        void ApplyRefactoring(ApplyRefactoringEventArgs ea, bool replaceAll, bool allowTypes)
        {
            if (ea == null || ea.TextDocument == null || ea.Element == null || ea.Element.FileNode == null)
            {
                Log.SendErrorWithStackTrace("Invalid ApplyRefactoringEventArgs");
                return;
            }

            IMultiLidContainerGroup group = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                IntroduceAlias(ea.TextDocument, ea.TextView, ea.TextViewRange, ea.Element, replaceAll, allowTypes);
            }
            finally
            {
                group.Close();
            }
        }
        #endregion

        void InitializeFields()
        {
            _NamespaceReferenceFullName = null;
            _SourceReferenceFullName = null;
        }

        private void rpIntroduceAlias_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetCommonAvailability(ea, false);
        }

        private void rpIntroduceAlias_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, false, AllowTypes(ea));
        }

        private void rpIntroduceAliasRA_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetCommonAvailability(ea, true);
        }

        private void rpIntroduceAliasRA_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, true, AllowTypes(ea));
        }

        /// <summary>
        /// Overload for preview arguments; the same "Type" test as the apply overload.
        /// </summary>
        bool AllowTypes(PrepareRefactoringPreviewEventArgs ea)
        {
            return ea.SelectedSubMenuItem != null && ea.SelectedSubMenuItem.Name == "Type";
        }

        bool AllowTypes(ApplyRefactoringEventArgs ea)
        {
            return ea.SelectedSubMenuItem != null && ea.SelectedSubMenuItem.Name == "Type";
        }

        /// <summary>
        /// Passes true for onlyOne and shows a strikethrough on each found qualifier range. The
        /// arguments are cast to the refactoring preview type so the submenu choice can be read.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea, bool replaceAll)
        {
            SourceRange[] ranges = GetQualifierRanges(ea.Element, ea.TextViewRange, replaceAll, true, false, AllowTypes((PrepareRefactoringPreviewEventArgs)ea));
            if (ranges == null || ranges.Length == 0)
                return;

            for (int i = 0; i < ranges.Length; i++)
            {
                SourceRange r = ranges[i];
                ea.AddStrikethrough(r);
            }
        }

        private void rpIntroduceAlias_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, false);
        }

        private void rpIntroduceAliasRA_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, true);
        }

        /// <summary>
        /// Reports every language as supported except JavaScript.
        /// </summary>
        private void rpIntroduceAlias_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = ea.LanguageID != "JavaScript";
        }
    }
}
