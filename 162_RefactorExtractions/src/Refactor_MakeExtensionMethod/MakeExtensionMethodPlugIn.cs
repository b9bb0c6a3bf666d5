/*
 * Offers a refactoring that turns an ordinary method into an extension method on the type of one
 * of its parameters, in C# or Basic. Each availability check clears the shared fields, validates
 * the caret or selection, the method and its body, then stores the method, the candidate targets
 * and (when there is only one) the chosen target. Apply takes the target from the submenu and
 * starts the target picker. The picker's TargetSelected event runs Refactor, which builds one list
 * of file changes: delete the old method, rewrite its call sites into extension-call form, insert
 * the new method or new static class/Module, and add namespace imports. The changes are applied
 * together and the fields are cleared afterwards; cancelling the picker also clears them.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Diagnostics.Core;

namespace Refactor_MakeExtensionMethod {
	using DXConstants = DevExpress.ZenmeRix.Constants;
	using DevExpress.CodeRush.Core.Replacement;
	using DevExpress.CodeRush.Extensions;
	using DevExpress.ZenmeRix;
	using System.Text;
	using DevExpress.ZenmeRix.Parser;
	using DevExpress.CodeRush.VSCore;
	using System.Collections.Generic;
	
	public partial class MakeExtensionMethodPlugIn : StandardPlugIn {
		/// <summary>
		/// Imported into the active file only for Basic with a new target, because the Extension
		/// attribute that AddVBExtensionAttribute puts on the method comes from this namespace.
		/// </summary>
		private const string STR_SystemRuntimeCompilerServices = "System.Runtime.CompilerServices";
		/// <summary>
		/// Method under the caret, found by GetAvailability and later moved by Refactoring; null
		/// between runs because ClearFields resets it.
		/// </summary>
		DevExpress.CodeRush.StructuralParser.Method _Method;
		/// <summary>
		/// Created anew by each availability check that passes method validation; the namespace
		/// helpers below rely on it having been set by that check.
		/// </summary>
		UsedNamespaceHelper _UsedNamespaceHelper;
		/// <summary>
		/// Target to move the method to: preset when only one candidate exists, otherwise resolved
		/// from the chosen submenu item in Apply, then handed to Refactor by TargetSelected.
		/// </summary>
		MakeExtensionMethodItem _SelectedTarget;
		/// <summary>
		/// Candidates from the last availability check; Apply looks one up by the name of the
		/// chosen submenu item.
		/// </summary>
		MakeExtensionMethodItems _Targets;
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			// Runs after the base initialization, so the provider created in InitializeComponent
			// already exists when its texts are filled.
			LoadUserInterface();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion
		#region LoadUserInterface
		/// <summary>
		/// Replaces the empty display texts set in InitializeComponent with the localized name and
		/// description.
		/// </summary>
		void LoadUserInterface() {
			rpMakeExtensionMethod.DisplayName = DevExpress.Refactor.Core.UI.MakeExtensionMethod.Name;
			rpMakeExtensionMethod.ActionHintText = DevExpress.Refactor.Core.UI.MakeExtensionMethod.Name;
			rpMakeExtensionMethod.Description = DevExpress.Refactor.Core.UI.MakeExtensionMethod.Description;
		}
		#endregion
		#region GetTextView
		/// <summary>
		/// Returns the first view of the text document found for the element's file, activating
		/// that document first so the picker runs there; null when the element, its file, the
		/// document or a text document is missing.
		/// </summary>
		private DevExpress.CodeRush.Core.TextView GetTextView(LanguageElement element) {
			if (element == null)
				return null;
			SourceFile file = element.FileNode;
			if (file == null)
				return null;
			DevExpress.CodeRush.Core.Document doc = CodeRush.Documents.Get(file.Name);
			if (doc == null)
				return null;
			doc.Activate();
			DevExpress.CodeRush.Core.TextDocument textDocument = doc as DevExpress.CodeRush.Core.TextDocument;
			if (textDocument == null)
				return null;
			return textDocument.FirstView;
		}
		#endregion
		#region GetActiveMethod
		/// <summary>
		/// The caret element itself when it is a method; when it is a type reference whose parent
		/// is a method (such as the return type), that method; otherwise null.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.Method GetActiveMethod(LanguageElement element) {
			DevExpress.CodeRush.StructuralParser.Method method = element as DevExpress.CodeRush.StructuralParser.Method;
			if (method == null && element is TypeReferenceExpression)
				method = element.Parent as DevExpress.CodeRush.StructuralParser.Method;
			return method;
		}
		#endregion
		#region bool IsBasic
		/// <summary>
		/// Asked on every use, so it follows the language of the active code.
		/// </summary>
		private bool IsBasic { get { return CodeRush.Language.IsBasic; } }
		#endregion
		#region ClearFields
		/// <summary>
		/// Resets all shared state; called at the start of each availability check, after Refactor
		/// finishes and when the picker is cancelled.
		/// </summary>
		private void ClearFields() {
			_Method = null;
			_SelectedTarget = null;
			_Targets = null;
			_UsedNamespaceHelper = null;
		}
		#endregion
		#region IsValidSelection
		private bool IsValidSelection(DevExpress.CodeRush.StructuralParser.Method method, SourceRange selection) {
			if (method == null)
				return false;
			// The selection must cover exactly the method name, in either direction: for a name at
			// (5,10)-(5,16), both (5,10)-(5,16) and the reversed (5,16)-(5,10) pass.
			return method.NameRange == selection || method.NameRange.Start == selection.End && method.NameRange.End == selection.Start;
		}
		#endregion
		#region GetScope
		private LanguageElement GetScope() {
			// The active project is preferred; the active file is only the fallback when no
			// project is active.
			LanguageElement result = CodeRush.Source.ActiveProject;
			if (result == null)
				result = CodeRush.Source.ActiveSourceFile;
			return result;
		}
		#endregion
		#region AttributesSectionContainExtension
		/// <summary>
		/// True when any attribute in the section has the name Extension as written.
		/// </summary>
		private bool AttributesSectionContainExtension(AttributeSection section) {
			if (section == null)
				return false;
			foreach (DevExpress.CodeRush.StructuralParser.Attribute attr in new ElementEnumerable(section, LanguageElementType.Attribute, true))
				if (attr.Name == "Extension")
					return true;
			return false;
		}
		#endregion
		#region ContainsExtensions
		/// <summary>
		/// A type counts as holding extensions unless it is a non-static class; it then needs at
		/// least one method marked as an extension, by the Extension attribute in Basic or by an
		/// ExtensionMethodParam first parameter otherwise.
		/// </summary>
		bool ContainsExtensions(DevExpress.CodeRush.StructuralParser.TypeDeclaration scope) {
			if (scope == null)
				return false;
			if (scope is DevExpress.CodeRush.StructuralParser.Class && !scope.IsStatic)
				return false;
			foreach (DevExpress.CodeRush.StructuralParser.Method method in new ElementEnumerable(scope, LanguageElementType.Method, true)) {
				if (IsBasic) {
					foreach (AttributeSection section in method.AttributeSections) {
						if (AttributesSectionContainExtension(section))
							return true;
					}
					// In Basic the attribute test alone decides each method, so the parameter test
					// below is skipped.
					continue;
				}
				if (method.ParameterCount <= 0 || !(method.Parameters[0] is ExtensionMethodParam))
					continue;
				return true;
			}
			return false;
		}
		#endregion
		#region IsValidParam
		/// <summary>
		/// A parameter can become the extended one only when it is required, passed by value (or
		/// ByRef in Basic), and its written type, if any, is a type reference that is not a
		/// pointer, generic, dynamic or delegate type.
		/// </summary>
		private bool IsValidParam(Param param) {
			if (param == null)
				return false;
			if (param.IsOptional)
				return false;
			if (param.Direction != ArgumentDirection.In && param.Direction != ArgumentDirection.Ref)
				return false;
			// Outside Basic only by-value parameters remain, so a ref parameter is refused here.
			if (!IsBasic && param.Direction == ArgumentDirection.Ref)
				return false;
			if (param.FirstDetail == null)
				return true;
			TypeReferenceExpression type = param.FirstDetail as TypeReferenceExpression;
			if (type == null)
				return false;
			if (type.IsPointerType || type.IsGeneric || type.IsDynamic)
				return false;
			// Resolves the declaration of the type, so a named delegate type is refused as well.
			if (type.GetDeclaration() is IDelegateElement)
				return false;
			return true;
		}
		#endregion
		#region GetAvailableTargets
		/// <summary>
		/// Builds the sorted candidates for the method's parameters, searching every node of the
		/// active project, or the active file when there is no project; returns null with no
		/// parameters or no scope.
		/// </summary>
		MakeExtensionMethodItems GetAvailableTargets(LanguageElementCollection parameters) {
			if (parameters == null)
				return null;
			LanguageElement scope = GetScope();
			if (scope == null)
				return null;
			MakeExtensionMethodItems result = new MakeExtensionMethodItems();
			ProjectElement proj = CodeRush.Source.ActiveProject;
			if (proj != null)
				GetAvailableTargetsFromProject(parameters, result, proj);
			else
				GetAvailableTargetsFromScope(parameters, scope, result);
			if (result.Count == 0)
				AddItemsFromParameters(parameters, result, null);
			result.Sort();
			return result;
		}
		private void GetAvailableTargetsFromProject(LanguageElementCollection parameters, MakeExtensionMethodItems result, ProjectElement proj) {
			if (proj == null)
				return;
			// Each project node that is a LanguageElement is searched, with all results gathered
			// into the one collection.
			for (int i = 0; i < proj.NodeCount; i++) {
				LanguageElement element = proj.Nodes[i] as LanguageElement;
				if (element != null)
					GetAvailableTargetsFromScope(parameters, element, result);
			}
		}
		/// <summary>
		/// Makes one item per valid parameter, recording its declared position i, which
		/// GetParameterIndex later uses to find the matching call argument; Contains keeps out
		/// items the collection considers equal.
		/// </summary>
		private void AddItemsFromParameters(LanguageElementCollection parameters, MakeExtensionMethodItems result, TypeDeclaration classCandidate) {
			for (int i = 0; i < parameters.Count; i++) {
				Param param = (Param)parameters[i];
				if (!IsValidParam(param))
					continue;
				MakeExtensionMethodItem newItem = new MakeExtensionMethodItem(param, i, classCandidate);
				if (!result.Contains(newItem))
					result.Add(newItem);
			}
		}
		#endregion
		#region CanAddSubMenuItems
		/// <summary>
		/// Recomputes the targets and adds one submenu entry per target, labelled with the target
		/// and parameter names, or with the CreateNew text for a new target. With exactly one
		/// target it is preselected so Apply needs no submenu choice; no targets returns false and
		/// makes the refactoring unavailable.
		/// </summary>
		private bool CanAddSubMenuItems(DevExpress.CodeRush.StructuralParser.Method method, CheckContentAvailabilityEventArgs ea) {
			if (method == null || ea == null)
				return false;
			_SelectedTarget = null;
			_Targets = GetAvailableTargets(method.Parameters);
			if ((_Targets == null) || (_Targets.Count == 0))
				return false;
			if (_Targets.Count == 1)
				_SelectedTarget = _Targets[0];
			foreach (MakeExtensionMethodItem item in _Targets) {
				string name = String.Format(DevExpress.Refactor.Core.UI.MakeExtensionMethod.UseClass, item.TargetName, item.Name);
				if (item.IsNewTarget)
					name = String.Format(DevExpress.Refactor.Core.UI.MakeExtensionMethod.CreateNew, item.Name);
				ea.AddSubMenuItem(item.SubmenuIndex, name);
			}
			return true;
		}
		#endregion
		#region HasValidExpressions
		/// <summary>
		/// Checks that the body uses nothing left behind by the move: each expression is reduced to
		/// its leftmost qualifier, a base reference fails, and any resolved declaration in source
		/// outside the method fails. For example, a bare field name resolves to a field outside the
		/// method and returns false, while locals, parameters and members of referenced assemblies
		/// pass.
		/// </summary>
		private bool HasValidExpressions(DevExpress.CodeRush.StructuralParser.Method method) {
			if (method == null)
				return false;
			SourceTreeResolver resolver = new SourceTreeResolver();
			// The resolver is ended in the finally block, so it is also ended on each early
			// return.
			resolver.BeginResolve();
			try {
				foreach (LanguageElement element in new ElementEnumerable(method, true)) {
					Expression expression = element as Expression;
					if (expression == null)
						continue;
					// Expressions whose parent is a parameter of the signature are not checked.
					if (expression.Parent != null && expression.Parent is Param)
						continue;
					// Walks to the leftmost qualifier: for a.B.C(), the expression checked is a.
					while (expression != null && expression is IHasQualifier && ((IHasQualifier)expression).Qualifier != null)
						expression = ((IHasQualifier)expression).Qualifier;
					if (expression is BaseReferenceExpression)
						return false;
					if (expression != null) {
						if (!(expression.Parent != null && expression.Parent is Param)) {
							IElement declaration = resolver.GetDeclaration(expression);
							if (declaration != null) {
								IMethodElement declMethod = declaration as IMethodElement;
								// The location test applies to non-method declarations, to the
								// method itself (a recursive call), and to methods that are not
								// extensions; other extension methods are skipped because they can
								// be called from anywhere.
								if (declMethod == null || SourceModelUtils.DeclarationsMatch(resolver, declMethod, method) || !declMethod.IsExtensionMethod(resolver)) {
									SourceRange range = declaration.FirstNameRange;
									// Declarations in referenced assemblies or with an empty name
									// range pass; any other declaration must lie inside the
									// method's range.
									if (!(declaration.InReferencedAssembly || range.IsEmpty)) {
										if (!method.Range.Contains(range))
											return false;
									}
								}
							}
						}
					}
				}
			} finally {
				resolver.EndResolve();
			}
			return true;
		}
		#endregion
		#region IsExtensionMethod
		/// <summary>
		/// In Basic an Extension attribute decides it, and otherwise the test falls through to the
		/// first parameter being an ExtensionMethodParam.
		/// </summary>
		bool IsExtensionMethod(DevExpress.CodeRush.StructuralParser.Method method) {
			if (method == null)
				return false;
			if (IsBasic) {
				foreach (AttributeSection section in method.AttributeSections) {
					if (AttributesSectionContainExtension(section))
						return true;
				}
			}
			if (method.ParameterCount != 0 && method.Parameters[0] is ExtensionMethodParam)
				return true;
			return false;
		}
		#endregion
		#region IsValidMethod
		/// <summary>
		/// Rejects methods that cannot stand alone as a static member: abstract, constructors, the
		/// entry point, prototypes, overrides, virtual, event handlers, extern, explicit interface
		/// members, operators, DllImport methods, interface implementations and members, partial
		/// methods, and bodies that fail HasValidExpressions.
		/// </summary>
		private bool IsValidMethod(DevExpress.CodeRush.StructuralParser.Method method) {
			if (method == null)
				return false;
			if (method.IsAbstract)
				return false;
			if (method.IsConstructor)
				return false;
			if (method.IsMainProcedure())
				return false;
			if (method is DevExpress.CodeRush.StructuralParser.MethodPrototype)
				return false;
			if (method.IsOverride || method.IsVirtual || method.IsEventHandler() || method.IsExtern || method.IsExplicitInterfaceMember)
				return false;
			if (method.IsClassOperator)
				return false;
			if (method.HasDllImportAttribute)
				return false;
			if (SourceModelUtils.IsInterfaceImplementedMember(method))
				return false;
			if (method.Parent is IInterfaceElement)
				return false;
			// The body check resolves every expression, and it runs after the flag checks above.
			if (!HasValidExpressions(method))
				return false;
			if (method.IsPartial)
				return false;
			return true;
		}
		#endregion
		#region GetAvailability
		/// <summary>
		/// Each check starts from cleared state and returns false as soon as the host version,
		/// selection, method kind, body or caret position rules out the refactoring; the two method
		/// tests before the range arithmetic are null-safe, so _Method is non-null from that point
		/// on.
		/// </summary>
		private bool GetAvailability(CheckContentAvailabilityEventArgs ea) {
			ClearFields();
			if (ea == null)
				return false;
			// Host versions older than the one named are refused.
			if (!CodeRush.VSSettings.VersionAtLeast(DevExpress.CodeRush.Core.VisualStudioVersion.VS2008))
				return false;
			_Method = GetActiveMethod(ea.Element);
			// With a selection present, it must be exactly the method's name.
			if (ea.SelectionExists && !IsValidSelection(_Method, ea.SelectionRange))
				return false;
			if (IsExtensionMethod(_Method))
				return false;
			if (!IsValidMethod(_Method))
				return false;
			// Without a selection, the caret must lie between the start of the declaration and the
			// end of the name: on a modifier, the return type or the name, but not in the
			// parameter list or body.
			SourceRange methodNameStart = new SourceRange(_Method.Range.Start, _Method.NameRange.End);
			if (!ea.SelectionExists && !methodNameStart.Contains(ea.Caret))
				return false;
			// A fresh helper per check, used by the namespace import steps during the refactoring.
			_UsedNamespaceHelper = new UsedNamespaceHelper();
			_UsedNamespaceHelper.Clear();
			return CanAddSubMenuItems(_Method, ea);
		}
		#endregion
		#region Apply
		/// <summary>
		/// Only starts the target picker; the actual edit runs when the picker reports a location.
		/// For a new target the picker starts at the outermost type that contains the method, in
		/// the active view; for an existing target it starts at the first child of that type, in
		/// its own document.
		/// </summary>
		private void Apply(ApplyContentEventArgs ea) {
			if (_SelectedTarget == null) {
				if (ea.SelectedSubMenuItem == null)
					return;
				// With several targets the chosen submenu item's name is the key into _Targets.
				_SelectedTarget = _Targets[ea.SelectedSubMenuItem.Name];
			}
			if (_SelectedTarget == null)
				throw new NullReferenceException(String.Format("{0}: Selected target null.", DevExpress.Refactor.Core.UI.MakeExtensionMethod.Name));
			if (_Method == null)
				return;
			LanguageElement pickerTarget = null;
			DevExpress.CodeRush.Core.TextView textView = null;
			if (_SelectedTarget.IsNewTarget) {
				pickerTarget = _Method.GetParentClassInterfaceStructOrModule();
				// Climbs out of nested types so the new class is placed beside the top-level type.
				while (pickerTarget.Parent is DevExpress.CodeRush.StructuralParser.ITypeElement)
					pickerTarget = pickerTarget.Parent;
				textView = CodeRush.TextViews.Active;
			}
			else {
				pickerTarget = _SelectedTarget.TargetType.FirstChild;
				textView = GetTextView(_SelectedTarget.TargetType);
			}
			if (textView == null || pickerTarget == null)
				return;
			tpMakeExtensionMethod.Start(textView, pickerTarget, InsertCode.UsePicker);
			// The provider stays active while the picker runs; it is deactivated in Refactor's
			// finally block or on cancel.
			rpMakeExtensionMethod.Activate();
		}
		#endregion
		#region AddVBExtensionAttribute
		/// <summary>
		/// Basic marks an extension with an Extension attribute on the method instead of a this
		/// parameter.
		/// </summary>
		private void AddVBExtensionAttribute(DevExpress.CodeRush.StructuralParser.Method method) {
			AttributeSection section = new AttributeSection();
			DevExpress.CodeRush.StructuralParser.Attribute attr = new DevExpress.CodeRush.StructuralParser.Attribute();
			attr.Name = "Extension";
			section.AddAttribute(attr);
			section.SetTarget(method);
			method.AddAttributeSection(section);
		}
		#endregion
		#region SetExtensionParam
		/// <summary>
		/// Moves the chosen parameter to the front, finding it by reference in the method's list.
		/// Outside Basic, a new ExtensionMethodParam with the same type, name and direction is
		/// inserted at index 0; in Basic, the original parameter goes back at index 0. For example,
		/// Foo(int a, string s) with s chosen becomes Foo(this string s, int a).
		/// </summary>
		void SetExtensionParam(MakeExtensionMethodItem item, DevExpress.CodeRush.StructuralParser.Method method) {
			if (item == null)
				return;
			if (method == null)
				return;
			Param itemParam = null;
			foreach (Param param in method.Parameters) {
				if (param == item.Parameter) {
					itemParam = param;
					method.Parameters.Remove(param);
					break;
				}
			}
			if (!IsBasic) {
				ExtensionMethodParam newFirstParam = new ExtensionMethodParam(item.Parameter.MemberType, item.Name);
				newFirstParam.Direction = itemParam.Direction;
				method.Parameters.Insert(0, newFirstParam);
			}
			else
				method.Parameters.Insert(0, itemParam);
		}
		#endregion
		#region GetNewMethod
		/// <summary>
		/// Changes the parsed method in place rather than a copy, and returns that same object: it
		/// becomes public, static outside Basic, and unsafe when its containing type is unsafe.
		/// </summary>
		DevExpress.CodeRush.StructuralParser.Method GetNewMethod(MakeExtensionMethodItem item, DevExpress.CodeRush.StructuralParser.Method method, int referencesCount, string methodName) {
			SetExtensionParam(item, method);
			if (IsBasic)
				AddVBExtensionAttribute(method);
			method.Visibility = MemberVisibility.Public;
			method.IsStatic = !IsBasic;
			// With call sites present the name is wrapped by MultiLink, the same marker
			// ConvertToExtensionReference puts on rewritten calls, and Refactoring later searches
			// for it as a linked identifier.
			method.Name = (referencesCount > 0) ? DXConstants.TextCommands.MultiLink(methodName) : methodName;
			// The method is still attached to its original type here, so this is the type it is
			// being moved out of.
			DevExpress.CodeRush.StructuralParser.TypeDeclaration methodParent = method.GetParentClassInterfaceStructOrModule() as DevExpress.CodeRush.StructuralParser.TypeDeclaration;
			if ((methodParent != null) && (methodParent.IsUnsafe))
				method.IsUnsafe = true;
			return method;
		}
		#endregion
		#region GetChangeMethodWithNewClass
		/// <summary>
		/// Generates a whole new static class (a Module in Basic) named after the target, holding
		/// the method and its doc comment, as one insertion at the picker point in the method's
		/// file. It copies the visibility of the original containing type, or uses Public when
		/// there is none; returns null without an item, method, insertion point or file name.
		/// </summary>
		FileChange GetChangeMethodWithNewClass(MakeExtensionMethodItem item, DevExpress.CodeRush.StructuralParser.Method method, SourcePoint insertionPoint) {
			if (item == null)
				return null;
			if (method == null)
				return null;
			if (insertionPoint.IsEmpty)
				return null;
			string fileName = method.FileNode.Name;
			if (string.IsNullOrEmpty(fileName))
				return null;
			string extensionClassName = item.TargetName;
			DevExpress.CodeRush.StructuralParser.TypeDeclaration extensionClass = null;
			if (!IsBasic) {
				extensionClass = new DevExpress.CodeRush.StructuralParser.Class(extensionClassName);
				extensionClass.IsStatic = true;
			}
			else
				extensionClass = new Module(extensionClassName);
			MemberVisibility extensionClassVisib = MemberVisibility.Public;
			DevExpress.CodeRush.StructuralParser.TypeDeclaration typeDecl = method.GetParentClassInterfaceStructOrModule() as DevExpress.CodeRush.StructuralParser.TypeDeclaration;
			if (typeDecl != null)
				extensionClassVisib = typeDecl.Visibility;
			extensionClass.Visibility = extensionClassVisib;
			if (method.DocComment != null)
				extensionClass.AddNode(method.DocComment);
			extensionClass.AddNode(method);
			// Inserted before the next type: the code generator ends the class with no line terminator.
			string classCode = CodeRush.StrUtil.AddLineTerminatorIfNecessery(CodeRush.Language.GenerateElement(extensionClass));
			return new FileChange(fileName, new SourceRange(insertionPoint), classCode);
		}
		#endregion
		#region GetChangeForNewMethod
		/// <summary>
		/// Builds the insertion of the transformed method: a new target delegates to the class
		/// builder, otherwise the doc comment and method text go at the picker point in the target
		/// type's file.
		/// </summary>
		private FileChange GetChangeForNewMethod(MakeExtensionMethodItem item, DevExpress.CodeRush.StructuralParser.Method method, DevExpress.CodeRush.PlugInCore.TargetPickerLocation location, int referencesCount, string methodName) {
			if (item == null || method == null)
				return null;
			DevExpress.CodeRush.StructuralParser.Method dummyMethod = GetNewMethod(item, method, referencesCount, methodName);
			if (item.IsNewTarget)
				return GetChangeMethodWithNewClass(item, dummyMethod, location.InsertionPoint);
			string methodInsertBefore = String.Empty;
			// With no element below the picker location, the text starts with a line break and its
			// final line terminator is removed.
			if (location.BottomElement == null)
				methodInsertBefore = Environment.NewLine;
			// dummyMethod is the same object as method, so this doc comment is the original's.
			if (method.DocComment != null)
				methodInsertBefore += CodeRush.Language.GenerateElement(dummyMethod.DocComment);
			methodInsertBefore += CodeRush.Language.GenerateElement(dummyMethod);
			if (location.BottomElement == null)
				methodInsertBefore = CodeRush.StrUtil.RemoveLastLineTerminator(methodInsertBefore);
			return new FileChange(item.TargetType.FileNode.Name, new SourceRange(location.InsertionPoint), methodInsertBefore);
		}
		#endregion
		#region GetArgs
		/// <summary>
		/// Returns the argument list of a call statement or call expression, after first rewriting
		/// any argument that is itself one of the found references; nested calls such as Foo(Foo(x,
		/// 1), 2) are converted from the inside out. Other reference kinds give null.
		/// </summary>
		ExpressionCollection GetArgs(LanguageElement reference, LanguageElementCollection references, string methodName, MakeExtensionMethodItem item) {
			if (reference == null)
				return null;
			ExpressionCollection args = null;
			if (reference is MethodCall)
				args = ((MethodCall)reference).Arguments;
			if (reference is MethodCallExpression)
				args = ((MethodCallExpression)reference).Arguments;
			if (args == null)
				return null;
			for (int i = 0; i < args.Count; i++) {
				LanguageElement arg = args[i];
				if (arg != null && references.Contains(arg))
					ConvertToExtensionReference(ref arg, references, methodName, item);
			}
			return args;
		}
		private void ConvertToExtensionReference(ref LanguageElement reference, LanguageElementCollection references, string methodName, MakeExtensionMethodItem item) {
			Expression obj;
			ConvertToExtensionReference(ref reference, references, methodName, item, out obj);
		}
		/// <summary>
		/// Turns a call into extension form: the argument for the extended parameter becomes the
		/// receiver and is removed from the list, so Foo(x, 1) with index 0 becomes x.Foo(1). A
		/// named argument gives up its value, and casts and operator expressions are parenthesized,
		/// as in (a + b).Foo(1).
		/// </summary>
		private void ConvertToExtensionReference(ref LanguageElement reference, LanguageElementCollection references, string methodName, MakeExtensionMethodItem item, out Expression qualifier) {
			ExpressionCollection args = GetArgs(reference, references, methodName, item);
			qualifier = null;
			int paramIndex = GetParameterIndex(args, item);
			if (args != null && args.Count > paramIndex) {
				qualifier = args[paramIndex];
				if (qualifier is AttributeVariableInitializer)
					qualifier = ((AttributeVariableInitializer)qualifier).RightSide;
				if (qualifier is IConditionalTypeCast || qualifier is IOperatorExpression)
					qualifier = new ParenthesizedExpression(qualifier);
				IPrimitiveExpression primitiveQualifier = qualifier as IPrimitiveExpression;
				// A null literal cannot be a receiver, so it stays in the list and the call is
				// qualified with the target type instead: Foo(null, 1) becomes Target.Foo(null,
				// 1).
				if (primitiveQualifier != null && primitiveQualifier.IsNullLiteral) {
					string targetFullName = item.TargetFullName;
					if (String.IsNullOrEmpty(targetFullName))
						targetFullName = item.TargetName;
					qualifier = new SnippetExpression(CodeRush.Source.StripNamespace(reference.FileNode, targetFullName));
				}
				else
					args.RemoveAt(paramIndex);
				((IHasQualifier)reference).Qualifier = new MethodReferenceExpression(qualifier, DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(methodName), SourceRange.Empty);
				return;
			}
			// With no matching argument (for example a method reference without arguments), the
			// reference is replaced by the target name qualified with the linked method name.
			reference = new QualifiedElementReference(new ElementReferenceExpression(item.TargetName), DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(methodName), SourceRange.Empty);
		}
		#endregion
		#region FillChangeForReference
		/// <summary>
		/// Emits one change replacing the original reference text with the regenerated call, under
		/// the method's new name.
		/// </summary>
		void FillChangeForReference(LanguageElement reference, LanguageElementCollection references, FileChangeCollection changes, string methodName, MakeExtensionMethodItem item) {
			if (reference == null)
				return;
			if (changes == null)
				return;
			if (item == null)
				return;
			if (string.IsNullOrEmpty(methodName))
				return;
			// File and range are taken before conversion, because the conversion may replace the
			// reference object.
			string fileName = reference.FileNode.Name;
			SourceRange sourceRange = reference.Range;
			reference.Name = methodName;
			Expression qualifier;
			ConvertToExtensionReference(ref reference, references, methodName, item, out qualifier);
			AddTypeCastForTypeCharacterDefinedParameter(reference, qualifier, item);
			string refCode = CodeRush.Language.GenerateElement(reference);
			// A Basic statement cannot begin with a literal, so a call whose receiver is a
			// primitive expression gets a Call prefix.
			if (IsBasic && qualifier is PrimitiveExpression && reference is MethodCall)
				refCode = "Call " + refCode;
			refCode = CodeRush.StrUtil.RemoveLastLineTerminator(refCode);
			changes.Add(new FileChange(fileName, sourceRange, refCode));
		}
		#endregion
		#region AddTypeCastForTypeCharacterDefinedParameter
		/// <summary>
		/// Only in Basic, when the parameter's type was written with a type character and the
		/// receiver is a literal: the literal is wrapped in CType to the same type without the type
		/// character, so 5.Foo() becomes a cast of 5 to Integer for a parameter declared as a%. The
		/// loop walks down the qualifier chain to the slot holding the literal.
		/// </summary>
		void AddTypeCastForTypeCharacterDefinedParameter(LanguageElement reference, Expression qualifier, MakeExtensionMethodItem item) {
			if (!IsBasic)
				return;
			if (!(qualifier is DevExpress.CodeRush.StructuralParser.PrimitiveExpression))
				return;
			TypeReferenceExpression type = item.Parameter.MemberTypeReference;
			if (type == null || !type.IsTypeCharacter)
				return;
			TypeReferenceExpression newType = type.Clone() as TypeReferenceExpression;
			newType.IsTypeCharacter = false;
			Expression typeCast = new CTypeExpression(newType, qualifier);
			for (IHasQualifier typedReferece = reference as IHasQualifier; typedReferece != null; typedReferece = typedReferece.Qualifier as IHasQualifier)
				if (typedReferece.Qualifier == qualifier) {
					typedReferece.Qualifier = typeCast;
					break;
				}
		}
		#endregion
		#region GetParameterIndex
		/// <summary>
		/// Finds a named argument whose name equals the parameter's, such as Foo(s: "x", a: 1) with
		/// s declared at index 1 giving 0; with no arguments, an older host version or no such
		/// named argument, the declared position is used.
		/// </summary>
		int GetParameterIndex(ExpressionCollection args, MakeExtensionMethodItem item) {
			if (args == null)
				return item.Index;
			if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
				return item.Index;
			for (int i = 0; i < args.Count; i++) {
				AttributeVariableInitializer namedExpression = args[i] as AttributeVariableInitializer;
				if (namedExpression == null || namedExpression.LeftSide == null || namedExpression.LeftSide.Name != item.Name)
					continue;
				return i;
			}
			return item.Index;
		}
		#endregion
		#region FillChangesForReferenses
		/// <summary>
		/// Rewrites each found reference and, for an existing target, queues an import of the
		/// target type's namespace for the reference's file when the namespaces differ.
		/// </summary>
		void FillChangesForReferenses(LanguageElementCollection references, FileChangeCollection changes, string methodName, MakeExtensionMethodItem item, DevExpress.CodeRush.StructuralParser.Method method, StringCollection namespaceReferences) {
			if (references == null)
				return;
			if (changes == null)
				return;
			if (item == null)
				return;
			if (string.IsNullOrEmpty(methodName))
				return;
			foreach (LanguageElement reference in references) {
				LanguageElement methodRef = FindReference(method, reference);
				if (methodRef == null)
					continue;
				FillChangeForReference(methodRef, references, changes, methodName, item);
				if (!item.IsNewTarget)
					AddNamespaceIfDifferent(item.TargetType, reference, namespaceReferences);
			}
		}
		/// <summary>
		/// Returns the first element inside the method whose declaration matches the reference,
		/// using a new resolver for each element, or the reference itself when none matches.
		/// </summary>
		DevExpress.CodeRush.StructuralParser.LanguageElement FindReference(DevExpress.CodeRush.StructuralParser.Method method, LanguageElement reference) {
			if (method == null)
				return null;
			if (reference == null)
				return null;
			foreach (LanguageElement element in new ElementEnumerable(method, true)) {
				if (SourceModelUtils.DeclarationsMatch(new SourceTreeResolver(), reference, element))
					return element;
			}
			return reference;
		}
		#endregion
		#region AddNamespaceIfNeeded
		/// <summary>
		/// Queues a generated import directive unless the helper reports the file already has that
		/// namespace; nothing is written to the file here.
		/// </summary>
		void AddNamespaceIfNeeded(string usingFullName, SourceFile file, StringCollection namespaceReferences) {
			if (namespaceReferences == null)
				return;
			if (file == null)
				return;
			if (string.IsNullOrEmpty(usingFullName))
				return;
			if (_UsedNamespaceHelper.IsFileContainsNamespace(file, usingFullName))
				return;
			// Each goes on a line of its own: the code generator ends the directive with no line terminator.
			string namespaceReference = CodeRush.StrUtil.AddLineTerminatorIfNecessery(CodeRush.Language.GenerateElement(new NamespaceReference(usingFullName)));
			namespaceReferences.Add(namespaceReference);
		}
		#endregion
		#region AddNamespaceReferencesChanges
		void AddNamespaceReferencesChanges(SourceFile file, FileChangeCollection changes, StringCollection namespaceReferences) {
			if (file == null)
				return;
			if (changes == null)
				return;
			if (namespaceReferences == null || namespaceReferences.Count == 0)
				return;
			StringBuilder namespaceText = new StringBuilder();
			SourcePoint insertionPoint = _UsedNamespaceHelper.GetNamespaceInsertionPoint(file);
			if (insertionPoint.Line != 1 || insertionPoint.Offset != 1)
				namespaceText.Append(Environment.NewLine);
			foreach (string namespaceRef in namespaceReferences)
				namespaceText.Append(namespaceRef);
			FileChange change = new FileChange(file.Name, new SourceRange(insertionPoint), namespaceText.ToString());
			if (!changes.Contains(change))
				changes.Insert(0, change);
		}
		#endregion
		#region AddNamespaceIfDifferent
		/// <summary>
		/// Imports the source's namespace into the target's file only when both have a parent
		/// namespace and the full names differ.
		/// </summary>
		private void AddNamespaceIfDifferent(LanguageElement source, LanguageElement target, StringCollection namespaceReferences) {
			if (source == null)
				return;
			if (target == null)
				return;
			Namespace sourceNamespace = source.GetParentNamespace();
			Namespace targetNamespace = target.GetParentNamespace();
			if (sourceNamespace == null || targetNamespace == null || sourceNamespace.FullName == targetNamespace.FullName)
				return;
			SourceFile file = target.FileNode;
			if (file == null)
				return;
			AddNamespaceIfNeeded(sourceNamespace.FullName, file, namespaceReferences);
		}
		#endregion
		#region AddNamespacesFromMethodToTarget
		/// <summary>
		/// For an existing target, carries every import of the method's file over to the target's
		/// file so the moved body's names still resolve, plus the method's own namespace; a new
		/// target needs none because the new class stays in the same file.
		/// </summary>
		void AddNamespacesFromMethodToTarget(DevExpress.CodeRush.StructuralParser.Method method, MakeExtensionMethodItem item, StringCollection namespaceReferences) {
			if (method == null)
				return;
			if (item == null)
				return;
			if (item.IsNewTarget)
				return;
			string[] namespaces = _UsedNamespaceHelper.GetNamespaces(method.FileNode);
			if (namespaces == null)
				return;
			SourceFile targetFile = item.TargetType.FileNode;
			if (targetFile == null)
				return;
			foreach (string usingFullName in namespaces)
				AddNamespaceIfNeeded(usingFullName, targetFile, namespaceReferences);
			AddNamespaceIfDifferent(method, item.TargetType, namespaceReferences);
		}
		#endregion
		#region DeleteOldMethod
		void DeleteOldMethod(DevExpress.CodeRush.StructuralParser.Method method, FileChangeCollection changes) {
			SourcePoint endPoint = method.Range.End;
			SourcePoint startPoint = method.Range.Start;
			if (method.NextSibling != null)
				endPoint = method.NextSibling.Range.Start;
			foreach (AttributeSection section in method.AttributeSections) {
				SourceRange range = section.Range;
				if (range.StartsBefore(startPoint.Line, startPoint.Offset))
					startPoint = section.Range.Start;
			}
			if (method.CommentCount > 0) {
				foreach (Comment comment in method.Comments) {
					SourceRange range = comment.Range;
					if (range.StartsBefore(startPoint.Line, startPoint.Offset))
						startPoint = comment.Range.Start;
				}
			}
			if (method.DocComment != null) {
				SourceRange range = method.DocComment.Range;
				if (range.StartsBefore(startPoint.Line, startPoint.Offset))
					startPoint = method.DocComment.Range.Start;
			}
			changes.Add(new FileChange(method.FileNode.Name, new SourceRange(startPoint, endPoint), string.Empty));
		}
		#endregion
		#region Refactor
		/// <summary>
		/// Runs the whole edit inside one multi-file compound action and one linked identifier
		/// group. Exceptions are logged rather than rethrown, and the finally block always closes
		/// both, deactivates the provider and clears the fields, whether the edit succeeded,
		/// returned early or failed.
		/// </summary>
		void Refactor(MakeExtensionMethodItem item, DevExpress.CodeRush.PlugInCore.TargetPickerLocation location, DevExpress.CodeRush.StructuralParser.Method method) {
			if (method == null)
				return;
			if (item == null)
				return;
			DevExpress.ZenmeRix.TextBuffers.ICompoundAction compAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpMakeExtensionMethod.ProviderName, true);
			IMultiLidContainerGroup group = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try {
				Refactoring(item, location, method);
			}
			catch (Exception ex) {
				Log.SendException(rpMakeExtensionMethod.ProviderName, ex);
			}
			finally {
				group.Close();
				compAction.Close();
				rpMakeExtensionMethod.Deactivate();
				ClearFields();
			}
		}
		#endregion
		#region Refactoring
		void Refactoring(MakeExtensionMethodItem item, DevExpress.CodeRush.PlugInCore.TargetPickerLocation location, DevExpress.CodeRush.StructuralParser.Method method) {
			if (item == null)
				return;
			if (location == null)
				return;
			if (method == null)
				return;			
			SourceFile file = CodeRush.Source.ActiveSourceFile;
			ReferenceSearcher referenceSearcher = new ReferenceSearcher();
			// References are collected before any text changes, with the active source file passed
			// as the scope.
			LanguageElementCollection references = referenceSearcher.FindReferences(file, method);
			FileChangeCollection changes = new FileChangeCollection();
			SourcePoint insertionPoint = location.InsertionPoint;
			SourcePoint oldMethodPoint = method.Range.Start;
			// Both points are bound to their documents before the edits so they can still be used
			// once the changes are applied; the bindings are removed near the end.
			insertionPoint.BindToCode(CodeRush.Documents.ActiveTextDocument);
			DevExpress.CodeRush.Core.TextDocument document = null; 
			if (method.FileNode != null)
				document = CodeRush.Documents.GetTextDocument(method.FileNode.Name);
			if (document != null)
				oldMethodPoint.BindToCode(document);
			StringCollection namespaceReferences = new StringCollection();
			// The deletion is queued first; all changes are applied together later.
			DeleteOldMethod(method, changes);
			AddNamespacesFromMethodToTarget(method, item, namespaceReferences);
			string methodName = method.Name;
			// An existing target gets a name made unique within that type; a new target keeps the
			// original name.
			if (!item.IsNewTarget)
				methodName = DevExpress.Refactor.Core.NamingHeuristics.MakeUniqueName(item.TargetType, method.Name);
			FillChangesForReferenses(references, changes, methodName, item, method, namespaceReferences);
			// The reference count decides whether the new name is wrapped by MultiLink.
			FileChange change = GetChangeForNewMethod(item, method, location, references.Count, methodName);
			if (change == null)
				return;
			changes.Add(change);
			if (IsBasic && item.IsNewTarget)
				AddNamespaceIfNeeded(STR_SystemRuntimeCompilerServices, file, namespaceReferences);
			AddNamespaceReferencesChanges(file, changes, namespaceReferences);
			// Applies all queued deletions, insertions and rewrites together, then reparses and
			// syncs project symbols so the new method can be found.
			CodeRush.File.ApplyChanges(changes, true, true);
			CodeRush.Source.ParseIfTextChanged();
			CodeRush.Source.ActiveProject.SyncProjectSymbolsAfterWait();
			DevExpress.CodeRush.Core.TextView tv = CodeRush.TextViews.Active;
			// Looks for the new name's linked identifier from the insertion point to the bottom
			// line of the active view.
			ILinkedIdentifier newMethodIdentifier = FindFirstLink(new SourceRange(insertionPoint, new SourcePoint(tv.GetBottomLine(), 1)), methodName);
			if (document != null)
				CodeRush.Markers.Drop(document, oldMethodPoint, MarkerStyle.Selection);
			insertionPoint.RemoveAllBindings();
			oldMethodPoint.RemoveAllBindings();
			if (newMethodIdentifier == null)
				return;
			// Selects the new name from its end back to its start; nothing is selected when no
			// linked identifier was found.
			tv.Selection.Set(newMethodIdentifier.Range.End, newMethodIdentifier.Range.Start);
		}
		#endregion
		#region FindFirstLink
		/// <summary>
		/// Returns the first linked identifier in the range whose text equals the name; logs a
		/// warning when the range holds none at all, and returns null when none matches.
		/// </summary>
		private ILinkedIdentifier FindFirstLink(SourceRange variableRange, string name) {
			ILinkedIdentifier[] lidArr = CodeRush.LinkedIdentifiers.ActiveStorage.Find (variableRange);
			if (lidArr == null || lidArr.Length == 0) {
				Log.SendWarning("Unable to find linked identifier.");
				return null;
			}
			foreach (ILinkedIdentifier lid in lidArr) {
				if (lid.Text == name)
					return lid;
			}
			return null;
		}
		#endregion
		#region rpMakeExtensionMethod_LanguageSupported
		private void rpMakeExtensionMethod_LanguageSupported(LanguageSupportedEventArgs ea) {
			// The provider is offered only for C# and Basic.
			ea.Handled = ea.LanguageID == "CSharp" ||
				ea.LanguageID == "Basic";
		}
		#endregion
		#region rpMakeExtensionMethod_CheckAvailability
		private void rpMakeExtensionMethod_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			// Availability is recomputed on every check, which also refreshes the shared fields.
			ea.Available = GetAvailability(ea);
		}
		#endregion
		#region rpMakeExtensionMethod_Apply
		private void rpMakeExtensionMethod_Apply(object sender, ApplyContentEventArgs ea) {
			Apply(ea);
		}
		#endregion
		#region tpMakeExtensionMethod_TargetSelected
		private void tpMakeExtensionMethod_TargetSelected(object sender, TargetSelectedEventArgs ea) {
			// Passes the picked location together with the target and method stored by the
			// availability check and Apply.
			Refactor(_SelectedTarget, ea.Location, _Method);
		}
		#endregion
		#region tpMakeExtensionMethod_Canceled
		private void tpMakeExtensionMethod_Canceled(object sender, EventArgs e) {
			// Cancelling the picker deactivates the provider and drops the stored state, as a
			// finished refactoring does.
			rpMakeExtensionMethod.Deactivate();
			ClearFields();
		}
		#endregion
	}
}
