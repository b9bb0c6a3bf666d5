namespace Refactor_Declarations {
	using System;
	using System.ComponentModel;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.ZenmeRix.TextBuffers;
	using DevExpress.ZenmeRix.Constants;
	using DevExpress.Refactor.Core;
	using DevExpress.CodeRush.Common;
	using DevExpress.ZenmeRix.Parser;
	using System.Drawing;

	/// <summary>
	/// Both providers run on this one instance, so the fields below hold the state of whichever
	/// provider is applying; _IsReadOnly tells them apart.
	/// </summary>
	public class EncapsulateFieldPlugIn : StandardPlugIn  {
		// ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		#region Constants

		/// <summary>
		/// Name of the method that the generated setter calls instead of assigning the field
		/// directly, used when the containing type is persistent according to CodeRush.XPO.
		/// </summary>
		private const string STR_SetPropertyValue   = "SetPropertyValue";
		/// <summary>
		/// Serves as both the setter parameter name and the value passed on in the setter body, so
		/// both uses must keep the same text.
		/// </summary>
		private const string STR_Value              = "value";

		#endregion

		#region Fields

		// Refactor Component
		private System.ComponentModel.IContainer components;
		private DevExpress.CodeRush.PlugInCore.ActionHint actEncapsulateField;
		private TargetPicker tpEncapsulateField;
		private DevExpress.CodeRush.Core.ShortcutsHint keyHntEncapsulateField;
		private DevExpress.Refactor.Core.RefactoringProvider rpEncapsulateField;
		private DevExpress.CodeRush.Core.BigFeedback fdBkEncapsulateFieldCancelled;
		private DevExpress.Refactor.Core.InteractiveChangeRepresentor crEncapsulateField;

		/// <summary>
		/// Starts as the element's name and may then be replaced by DeclarationsHelper.FieldName
		/// after the declaration is converted, with a trailing "()" trimmed for array fields;
		/// getter and setter bodies use this value.
		/// </summary>
		private string                          _FieldName;
		/// <summary>
		/// Name of the generated property; references are rewritten to it, FindProperty looks it
		/// up, and IsReferenceInProperty uses it to skip references inside the new property.
		/// </summary>
		private string                          _PropertyName;
		/// <summary>
		/// End of the last variable in the field's declaration list; FindField looks here after a
		/// reparse, and Below placement passes it to DeclarationsHelper.
		/// </summary>
		private SourcePoint                     _FieldEndPoint;
		private TextDocument                    _Document;
		private Property                        _Property;
		/// <summary>
		/// Field being encapsulated; replaced by the reparsed field after conversion and after
		/// insertion, and cleared when execution ends or the picker is cancelled.
		/// </summary>
		private Variable						_ActiveVariable;
		/// <summary>
		/// Loaded lazily by the Options property; setting it to null makes the next access read the
		/// stored options again.
		/// </summary>
		private EncapsulateFieldOptions         _Options;
		/// <summary>
		/// Location chosen in the target picker; null means no pick yet, which tells
		/// ActivateRefactoring and ExecuteRefactoring whether this is the first pass or the pass
		/// after a pick.
		/// </summary>
		private TargetPickerLocation			_PickerLocation;
		/// <summary>
		/// Built before the declaration is rewritten so references are found against the original
		/// field; used by ReplaceReferences and cleared when the interactive representor stops.
		/// </summary>
		private CodeReplacer                    _CodeReplacer;
		private RefactoringProvider rpEncapsulateFieldRO;
		/// <summary>
		/// Generated text of the doc comment and attribute sections copied to the property;
		/// GenerateProperty puts it in front of the property code, and ApplyRefactoring clears it
		/// after each run.
		/// </summary>
		private string              _SupportElements;
		/// <summary>
		/// True when the read-only provider applies; it suppresses the setter, keeps read-only runs
		/// on rpEncapsulateFieldRO, and turns on extra reference filters.
		/// </summary>
		private bool								_IsReadOnly;
		/// <summary>
		/// Set at the start of each application; when true the setter body calls SetPropertyValue
		/// instead of assigning.
		/// </summary>
		private bool								_IsXPOPersistent;

		#endregion
		#region Constructors
		/// <summary>
		/// LoadUserInterfaceText writes into the components that InitializeComponent creates, so it
		/// has to run second.
		/// </summary>
		public EncapsulateFieldPlugIn() : base() {
			// Required for Win Form Designer support
			InitializeComponent();

			// Load Localized UI Text
			LoadUserInterfaceText();
		}
		#endregion

		#region InitializePicker
		/// <summary>
		/// With a null location, the next ExecuteRefactoring counts as a first pass and, under
		/// Picker placement, starts the picker again.
		/// </summary>
		private void InitializePicker() {
			_PickerLocation = null;
		}
		#endregion
		#region InitializeFields
		/// <summary>
		/// Resets per-run data; _ActiveVariable, _PickerLocation, _IsReadOnly and _SupportElements
		/// are left alone, and nulling _Options forces the options to reload on next use.
		/// </summary>
		private void InitializeFields() {
			_Options            = null;
			_Property           = null;
			_Document           = null;
			_CodeReplacer       = null;
			_IsXPOPersistent    = false;

			_FieldName          = String.Empty;
			_PropertyName       = String.Empty;
			_FieldEndPoint      = SourcePoint.Empty;
		}
		#endregion

		#region IsValidExpression
		/// <summary>
		/// Rejects only a field whose initializer is an object creation with an object initializer,
		/// such as "Foo f = new Foo { X = 1 };". Uninitialized fields and every other initializer
		/// pass.
		/// </summary>
		private bool IsValidExpression(Variable variable) {
			InitializedVariable initializedVariable = variable as InitializedVariable;
			if (initializedVariable == null) return true;

			Expression expression = initializedVariable.Expression;
			if (expression == null) return true;

			if(expression is ObjectCreationExpression && ((ObjectCreationExpression)expression).ObjectInitializer != null) {
				return false;
			}

			return true;
		}
		#endregion
		#region IsValidSelection
		/// <summary>
		/// When there is a selection, it must match the field's name range exactly. Without one,
		/// the caret must lie in the name, in the type, or in the declaration's start-word range.
		/// </summary>
		private bool IsValidSelection(RefactoringContext context, Variable variable) {
			if (context == null || variable == null) return false;
			if (context.Selection.Exists) return variable.NameRange == context.Selection.LogicalRange;

			SourcePoint caret = context.Caret.SourcePoint;
			if (variable.NameRange.Contains(caret)) return true;
			if (variable.TypeRange.Contains(caret)) return true;
			if (CodeRush.Source.GetStartWordRange(variable).Contains(caret)) return true;
			return false;
		}

		/// <summary>
		/// Compares the raw source text of the returned expression with the field name,
		/// case-sensitively, so "return _x;" matches field "_x" but "return this._x;" does not.
		/// </summary>
		private bool IsValidReturnExpression(TextDocument document, Return returnStatement, Variable variable) {
			if (document == null || returnStatement == null || variable == null) return false;
			Expression returnExpression = returnStatement.Expression;
			if (returnExpression == null) return false;
			if (String.Compare(document.GetText(returnExpression.Range),variable.Name) == 0) {
				return true;
			}
			return false;
		}

		#endregion
		#region IsXPOPersistentType
		/// <summary>
		/// Falls back to the editor's active type when the element has no parent type declaration;
		/// with neither, the type is treated as not persistent.
		/// </summary>
		private bool IsXPOPersistentType(LanguageElement element) {
			TypeDeclaration typeDeclaration = null;
			if (element != null) {
				typeDeclaration = element.GetParentTypeDeclaration() as TypeDeclaration;
			}
			if (typeDeclaration == null) {
				typeDeclaration = CodeRush.Source.ActiveType as TypeDeclaration;
			}
			if (typeDeclaration == null) {
				return false;
			}
			return CodeRush.XPO.IsPersistent(typeDeclaration);
		}
		#endregion

		#region IsValidProperty
		/// <summary>
		/// Looks only at the getter's direct child nodes, so a matching return nested inside an if
		/// or other block is not found.
		/// </summary>
		private bool IsValidProperty(TextDocument document, Property property, Variable variable) {
			if (document == null || property == null || variable == null) return false;
			if (property.Getter == null) return false;
			NodeList getterNodes = property.Getter.Nodes;

			for (int i = 0; i < getterNodes.Count; i++) {
				Return returnStatement = getterNodes[i] as Return;
				if (IsValidReturnExpression(document, returnStatement, variable)) {
					return true;
				}
			}
			return false;
		}
		#endregion
		#region IsAlreadyHasProperty
		/// <summary>
		/// Scans only the properties that are direct children of the field's containing type; if
		/// any getter already returns the field, the refactoring is not offered.
		/// </summary>
		private bool IsAlreadyHasProperty(TextDocument document, Variable variable) {
			if (document == null || variable == null) return false;
			LanguageElement activeType = variable.GetParentClassInterfaceStructOrModule();
			if (activeType == null) return false;
			for (int i = 0; i < activeType.NodeCount; i++) {
				Property property = activeType.Nodes[i] as Property;

				if (property != null && IsValidProperty(document, property, variable)) {
					return true;
				}
			}
			return false;
		}
		#endregion
		#region IsConstVariable
		/// <summary>
		/// Catches both a Const node and an initialized variable flagged IsConst, since either form
		/// may appear for a constant field.
		/// </summary>
		private bool IsConstVariable(Variable variable) {
			if (variable == null) {
				return false;
			}
			if (variable is Const) {
				return true;
			}
			if (variable is InitializedVariable && ((InitializedVariable)variable).IsConst) {
				return true;
			}
			return false;
		}
		#endregion
		#region HasFieldSpecificAttribute
		/// <summary>
		/// Finds the AttributeUsage attribute, among those with arguments, on the attribute's
		/// declaration. Returns true when its first argument names neither the Property target nor
		/// All, so the attribute is not copied to the property. For example, AttributeTargets.Field
		/// alone gives true and AttributeTargets.Field | AttributeTargets.Property gives false.
		/// Without such a usage it returns false and the attribute is kept.
		/// </summary>
		private bool HasFieldSpecificAttribute(ITypeElement attributeType) {
			if (attributeType == null) {
				return false;
			}
			foreach(IAttributeElement attributeElement in attributeType.Attributes) {
				if (attributeElement == null || attributeElement.Arguments == null || attributeElement.Arguments.Count == 0) {
					continue;
				}
				ITypeElement typeElement = attributeElement.GetDeclaration(false) as ITypeElement;
				if (typeElement == null || typeElement.FullName != "System.AttributeUsageAttribute") {
					continue;
				}
				// Only the first argument of the first qualifying AttributeUsage is examined;
				// later attributes are not looked at.
				return ! HasPropertyAttributeTarget(attributeElement.Arguments[0]);
			}
			return false;
		}
		#endregion
		#region HasPropertyAttributeTarget
		/// <summary>
		/// Searches the expression tree by simple name, so a reference named Property or All
		/// anywhere in it counts, such as the right operand of an OR of target flags.
		/// </summary>
		private bool HasPropertyAttributeTarget(IExpression arg) {
			if (arg == null) {
				return false;
			}
			IElementReferenceExpression elementReferenceExpression = arg as IElementReferenceExpression;
			if (elementReferenceExpression != null) {
				string name = elementReferenceExpression.Name;
				if (name == "Property" || name == "All") {
					return true;
				}
			}
			// Children that are not expressions become null through the cast and return false at
			// the top.
			foreach(IElement child in arg.Children) {
				if (HasPropertyAttributeTarget(child as IExpression)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Collection form: true as soon as any argument mentions a property target.
		/// </summary>
		private bool HasPropertyAttributeTarget(IExpressionCollection args) {
			if (args == null) {
				return false;
			}
			foreach(IExpression argument in args) {
				if (HasPropertyAttributeTarget(argument)) {
					return true;
				}
			}
			return false;
		}
		#endregion
		#region GetAvailability
		/// <summary>
		/// isReadOnly distinguishes the two providers. A read-only field can only be offered by the
		/// read-only provider, while a writable field passes this test for both.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, bool isReadOnly) {
			if (ea.ActiveLanguage == "JavaScript") {
				return RefactoringAvailability.NotAvailable;
			}
			Variable variable = DeclarationsHelper.GetActiveVariable(ea.Element);
			if (variable == null) {
				return RefactoringAvailability.NotAvailable;
			}
			if (variable.IsField == false) {
				return RefactoringAvailability.NotAvailable;
			}
			// A read-only field cannot get a setter, so only the read-only provider may offer it.
			if (variable.IsReadOnly && !isReadOnly) {
				return RefactoringAvailability.NotAvailable;
			}
			// A parentType of null skips this check but still fails the C++ managed-type test
			// below when the language is C++.
			TypeDeclaration parentType = variable.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (parentType != null) {
				if (parentType.IsTypeDef) {
					return RefactoringAvailability.NotAvailable;
				}
			}

			if (variable.IsTypeDef) {
				return RefactoringAvailability.NotAvailable;
			}

			if (variable.IsFixedSizeBuffer) {
				return RefactoringAvailability.NotAvailable;
			}

			// In C++ only managed classes and structs are accepted; a null parent is neither, so
			// it is rejected too.
			if (CodeRush.Language.IsCPlusPlus && (!(parentType is ManagedClass)) && (!(parentType is ManagedStruct))) {
				return RefactoringAvailability.NotAvailable;
			}

			if (IsConstVariable(variable)) {
				return RefactoringAvailability.NotAvailable;
			}

			if (!IsValidExpression(variable)) {
				return RefactoringAvailability.NotAvailable;
			}

			// The caret or selection check comes after the structural checks, so any field that
			// fails those is rejected whatever the caret position.
			if (!IsValidSelection(new RefactoringContext(ea), variable)) {
				return RefactoringAvailability.NotAvailable;
			}

			// A property whose getter already returns this field makes encapsulating it again
			// unavailable.
			if (IsAlreadyHasProperty(ea.TextDocument, variable)) {
				return RefactoringAvailability.NotAvailable;
			}

			return RefactoringAvailability.Available;
		}
		#endregion

		#region GetPropertyName
		/// <summary>
		/// Builds the suggested name from _FieldName through the "PropertyNameFromField" string
		/// template, so _FieldName must be set before the call. It then makes the name unique
		/// within the field's type, or the active type when there is no active variable.
		/// </summary>
		private string GetPropertyName(Variable variable) {
			string suggestedName = CodeRush.Strings.Get("PropertyNameFromField", _FieldName);
			return NameCollision.GetUniqueNameInsideScope(_ActiveVariable != null ? _ActiveVariable.GetParentClassInterfaceStructOrModule() : CodeRush.Source.ActiveType, suggestedName, CodeRush.Language.IsCaseSensitive);
		}
		#endregion
		#region GetPropertyType
		/// <summary>
		/// An implicitly typed variable gets the language's object type, simplified for its file.
		/// Otherwise the declared type reference is used, or one built from the MemberType text
		/// when no reference exists.
		/// </summary>
		private TypeReferenceExpression GetPropertyType(Variable variable) {
			if (variable == null) {
				return null;
			}
			if (variable is ImplicitVariable) {
				TypeReferenceExpression typeReference = CodeRush.Language.GetObjectTypeReferenceExpression();
				return SourceModelUtils.SimplifyTypeReference(variable.FileNode, typeReference);
			}
			TypeReferenceExpression memberType = variable.MemberTypeReference;
			if (memberType == null) {
				memberType = new TypeReferenceExpression(variable.MemberType);
			}
			return memberType;
		}
		#endregion
		#region GetPropertyVisibility
		/// <summary>
		/// With no variable the property is public. Otherwise the field's own visibility is used
		/// when UseSourceVisibility is on, and the code-style property scope when it is off.
		/// </summary>
		private MemberVisibility GetPropertyVisibility(Variable variable) {
			if (variable == null) {
				return MemberVisibility.Public;
			}
			if (Options.UseSourceVisibility) {
				return variable.Visibility;
			}
			return CodeRush.CodeStyle.ScopeProperty;
		}
		#endregion
		#region GetPropertyPointPicker
		/// <summary>
		/// Returns the picked point directly when there is an element below it. When the element
		/// above is a member whose last comment ends past the member's range, the property goes
		/// after that comment so the comment stays with its member. Without a pick the result is
		/// Empty.
		/// </summary>
		private SourcePoint GetPropertyPointPicker() {
			if ((_PickerLocation != null) && (_PickerLocation.SourcePoint != SourcePoint.Empty)) {
				if (_PickerLocation.BottomElement != null) {
					return _PickerLocation.SourcePoint;
				}
				Member member = _PickerLocation.TopElement as Member;
				if ((member != null) && (member.CommentCount > 0)) {
					LanguageElement lastComment = member.Comments[member.CommentCount - 1];
					if (lastComment.Range.End > member.Range.End) {
						return lastComment.Range.End;
					}
				}
				return _PickerLocation.SourcePoint;
			}
			return SourcePoint.Empty;
		}
		#endregion
		#region GetPropertyPoint
		/// <summary>
		/// Under Below placement, _FieldEndPoint is handed to the helper through its static
		/// property just before the position is computed. An unrecognised position gives Empty, and
		/// InsertProperty then inserts nothing.
		/// </summary>
		private SourcePoint GetPropertyPoint(Variable variable) {
			if (variable == null) {
				return SourcePoint.Empty;
			}
			switch (Options.PropertyPosition) {
				case MemberPosition.Above:
					return DeclarationsHelper.GetPositionPointType(variable);
				case MemberPosition.Below:
					DeclarationsHelper.FieldEndPoint = _FieldEndPoint;
					return DeclarationsHelper.GetPositionPointBelow(variable);
				case MemberPosition.Picker:
					return GetPropertyPointPicker();
			}
			return SourcePoint.Empty;
		}
		#endregion

		#region GetPropertyGetter
		/// <summary>
		/// The getter body is "return" plus _FieldName, the field's name as it stands after
		/// conversion.
		/// </summary>
		private Get GetPropertyGetter(ElementBuilder elementBuilder, bool isXPOPersistentType) {
			if (elementBuilder == null) {
				return null;
			}
			Get getter = elementBuilder.BuildGetter();
			string fieldName = _FieldName;
			elementBuilder.AddReturn(getter, fieldName);
			return getter;
		}
		#endregion
		#region GetPropertySetter
		/// <summary>
		/// Returns null for the read-only provider or a read-only field, leaving a getter-only
		/// property. A persistent type gets SetPropertyValue("Name", ref field, value) with the
		/// name string linked to the property name; any other type gets a plain assignment of value
		/// to the field.
		/// </summary>
		private Set GetPropertySetter(ElementBuilder elementBuilder, Variable variable, bool isXPOPersistentType) {
			Set setter         = null;
			Param setterParam  = null;

			if (elementBuilder == null || variable == null) return setter;

			if (_IsReadOnly) {
				return setter;
			}

			if (variable.IsReadOnly == false) {
				setter = elementBuilder.BuildSetter();
				setterParam = new Param(STR_Value);
				setterParam.MemberTypeReference = GetPropertyType(variable);
				setter.AddParameter(setterParam);

				if (isXPOPersistentType) {
					ExpressionCollection args = new ExpressionCollection();
					// The quoted property name is wrapped in a text link so that, after insertion,
					// it follows edits to the linked property name.
					args.Add(new SnippetExpression("\"" + TextCommands.Link(_PropertyName) + "\"")); // String propertyName
					args.Add(new ArgumentDirectionExpression(ArgumentDirection.Ref, new SnippetExpression(_FieldName))); // ref TYPE field
					args.Add(new SnippetExpression(STR_Value)); // TYPE newValue

					elementBuilder.AddMethodCall(setter, STR_SetPropertyValue, args, null);

				} else {
					elementBuilder.AddAssignment(setter, _FieldName, STR_Value);
				}
			}
			
			return setter;
		}
		#endregion
		#region GetPropertyElement
		/// <summary>
		/// Derives _PropertyName from the current _FieldName before the getter and setter are
		/// built, so the setter's link uses the plain name. Caret, link and block-anchor commands
		/// are added to the name only afterwards, for the text-expansion insert to act on.
		/// </summary>
		private Property GetPropertyElement(ElementBuilder elementBuilder, Variable variable) {
			if (elementBuilder == null || variable == null) return null;

			string name = _PropertyName = GetPropertyName(variable);
			Get    getter = GetPropertyGetter(elementBuilder, _IsXPOPersistent);
			Set    setter = GetPropertySetter(elementBuilder, variable, _IsXPOPersistent);
			name = TextCommands.Caret + TextCommands.Link(name) + TextCommands.BlockAnchor;

			Property source = new Property(name);
			source.MemberTypeReference = GetPropertyType(variable);
			source.Visibility = GetPropertyVisibility(variable);
			source.IsStatic = variable.IsStatic;

			// Languages other than C# mark a setter-less property as read-only explicitly.
			if ((setter == null) && (!CodeRush.Language.IsCSharp)) {
				source.IsReadOnly = true;
			}
			if (getter != null) {
				source.AddNode(getter);
			}
			if (setter != null) {
				source.AddNode(setter);
			}

			return source;
		}
		#endregion

		#region FindField
		/// <summary>
		/// First checks the variable at _FieldEndPoint after a reparse, accepting it when
		/// _FieldName starts with its name; an array variable then gets _FieldName set to its plain
		/// name. Otherwise it falls back to an exact name match among the direct child variables of
		/// the active type, and returns null when neither finds one.
		/// </summary>
		private Variable FindField() {
			LanguageElement typeDeclaration = CodeRush.Source.ActiveClassInterfaceStructOrModule;
			if (typeDeclaration == null) return null;

			LanguageElement node = CodeRush.Source.GetNodeAt(_FieldEndPoint);
			if (node != null) {
				Variable theVariable = node.GetParentStatementOrVariable() as Variable;
				if (theVariable != null && _FieldName.StartsWith(theVariable.Name)) {
					if(theVariable.ArrayNameModifiers != null && theVariable.ArrayNameModifiers.Count > 0) {
						_FieldName = theVariable.Name;
					}
					return theVariable;
				}
			}
			for (int i = 0; i < typeDeclaration.NodeCount; i++) {
				Variable variable = typeDeclaration.Nodes[i] as Variable;

				if (variable != null && variable.Name == _FieldName) {
					return variable;
				}
			}
			return null;
		}
		#endregion
		#region FindProperty
		/// <summary>
		/// Exact, case-sensitive name match among the direct child properties of the active type;
		/// null when none matches.
		/// </summary>
		private Property FindProperty() {
			LanguageElement typeDeclaration = CodeRush.Source.ActiveClassInterfaceStructOrModule;
			if (typeDeclaration == null) return null;

			for (int i = 0; i < typeDeclaration.NodeCount; i++) {
				Property property = typeDeclaration.Nodes[i] as Property;

				if (property != null && property.Name == _PropertyName) {
					return property;
				}
			}
			return null;
		}
		#endregion

		#region CorrectProperty
		/// <summary>
		/// For Below placement, and for Picker placement with no element below the pick, the text
		/// gets a leading line break and loses its final line terminator, so it starts on a fresh
		/// line after the insertion point. Empty input stays empty.
		/// </summary>
		private string CorrectProperty(string property) {
			if (property == string.Empty) return string.Empty;

			switch (Options.PropertyPosition) {
				case MemberPosition.Below:
					return Environment.NewLine + CodeRush.StrUtil.RemoveLastLineTerminator(property);

				case MemberPosition.Picker:
					if (_PickerLocation != null && _PickerLocation.BottomElement == null){
						return Environment.NewLine + CodeRush.StrUtil.RemoveLastLineTerminator(property);
					}
					break;
			}
			return property;
		}
		#endregion
		#region GenerateProperty
		/// <summary>
		/// The support text gets a line break when it lacks one, so the attributes and doc comment
		/// sit on their own lines above the generated property.
		/// </summary>
		private string GenerateProperty(Variable variable) {
			if (variable == null) return string.Empty;

			ElementBuilder elementBuilder  = CodeRush.Language.GetActiveElementBuilder();
			Property       property        = GetPropertyElement(elementBuilder, variable);

			if(String.IsNullOrEmpty(_SupportElements) == false && _SupportElements.EndsWith(Environment.NewLine) == false) {
				_SupportElements += Environment.NewLine;
			}

			string propertyCode            = _SupportElements + CodeRush.Language.GenerateElement(property);

			return CorrectProperty(propertyCode);
		}
		#endregion
		#region GetSupportElementsCode
		/// <summary>
		/// Clones the field's doc comment and its attribute sections. From each section it drops
		/// field-only attributes and DataMemberAttribute, omits any section left empty, and returns
		/// the generated text, or an empty string for a null variable.
		/// </summary>
		private string GetSupportElementsCode(Variable variable) {
			if(variable == null) {
				return string.Empty;
			}

			LanguageElement supportElement = null;
			ElementList supportElements    = new ElementList();

			if(variable.DocComment != null) {
				supportElement = variable.DocComment.Clone() as LanguageElement;
				supportElements.AddNode(supportElement);
			}

			for(int i = 0; i < variable.AttributeSectionsCount; i++) {
				AttributeSection variableAttrSection = variable.AttributeSections[i] as AttributeSection;
				if(variableAttrSection == null) {
					continue;
				}

				AttributeSection supportElementAttrSection = variableAttrSection.Clone() as AttributeSection;
				NodeList attributeList = variableAttrSection.AttributeCollection;
				int removedCount = 0;
				for(int j = 0; j < attributeList.Count; j++) {
					DevExpress.CodeRush.StructuralParser.Attribute attribute = attributeList[j] as DevExpress.CodeRush.StructuralParser.Attribute;
					if(attribute == null) {
						continue;
					}

					ITypeElement attributeDecl = attribute.GetDeclaration(false) as ITypeElement;
					if(attributeDecl == null) {
						continue;
					}

					if(HasFieldSpecificAttribute(attributeDecl) || attributeDecl.FullName == "System.Runtime.Serialization.DataMemberAttribute") {
						// The loop indexes the original list but removes from the clone, so j is
						// shifted back by the number already removed. For example, with [A,B,C]
						// where A and C go: j=0 removes clone[0] leaving [B,C], then j=2 removes
						// clone[2-1] leaving [B].
						supportElementAttrSection.AttributeCollection.RemoveAt(j - removedCount);
						removedCount++;
					}
				}

				if(supportElementAttrSection.AttributeCollection.Count > 0) {
					supportElements.AddNode(supportElementAttrSection);
				}
			}

			return CodeRush.Language.GenerateElement(supportElements);
		}
		#endregion

		#region GetStartElement
		/// <summary>
		/// Starts the picker at the first property, in AllProperties order, whose name sorts after
		/// the new property's name, so the default spot keeps alphabetical order. For existing
		/// Alpha and Gamma and a new Beta, it starts at Gamma. When none sorts after, it returns
		/// the type's last node and sets atEndOfType so the caller moves below it. Outside a type
		/// declaration it uses the enclosing statement or variable.
		/// </summary>
		private LanguageElement GetTargetPickerStartElement(LanguageElement active, out bool atEndOfType) {
			atEndOfType = false;
			if (active == null) {
				return null;
			}

			TypeDeclaration typeDeclaration = active.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (typeDeclaration == null) {
				return active.GetParentStatementOrVariable();
			}
			// GetPropertyName reads _FieldName, which ExecuteRefactoring sets before starting the
			// picker.
			string propertyName = GetPropertyName(active as Variable);
			foreach(Property property in typeDeclaration.AllProperties) {
				if (String.Compare(property.Name, propertyName) > 0) { 
					return property;
				}
			}

			int count = typeDeclaration.NodeCount;
			int index = count - 1;
			LanguageElement en = (LanguageElement) typeDeclaration.Nodes[index];
			if (en != null) {
				atEndOfType = true;
				return en;
			}
			return active.GetParentStatementOrVariable();
		}
		#endregion
		#region InsertProperty
		/// <summary>
		/// Inserts at a copy of the point through the text-expansion service so the embedded caret
		/// and link commands take effect. It extends the range one line down before formatting and
		/// scrolls the result into view. An empty point or empty text inserts nothing and returns
		/// Empty.
		/// </summary>
		private SourceRange InsertProperty(SourcePoint point, string property) {
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null || point == SourcePoint.Empty || property == string.Empty) {
				return SourceRange.Empty;
			}
			SourcePoint targetPoint = new SourcePoint(point.Line, point.Offset);

			SourceRange range      = CodeRush.TextExpansions.Insert(document, targetPoint, property, false, false);
			range.End.Line         = range.End.Line + 1;
			document.Format(range, true);
			TextView    activeView = document.ActiveView;
			if (activeView == null) {
				return range;
			}
			activeView.MakeVisible(range);
			return range;
		}
		#endregion

		#region ReplaceReferencesAutomatic
		/// <summary>
		/// Applies every collected change at once; with no replacer there is nothing to apply.
		/// </summary>
		private void ReplaceReferencesAutomatic() {
			if (_CodeReplacer == null) return;

			_CodeReplacer.ExecuteAllChanges();
		}
		#endregion
		#region ReplaceReferencesManual
		/// <summary>
		/// Starts the interactive representor, which fetches the changes through
		/// crEncapsulateField_PrepareForStart.
		/// </summary>
		private void ReplaceReferencesManual() {
			if (_CodeReplacer == null) return;

			crEncapsulateField.Start();
		}
		#endregion
		#region ReplaceReferences
		/// <summary>
		/// None leaves references on the field, Auto rewrites them all, and Review lets the user
		/// step through them.
		/// </summary>
		private void ReplaceReferences() {
			if (Options.ReplaceMethod == ReplaceMethod.None) return;

			if (Options.ReplaceMethod == ReplaceMethod.Auto) {
				ReplaceReferencesAutomatic();
				return;
			}

			if (Options.ReplaceMethod == ReplaceMethod.Review) {
				ReplaceReferencesManual();
				return;
			}
		}
		#endregion

		#region NeedToConvertField
		/// <summary>
		/// True when the configured property scope equals the given visibility.
		/// </summary>
		private bool NeedToConvertField(MemberVisibility visibility) {
			return (CodeRush.CodeStyle.ScopeProperty == visibility);
		}
		/// <summary>
		/// Trims a trailing "()" from the name of an array variable, for example "arr()" becomes
		/// "arr"; other names are left unchanged.
		/// </summary>
		private void RemoveArrayNameModifiers(Variable variable, ref string name) {
			if(variable == null) {
				return;
			}

			if(variable.ArrayNameModifiers != null && variable.ArrayNameModifiers.Count > 0 && name.EndsWith("()")) {
				name = name.Substring(0, name.Length - 2);
			}
		}
		/// <summary>
		/// Visibility starts as Private, becomes the field's own when ChangeFieldVisibility is off,
		/// and is overridden by the code-style field scope when FieldVisibilityAccordingOptions is
		/// on. After the helper rewrites the declaration, the new name and end point are read back.
		/// The file is reparsed and the field located again, because the old node no longer matches
		/// the edited text.
		/// </summary>
		private void ConvertField(Variable variable, bool renameField) {
			MemberVisibility visibility = MemberVisibility.Private;
			if (Options.ChangeFieldVisibility == false) {
				visibility = variable.Visibility;
			}
			if (Options.FieldVisibilityAccordingOptions) {
				visibility = CodeRush.CodeStyle.ScopeField;
			}
			DeclarationsHelper.ConvertFieldDeclaration(variable, visibility, renameField);
			_FieldName          = DeclarationsHelper.FieldName;
			_FieldEndPoint      = DeclarationsHelper.FieldEndPoint;
			RemoveArrayNameModifiers(variable, ref _FieldName);
			// Without this reparse, FindField would search the tree as it stood before the
			// declaration changed.
			CodeRush.Source.ParseIfTextChanged();
			_ActiveVariable     = FindField();

			if(_ActiveVariable != null ) {
				CodeRush.Markers.Drop(_ActiveVariable.Document as TextDocument, _ActiveVariable.NameRange.Start);
			}

		}
		/// <summary>
		/// Decides whether the declaration is rewritten at all. For the read-only provider, a
		/// reference from any other type stops conversion. A non-private field is always converted.
		/// A private field is converted only when UseSourceVisibility is off, the property scope is
		/// private, and ChangeFieldVisibility is on.
		/// </summary>
		private void ConvertField(Variable variable) {
			if (variable == null) return;

			_FieldName          = variable.Name;
			// Taking the end of the last variable in the list means that in "int a, b;" the point
			// lies after b, whichever variable is being encapsulated.
			_FieldEndPoint      = DeclarationsHelper.GetLastVariableFromList(variable).Range.End;


			if(_IsReadOnly) {
				TypeDeclaration parent = variable.GetParentTypeDeclaration() as TypeDeclaration;
				if(parent != null) {
					IElementCollection allReferences = variable.FindAllReferences();
					if(allReferences != null) {
						foreach(IElement reference in allReferences) {
							ITypeElement refParent = reference.ParentType;
							if(refParent != null && refParent.FullName != parent.FullName) {
								return;
							}
						}
					}
				}
			}

			if (variable.Visibility != MemberVisibility.Private) {
				ConvertField(variable, false);
				return;
			}
			if (Options.UseSourceVisibility) {
				return;
			}
			if(NeedToConvertField(variable.Visibility) == false) {
				return;
			}

			if(Options.ChangeFieldVisibility == false) {
				return;
			}
			ConvertField(variable, false);
		}
		/// <summary>
		/// Drops a navigation marker at the field's name so the user can jump back after the edit.
		/// </summary>
		private void DropMarker(Variable variable) {
			if(variable == null) {
				return;
			}

			CodeRush.Markers.Drop(variable.Document as TextDocument, variable.NameRange.Start);
		}
		#endregion
		#region EncapsulateField
		/// <summary>
		/// The order matters. Support text and the clone are taken from the unconverted field, so
		/// the property keeps the original type, attributes and visibility. The property name and
		/// reference replacer are computed before ConvertField changes the declaration. The
		/// insertion point comes from _ActiveVariable, which is the reparsed field when conversion
		/// happened.
		/// </summary>
		private void EncapsulateField(Variable variable) {
			if (variable == null) return;

			DropMarker(variable);

			_SupportElements            = GetSupportElementsCode(variable);
			Variable clonedVariable     = (Variable) variable.Clone();

		   _PropertyName               = GetPropertyName(variable);
			_CodeReplacer               = GetCodeReplacer();
			ConvertField(variable);

			string property             = GenerateProperty(clonedVariable);
			// In C++ the helper below may add visibility sections around the text and move
			// propertyPoint to fit.
			SourcePoint propertyPoint   = GetPropertyPoint(_ActiveVariable);
			if (CodeRush.Language.IsCPlusPlus)
				property = Refactor_EncapsulateMember.EncapsulateMemberPlugIn.AddVisibilitySections(_ActiveVariable.GetParentClassInterfaceStructOrModule(), ref propertyPoint, GetPropertyVisibility(clonedVariable), property);
			InsertProperty(propertyPoint, property);
		}
		#endregion
		#region ApplyRefactoring
		/// <summary>
		/// Groups the property insertion and field conversion into one compound action, so they
		/// undo as a single step. Afterwards the support text is cleared and the action is closed
		/// even on failure. References are replaced only after that, outside the compound action.
		/// </summary>
		private void ApplyRefactoring(Variable variable) {
			if (variable == null) return;

			// Read here on each application, before GenerateProperty uses it to choose the setter
			// body.
			_IsXPOPersistent = IsXPOPersistentType(variable);

			_FieldEndPoint = DeclarationsHelper.GetLastVariableFromList(variable).Range.End;

			ICompoundAction compoundAction = CodeRush.Documents.ActiveTextDocument.NewCompoundAction(rpEncapsulateField.DisplayName, true);
			try {

				EncapsulateField(variable);

				CodeRush.Source.ParseIfTextChanged();
				// Both lookups need the reparse just above, because the inserted property and the
				// converted field exist only in the new tree.
				_Property            = FindProperty();
				_ActiveVariable      = FindField();

			}
			finally {
				_SupportElements = String.Empty;
				compoundAction.Close();
			}

			ReplaceReferences();
		}
		#endregion

		#region StartTargetPicker
		/// <summary>
		/// Clears any old location and starts the modal picker at the computed element; when that
		/// element is the type's last node, it moves down once so the default spot is after it.
		/// </summary>
		private void StartTargetPicker(LanguageElement active) {
			if (active == null) return;

			_PickerLocation = null;
			TextView view = CodeRush.TextViews.Active;

			bool atEndOfType;
			LanguageElement startElement = GetTargetPickerStartElement(active, out atEndOfType);

			tpEncapsulateField.Start(view, startElement);
			if(atEndOfType) {
				tpEncapsulateField.MoveDown();
			}
		}
		#endregion
		#region ActivateRefactoring
		/// <summary>
		/// Skipped after a pick, because the first pass already activated the provider and left it
		/// active while the picker ran.
		/// </summary>
		private void ActivateRefactoring() {
			if (_PickerLocation != null) {
				return;
			}
			if (_IsReadOnly) {
				rpEncapsulateFieldRO.Activate();
				return;
			}
			rpEncapsulateField.Activate();
		}
		#endregion
		#region DeactivateRefactoring
		/// <summary>
		/// Deactivates whichever provider _IsReadOnly says is running.
		/// </summary>
		private void DeactivateRefactoring() {
			if (_IsReadOnly) {
				rpEncapsulateFieldRO.Deactivate();
				return;
			}
			rpEncapsulateField.Deactivate();
		}
		#endregion
		#region ExecuteRefactoring
		/// <summary>
		/// Under Picker placement this runs twice. The first call starts the picker and returns
		/// with the provider still active. The second call comes from TargetSelected with
		/// _PickerLocation set and applies the change. Only the applying pass reaches the finally
		/// block, which clears _ActiveVariable and deactivates the provider.
		/// </summary>
		private void ExecuteRefactoring(LanguageElement active) {
			if (active == null) return;

			// Set before the picker starts, because GetTargetPickerStartElement derives the
			// property name from it.
			_FieldName          = active.Name;
			_ActiveVariable     = DeclarationsHelper.GetActiveVariable(active);

			ActivateRefactoring();

			if (Options.PropertyPosition == MemberPosition.Picker) {
				if ((_PickerLocation == null) || (_PickerLocation.SourcePoint == SourcePoint.Empty)) {
					// Returning here skips the finally block, so the provider stays active until
					// the user accepts or cancels the picker.
					StartTargetPicker(active);
					return;
				}
			}
			try {
				ApplyRefactoring(_ActiveVariable);
			}
			finally {
				_ActiveVariable = null;
				DeactivateRefactoring();
			}
		}
		#endregion

		#region ApplyRefactoring
		/// <summary>
		/// Shared entry for both providers; clearing the picker first makes every apply begin as a
		/// first pass.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, LanguageElement element, bool readOnly) {
			InitializePicker();

			_Document           = document;
			_IsReadOnly         = readOnly;

			ExecuteRefactoring(element);
		}
		#endregion

		#region LoadUserInterfaceText
		/// <summary>
		/// Replaces the designer's placeholder strings with localized text. The four action names
		/// passed to ChangeBehaviorDescription must match the ShortcutsHintRow ActionName values
		/// set in InitializeComponent.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpEncapsulateField.Description             = DevExpress.Refactor.Core.UI.EncapsulateField.Description;
			rpEncapsulateField.DisplayName             = DevExpress.Refactor.Core.UI.EncapsulateField.Name;
			rpEncapsulateField.ActionHintText          = DevExpress.Refactor.Core.UI.EncapsulateField.Name;

			rpEncapsulateFieldRO.Description           = DevExpress.Refactor.Core.UI.EncapsulateFieldReadOnly.Description;
			rpEncapsulateFieldRO.DisplayName           = DevExpress.Refactor.Core.UI.EncapsulateFieldReadOnly.Name;
			rpEncapsulateFieldRO.ActionHintText        = DevExpress.Refactor.Core.UI.EncapsulateFieldReadOnly.Name;

			actEncapsulateField.Feature                = DevExpress.Refactor.Core.SharedText.Refactoring;
			actEncapsulateField.Text                   = DevExpress.Refactor.Core.UI.EncapsulateField.Name;

			keyHntEncapsulateField.ChangeBehaviorDescription("Refactor Target Move Up", DevExpress.Refactor.Core.SharedText.MoveTargetPickerUp);
			keyHntEncapsulateField.ChangeBehaviorDescription("Refactor Target Move Down", DevExpress.Refactor.Core.SharedText.MoveTargetPickerDown);
			keyHntEncapsulateField.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.EncapsulateField.DeclareAtTarget);
			keyHntEncapsulateField.ChangeBehaviorDescription("Refactor Cancel", DevExpress.Refactor.Core.SharedText.CancelThisRefactoring);
			keyHntEncapsulateField.Key                 = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
			keyHntEncapsulateField.Behavior            = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
			keyHntEncapsulateField.UndefinedText       = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
			keyHntEncapsulateField.OrText              = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;

			keyHntEncapsulateField.Title               = DevExpress.Refactor.Core.UI.EncapsulateField.TargetingTitle;
		}
		#endregion

		/// <summary>
		/// Loads the options on first access, or after InitializeFields has nulled them.
		/// </summary>
		public EncapsulateFieldOptions Options {
			get {
				if (_Options == null) {
					LoadOptions();
				}
				return _Options;
			}
		}

		#region LoadOptions
		/// <summary>
		/// Reads the stored options through the options page type.
		/// </summary>
		private void LoadOptions() {
			_Options = OptEncapsulateField.LoadOptions();
		}
		#endregion

	#region Component Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncapsulateFieldPlugIn));
			this.actEncapsulateField = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.tpEncapsulateField = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
			this.keyHntEncapsulateField = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
			this.fdBkEncapsulateFieldCancelled = new DevExpress.CodeRush.Core.BigFeedback(this.components);
			this.rpEncapsulateField = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.crEncapsulateField = new DevExpress.Refactor.Core.InteractiveChangeRepresentor();
			this.rpEncapsulateFieldRO = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actEncapsulateField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpEncapsulateField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.crEncapsulateField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateFieldRO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actEncapsulateField
			// 
			this.actEncapsulateField.Color = System.Drawing.Color.Red;
			this.actEncapsulateField.Feature = null;
			this.actEncapsulateField.OptionsPath = null;
			this.actEncapsulateField.ResetDisplayCountOnStartup = false;
			this.actEncapsulateField.Text = "$Encapsulate Field";
			// 
			// tpEncapsulateField
			// 
			this.tpEncapsulateField.BigHint = null;
			this.tpEncapsulateField.Code = null;
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = ((byte)(30));
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = ((byte)(200));
			this.tpEncapsulateField.InsertionPoint = insertionPoint1;
			this.tpEncapsulateField.IsModalMode = true;
			this.tpEncapsulateField.ShortcutsHint = this.keyHntEncapsulateField;
			this.tpEncapsulateField.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpEncapsulateField_TargetSelected);
			this.tpEncapsulateField.Canceled += new System.EventHandler(this.tpEncapsulateField_Canceled);
			// 
			// keyHntEncapsulateField
			// 
			this.keyHntEncapsulateField.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
			this.keyHntEncapsulateField.Behavior = "Behavior";
			this.keyHntEncapsulateField.FeatureDetail = null;
			this.keyHntEncapsulateField.Key = "Key";
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Blank;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Blank;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Primary;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "$<b>Place the Property</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Enter;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Escape;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Secondary;
			this.keyHntEncapsulateField.Shortcuts.Add(shortcutsHintRow1);
			this.keyHntEncapsulateField.Shortcuts.Add(shortcutsHintRow2);
			this.keyHntEncapsulateField.Shortcuts.Add(shortcutsHintRow3);
			this.keyHntEncapsulateField.Shortcuts.Add(shortcutsHintRow4);
			this.keyHntEncapsulateField.Title = "$Encapsulate Field -- Targeting";
			this.keyHntEncapsulateField.UserGuidePage = null;
			// 
			// fdBkEncapsulateFieldCancelled
			// 
			this.fdBkEncapsulateFieldCancelled.Text = "$Encapsulate Field\r\nCancelled";
			// 
			// rpEncapsulateField
			// 
			this.rpEncapsulateField.ActionHintText = "";
			this.rpEncapsulateField.AutoActivate = true;
			this.rpEncapsulateField.AutoUndo = false;
			this.rpEncapsulateField.ApplicationSphere.MemberSignature = true;
			this.rpEncapsulateField.CodeIssueMessage = null;
			this.rpEncapsulateField.Description = "$Encapsulates a field into a read-write property and replaces all occurrences o" +
	"f this field throughout the class with the newly declared property.";
			this.rpEncapsulateField.NeedsSelection = false;
			this.rpEncapsulateField.ParentMenu = null;
			this.rpEncapsulateField.ProviderName = "Encapsulate Field";
			this.rpEncapsulateField.Register = true;
			this.rpEncapsulateField.RequiresSubMenuChoice = false;
			this.rpEncapsulateField.SupportsAsyncMode = false;
			this.rpEncapsulateField.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpEncapsulateField_CheckAvailability);
			this.rpEncapsulateField.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpEncapsulateField_LanguageSupported);
			this.rpEncapsulateField.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpEncapsulateField_SetUp);
			this.rpEncapsulateField.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpEncapsulateField_TearDown);
			this.rpEncapsulateField.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpEncapsulateField_Execute);
			// 
			// crEncapsulateField
			// 
			this.crEncapsulateField.IsPaused = false;
			this.crEncapsulateField.LeaveMarkers = false;
			this.crEncapsulateField.Started += new System.EventHandler(this.crEncapsulateField_Started);
			this.crEncapsulateField.Stopped += new System.EventHandler(this.crEncapsulateField_Stopped);
			this.crEncapsulateField.PrepareForStart += new DevExpress.CodeRush.PlugInCore.ChangeRepresentorPrepareEventHandler(this.crEncapsulateField_PrepareForStart);
			// 
			// rpEncapsulateFieldRO
			// 
			this.rpEncapsulateFieldRO.ActionHintText = "";
			this.rpEncapsulateFieldRO.AutoActivate = true;
			this.rpEncapsulateFieldRO.AutoUndo = false;
			this.rpEncapsulateFieldRO.ApplicationSphere.MemberSignature = true;
			this.rpEncapsulateFieldRO.CodeIssueMessage = null;
			this.rpEncapsulateFieldRO.Description = "$Encapsulates a field into a read-only property and replaces all occurrences of" +
	" this field throughout the class with the newly declared property.";
			this.rpEncapsulateFieldRO.NeedsSelection = false;
			this.rpEncapsulateFieldRO.ParentMenu = null;
			this.rpEncapsulateFieldRO.ProviderName = "Encapsulate Field (read-only)";
			this.rpEncapsulateFieldRO.Register = true;
			this.rpEncapsulateFieldRO.RequiresSubMenuChoice = false;
			this.rpEncapsulateFieldRO.SupportsAsyncMode = false;
			this.rpEncapsulateFieldRO.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpEncapsulateFieldRO_CheckAvailability);
			this.rpEncapsulateFieldRO.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpEncapsulateField_SetUp);
			this.rpEncapsulateFieldRO.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpEncapsulateField_TearDown);
			this.rpEncapsulateFieldRO.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpEncapsulateFieldRO_Apply);
			// 
			// EncapsulateFieldPlugIn
			// 
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.EncapsulateFieldPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.actEncapsulateField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpEncapsulateField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.crEncapsulateField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateFieldRO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		//Handlers...
		#region RefactoringProviders
		#region Refactoring Provider rpEncapsulateField
		private void rpEncapsulateField_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			// The read-write check resets the run state before evaluating, so no data is left over
			// from an earlier run.
			InitializeFields();
			InitializePicker();

			// Passing false means read-only fields are not offered by this provider.
			ea.Availability = GetAvailability(ea, false);
		}
		/// <summary>
		/// Read-write application, so a setter is generated unless the field itself is read-only.
		/// </summary>
		private void rpEncapsulateField_Execute(object sender, ApplyRefactoringEventArgs ea) {
			ApplyRefactoring(ea.TextDocument, ea.Element, false);
		}
		#endregion
		#region Refactoring Provider rpEncapsulateFieldRO
		/// <summary>
		/// Read-only application: no setter is generated, and the extra reference filters apply.
		/// </summary>
		private void rpEncapsulateFieldRO_Apply(object sender, ApplyRefactoringEventArgs ea) {
			ApplyRefactoring(ea.TextDocument, ea.Element, true);
		}

		/// <summary>
		/// Unlike the read-write check, this one does not reset fields or the picker first.
		/// </summary>
		private void rpEncapsulateFieldRO_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			ea.Availability = GetAvailability(ea, true);
		}
		#endregion
		#region rpEncapsulateField_SetUp
		/// <summary>
		/// Both providers share this set-up handler.
		/// </summary>
		private void rpEncapsulateField_SetUp(object sender, SetUpRefactoringEventArgs ea) {
			InitializeFields();
		}
		#endregion
		#region rpEncapsulateField_TearDown
		/// <summary>
		/// Both providers share this tear-down handler, which also clears any picked location.
		/// </summary>
		private void rpEncapsulateField_TearDown(object sender, TearDownRefactoringEventArgs ea) {
			InitializeFields();
			InitializePicker();
		}
		#endregion
		#endregion

		#region Handlers to TargetPickers
		#region tpEncapsulateField_Canceled
		/// <summary>
		/// Ends a picker session started by the first pass, deactivating the provider that was left
		/// active.
		/// </summary>
		private void tpEncapsulateField_Canceled(object sender, EventArgs e) {
			_ActiveVariable     = null;
			InitializePicker();
			DeactivateRefactoring();
		}
		#endregion
		#region tpEncapsulateField_TargetSelected
		/// <summary>
		/// Stores the pick and runs the second pass; ExecuteRefactoring reads the name of
		/// _ActiveVariable and resolves the variable again from it.
		/// </summary>
		private void tpEncapsulateField_TargetSelected(object sender, TargetSelectedEventArgs ea) {
			_PickerLocation  = ea.Location;
			ExecuteRefactoring(_ActiveVariable);
		}
		#endregion
		#endregion
		#region EncapsulateFieldPlugIn_OptionsChanged
		/// <summary>
		/// Reloads only when this plugin's own options page changed.
		/// </summary>
		private void EncapsulateFieldPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			if(ea.OptionsPages.Contains(typeof(OptEncapsulateField))) {
				LoadOptions();
			}
		}
		#endregion

		#region IsReferenceInHandlesMethod
		/// <summary>
		/// Checks whether the reference's text appears as a substring in any entry of the enclosing
		/// method's Handles list, so "btn" also matches an entry containing "btnOk".
		/// </summary>
		private bool IsReferenceInHandlesMethod(LanguageElement reference) {
			if(reference == null) {
				return false;
			}
			Method parentMethod = reference.GetParentMethod();
			if(parentMethod != null) {
				System.Collections.Specialized.StringCollection handles = parentMethod.Handles;
				for(int i = 0; i < handles.Count; i++) {
					if(handles[i].IndexOf(reference.ToString()) != -1) {
						return true;
					}
				}
			}
			return false;
		}
		#endregion
		#region IsReferenceInArgumentDirection
		/// <summary>
		/// References passed as ref or out arguments keep using the field, since such arguments
		/// need a variable rather than a property.
		/// </summary>
		private bool IsReferenceInArgumentDirection(LanguageElement reference) {
			if(reference == null) {
				return false;
			}
			LanguageElement parent = reference.Parent;
			if(parent == null) {
				return false;
			}

			if(parent is ArgumentDirectionExpression) {
				ArgumentDirectionExpression argumentDir = (ArgumentDirectionExpression)parent;
				if((argumentDir.Direction == ArgumentDirection.Out) || (argumentDir.Direction == ArgumentDirection.Ref)) {
					return true;
				}
			}
			return false;
		}
		#endregion
		#region IsReferenceHasAssignment
		/// <summary>
		/// Only for the read-only provider: a reference that is the left side of an assignment
		/// keeps using the field, because the property has no setter. Matching compares the text of
		/// the left side with the reference.
		/// </summary>
		private bool IsReferenceHasAssignment(LanguageElement reference) {
			if(reference == null) {
				return false;
			}
			if(_IsReadOnly) {
				Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
				if(assignment == null) {
					return false;
				}
				Expression left = assignment.LeftSide;
				if(left != null && left.ToString() == reference.ToString()) {
					return true;
				}
			}
			return false;
		}
		#endregion
		#region IsReferenceInProperty
		/// <summary>
		/// References inside the generated property keep using the field, so the getter does not
		/// call itself. In C++ this also covers a Set method whose name ends with the property
		/// name.
		/// </summary>
		private bool IsReferenceInProperty(LanguageElement reference) {
			if(reference == null) {
				return false;
			}
			Property parentProperty = reference.GetParent(LanguageElementType.Property) as Property;
			if(parentProperty != null && parentProperty.Name == _PropertyName) {
				return true;
			}

			if(CodeRush.Language.IsCPlusPlus) {
				Method parentMethod = reference.GetParent(LanguageElementType.Method) as Method;
				if(parentMethod != null && parentMethod.MethodType == MethodTypeEnum.Set && parentMethod.Name.EndsWith(_PropertyName)) {
					return true;
				}
			}
			return false;
		}
		#endregion
		#region IsReferenceInitializeConstLikeExpression
		/// <summary>
		/// Applies when the field is read-only or the active variable is unknown: an assignment
		/// whose left side matches the reference stays on the field.
		/// </summary>
		private bool IsReadonlyReferenceInitialization(LanguageElement reference) {
			if(reference == null) {
				return false;
			}
			if(_ActiveVariable != null && _ActiveVariable.IsReadOnly == false) {
				return false;
			}
			Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
			if(assignment == null) {
				return false;
			}
			Expression left = assignment.LeftSide;
			if(left != null && left.ToString() == reference.ToString()) {
				return true;
			}
			return false;
		}
		#endregion
		#region IsReferenceInsideStructConstructor
		/// <summary>
		/// Only references inside a struct constructor that also sit under a this expression are
		/// excluded from replacement.
		/// </summary>
		private bool IsReferenceInsideStructConstructor(LanguageElement reference) {
			if(reference == null) {
				return false;
			}
			Method parentMethod = reference.GetParentMethod();
			if(parentMethod == null) {
				return false;
			}
			if(parentMethod.IsConstructor == false) {
				return false;
			}
			if(!(parentMethod.GetParentClassInterfaceStructOrModule() is Struct)) {
				return false;
			}
			// References under a this expression inside a struct constructor keep using the field.
			if(reference.GetParent(LanguageElementType.ThisReferenceExpression) == null) {
				return false;
			}
			return true;
		}
		#endregion
		#region IsReferenceInUnaryOperator
		/// <summary>
		/// For the read-only provider, the check skips parentheses and keeps the field when the
		/// nearest parent is any unary operator, for example in "++(_count)".
		/// </summary>
		private bool IsReferenceInUnaryOperator(LanguageElement reference) {
			if(_IsReadOnly == false) {
				return false;
			}
			IExpression expression = reference.Parent as IExpression;
			while(expression != null && expression is IParenthesizedExpression) {
				expression = expression.Parent as IExpression;
			}
			return (expression is IUnaryOperatorExpression);
		}
		#endregion
		#region IsValidReference
		/// <summary>
		/// A reference is rewritten only when no filter excludes it; each filter returns early, so
		/// their order does not change the result.
		/// </summary>
		private bool IsValidReference(LanguageElement reference) {
			if(reference == null) {
				return false;
			}
			if(IsReferenceInProperty(reference)) {
				return false;
			}
			if(IsReferenceHasAssignment(reference)) {
				return false;
			}
			if(IsReferenceInUnaryOperator(reference)) {
				return false;
			}
			if(IsReferenceInHandlesMethod(reference)) {
				return false;
			}
			if(IsReferenceInArgumentDirection(reference)) {
				return false;
			}
			if(IsReadonlyReferenceInitialization(reference)) {
				return false;
			}
			if(IsReferenceInsideStructConstructor(reference)) {
				return false;
			}
			return true;

		}
		#endregion
		#region GetReplaceText
		/// <summary>
		/// If the property name clashes inside the enclosing method or property, for example with a
		/// parameter of the same name, the reference is qualified with this. The name comparison
		/// ignores case for case-insensitive languages.
		/// </summary>
		private string GetReplaceText(LanguageElement reference) {
			if(reference == null) {
				return string.Empty;
			}
			Member parentMember = reference.GetParentMethodOrProperty() as Member;

			if(parentMember != null) {
				bool caseSensetivity = CodeRush.Language.IsCaseSensitive;
				if(String.Compare(NameCollision.GetUniqueNameInsideScope(parentMember, _PropertyName, caseSensetivity), _PropertyName, !caseSensetivity) != 0) {
					QualifiedElementReference theReference = new QualifiedElementReference(new ThisReferenceExpression(), _PropertyName, SourceRange.Empty);
					return CodeRush.Language.GenerateExpressionCode(theReference);

				}
			}
			return _PropertyName;
		}
		#endregion
		#region GetTextChange
		/// <summary>
		/// Replaces only the reference's first name range, so a qualifier such as "this." in front
		/// of the field is kept. A null parent, an empty range or an empty text gives no change.
		/// </summary>
		private DevExpress.CodeRush.Core.Replacement.SetTextChange GetTextChange(DevExpress.CodeRush.Core.Replacement.DocChangeElement docChange, LanguageElement reference) {
			if (docChange == null || reference == null || reference.Parent == null) {
				return null;
			}
			SourceRange rangeToBeChanged = (SourceRange)reference.FirstNameRange;
			string      replaceText      = GetReplaceText(reference);
			if (rangeToBeChanged == SourceRange.Empty || replaceText == null || replaceText == string.Empty) {
				return null;
			}
			return new DevExpress.CodeRush.Core.Replacement.SetTextChange(docChange, rangeToBeChanged, replaceText);
		}
		#endregion
		#region GeDocChangeElement
		/// <summary>
		/// Elements without an open document are edited through a source file proxy; the result is
		/// null when the reference yields no text change.
		/// </summary>
		private DevExpress.CodeRush.Core.Replacement.DocChangeElement GetDocChangeElement(LanguageElement element) {
			DevExpress.CodeRush.Core.Replacement.DocChangeElement docChangeElement = null;
			if(element == null) {
				return docChangeElement;
			}
			
			if(element.Document == null) {
				docChangeElement = new DevExpress.CodeRush.Core.Replacement.DocChangeElement(SourceModelUtils.GetSourceFileProxy(element));
			} else {
				docChangeElement = new DevExpress.CodeRush.Core.Replacement.DocChangeElement(element.Document as TextDocument);
			}
			DevExpress.CodeRush.Core.Replacement.SetTextChange   textChange = GetTextChange(docChangeElement, element);
			if(textChange == null) {
				return null;
			}
			docChangeElement.AddChange(textChange);
			return docChangeElement;
		}
		#endregion

		#region GetFieldScope
		/// <summary>
		/// A private field is searched only in its containing type; any other visibility widens the
		/// search to the whole solution.
		/// </summary>
		private LanguageElement GetFieldScope() {
			if (_ActiveVariable == null) {
				return null;
			}
			if(_ActiveVariable.Visibility == MemberVisibility.Private) {
				return _ActiveVariable.GetParentClassInterfaceStructOrModule();
			}
			return _ActiveVariable.Solution as LanguageElement;
		}

		#endregion
		#region GetCodeReplacer
		/// <summary>
		/// Builds one change element per valid reference. Null references and those the filters
		/// exclude are skipped, and null or empty input gives no replacer.
		/// </summary>
		private CodeReplacer GetCodeReplacer(LanguageElementCollection references) {
			if (references == null || references.Count == 0) {
				return null;
			}
			CodeReplacer replacer = new CodeReplacer();
			for(int i = 0; i < references.Count; i++) {
				LanguageElement reference = references[i];
				if(reference == null) {
					continue;
				}
				if(IsValidReference(reference) == false) {
					continue;
				}
				DevExpress.CodeRush.Core.Replacement.DocChangeElement docChangeElement = GetDocChangeElement(reference);
				if(docChangeElement == null) {
					continue;
				}
				replacer.AddChangeElement(docChangeElement);
			}
			return replacer;
		}
		/// <summary>
		/// Returns null when there is no active variable, no scope, or no reference found.
		/// </summary>
		private CodeReplacer GetCodeReplacer() {
			if (_ActiveVariable == null) {
				return null;
			}

			LanguageElement fieldScope = GetFieldScope();
			if (fieldScope == null) {
				return null;
			}

			LanguageElementCollection references = new ReferenceSearcher().FindReferences(fieldScope, _ActiveVariable);

			if (references == null || references.Count == 0) {
				return null;
			}

			return GetCodeReplacer(references);
		}
		#endregion

		#region CorrectChanges
		/// <summary>
		/// Sets the text of every SetTextChange in the valid changes to the bare property name,
		/// which also overwrites any this-qualified text from GetReplaceText.
		/// </summary>
		private DevExpress.CodeRush.Core.Replacement.DocChangeElementCollection CorrectChanges() {
			DevExpress.CodeRush.Core.Replacement.DocChangeElementCollection docchanges = _CodeReplacer.ValidDocChangeElements;

			for (int i = 0; i < docchanges.Count; i++) {
				DevExpress.CodeRush.Core.Replacement.DocChangeElement docchange = docchanges[i];

				if (docchange == null) {
					continue;
				}

				foreach(DevExpress.CodeRush.Core.Replacement.Change change in docchange.Changes) {
					DevExpress.CodeRush.Core.Replacement.SetTextChange setTextChange = change as DevExpress.CodeRush.Core.Replacement.SetTextChange;
					if(setTextChange != null) {
						setTextChange.NewText = _PropertyName;
					}
				}
			}
			return docchanges;
		}
		#endregion

		#region InteractiveChangeRepresentor Handlers
		#region crEncapsulateField_PrepareForStart
		/// <summary>
		/// Hands the replacer's valid changes to the interactive representor; null when nothing was
		/// collected.
		/// </summary>
		private void crEncapsulateField_PrepareForStart(object sender, out DevExpress.CodeRush.Core.Replacement.IDocChangeElementCollection docChanges) {
			if(_CodeReplacer != null) {
				docChanges = _CodeReplacer.ValidDocChangeElements;
				return;
			}
			docChanges = null;
		}
		#endregion
		#region crEncapsulateField_Started
		private void crEncapsulateField_Started(object sender, EventArgs e) {

		}
		#endregion
		#region crEncapsulateField_Stopped
		/// <summary>
		/// Dropping the replacer when the review ends means a later ReplaceReferences call finds
		/// nothing to apply.
		/// </summary>
		private void crEncapsulateField_Stopped(object sender, EventArgs e) {
			_CodeReplacer = null;
		}
		#endregion
		#endregion

		/// <summary>
		/// JavaScript is rejected here as well as in GetAvailability; all other languages depend on
		/// the product manager's support list for this provider.
		/// </summary>
		private void rpEncapsulateField_LanguageSupported(LanguageSupportedEventArgs ea) {
			string language = ea.LanguageID;
			ea.Handled = language != "JavaScript" && ProductManager.IsLanguageSupported(rpEncapsulateField.ProviderName, language);
		}
	}
}
