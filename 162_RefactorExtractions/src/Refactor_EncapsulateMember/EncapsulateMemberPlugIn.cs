/*
 * Offers three refactorings that add a member forwarding to a property, method or event of a
 * field's type, then generate and insert that member at a location the user picks. The
 * availability check works from the caret or selection on a field whose type resolves, and fills a
 * submenu with that type's eligible instance members. Apply records the field, the member kind and
 * the chosen submenu item in instance fields, may switch to the file holding the picker's start
 * element, and starts a modal target picker. When a target is picked, the stored state drives
 * generation: a property, method or event element is built from the resolved member, rendered in
 * the active language, given C++ visibility labels when needed, and inserted inside one compound
 * action. The calls must come in the order check, apply, then target selected or canceled, because
 * each later step reads only fields set by the earlier ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.ZenmeRix.TextBuffers;
using Cmds = DevExpress.ZenmeRix.Constants.TextCommands;

namespace Refactor_EncapsulateMember {
	public partial class EncapsulateMemberPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn {
		/// <summary>
		/// Name of the accessor parameter in generated setters and event accessors, and the
		/// right-hand side of their forwarding assignments, e.g. _field.Text = value.
		/// </summary>
		private const string STR_Value = "value";
		/// <summary>
		/// Submenu item chosen when Apply ran; its Name finds the target member and its Caption
		/// tells overloads apart in GetTargetMember.
		/// </summary>
		private SubMenuItem _SelectedSubMenuItem;
		/// <summary>
		/// Field being encapsulated, kept from Apply until the target picker ends; ApplyRefactoring
		/// and targetPicker_Canceled set it back to null.
		/// </summary>
		private BaseVariable _ActiveVariable;
		/// <summary>
		/// Member kind of the refactoring that started the target picker, read back when a target
		/// is selected.
		/// </summary>
		private MemberType _ExecutedRefactoring;
		/// <summary>
		/// Loaded lazily through Options and replaced when the options page changes.
		/// </summary>
		private EncapsulateMemberOptions _Options;
		/// <summary>
		/// File that was active before StartTargetPicker switched to another file; null when no
		/// switch happened, which makes SetupUndoAndMarker drop its marker in the current document
		/// instead.
		/// </summary>
		private string _OriginalSourceFileName;
		/// <summary>
		/// Caret position in that original file, where SetupUndoAndMarker drops the marker.
		/// </summary>
		private SourcePoint _OriginalSourcePoint;
		private System.ComponentModel.IContainer components;
		private DevExpress.Refactor.Core.RefactoringProvider rpEncapsulateProperty;
		private DevExpress.CodeRush.PlugInCore.TargetPicker targetPicker;
		private DevExpress.Refactor.Core.RefactoringProvider rpEncapsulateMethod;
		private DevExpress.Refactor.Core.RefactoringProvider rpEncapsulateEvent;
		/// <summary>
		/// Kinds of forwarded member; Any is understood only by GetMembersEnumerable, adds nothing
		/// in AddPublicMemberIfPossible and gets a null filter from GetElementFilter.
		/// </summary>
		private enum MemberType {
			Property,
			Method,
			Event,
			Any
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		/// <summary>
		/// Fills the submenu with one item per eligible member of the field's resolved type and
		/// returns whether any item was added. Each item's Name is the member name; its Caption is
		/// the full signature for methods with parameters and the bare name otherwise, so
		/// GetTargetMember can later read Name == Caption as meaning the parameterless overload.
		/// </summary>
		private bool AddPublicMembersToSubMenu(CheckContentAvailabilityEventArgs ea, BaseVariable activeVariable, MemberType memberType) {
			if (activeVariable == null)
				return false;

			ITypeElement targetTypeElement = GetVariableTargetTypeElement(activeVariable);
			if (targetTypeElement == null)
				return false;

			// Every member is needed for the menu, so the search does not stop at the first hit.
			bool breakOnFirstFound = false;
			IElementCollection availableMembers = GetAvailablePublicMembers(targetTypeElement, memberType, breakOnFirstFound);
			if (availableMembers != null && availableMembers.Count > 0) {
				foreach (IElement element in availableMembers) {
					string name = element.Name;
					IMethodElement methodElement = element as IMethodElement;
					if (methodElement != null && methodElement.Parameters.Count > 0) {
						string signature = SignatureBuilder.GetSignature(methodElement);
						ea.AddSubMenuItem(name, signature);
					}
					else {
						ea.AddSubMenuItem(name, name);
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// With a selection, only an exact selection of the field name counts; with no selection,
		/// the caret may sit in the field name, in its type, or in the range returned by
		/// CodeRush.Source.GetStartWordRange for the variable.
		/// </summary>
		private bool IsValidSelection(SourceRange selectionRange, bool selectionExists, SourcePoint caret, BaseVariable activeVariable) {
			if (activeVariable == null)
				return false;

			SourceRange activeVariableNameRange = activeVariable.NameRange;
			if (selectionExists) {
				return selectionRange.Equals(activeVariableNameRange);
			}
			else {
				if (activeVariableNameRange.Contains(caret))
					return true;
				SourceRange activeVariableTypeRange = activeVariable.TypeRange;
				if (activeVariableTypeRange.Contains(caret))
					return true;
				SourceRange activeVariableStartWordRange = CodeRush.Source.GetStartWordRange(activeVariable);
				if (activeVariableStartWordRange.Contains(caret))
					return true;
				return false;
			}
		}

		private bool IsValidTypeReference(BaseVariable activeVariable) {
			if (activeVariable == null)
				return false;
			TypeReferenceExpression typeReference = activeVariable.MemberTypeReference;
			if (typeReference == null)
				return false;
			// Only a plain type-name reference qualifies; any other reference kind turns the
			// refactoring off.
			return typeReference.TypeReferenceType == TypeReferenceType.TypeName;
		}

		/// <summary>
		/// Runs the checks in sequence and fills the submenu last, as a side effect of the final
		/// check, so items are added only when every earlier check passed.
		/// </summary>
		private bool IsAvailable(CheckContentAvailabilityEventArgs ea, MemberType memberType) {
			BaseVariable activeVariable = GetActiveVariable(ea.Element);
			if (activeVariable == null)
				return false;
			// Only fields qualify; locals and parameters stop here.
			if (!activeVariable.IsField)
				return false;
			if (!IsValidSelection(ea.SelectionRange, ea.SelectionExists, ea.Caret, activeVariable))
				return false;
			if (!IsValidTypeReference(activeVariable))
				return false;
			if (!AddPublicMembersToSubMenu(ea, activeVariable, memberType))
				return false;
			return true;
		}

		/// <summary>
		/// Builds the forwarding call and appends it to newMethod's body. arguments must already
		/// hold one entry per parameter, so AddEncapsulatedMethodParameters has to run first.
		/// </summary>
		private void AddEncapsulatedMethodNode(BaseVariable activeVariable, IMethodElement targetMethod, ElementBuilder elementBuilder, Method newMethod, ExpressionCollection arguments) {
			if (activeVariable == null || targetMethod == null || elementBuilder == null || newMethod == null || arguments == null)
				return;
			IGenericExpression genericInvocation = null;
			LanguageElement invocation = null;
			// A void target gets a plain call statement on the field, e.g. _list.Clear(); any
			// other target gets return _list.IndexOf(item), with the qualifier set to the field
			// name.
			if (targetMethod.MethodType == MethodTypeEnum.Void) {
				invocation = elementBuilder.BuildMethodCall(targetMethod.Name, arguments, activeVariable.Name);
				genericInvocation = invocation as IGenericExpression;
			}
			else {
				MethodCallExpression methodCallExpression = elementBuilder.BuildMethodCallExpression(targetMethod.Name, arguments);
				methodCallExpression.Qualifier = new MethodReferenceExpression(new SnippetExpression(activeVariable.Name), targetMethod.Name);
				invocation = new Return(methodCallExpression);
				genericInvocation = methodCallExpression as IGenericExpression;
			}

			// For a generic forwarder, each type parameter copied by
			// AddEncapsulatedMethodTypeParameters is passed on as an explicit type argument, e.g.
			// Convert<T>(x) calls _field.Convert<T>(x).
			IMethodElement genericMethod = newMethod as IMethodElement;
			if (genericInvocation != null && genericMethod != null) {
				TypeReferenceExpressionCollection genericArgumentCollection = genericInvocation.TypeArguments as TypeReferenceExpressionCollection;
				foreach (ITypeParameter typeParameter in genericMethod.TypeParameters) {
					genericArgumentCollection.Add(new TypeReferenceExpression(typeParameter.Name));
				}
			}

			newMethod.AddNode(invocation);
		}

		/// <summary>
		/// Copies the target's parameters onto newMethod with their types rewritten for the field's
		/// file, then adds one argument expression per parameter name, in order.
		/// </summary>
		private void AddEncapsulatedMethodParameters(BaseVariable activeVariable, IMethodElement targetMethod, Method newMethod, ExpressionCollection arguments) {
			if (activeVariable == null || targetMethod == null || newMethod == null || arguments == null)
				return;

			Method targetMethodLanguageElement = targetMethod.ToLanguageElement() as Method;
			if (targetMethodLanguageElement == null)
				return;

			foreach (Param targetMethodParameter in targetMethodLanguageElement.Parameters) {
				Param newParam = targetMethodParameter.Clone() as Param;
				// Get param's type
				TypeReferenceExpression memberTypeReference = newParam.MemberTypeReference;
				// Parenting the cloned type reference under the field's parent makes the
				// simplification below resolve it in the context of the class that will hold the
				// new method.
				memberTypeReference.SetParent(activeVariable.Parent);
				memberTypeReference = SourceModelUtils.SimplifyTypeReference(activeVariable.FileNode, memberTypeReference);
				// The simplified type is rendered to text and its namespace prefix is stripped, so
				// the new parameter carries a short type name.
				string paramType = CodeRush.Source.StripNamespace(CodeRush.Language.GenerateExpressionCode(memberTypeReference));
				newParam.MemberTypeReference = new TypeReferenceExpression(paramType);
				newMethod.Parameters.Add(newParam);
			}
			// Arguments are taken from newMethod's own parameters, so the call and the signature
			// stay in step, e.g. (int index, string name) forwards index, name.
			foreach (LanguageElement param in newMethod.Parameters) {
				arguments.Add(new SnippetExpression(param.Name));
			}
		}

		/// <summary>
		/// Adds typeMember to result only if it is of the requested kind: non-indexed properties,
		/// methods other than constructors and destructors, and any event.
		/// </summary>
		private void AddPublicMemberIfPossible(IElementCollection result, IMemberElement typeMember, MemberType memberType) {
			if (result == null || typeMember == null)
				return;

			switch (memberType) {
				case MemberType.Property:
					IPropertyElement propertyElement = typeMember as IPropertyElement;
					if (propertyElement != null && propertyElement.IsIndexed == false)
						result.Add(propertyElement);
					break;
				case MemberType.Method:
					IMethodElement methodElement = typeMember as IMethodElement;
					if (methodElement != null && methodElement.IsConstructor == false && methodElement.IsDestructor == false)
						result.Add(methodElement);
					break;
				case MemberType.Event:
					IEventElement eventElement = typeMember as IEventElement;
					if (eventElement != null)
						result.Add(eventElement);
					break;
			}
		}

		/// <summary>
		/// Uses the element itself when it is a variable, otherwise its nearest enclosing statement
		/// or variable; returns null when neither is a BaseVariable.
		/// </summary>
		private BaseVariable GetActiveVariable(LanguageElement element) {
			if (element == null)
				return null;
			BaseVariable activeVariable = element as BaseVariable;
			if (activeVariable == null)
				activeVariable = element.GetParentStatementOrVariable() as BaseVariable;
			return activeVariable;
		}

		private IElementCollection GetAvailablePublicMembers(ITypeElement typeElement, MemberType memberType) {
			bool breakOnFirstFound = false;
			return GetAvailablePublicMembers(typeElement, memberType, breakOnFirstFound);
		}
		/// <summary>
		/// Collects the type's own members of the given kind whose visibility passes
		/// IsValidVisibility; breakOnFirstFound stops after the first match, which makes the result
		/// usable as an existence test. A null type yields an empty collection, not null.
		/// </summary>
		private IElementCollection GetAvailablePublicMembers(ITypeElement typeElement, MemberType memberType, bool breakOnFirstFound) {
			IElementCollection result = new IElementCollection();
			if (typeElement == null)
				return result;

			foreach (IMemberElement memberElement in typeElement.Members) {
				// Static members are skipped because the forwarding code calls them
				// through the field instance.
				if (memberElement.IsStatic)
					continue;
				MemberVisibility memberVisibility = memberElement.Visibility;
				if (!IsValidVisibility(typeElement, memberVisibility))
					continue;
				AddPublicMemberIfPossible(result, memberElement, memberType);
				if (breakOnFirstFound && result.Count > 0)
					break;
			}

			return result;
		}

		/// <summary>
		/// Public members always qualify, and internal ones only when the type belongs to the
		/// active project. The null check keeps two types that both lack a project from matching.
		/// </summary>
		private bool IsValidVisibility(ITypeElement typeElement, MemberVisibility memberVisibility) {
			if (memberVisibility == MemberVisibility.Public)
				return true;
			if (memberVisibility == MemberVisibility.Internal && typeElement.Project != null && typeElement.Project == CodeRush.Source.ActiveProject) {
				// Can edit this class
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a custom event of the resolved event type whose add and remove accessors each
		/// take a value parameter and subscribe it to, or unsubscribe it from, the wrapped event on
		/// the field.
		/// </summary>
		private Member GetEncapsulatedEventCode(BaseVariable activeVariable, IEventElement targetEvent) {
			if (activeVariable == null || targetEvent == null)
				return null;

			IElement resolveElement;
			ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();

			// identifier is the wrapped event spelled with the active language's member access
			// operator, e.g. _button.Click.
			string identifier = activeVariable.Name + CodeRush.Language.MemberAccessOperator + targetEvent.Name;
			string eventName = GetEncapsulatedMemberName(activeVariable, targetEvent);
			// The resolved type element is kept so that a delegate type can supply the raise
			// parameters below.
			string eventType = GetEncapsulatedMemberType(activeVariable, targetEvent, out resolveElement);

			// Add event
			EventAdd eventAdd = new EventAdd();
			LanguageElement addAssignment = GetEventAddAssignment(eb, identifier, eventType);
			eventAdd.Parameters.Add(new Param(eventType, STR_Value));
			eventAdd.AddNode(addAssignment);

			// Remove event
			EventRemove eventRemove = new EventRemove();
			LanguageElement removeAssignment = GetEventRemoveAssignment(eb, identifier);
			eventRemove.Parameters.Add(new Param(eventType, STR_Value));
			eventRemove.AddNode(removeAssignment);

			Event newEvent = new Event(eventName);
			newEvent.MemberTypeReference = new TypeReferenceExpression(eventType);
			newEvent.AddNode(eventAdd);
			newEvent.AddNode(eventRemove);

			// In Visual Basic a RaiseEvent block is added, with parameters taken from the
			// delegate's signature and no statements; it is skipped when the event type does not
			// resolve to a delegate.
			IDelegateElement resolveDelegateElement = resolveElement as IDelegateElement;
			if (resolveDelegateElement != null && CodeRush.Language.IsBasic)
				AddEventRaiseStatement(activeVariable, newEvent, resolveDelegateElement);

			return newEvent;
		}

		/// <summary>
		/// Dispatches to the builder for memberType, gives the new member the target's visibility,
		/// makes it static when the containing type is static, and returns it rendered as source
		/// text in the active language.
		/// </summary>
		private string GetEncapsulatedMemberCode(BaseVariable activeVariable, IMemberElement targetMember, MemberType memberType) {
			if (activeVariable == null || targetMember == null)
				return string.Empty;

			Member newMember = null;
			switch (memberType) {
				case MemberType.Property:
					newMember = GetEncapsulatedPropertyCode(activeVariable, targetMember as IPropertyElement);
					break;
				case MemberType.Method:
					newMember = GetEncapsulatedMethodCode(activeVariable, targetMember as IMethodElement);
					break;
				case MemberType.Event:
					newMember = GetEncapsulatedEventCode(activeVariable, targetMember as IEventElement);
					break;
			}
			newMember.Visibility = targetMember.Visibility;
			newMember.IsStatic = ParentTypeIsStatic(activeVariable);
			string encapsulatedMemberCode = CodeRush.Language.GenerateElement(newMember);
			return encapsulatedMemberCode;
		}

		/// <summary>
		/// Builds the new member's name from the options. With UseFieldName off it is the target's
		/// name; otherwise the PropertyNameFromField string built from the field name goes before
		/// or after that name, joined by _ when SeparateFieldName is set. With the field name
		/// placed at the end and separation on, Click becomes Click_ followed by that string.
		/// </summary>
		private string GetEncapsulatedMemberName(BaseVariable activeVariable, IMemberElement targetMember) {
			if (activeVariable == null || targetMember == null)
				return string.Empty;
			string encapsulatedMemberName;
			if (Options.UseFieldName) {
				if (Options.FieldNamePosition == FieldNamePosition.Begin) {
					encapsulatedMemberName = CodeRush.Strings.Get("PropertyNameFromField", activeVariable.Name);
					if (Options.SeparateFieldName)
						encapsulatedMemberName += "_";
					encapsulatedMemberName += targetMember.Name;
				}
				else {
					encapsulatedMemberName = targetMember.Name;
					if (Options.SeparateFieldName)
						encapsulatedMemberName += "_";
					encapsulatedMemberName += CodeRush.Strings.Get("PropertyNameFromField", activeVariable.Name);;
				}
			}
			else
				encapsulatedMemberName = targetMember.Name;

			// The name is made unique within the field's containing type and wrapped with
			// Cmds.SelectedLink for the text expansion.
			return Cmds.SelectedLink(NameCollision.GetUniqueNameInsideScope(activeVariable.GetParentTypeDeclaration(), encapsulatedMemberName));
		}

		private string GetEncapsulatedMemberType(BaseVariable activeVariable, IMemberElement targetMember) {
			IElement resolveElement;
			return GetEncapsulatedMemberType(activeVariable, targetMember, out resolveElement);
		}
		/// <summary>
		/// resolvedType receives the resolved type element, or null when the member has no type or
		/// its type does not resolve; in that case the text names the language's object type.
		/// </summary>
		private string GetEncapsulatedMemberType(BaseVariable activeVariable, IMemberElement targetMember, out IElement resolvedType) {
			resolvedType = null;
			if (activeVariable == null || targetMember == null)
				return string.Empty;

			IHasType memberWithType = targetMember as IHasType;
			TypeReferenceExpression memberTypeReference = ResolveElementType(activeVariable, out resolvedType, memberWithType);
			return CodeRush.Language.GenerateExpressionCode(memberTypeReference);
		}

		/// <summary>
		/// Assembles the forwarding method in a fixed order: type parameters, then parameters
		/// (which fill methodArgs), then the body call that consumes those arguments.
		/// </summary>
		private Member GetEncapsulatedMethodCode(BaseVariable activeVariable, IMethodElement targetMethod) {
			if (activeVariable == null || targetMethod == null)
				return null;

			ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
			string encapsulatedMemberName = GetEncapsulatedMemberName(activeVariable, targetMethod);
			string encapsulatedMemberType = GetEncapsulatedMemberType(activeVariable, targetMethod);
			Method newMethod = new Method(encapsulatedMemberType, encapsulatedMemberName);

			// A void target gets a method built without a return type, replacing the one created
			// above.
			if (targetMethod.MethodType == MethodTypeEnum.Void) {
				newMethod = new Method(encapsulatedMemberName);
			}
			// Copying MethodType keeps this method consistent with the void or non-void branch
			// taken in AddEncapsulatedMethodNode.
			newMethod.MethodType = targetMethod.MethodType;

			ExpressionCollection methodArgs = new ExpressionCollection();
			AddEncapsulatedMethodTypeParameters(targetMethod, newMethod);
			AddEncapsulatedMethodParameters(activeVariable, targetMethod, newMethod, methodArgs);
			AddEncapsulatedMethodNode(activeVariable, targetMethod, eb, newMethod, methodArgs);

			return newMethod;
		}

		/// <summary>
		/// Gives newMethod a generic modifier holding cloned copies of the target's type
		/// parameters; nothing happens for a non-generic target.
		/// </summary>
		private void AddEncapsulatedMethodTypeParameters(IMethodElement targetMethod, Method newMethod) {
			if (targetMethod == null || newMethod == null)
				return;

			if (targetMethod.TypeParameters == null || targetMethod.TypeParameters.Count == 0)
				return;

			Method targetMethodLanguageElement = targetMethod.ToLanguageElement() as Method;
			if (targetMethodLanguageElement == null)
				return;

			ITypeParameterCollection typeParameterCollection = targetMethodLanguageElement.TypeParameters;
			TypeParameterCollection typeParameters = new TypeParameterCollection();
			foreach (TypeParameter typeParameter in typeParameterCollection) {
				typeParameters.Add(typeParameter.Clone() as TypeParameter);
			}
			newMethod.SetGenericModifier(new GenericModifier(typeParameters));
		}

		/// <summary>
		/// A member added to a static type must itself be static, and GetEncapsulatedMemberCode
		/// applies that through this check; a null variable or no parent TypeDeclaration gives
		/// false.
		/// </summary>
		private bool ParentTypeIsStatic(BaseVariable activeVariable) {
			if (activeVariable == null)
				return false;
			TypeDeclaration typeDeclaration = activeVariable.GetParentTypeDeclaration() as TypeDeclaration;
			if (typeDeclaration == null)
				return false;
			return typeDeclaration.IsStatic;
		}

		/// <summary>
		/// Builds a property of the resolved type whose getter returns the field's property and
		/// whose setter assigns value to it. Each accessor is produced only when the target has it,
		/// and a null accessor is passed to BuildProperty when it does not.
		/// </summary>
		private Member GetEncapsulatedPropertyCode(BaseVariable activeVariable, IPropertyElement targetProperty) {
			if (activeVariable == null || targetProperty == null)
				return null;
			ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
			string encapsulatedPropertyName = GetEncapsulatedMemberName(activeVariable, targetProperty);
			string encapsulatedPropertyType = GetEncapsulatedMemberType(activeVariable, targetProperty);

			string identifier = activeVariable.Name + CodeRush.Language.MemberAccessOperator + targetProperty.Name;
			// A Visual Basic auto-implemented property reads and writes (unless ReadOnly) with no accessor blocks.
			bool autoImplemented = targetProperty.IsAutoImplemented && targetProperty.GetMethod == null && targetProperty.SetMethod == null;
			Get getMethod;
			// A getter is built for a target getter, or for an auto property without accessor
			// blocks.
			if (targetProperty.GetMethod != null || autoImplemented) {
				getMethod = eb.BuildGetter();
				Return returnStatement = eb.BuildReturn(identifier);
				getMethod.AddNode(returnStatement);
			}
			else {
				getMethod = null;
			}

			Set setMethod;
			// A setter is built for a target setter, or for such an auto property that is not
			// ReadOnly, so a read-only target yields a forwarder without a setter.
			if (targetProperty.SetMethod != null || (autoImplemented && !targetProperty.IsReadOnly)) {
				setMethod = eb.BuildSetter();
				setMethod.AddParameter(new Param(encapsulatedPropertyType, STR_Value));
				Assignment assignment = eb.BuildAssignment(identifier, STR_Value);
				setMethod.AddNode(assignment);
			}
			else {
				setMethod = null;
			}

			return eb.BuildProperty(encapsulatedPropertyType, encapsulatedPropertyName, getMethod, setMethod);
		}

		/// <summary>
		/// Maps the member kind to the filter used by FindMembers; Any and other values get null.
		/// </summary>
		private IElementFilter GetElementFilter(MemberType memberType) {
			switch (memberType) {
				case MemberType.Property:
					return ElementFilters.Property;
				case MemberType.Method:
					return ElementFilters.Method;
				case MemberType.Event:
					return ElementFilters.Event;
				default:
					return null;
			}
		}

		/// <summary>
		/// Visual Basic gets AddHandler field.Event, value; other languages get field.Event +=
		/// value.
		/// </summary>
		private LanguageElement GetEventAddAssignment(ElementBuilder elementBuilder, string identifier, string eventType) {
			LanguageElement resultElement;
			if (CodeRush.Language.IsBasic)
				resultElement = new AddHandler(new SnippetExpression(identifier), new SnippetExpression(STR_Value));
			else
				resultElement = elementBuilder.BuildAssignment(identifier, STR_Value, AssignmentOperatorType.Add);
			return resultElement;
		}

		/// <summary>
		/// Adds a RaiseEvent block whose parameters copy each delegate parameter's name and its
		/// resolved, simplified type, in declaration order.
		/// </summary>
		private static void AddEventRaiseStatement(BaseVariable activeVariable, Event newEvent, IDelegateElement delegateElement) {
			IElement resolveElement = null;
			EventRaise eventRaise = new EventRaise();
			foreach (IParameterElement param in delegateElement.Parameters) {
				TypeReferenceExpression memberTypeReference = ResolveElementType(activeVariable, out resolveElement, param);
				Param newParam = new Param(CodeRush.Language.GenerateExpressionCode(memberTypeReference), param.Name);
				eventRaise.Parameters.Add(newParam);
			}
			newEvent.AddNode(eventRaise);
		}

		/// <summary>
		/// Visual Basic gets RemoveHandler field.Event, value; other languages get field.Event -=
		/// value.
		/// </summary>
		private LanguageElement GetEventRemoveAssignment(ElementBuilder elementBuilder, string identifier) {
			LanguageElement resultElement;
			if (CodeRush.Language.IsBasic)
				resultElement = new RemoveHandler(new SnippetExpression(identifier), new SnippetExpression(STR_Value));
			else
				resultElement = elementBuilder.BuildAssignment(identifier, STR_Value, AssignmentOperatorType.Subtract);
			return resultElement;
		}

		/// <summary>
		/// Returns the type's members of the given kind, or null for a value outside the enum.
		/// </summary>
		private System.Collections.IEnumerable GetMembersEnumerable(MemberType memberType, TypeDeclaration typeDeclaration) {
			switch (memberType) {
				case MemberType.Property:
					return typeDeclaration.AllProperties;
				case MemberType.Method:
					return typeDeclaration.AllMethods;
				case MemberType.Event:
					return typeDeclaration.AllEvents;
				case MemberType.Any:
					return typeDeclaration.AllMembers;
			}
			return null;
		}

		/// <summary>
		/// Finds the chosen member by name among the target type's own members of the requested
		/// kind. A single match is used as it is. With several matches, a caption equal to the name
		/// picks the first parameterless method; otherwise the member whose signature equals the
		/// caption wins. For example, Add() and Add(int x) give the items Add/Add and
		/// Add/signature. No match returns null.
		/// </summary>
		private IMemberElement GetTargetMember(MemberType memberType, SubMenuItem subMenuItem, ITypeElement targetType) {
			if (subMenuItem == null || targetType == null)
				return null;
			IElementFilter elementFilter = GetElementFilter(memberType);
			bool searchClassHierarchy = false;
			IMemberElementCollection allFindedMembers = targetType.FindMembers(subMenuItem.Name, elementFilter, searchClassHierarchy);
			IMemberElement targetMember = null;
			if (allFindedMembers == null)
				return targetMember;
			if (allFindedMembers.Count == 1) {
				targetMember = allFindedMembers[0];
			}
			else {
				foreach (IMemberElement finded in allFindedMembers) {
					if (subMenuItem.Name == subMenuItem.Caption) {
						IMethodElement methodElement = finded as IMethodElement;
						if (methodElement != null && methodElement.Parameters.Count == 0) {
							return finded;
						}
					}
					if (SignatureBuilder.GetSignature(finded) == subMenuItem.Caption) {
						targetMember = finded;
						break;
					}
				}
			}
			return targetMember;
		}

		/// <summary>
		/// Scans the project's symbols for a type with the given full name and returns the first
		/// one found, or null.
		/// </summary>
		private ITypeElement FindClassDeclarationInProject(ProjectElement projectElement, string classFullName) {
			if (projectElement == null)
				return null;
			foreach (object projectElementFile in projectElement.ProjectSymbols.Values) {
				ITypeElement fileNode = projectElementFile as ITypeElement;
				if (fileNode != null) {
					if (fileNode.FullName == classFullName)
						return fileNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first member of the requested kind in the type, or null when the type has
		/// none.
		/// </summary>
		private LanguageElement GetStartElementInsideType(TypeDeclaration typeDeclaration, MemberType memberType) {
			if (typeDeclaration == null)
				return null;
			System.Collections.IEnumerable enumerable = GetMembersEnumerable(memberType, typeDeclaration);
			foreach (LanguageElement element in enumerable) {
				return element;
			}
			return null;
		}

		/// <summary>
		/// Resolves the field's declared type to the type element whose members are offered;
		/// returns null when it does not resolve to a type.
		/// </summary>
		private ITypeElement GetVariableTargetTypeElement(BaseVariable activeVariable) {
			if (activeVariable == null)
				return null;
			TypeReferenceExpression typeReferenceExpression = activeVariable.MemberTypeReference;
			if (typeReferenceExpression == null)
				return null;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IElement element = typeReferenceExpression.Resolve(resolver);
			return element as ITypeElement;
		}

		/// <summary>
		/// Turns the member's type into a type reference usable in the field's class. The type is
		/// resolved and rebuilt from the resolved element, falling back to the language's object
		/// type reference when there is no type or resolution fails. The reference is then parented
		/// under the field's parent and simplified against the field's file.
		/// </summary>
		private static TypeReferenceExpression ResolveElementType(BaseVariable activeVariable, out IElement resolvedType, IHasType memberType) {
			resolvedType = null;
			TypeReferenceExpression memberTypeReference = null;
			if (memberType != null) {
				ITypeReferenceExpression elementType = memberType.Type;
				if (elementType != null) {
					ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
					IElement element = elementType.Resolve(resolver);
					if (element != null) {
						resolvedType = element;
						memberTypeReference = SourceModelUtils.CreateTypeReferenceExpression(element);
					}
				}
			}
			if (memberTypeReference == null)
				memberTypeReference = CodeRush.Language.GetObjectTypeReferenceExpression();
			memberTypeReference.SetParent(activeVariable.Parent);
			memberTypeReference = SourceModelUtils.SimplifyTypeReference(activeVariable.FileNode, memberTypeReference);
			return memberTypeReference;
		}

		/// <summary>
		/// Looks up the member again from the stored submenu item, renders it, adds C++ visibility
		/// labels where needed, and inserts it at the picked location; a failed lookup is logged
		/// and leaves the document unchanged.
		/// </summary>
		private void EncapsulateMember(TextDocument document, TargetPickerLocation location, BaseVariable activeVariable, MemberType memberType, SubMenuItem subMenuItem) {
			if (document == null || location == null || activeVariable == null || subMenuItem == null)
				return;

			ITypeElement targetTypeElement = GetVariableTargetTypeElement(activeVariable);
			if (targetTypeElement == null) {
				TypeReferenceExpression variableTypeReference = activeVariable.MemberTypeReference;
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace(string.Format("Couldn't find a type with the {0} name.", variableTypeReference != null ? variableTypeReference.Name : string.Empty));
				return;
			}

			IMemberElement targetMember = GetTargetMember(memberType, subMenuItem, targetTypeElement);
			if (targetMember == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace(string.Format("Couldn't find a member with the name {0} in the {1} type.", subMenuItem.Name, targetTypeElement.Name));
				return;
			}

			string encapsulatedMemberCode = GetEncapsulatedMemberCode(activeVariable, targetMember, memberType);
			SourcePoint insertionPoint = location.InsertionPoint;
			// Only C++ needs labels, and AddVisibilitySections may also move insertionPoint above
			// an existing label.
			if (CodeRush.Language.IsCPlusPlus)
				encapsulatedMemberCode = AddVisibilitySections(activeVariable.GetParentTypeDeclaration() as TypeDeclaration, ref insertionPoint, targetMember.Visibility, encapsulatedMemberCode);
			location.DropTargetEditPoint(document);
			encapsulatedMemberCode = location.AdjustExpansion(CodeRush.StrUtil.RemoveLastLineTerminator(encapsulatedMemberCode));
			CodeRush.TextExpansions.Insert(document, insertionPoint, encapsulatedMemberCode, false, true);
		}
		/// <summary>
		/// A C++ member takes the visibility of the section it is written in: a member of another visibility goes under a
		/// label of its own, and the section's label follows it where members come below. A label right above the point
		/// starts the section below: the member goes above that label.
		/// </summary>
		internal static string AddVisibilitySections(TypeDeclaration type, ref SourcePoint point, MemberVisibility visibility, string code) {
			if (type == null)
				return code;
			// The section in force before any label: public for a struct, private otherwise.
			MemberVisibility section = type is Struct ? MemberVisibility.Public : MemberVisibility.Private;
			MemberVisibilitySpecifier label = null;
			bool membersBelow = false;
			// Walks the nodes in front of point. A label's visibility is applied one node late, so
			// a label directly above point stays in label without changing section; an ordinary
			// member updates section from its own visibility.
			foreach (LanguageElement node in type.Nodes) {
				if (node.Range.Start >= point) {
					membersBelow = true;
					break;
				}
				if (label != null)
					section = label.MemberVisibility;
				label = node as MemberVisibilitySpecifier;
				if (label == null && node is AccessSpecifiedElement)
					section = ((AccessSpecifiedElement)node).Visibility;
			}
			// With a label right above point, the member goes above that label, where section is
			// still in force, and no closing label is needed because that label follows. E.g.
			// public: void A(); private: | int x; moves point before private: with section public.
			if (label != null) {
				point = label.Range.Start;
				membersBelow = false;
			}
			// When the section already has the member's visibility, the code goes in unchanged.
			if (section == visibility)
				return code;
			// The trailing terminator is split off so the labels wrap the body and the terminator
			// still ends the result. E.g. a public member placed in a private section with members
			// below becomes public:, the body, then private:.
			string body = CodeRush.StrUtil.RemoveLastLineTerminator(code);
			string lineEnd = code.Substring(body.Length);
			code = GenerateVisibilityLabel(visibility) + "\r\n" + body;
			if (membersBelow)
				code += "\r\n" + GenerateVisibilityLabel(section);
			return code + lineEnd;
		}
		/// <summary>
		/// Renders a single label of the given visibility in the active language, without its
		/// trailing line terminator.
		/// </summary>
		private static string GenerateVisibilityLabel(MemberVisibility visibility) {
			MemberVisibilitySpecifier label = new MemberVisibilitySpecifier();
			label.MemberVisibility = visibility;
			return CodeRush.StrUtil.RemoveLastLineTerminator(CodeRush.Language.GenerateElement(label));
		}
		/// <summary>
		/// Checks the stored state, logging and stopping at the first missing piece, then runs the
		/// edit inside a compound action named after the member kind, e.g. Encapsulate Method.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, BaseVariable activeVariable, MemberType memberType, SubMenuItem selectedSubMenuItem, TargetPickerLocation location) {
			if (document == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			if (activeVariable == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active BaseVariable is null.");
				return;
			}
			if (selectedSubMenuItem == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Selected SubMenuItem is null.");
				return;
			}
			if (location == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("TargetPickerLocation is null.");
				return;
			}
			ICompoundAction compoundAction = document.NewCompoundAction("Encapsulate " + memberType.ToString(), true);
			try {
				SetupUndoAndMarker(document);
				EncapsulateMember(document, location, activeVariable, memberType, selectedSubMenuItem);
			}
			finally {
				// _ActiveVariable is cleared even when the edit throws, so a later target
				// selection cannot reuse it.
				compoundAction.Close();
				_ActiveVariable = null;
			}
		}

		/// <summary>
		/// After StartTargetPicker has switched files, the marker goes at the caret saved in the
		/// original file and a file-activate undo unit for that file is pushed; otherwise the
		/// marker goes at the current caret.
		/// </summary>
		private void SetupUndoAndMarker(TextDocument document) {
			if (!string.IsNullOrEmpty(_OriginalSourceFileName)) {
				TextDocument originalTextDocument = CodeRush.Documents[_OriginalSourceFileName] as TextDocument;
				if (originalTextDocument != null) {
					CodeRush.Markers.Drop(originalTextDocument, _OriginalSourcePoint, MarkerStyle.Default, 0, false, true);
				}
				FileActivateUndoUnit openSourceFileUndoUnit = new FileActivateUndoUnit(_OriginalSourceFileName);
				CodeRush.UndoStack.Add(openSourceFileUndoUnit);
			}
			else {
				CodeRush.Markers.Drop(document, CodeRush.Caret.SourcePoint, MarkerStyle.Default, 0, false, true);
			}
		}

		/// <summary>
		/// Stores what targetPicker_TargetSelected needs and starts the modal picker; when no start
		/// element is found, nothing is stored or started. If the start element lives in another
		/// file, the current file and caret are saved, that file is activated and its active view
		/// is used.
		/// </summary>
		private void StartTargetPicker(ApplyContentEventArgs ea, MemberType memberType) {
			BaseVariable activeVariable = GetActiveVariable(ea.Element);
			LanguageElement targetPickerStartElement = GetTargetPickerStartElement(activeVariable, memberType);
			if (targetPickerStartElement != null) {
				_ActiveVariable = activeVariable;
				_ExecutedRefactoring = memberType;
				_SelectedSubMenuItem = ea.SelectedSubMenuItem;
				TextView textView = ea.TextView;
				if (targetPickerStartElement.FileNode != null) {
					string activeSourceFileName = targetPickerStartElement.FileNode.Name;
					string currentSourceFile = CodeRush.Source.ActiveSourceFile.Name;
					if (activeSourceFileName != currentSourceFile) {
						_OriginalSourceFileName = currentSourceFile;
						_OriginalSourcePoint = CodeRush.Caret.SourcePoint;
						CodeRush.File.Activate(activeSourceFileName);
						textView = CodeRush.TextViews.Active;
					}
				}
				targetPicker.Start(textView, targetPickerStartElement);
			}
		}

		/// <summary>
		/// Loaded on first use from the storage of the options page.
		/// </summary>
		private EncapsulateMemberOptions Options {
			get {
				if (_Options == null) {
					_Options = EncapsulateMemberOptions.LoadFrom(OptEncapsulateMember.Storage);
				}
				return _Options;
			}
		}

		/// <summary>
		/// Runs before each availability check so that a file switch from an earlier run does not
		/// reach SetupUndoAndMarker.
		/// </summary>
		private void CleanUp() {
			_OriginalSourcePoint = SourcePoint.Empty;
			_OriginalSourceFileName = null;
		}

		private void rpEncapsulateProperty_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			CleanUp();
			ea.Available = IsAvailable(ea, MemberType.Property);
		}
		/// <summary>
		/// Apply only starts the picker; the edit itself happens in targetPicker_TargetSelected.
		/// </summary>
		private void rpEncapsulateProperty_Apply(object sender, ApplyContentEventArgs ea) {
			StartTargetPicker(ea, MemberType.Property);
		}

		private void rpEncapsulateMethod_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			CleanUp();
			ea.Available = IsAvailable(ea, MemberType.Method);
		}
		private void rpEncapsulateMethod_Apply(object sender, ApplyContentEventArgs ea) {
			StartTargetPicker(ea, MemberType.Method);
		}

		private void rpEncapsulateEvent_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			CleanUp();
			ea.Available = IsAvailable(ea, MemberType.Event);
		}
		private void rpEncapsulateEvent_Apply(object sender, ApplyContentEventArgs ea) {
			StartTargetPicker(ea, MemberType.Event);
		}
		private void targetPicker_TargetSelected(object sender, TargetSelectedEventArgs ea) {
			// This is the active document, which is the file StartTargetPicker switched to when it
			// switched.
			TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
			ApplyRefactoring(activeDocument, _ActiveVariable, _ExecutedRefactoring, _SelectedSubMenuItem, ea.Location);
		}

		/// <summary>
		/// Only the field and the submenu item are cleared; the saved file and caret stay until the
		/// next CleanUp.
		/// </summary>
		private void targetPicker_Canceled(object sender, EventArgs e) {
			_ActiveVariable = null;
			_SelectedSubMenuItem = null;
		}

		private void rpEncapsulateMethod_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Handled is set for every language ID except C/C++; the property provider has no such
			// handler.
			ea.Handled = (ea.LanguageID != "C/C++");
		}

		private void rpEncapsulateEvent_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = (ea.LanguageID != "C/C++");
		}

		private void EncapsulateMemberPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			// Options are reloaded only when the changed pages include this plug-in's page.
			if (ea.OptionsPages.Contains(typeof(OptEncapsulateMember)))
				_Options = EncapsulateMemberOptions.LoadFrom(OptEncapsulateMember.Storage);
		}

		#region COM Region
		/// <summary>
		/// InitializeComponent creates the three providers and the target picker and wires every
		/// handler used above.
		/// </summary>
		public EncapsulateMemberPlugIn() {
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		//Component overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncapsulateMemberPlugIn));
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
			this.rpEncapsulateProperty = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.targetPicker = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
			this.rpEncapsulateMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.rpEncapsulateEvent = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateProperty)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.targetPicker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateEvent)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpEncapsulateProperty
			// 
			this.rpEncapsulateProperty.ActionHintText = "Encapsulate Property";
			this.rpEncapsulateProperty.ApplicationSphere.CodeMoving = true;
			this.rpEncapsulateProperty.ApplicationSphere.CodeSimplification = false;
			this.rpEncapsulateProperty.ApplicationSphere.MemberSignature = false;
			this.rpEncapsulateProperty.AutoActivate = true;
			this.rpEncapsulateProperty.AutoUndo = false;
			this.rpEncapsulateProperty.CodeIssueMessage = null;
			this.rpEncapsulateProperty.Description = "Encapsulates a property of a field, providing read and write accessors.";
			this.rpEncapsulateProperty.NeedsSelection = false;
			this.rpEncapsulateProperty.ParentMenu = null;
			this.rpEncapsulateProperty.ProviderName = "Encapsulate Property";
			this.rpEncapsulateProperty.Register = true;
			this.rpEncapsulateProperty.RequiresSubMenuChoice = false;
			this.rpEncapsulateProperty.SupportsAsyncMode = false;
			this.rpEncapsulateProperty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpEncapsulateProperty_CheckAvailability);
			this.rpEncapsulateProperty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpEncapsulateProperty_Apply);
			// 
			// targetPicker
			// 
			this.targetPicker.BigHint = null;
			this.targetPicker.Code = null;
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = ((byte)(30));
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = ((byte)(200));
			this.targetPicker.InsertionPoint = insertionPoint1;
			this.targetPicker.IsModalMode = true;
			this.targetPicker.ShortcutsHint = null;
			this.targetPicker.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.targetPicker_TargetSelected);
			this.targetPicker.Canceled += new System.EventHandler(this.targetPicker_Canceled);
			// 
			// rpEncapsulateMethod
			// 
			this.rpEncapsulateMethod.ActionHintText = "Encapsulate Method";
			this.rpEncapsulateMethod.ApplicationSphere.CodeMoving = true;
			this.rpEncapsulateMethod.ApplicationSphere.CodeSimplification = false;
			this.rpEncapsulateMethod.ApplicationSphere.MemberSignature = false;
			this.rpEncapsulateMethod.AutoActivate = true;
			this.rpEncapsulateMethod.AutoUndo = false;
			this.rpEncapsulateMethod.CodeIssueMessage = null;
			this.rpEncapsulateMethod.Description = "Encapsulates a method of a field.";
			this.rpEncapsulateMethod.NeedsSelection = false;
			this.rpEncapsulateMethod.ParentMenu = null;
			this.rpEncapsulateMethod.ProviderName = "Encapsulate Method";
			this.rpEncapsulateMethod.Register = true;
			this.rpEncapsulateMethod.RequiresSubMenuChoice = false;
			this.rpEncapsulateMethod.SupportsAsyncMode = false;
			this.rpEncapsulateMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpEncapsulateMethod_CheckAvailability);
			this.rpEncapsulateMethod.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpEncapsulateMethod_LanguageSupported);
			this.rpEncapsulateMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpEncapsulateMethod_Apply);
			// 
			// rpEncapsulateEvent
			// 
			this.rpEncapsulateEvent.ActionHintText = "Encapsulate Event";
			this.rpEncapsulateEvent.ApplicationSphere.CodeMoving = true;
			this.rpEncapsulateEvent.ApplicationSphere.CodeSimplification = false;
			this.rpEncapsulateEvent.ApplicationSphere.MemberSignature = false;
			this.rpEncapsulateEvent.AutoActivate = true;
			this.rpEncapsulateEvent.AutoUndo = false;
			this.rpEncapsulateEvent.CodeIssueMessage = null;
			this.rpEncapsulateEvent.Description = "Encapsulates an event of a field, providing add and remove accessors.";
			this.rpEncapsulateEvent.NeedsSelection = false;
			this.rpEncapsulateEvent.ParentMenu = null;
			this.rpEncapsulateEvent.ProviderName = "Encapsulate Event";
			this.rpEncapsulateEvent.Register = true;
			this.rpEncapsulateEvent.RequiresSubMenuChoice = false;
			this.rpEncapsulateEvent.SupportsAsyncMode = false;
			this.rpEncapsulateEvent.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpEncapsulateEvent_CheckAvailability);
			this.rpEncapsulateEvent.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpEncapsulateEvent_LanguageSupported);
			this.rpEncapsulateEvent.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpEncapsulateEvent_Apply);
			// 
			// EncapsulateMemberPlugIn
			// 
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.EncapsulateMemberPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateProperty)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.targetPicker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateEvent)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		#endregion
	}
}
