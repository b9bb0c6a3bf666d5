/*
 * Registers two CodeRush refactorings that turn properties backed by a field into auto-implemented
 * properties: one for the property at the caret, one for every qualifying property of the
 * containing type. Availability checks, previews and the apply step all start from the active
 * property and the same list of convertible properties. Applying first records, in a shared change
 * collection, a deletion for each backing field and a rename for each outside use of it. It then
 * replaces each property's text with generated auto-property code at anchored positions. Previews
 * strike through the affected code and show the replacement text.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using System.Collections.Generic;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush.Core.Replacement;

namespace Refactor_Properties {
	/// <summary>
	/// Both providers share every helper and differ only in the ConvertPropertyMode they pass,
	/// which decides whether the active property alone or all of its type's properties are
	/// gathered.
	/// </summary>
	public class CreateAutoImplementedPropertyPlugIn : StandardPlugIn {
		RefactoringProvider rpCreateProperty;
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the pending field deletions and reference renames for one apply run; it is created
        /// fresh in ApplyRefactoring and reset to null when availability is checked or the change
        /// representor stops.
        /// </summary>
        private FileChangeCollection _ChangeCollection;
        /// <summary>
        /// Parallel to _ExpansionPoints and _ExpansionData: index i in all three describes the same
        /// property, so they must stay in step.
        /// </summary>
        private System.Collections.ArrayList _RemoveRanges;
        private System.Collections.ArrayList _ExpansionPoints;
        private System.Collections.ArrayList _ExpansionData;
        private DevExpress.CodeRush.PlugInCore.ChangeRepresentor crCreateProperty;
        private RefactoringProvider rpCreatePropertyCA;

		#region UI Text
		/// <summary>
		/// Overwrites the designer-set texts with resource texts, so it must run after
		/// InitializeComponent has created both providers; called earlier, the provider fields
		/// would still be null.
		/// </summary>
		public void LoadUserInterfaceText() {
			// Static Resources
			rpCreateProperty.DisplayName = DevExpress.Refactor.Core.UI.CreateAutoImplementedProperty.Name;
			rpCreateProperty.Description = DevExpress.Refactor.Core.UI.CreateAutoImplementedProperty.Description;
			rpCreateProperty.ActionHintText = DevExpress.Refactor.Core.UI.CreateAutoImplementedProperty.ActionHintText;

			rpCreatePropertyCA.DisplayName = CreateAutoImplementedPropertyConvertAll.Name;
			rpCreatePropertyCA.Description = CreateAutoImplementedPropertyConvertAll.Description;
			rpCreatePropertyCA.ActionHintText = CreateAutoImplementedPropertyConvertAll.ActionHintText;

			rpCreateProperty.CodeIssueMessage = "Property can be auto-implemented";
			rpCreatePropertyCA.CodeIssueMessage = "Property can be auto-implemented";
		}
		#endregion

		#region Contructors and Destructors
		/// <summary>
		/// InitializeComponent creates the providers and wires their events, and
		/// LoadUserInterfaceText then replaces their display texts.
		/// </summary>
		public CreateAutoImplementedPropertyPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.rpCreateProperty = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.crCreateProperty = new DevExpress.CodeRush.PlugInCore.ChangeRepresentor(this.components);
            this.rpCreatePropertyCA = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.crCreateProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCreatePropertyCA)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCreateProperty
            // 
            this.rpCreateProperty.ActionHintText = "$Create Property";
            this.rpCreateProperty.AutoActivate = true;
            this.rpCreateProperty.AutoUndo = false;
            this.rpCreateProperty.Description = "$Removes the backing store and converts this property to an Auto-implemented Prop" +
    "erty.";
            this.rpCreateProperty.ProviderName = "Convert to Auto-implemented Property";
            this.rpCreateProperty.Register = true;
            this.rpCreateProperty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateProperty_Apply);
            this.rpCreateProperty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateProperty_CheckAvailability);
            this.rpCreateProperty.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCreateProperty_PreparePreview);
            // 
            // crCreateProperty
            // 
            this.crCreateProperty.IsPaused = false;
            this.crCreateProperty.LeaveMarkers = false;
            this.crCreateProperty.PrepareForStart += new DevExpress.CodeRush.PlugInCore.ChangeRepresentorPrepareEventHandler(this.crCreateProperty_PrepareForStart);
            this.crCreateProperty.Stopped += new System.EventHandler(this.crCreateProperty_Stopped);
            // 
            // rpCreatePropertyCA
            // 
            this.rpCreatePropertyCA.ActionHintText = "$Create Property";
            this.rpCreatePropertyCA.AutoActivate = true;
            this.rpCreatePropertyCA.AutoUndo = false;
            this.rpCreatePropertyCA.Description = "$Removes the backing store and converts this property to an Auto-implemented Prop" +
    "erty.";
            this.rpCreatePropertyCA.ProviderName = "Convert to Auto-implemented Property (convert all)";
            this.rpCreatePropertyCA.Register = true;
            this.rpCreatePropertyCA.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreatePropertyCA_Apply);
            this.rpCreatePropertyCA.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreatePropertyCA_CheckAvailability);
            this.rpCreatePropertyCA.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCreatePropertyCA_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.crCreateProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCreatePropertyCA)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

        /// <summary>
        /// Defers the decision to the single-property provider's registered availability, so the
        /// convert-all mode accepts exactly the properties that the single mode would offer on its
        /// own.
        /// </summary>
        private bool IsConvertibleProperty(Property property) {
            // Returns true if the given property can be converted to auto-implemented state
            if (property == null)
                return false;

            return CodeRush.Content.IsAvailable(rpCreateProperty.ProviderName, property, false);
        }
        /// <summary>
        /// Returns Available only when the language and IDE version allow auto-implemented
        /// properties and the caret sits on a plain, non-indexed property that is not already
        /// auto-implemented.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, ConvertPropertyMode mode) {
            // Expanded syntax supported only starting from C# 3.0 / VB 9
            if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008))
                return RefactoringAvailability.None;

            // Before VS2010 only C# qualifies; from VS2010 on, other languages pass this check
            // too.
            if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
                if (CodeRush.Language.IsCSharp == false)
                    return RefactoringAvailability.None;

            Property property = PropertyHelper.GetActiveProperty(ea.Element);
            if (property == null)
                return RefactoringAvailability.None;

            if (property.IsAutoImplemented)
                return RefactoringAvailability.None;

            if (property.IsIndexed)
                return RefactoringAvailability.None;

            if (!PropertyHelper.IsValidSelection(property, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.None;

            // The list is built in the requested mode, so in Multiple mode it covers the whole
            // containing type rather than just the active property.
            LanguageElementCollection validProperties = GetAllConvertibleProperties(property, mode);
            if (validProperties == null)
                return RefactoringAvailability.None;

            switch (mode) {
                case ConvertPropertyMode.Single:
                    if (validProperties.Count > 0)
                        return RefactoringAvailability.Available;
                    break;
                case ConvertPropertyMode.Multiple:
                    // Convert-all needs at least two candidates; with exactly one, only the
                    // single-property refactoring is offered, which avoids two menu entries doing
                    // the same thing.
                    if (validProperties.Count > 1)
                        return RefactoringAvailability.Available;
                    break;
            }

            return RefactoringAvailability.None;
        }
        /// <summary>
        /// autoProperty is a clone of property, so it already carries any original getter; only a
        /// write-only property needs a new, private getter here.
        /// </summary>
        private void AddGetter(Property property, Property autoProperty) {
            if (property == null || autoProperty == null)
                return;

            if (property.Getter == null) {
                Get emptyGetter = new Get();
                emptyGetter.Visibility = MemberVisibility.Private;
                autoProperty.AddNode(emptyGetter);
            }
        }
        /// <summary>
        /// Builds the setter of the auto-property and rebuilds its accessor list as getter then
        /// setter, taking the setter's visibility from the original setter and the backing field.
        /// </summary>
        private static void AddSetter(Property property, Variable variable, Property autoProperty) {
            if (property == null || autoProperty == null)
                return;

            Get getter = null;
            Set setter = null;

            if (autoProperty.Getter != null)
                getter = autoProperty.Getter;

            // Reuses a setter already on the clone, otherwise clones the original one; a read-only
            // property gets a new private setter so the backing field can still be assigned.
            if (property.Setter != null) {
                if (autoProperty.Setter != null)
                    setter = autoProperty.Setter;
                else
                    setter = property.Setter.Clone() as Set;
            }
            else {
                setter = new Set();
                setter.Visibility = MemberVisibility.Private;
            }

            // Without a resolved field the chosen setter visibility is kept as is.
            if (variable != null) {
                MemberVisibility fieldVisibility = variable.Visibility;
                // A setter that did not exist before inherits the field's visibility, so code that
                // wrote the field directly keeps the same write access.
                if (property.Setter == null)
                    setter.Visibility = fieldVisibility;
                else {
                    // Example: an internal setter over a protected field becomes protected
                    // internal, covering both sets of callers; otherwise a setter ranked below the
                    // field in MemberVisibility order is widened to the field's level, but only
                    // when a getter exists and the setter is not already public.
                    if ((setter.Visibility == MemberVisibility.Internal) && (fieldVisibility == MemberVisibility.Protected))
                        setter.Visibility = MemberVisibility.ProtectedInternal; // C# only
                    else
                        if (setter.Visibility < fieldVisibility)
                            if (getter != null)
                                if (setter.Visibility != MemberVisibility.Public)
                                    setter.Visibility = fieldVisibility;
                }
            }

            // Clearing and re-adding the nodes fixes the order to getter first, then setter.
            autoProperty.RemoveAllNodes();
            if (getter != null)
                autoProperty.AddNode(getter);
            autoProperty.AddNode(setter);
        }
        /// <summary>
        /// Always returns a collection, empty when nothing qualifies, so callers can test Count
        /// without a null check.
        /// </summary>
        private LanguageElementCollection GetAllConvertibleProperties(Property property, ConvertPropertyMode mode) {
            LanguageElementCollection validProperties = new LanguageElementCollection();

            if (property == null)
                return validProperties;

            switch (mode) {
                case ConvertPropertyMode.Single:
                    if (IsConvertibleProperty(property))
                        validProperties.Add(property);
                    break;
                case ConvertPropertyMode.Multiple:
                    // Gathers from the type that encloses the property; if the property has no
                    // enclosing type, the empty list is returned.
                    TypeDeclaration containerType = property.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
                    if (containerType == null)
                        return validProperties;
                    foreach (Property prop in containerType.AllProperties)
                        if (IsConvertibleProperty(prop))
                            validProperties.Add(prop);
                    break;
            }
            return validProperties;
        }
        /// <summary>
        /// Produces the text of the auto-implemented property that will replace the original one;
        /// AddGetter must run before AddSetter because AddSetter reads the getter from the clone.
        /// </summary>
        private string GetAutoImplementedPropertyCode(Property property, Variable field) {
            if (property == null)
                return string.Empty;

            Property autoProperty = GetAutoProperty(property);

            // Check getter availability
            AddGetter(property, autoProperty);

            // Check setter availability
            AddSetter(property, field, autoProperty);

            // Add initializer
            InitializedValue initVariable = field as InitializedValue;
            // A field declared with an initializer passes a copy of that expression to the
            // property, so the starting value survives the removal of the field.
            if (initVariable != null) {
                Expression expression = initVariable.Expression;
                if (expression != null) {
                    autoProperty.Initializer = expression.Clone() as Expression;
                }
            }

            // The generated element's last line terminator is removed before the text is returned.
            string code = CodeRush.Language.GenerateElement(autoProperty);
            return CodeRush.StrUtil.RemoveLastLineTerminator(code);
        }
        /// <summary>
        /// Works on a clone so that the parsed source tree is left untouched while accessors are
        /// changed.
        /// </summary>
        private Property GetAutoProperty(Property property) {
            Property autoProperty = property.Clone() as Property;
            autoProperty.IsAutoImplemented = true;
            return autoProperty;
        }
        /// <summary>
        /// Finds the backing field from the first statement of the getter, or of the setter when
        /// the getter is missing or empty.
        /// </summary>
        private ElementReferenceExpression GetFieldReference(Property property) {
            if (property == null)
                return null;

            ElementReferenceExpression reference = null;

            Get getter = property.Getter;
            // In the getter case the first node must be a return statement whose expression is a
            // plain element reference, as in "return _name;".
            if (getter != null && getter.NodeCount > 0) {
                Return returnStatement = getter.Nodes[0] as Return;
                // Without a return statement, only Visual Basic's "PropertyName = backingField"
                // getter form is accepted; every other statement yields null.
                if (returnStatement == null)
                    if ( CodeRush.Language.IsBasic ) // backing store in 'assignment' form is only supported in VB.NET
                    {
                        Assignment assignment = getter.Nodes[0] as Assignment; // BackingStore = Value
                        if (assignment == null )
                            return null;
                        ElementReferenceExpression operand = assignment.LeftSide as ElementReferenceExpression;
                        if (operand == null)
                            return null;
                        // The assignment's target must be the property itself, so that its right
                        // side is known to be the field being returned.
                        if (operand.Name != property.Name)
                            return null;
                        return assignment.Expression as ElementReferenceExpression;
                    }
                    else
                        return null;

                reference = returnStatement.Expression as ElementReferenceExpression;
            }
            else {
                // In the setter case the first node must be an assignment, and its left side, as
                // in "_name = value", names the field.
                Set setter = property.Setter;
                if (setter != null && setter.NodeCount > 0) {
                    Assignment assignment = setter.Nodes[0] as Assignment;
                    if (assignment == null)
                        return reference;

                    reference = assignment.LeftSide as ElementReferenceExpression;
                }
            }

            return reference;
        }
        /// <summary>
        /// Resolves the reference found in the accessors to its declaration and returns null if any
        /// step fails or the declaration is not a variable.
        /// </summary>
        private Variable GetFieldVariable(Property property) {
            if (property == null)
                return null;
            ElementReferenceExpression variableReference = GetFieldReference(property);
            if (variableReference == null)
                return null;
            IElement declaration = variableReference.GetDeclaration();
            if (declaration == null)
                return null;
            return declaration.ToLanguageElement() as Variable;
        }
        /// <summary>
        /// Picks the deletion range for one field: a field sharing a declaration with others needs
        /// a range that keeps the remaining variables valid.
        /// </summary>
        private SourceRange GetFieldVariableRemoveRange(Variable field) {
            if (field == null)
                return SourceRange.Empty;

            if (field.IsInDeclarationList)
                return ElementDeletion.GetMultiVariableRemoveRange(field);
            else
                return GetSingleFieldVariableRemoveRange(field);
        }
        /// <summary>
        /// The cut range includes the surrounding whitespace and comments, so no blank line or
        /// orphaned comment is left where the field stood.
        /// </summary>
        private SourceRange GetSingleFieldVariableRemoveRange(Variable field) {
            // get range of variable (to be replaced with its name)
            BlockElements elements = BlockElements.Whitespace | BlockElements.Comments;
            return field.GetFullBlockCutRange(elements).Clone();
        }
        /// <summary>
        /// Scrolls the active view to the given range; when the document has no active view nothing
        /// happens.
        /// </summary>
        private void MakeSourceRangeVisible(TextDocument document, SourceRange propRange) {
            if (document == null)
                return;

            if (document.ActiveView != null) {
                document.ActiveView.MakeVisible(propRange);
            }
        }
        private void RemoveFieldDeclaration(TextDocument document, Variable fieldVariable) {
            if (document == null || fieldVariable == null)
                return;

            if (fieldVariable.IsInDeclarationList)
                ElementDeletion.RemoveVariableFromMultipleDeclaration(fieldVariable);
            else
            {
                BlockElements elements = BlockElements.Whitespace | BlockElements.Comments;
                SourceRange fullRange = fieldVariable.GetFullBlockCutRange( elements ).Clone( );
                document.DeleteText(fullRange);
            }
        }

        /// <summary>
        /// Fills the three parallel lists with each property's generated code, start point and full
        /// range, and queues the field deletions in _ChangeCollection.
        /// </summary>
        private void SetupPropertiesReplacement(TextDocument document, LanguageElementCollection properties) {
            if (document == null || properties == null)
                return;

            // The lists are recreated on every call, so data from an earlier run never mixes with
            // this one.
            _ExpansionData = new System.Collections.ArrayList();
            _ExpansionPoints = new System.Collections.ArrayList();
            _RemoveRanges = new System.Collections.ArrayList();

            List<Variable> fields = new List<Variable> ( properties.Count );
            foreach (Property property in properties) {
                Variable field = GetFieldVariable(property);
                if ( field != null )
                    fields.Add( field );
                
                string propCode = GetAutoImplementedPropertyCode(property, field);

                // The range and start point are bound to the document so their positions follow
                // the edits made by ReplaceFieldReferences before the properties themselves are
                // replaced.
                SourceRange propRange = property.Range;

                SourcePoint propStart = propRange.Top.Clone();
                // Bind property start point
                propRange.BindToCode(document);
                propStart.BindToCode(document);

                _ExpansionPoints.Add(propStart);
                _ExpansionData.Add(propCode);
                _RemoveRanges.Add(propRange);
            }

            // processedFieldSet ensures that each field is deleted once, even when several
            // properties share it or when a whole declaration list was already removed in one
            // range.
            HashSet<Variable> processedFieldSet = new HashSet<Variable>();
            HashSet<Variable> allFields = new HashSet<Variable> ( fields );
            foreach ( Variable field in fields  )
            {
                if ( !processedFieldSet.Contains( field ) )
                {
                    // Example: for "int a, b, c;" with all three converted, the first call returns
                    // one range covering the whole declaration and marks b and c as processed, so
                    // they add no further change.
                    SourceRange fieldRemoveRange = GetFieldVariableRemoveRange( field, allFields, processedFieldSet );
                    _ChangeCollection.Add ( new FileChange( field.FileNode.Name, fieldRemoveRange, string.Empty ) );
                }
            }
        }

        /// <summary>
        /// Removes a whole declaration list in one range only when every variable in it is being
        /// removed; otherwise it falls back to the single-variable removal.
        /// </summary>
        private SourceRange GetFieldVariableRemoveRange( Variable field, HashSet<Variable> allFields, HashSet<Variable> processedFieldSet )
        {
            if ( field.IsInDeclarationList )
            {
                List<Variable> variables = GetAllLinkedVariables( field );
                // Example: converting properties for a and b but not c in "int a, b, c;" fails
                // this test, so a and b are each cut separately and c survives.
                if ( allFields.IsSupersetOf( variables ) )
                {
                    // The list is in declaration order, so the first variable's cut start and the
                    // last variable's cut end bound the entire declaration.
                    SourceRange beginRange = GetSingleFieldVariableRemoveRange( variables[ 0 ] );
                    SourceRange endRange = GetSingleFieldVariableRemoveRange( variables[ variables.Count - 1 ] );
                    processedFieldSet.UnionWith( variables );
                    return new SourceRange( beginRange.Start, endRange.End );
                }
            }
            processedFieldSet.Add( field );
            return GetFieldVariableRemoveRange( field );
        }

        /// <summary>
        /// Returns every variable of the declaration list containing field, in declaration order,
        /// whichever member of the list is passed in.
        /// </summary>
        private List<Variable> GetAllLinkedVariables( Variable field )
        {
            // Walks back recursively to the first variable, so the forward loop below always
            // starts at the head of the list.
            if ( field.PreviousVariable != null )
                return GetAllLinkedVariables( field.PreviousVariable );
            List<Variable> variables = new List<Variable>();
            Variable currenField = field;
            do
            {
                variables.Add( currenField );
                currenField = currenField.NextVariable;
            } while ( currenField != null );
            return variables;			
        }

        /// <summary>
        /// Queues one rename change for each reference lying outside the property body.
        /// </summary>
        private void AddFileChanges(LanguageElementCollection references, Property property) {
            if (references == null || property == null)
                return;

            for (int i = 0; i < references.Count; i++) {
                LanguageElement reference = references[i];
                // References inside the property are skipped because the whole property text is
                // replaced afterwards.
                if (IsValidReference(reference, property)) {
                    // insert change
                    FileChange change = GetFileChange(reference, property.Name);
                    if (change != null) {
                          _ChangeCollection.Add ( change );
                    }
                }
            }
        }
        private LanguageElementCollection FindVariableReferences(Variable field) {
            LanguageElement referencesScope = GetFieldReferencesScope(field);
            ReferenceSearcher searcher = new ReferenceSearcher();
            return searcher.FindReferences(referencesScope, field);
        }
        /// <summary>
        /// Replaces only the reference's first name range, so any qualifier in front of the name is
        /// kept.
        /// </summary>
        private FileChange GetFileChange(LanguageElement reference, string propertyName) {
            if (reference == null || propertyName == null)
                return null;
            SourceFile referenceFileNode = reference.FileNode;
            if (referenceFileNode == null)
                return null;

            propertyName = GetReferenceReplacementCodeInScope( reference, propertyName );
            return new FileChange(referenceFileNode.Name, reference.NameRanges[0], propertyName);
        }

        /// <summary>
        /// Returns the property name, or a this-qualified form of it when a local name inside the
        /// enclosing method or accessor would hide the property.
        /// </summary>
        private string GetReferenceReplacementCodeInScope(LanguageElement reference, string propertyName)
        {
            if ( reference == null )
                return propertyName;
            IHasQualifier hasQualifier = reference as IHasQualifier;
            // An existing this qualifier already points past locals, so the bare name is enough.
            if ( hasQualifier != null && hasQualifier.Qualifier is ThisReferenceExpression )
                return propertyName;
            LanguageElement parentMethod = reference.GetParentMethodOrAccessor();
            if ( parentMethod != null )
            {
                bool isCaseSensetive = CodeRush.Language.IsCaseSensitive;
                // If the scope cannot hand back the name unchanged, something there already uses
                // it; example: in a case-insensitive language, a parameter "count" clashes with
                // property "Count", so the language's self-qualified form is generated instead.
                if ( string.Compare( NameCollision.GetUniqueNameInsideScope( parentMethod, propertyName, isCaseSensetive ), propertyName, !isCaseSensetive ) != 0 )
                {
                    QualifiedElementReference name = new QualifiedElementReference( new ThisReferenceExpression(), propertyName, SourceRange.Empty );
                    return CodeRush.Language.GenerateExpressionCode( name );
                }
            }
            return propertyName;
        }
        /// <summary>
        /// A private field can only be used inside its type, so searching there is enough; other
        /// visibilities require searching the whole solution.
        /// </summary>
        private LanguageElement GetFieldReferencesScope(Variable variable) {
            if (variable == null)
                return null;

            // If variable has private visibility => limit search scope
            if (variable.Visibility == MemberVisibility.Private)
                return variable.GetParentClassInterfaceStructOrModule();
            else
                return variable.Solution as LanguageElement;
        }
        /// <summary>
        /// A reference counts only when its range lies outside the property's range.
        /// </summary>
        private bool IsValidReference(LanguageElement reference, Property property) {
            if (reference == null || property == null)
                return false;

            // Check reference inside property body
            SourceRange propRange = property.Range;
            SourceRange refRange = reference.Range;
            if (propRange.Contains(refRange))
                return false;

            return true;
        }

        /// <summary>
        /// For each property, finds every use of its backing field and queues a rename to the
        /// property name.
        /// </summary>
        private void SetupReferencesReplacement(LanguageElementCollection properties) {
            if (properties == null)
                return;

            foreach (Property property in properties) {
                Variable field = GetFieldVariable(property);
                LanguageElementCollection references = FindVariableReferences(field);
                if (references != null && references.Count != 0) {
                    AddFileChanges(references, property);
                }
            }
        }
        /// <summary>
        /// Deletes each original property and inserts the generated code at its bound start point,
        /// in the order of the parallel lists.
        /// </summary>
        private void CreateAutoImplementedProperty(TextDocument document, LanguageElementCollection properties) {
            if (document == null || properties == null)
                return;

            SourcePoint[] expansionPoints = _ExpansionPoints.ToArray( typeof( SourcePoint ) ) as SourcePoint[];
            string[] expansionData = _ExpansionData.ToArray( typeof( string ) ) as string[];

            SourceRange[] removeRanges = _RemoveRanges.ToArray( typeof( SourceRange ) ) as SourceRange[];
            // The binding is released once the range has been deleted, as nothing reads it
            // afterwards.
            foreach ( SourceRange removeRange in removeRanges )
            {
                document.DeleteText( removeRange );
                removeRange.RemoveBinding();
            }

            // The code is inserted at the bound points in one call, and the view then scrolls to
            // the first inserted property.
            SourceRange[] results = CodeRush.TextExpansions.Insert( document, expansionPoints, expansionData, false, true );
            if ( results != null && results.Length > 0 )
                MakeSourceRangeVisible( document, results[ 0 ] );
        }
        /// <summary>
        /// Applies every queued field deletion and reference rename across all affected files in
        /// one call.
        /// </summary>
        private void ReplaceFieldReferences() {
            CodeRush.File.ApplyChanges ( _ChangeCollection, false );
        }
        /// <summary>
        /// Runs the full conversion as one compound action named after the refactoring; the order
        /// matters, since the properties are rebuilt from bound positions only after the field and
        /// reference changes have shifted the text.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement active, ConvertPropertyMode mode) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (active == null) {
                Log.SendErrorWithStackTrace("Active LanguageElement is null.");
                return;
            }
            Property property = PropertyHelper.GetActiveProperty(active);
            LanguageElementCollection properties = GetAllConvertibleProperties(property, mode);
            if (properties == null || properties.Count == 0) {
                Log.SendErrorWithStackTrace("There are no properties to convert.");
                return;
            }
            // Lock sender TextView painting (group changes)
            DevExpress.ZenmeRix.TextBuffers.ICompoundAction refreshAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpCreateProperty.DisplayName, true );
            // The finally block closes the compound action even when a step throws, so the
            // grouping opened above never stays open.
            try {
                // A fresh collection is needed because both setup steps add to it and
                // ReplaceFieldReferences applies everything it holds.
                _ChangeCollection = new FileChangeCollection();
                SetupPropertiesReplacement( document, properties );
                SetupReferencesReplacement( properties );
                ReplaceFieldReferences();
                CreateAutoImplementedProperty( document, properties );
            } finally {
                refreshAction.Close();
            }
        }
        private void rpCreateProperty_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {            
            // Clears changes left from a previous run before the single-property availability
            // check.
            _ChangeCollection = null;
            ea.Availability = GetAvailability(ea, ConvertPropertyMode.Single);
        }
        private void rpCreateProperty_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ApplyRefactoring(ea.TextDocument, ea.Element, ConvertPropertyMode.Single);
        }
        private void crCreateProperty_PrepareForStart(object sender, out IDocChangeElementCollection docChanges) {
            docChanges = null;
        }
        private void crCreateProperty_Stopped(object sender, System.EventArgs e) {
            _ChangeCollection = null;
        }
        private void rpCreatePropertyCA_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea, ConvertPropertyMode.Multiple);
        }
        private void rpCreatePropertyCA_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ApplyRefactoring(ea.TextDocument, ea.Element, ConvertPropertyMode.Multiple);
        }
        /// <summary>
        /// A reference gets a preview only when its start is on screen, it lies outside the
        /// property, and it is in the same file as the view.
        /// </summary>
        private bool CanShowReferencePreview ( TextView textView, Property prop, LanguageElement reference )
        {
            if ( textView == null || prop == null || reference == null )
                return false;
            return textView.LineOffsetIsVisible( reference.Range.Start ) && IsValidReference( reference, prop ) && textView.FileNode != null && reference.FileNode != null && textView.FileNode.Name == reference.FileNode.Name;
        }
        /// <summary>
        /// Shows the generated auto-property over each visible property and the replacement name
        /// over each visible reference; properties whose field cannot be resolved get no preview.
        /// </summary>
        private void CreatePreviewWindows(PrepareContentPreviewEventArgs ea, LanguageElementCollection properties) {
            TextView textView = ea.TextView;
            if (textView == null || properties == null)
                return;

            foreach (Property property in properties) {
                Variable field = GetFieldVariable(property);
                if (field != null) {
                    if ( IsVisible( textView, property.Range ) )
                    {
                        string code = GetAutoImplementedPropertyCode(property, field);
                        ea.AddCodePreview( property.Range.Top, code );
                    }
                    LanguageElementCollection references = FindVariableReferences(field);
                    if (references != null && references.Count != 0) {
                        foreach ( LanguageElement reference in references ) {
                            if ( CanShowReferencePreview( textView, property, reference ) )
                                ea.AddCodePreview( reference.NameRange.Top, GetReferenceReplacementCodeInScope( reference, property.Name ) );
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects the ranges to strike through: the property, its field only when it sits in the
        /// same file and is visible, and the names of visible references.
        /// </summary>
        private SourceRangeCollection SetupPreviewRanges(TextView textView, LanguageElementCollection properties)
        {
            SourceRangeCollection ranges = new SourceRangeCollection();
            if (textView == null || properties == null)
                return ranges;
            foreach (Property property in properties) {
                if ( property != null )
                {
                    Variable field = GetFieldVariable( property );
                    if ( field != null )
                    {
                        if ( IsVisible( textView, property.Range ) )
                            ranges.Add( property.Range );

                        // The file-path test keeps a field from another file of a partial type
                        // from being struck through in this view.
                        if ( property.FileNode != null && field.FileNode != null && string.Compare( property.FileNode.FilePath, field.FileNode.FilePath ) == 0 && IsVisible( textView, field.Range ) )
                            ranges.Add( field.Range );

                        LanguageElementCollection references = FindVariableReferences( field );

                        if ( references != null && references.Count != 0 )
                        {
                            foreach ( LanguageElement reference in references )
                            {
                                if ( CanShowReferencePreview( textView, property, reference ) )
                                    ranges.Add( reference.NameRange );
                            }
                        }
                    }
                }
            }
            return ranges;
        }
        /// <summary>
        /// A range counts as visible when either its start line or its end line is on screen; an
        /// empty range never counts.
        /// </summary>
        private bool IsVisible(TextView textView, SourceRange range) {
            if ( textView == null || range.IsEmpty )
                return false;
            // Checking both ends lets a range that is partly scrolled off still be marked.
            return textView.LineOffsetIsVisible(range.Start) || textView.LineOffsetIsVisible(range.End);
        }
        /// <summary>
        /// Builds the preview from the same property list that the apply step would convert, so the
        /// preview matches the result.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea, ConvertPropertyMode mode) {
            Property property = PropertyHelper.GetActiveProperty(ea.Element);
            LanguageElementCollection properties = GetAllConvertibleProperties(property, mode);
            if (properties == null || properties.Count == 0)
                return;

            // Strikethroughs are added after the code previews, over the ranges gathered here.
            SourceRangeCollection ranges = SetupPreviewRanges(ea.TextView, properties);
            CreatePreviewWindows(ea, properties);
            foreach (SourceRange range in ranges)
                ea.AddStrikethrough(range);

        }
        private void rpCreateProperty_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, ConvertPropertyMode.Single);
        }
        private void rpCreatePropertyCA_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, ConvertPropertyMode.Multiple);
        }
    }

}
