/*
 * Offers a refactoring that moves a top-level type to another namespace chosen from a submenu.
 * CheckAvailability, gated on a parsed solution, requires a caret on the name of a non-nested
 * type. It collects every namespace name in the active project, minus the type's own, and lists
 * each as a submenu item. The same check records in _NeedToMoveType whether the type shares its
 * namespace with other types. Apply and PreparePreview read that field later, so both depend on
 * the last availability check. Apply hands the chosen name to Helper.MoveToNamespace, and the
 * preview strikes through the text that will change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using StringComparison = System.StringComparison;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using EnvDTE;
using EnvDTE80;
using DevExpress.Refactor.Core;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;

namespace Refactor_Visibilities
{
    /// <summary>
    /// Summary description for MoveTypeToNamespacePlugIn.
    /// </summary>
    public class MoveToNamespacePlugIn : StandardPlugIn
    {
        private DevExpress.Refactor.Core.RefactoringProvider rpMoveToNamespace;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set on SolutionParsed and cleared after the solution closes; while false,
        /// CheckAvailability leaves ea.Availability untouched.
        /// </summary>
        private bool _CanStartRefactoring;
        /// <summary>
        /// Reset to false by each availability check that passes the nesting test. It is set true
        /// when the type's namespace declares more than one type. It stays false for a type at file
        /// level.
        /// </summary>
        private bool _NeedToMoveType;

        public MoveToNamespacePlugIn()
        {
            InitializeComponent();
            // InitializeComponent must run first because it creates rpMoveToNamespace, which
            // LoadUserInterfaceText writes to.
            LoadUserInterfaceText();
        }

        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            EventNexus.SolutionParsed += EventNexus_SolutionParsed;
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            EventNexus.SolutionParsed -= EventNexus_SolutionParsed;

            base.FinalizePlugIn();
        }
        #endregion

        #region UI Text Localization
        public void LoadUserInterfaceText() {
            rpMoveToNamespace.DisplayName = DevExpress.Refactor.Core.UI.MoveTypeToNamespace.Name;
            rpMoveToNamespace.Description = DevExpress.Refactor.Core.UI.MoveTypeToNamespace.Description;
            rpMoveToNamespace.ActionHintText = DevExpress.Refactor.Core.UI.MoveTypeToNamespace.ActionHintText;
        }
        #endregion
        #region ZenmeRix-generated code...
        #region InitializeComponent
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.rpMoveToNamespace = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpMoveToNamespace)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			//
			// rpMoveToNamespace
			//
			this.rpMoveToNamespace.ActionHintText = "$Move to Namespace";
			this.rpMoveToNamespace.ApplicationSphere.CodeMoving = false;
			this.rpMoveToNamespace.ApplicationSphere.CodeSimplification = false;
			this.rpMoveToNamespace.ApplicationSphere.MemberSignature = false;
			this.rpMoveToNamespace.AutoActivate = true;
			this.rpMoveToNamespace.AutoUndo = false;
			this.rpMoveToNamespace.BeginGroup = false;
			this.rpMoveToNamespace.CodeIssueMessage = null;
			this.rpMoveToNamespace.Description = "$Allows to relocate a type to a different namespace and update all references.";
			this.rpMoveToNamespace.Image = null;
			this.rpMoveToNamespace.NeedsSelection = false;
			this.rpMoveToNamespace.ParentMenu = null;
			this.rpMoveToNamespace.ProviderName = "Move Type to Namespace";
			this.rpMoveToNamespace.Register = true;
			this.rpMoveToNamespace.RequiresSubMenuChoice = false;
			this.rpMoveToNamespace.SupportsAsyncMode = false;
			this.rpMoveToNamespace.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveToNamespace_CheckAvailability);
			this.rpMoveToNamespace.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMoveToNamespace_Apply);
			this.rpMoveToNamespace.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMoveToNamespace_PreparePreview);
			//
			// MoveToNamespacePlugIn
			//
			this.AfterClosingSolution += MoveToNamespacePlugIn_AfterClosingSolution;
			((System.ComponentModel.ISupportInitialize)(this.rpMoveToNamespace)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
        #endregion
        #endregion

        #region bool IsValidSelection(...)
        /// <summary>
        /// False for a null type or selection, or any existing selection; otherwise true only if
        /// the caret is inside the type's name range.
        /// </summary>
        private bool IsValidSelection(TypeDeclaration type, TextViewSelection selection, SourcePoint caret)
        {
            if (type == null || selection == null)
            {
                return false;
            }
            if (selection.Exists)
            {
                return false;
            }
            return type.NameRange.Contains(caret);
        }
        #endregion
        #region void SetupDisplayMenu(...)
        /// <summary>
        /// Adds one submenu item per name, passing the name for both arguments. The chosen item's
        /// Name later supplies the target namespace to Apply and preview.
        /// </summary>
        void SetupDisplayMenu(CheckAvailabilityEventArgs ea, List<string> namespaces)
        {
            if (ea == null || namespaces == null)
            {
                return;
            }
            foreach (string nsp in namespaces)
            {
                ea.AddSubMenuItem(nsp, nsp);
            }
        }
        #endregion
        #region RefactoringAvailability GetAvailability(...)
        /// <summary>
        /// Returns None at the first failed guard, and Defined once the submenu has at least one
        /// namespace. Because each submenu item is added here, Apply only ever sees names listed by
        /// this check.
        /// </summary>
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (ea == null)
            {
                return RefactoringAvailability.None;
            }
            TypeDeclaration type = ea.Element as TypeDeclaration;
            if (type == null)
            {
                return RefactoringAvailability.None;
            }
            if (!IsValidSelection(type, ea.TextView.Selection, ea.Caret))
            {
                return RefactoringAvailability.None;
            }
            // For a type outside any namespace, this is its SourceFile, and _NeedToMoveType then
            // stays false.
            LanguageElement namespaceElement = GetParentNamespaceOrFile(type);
            if (namespaceElement == null)
            {
                return RefactoringAvailability.None;
            }
            if (type.IsNestedType)
            {
                return RefactoringAvailability.None;
            }

            _NeedToMoveType = false;
            var ns = namespaceElement as Namespace;
            if (ns != null)
            {
                // E.g. a namespace declaring classes A and B yields a count of 2, so the type must
                // be moved out rather than its namespace renamed.
                LanguageElementCollection typeDeclarations = CodeRush.Refactoring.FindAllTypeDeclarations(namespaceElement, false);
                if (typeDeclarations != null && typeDeclarations.Count > 1)
                {
                    _NeedToMoveType = true;
                }
            }
            // Passing false gathers every namespace instead of stopping early.
            List<string> namespaces = CollectNamespaces(type, false);
            if (namespaces == null || namespaces.Count == 0)
            {
                return RefactoringAvailability.None;
            }
            SetupDisplayMenu(ea,namespaces);
            return RefactoringAvailability.Defined;
        }
        #endregion
        #region void AddNamespaceToCollection(...)
        /// <summary>
        /// Strips the root prefix and adds the display form, then recurses on each parent. E.g.
        /// root "Company.App" and "Company.App.Data.Sql" add "Data.Sql" and then "Data". A name
        /// with no dot past its first character ends the recursion.
        /// </summary>
        void AddNamespaceToCollection(List<string> namespaces, string nspName, string rootNamespace)
        {
            if (namespaces == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(nspName))
            {
                return;
            }
            if (!string.IsNullOrEmpty(rootNamespace))
            {
                if (nspName.StartsWith(rootNamespace))
                {
                    nspName = nspName.Substring(rootNamespace.Length);
                    if (nspName.StartsWith("."))
                    {
                        nspName = nspName.Substring(1);
                    }
                }
                // When a dotted root begins with the remaining name, e.g. root "Company.App" and
                // name "Company", the name is skipped. Its parents are skipped too, since this
                // returns before the recursion.
                if (rootNamespace.IndexOf('.') > 0 && rootNamespace.StartsWith(nspName))
                {
                    // skipping root namespace
                    return;
                }
            }
            // In Basic, "global" and names under "global." are skipped in any letter case, along
            // with their parents.
            if (CodeRush.Language.IsBasic)
            {
                string loName = nspName.ToLower();
                if (loName == "global" || loName.StartsWith("global."))
                {
                    return;
                }
            }
            // Duplicates are detected on the display form, with dots replaced by the language's
            // type access operator.
            string displayName = nspName.Replace(".", CodeRush.Language.TypeAccessOperator);
            // "My", "Resources" and "My.Resources" are never listed, but the recursion below still
            // visits their parents.
            if (!string.IsNullOrEmpty(nspName) && !namespaces.Contains(displayName) &&
                nspName != "My" && nspName != "Resources" && nspName != "My.Resources")
            {
                namespaces.Add(displayName);
            }
            int lastIndex = nspName.LastIndexOf('.');
            if (lastIndex > 0)
            {
                string parentNspName = nspName.Substring(0, lastIndex);
                AddNamespaceToCollection(namespaces, parentNspName, rootNamespace);
            }
        }
        #endregion
        #region List<string> CollectNamespaces(...)
        /// <summary>
        /// Returns null for a null type or no active project. With breakOnFirstFound it stops once
        /// more than one name is collected. Otherwise it lists all names, removes the type's
        /// current namespace so it is not offered, and sorts the rest.
        /// </summary>
        List<string> CollectNamespaces(TypeDeclaration type, bool breakOnFirstFound)
        {
            if (type == null)
            {
                return null;
            }
            ProjectElement activeProject = CodeRush.Source.ActiveProject;
            if (activeProject == null)
            {
                return null;
            }
            List<string> namespaces = new List<string>();
            foreach (object item in activeProject.ProjectSymbols.Values)
            {
                INamespaceElement nspElement = item as INamespaceElement;
                // Fake symbol nodes are ignored.
                if (nspElement != null && !nspElement.IsFakeNode)
                {
                    AddNamespaceToCollection(namespaces, nspElement.FullName, activeProject.RootNamespace);
                    if (breakOnFirstFound && namespaces.Count > 1)
                    {
                        return namespaces;
                    }
                }
            }

            Namespace parentNamespace = type.GetParentNamespace();
            if (parentNamespace != null)
            {
                // The current name is put into the same display form as the collected names, so
                // the Contains check can match it.
                string nspName = SourceModelUtils.CleanUpName(parentNamespace.Name).Replace(".", CodeRush.Language.TypeAccessOperator);
                if (namespaces.Contains(nspName))
                {
                    namespaces.Remove(nspName);
                }
            }
            namespaces.Sort();
            return namespaces;
        }
        #endregion
        #region GetParentNamespaceOrFile
        /// <summary>
        /// Returns the enclosing namespace, else the type's parent when that parent is a
        /// SourceFile, else null.
        /// </summary>
        LanguageElement GetParentNamespaceOrFile(TypeDeclaration type)
        {
            LanguageElement parentElement = null;
            if (type == null)
            {
                return parentElement;
            }
            parentElement = type.GetParentNamespace();
            if (parentElement == null)
            {
                parentElement = type.Parent as SourceFile;
            }
            return parentElement;
        }
        #endregion
        #region ApplyRefactoring(...)
        /// <summary>
        /// Logs an error with a stack trace and returns on a null document, item or type. Otherwise
        /// it moves the single type to the escaped name, passing along the shared _NeedToMoveType
        /// result.
        /// </summary>
        void ApplyRefactoring(TextDocument document, SubMenuItem item, TypeDeclaration type)
        {
            if (document == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (item == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Selected SubMenuItem is null.");
                return;
            }
            if (type == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TypeDeclaration is null.");
                return;
            }
            string nsName = Helper.EscapeNamespaceIfNeeded(item.Name);
            LanguageElement parentElement = GetParentNamespaceOrFile(type);

            Helper.MoveToNamespace(document, new List<TypeDeclaration>() { type }, parentElement, nsName,
                rpMoveToNamespace.DisplayName, _NeedToMoveType);
        }
        #endregion
        #region Event Handlers
        void rpMoveToNamespace_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            if (!_CanStartRefactoring)
            {
                return;
            }
            ea.Availability = GetAvailability(ea);
        }
        void rpMoveToNamespace_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            TypeDeclaration type = ea.Element as TypeDeclaration;
            SubMenuItem item = ea.SelectedSubMenuItem;
            ApplyRefactoring(ea.TextDocument, item, type);
        }
        #endregion

        void EventNexus_SolutionParsed(object sender, EventArgs e)
        {
            _CanStartRefactoring = true;
        }

        void MoveToNamespacePlugIn_AfterClosingSolution()
        {
            _CanStartRefactoring = false;
        }

        /// <summary>
        /// Shows nothing when no item is chosen or ShouldWrapInNamespace holds for the escaped
        /// name. When the type must move out, the whole type is struck. Otherwise the namespace
        /// name is struck and the new name is previewed at its top.
        /// </summary>
        void rpMoveToNamespace_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            if (ea.SelectedSubMenuItem == null)
            {
                return;
            }
            string nsName = Helper.EscapeNamespaceIfNeeded(ea.SelectedSubMenuItem.Name);
            if (Helper.ShouldWrapInNamespace(nsName))
            {
                return;
            }
            TypeDeclaration type = ea.Element as TypeDeclaration;
            if (type == null)
            {
                return;
            }
            if (_NeedToMoveType)
            {
                ea.AddStrikethrough(type.Range);
                return;
            }
            Namespace nsElement = type.GetParentNamespace();
            if (nsElement == null)
            {
                return;
            }
            SourceRange nsNameRange = nsElement.NameRange.Clone();
            ea.AddStrikethrough(nsNameRange);

            ea.AddCodePreview(nsNameRange.Top, nsName);
        }
    }
}
