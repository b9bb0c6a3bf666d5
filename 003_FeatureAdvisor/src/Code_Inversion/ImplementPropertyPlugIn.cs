/*
 * Adds two code providers that rewrite a selected property, either into an auto-implemented
 * property or into a property backed by a new private field. Each provider checks availability
 * through IsAvailable, which runs the property-level filters, then the caret or selection test,
 * then the accessor-body checks in CanImplementProperty. On apply, ApplyCodeProvider builds the
 * replacement text with ImplementProperty before any edit, binds the affected ranges to the
 * document, and redirects outside references of an old backing field to the property. It then
 * deletes the old property and any old field and inserts the new code as a text expansion,
 * removing the bindings afterwards.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Extensions;

namespace Code_Inversion {
    /// <summary>
    /// Plug-in whose two CodeProvider fields are created and wired to the handlers below in
    /// InitializeComponent.
    /// </summary>
    public class ImplementPropertyPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn {
		/// <summary>
		/// Text-expansion commands placed around the generated field code: they remember the
		/// property position, jump to the fields section so the field lands there, and the closing
		/// command returns to the remembered position for the property code.
		/// </summary>
		private const string STR_GotoFieldsCommandBegin = "«StoreInsertionPoint(#PropDec#)»«GoTo(Fields)»";
		private const string STR_GotoFieldsCommandEnd = "«GotoInsertionPoint(#PropDec#)»";

		/// <summary>
		/// Selects the output shape; AutoProperty also relaxes some checks so a single accessor
		/// that only reads or writes a field can be accepted.
		/// </summary>
		enum ImplementMode
		{
			AutoProperty,
			BackingStore
		}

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

		/// <summary>
		/// Decides whether the accessor bodies allow conversion. In AutoProperty mode with one
		/// accessor missing, any field the remaining accessor uses must pass IsValidFieldReference,
		/// and a remaining simple accessor (for example only `get { return _x; }`) is accepted at
		/// once. Every other case falls through to ValidNodes, which only accepts empty bodies, a
		/// single throw, or a bare return.
		/// </summary>
		private bool CanImplementProperty(Property property, ImplementMode mode) {
			if(property == null)
				return false;
				
			Set setter = property.Setter;
			Get getter = property.Getter;

			if(mode == ImplementMode.AutoProperty) {
				if(setter == null || getter == null) {
					IElementReferenceExpression setterRef = GetSetterRef(setter);
					IElementReferenceExpression getterRef = GetGetterRef(getter);
					if(!IsValidFieldReference(property, getterRef, setterRef))
						return false;
					if(setter == null)
						if(HasSimpleAccessor(getter))
							return true;
					if(getter == null)
						if(HasSimpleAccessor(setter))
							return true;
				}
			}

			if(getter != null)
				if(!ValidNodes(getter))
					return false;
			if(setter != null)
				if(!ValidNodes(setter))
					return false;

			return true;
		}

		/// <summary>
		/// Returns the reference in a getter whose body is exactly one return statement returning a
		/// plain element reference, such as `return _x;`; any other shape gives null.
		/// </summary>
		private IElementReferenceExpression GetGetterRef(IMethodElement getter) {
			IElementReferenceExpression elementRef = null;

			if(getter == null)
				return elementRef;
			if(getter.CodeChildren.Count != 1)
				return elementRef;
			IReturnStatement returnStatement = getter.CodeChildren[0] as IReturnStatement;
			if(returnStatement == null)
				return elementRef;
			IElementReferenceExpression returnExpression = returnStatement.Expression as IElementReferenceExpression;
			if(returnExpression == null)
				return elementRef;

			elementRef = returnExpression;
			return elementRef;
		}

		/// <summary>
		/// Returns the assignment target in a setter whose body is exactly one assignment from
		/// `value` (compared in lower case), such as `_x = value;`; any other shape gives null.
		/// </summary>
		private IElementReferenceExpression GetSetterRef(IMethodElement setter) {
			IElementReferenceExpression elementRef = null;
			
			if(setter == null)
				return elementRef;
			if(setter.CodeChildren.Count != 1)
				return elementRef;
			IAssignmentStatement assignmentStatement = setter.CodeChildren[0] as IAssignmentStatement;
			if(assignmentStatement == null)
				return elementRef;
			if(assignmentStatement.Expression == null || assignmentStatement.Expression.Name.ToLower() != "value")
				return elementRef;
			elementRef = assignmentStatement.LeftSide as IElementReferenceExpression;

			return elementRef;
		}

		/// <summary>
		/// Checks whether the field read or written by the accessor can be dropped in favor of the
		/// property. With no reference, or a reference that does not resolve to a field, there is
		/// nothing to migrate and the answer is true. Otherwise the field must not be readonly,
		/// volatile, WithEvents or initialized, its static-ness must match the property, and it
		/// must not be more visible than the property.
		/// </summary>
		private bool IsValidFieldReference(IPropertyElement property, IElementReferenceExpression getterRef, IElementReferenceExpression setterRef) {
			if(property == null)
				return false;

			IElementReferenceExpression reference = getterRef;
			if(reference == null)
				reference = setterRef;
			if(reference == null)
				return true;

			IFieldElement backingStore = reference.GetDeclaration(false) as IFieldElement;
			if(backingStore == null)
				return true;
			if(backingStore.IsReadOnly)
				return false;
			if(backingStore.IsVolatile)
				return false;
			if(backingStore.IsWithEvents)
				return false;
			if(backingStore.IsStatic != property.IsStatic)
				return false;
			if(backingStore.Expression != null)
				return false;
			if(backingStore.Visibility == MemberVisibility.Public && property.Visibility != MemberVisibility.Public)
				return false;
			if(backingStore.Visibility == MemberVisibility.ProtectedInternal && property.Visibility != MemberVisibility.ProtectedInternal)
				return false;
			// A field declared in a designer file is refused.
			if(SourceModelUtils.IsDesignerFile(backingStore.FirstFile))
				return false;

			ITypeElement parentType = backingStore.ParentType;
			// True when the field's own type resolves to a struct; member writes through such a
			// field cannot be redirected to a property.
			bool isStructure = ParserServices.SourceTreeResolver.ResolveElementType(backingStore) as ITypeElement is IStructElement;

			// Every use of the field within the declaring type is inspected: explicit interface
			// properties require all uses to sit inside that same property, and any use passed as
			// out or ref blocks conversion.
			IElementCollection references = backingStore.FindAllReferences(parentType);
			if(references != null) {
				if(property.IsExplicitInterfaceMember) {
					foreach(IElement referenceElement in references) {
						IPropertyElement parentProperty = referenceElement.ParentProperty;
						if(parentProperty == null || parentProperty.Name != property.Name)
							return false;
					}
				}
				foreach(IElement fieldReference in references) {
					IArgumentDirectionExpression directionExpression = fieldReference.Parent as IArgumentDirectionExpression;
					if(directionExpression != null) {
						if(directionExpression.Direction == ArgumentDirection.Out || directionExpression.Direction == ArgumentDirection.Ref)
							return false;
					}
					// For struct-typed fields, walks outward through the qualifying reference
					// chain; if any enclosing reference such as `_point.X` is modified, the
					// conversion is refused.
					if(isStructure && fieldReference is IElementReferenceExpression) {
						IElementReferenceExpression rootQualified = (IElementReferenceExpression)fieldReference;
						while(rootQualified != null) {
							rootQualified = rootQualified.Parent as IElementReferenceExpression;
							if(rootQualified != null) {
								if(rootQualified.IsModified)
									return false;
							}
						}
					}
				}
			}

			// Inside a struct, a reference found within a constructor also blocks conversion.
			if(parentType is IStructElement) {
				IElementCollection constructorReferences = reference.FindAllReferences(parentType);
				if(constructorReferences != null) {
					foreach(IElement constructionReference in constructorReferences) {
						IMethodElement parentMethod = constructionReference.ParentMethod;
						if(parentMethod != null && parentMethod.IsConstructor) {
							return false;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Accepts an accessor with no nodes, or with one node that is a throw or a `return;`
		/// without an expression. Two or more nodes, or a single node of any other kind, are
		/// rejected. A null element is also rejected.
		/// </summary>
		private bool ValidNodes(LanguageElement element) {
			if(element == null)
				return false;
			int nodesCount = element.NodeCount;
			if(nodesCount > 1)
				return false;
			if(nodesCount == 1) {
				LanguageElement langElement = element.Nodes[0] as LanguageElement;
				if(langElement is Throw) {
					return true;
				} else if(langElement is Return) {
					if(((Return)langElement).Expression == null){
						return true;
					}
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// With a selection, it must match the property name range exactly. Without one, the caret
		/// must lie between the property start and the end of its name. BackingStore mode also
		/// accepts a caret inside a getter whose only statement is a bare `return;`.
		/// </summary>
		private bool IsValidSelection(Property property, bool selectionExists, SourceRange selectionRange, SourcePoint caret, ImplementMode mode) {
			if(property == null)
				return false;

			if(selectionExists)
				return (property.NameRange == selectionRange);

			SourceRange range = new SourceRange(property.Range.Start, property.NameRange.End);
			if(range.Contains(caret))
				return true;

			if(mode == ImplementMode.BackingStore) {
				Get getter = property.Getter;
				if(getter == null)
					return false;
				NodeList nodes = getter.Nodes;
				if(nodes == null || nodes.Count != 1)
					return false;
				Return returnStatement = nodes[0] as Return;
				if(returnStatement == null || returnStatement.Expression != null)
					return false;
				return returnStatement.Range.Contains(caret);
			}

			return false;
		}

		/// <summary>
		/// A getter counts as simple when its single node returns an expression that resolves to a
		/// field.
		/// </summary>
		private bool HasSimpleAccessor(Get getter) {
			Return returnStatement = GetAccessorSingleNode(getter) as Return;
			if(returnStatement == null)
				return false;
			ElementReferenceExpression returnExpression = returnStatement.Expression as ElementReferenceExpression;
			if(returnExpression == null)
				return false;

			return returnExpression.GetDeclaration(false) is IFieldElement;
		}

		/// <summary>
		/// A setter counts as simple when its single node is an assignment whose right side is
		/// named `value`; the target is not examined here.
		/// </summary>
		private bool HasSimpleAccessor(Set setter) {
			Assignment assignmentStatement = GetAccessorSingleNode(setter) as Assignment;
			if(assignmentStatement == null || assignmentStatement.Expression == null)
				return false;
			return (assignmentStatement.Expression.Name.ToLower() == "value");
		}

		/// <summary>
		/// Refuses properties that are already auto-implemented, extern, abstract, partial or
		/// declared in an interface. AutoProperty mode also refuses indexers, and refuses override
		/// or explicit-interface properties unless both accessors exist. The cheap selection test
		/// runs before the costlier accessor analysis.
		/// </summary>
		private bool IsAvailable(RefactoringEventArgs ea, ImplementMode mode) {
			Property property = GetActiveProperty(ea.Element);
			if(property == null)
				return false;
			if(property.IsAutoImplemented)
				return false;
			if(property.IsExtern)
				return false;
			if(property.IsAbstract)
				return false;
			if(property.IsPartial)
				return false;
			if(property.GetParentInterface() != null)
				return false;
			if(mode == ImplementMode.AutoProperty) {
				if(property.IsIndexed)
					return false;
				if(property.IsOverride || property.IsExplicitInterfaceMember) {
					if(property.Setter == null || property.Getter == null)
						return false;
				}
			}
			if(!IsValidSelection(property, ea.SelectionExists, ea.SelectionRange, ea.Caret, mode))
				return false;
			return CanImplementProperty(property, mode);
		}

		/// <summary>
		/// Binding lets these ranges shift with later document edits, such as reference
		/// replacements above the property, so they still point at the right text. The field range
		/// covers the whole declaration block to be cut.
		/// </summary>
		private void BindRangesToDocument(TextDocument document, LanguageElement backingStoreField, ref SourceRange propertyRange, ref SourcePoint insertionPoint, ref SourceRange declarationRange) {
			insertionPoint.BindToCode(document);
			propertyRange.BindToCode(document);
			if(backingStoreField != null) {
				declarationRange = backingStoreField.GetFullBlockCutRange();
				declarationRange.BindToCode(document);
			}
		}

		/// <summary>
		/// Reports whether the type declares at least one field; the loop returns on the first
		/// element, so an empty sequence yields false.
		/// </summary>
		private bool CurrentClassHasFields(TypeDeclaration activeType) {
			if(activeType == null)
				return false;
			foreach(IElement variableElement in activeType.AllFields) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts the property itself or any element nested in it, climbing to the enclosing
		/// property; null input gives null.
		/// </summary>
		private Property GetActiveProperty(LanguageElement active) {
			LanguageElement element = active;
			if(element == null)
				return null;
			if(element is Property) {
				return element as Property;
			} else {
				return element.GetParent(LanguageElementType.Property) as Property;
			}
		}

        /// <summary>
        /// Expression returned by a single-statement getter, or null when the getter does not
        /// consist of one return node.
        /// </summary>
        private Expression GetBackingStoreFieldReference(Get getter) {
            Return returnStatement = GetAccessorSingleNode(getter) as Return;
            if(returnStatement != null)
                return returnStatement.Expression;
            return null;
		}

        /// <summary>
        /// Left side of a single-statement setter assignment, or null when the setter does not
        /// consist of one assignment node.
        /// </summary>
        private Expression GetBackingStoreFieldReference(Set setter) {
            Assignment assignmentStatement = GetAccessorSingleNode(setter) as Assignment;
            if(assignmentStatement != null)
                return assignmentStatement.LeftSide;
            return null;
		}

		/// <summary>
		/// Returns the only node of an accessor; null for a missing accessor or any body without
		/// exactly one node.
		/// </summary>
		private LanguageElement GetAccessorSingleNode(Accessor accessor) {
			if(accessor == null)
				return null;
			if(accessor.NodeCount != 1)
				return null;
			return accessor.Nodes[0] as LanguageElement;
		}

		/// <summary>
		/// The getter is preferred when both accessors exist; the setter is only consulted when
		/// there is no getter. The result is the existing field declaration, which later gets
		/// deleted and has its references redirected, or null when none is found.
		/// </summary>
		private LanguageElement GetBackingStoreFieldDeclaration(Property property) {
			if(property == null)
				return null;

			Set setter = property.Setter;
			Get getter = property.Getter;

			Expression backingStoreFieldReference = null;
			if(getter != null) {
				backingStoreFieldReference = GetBackingStoreFieldReference(getter);
			} else if(setter != null) {
				backingStoreFieldReference = GetBackingStoreFieldReference(setter);
			}

			if(backingStoreFieldReference == null)
				return null;

			return backingStoreFieldReference.GetDeclaration(true) as Variable;
		}

		/// <summary>
		/// Formats the property name through the `FormatFieldName` string setting, then makes it
		/// unique inside the containing type so it cannot clash with an existing member.
		/// </summary>
		private string GetFieldName(Property property) {
			string name = string.Empty;
			if(property == null)
				return name;

			name = CodeRush.Strings.Get("FormatFieldName", property.Name);
			return NameCollision.GetUniqueNameInsideScope(property.GetParentTypeDeclaration(), name);
		}

		/// <summary>
		/// The new field keeps the property's type and access specifiers, which carries modifiers
		/// such as static, but is forced private. Property-only flags (override, virtual, default,
		/// read-only, write-only) are cleared.
		/// </summary>
		private Variable GetFieldVariable(Property property, string fieldName) {
			if(property == null)
				return null;

			Variable field = new Variable(property.MemberType, fieldName);
			field.MemberTypeReference = property.MemberTypeReference;
			field.Visibility = MemberVisibility.Private;
			field.AccessSpecifiers = property.AccessSpecifiers.Clone();
			field.IsOverride = false;
			field.IsVirtual = false;
			field.IsDefault = false;
			field.IsReadOnly = false;
			field.IsWriteOnly = false;
			
			return field;
		}

		/// <summary>
		/// Replaces each existing accessor body with a single statement: the getter returns the
		/// field and the setter assigns `value` to it. Missing accessors are not added.
		/// </summary>
		private LanguageElement GetNewProperty(ElementBuilder builder, Property newProperty, string fieldName) {
			if(newProperty == null || string.IsNullOrEmpty(fieldName))
				return null;

			Set setter = newProperty.Setter;
			Get getter = newProperty.Getter;

			if(getter != null) {
				LanguageElement statement = new Return(new SnippetExpression(fieldName));
				getter.Nodes.Clear();
				getter.AddNode(statement);
			}
			if(setter != null) {
				LanguageElement statement = builder.BuildAssignment(fieldName, "value");
				setter.Nodes.Clear();
				setter.AddNode(statement);
			}

			return newProperty;
		}

		/// <summary>
		/// Regenerates the property's XML doc comment as text so it can precede the new property,
		/// appending a line terminator when missing. Without a doc comment, an empty snippet is
		/// returned.
		/// </summary>
		private LanguageElement GetPropertyComment(Property property) {
			if(property == null)
				return null;
			string comment;
			if(property.DocComment != null) {
				XmlDocComment cloneComment = (XmlDocComment)property.DocComment.Clone();
				comment = CodeRush.Language.GenerateXmlCode(cloneComment);
			} else {
				comment = string.Empty;
			}
			if(!string.IsNullOrEmpty(comment) && !CodeRush.StrUtil.EndsWithLineTerminator(comment))
				comment += "\r\n";
			return new SnippetCodeElement(comment);
		}

		/// <summary>
		/// In BackingStore mode the deleted range is widened to start at the doc comment, because
		/// GetPropertyComment re-emits that comment with the new code. In AutoProperty mode the
		/// comment stays outside the range.
		/// </summary>
		private SourceRange GetPropertyRange(Property property, ImplementMode mode) {
			SourceRange range = property.Range.Clone();
			if(mode == ImplementMode.BackingStore) {
				if(property.DocComment != null)
					range.Start = property.DocComment.Range.Start;
			}
			return range;
		}

		/// <summary>
		/// Must run after every bind, including after failed edits, so no stale bindings remain on
		/// the document.
		/// </summary>
		private void RemoveRangeBindings(ref SourceRange propertyRange, ref SourcePoint insertionPoint, ref SourceRange declarationRange) {
			insertionPoint.RemoveAllBindings();
			propertyRange.RemoveAllBindings();
			declarationRange.RemoveAllBindings();
		}

		/// <summary>
		/// Prefixes the caret text command so the expansion leaves the caret on the property name.
		/// </summary>
		private void SetNewPropertyName(Property newProperty) {
			if(newProperty == null)
				return;
			newProperty.Name = DevExpress.ZenmeRix.Constants.TextCommands.Caret + newProperty.Name;
		}

		/// <summary>
		/// Replaces the accessors with an empty get and an empty set. An accessor the source
		/// property lacked becomes private, so a get-only property becomes `{ get; private set; }`.
		/// </summary>
		private void SetNewPropertyAccessors(Property newProperty, Property sourceProperty) {
			if(newProperty == null || sourceProperty == null)
				return;
			newProperty.RemoveAllNodes();

			Get getter = new Get();
			if(sourceProperty.Getter == null)
				getter.Visibility = MemberVisibility.Private;
			Set setter = new Set();
			if(sourceProperty.Setter == null)
				setter.Visibility = MemberVisibility.Private;
			newProperty.AddNode(getter);
			newProperty.AddNode(setter);
		}

		/// <summary>
		/// Builds the replacement text without touching the document. BackingStore output is the
		/// field, the doc comment and the rewritten property. When member sections are enabled and
		/// the type already has fields, the field code is wrapped in the navigation commands and
		/// generated separately so it lands in the fields section. The last line terminator is
		/// removed before returning.
		/// </summary>
		private string ImplementProperty(Property property, ImplementMode mode) {
			string generatedCode = string.Empty;
			if(property == null)
				return generatedCode;

			Property newProperty = property.Clone() as Property;
			ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();

			if(mode == ImplementMode.AutoProperty) {
				newProperty.IsAutoImplemented = true;
				newProperty.IsReadOnly = false;
				newProperty.IsWriteOnly = false;
				SetNewPropertyName(newProperty);
				SetNewPropertyAccessors(newProperty, property);
				builder.AddNode(null, newProperty);
				generatedCode = builder.GenerateCode();
			} else if(mode == ImplementMode.BackingStore) {
				string fieldName = GetFieldName(property);
				SetNewPropertyName(newProperty);

				TypeDeclaration sourceDeclaration = property.GetParentClassInterfaceOrStruct() as TypeDeclaration;
				if(!CodeRush.CodeStyle.UseMemberSections || !CurrentClassHasFields(sourceDeclaration)) {
					builder.AddNode(null, GetFieldVariable(property, fieldName));
					builder.AddNode(null, GetPropertyComment(property));
					builder.AddNode(null, GetNewProperty(builder, newProperty, fieldName));
					generatedCode = builder.GenerateCode();
				} else {
					builder.AddNode(null, GetFieldVariable(property, fieldName));
					string fieldCode = STR_GotoFieldsCommandBegin + builder.GenerateCode() + STR_GotoFieldsCommandEnd;
					builder.ClearTopLevelElements();
					builder.AddNode(null, GetPropertyComment(property));
					builder.AddNode(null, GetNewProperty(builder, newProperty, fieldName));
					string propertyCode = builder.GenerateCode();
					generatedCode = fieldCode + propertyCode;
				}
			}

			return CodeRush.StrUtil.RemoveLastLineTerminator(generatedCode);
		}

		/// <summary>
		/// Deletes the property first, then the old field, then inserts the new code at the bound
		/// insertion point, which has moved along with those deletions.
		/// </summary>
		private void ApplyChanges(TextDocument document, LanguageElement backingStoreField, string newProperty, ref SourceRange propertyRange, ref SourcePoint insertionPoint, ref SourceRange declarationRange) {
			document.DeleteText(propertyRange);
			if(backingStoreField != null) {
				document.DeleteText(declarationRange);
			}
			CodeRush.TextExpansions.Insert(document, insertionPoint, newProperty, false, true);
		}

		/// <summary>
		/// The replacement text and the old field are captured before any edit, because the edits
		/// change the source tree. Bindings are set up before references are replaced so the later
		/// deletions still hit the right text, and they are released in the finally block.
		/// </summary>
		private void ApplyCodeProvider(TextDocument document, Property property, ImplementMode mode) {
			if(document == null || property == null)
				return;

			LanguageElement backingStoreField = GetBackingStoreFieldDeclaration(property);

			string newProperty = ImplementProperty(property, mode);

			SourceRange propertyRange = GetPropertyRange(property, mode);

			SourcePoint insertionPoint = propertyRange.Start.Clone();
			SourceRange declarationRange = SourceRange.Empty;

			try {
				BindRangesToDocument(document, backingStoreField, ref propertyRange, ref insertionPoint, ref declarationRange);
				ReplaceFieldReferences(property, backingStoreField);
				ApplyChanges(document, backingStoreField, newProperty, ref propertyRange, ref insertionPoint, ref declarationRange);
			} finally {
				RemoveRangeBindings(ref propertyRange, ref insertionPoint, ref declarationRange);
			}
		}

		/// <summary>
		/// Searches for field references within the scope chosen by visibility; a null field gives
		/// an empty collection.
		/// </summary>
		private LanguageElementCollection FindVariableReferences(Variable field) {
			if(field == null)
				return LanguageElementCollection.Empty;
			LanguageElement referencesScope = GetFieldReferencesScope(field);
			return new ReferenceSearcher().FindReferences(referencesScope, field as LanguageElement);
		}

		/// <summary>
		/// Private fields are only searched within their type; any other visibility widens the
		/// search to the whole solution.
		/// </summary>
		private LanguageElement GetFieldReferencesScope(Variable variable) {
			if(variable == null)
				return null;
			if(variable.Visibility == MemberVisibility.Private) {
				return variable.GetParentTypeDeclaration();
			} else {
				return variable.Solution as LanguageElement;
			}
		}

		/// <summary>
		/// Replaces only the name range, so a qualifier such as `this.` in `this._x` is kept and
		/// only `_x` changes.
		/// </summary>
		private FileChange GetFileChange(LanguageElement reference, string propertyName) {
			if(reference == null || propertyName == null)
				return null;

			SourceFile fileNode = reference.FileNode;
			if(fileNode == null)
				return null;
			return new FileChange(fileNode.Name, reference.NameRange, propertyName);
		}

		/// <summary>
		/// References inside the property are skipped, because the whole property is deleted and
		/// regenerated.
		/// </summary>
		private bool IsValidReference(LanguageElement reference, Property property) {
			if(reference == null || property == null)
				return false;
			SourceRange propertyRange = property.Range;
			SourceRange referenceRange = reference.Range;
			if(propertyRange.Contains(referenceRange))
				return false;
			return true;
		}

		/// <summary>
		/// Applies the replacements immediately, before the property and field text are deleted.
		/// </summary>
		private void ReplaceFieldReferences(Property property, LanguageElement backingStoreField) {
			if(backingStoreField == null)
				return;
			FileChangeCollection fileChanges = SetupReferencesReplacement(property, backingStoreField as Variable);
			CodeRush.File.ApplyChanges(fileChanges, false);
		}

		/// <summary>
		/// Collects one name replacement per reference to the old field outside the property;
		/// references without a file node are dropped.
		/// </summary>
		private FileChangeCollection SetupReferencesReplacement(Property property, Variable backingStoreField) {
			FileChangeCollection fileChanges = new FileChangeCollection();
			LanguageElementCollection fieldReferences = FindVariableReferences(backingStoreField);
			if(fieldReferences == null || fieldReferences.Count == 0)
				return fileChanges;
			for(int index = 0; index < fieldReferences.Count; index++){
				LanguageElement reference = fieldReferences[index];
				if(IsValidReference(reference, property)) {
					FileChange fileChange = GetFileChange(reference, GetReferenceReplacementCodeInScope(reference, property.Name));
					if(fileChange != null)
						fileChanges.Add(fileChange);
				}
			}

			return fileChanges;
		}

		/// <summary>
		/// Uses the bare property name when the reference is already qualified with `this`. Inside
		/// a method or accessor, if the name is taken in that scope (for example by a parameter
		/// called Name), the unique-name helper returns a different name, so the reference becomes
		/// `this.Name`. Case sensitivity follows the active language.
		/// </summary>
		private string GetReferenceReplacementCodeInScope(LanguageElement reference, string propertyName) {
			if(reference == null)
				return propertyName;
			IHasQualifier hasQualifier = reference as IHasQualifier;
			if(hasQualifier != null && hasQualifier.Qualifier is ThisReferenceExpression)
				return propertyName;

			LanguageElement scope = reference.GetParentMethodOrAccessor();
			if(scope != null) {
				bool isCaseSensitive = CodeRush.Language.IsCaseSensitive;
				if(string.Compare(NameCollision.GetUniqueNameInsideScope(scope, propertyName, isCaseSensitive), propertyName, !isCaseSensitive) != 0) {
					QualifiedElementReference qualifiedReference = new QualifiedElementReference(new ThisReferenceExpression(), propertyName, SourceRange.Empty);
					return CodeRush.Language.GenerateExpressionCode(qualifiedReference);
				}
			}

			return propertyName;
		}

		/// <summary>
		/// Auto-implemented properties need Visual Studio 2008 or later, and languages other than
		/// C# need Visual Studio 2010 or later.
		/// </summary>
		private void cpConvertToAutoProperty_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			if(CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2008))
				return;
			if(!CodeRush.Language.IsCSharp && CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
				return;
			ea.Available = IsAvailable(ea, ImplementMode.AutoProperty);
		}

		private void cpConvertToAutoProperty_Apply(object sender, ApplyContentEventArgs ea) {
			Property property = GetActiveProperty(ea.Element);
			ApplyCodeProvider(ea.TextDocument, property, ImplementMode.AutoProperty);
		}

		/// <summary>
		/// The preview highlights the current property and shows the generated code with the
		/// field-navigation commands and expansion tags removed, so only plain code is displayed.
		/// </summary>
		private void cpConvertToAutoProperty_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			Property property = GetActiveProperty(ea.Element);
			if(property == null)
				return;
			ea.AddPreviewRange(property.Range);
			string newPropertyCode = ImplementProperty(property, ImplementMode.AutoProperty);

			newPropertyCode = newPropertyCode.Replace(STR_GotoFieldsCommandBegin, string.Empty);
			newPropertyCode = newPropertyCode.Replace(STR_GotoFieldsCommandEnd, string.Empty);

			CodeRush.StrUtil.RemoveTagsForPreview(ref newPropertyCode);
			ea.AddCodePreview(property.Range.Start, newPropertyCode);
		}

		/// <summary>
		/// Backing-store conversion has no version check and no preview handler.
		/// </summary>
		private void cpConvertToBackingStore_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Available = IsAvailable(ea, ImplementMode.BackingStore);
		}

		private void cpConvertToBackingStore_Apply(object sender, ApplyContentEventArgs ea) {
			Property property = GetActiveProperty(ea.Element);
			ApplyCodeProvider(ea.TextDocument, property, ImplementMode.BackingStore);
		}

		#region Contained Design
        /// <summary>
        /// Designer-style container, disposed in Dispose when it exists.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.CodeRush.Core.CodeProvider cpConvertToAutoProperty;
        private DevExpress.CodeRush.Core.CodeProvider cpConvertToBackingStore;

        public ImplementPropertyPlugIn() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// Creates both providers, sets their captions and behavior flags, and subscribes the
		/// availability, apply and, for the auto-property provider only, preview handlers inside
		/// the BeginInit and EndInit pair.
		/// </summary>
		private void InitializeComponent() {
			this.cpConvertToAutoProperty = new DevExpress.CodeRush.Core.CodeProvider();
			this.cpConvertToBackingStore = new DevExpress.CodeRush.Core.CodeProvider();
			((System.ComponentModel.ISupportInitialize)(this.cpConvertToAutoProperty)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpConvertToBackingStore)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpConvertToAutoProperty
			// 
			this.cpConvertToAutoProperty.ActionHintText = "Convert to Property";
			this.cpConvertToAutoProperty.ApplicationSphere.CodeMoving = false;
			this.cpConvertToAutoProperty.ApplicationSphere.CodeSimplification = false;
			this.cpConvertToAutoProperty.ApplicationSphere.MemberSignature = false;
			this.cpConvertToAutoProperty.AutoActivate = true;
			this.cpConvertToAutoProperty.AutoUndo = true;
			this.cpConvertToAutoProperty.CodeIssueMessage = null;
			this.cpConvertToAutoProperty.Description = "Converts an unimplemented property or a property with a single accessor into an a" +
    "uto-implemented property.";
			this.cpConvertToAutoProperty.DisplayName = "Convert to Auto-implemented Property";
			this.cpConvertToAutoProperty.Image = null;
			this.cpConvertToAutoProperty.NeedsSelection = false;
			this.cpConvertToAutoProperty.ParentMenu = null;
			this.cpConvertToAutoProperty.ProviderName = "Convert to auto-implemented property";
			this.cpConvertToAutoProperty.Register = true;
			this.cpConvertToAutoProperty.RequiresSubMenuChoice = false;
			this.cpConvertToAutoProperty.SupportsAsyncMode = false;
			this.cpConvertToAutoProperty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpConvertToAutoProperty_CheckAvailability);
			this.cpConvertToAutoProperty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpConvertToAutoProperty_Apply);
			this.cpConvertToAutoProperty.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpConvertToAutoProperty_PreparePreview);
			// 
			// cpConvertToBackingStore
			// 
			this.cpConvertToBackingStore.ActionHintText = "Convert to Property";
			this.cpConvertToBackingStore.ApplicationSphere.CodeMoving = false;
			this.cpConvertToBackingStore.ApplicationSphere.CodeSimplification = false;
			this.cpConvertToBackingStore.ApplicationSphere.MemberSignature = false;
			this.cpConvertToBackingStore.AutoActivate = true;
			this.cpConvertToBackingStore.AutoUndo = true;
			this.cpConvertToBackingStore.CodeIssueMessage = null;
			this.cpConvertToBackingStore.Description = "Converts an unimplemented property into a property with backing store.";
			this.cpConvertToBackingStore.DisplayName = "Convert to Property with Backing Store";
			this.cpConvertToBackingStore.Image = null;
			this.cpConvertToBackingStore.NeedsSelection = false;
			this.cpConvertToBackingStore.ParentMenu = null;
			this.cpConvertToBackingStore.ProviderName = "Convert to property with backing store";
			this.cpConvertToBackingStore.Register = true;
			this.cpConvertToBackingStore.RequiresSubMenuChoice = false;
			this.cpConvertToBackingStore.SupportsAsyncMode = false;
			this.cpConvertToBackingStore.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpConvertToBackingStore_CheckAvailability);
			this.cpConvertToBackingStore.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpConvertToBackingStore_Apply);
			((System.ComponentModel.ISupportInitialize)(this.cpConvertToAutoProperty)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpConvertToBackingStore)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
        #endregion

    }
}
