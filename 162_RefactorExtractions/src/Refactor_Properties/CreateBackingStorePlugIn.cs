/*
 * Registers a refactoring that turns an auto-implemented property into a private field plus a
 * property whose getter returns that field and whose setter assigns it. Three provider events
 * drive the work. CheckAvailability offers the refactoring only for an auto-implemented property
 * under a selection that PropertyHelper accepts. PreparePreview strikes out the old property and
 * shows the generated text. Apply deletes the old property and inserts the generated text as a
 * text expansion. Preview and apply both go through CreateBackingStore, which picks a unique field
 * name and builds code with the active language's ElementBuilder.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Diagnostics;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace Refactor_Properties {
    public class CreateBackingStorePlugIn : StandardPlugIn {
        #region Constants
        const string STR_Value = "value";
        /// <summary>
        /// The begin string stores an insertion point named #PropDec# and jumps to the fields
        /// section, and the end string returns to it; the text expansion in InsertBackingStore runs
        /// them, and the preview strips them out.
        /// </summary>
        const string STR_GotoFieldsCommandBegin = "«StoreInsertionPoint(#PropDec#)»«GoTo(Fields)»";
        const string STR_GotoFieldsCommandEnd = "«GotoInsertionPoint(#PropDec#)»";
        #endregion
        #region Private Fields
        RefactoringProvider rpCreateStore;
        #region Designer Code
        private System.ComponentModel.IContainer components;
        #endregion
        #endregion Private Fields


        #region PlugIn Constructor and Finalization

        public CreateBackingStorePlugIn() {
            // Must follow InitializeComponent, because LoadUserInterfaceText dereferences
            // rpCreateStore, which is created there.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText() {
            // Overwrites the texts set in InitializeComponent with those from
            // UI.CreateBackingStore.
            rpCreateStore.DisplayName = UI.CreateBackingStore.Name;
            rpCreateStore.Description = UI.CreateBackingStore.Description;
            rpCreateStore.ActionHintText = UI.CreateBackingStore.ActionHintText;
        }
        #endregion

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Designer Code

        /// <summary>
        /// The three handlers attached here are the refactoring's only entry points.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpCreateStore = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateStore)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCreateStore
            // 
            this.rpCreateStore.ActionHintText = "$Create Backing Store";
            this.rpCreateStore.AutoActivate = true;
            this.rpCreateStore.AutoUndo = true;
            this.rpCreateStore.Description = "$Converts an auto-implemented property to a conventional property with a backing" +
    " store.";
            this.rpCreateStore.ProviderName = "Create Backing Store";
            this.rpCreateStore.Register = true;
            this.rpCreateStore.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateStore_CheckAvailability);
            this.rpCreateStore.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCreateStore_PreparePreview);
            this.rpCreateStore.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateStore_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateStore)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #region private methods
        #region Provider Event Handlers
        /// <summary>
        /// Any failed check returns NotAvailable: null arguments, no property at the element, a
        /// property with explicit accessors, or a selection or caret that PropertyHelper rejects.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (ea == null)
                return RefactoringAvailability.NotAvailable;

            Property activeProperty = GetActiveProperty(ea.Element);
            if (activeProperty == null)
                return RefactoringAvailability.NotAvailable;

            if (!activeProperty.IsAutoImplemented)
                return RefactoringAvailability.NotAvailable;

            if (!PropertyHelper.IsValidSelection(activeProperty, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.NotAvailable;

            return RefactoringAvailability.Available;
        }
        /// <summary>
        /// The field keeps the property's initializer when it has one. Other specifiers are cloned
        /// from the property, then override and virtual are cleared, since a field cannot carry
        /// them.
        /// </summary>
        private void AddVariable(ElementBuilder builder, Property property, string fieldName) {
            Variable field;
            if (property.Initializer == null)
                field = builder.AddVariable(null, GetMemberType(property), fieldName);
            else
                field = builder.AddInitializedVariable(null, GetMemberType(property), fieldName, property.Initializer);
            field.Visibility = MemberVisibility.Private;
            field.AccessSpecifiers = property.AccessSpecifiers.Clone();
            field.IsOverride = false;
            field.IsVirtual = false;
        }
        private void AddProperty(ElementBuilder builder, TypeDeclaration activeType, Property property, string propName, string fieldName) {
            if (property == null)
                return;

            // The cloned doc comment is added before the property, so it stays above the generated
            // property.
            if (property.DocComment != null)
                builder.AddNode(null, (LanguageElement)property.DocComment.Clone());
            // Prefixing the caret text command makes the caret land on the new property's name
            // after expansion.
            propName = TextCommands.Caret + propName;
            Get getter;
            Set setter;
            string memberType = GetMemberType(property);
            GetGetterAndSetter(builder, activeType, property, fieldName, memberType, out getter, out setter);

            Property newProperty = builder.AddProperty(null, memberType, propName, getter, setter);

            if (newProperty != null)
                newProperty.SetParensRange(property.ParensRange);

            if (property.AttributeSectionsCount > 0)
                foreach (AttributeSection attribute in property.AttributeSections) {
                    AttributeSection section = (AttributeSection)attribute.Clone();
                    newProperty.AddAttributeSection(section);
                }

            // Visibility, specifiers and implements clauses are copied so that the new property
            // keeps the original's accessibility and interface mappings.
            newProperty.Visibility = property.Visibility;

            newProperty.AccessSpecifiers = property.AccessSpecifiers.Clone();

            ExpressionCollection implementsExpressions = property.ImplementsExpressions;
            if (implementsExpressions != null)
                foreach (Expression expression in implementsExpressions)
                    newProperty.AddImplementsExpression(expression.Clone() as Expression);
        }
        /// <summary>
        /// Returns true at the first element of AllFields without walking the rest; a null type or
        /// a type with no fields gives false.
        /// </summary>
        private bool CurrentClassHasFields(TypeDeclaration activeType) {
            if (activeType == null)
                return false;
            foreach (IElement element in activeType.AllFields)
                return true;
            return false;
        }
        private Property GetActiveProperty(LanguageElement element) {
            return PropertyHelper.GetActiveProperty(element);
        }
        /// <summary>
        /// Returns an empty string when any input is null or empty, and InsertBackingStore treats
        /// that as nothing to insert. The split path needs member sections on, at least one field
        /// already in the type, and a registered GoTo command. On that path the field is generated
        /// alone and wrapped in the goto commands, so it lands among the other fields while the
        /// property stays at the original spot. Otherwise both go out as one block at the
        /// property's position.
        /// </summary>
        private string GetBackingStoreCode(ElementBuilder builder, Property property, string propName, string fieldName) {
            if (builder == null || property == null || CodeRush.StrUtil.IsNullOrEmpty(propName) || CodeRush.StrUtil.IsNullOrEmpty(fieldName))
                return string.Empty;
            string generatedCode = string.Empty;
            TypeDeclaration activeType = property.GetParentClassInterfaceOrStruct() as TypeDeclaration;
            if (CodeRush.CodeStyle.UseMemberSections && CurrentClassHasFields(activeType) && GoToTextCommandExist()) {
                AddVariable(builder, property, fieldName);
                string fieldSection = STR_GotoFieldsCommandBegin + builder.GenerateCode() + STR_GotoFieldsCommandEnd;
                // Without this clear, the next GenerateCode would emit the field a second time
                // along with the property.
                builder.ClearTopLevelElements();
                AddProperty(builder, activeType, property, propName, fieldName);
                string propertySection = builder.GenerateCode();
                generatedCode = fieldSection + propertySection;
            }
            else {
                AddVariable(builder, property, fieldName);
                AddProperty(builder, activeType, property, propName, fieldName);
                generatedCode = builder.GenerateCode();
            }
            // The trailing line terminator is removed so that the inserted text does not end with
            // an extra line break.
            return CodeRush.StrUtil.RemoveLastLineTerminator(generatedCode);
        }
        /// <summary>
        /// Scans for a registered command named exactly "GoTo"; a null list counts as none.
        /// </summary>
        bool GoToTextCommandExist() {
            TextCommand[] commands = CodeRush.TextCommands.GetAll();
            if (commands == null)
                return false;
            foreach (TextCommand command in commands)
                if (command.CommandName == "GoTo")
                    return true;
            return false;
        }
        /// <summary>
        /// The result is the index of the first non-whitespace character after the first CRLF, plus
        /// how far the caret sits past the property start. For example, code "a\r\n    b" gives
        /// IndexOf 1, and skipping '\r', '\n' and four spaces reaches 7; with the caret at offset
        /// 10 and the property at 4, the result is 7 + 6 = 13.
        /// </summary>
        private int GetCaretOffset(string code, SourcePoint propertyStart) {
            int init = code.IndexOf("\r\n");
            for (int i = init; i < code.Length; i++) {
                if (!Char.IsWhiteSpace(code[i]))
                    break;
                init++;
            }
            return init + CodeRush.Caret.SourcePoint.Offset - propertyStart.Offset;
        }
        /// <summary>
        /// Explicit members use the stored MemberType string, and other properties render the type
        /// reference in the active language's syntax; a null property or a missing type reference
        /// gives an empty string.
        /// </summary>
        private string GetMemberType(Property property) {
            if (property == null)
                return string.Empty;
            if (property.IsExplicit)
                return property.MemberType;
            TypeReferenceExpression memberTypeReference = property.MemberTypeReference;
            if (memberTypeReference == null)
                return string.Empty;
            return CodeRush.Language.GenerateElement(memberTypeReference);
        }
        /// <summary>
        /// FormatFieldName applies the configured field-name format to the property name, and the
        /// result is then made unique inside the active type so that it cannot clash with an
        /// existing member.
        /// </summary>
        private string GetFieldName(string propName) {
            if (propName == null || propName.Length == 0)
                return string.Empty;
            LanguageElement scopeElement = CodeRush.Source.ActiveType;
            string newName = CodeRush.Strings.Get("FormatFieldName", propName);
            return NameCollision.GetUniqueNameInsideScope(scopeElement, newName);
        }
        /// <summary>
        /// The getter returns the field and keeps a non-default accessor visibility. A setter is
        /// built when the original had one, or always when the language is Basic. It takes a
        /// parameter named value and assigns it to the field, and when the type supports change
        /// notification it appends the OnPropertyChanged call for the original property name. A
        /// property without a setter in a language other than Basic gets a null setter.
        /// </summary>
        private static void GetGetterAndSetter(ElementBuilder builder, TypeDeclaration activeType, Property property, string fieldName, string memberType, out Get getter, out Set setter) {
            getter = builder.BuildGetter();
            if (property.Getter != null && property.Getter.Visibility != MemberVisibility.Default)
                getter.Visibility = property.Getter.Visibility;
            builder.AddReturn(getter, fieldName);
            if (property.Setter != null || CodeRush.Language.IsBasic) {
                setter = builder.BuildSetter();
                setter.Visibility = (property.Setter == null) ? MemberVisibility.Default : property.Setter.Visibility;
                setter.AddParameter(new Param(memberType, STR_Value));
                builder.AddAssignment(setter, fieldName, STR_Value);
                if (NotifyPropertyChangedHelper.CanUseNotifyPropertyChange(activeType)) {
                    LanguageElement onPropertyChangedCall = NotifyPropertyChangedHelper.GetOnPropertyChangedCallElement(activeType, property.Name);
                    if (onPropertyChangedCall != null)
                        setter.AddNode(onPropertyChangedCall);
                }
            }
            else
                setter = null;
        }
        private SourceRange GetPropertyRange(Property property) {
            if (property == null)
                return SourceRange.Empty;

            // The cut range includes attributes, modifiers and the doc comment, which AddProperty
            // regenerates, so deleting them avoids duplicates.
            const BlockElements blockElements = BlockElements.AttributeSections | BlockElements.Modifiers | BlockElements.DocComment;
            return property.GetFullBlockCutRange(blockElements);
        }
        private void InsertBackingStore(TextDocument document, Property property, string code) {
            if (document == null || property == null || CodeRush.StrUtil.IsNullOrEmpty(code))
                return;
            SourceRange propertyRange = GetPropertyRange(property);
            // Captured before the deletion, so the generated code goes in where the old property
            // began.
            SourcePoint start = propertyRange.Top.Clone();
            document.DeleteText(propertyRange);
            // Inserting the code as a text expansion makes the caret and goto commands embedded in
            // it run; the returned range is then scrolled into view.
            SourceRange codeRange = CodeRush.TextExpansions.Insert(document, start, code, false, true);
            if (document.ActiveView != null)
                document.ActiveView.MakeVisible(codeRange);
        }
        private string CreateBackingStore(Property property) {
            if (property == null)
                return string.Empty;

            string propName = property.Name;
            string fieldName = GetFieldName(propName);
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            return GetBackingStoreCode(builder, property, propName, fieldName);
        }
        /// <summary>
        /// On a null document or property, the method logs the error and returns without touching
        /// the document.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, Property property) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (property == null) {
                Log.SendErrorWithStackTrace("Active Property is null.");
                return;
            }

            string newCode = CreateBackingStore(property);
            InsertBackingStore(document, property, newCode);
        }
        #endregion
        #endregion
        private void rpCreateStore_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// Resolves the property again from the element instead of reusing the result of the
        /// availability check.
        /// </summary>
        private void rpCreateStore_Apply(object sender, ApplyRefactoringEventArgs ea) {
            Property activeProperty = GetActiveProperty(ea.Element);
            ApplyRefactoring(ea.TextDocument, activeProperty);
        }

        /// <summary>
        /// The preview strikes out only the property's Range, while apply deletes the wider cut
        /// range that includes attributes and the doc comment.
        /// </summary>
        private void rpCreateStore_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            Property activeProperty = GetActiveProperty(ea.Element);
            if (activeProperty == null)
                return;
            SourceRange previewRange = activeProperty.Range;
            ea.AddStrikethrough(previewRange);
            string code = CreateBackingStore(activeProperty);
            CodeRush.StrUtil.RemoveTagsForPreview(ref code);
            // The goto strings are removed literally after the tag removal, so the preview shows
            // only the field and property code.
            code = code.Replace(STR_GotoFieldsCommandBegin, string.Empty);
            code = code.Replace(STR_GotoFieldsCommandEnd, string.Empty);
            ea.AddCodePreview(previewRange.Start, code);
        }
    }
}
