/*
 * Registers a "Sort Selection" refactoring that reorders selected sibling elements by length or
 * alphabetically. CheckAvailability gathers the selected elements, preferring top-level regions
 * fully inside the selection, otherwise the enclosing scope's child nodes fully inside it. It then
 * requires whitespace-only margins around them and one allowed element type, and adds a submenu
 * item for each mode that would change the order. Apply gathers the elements again from the same
 * inputs and maps the chosen submenu name to a sort mode before handing off to
 * SortSelectionHelper.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_SortSelection
{
    public partial class SortSelectionPlugIn : StandardPlugIn
    {
        #region Constants

        /// <summary>
        /// Used both as the submenu text added in CheckAvailability and as the name
        /// ApplyRefactoring matches, so one constant ties the two together.
        /// </summary>
        private const string STR_ByLength = "By Length";
        private const string STR_Alphabetically = "Alphabetically";

        #endregion

        #region Initialize/Finalize PlugIn

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Walks only the direct children of the file's region root, so only top-level regions
        /// whose whole range lies in the selection are taken. It returns null when there is no
        /// source file, root or node list, and an empty collection when no region fits.
        /// </summary>
        private RegionDirectiveCollection GetSelectedRegions(TextDocument document, SourceRange selection)
        {
            RegionDirectiveCollection result = new RegionDirectiveCollection();
            SourceFile sourceFile = document.FileNode as SourceFile;
            if (sourceFile == null)
                return null;
            RegionDirective regionRoot = sourceFile.RegionRootNode;
            if (regionRoot == null)
                return null;
            NodeList nodes = regionRoot.Nodes;
            if (nodes == null)
                return null;
            foreach (RegionDirective item in nodes)
            {
                if (selection.Contains(item.Range))
                    result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Methods, accessors and type declarations are their own scope. Any other element uses its
        /// nearest enclosing method or accessor, then its enclosing type, and finally the active
        /// file. A caret inside a method body therefore gathers that method's statements, while one
        /// in a class body gathers its members.
        /// </summary>
        private LanguageElement GetActiveScope(LanguageElement active)
        {
            if (active == null)
                return null;
            if ((active is Method) || (active is PropertyAccessor) || (active is EventAccessor) ||
                (active is Class) || (active is Interface) || (active is Struct) || (active is Module))

                return active;
            LanguageElement scope = active.GetParentMethodOrAccessor();
            if (scope == null)
                scope = active.GetParentClassInterfaceStructOrModule();
            if (scope == null)
                return CodeRush.Source.ActiveFileNode;
            return scope;
        }

        /// <summary>
        /// Every element must share the first element's type. Variables must pass IsValidVariable,
        /// comments and regions are accepted, and anything else must be a Method outside C++. For
        /// example, two fields and a method fail on the type check.
        /// </summary>
        private bool IsValidTypeSelectedElements(NodeList elements)
        {
            if (elements == null || elements.Count <= 1)
                return false;
            LanguageElementType type = ((LanguageElement)elements[0]).ElementType;
            foreach (LanguageElement item in elements)
            {
                if (item.ElementType != type)
                    return false;
                if (item is Variable)
                {
                    if (!IsValidVariable((Variable)item))
                        return false;
                }
                else if (!(item is Comment) && !(item is RegionDirective))
                {
                    if (!(item is Method))
                        return false;
                    if (CodeRush.Language.IsCPlusPlus)
                        return false;
                }
            }
            return true;
        }

        private bool IsValidVariable(Variable variable)
        {
            if (variable == null)
                return false;
            // A variable that is an InitializedValue is rejected.
            return (!(variable is InitializedValue));
        }

        /// <summary>
        /// Selected top-level regions take precedence: if any exist, only they are returned and
        /// other elements are ignored. Otherwise an element is kept only when its whole range is
        /// inside the selection, so partly covered elements are dropped.
        /// </summary>
        private NodeList GetSelectedElements(LanguageElement active, SourceRange selection, 
            bool selectionExists, TextDocument document)
        {
            if (active == null || !selectionExists || selection.IsEmpty || document == null)
                return null;
            RegionDirectiveCollection regiones = GetSelectedRegions(document, selection);
            if (regiones != null && regiones.Count > 0)
                return regiones;
            LanguageElement scope = GetActiveScope(active);
            if (scope == null) 
                return null;
            if (scope.Nodes == null)
                return null;
            LanguageElementCollection elements = new LanguageElementCollection();
            foreach (LanguageElement element in scope.Nodes)
            {
                if (element != null && selection.Contains(element.Range))
                    elements.Add(element);
            }
            return elements;
        }

        /// <summary>
        /// Extra selected text before the first element, or after the last one, must be whitespace
        /// only. Both sides are checked.
        /// </summary>
        private bool IsValidSelection(TextDocument document, SourceRange selection, NodeList selectedElements)
        {
            if ((document == null) || (selectedElements == null) || (selectedElements.Count < 2))
                return false;
            // The first and last list entries bound the check, so it relies on the list order
            // matching their positions in the source.
            LanguageElement firstElement = selectedElements[0] as LanguageElement;
            LanguageElement lastElement = selectedElements[selectedElements.Count - 1] as LanguageElement;
            if ((firstElement == null) || (lastElement == null))
                return false;
            SourceRange firstRange = firstElement.Range;
            SourceRange lastRange = lastElement.Range;
            // For example, a selection that starts at column 1 of a line whose element begins
            // after four spaces passes, because the trimmed gap is empty. A stray brace in that
            // gap makes it fail.
            if (selection.Start < firstRange.Start)
            {
                SourceRange sourceRange = new SourceRange(selection.Start, firstRange.Start);
                if (document.GetText(sourceRange).Trim() != string.Empty)
                    return false;
            }
            if (selection.End > lastRange.End)
            {
                SourceRange sourceRange = new SourceRange(lastRange.End, selection.End);
                if (document.GetText(sourceRange).Trim() != string.Empty)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gathers the elements again rather than reusing the availability result. A null submenu
        /// or an unknown submenu name leaves the code unchanged.
        /// </summary>
        private void ApplyRefactoring(LanguageElement active, bool selectionExists, SourceRange selection, TextDocument document, SubMenuItem subMenu)
        {
            NodeList elements = GetSelectedElements(active, selection, selectionExists, document);
            if (elements == null || elements.Count <= 1)
                return;
            if (subMenu == null)
                return;
            SelectedElementsSortMode sortMode;
            if (subMenu.Name == STR_Alphabetically)
                sortMode = SelectedElementsSortMode.Alphabetically;
            else if (subMenu.Name == STR_ByLength)
                sortMode = SelectedElementsSortMode.ByLength;
            else return;
            SortSelectionHelper.SortSelectedElements(document, elements, sortMode);
        }
        #endregion

        /// <summary>
        /// Each early return leaves Available untouched. Each mode is tested separately, so a
        /// selection already in alphabetical order but not sorted by length shows only "By Length".
        /// </summary>
        private void rpSortSelection_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            NodeList selectedElements = GetSelectedElements(ea.Element, ea.SelectionRange,
                ea.Selection.Exists, ea.TextDocument);
            if (selectedElements == null || selectedElements.Count <= 1)
                return;
            if (!IsValidSelection(ea.TextDocument, ea.SelectionRange, selectedElements))
                return;
            if (!IsValidTypeSelectedElements(selectedElements))
                return;
            bool byLengthAvailability = SortSelectionHelper.CanSortSelectedElements(selectedElements, SelectedElementsSortMode.ByLength);
            bool alphabeticallyAvailability = SortSelectionHelper.CanSortSelectedElements(selectedElements, SelectedElementsSortMode.Alphabetically);
            if (byLengthAvailability)
                ea.AddSubMenuItem(STR_ByLength);
            if (alphabeticallyAvailability)
                ea.AddSubMenuItem(STR_Alphabetically);
            // The refactoring is offered only when at least one submenu item was added.
            ea.Available = alphabeticallyAvailability || byLengthAvailability;
        }

        private void rpSortSelection_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.TextDocument, ea.SelectedSubMenuItem);
        }

        /// <summary>
        /// InitializeComponent must run first because it creates rpSortSelection, which
        /// LoadUserInterfaceText then writes to.
        /// </summary>
        public SortSelectionPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        #region LoadUserInterfaceText

        /// <summary>
        /// Replaces the designer's empty description and sets the display name from the UI text
        /// resources.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpSortSelection.DisplayName = UI.SortSelection.Name;
            rpSortSelection.Description = UI.SortSelection.Description;
        }
        #endregion

        /// <summary>
        /// Disposing the designer container also disposes rpSortSelection, since the provider was
        /// created with that container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
