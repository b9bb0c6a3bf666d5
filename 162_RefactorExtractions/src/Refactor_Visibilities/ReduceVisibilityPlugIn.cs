/*
 * Offers a "Reduce Visibility" refactoring that narrows a member's or type's access modifier to
 * the widest visibility its references actually need. CheckAvailability runs GetAvailability,
 * which filters the element and selection, then derives a visibility from FindAllReferences and
 * stores it in _NewVisibility. Apply and PreparePreview read that stored value, so they depend on
 * an availability check having run first for the same element. _CanStartRefactoring is set when
 * the solution has been parsed and cleared before it closes, so the refactoring is only offered in
 * between.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Visibilities {
    public class ReduceVisibilityPlugIn : StandardPlugIn {
        private RefactoringProvider rpReduceVisibility;
        private IContainer components;
        #region Component Designer generated code
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpReduceVisibility = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpReduceVisibility)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpReduceVisibility
            // 
            this.rpReduceVisibility.ActionHintText = "$Reduce Visibility";
            this.rpReduceVisibility.ApplicationSphere.CodeMoving = false;
            this.rpReduceVisibility.ApplicationSphere.CodeSimplification = false;
            this.rpReduceVisibility.ApplicationSphere.MemberSignature = false;
            this.rpReduceVisibility.AutoActivate = true;
            this.rpReduceVisibility.AutoUndo = true;
            this.rpReduceVisibility.CodeIssueMessage = null;
            this.rpReduceVisibility.Description = "$Reduces the visibility of a method or property to match the highest calling visi" +
                "bility.";
            this.rpReduceVisibility.Image = null;
            this.rpReduceVisibility.NeedsSelection = false;
            this.rpReduceVisibility.ParentMenu = null;
            this.rpReduceVisibility.ProviderName = "Reduce Visibility";
            this.rpReduceVisibility.Register = true;
            this.rpReduceVisibility.RequiresSubMenuChoice = false;
            this.rpReduceVisibility.SupportsAsyncMode = true;
            this.rpReduceVisibility.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReduceVisibility_CheckAvailability);
            this.rpReduceVisibility.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReduceVisibility_Apply);
            this.rpReduceVisibility.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpReduceVisibility_PreparePreview);
            // 
            // ReduceVisibilityPlugIn
            // 
            this.BeforeClosingSolution += new DevExpress.CodeRush.Core.DefaultHandler(this.ReduceVisibilityPlugIn_BeforeClosingSolution);
            ((System.ComponentModel.ISupportInitialize)(this.rpReduceVisibility)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        /// <summary>
        /// LoadUserInterfaceText must run after InitializeComponent, because the provider it writes
        /// to is created there. It replaces the designer's "$" placeholder strings with the UI
        /// resource text.
        /// </summary>
        public ReduceVisibilityPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText() {
            rpReduceVisibility.DisplayName = DevExpress.Refactor.Core.UI.ReduceVisibility.Name;
            rpReduceVisibility.Description = DevExpress.Refactor.Core.UI.ReduceVisibility.Description;
            rpReduceVisibility.ActionHintText = DevExpress.Refactor.Core.UI.ReduceVisibility.Name;
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            // FinalizePlugIn removes this handler with a new delegate of the same target and
            // method, which equals this one, so the subscription is removed.
            DevExpress.CodeRush.Core.EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
        }
        public override void FinalizePlugIn() {
            DevExpress.CodeRush.Core.EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
            base.FinalizePlugIn();
        }
        /// <summary>
        /// Written only when GetAvailability returns Available; read by Apply and PreparePreview.
        /// </summary>
        MemberVisibility _NewVisibility;
        bool _CanStartRefactoring;
        bool IsFixedVisibilityElement(AccessSpecifiedElement active) {
            if(active == null)
                return false;
            // A missing or empty ValidVisibilities list counts as fixed. Because GetAvailability
            // checks this first, its later loop over ValidVisibilities always sees a non-empty
            // array.
            return active.VisibilityIsFixed || active.ValidVisibilities == null || active.ValidVisibilities.Length == 0;
        }
        /// <summary>
        /// Rejects members whose visibility is tied to other declarations or to language rules:
        /// abstract, virtual and override members, operators, constructors and indexed properties.
        /// </summary>
        bool IsValidMember(AccessSpecifiedElement active) {
            if(active == null)
                return false;
            else if(active.IsAbstract)
                return false;
            else if(active.IsVirtual)
                return false;
            else if(active.IsOverride)
                return false;
            else if(active is Method) {
                Method method = active as Method;
                if(method.IsClassOperator)
                    return false;
                else if(method.IsConstructor)
                    return false;
            }
            else if(active is Property) {
                Property property = active as Property;
                if(property.IsIndexed)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Without an explicit modifier there must be no selection, and the caret must sit exactly
        /// at the element's start. With a modifier, a selection must match the modifier or the
        /// name. The caret must be inside one of them, except in C++, where the element start is
        /// also accepted.
        /// </summary>
        bool IsValidSelection(AccessSpecifiedElement active, TextViewSelection selection, SourcePoint caretPos) {
            if(active == null || selection == null)
                return false;
            SourceRange nameRange = active.NameRange;
            SourceRange visibilityRange = active.VisibilityRange;
            if(visibilityRange.IsEmpty) {
                if(selection.Exists)
                    return false;
                else if(caretPos != active.Range.Start)
                    return false;
            }
            else {
                if(selection.Exists && selection.LogicalRange != visibilityRange && selection.LogicalRange != nameRange)
                    return false;
                else {
                    if(DevExpress.CodeRush.Core.CodeRush.Language.IsCPlusPlus && active.Range.Start == caretPos)
                        return true;
                    else if(!visibilityRange.Contains(caretPos) && !nameRange.Contains(caretPos))
                        return false;
                }
            }
            return true;
        }
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if(!_CanStartRefactoring)
                return RefactoringAvailability.NotAvailable;
            AccessSpecifiedElement active = GetActiveElement(ea.Element);
            if(active == null)
                return RefactoringAvailability.NotAvailable;
            if(!IsValidSelection(active, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.NotAvailable;
            if(IsFixedVisibilityElement(active))
                return RefactoringAvailability.NotAvailable;
            if(!IsValidMember(active))
                return RefactoringAvailability.NotAvailable;
            MemberVisibility currentVisibility = active.Visibility;
            if(currentVisibility == MemberVisibility.Private)
                return RefactoringAvailability.NotAvailable;
            if(active as Member != null && SourceModelUtils.IsInterfaceImplementedMember(active as Member))
                return RefactoringAvailability.NotAvailable;
            MemberVisibility highestCallingVisibility = GetHighestCallingVisibility(active);
            // None means the references could not be classified. The enum's order is used as the
            // ranking, so only a result strictly below the current visibility is offered.
            if(highestCallingVisibility == MemberVisibility.None || highestCallingVisibility >= currentVisibility)
                return RefactoringAvailability.NotAvailable;
            bool isValidVisibilitiy = false;
            // The narrower visibility must also be one the element accepts.
            foreach(MemberVisibility valid in active.ValidVisibilities) {
                if(valid == highestCallingVisibility) {
                    isValidVisibilitiy = true;
                    break;
                }
            }
            if(!isValidVisibilitiy)
                return RefactoringAvailability.NotAvailable;
            _NewVisibility = highestCallingVisibility;
            return RefactoringAvailability.Available;
        }
        AccessSpecifiedElement GetActiveElement(LanguageElement element) {
            if(element == null)
                return null;
            // A type reference expression resolves to its parent, so a caret on a member's
            // declared type also selects that member.
            if(element is Member || element is TypeDeclaration)
                return element as AccessSpecifiedElement;
            if(element is TypeReferenceExpression)
                return element.Parent as AccessSpecifiedElement;
            return null;
        }
        SourceRange GetActiveElementVisibilityRange(LanguageElement active) {
            if(active == null)
                return SourceRange.Empty;
            if(active is Member)
                return ((Member)active).VisibilityRange;
            if(active is TypeDeclaration)
                return ((TypeDeclaration)active).VisibilityRange;
            return SourceRange.Empty;
        }
        /// <summary>
        /// Returns Private when there are no references and None when it cannot decide. Four flags
        /// start true and are cleared by any reference that breaks them: all from the same type,
        /// all passing Is for the parent type, all from descendants, and all in the same project.
        /// </summary>
        MemberVisibility GetHighestCallingVisibility(AccessSpecifiedElement active) {
            if(active == null)
                return MemberVisibility.None;
            IElementCollection references = active.FindAllReferences();
            if(references == null || references.Count == 0)
                return MemberVisibility.Private;
            // determine the calling visibility
            bool isPrivate = true;
            bool isInternal = true;
            bool isSameProject = true;
            bool isProtected = true;
            ITypeElement parentType = active.GetParentClassInterfaceStructOrModule() as ITypeElement;
            IProjectElement parentProject = active.Project;
            if(parentType == null || parentProject == null)
                return MemberVisibility.None;
            foreach(IElement reference in references) {
                ITypeElement referenceParentType = reference.ParentType;
                // A reference outside any type cannot be ranked, so the whole result becomes None.
                if(referenceParentType == null && parentType != null)
                    return MemberVisibility.None;
                if(referenceParentType != null && referenceParentType.FullName != parentType.FullName)
                    isPrivate = false;
                if(referenceParentType != null && !referenceParentType.Is(parentType.FullName))
                    isInternal = false;
                if(referenceParentType != null && !referenceParentType.DescendsFrom(parentType.FullName))
                    isProtected = false;
                if(reference.Project != null && parentProject != null && reference.Project.FullName != parentProject.FullName)
                    isSameProject = false;
            }
            // Private is not returned for a nested type, and Internal and Protected are not
            // returned for members of sealed types.
            bool isParentNested = active is ITypeElement && ((ITypeElement)active).IsNestedType;
            bool isParentSealed = parentType.IsSealed;

            if(isPrivate && !isParentNested)
                return MemberVisibility.Private;

            // Internal also needs every reference in the parent's project.
            if(isInternal && isSameProject && !isParentNested && !isParentSealed)
                return MemberVisibility.Internal;

            // References that all lie within the same project and all come from descendants map to
            // ProtectedAndInternal before Protected is considered.
            if(isSameProject && isProtected)
                return MemberVisibility.ProtectedAndInternal;

            if(isProtected && !isParentSealed)
                return MemberVisibility.Protected;

            return MemberVisibility.Public;
        }

        private void rpReduceVisibility_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// Languages with visibility sections move the element to another section. Otherwise
        /// properties are regenerated from a clone so their accessors can be adjusted, and other
        /// elements just get their modifier changed.
        /// </summary>
        private void rpReduceVisibility_Apply(object sender, ApplyRefactoringEventArgs ea) {
            AccessSpecifiedElement active = GetActiveElement(ea.Element);
            if(DevExpress.CodeRush.Core.CodeRush.Language.SupportsVisibilitySections)
                DevExpress.CodeRush.Core.CodeRush.Language.ChangeElementSectionVisibility(active, _NewVisibility);
            else {
                Property property = active as Property;
                if(property != null) {
                    property = (Property)property.Clone();
                    property.Visibility = _NewVisibility;
                    Set setter = property.Setter;
                    // An accessor modifier must be narrower than its property's, so any accessor
                    // at or above the new visibility loses its own modifier (None).
                    if(setter != null && _NewVisibility <= setter.Visibility)
                        setter.Visibility = MemberVisibility.None;
                    Get getter = property.Getter;
                    if(getter != null && _NewVisibility <= getter.Visibility)
                        getter.Visibility = MemberVisibility.None;
                    string newCode = DevExpress.CodeRush.Core.CodeRush.Language.GenerateElement(property);
                    active.ReplaceWith(newCode, rpReduceVisibility.DisplayName, true);
                }
                else
                    DevExpress.CodeRush.Core.CodeRush.Source.ChangeVisibility(active, _NewVisibility);
            }
        }
        void EventNexus_SolutionParsed(object sender, EventArgs e) {
            _CanStartRefactoring = true;
        }
        void ReduceVisibilityPlugIn_BeforeClosingSolution() {
            _CanStartRefactoring = false;
        }
        /// <summary>
        /// Shows the new modifier text at the start of the old modifier and strikes through the old
        /// one, using the visibility chosen by the last availability check.
        /// </summary>
        private void rpReduceVisibility_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            AccessSpecifiedElement active = GetActiveElement((ea.Element));
            var visibility = _NewVisibility;
            var visibilityRange = active.VisibilityRange;
            string visibilityText;
            DevExpress.CodeRush.Core.CodeRush.Language.GetVisibility(visibility, out visibilityText);
            ea.AddCodePreview(visibilityRange.Start, visibilityText);
            ea.AddStrikethrough(visibilityRange);
        }
    }
}
