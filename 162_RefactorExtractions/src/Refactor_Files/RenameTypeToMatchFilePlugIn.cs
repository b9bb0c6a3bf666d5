/*
 * Offers a refactoring that renames a type to match the name of the file it is declared in.
 * CheckAvailability runs GetAvailability. PreparePreview shows the new name, strikes out the old
 * one and highlights affected ranges in the active file. Apply first queues renames for
 * references, constructors, destructors and other partial declarations in a FileChangeCollection
 * and applies them across files. It then rewrites the declaration's own name. The file name loses
 * its extension and any backtick generic suffix before use. _ChangeCollection is rebuilt on each
 * Apply and read by ApplyChangeCollection, so SetupChangeCollection must run first.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.Refactor.Core;


namespace Refactor_Files
{
    public class RenameTypeToMatchFilePlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
    {
        private DevExpress.Refactor.Core.RefactoringProvider rpRenameType;
        /// <summary>
        /// Pending edits outside the declaration name for the current Apply; null until the first
        /// Apply and replaced by each SetupChangeCollection call.
        /// </summary>
        private FileChangeCollection _ChangeCollection;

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
        #region UserInterfaceText
        public void LoadUserInterfaceText()
        {
            this.rpRenameType.Description = DevExpress.Refactor.Core.UI.RenameTypeToMatchFile.Description;
            this.rpRenameType.DisplayName = DevExpress.Refactor.Core.UI.RenameTypeToMatchFile.Name;
            this.rpRenameType.ActionHintText = DevExpress.Refactor.Core.UI.RenameTypeToMatchFile.ActionHintText;
            this.rpRenameType.CodeIssueMessage = "Type name does not correspond to file name";
        }
        #endregion
        #region Component Designer generated code
        /// <summary> 
        /// Required by the Visual Studio Component Designer
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpRenameType = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRenameType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRenameType
            // 
            this.rpRenameType.ActionHintText = "$Rename Type";
            this.rpRenameType.AutoActivate = true;
            this.rpRenameType.AutoUndo = true;
            this.rpRenameType.Description = "$Renames the type according to a source file name.";
            this.rpRenameType.ProviderName = "Rename Type to Match File";
            this.rpRenameType.Register = true;
            this.rpRenameType.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRenameType_CheckAvailability);
            this.rpRenameType.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRenameType_PreparePreview);
            this.rpRenameType.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRenameType_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpRenameType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        /// <summary>
        /// InitializeComponent must run before LoadUserInterfaceText because it creates
        /// rpRenameType, which the latter writes to.
        /// </summary>
        public RenameTypeToMatchFilePlugIn()
            : base()
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();

            // Set the text that the user reads in CodeRush's preferences.
            this.LoadUserInterfaceText();
        }

        /// <summary>
        /// Determines the availability of the refactoring operation.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            // Only type elements qualify, and the element must also resolve to an
            // AccessSpecifiedElement so its name and visibility ranges can be checked.
            ITypeElement activeType = ea.Element as ITypeElement;
            if (activeType == null)
                return RefactoringAvailability.None;

            AccessSpecifiedElement typeElement = activeType.ToLanguageElement() as AccessSpecifiedElement;
            if (typeElement == null)
                return RefactoringAvailability.None;

            // Requires the caret or selection to be on the type's name, visibility keyword or
            // leading word, not merely somewhere inside its body.
            if (!TypeUtils.IsValidSelection(typeElement, ea.SelectionRange, ea.Caret))
                return RefactoringAvailability.None;

            // Check if the provider is enabled
            if (!CodeRush.Content.IsAvailable(this.rpRenameType.ProviderName, activeType, false))
                return RefactoringAvailability.None;

            // For a file "Foo`1.cs" this gives "Foo`1"; the lookup below uses the plain name
            // "Foo", which the type would be renamed to.
            string newTypeName = TypeUtils.GetBaseFileNameOfType(typeElement);
            // A match means the new name would clash with an existing type, so the refactoring is
            // hidden.
            if (CodeRush.Source.FindType(RemoveGenericPart(newTypeName), ea.Element) != null)
                return RefactoringAvailability.None;

            // refactoring should not be shown for the type named as a file name part of generic expression, for example ImageList<ImageListItem
            if (newTypeName.Contains("`"))
            {
                int index = newTypeName.IndexOf("`");
                newTypeName = newTypeName.Substring(0, index);

                // Example: file List`1.cs holding a type already named List strips to List, equal
                // to the current name, so there is nothing to rename.
                if (newTypeName == typeElement.Name)
                    return RefactoringAvailability.None;
            }

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Queues one FileChange per element, replacing the element's first name range in its first
        /// file with fileName; elements without a file are skipped.
        /// </summary>
        private void AddCollectionChanges(IEnumerable collection, string fileName)
        {
            if (collection == null || CodeRush.StrUtil.IsNullOrEmpty(fileName))
                return;

            foreach (IElement usage in collection)
            {
                ISourceFile sourceFile = usage.FirstFile;
                if (sourceFile != null)
                {
                    FileChange change = new FileChange(sourceFile.Name, usage.FirstNameRange, fileName);
                    _ChangeCollection.Add(change);
                }
            }
        }

        /// <summary>
        /// Constructors carry the type's name, so their names are queued too; the destructor is
        /// looked up with a leading tilde and renamed the same way, e.g. ~Old becomes ~New.
        /// </summary>
        private void AddTypeConstuctorsChanges(AccessSpecifiedElement type, string fileName)
        {
            if (type == null || CodeRush.StrUtil.IsNullOrEmpty(fileName))
                return;

            // Callers must pass an element that is also an ITypeElement, or this cast throws.
            ITypeElement t = (ITypeElement)type;

            // constructors
            IMemberElementCollection ctors = t.FindMembers(type.Name, ElementFilters.Constructor, false);
            if (ctors != null)
                this.AddCollectionChanges(ctors, fileName);

            IMemberElementCollection destructor = t.FindMembers('~' + type.Name, ElementFilters.Destructor, false);
            if (destructor != null)
                this.AddCollectionChanges(destructor, '~' + fileName);
        }

        /// <summary>
        /// For a type declared in several places, queues a rename for every declaration name except
        /// the one being edited, which RenameType rewrites separately.
        /// </summary>
        private void AddTypePartialElements(AccessSpecifiedElement type, string fileName)
        {
            if (type == null || type.FileNode == null || CodeRush.StrUtil.IsNullOrEmpty(fileName))
                return;

            ITypeElement typeElement = type.GetFromLiteModel() as ITypeElement;
            // One name range means a single declaration, so there is nothing extra to rename.
            if (typeElement == null || typeElement.NameRanges.Count <= 1)
                return;

            // Several name ranges alone are not enough; at least one declaration must carry the
            // partial modifier.
            if (!IsRealPartialType(typeElement))
                return;

            SourceRange typeRange = type.NameRange;
            SourceFile typeFile = type.FileNode;
            for (int i = 0; i < typeElement.NameRanges.Count; i++)
            {
                SourceRange fileElementRange = typeElement.NameRanges[i].ToSourceRange();
                ISourceFile fileElementFile = typeElement.Files[i];
                if (fileElementFile != null)
                {
                    // Skips only the declaration being renamed directly; another part in the same
                    // file at a different position is still queued.
                    if ((fileElementFile.Name != typeFile.Name) || fileElementRange != typeRange)
                    {
                        FileChange change = new FileChange(fileElementFile.Name, fileElementRange, fileName);
                        _ChangeCollection.Add(change);
                    }
                }
            }
        }

        private void AddTypeReferencesChanges(AccessSpecifiedElement type, string fileName)
        {
            if (type == null || CodeRush.StrUtil.IsNullOrEmpty(fileName))
                return;

            // Null means nothing was found, and no changes are queued.
            IElementCollection references = type.FindAllReferences();
            if (references == null)
                return;

            this.AddCollectionChanges(references, fileName);
        }

        /// <summary>
        /// Returns null when no collection has been built yet; otherwise hands every queued change
        /// to CodeRush.File.ApplyChanges.
        /// </summary>
        private FileSourceRangeCollection ApplyChangeCollection()
        {
            if (_ChangeCollection == null)
                return null;

            return CodeRush.File.ApplyChanges(_ChangeCollection, true);
        }

        /// <summary>
        /// Converts the lite-model type back into its full declarations and returns true as soon as
        /// any one is marked partial; null input or no declarations give false.
        /// </summary>
        private bool IsRealPartialType(ITypeElement typeElement)
        {
            if (typeElement == null)
                return false;

            LanguageElementCollection typeDeclarations = LanguageElementRestorer.ConvertToLanguageElements(typeElement);
            if (typeDeclarations == null)
                return false;

            for (int i = 0; i < typeDeclarations.Count; i++)
            {
                TypeDeclaration type = typeDeclarations[i] as TypeDeclaration;
                if (type != null && type.IsPartial)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces any earlier collection, so changes queued by a previous Apply are not applied
        /// again.
        /// </summary>
        private void SetupChangeCollection(AccessSpecifiedElement type, string fileName)
        {
            if (type == null || fileName == null)
                return;

            _ChangeCollection = new FileChangeCollection();

            this.AddTypeReferencesChanges(type, fileName);
            this.AddTypeConstuctorsChanges(type, fileName);
            this.AddTypePartialElements(type, fileName);
        }

        private void RenameType(TextDocument document, SourceRange nameRange, string fileName)
        {
            if (document == null || fileName == null)
                return;

            // The range was bound to the document by the caller, so it still marks the old name
            // after the queued edits have shifted text.
            document.DeleteText(nameRange);
            document.InsertText(nameRange.Start, fileName);
        }

        /// <summary>
        /// Each missing input is logged with a stack trace and the refactoring stops before any
        /// edit is made.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, AccessSpecifiedElement type, string fileName)
        {
            if (document == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (type == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TypeDeclaration is null.");
                return;
            }

            if (CodeRush.StrUtil.IsNullOrEmpty(fileName))
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("FileName is null or empty.");
                return;
            }

            // A clone is used so binding and unbinding do not affect the declaration's own
            // NameRange.
            SourceRange nameRange = type.NameRange.Clone();

            // Ensure that we can return to where we were
            DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(this.rpRenameType.DisplayName, true);

            try
            {
                // Binding keeps the range on the declaration name while ApplyChangeCollection
                // edits the same file, for example when references above it change length.
                nameRange.BindToCode(document);

                SetupChangeCollection(type, fileName);
                ApplyChangeCollection();

                // The declaration name is rewritten last, after the queued changes, which excluded
                // this exact range.
                RenameType(document, nameRange, fileName);

                nameRange.RemoveAllBindings();
            }
            finally
            {
                // Closing in finally ends the multi-file compound action even when an edit throws,
                // so all edits are undone as one step.
                compoundAction.Close();
            }
        }

        private void rpRenameType_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = this.GetAvailability(ea);
        }

        /// <summary>
        /// Cuts everything from the first backtick, e.g. Foo`1 becomes Foo; null or empty input is
        /// returned unchanged.
        /// </summary>
        private string RemoveGenericPart(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return fileName;

            if (fileName.Contains("`"))
            {
                int index = fileName.IndexOf("`");
                fileName = fileName.Substring(0, index);
            }

            return fileName;
        }

        private void rpRenameType_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // A non-AccessSpecifiedElement gives null here, which GetBaseFileNameOfType and
            // ApplyRefactoring both log before stopping.
            AccessSpecifiedElement activeType = ea.Element as AccessSpecifiedElement;
            string fileName = TypeUtils.GetBaseFileNameOfType(activeType);

            // Example: type Widget in file Gadget`1.cs gives Gadget`1, then Gadget, which becomes
            // the new type name.
            fileName = RemoveGenericPart(fileName);

            this.ApplyRefactoring(ea.TextDocument, activeType, fileName);
        }

        /// <summary>
        /// Collects the first name range only for elements whose first file is the active source
        /// file; other files are left out of the preview.
        /// </summary>
        private void AddPreviewReferences(SourceRangeCollection ranges, IEnumerable collection)
        {
            if (collection == null)
                return;

            SourceFile activeSourceFile = CodeRush.Source.ActiveSourceFile;
            if (activeSourceFile == null)
                return;

            foreach (IElement usage in collection)
            {
                if (usage.FirstFile != null)
                {
                    // The double negation amounts to a plain name equality test.
                    bool isNeedAdd = !(usage.FirstFile.Name != activeSourceFile.Name);
                    if (isNeedAdd)
                        ranges.Add(usage.FirstNameRange);
                }
            }
        }

        /// <summary>
        /// Gathers the same kinds of ranges as SetupChangeCollection, limited to one file. Unlike
        /// Apply, partial declarations are included without the IsRealPartialType check.
        /// </summary>
        private SourceRangeCollection SetupPreviewReferences(TypeDeclaration type)
        {
            if (type == null)
                return null;

            SourceRangeCollection ranges = new SourceRangeCollection();
            ITypeElement t = type;

            // type references
            this.AddPreviewReferences(ranges, type.FindAllReferences());

            // constructors
            this.AddPreviewReferences(ranges, t.FindMembers(type.Name, ElementFilters.Constructor, false));

            //destructor
            this.AddPreviewReferences(ranges, t.FindMembers('~' + type.Name, ElementFilters.Destructor, false));

            // partial elements
            if (t.NameRanges.Count <= 1)
                return ranges;

            if (type.FileNode == null)
                return ranges;

            SourceRange typeRange = type.NameRange;
            SourceFile typeFile = type.FileNode;
            for (int i = 0; i < t.NameRanges.Count; i++)
            {
                SourceRange fileElementRange = t.NameRanges[i].ToSourceRange();
                ISourceFile fileElementFile = t.Files[i];
                // Only other declarations of the type in its own file are highlighted; the edited
                // declaration gets the code preview and strikethrough instead.
                bool isNeedAllowPreviewForRange = (fileElementFile != null) && fileElementFile.Name == typeFile.Name && fileElementRange != typeRange;
                if (isNeedAllowPreviewForRange)
                    ranges.Add(fileElementRange);
            }

            return ranges;
        }

        private void rpRenameType_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            DevExpress.CodeRush.Core.SourceRangeCollection ranges;
            TypeDeclaration typeDeclaration = ea.Element as TypeDeclaration;
            if (typeDeclaration == null)
                return;

            ranges = this.SetupPreviewReferences(typeDeclaration);
            if (ranges == null)
                return;

            SourceRange nameRange = typeDeclaration.NameRange.Clone();
            // An empty name range leaves nowhere to draw the new name, so no preview is shown.
            if (nameRange.IsEmpty)
                return;

            // Same derivation as in Apply: file extension and backtick suffix are dropped, so
            // Foo`1.cs previews Foo.
            string typeName = TypeUtils.GetBaseFileNameOfType(typeDeclaration);

            //remove generic part for type name
            typeName = RemoveGenericPart(typeName);

            // Places the new name at the top of the old name range, then strikes out the old name
            // and highlights every collected range.
            ea.AddCodePreview(nameRange.Top, typeName);
            ea.AddStrikethrough(nameRange);

            foreach (SourceRange range in ranges)
                ea.AddBrushStrokeHighlighter(range, DevExpress.Refactor.Core.RefactorColors.ChangeCode);
        }
    }
}
