using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.CodeDom;
using System.Text;

using EnvDTE;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;
using EnvDTE80;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Common;
using System.ComponentModel;
using DevExpress.ZenmeRix.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Threading;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Implements both the service interface and the engine interface. The smart-tag members
	/// forward to the separate engine held in the static _Engine when one is set.
	/// </summary>
	public class RefactoringServices : Service, IRefactoringService, IRefactoringEngine {
		/// <summary>
		/// Used as the service name, as the name passed to the loader's DemandService, and as the
		/// key for looking up refactoring plug-in extensions in Providers.
		/// </summary>
		public const string ExtensionName = "Refactoring";

		/// <summary>
		/// Shared by all instances. Set through the Engine setter, which accepts a first value or a
		/// null reset but refuses to replace one engine with another.
		/// </summary>
		private static IRefactoringEngine _Engine;

		/// <summary>
		/// Holds at most one picker at a time: ActivatePicker sets it and DeactivatePicker clears
		/// it.
		/// </summary>
		private PickerBase _ActivePicker;
		/// <summary>
		/// Written only by the obsolete StoreInsertionPoint and cleared by CleanUpInsertionPoint.
		/// </summary>
		private EnvDTE.EditPoint _InsertionPoint;

		/// <summary>
		/// _ActiveRefactoring and _ActivatedCount together act as a nesting counter for one
		/// provider. For example, activating the same provider twice and deactivating it once
		/// leaves the count at 1 and the provider still active.
		/// </summary>
		private RefactoringProviderBase _ActiveRefactoring;
		private int _ActivatedCount;
		/// <summary>
		/// Only MenuActivated and MenuDeactivated change this flag. No counting is done, so one
		/// deactivation clears any number of activations.
		/// </summary>
		private bool _IsMenuActive;
		private bool _SuppressActionHints;
		private SmartTagProviderBase _RefactoringSmartTagProvider;

		internal RefactoringServices() { }

		#region IService
		/// <summary>
		/// Makes this instance reachable as the refactoring service through ParserServices for as
		/// long as the service lives. FinalizeService undoes this.
		/// </summary>
		protected override internal void InitializeService(InitializeCause cause) {
			ParserServices.RegisterRefactoringService(this);
		}
		protected override internal void FinalizeService(FinalizeCause cause) {
			ParserServices.UnregisterRefactoringService();
		}
		protected override internal string Name {
			get { return ExtensionName; }
		}
		#endregion

		#region Internal Properties
		/// <summary>
		/// When no engine is set, asks the loader to demand this service by ExtensionName and logs
		/// if the result carries the Failed flag. The getter then returns whatever _Engine holds,
		/// which is still null if the demand did not assign it.
		/// </summary>
		internal static IRefactoringEngine Engine {
			get {
				if (_Engine == null) {
					DemandResult result = CodeRush.LoaderEngine.DemandService(ExtensionName);
					// The result is a flag set, so the Failed bit is masked out rather than
					// compared for equality.
					if((result & DemandResult.Failed) == DemandResult.Failed)
						Log.SendErrorWithStackTrace("Attempt to demand RefactoringEngine has failed.");
				}

				return _Engine;
			}
			set {
				// A null value always passes, so the engine can be cleared and later set again.
				// Only a non-null value over a non-null engine throws.
				if (_Engine != null && value != null)
					throw new InvalidOperationException("RefactoringServices.Engine is already set.");
				
				_Engine = value;
			}
		}
		#endregion

		#region Internal methods

		/// <summary>
		/// Matches a method call by qualifier name and argument count, and only when the call is
		/// unqualified (level 1) or qualified by nothing but `this` (level 2 with a this-reference
		/// at level 1). For example, with name "Foo" and count 2, `Foo(a, b)` and `this.Foo(a, b)`
		/// match, while `other.Foo(a, b)` is level 2 without `this` and does not.
		/// </summary>
		private bool CheckMethod(LanguageElement element, string name, int count) {
			MethodCall AsMethod = element as MethodCall;
			if (AsMethod != null && AsMethod.Qualifier != null) {
				Expression Qualifier1 = AsMethod.Qualifier.GetByLevel(1);
				if (AsMethod.Qualifier.Name == name && AsMethod.Arguments.Count == count) {
					if (AsMethod.Qualifier.Level == 1 || 
						(AsMethod.Qualifier.Level == 2 && Qualifier1 is ThisReferenceExpression))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Matches `new T(...)` by the written type name and the exact argument count. For example,
		/// "Point" with 2 matches `new Point(1, 2)` but not `new Point()`. A creation with no
		/// object type or no argument collection never matches.
		/// </summary>
		private bool CheckObjectCreationExpression(LanguageElement element, string name, int count) {
			ObjectCreationExpression AsCreationExpression = element as ObjectCreationExpression;
			
			if (AsCreationExpression == null || AsCreationExpression.Arguments == null) return false;

			if (AsCreationExpression.ObjectType != null && 
				AsCreationExpression.ObjectType.Name == name &&
				AsCreationExpression.Arguments.Count == count)
				return true;
			return false;
		}

		/// <summary>
		/// Recognises a delegate creation: an object creation with exactly one argument that is a
		/// plain element reference named methodName. For example, `new EventHandler(OnClick)`
		/// matches "OnClick". The delegate type itself is only required to be present; its name is
		/// not checked.
		/// </summary>
		private bool CheckDelegateCreationExpression(LanguageElement element, string methodName) {
			if (element == null || !(element is ObjectCreationExpression))
			 return false;
			ObjectCreationExpression AsCreationExpression = element as ObjectCreationExpression;

			if (AsCreationExpression.ObjectType != null && AsCreationExpression.Arguments != null && AsCreationExpression.Arguments.Count == 1 && AsCreationExpression.Arguments[0] is ElementReferenceExpression) {
				ElementReferenceExpression AsMethodReference = (ElementReferenceExpression) AsCreationExpression.Arguments[0];

				if (AsMethodReference.Name != null && AsMethodReference.Name == methodName)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Each expression in the list is added before the expressions found beneath it, so with
		/// drillDown the result lists a parent before its nested expressions. Without drillDown
		/// only the nodes in the list itself are considered.
		/// </summary>
		public ExpressionCollection CollectExpressionsInNodes(NodeList nodes, bool drillDown) {
			ExpressionCollection Result = new ExpressionCollection();

			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;

				if (AsNode is Expression)
					Result.Add(AsNode as Expression);

				if (drillDown)
					Result.AddRange(CollectExpressions(AsNode, drillDown));
			}
			return Result;
		}

		/// <summary>
		/// A matching creation is added and then only its detail nodes are searched, so a matching
		/// creation nested there (for example as an argument) follows its parent in the result. A
		/// node that does not match is searched through the public method, which covers both its
		/// detail and child nodes.
		/// </summary>
		private ArrayList FindAllObjectCreationExpressionsInNodes(NodeList nodes, string name, int parameters) {

			ArrayList Result = new ArrayList();
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;

				if (AsNode != null) {
					if (AsNode is ObjectCreationExpression) {
						ObjectCreationExpression AsCreationExpression = AsNode as ObjectCreationExpression;
						if (CheckObjectCreationExpression(AsCreationExpression, name, parameters)) {
							Result.Add(AsCreationExpression);
							Result.AddRange(FindAllObjectCreationExpressionsInNodes(AsCreationExpression.DetailNodes, name, parameters));
							continue;
						}
					}
					Result.AddRange(FindAllObjectCreationExpressions(AsNode, name, parameters));
				}
			}

			return Result;
		}

		/// <summary>
		/// Namespace references are collected without looking inside them. Other nodes are entered
		/// only when recursive is true, so a non-recursive search sees just the nodes in the list.
		/// </summary>
		private LanguageElementCollection FindAllNamespaceReferencesInNodes(NodeList nodes, bool recursive)
		{
			LanguageElementCollection Result = new LanguageElementCollection();

			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;

				if (AsNode != null) {
					if (AsNode is NamespaceReference)
						Result.Add(AsNode);
					else if (recursive) 
						Result.AddRange(FindAllNamespaceReferences(AsNode, recursive));
				}
			}
			return Result;
		}

		/// <summary>
		/// Any BaseVariable counts as a declaration and is not searched further. Every other node
		/// is searched through the public method.
		/// </summary>
		private LanguageElementCollection FindAllLocalDeclarationsInNodes(NodeList nodes) {

			LanguageElementCollection Result = new LanguageElementCollection();
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;
				if (AsNode != null) {
					if (AsNode is BaseVariable)
						Result.Add(AsNode);
					else 
						Result.AddRange(FindAllLocalDeclarations(AsNode));
				}
			}
	
			return Result;
		}

		/// <summary>
		/// A node that is itself an unqualified, visible reference with the declaration's name is
		/// added. Any other node is used as a new scope for the reference searcher through
		/// FindAllLocalReferences, so below the first level the searcher's rules decide, not
		/// IsReferenceToLocal.
		/// </summary>
		private ArrayList FindAllLocalReferencesInNodes(NodeList nodes, LanguageElement element) {

			ArrayList Result = new ArrayList();
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;
				if (IsReferenceToLocal(element, AsNode)) {
					Result.Add(AsNode);
				}
				else {
					Result.AddRange(FindAllLocalReferences(AsNode, element));
				}
			}

			return Result;
		}

		/// <summary>
		/// Primitive expressions are compared by Name against the given text. A match is added and
		/// not searched further. Non-matching primitives and all other nodes are searched through
		/// the public method.
		/// </summary>
		private ArrayList FindAllPrimitiveExpressionsInNodes(NodeList nodes, string name) {

			ArrayList Result = new ArrayList();
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;
				if (AsNode != null) {
					if (AsNode is PrimitiveExpression) {
						PrimitiveExpression AsExpression = AsNode as PrimitiveExpression;
						if (AsExpression.Name == name) {
							Result.Add(AsExpression);
							continue;
						}
					}
					Result.AddRange(FindAllPrimitiveExpressions(AsNode, name));
				}
			}

			return Result;
		}

		/// <summary>
		/// Type references and element references count only when their Level is at least level.
		/// With level 2, for example, `A.B` at level 2 is added while a bare `B` at level 1 is
		/// neither added nor searched inside. An accepted reference's detail nodes are searched
		/// only when includeSubReferences is true.
		/// </summary>
		private ArrayList FindAllTypeReferenceExpressionsInNodes(NodeList nodes, int level, bool includeSubReferences) {

			ArrayList Result = new ArrayList();

			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;
				if (AsNode != null) {
					if (AsNode is TypeReferenceExpression) {
						TypeReferenceExpression AsTypeReference = (TypeReferenceExpression)AsNode;
						if (AsTypeReference.Level >= level) {
							Result.Add(AsTypeReference);
							if (includeSubReferences)
								Result.AddRange(FindAllTypeReferenceExpressionsInNodes(AsTypeReference.DetailNodes, level, includeSubReferences));
						}
					}
					else if (AsNode is ElementReferenceExpression) {
						ElementReferenceExpression AsElementReference = (ElementReferenceExpression)AsNode;
						if (AsElementReference.Level >= level) {
							Result.Add(AsElementReference);
							if (includeSubReferences)
								Result.AddRange(FindAllTypeReferenceExpressionsInNodes(AsElementReference.DetailNodes, level, includeSubReferences));
						}
					}
					else
						Result.AddRange(FindAllTypeReferenceExpressions(AsNode, level, includeSubReferences));
				}
			}

			return Result;
		}

		/// <summary>
		/// A relational operation is added as a whole and its operands are not searched, so an
		/// operation nested inside another relational operation is not reported separately.
		/// </summary>
		private LanguageElementCollection FindAllRelationalOperationsInNodes(NodeList nodes) {
			LanguageElementCollection Result = new LanguageElementCollection();

			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;

				if (AsNode != null) {
					if (AsNode is RelationalOperation) {
						RelationalOperation AsRelationalOperation = AsNode as RelationalOperation;
						Result.Add(AsRelationalOperation);
					} else
						Result.AddRange(FindAllRelationalOperations(AsNode));
				}
			}

			return Result;
		}

		private LanguageElementCollection FindAllDefineDirectivesInNodes(NodeList nodes) {
			LanguageElementCollection Result = new LanguageElementCollection();
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;
				if (AsNode != null) {
					if (AsNode is DefineDirective)
						Result.Add((DefineDirective)AsNode);
					else
						Result.AddRange(FindAllDefineDirectives(AsNode));
				}
			}
			return Result;
		}
		
		/// <summary>
		/// With skipDelegates, an anonymous method node is skipped entirely, so returns inside it
		/// are not reported. A found Return is not searched further.
		/// </summary>
		private LanguageElementCollection FindAllReturnStatementsInNodes(NodeList nodes, bool skipDelegates) {

			LanguageElementCollection Result = new LanguageElementCollection();
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;
				if (AsNode != null && !(AsNode is AnonymousMethodExpression && skipDelegates)) {
					if (AsNode is Return) {
						Return AsReturn = AsNode as Return;
						Result.Add(AsReturn);
					} else
						Result.AddRange(FindAllReturnStatements(AsNode, skipDelegates));
				}
			}

			return Result;
		}

		/// <summary>
		/// Mirrors the object-creation search, but the match test is
		/// CheckDelegateCreationExpression and a null list yields an empty result.
		/// </summary>
		private ArrayList FindAllDelegateCreationExpressionsInNodes(NodeList nodes, string methodName) {
			ArrayList Result = new ArrayList();

			if (nodes == null) return Result;

			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;
				if (AsNode != null) {
					if (AsNode is ObjectCreationExpression) {
						ObjectCreationExpression AsCreationExpression = AsNode as ObjectCreationExpression;
						if (CheckDelegateCreationExpression(AsCreationExpression, methodName)) {
							Result.Add(AsCreationExpression);
							Result.AddRange(FindAllDelegateCreationExpressionsInNodes(AsCreationExpression.DetailNodes, methodName));
							continue;
						}
					}
					Result.AddRange(FindAllDelegateCreationExpressions(AsNode, methodName));
				}
			}

			return Result;
		}

		/// <summary>
		/// Accepts three shapes: a MethodCall statement checked by CheckMethod, or a
		/// MethodCallExpression whose own level counts one more than the statement form, so level 2
		/// is bare and level 3 must be `this`-qualified. The third shape, a bare element reference
		/// such as a method group, is tried only when parameters is 0. Matches are searched again
		/// in their detail nodes. Other nodes are searched directly in their child nodes and then
		/// their detail nodes, without going through the public method.
		/// </summary>
		private ArrayList FindAllMethodCallsInNodes(NodeList nodes, string name, int parameters) {

			ArrayList Result = new ArrayList();
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;
				if (AsNode != null) {
					if (AsNode is MethodCall) {
						if (CheckMethod(AsNode, name, parameters)) {
							Result.Add(AsNode);
							Result.AddRange(FindAllMethodCallsInNodes(AsNode.DetailNodes, name, parameters));
							continue;
						}
					}
					else if (AsNode is MethodCallExpression) {
						MethodCallExpression AsMethod = AsNode as MethodCallExpression;
						if (AsMethod.Qualifier.Name == name && AsMethod.Arguments.Count == parameters) {
							Expression Qualifier1 = AsMethod.GetByLevel(1);
							if (AsMethod.Level == 2 || 
								(AsMethod.Level == 3 && Qualifier1 is ThisReferenceExpression)) {
								Result.Add(AsMethod);
								Result.AddRange(FindAllMethodCallsInNodes(AsMethod.DetailNodes, name, parameters));
								continue;
							}
						}
					}
					else if (AsNode is ElementReferenceExpression && parameters == 0) {
						ElementReferenceExpression AsElementReference = AsNode as ElementReferenceExpression;
						if (AsElementReference.Name == name) {
							Expression Qualifier1 = AsElementReference.GetByLevel(1);
							if (AsElementReference.Level == 1 ||
								(AsElementReference.Level == 2 &&
								Qualifier1 is ThisReferenceExpression)) {
								Result.Add(AsElementReference);
								Result.AddRange(FindAllMethodCallsInNodes(AsElementReference.DetailNodes, name, parameters));
								continue;
							}
						}
					}
					Result.AddRange(FindAllMethodCallsInNodes(AsNode.Nodes, name, parameters));
					Result.AddRange(FindAllMethodCallsInNodes(AsNode.DetailNodes, name, parameters));
				}
			}

			return Result;
		}

		/// <summary>
		/// A found declaration is never searched further, so types nested inside it are not reached
		/// from here. With addNestedTypes false, a declaration is also dropped when GetParent finds
		/// an ancestor of the TypeDeclaration element type. Delegate definitions are added only
		/// when addDelegates is true; otherwise they are searched like any other node.
		/// </summary>
		private LanguageElementCollection FindAllTypeDeclarationsInNodes(NodeList nodes, bool addNestedTypes, bool addDelegates) {

			LanguageElementCollection Result = new LanguageElementCollection();
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = nodes[i] as LanguageElement;
				if (AsNode != null) {
					if (AsNode is TypeDeclaration) {
						TypeDeclaration AsTypeDeclaration = AsNode as TypeDeclaration;
						if (!addNestedTypes) {
							LanguageElement IsNested = AsTypeDeclaration.GetParent(LanguageElementType.TypeDeclaration);
							if (IsNested == null)
								Result.Add(AsTypeDeclaration);
						}
						else
							Result.Add(AsTypeDeclaration);
					}
					else if (AsNode is DelegateDefinition && addDelegates) {
						Result.Add(AsNode);
					}
					else
						Result.AddRange(FindAllTypeDeclarations(AsNode, addNestedTypes, addDelegates));
				}
			}

			return Result;
		}

		private LanguageElementCollection FindAllTypeDeclarationsInNodes(NodeList nodes, bool addNestedTypes) {
			return FindAllTypeDeclarationsInNodes(nodes, addNestedTypes, false);
		}

		/// <summary>
		/// Matches by ElementType alone. With findNested false, a match hides everything below it.
		/// With findNested true, the search continues inside each match, so a match nested in
		/// another is added after it.
		/// </summary>
		private LanguageElementCollection FindAllLanguageElementsInNodes(NodeList nodes, LanguageElementType type, bool findNested) {

			LanguageElementCollection Result = new LanguageElementCollection();
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement AsNode = (LanguageElement)nodes[i];
				if (AsNode != null) {
					if (AsNode.ElementType == type) {
						Result.Add(AsNode);
						if (!findNested) continue;
					}
					Result.AddRange(FindAllLanguageElements(AsNode, type, findNested));
				}
			}

			return Result;
		}

		/// <summary>
		/// Resolution-based search: the ReferenceSearcher built on the current language service
		/// finds the references of declaration within scope.
		/// </summary>
		private LanguageElementCollection FindAllReferences(LanguageElement scope, LanguageElement declaration) {
			LanguageElementCollection ReferenceNodes = new LanguageElementCollection();
			ReferenceSearcher Helper = new ReferenceSearcher(ParserServices.LanguageService);
			return Helper.FindReferences(scope, declaration);
		}

		/// <summary>
		/// Only field and local references count here. Method, type and other references are
		/// rejected.
		/// </summary>
		private bool IsElementReference(LanguageElement testElement) {
			if (testElement == null) return false;
			LanguageElementType elementType = testElement.ElementType;
			if (elementType == LanguageElementType.FieldReference) 	 return true;
			if (elementType == LanguageElementType.LocalReference) 	 return true;
			return false;
		}

		/// <summary>
		/// A local reference must have no qualifier at all, so `this.x` never counts as a local.
		/// </summary>
		private bool IsSuitableForLocalReference(LanguageElement testElement) {
			if (testElement == null) return false;
			if (!IsElementReference(testElement)) return false;
			return ((IHasQualifier)testElement).Qualifier == null;
		}

		/// <summary>
		/// If the member around testElement declares a local with the same name, only `this.name`
		/// is taken as the field. For example, with a local `count` and a field `count`, a bare
		/// `count` is rejected and `this.count` is accepted. Without such a local, both the bare
		/// and the `this`-qualified forms are accepted.
		/// </summary>
		private bool IsSuitableForFieldReference(LanguageElement testElement) {
			if (testElement == null) return false;
			if (!IsElementReference(testElement)) return false;
			LanguageElement Qualifier = ((IHasQualifier)testElement).Qualifier;

			// it could be a local too. then we do not view it as a field.
			LanguageElement ParentMember = testElement.GetParentMethodOrPropertyAccessor();
			LanguageElement Local = FindLocalDeclaration(testElement, testElement.Name);
			if((Local != null) && (ParentMember.Contains(Local.Range))) return Qualifier is ThisReferenceExpression;
			
			return (Qualifier == null || Qualifier is ThisReferenceExpression);
		}

		/// <summary>
		/// Requires the same name, an unqualified field or local reference, and visibility from the
		/// scope that contains the declaration.
		/// </summary>
		private bool IsReferenceToLocal(LanguageElement local, LanguageElement testElement) {
			if (local == null || testElement == null) return false;
			if (testElement.Name != local.Name) return false;
			return IsSuitableForLocalReference(testElement) && testElement.IsVisibleFrom(local.Parent);
		}

		/// <summary>
		/// Same test as for locals, but it uses the field rules, so a `this.`-qualified reference
		/// also counts.
		/// </summary>
		private bool IsReferenceToField(BaseVariable field, LanguageElement testElement) {
			if (field == null || testElement == null) return false;
			if (testElement.Name != field.Name) return false;
			return IsSuitableForFieldReference(testElement) && testElement.IsVisibleFrom((LanguageElement)field.Parent);
		}

		/// <summary>
		/// Linear search by ProviderName that returns the first match. A null array or a name with
		/// no match gives null.
		/// </summary>
		private RefactoringProviderBase FindRefactoring(RefactoringProviderBase[] providers, string name) {
			if (providers == null) return null;

			for (int i = 0; i < providers.Length; i++) {
				RefactoringProviderBase provider = providers[i];
				if (provider.ProviderName == name) return provider;
			}

			return null;
		}

		/// <summary>
		/// Calls GetAvailability on every provider each time it runs. A provider that throws is
		/// logged and left out, so one failing plug-in does not hide the others. The result is a
		/// new array, in provider order.
		/// </summary>
		private RefactoringProviderBase[] GetAvailableRefactorings() {
			ArrayList list = new ArrayList();
			foreach (RefactoringProviderBase provider in Providers) {
				try {
					if (provider.GetAvailability() != RefactoringAvailability.NotAvailable)
						list.Add(provider);
				}
				catch (Exception ex) {
					LogBase<Log>.SendException(string.Format("{0} Availability failed!", provider.ProviderName), ex);
				}
			}

			RefactoringProviderBase[] result = new RefactoringProviderBase[list.Count];
			list.CopyTo(result);

			return result;
		}

		/// <summary>
		/// Builds the object type's name as the active language writes it, falling back to the full
		/// primitive type name when the language offers no object type reference. Most type-name
		/// methods below return this when they cannot find a better answer.
		/// </summary>
		private string GetDefaultTypeName() {
			TypeReferenceExpression objectTypeReference = CodeRush.Language.GetObjectTypeReferenceExpression();
			if (objectTypeReference == null)
				return CodeRush.Language.GetFullTypeName(PrimitiveType.Object);
			return CodeRush.Language.GenerateExpressionCode(objectTypeReference);
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Re-activating the provider that is already active is allowed and deepens the nesting
		/// count. A different provider throws while one is active. The activation event fires on
		/// every successful call, including nested ones.
		/// </summary>
		internal void ActivateRefactoring(RefactoringProviderBase refactoring) {
			if (refactoring == null) throw new ArgumentNullException("refactoring");

			if (_ActiveRefactoring != null && _ActiveRefactoring != refactoring)
				throw new RefactoringException(string.Format("Can't activate two refactorings at the same time. {0} is active, {1} is being activated", 
					_ActiveRefactoring.Name, refactoring.Name));

			_ActiveRefactoring = refactoring;
			_ActivatedCount++;
			RefactoringActivationEventArgs args = new RefactoringActivationEventArgs(refactoring);
			EventNexus.OnRefactoringActivated(args);
		}

		/// <summary>
		/// With nothing active, returns quietly and raises no event. A mismatched provider throws.
		/// The provider stays active until the count drops to 0: for example, after two activations
		/// the first deactivation leaves the count at 1, and only the second clears it. The
		/// deactivation event fires on each call that gets this far.
		/// </summary>
		internal void DeactivateRefactoring(RefactoringProviderBase refactoring) {
			if (refactoring == null) throw new ArgumentNullException("refactoring");
			
			if (_ActiveRefactoring == null) return;

			if (_ActiveRefactoring != refactoring)
				throw new RefactoringException(string.Format("Can't deactivate {0} refactoring while {1} is active.",
					refactoring.ProviderName, _ActiveRefactoring.ProviderName));

			_ActivatedCount--;
			if (_ActivatedCount == 0)
				_ActiveRefactoring = null;
			RefactoringActivationEventArgs args = new RefactoringActivationEventArgs(refactoring);
			EventNexus.OnRefactoringDeactivated(args);
		}

		/// <summary>
		/// Pickers do not nest: a second activation throws even when it is the same picker.
		/// </summary>
		internal void ActivatePicker(PickerBase picker) {
			if (picker == null) throw new ArgumentNullException("picker");
			if (_ActivePicker != null)
				throw new RefactoringException("Can't activate two pickers at the same time.");
			_ActivePicker = picker;
		}

		/// <summary>
		/// Unlike DeactivateRefactoring, a call with no active picker throws instead of returning
		/// quietly.
		/// </summary>
		internal void DeactivatePicker(PickerBase picker) {
			if (_ActivePicker == null)
				throw new RefactoringException("There is no active picker.");
			
			if (_ActivePicker != picker)
				throw new RefactoringException(string.Format("Can't deactivate \"{0}\" while \"{1}\" is active.",
					picker, _ActivePicker));

			_ActivePicker = null;
		}
		#endregion


		/// <summary>
		/// ParametersHelper decides which values used in range must become parameters. Each Param
		/// it returns is turned into a CodeDOM parameter with its type and direction, and entries
		/// that are not Param are skipped. The result keeps the helper's order.
		/// </summary>
		public CodeParameterDeclarationExpressionCollection CalculateRequiredParameters(LanguageElement target, SourceRange range) {
			LanguageElementCollection Parameters = ParametersHelper.CalculateRequiredParameters(target, range);
			CodeParameterDeclarationExpressionCollection methodParameters = new CodeParameterDeclarationExpressionCollection();

			for (int i = 0; i < Parameters.Count; i++) {
				Param AsParam = Parameters[i] as Param;
				if (AsParam != null) {
					CodeTypeReference Type = CodeDomUtils.CreateTypeReference(AsParam.MemberTypeReference);
					CodeParameterDeclarationExpression Parameter = new CodeParameterDeclarationExpression(Type, AsParam.Name);
					Parameter.Direction = CodeDomUtils.GetDirection(AsParam.Direction);
					methodParameters.Add(Parameter);
				}
			}
			return methodParameters;
		}

		public ArrayList CollectLocalDeclarations(LanguageElement scope) {
			return SourceModelUtils.CollectLocalDeclarations(scope);
		}

		public ArrayList CollectAssignments(LanguageElement local) {
			return SourceModelUtils.CollectAssignments(local);
		}

		/// <summary>
		/// Unlike the Find* methods, a null scope throws instead of returning empty. Detail-node
		/// expressions come before child-node expressions.
		/// </summary>
		public ExpressionCollection CollectExpressions(LanguageElement scope, bool drillDown) {
			if (scope == null) throw new ArgumentNullException("scope");

			ExpressionCollection Result = new ExpressionCollection();
			Result.AddRange(CollectExpressionsInNodes(scope.DetailNodes, drillDown));
			Result.AddRange(CollectExpressionsInNodes(scope.Nodes, drillDown));

			return Result;
		}

		/// <summary>
		/// Without drill-down, only expressions directly under scope are returned.
		/// </summary>
		public ExpressionCollection CollectExpressions(LanguageElement scope) {
			return CollectExpressions(scope, false);
		}

		public LanguageElement FindLocalDeclaration(LanguageElement element) {
			return SourceModelUtils.FindLocalDeclaration(element);
		}

		public LanguageElement FindLocalDeclaration(LanguageElement start, string name) {
			return SourceModelUtils.FindLocalDeclaration(start, name);
		}

		public LanguageElement FindFieldDeclaration(LanguageElement element) {
			return SourceModelUtils.FindFieldDeclaration(element);
		}

		/// <summary>
		/// Local and field searches share one implementation: the declaration passed in decides
		/// what is found, not the method name.
		/// </summary>
		public ArrayList FindAllLocalReferences(LanguageElement scope, LanguageElement declaration) {
			return NodeList.ToArrayList(FindAllReferences(scope, declaration));
		}

		public ArrayList FindAllFieldReferences(LanguageElement scope, LanguageElement declaration) {
			return NodeList.ToArrayList(FindAllReferences(scope, declaration));
		}

		/// <summary>
		/// Text-based search: calls are matched by name and argument count as written, without
		/// resolving which declaration they bind to. Detail nodes are searched first, then child
		/// nodes.
		/// </summary>
		[Obsolete("Use FindAllMethodReferences(LanguageElement scope, LanguageElement method) instead.")]
		public ArrayList FindAllMethodReferences(LanguageElement scope, string name, int count) {
			ArrayList Result = new ArrayList();
			if (scope == null) return Result;
			Result.AddRange(FindAllMethodCallsInNodes(scope.DetailNodes, name, count));
			Result.AddRange(FindAllMethodCallsInNodes(scope.Nodes, name, count));
			return Result;
		}

		/// <summary>
		/// Resolution-based search, converted from the searcher's collection to an ArrayList.
		/// </summary>
		public ArrayList FindAllMethodReferences(LanguageElement scope, LanguageElement method) {
			return NodeList.ToArrayList(FindAllReferences(scope, method));
		}

		public LanguageElementCollection FindAllNamespaceReferences(LanguageElement scope)
		{
			return FindAllNamespaceReferences(scope, true);
		}

		/// <summary>
		/// With recursive false, only the nodes directly under scope are examined. As with the
		/// other Find* entry points, a null scope yields an empty result.
		/// </summary>
		public LanguageElementCollection FindAllNamespaceReferences(LanguageElement scope, bool recursive)
		{
			LanguageElementCollection Result = new LanguageElementCollection();

			if (scope == null) return Result;
			Result.AddRange( FindAllNamespaceReferencesInNodes(scope.DetailNodes, recursive) );
			Result.AddRange( FindAllNamespaceReferencesInNodes(scope.Nodes, recursive) );

			return Result;
		}

		public LanguageElementCollection FindAllLocalDeclarations(LanguageElement scope) {
			LanguageElementCollection Result = new LanguageElementCollection();

			if (scope == null) return Result;
			Result.AddRange(FindAllLocalDeclarationsInNodes(scope.DetailNodes));
			Result.AddRange(FindAllLocalDeclarationsInNodes(scope.Nodes));

			return Result;
		}

		public ArrayList FindAllObjectCreationExpressions(LanguageElement scope, string name, int count) {

			ArrayList Result = new ArrayList();
			if (scope == null) return Result;
			
			Result.AddRange(FindAllObjectCreationExpressionsInNodes(scope.DetailNodes, name, count));
			Result.AddRange(FindAllObjectCreationExpressionsInNodes(scope.Nodes, name, count));
			return Result;
		}

		public ArrayList FindAllPrimitiveExpressions(LanguageElement scope, string name) {

			ArrayList Result = new ArrayList();
			if (scope == null) return Result;
			
			Result.AddRange(FindAllPrimitiveExpressionsInNodes(scope.DetailNodes, name));
			Result.AddRange(FindAllPrimitiveExpressionsInNodes(scope.Nodes, name));
			return Result;
		}

		/// <summary>
		/// Level 1 accepts references of any level, and sub-references are included.
		/// </summary>
		public ArrayList FindAllTypeReferenceExpressions(LanguageElement scope) {
			return FindAllTypeReferenceExpressions(scope, 1, true);
		}

		public ArrayList FindAllTypeReferenceExpressions(LanguageElement scope, int level) {
			return FindAllTypeReferenceExpressions(scope, level, true);
		}

		/// <summary>
		/// When scope is itself a type or element reference, its detail nodes are searched only
		/// with includeSubReferences, the same rule the helper applies to a found reference. Child
		/// nodes are always searched.
		/// </summary>
		public ArrayList FindAllTypeReferenceExpressions(LanguageElement scope, int level, bool includeSubReferences) {

			ArrayList Result = new ArrayList();
			if (scope == null) return Result;

			if ((scope is TypeReferenceExpression) || (scope is ElementReferenceExpression)) {
				if (includeSubReferences)
					Result.AddRange(FindAllTypeReferenceExpressionsInNodes(scope.DetailNodes, level, includeSubReferences));
			}
			else
				Result.AddRange(FindAllTypeReferenceExpressionsInNodes(scope.DetailNodes, level, includeSubReferences));
			Result.AddRange(FindAllTypeReferenceExpressionsInNodes(scope.Nodes, level, includeSubReferences));
			return Result;
		}

		public LanguageElementCollection FindAllRelationalOperations(LanguageElement scope) {
			LanguageElementCollection Result = new LanguageElementCollection();

			if (scope == null) return Result;
			Result.AddRange(FindAllRelationalOperationsInNodes(scope.DetailNodes));
			Result.AddRange(FindAllRelationalOperationsInNodes(scope.Nodes));

			return Result;
		}

		/// <summary>
		/// By default, returns inside anonymous methods are included.
		/// </summary>
		public LanguageElementCollection FindAllReturnStatements(LanguageElement scope) {
			return FindAllReturnStatements(scope, false);
		}

		public LanguageElementCollection FindAllReturnStatements(LanguageElement scope, bool skipDelegates) {
			LanguageElementCollection Result = new LanguageElementCollection();

			if (scope == null) return Result;
			Result.AddRange(FindAllReturnStatementsInNodes(scope.DetailNodes, skipDelegates));
			Result.AddRange(FindAllReturnStatementsInNodes(scope.Nodes, skipDelegates));
			return Result;
		}

		public ArrayList FindAllDelegateCreationExpressions(LanguageElement scope, string methodName) {
			ArrayList Result = new ArrayList();

			if (scope == null) return Result;
			Result.AddRange(FindAllDelegateCreationExpressionsInNodes(scope.DetailNodes, methodName));
			Result.AddRange(FindAllDelegateCreationExpressionsInNodes(scope.Nodes, methodName));
			return Result;
		}

		public LanguageElementCollection FindAllDefineDirectives(LanguageElement scope) {
			LanguageElementCollection Result = new LanguageElementCollection();
			if (scope == null) return Result;

			Result.AddRange(FindAllDefineDirectivesInNodes(scope.DetailNodes));
			Result.AddRange(FindAllDefineDirectivesInNodes(scope.Nodes));
			return Result;
		}

		/// <summary>
		/// By default, nested types are kept and delegate definitions are left out.
		/// </summary>
		public LanguageElementCollection FindAllTypeDeclarations(LanguageElement scope) {
			return FindAllTypeDeclarations(scope, true);
		}

		/// <summary>
		/// Delegates are excluded here; use the three-argument overload to include them.
		/// </summary>
		public LanguageElementCollection FindAllTypeDeclarations(LanguageElement scope, bool addNestedTypes) {
			LanguageElementCollection Result = new LanguageElementCollection();

			if (scope == null) return Result;
			Result.AddRange(FindAllTypeDeclarationsInNodes(scope.DetailNodes, addNestedTypes));
			Result.AddRange(FindAllTypeDeclarationsInNodes(scope.Nodes, addNestedTypes));
			return Result;
		}

		public LanguageElementCollection FindAllTypeDeclarations(LanguageElement scope, bool addNestedTypes, bool addDelegates) {
			LanguageElementCollection Result = new LanguageElementCollection();

			if (scope == null) return Result;
			Result.AddRange(FindAllTypeDeclarationsInNodes(scope.DetailNodes, addNestedTypes, addDelegates));
			Result.AddRange(FindAllTypeDeclarationsInNodes(scope.Nodes, addNestedTypes, addDelegates));
			return Result;
		}

		/// <summary>
		/// By default, a match's own subtree is not searched.
		/// </summary>
		public LanguageElementCollection FindAllLanguageElements(LanguageElement scope, LanguageElementType type) {
			return FindAllLanguageElements(scope, type, false);
		}

		public LanguageElementCollection FindAllLanguageElements(LanguageElement scope, LanguageElementType type, bool findNested) {
			LanguageElementCollection Result = new LanguageElementCollection();
			if (scope == null) return Result;
			Result.AddRange(FindAllLanguageElementsInNodes(scope.DetailNodes, type, findNested));
			Result.AddRange(FindAllLanguageElementsInNodes(scope.Nodes, type, findNested));
			return Result;
		}

		/// <summary>
		/// Returns the condition of if, while and do, or the initializer of an initialized
		/// variable. Every other element type gives null.
		/// </summary>
		public Expression GetElementExpression(LanguageElement element) {
			if (element == null) return null;
			switch (element.ElementType) {
				case LanguageElementType.If:
					return (element as If).Expression;
				case LanguageElementType.While:
					return (element as While).Condition;
				case LanguageElementType.Do:
					return (element as Do).Condition;
				case LanguageElementType.InitializedVariable:
					return ((element as InitializedVariable)).Expression;
			}
			return null;
		}

		public string GetElementExpressionTypeName(LanguageElement element) {
			return GetElementExpressionTypeName(element, true);
		}

		/// <summary>
		/// Conditions of while, if and do are always the language's full bool type name. A variable
		/// or parameter reports its declared type: the raw MemberType text when it has no type
		/// reference, otherwise a generated name. An element of those types that is not a Variable
		/// gives an empty string, and any other type gives null.
		/// </summary>
		public string GetElementExpressionTypeName(LanguageElement element, bool simplify) {
			if (element == null) return null;
			switch (element.ElementType) {
				case LanguageElementType.While:
				case LanguageElementType.If:
				case LanguageElementType.Do:
					return CodeRush.Language.GetFullTypeName( PrimitiveType.Bool );
				case LanguageElementType.InitializedVariable:
				case LanguageElementType.Param:
					Variable AsVariable = element as Variable;
					if (AsVariable == null)
						return string.Empty;
					TypeReferenceExpression typeReference = AsVariable.MemberTypeReference;
					if (typeReference == null)
						return AsVariable.MemberType;
					else
						return GenerateTypeName(typeReference, element, simplify);
			}
			return null;
		}

		public string GetExpressionTypeFromContext(Expression expression) {
			return GetExpressionTypeFromContext(expression, true);
		}

		/// <summary>
		/// Tries, in order, a literal, an array initializer, a query identifier, and then the
		/// expression's place in its parent. A null expression gives the default object type name.
		/// A null literal skips the literal step.
		/// </summary>
		public string GetExpressionTypeFromContext(Expression expression, bool simplify) {
			string defaultTypeName = GetDefaultTypeName();

			if (expression == null) return defaultTypeName;
			PrimitiveExpression AsPrimitive = expression as PrimitiveExpression;
			// A signed literal (-5) has its literal's type.
			UnaryOperatorExpression AsSigned = expression as UnaryOperatorExpression;
			if (AsSigned != null && (AsSigned.UnaryOperator == UnaryOperatorType.UnaryNegation || AsSigned.UnaryOperator == UnaryOperatorType.UnaryPlus))
				AsPrimitive = AsSigned.Expression as PrimitiveExpression;
			// With simplify, the literal's full primitive type name is turned into the language's
			// short name for it.
			if (AsPrimitive != null && !AsPrimitive.IsNullLiteral)
				return simplify ? CodeRush.Language.GetSimpleTypeName(PrimitiveTypeUtils.GetFullTypeName(AsPrimitive.PrimitiveType)) : PrimitiveTypeUtils.GetFullTypeName(AsPrimitive.PrimitiveType);

			// The array's element type is taken from the first initializer only. For example, in
			// `{1, 2.5}` the literal 1 decides, giving an array of its type written as the
			// language writes arrays. If the first initializer's type name comes back empty, the
			// code falls through to the later steps.
			if (expression is ArrayInitializerExpression) {
				ArrayInitializerExpression AsInitializer = expression as ArrayInitializerExpression;
				ExpressionCollection innerExpressions = AsInitializer.Initializers;
				if (innerExpressions != null && innerExpressions.Count > 0) {
					defaultTypeName = GetExpressionTypeName(innerExpressions[0]);
					if (!string.IsNullOrEmpty(defaultTypeName)) {
						TypeReferenceExpression typeReference = new TypeReferenceExpression(defaultTypeName);
						typeReference.TypeReferenceType = TypeReferenceType.Array;
						return CodeRush.Language.GenerateExpressionCode(typeReference);
					}
				}
			}

			// Inside a query, an identifier's type is the iteration element type of its source,
			// which the parent context could not supply.
			string queryIdentType = GetQueryIdentType(expression);
			if (!string.IsNullOrEmpty(queryIdentType))
				return queryIdentType;

			// The last step: the parent decides, for example through the parameter an argument is
			// passed to, or through the declared type of the variable it initializes.
			LanguageElement parent = expression.Parent;
			return GetExpressionTypeNameFromContext(parent, expression, simplify);
		}

		public string GetExpressionTypeFromContext(LanguageElement element) {
			return GetExpressionTypeFromContext(element, true);
		}

		/// <summary>
		/// Without an expression, only elements for which HasExpression is true give a name. Other
		/// elements give an empty string, and a null element gives the default object type name.
		/// </summary>
		public string GetExpressionTypeFromContext(LanguageElement element, bool simplify) {
			string defaultTypeName = GetDefaultTypeName();
			if (element == null) return defaultTypeName;
			return GetExpressionTypeNameFromContext(element, null, simplify);
		}

		private string GenerateTypeName(IElement type, LanguageElement element) {
			return GenerateTypeName(type, element, true);
		}

		/// <summary>
		/// References are resolved whenever the project is not a ProjectElement or lacks native
		/// compile options. A null element never needs resolving.
		/// </summary>
		private bool NeedToResolveTypeReferences(LanguageElement element) {
			if (element == null) return false;

			ProjectElement project = element.Project as ProjectElement;
			if (project == null) return true;

			return !project.HasNativeCompileOptions;
		}

		/// <summary>
		/// The created reference is cloned, and the clone is parented to element. This places it in
		/// the element's file and scope, where it can be simplified, without SetParent touching the
		/// reference the utility returned.
		/// </summary>
		private string GenerateTypeName(IElement type, LanguageElement element, bool simplify, bool resolve) {
			if (type == null || element == null) return null;

			string Result = "";
			SourceFile file = element.FileNode;

			TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReferenceExpression(type, resolve);

			if (typeReference != null) {
				typeReference = typeReference.Clone() as TypeReferenceExpression;
				typeReference.SetParent(element);
			}

			// Simplification works against the element's file. The generated text then has its
			// namespace stripped as well.
			if (simplify)
				typeReference = SourceModelUtils.SimplifyTypeReference(file, typeReference);

			Result = CodeRush.Language.GenerateExpressionCode(typeReference);
			if (simplify)
				Result = CodeRush.Source.StripNamespace(Result);

			return Result;
		}

		/// <summary>
		/// Void is never returned: a void primitive, a null type or an empty generated name all
		/// fall back to the default object type name. Type references and all other non-void
		/// elements go through the same generator.
		/// </summary>
		private string GenerateTypeName(IElement type, LanguageElement element, bool simplify) {
			string defaultTypeName = GetDefaultTypeName();
			if (type == null) return defaultTypeName;

			string Result = defaultTypeName;
			SourceFile file = element.FileNode;

			bool resolve = NeedToResolveTypeReferences(element);

			if (type is ITypeReferenceExpression) {
				Result = GenerateTypeName(type, element, simplify, resolve);
			} else {
				PrimitiveType primitiveType = PrimitiveTypeUtils.ToPrimitiveType(type);
				if (primitiveType == PrimitiveType.Void) {
					Result = defaultTypeName;
				} else {
					Result = GenerateTypeName(type, element, simplify, resolve);
				}
			}

			if (Result == null || Result.Length == 0)
				return defaultTypeName;

			return Result;
		}

		/// <summary>
		/// Follows a chain that must hold at every step, or the result is an empty string. The
		/// expression must sit inside a query identifier expression, and the resolver must be the
		/// concrete SourceTreeResolver, since that class provides the iteration lookup. The
		/// identifier's declaration must be an IQueryIdent whose parent is an "in" expression. The
		/// source after "in" is resolved, and the resolver's iteration element type for it is
		/// generated. For example, with `from c in items`, the type comes from resolving `items`.
		/// The name is generated without simplification.
		/// </summary>
		private string GetQueryIdentType(Expression expression) {
			if (expression == null) return string.Empty;

			LanguageElement queryIdentExpression = expression.GetParent(LanguageElementType.QueryIdentExpression);
			if (queryIdentExpression == null) return string.Empty;

			SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
			if (resolver == null) return string.Empty;

			IQueryIdent queryIdent = ParserServices.SourceTreeResolver.FindFirstDeclaration(expression) as IQueryIdent;
			if (queryIdent == null) return string.Empty;

			IInExpression inExpression = queryIdent.Parent as IInExpression;
			if (inExpression == null) return string.Empty;

			IExpression expression1 = inExpression.Expression;
			if (expression1 == null) return string.Empty;

			IElement element1 = expression1.Resolve(resolver);
			if (element1 == null) return string.Empty;

			IElement itemType = resolver.ResolveIterationElementType(element1);
			if (itemType == null) return string.Empty;

			TypeReferenceExpression itemTypeReferenceExpression = SourceModelUtils.CreateTypeReferenceExpression(itemType);
			if (itemTypeReferenceExpression == null) return string.Empty;

			return CodeRush.Language.GenerateElement(itemTypeReferenceExpression);
		}

		/// <summary>
		/// The parent is used in one of several ways. If the parent holds the expression as its own
		/// condition or initializer, the parent's type is used: for example, the `a` in `if (a)`
		/// gives bool, and `Foo()` in `int x = Foo();` gives int. If the parent is a method call,
		/// or a member initializer, the expression's type is looked up from that call or
		/// initializer. With no expression, the element's own condition or initializer type is
		/// used. Anything else gives an empty string.
		/// </summary>
		private string GetExpressionTypeNameFromContext(LanguageElement element, Expression expression, bool simplify) {
			string result = string.Empty;
			if (expression != null) {
				if (HasExpression(element) && (GetElementExpression(element) == expression)) {
					result = GetElementExpressionTypeName(element, simplify);
				}
				else if (element is MethodCall) {
					return GetExpressionTypeNameFromMethodCall((MethodCall)element, expression, simplify);
				}
				else if (element is MethodCallExpression) {
					return GetExpressionTypeNameFromMethodCallExpression((MethodCallExpression)element, expression, simplify);
				} else if(element is MemberInitializerExpression) {
					return GetExpressionTypeNameFromMemberInitializer(element as MemberInitializerExpression, expression, simplify);
				}
			}
			else if (HasExpression(element)) {
				result = GetElementExpressionTypeName(element, simplify);
			}
			return result;
		}

		/// <summary>
		/// Resolves the declaration of the member being initialized, for example `Name` in `new P {
		/// Name = expr }`, and returns that member's resolved type. Any failed step returns an
		/// empty string.
		/// </summary>
		private string GetExpressionTypeNameFromMemberInitializer(MemberInitializerExpression memberInitializer, Expression expression, bool simplify) {
			if(memberInitializer == null || expression == null)
				return string.Empty;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IHasType memberDeclaration = resolver.FindFirstElementDeclaration(memberInitializer) as IHasType;
			if(memberDeclaration == null)
				return string.Empty;
			IElement memberType = resolver.ResolveType(memberDeclaration.Type);
			if(memberType == null)
				return string.Empty;
			return GenerateTypeName(memberType, expression, simplify);
		}

		private string GetExpressionTypeNameFromMethodCall(MethodCall call, Expression expression) {
			return GetExpressionTypeNameFromMethodCall(call, expression, true);
		}
		private string GetExpressionTypeNameFromMethodCall(MethodCall call, Expression expression, bool simplify) {
			if (call == null || expression == null) return string.Empty;
			return GetExpressionTypeNameFromCall(call.Qualifier, call.Arguments, expression, simplify);
		}
		private string GetExpressionTypeNameFromMethodCallExpression(MethodCallExpression call, Expression expression) {
			return GetExpressionTypeNameFromMethodCallExpression(call, expression, true);
		}
		private string GetExpressionTypeNameFromMethodCallExpression(MethodCallExpression call, Expression expression, bool simplify) {
			if (call == null || expression == null) return string.Empty;
			return GetExpressionTypeNameFromCall(call.Qualifier, call.Arguments, expression, simplify);
		}
		/// <summary>
		/// Missing qualifier or arguments give null, not an empty string. A declaration without
		/// parameters, or an argument that maps to no parameter, gives an empty string. For
		/// example, with `Foo(int a, string b)` and the call `Foo(1, s)`, the argument `s` maps to
		/// `b` and yields string.
		/// </summary>
		private string GetExpressionTypeNameFromCall(IElement qualifier, IExpressionCollection arguments, Expression expression, bool simplify) {
			if (qualifier == null) return null;
			if (arguments == null) return null;

			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IElement qualifierDeclaration = resolver.FindFirstElementDeclaration(qualifier);
			IWithParameters withParameters = qualifierDeclaration as IWithParameters;
			if (withParameters == null) return string.Empty;

			IParameterElement parameter = GetParameter(withParameters, arguments, expression);
			if (parameter == null) return string.Empty;

			IElement parameterType = resolver.ResolveType(parameter.Type);
			return GenerateTypeName(parameterType, expression, simplify);
		}

		/// <summary>
		/// For each parameter index, ArgumentsHelper picks the argument bound to that parameter,
		/// and the result is the first parameter whose argument is this exact expression object.
		/// Null parameter entries are skipped.
		/// </summary>
		private IParameterElement GetParameter(IWithParameters element, IExpressionCollection arguments, IExpression expression) {
			if (element == null || arguments == null || expression == null) return null;
			IParameterElementCollection parameters = element.Parameters;
			if (parameters == null) return null;

			for (int i = 0, count = parameters.Count; i < count; i++) {
				IParameterElement parameter = parameters[i];
				if (parameter == null) continue;
				IExpression argument = ArgumentsHelper.GetArgument(arguments, i, parameter, false);
				if (argument == expression) return parameter;
			}

			return null;
		}

		/// <summary>
		/// Returns null without a resolver or an element. Expressions are resolved directly. Other
		/// elements first find their declaration and then that declaration's element type. Results
		/// that are neither a type element nor a type reference also give null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IElement GetElementType(LanguageElement element) {
			if (!ParserServices.HasSourceTreeResolver || element == null) return null;

			// Whatever cursor resolution sets is put back in the finally block, even when
			// resolution throws.
			Cursor current = Cursor.Current;
			try {
				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				IElement baseElement = null;
				if (element is Expression) {
					baseElement = ((Expression)element).Resolve(resolver);
				} else {
					IElement elementDeclaration = resolver.FindFirstElementDeclaration(element);
					if (elementDeclaration != null) baseElement = resolver.ResolveElementType(elementDeclaration);
				}

				if (baseElement == null) return null;
				if (!(baseElement is ITypeElement || baseElement is ITypeReferenceExpression)) return null;

				return baseElement;
			} finally {
				Cursor.Current = current;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public IElement GetExpressionType(Expression expression) {
			return GetElementType(expression);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetExpressionTypeName(Expression expression) {
			return GetElementTypeName(expression);
		}

		/// <summary>
		/// Same as GetExpressionTypeName, but without simplification, so namespaces are kept.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetExpressionFullTypeName(Expression expression) {
			return GetElementTypeName(expression, false);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetElementTypeName(LanguageElement element) {
			return GetElementTypeName(element, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetElementTypeName(LanguageElement element, bool simplify) {
			string defaultTypeName = GetDefaultTypeName();
			string result = defaultTypeName;

			IElement type = GetElementType(element);
			// The creation of a generic type resolves to its declaration; the type as written keeps
			// the type arguments.
			ObjectCreationExpression creation = element as ObjectCreationExpression;
			// For example, `new List<int>()` resolves to the List declaration, which does not
			// carry `int`, so the written `List<int>` is used instead.
			if (type is ITypeElement && creation != null && creation.ObjectType is TypeReferenceExpression && ((TypeReferenceExpression)creation.ObjectType).TypeArguments.Count > 0)
				type = creation.ObjectType;
			if (type == null) {
				result = string.Empty;
				if (element is Expression) {
					result = GetExpressionTypeFromContext((Expression)element, simplify);
				} else {
					result = GetExpressionTypeFromContext(element, simplify);
				}
			} else {
				result = GenerateTypeName(type, element, simplify);
			}

			if (result == null || result.Length == 0) return defaultTypeName;
			return result;
		}

		/// <summary>
		/// Searches over IElement trees with the searcher's lite-reference mode and returns the
		/// IElement results unconverted.
		/// </summary>
		public IElementCollection FindAllReferences(IElement scope, IElement declaration) {
			ReferenceSearcher helper = new ReferenceSearcher(ParserServices.LanguageService);
			return helper.FindLiteReferences(scope, declaration);
		}

		public LanguageElement GetLanguageElement(IElement element) {
			if (element == null) return null;

			return LanguageElementRestorer.ConvertToLanguageElement(element);
		}

		/// <summary>
		/// Never returns null: a null input or a null conversion gives an empty collection.
		/// </summary>
		public LanguageElementCollection GetLanguageElementCollection(IElementCollection elements) {
			if (elements == null) return new LanguageElementCollection();

			LanguageElementCollection result = LanguageElementRestorer.ConvertToLanguageElements(elements);
			if (result == null)
				result = new LanguageElementCollection();

			return result;
		}

		/// <summary>
		/// The scope is the class, interface, struct or module that encloses element, and the
		/// element's own kind is used for the collision check.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetUniqueName(LanguageElement element, string name) {
			return GetUniqueName(element.GetParentClassInterfaceStructOrModule(),
				element.ElementType,
				name);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetUniqueName(LanguageElementType type, string name) {
			// Uses the class, interface, struct or module active in the editor as the scope.
			LanguageElement scope = CodeRush.Source.ActiveClassInterfaceStructOrModule;
			return GetUniqueName(scope, type, name);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetUniqueName(LanguageElement scope, LanguageElement element, string name) {
			return GetUniqueName(scope, element.ElementType, name);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetUniqueName(LanguageElement scope, LanguageElementType type, string name) {
			return NameCollision.GetUniqueName(scope, type, name);
		}

		public string GetUniqueNameInsideScope(LanguageElement scope, string name) {
			// Case-insensitive by default.
			return GetUniqueNameInsideScope(scope, name, false);
		}

		public string GetUniqueNameInsideScope(LanguageElement scope, string name, bool caseSensitive) {
			return NameCollision.GetUniqueNameInsideScope(scope, name, caseSensitive);
		}

		/// <summary>
		/// Searches all registered providers, whether or not they are available now.
		/// </summary>
		public RefactoringProviderBase Get(string name) {
			return FindRefactoring(Providers, name);
		}

		/// <summary>
		/// Building AvailableRefactorings runs every provider's availability check. The provider
		/// that is found is then asked again, and its second answer is the one returned. An unknown
		/// or unavailable name gives NotAvailable.
		/// </summary>
		public RefactoringAvailability GetAvailability(string name) {

			RefactoringAvailability Result = RefactoringAvailability.NotAvailable;
			RefactoringProviderBase Provider = FindRefactoring(AvailableRefactorings, name);
			if (Provider != null) Result = Provider.GetAvailability();

			return Result;
		}

		/// <summary>
		/// Also runs every provider's availability check, to build the list it searches.
		/// </summary>
		public bool IsAvailable(string name) { return FindRefactoring(AvailableRefactorings, name) != null; }

		/// <summary>
		/// Switch counts here as well, alongside the four element types that GetElementExpression
		/// handles.
		/// </summary>
		public bool HasExpression(LanguageElement element) {
			if (element == null) return false;

			LanguageElementType elementType = element.ElementType;
			if (elementType == LanguageElementType.If 
				|| elementType == LanguageElementType.While
				|| elementType == LanguageElementType.Switch
				|| elementType == LanguageElementType.Do
				|| elementType == LanguageElementType.InitializedVariable)
				return true;
			return false;
		}

		/// <summary>
		/// A failure in Simplify is logged and the original expression is returned unchanged.
		/// </summary>
		public Expression SimplifyExpression(Expression expression) {
			Expression Result = expression;
			try {
				Result = expression.Simplify();
			}
			catch (Exception ex) {
				LogBase<Log>.SendException(string.Format("Could not simplify expression: {0}.", expression.ToString()), ex);
			}
			return Result;
		}

		/// <summary>
		/// Walks up the ancestors to the first one whose type is parentType or any of parentTypes.
		/// startNode is then moved to the child of that ancestor on the path. For example, from a
		/// statement in a block in a method, searching for a method returns the method and sets
		/// startNode to the block. If nothing matches, the result is null and startNode is
		/// unchanged.
		/// </summary>
		private LanguageElement GetParent(ref LanguageElement startNode, LanguageElementType parentType, params LanguageElementType[] parentTypes) {

			LanguageElement prevNode = startNode;
			LanguageElement theParent = startNode.Parent;

			while (theParent != null) {
				if ((theParent.ElementType == parentType) || (parentTypes != null && Array.IndexOf(parentTypes, theParent.ElementType) >= 0)) {
					startNode = prevNode;
					return theParent;
				}

				prevNode = theParent;
				theParent = prevNode.Parent;
			}

			return null;
		}
		/// <summary>
		/// With Unknown as the parent type, the element goes right after the node at point, under
		/// that node's direct parent.
		/// </summary>
		public bool InjectFakeElement(string path, SourcePoint point, LanguageElement element) {
			return InjectFakeElement(path, point, element, LanguageElementType.Unknown);
		}
		/// <summary>
		/// Inserts element into a parsed tree right after the node at point, or after that node's
		/// ancestor under a requested parent type. The node at point is renamed and element is
		/// marked fake, and then the file's project symbols are rebuilt so lookups see the injected
		/// element. ClearFromFakeElement undoes this by reparsing the file.
		/// </summary>
		public bool InjectFakeElement(string path, SourcePoint point, LanguageElement element, LanguageElementType parentType, params LanguageElementType[] parentTypes) {
			// Add an element to the tree
			if (CodeRush.StrUtil.IsNullOrEmpty(path) || point.IsEmpty || element == null) return false;

			ProjectElement activeProject = CodeRush.Source.ActiveProject;
			if (activeProject == null) return false;

			SourceFile file = activeProject.FindDiskFile(path);
			if (file == null) return false;

			// The project's disk file is a proxy without nodes; an open file's parsed tree is its
			// document's file node, which the project's symbols are built from.
			TextDocument document = file.Document as TextDocument;
			SourceFile tree = document == null ? null : document.FileNode as SourceFile;
			// The lookup uses the open document's tree when there is one, and falls back to the
			// disk file's tree otherwise.
			LanguageElement node = (tree ?? file).GetNodeAt(point);
			if ((node == null) || (node.Parent == null)) return false;
			
			LanguageElement parent = node.Parent;
			if (parentType != LanguageElementType.Unknown) {
				parent = GetParent(ref node, parentType, parentTypes);
			}
			// GetParent leaves node unchanged when it finds nothing, so falling back to the direct
			// parent keeps node and parent consistent.
			if (parent == null) parent = node.Parent;
						
			// For example, a node at index 2 in a parent with 5 nodes gives insertion at 3. A node
			// at index 4 gives 5, which is not below the count, so the element is appended.
			int nodeIndex = node.Index + 1;
			if (nodeIndex < parent.NodeCount)
				parent.InsertNode(nodeIndex, element);
			else
				parent.AddNode(element);

			// A node named "Foo" becomes "#Foo#".
			node.Name = string.Format("#{0}#", node.Name);
			element.SetFakeFlag(true);
			file.SymbolsInvalidated = false;

			// Symbols are cleared and rebuilt for this file only, after the tree has been
			// modified.
			activeProject.SourceModel.ClearProjectSymbols(file);
			activeProject.SourceModel.BuildProjectSymbols(file, false, true, true);

			return true;
		}

		/// <summary>
		/// Invalidates the file. For an open document it also marks the parse out of sync and runs
		/// a full parse, which rebuilds the tree from the document's text, where the injected
		/// element never appeared.
		/// </summary>
		public void ClearFromFakeElement(string path) {
			if (CodeRush.StrUtil.IsNullOrEmpty(path)) return;

			ProjectElement activeProject = CodeRush.Source.ActiveProject;
			if (activeProject == null) return;

			SourceFile file = activeProject.FindDiskFile(path);
			if (file == null) return;

			file.Invalidate();
			TextDocument document = file.Document as TextDocument;

			if (document != null) {
				document.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
				document.FullParse();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ProcessInnerTypes(LanguageElement source, LanguageElement sourceClone) {
			return MemberHelper.ProcessInnerTypes(source, sourceClone);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResolveShortTypesToFullTypesIfNeeded(LanguageElement targetElement, LanguageElement source, LanguageElement sourceClone) {
			MemberHelper.ResolveShortTypesToFullTypesIfNeeded(targetElement, source, sourceClone);
		}

		/// <summary>
		/// Needs a call that has both arguments and a source. With a resolve result, the call's
		/// method reference is looked up in the reference-to-declaration mapping. Without one, the
		/// call's declaration is looked up directly. The arguments must be present and match the
		/// parameters one to one in count.
		/// </summary>
		private IParameterElement GetCorrespondingParameter(ScopeResolveResult resolveResult, IElement reference, IElement parentMethodCall) {
			if(reference == null ||
				!(parentMethodCall is IWithArguments) ||
				!(parentMethodCall is IWithSource)) return null;

			IMethodElement methodElement = null;
			if(resolveResult != null) {
				ReferenceDeclarationMapping refDecMapping = resolveResult.GetReferenceDeclarationMapping();
				if(refDecMapping != null) {
					IMethodReferenceExpression mre = ((IWithSource)parentMethodCall).Source as IMethodReferenceExpression;
					if(mre != null) {
						methodElement = refDecMapping[mre] as IMethodElement;
					}
				}
			}
			else {
				methodElement = parentMethodCall.GetDeclaration(false) as IMethodElement; // this should be avoided
			}
			if(methodElement == null) 
				return null;

			IParameterElementCollection parameters = ((IWithParameters)methodElement).Parameters;
			IExpressionCollection args = ((IWithArguments)parentMethodCall).Args;
			if( args == null || args.Count == 0 ||
				parameters == null || parameters.Count == 0 ||
				args.Count != parameters.Count)
				return null;

			IExpression genericReference;
			// For `Foo(ref x)`, the argument list holds the `ref x` wrapper, not `x`, so the
			// wrapper is looked up. Its index, for example 0, selects parameters[0].
			if(reference.Parent is IArgumentDirectionExpression)
			    genericReference = reference.Parent as IArgumentDirectionExpression;
			else
				genericReference = reference as IExpression;

			int paramIndex = args.IndexOf(genericReference);
			if(paramIndex == -1)
				return null;

			return parameters[paramIndex];
		}

		/// <summary>
		/// Returns false when the reference is not inside a call or has no mapped parameter.
		/// Otherwise it returns true when the parameter's direction equals any of directions.
		/// </summary>
		private bool ReferenceIsPassedAsAnArgumentWithTheSpecifiedDirection(ScopeResolveResult resolveResult, IElement reference, params ArgumentDirection[] directions) {
			IElement parentMethodCall = reference.GetParent(LanguageElementType.MethodCallExpression, LanguageElementType.MethodCall);
			if(parentMethodCall != null) {
				IParameterElement resultParameter = GetCorrespondingParameter(resolveResult, reference, parentMethodCall);
				if(resultParameter == null) {
					return false;
				}
				if(directions != null) {
					foreach(ArgumentDirection direction in directions) {
						if(resultParameter.Direction == direction)
							return true;
					}
				}
			}
			return false;
		}

		public bool ReferenceIsPassedByRefOrOutArgument(ScopeResolveResult resolveResult, IElement reference) {
			// InOut and Out together cover both ref and out parameters.
			return ReferenceIsPassedAsAnArgumentWithTheSpecifiedDirection(resolveResult, reference, ArgumentDirection.InOut, ArgumentDirection.Out);
		}
		public bool ReferenceIsPassedByRefOrOutArgument(IElement reference) {
			return ReferenceIsPassedByRefOrOutArgument(null, reference);
		}
		public bool ReferenceIsPassedByRefArgument(ScopeResolveResult resolveResult, IElement reference) {
			return ReferenceIsPassedAsAnArgumentWithTheSpecifiedDirection(resolveResult, reference, ArgumentDirection.InOut);
		}
		public bool ReferenceIsPassedByRefArgument(IElement reference) {
			return ReferenceIsPassedByRefArgument(null, reference);
		}
		public bool ReferenceIsPassedAsOutArgument(ScopeResolveResult resolveResult, IElement reference) {
			return ReferenceIsPassedAsAnArgumentWithTheSpecifiedDirection(resolveResult, reference, ArgumentDirection.Out);
		}
		public bool ReferenceIsPassedAsOutArgument(IElement reference) {
			return ReferenceIsPassedAsOutArgument(null, reference);
		}
		/// <summary>
		/// True when the reference sits in a call argument that maps to a declared parameter,
		/// whatever its direction.
		/// </summary>
		public bool ReferenceIsPassedAsAnArgument(ScopeResolveResult resolveResult, IElement reference) {
			IElement parentMethodCall = reference.GetParent(LanguageElementType.MethodCallExpression, LanguageElementType.MethodCall);
			return parentMethodCall != null && GetCorrespondingParameter(resolveResult, reference, parentMethodCall) != null;
		}
		public bool ReferenceIsPassedAsAnArgument(IElement reference) {
			return ReferenceIsPassedAsAnArgument(null, reference);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MenuActivated() {
			_IsMenuActive = true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MenuDeactivated() {
			_IsMenuActive = false;
		}

		public RefactoringProviderBase Active {
			get { return _ActiveRefactoring; }
		}

		public bool IsActive {
			get { return Active != null; }
		}

		/// <summary>
		/// Collects every plug-in extension registered under ExtensionName as a refactoring
		/// provider, as a new array on each read.
		/// </summary>
		public RefactoringProviderBase[] Providers {
			get { 
				PlugInExtension[] providers = CodeRush.PlugInExtensions[ExtensionName];
				RefactoringProviderBase[] result = ArrayEx.Convert<PlugInExtension, RefactoringProviderBase>(providers);
				return result;
			}
		}

		public RefactoringProviderBase[] AvailableRefactorings {
			get { return GetAvailableRefactorings(); }
		}

		/// <summary>
		/// Lets CheckRefactoringAvailability be marshalled through SynchronizationManager.Invoke.
		/// </summary>
		delegate bool AvailabilityCheck(RefactoringProviderBase provider);

		private bool CheckRefactoringAvailability(RefactoringProviderBase provider) {
			return provider != null && provider.IsAvailable;
		}

		/// <summary>
		/// Checks IsAvailable on the calling thread and stops at the first available provider.
		/// </summary>
		public bool CanShowSmartTag {
			get { 
				foreach(RefactoringProviderBase provider in Providers) {
					if(CheckRefactoringAvailability(provider))
						return true;
				}
	      		return false;
	      	}
		}

		/// <summary>
		/// The abort flag is checked before each provider. An abort returns false even if a
		/// provider not yet reached would have been available.
		/// </summary>
		public bool CanShowSmartTagAsync(AsyncAvailabilityEventArgs ea) {
			foreach(RefactoringProviderBase provider in Providers) {
				if(ea.IsAborted) return false;
				if(CheckProviderAvailability(provider)) return true;
			}
			return false;
		}


		/// <summary>
		/// Above VS2008, availability is checked directly on the calling thread. Otherwise the
		/// check may be marshalled, depending on the provider.
		/// </summary>
		private bool CheckProviderAvailability(RefactoringProviderBase provider) {
			if(provider == null) return false;
			if(CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2008))
				return CheckRefactoringAvailability(provider);
			return CheckProviderAvailabilityWithPossibleInvoke(provider);
		}

		/// <summary>
		/// Providers that support async mode are checked directly. The rest are checked through
		/// SynchronizationManager.Invoke, and its boxed bool result is unboxed.
		/// </summary>
		private bool CheckProviderAvailabilityWithPossibleInvoke(RefactoringProviderBase provider) {
			if(provider == null) return false;
			if(provider.SupportsAsyncMode) {
				if(CheckRefactoringAvailability(provider)) return true;
			} else {
				// Invoke required
				bool isAvailable = (bool)SynchronizationManager.Invoke(new AvailabilityCheck(CheckRefactoringAvailability), new object[] { provider });
				if(isAvailable) return true;
			}
			return false;
		}

		public PickerBase ActivePicker {
			get { return _ActivePicker; }
		}

		public bool IsMenuActive {
			get { return _IsMenuActive; }
		}

		/// <summary>
		/// Requires all three conditions: a picker is set, it reports itself active, and it is
		/// visible.
		/// </summary>
		public bool PickerIsActive {
			get { 
				return	(ActivePicker != null) && 
						(ActivePicker.IsActive) && 
						(ActivePicker.IsVisible);
			}
		}

		public bool SuppressActionHints {
			get { return _SuppressActionHints; }
			set {
				if (_SuppressActionHints == value) return;
				_SuppressActionHints = value;
			}
		}

		/// <summary>
		/// Forwards only when a different engine object is set. When none is set, it returns early,
		/// without triggering the Engine getter's demand, and it never calls into itself.
		/// </summary>
		public void HideSmartTag() {
			if (_Engine == null || _Engine == this) return;
			if (Engine != null)
				Engine.HideSmartTag();
		}

		/// <summary>
		/// Follows the same rule as HideSmartTag: false unless a separate engine exists and reports
		/// an active smart tag.
		/// </summary>
		public bool IsSmartTagActive {
			get {
				if (_Engine == null || _Engine == this) return false;
				return (Engine != null) && Engine.IsSmartTagActive;
			}
		}
		#region Obsolete
		[Obsolete("Use CodeRush.Refactoring.Active"), EditorBrowsable(EditorBrowsableState.Never)]
		public RefactoringProviderBase ActiveRefactoring {
			get { return Active; }
		}

		[Obsolete("Use CodeRush.Refactoring.IsActive"), EditorBrowsable(EditorBrowsableState.Never)]
		public bool RefactoringIsActive {
			get { return Active != null; }
		}

		[Obsolete("Use CodeRush.Refactoring.IsMenuActive"), EditorBrowsable(EditorBrowsableState.Never)]
		public bool RefactoringMenuIsActive {
			get { return IsMenuActive; }
		}

		[Obsolete("Use CodeRush.Refactoring.MenuActivated"), EditorBrowsable(EditorBrowsableState.Never)]
		public void ActivateRefactoringMenu() {
			MenuActivated();
		}

		[Obsolete("Use CodeRush.Refactoring.MenuDeactivated"), EditorBrowsable(EditorBrowsableState.Never)]
		public void DeactivateRefactoringMenu() {
			MenuDeactivated();
		}

		/// <summary>
		/// The EditPoint is kept in the field even when no matching TextDocument is found. When one
		/// is found, the point's line and character offset are also stored there under a fixed
		/// marker name.
		/// </summary>
		[Obsolete("Use TextDocument.StoreInsertionPoint"), EditorBrowsable(EditorBrowsableState.Never)]
		public void StoreInsertionPoint(EnvDTE.EditPoint point) {

			if (point == null) throw new ArgumentNullException("point");
			_InsertionPoint = point;
			TextDocument document = CodeRush.Documents.FindTextDocument(point.Parent);
			if (document == null) {
				LogBase<Log>.SendWarning("RefactoringServices: Could not find TextDocument from EnvDTE.EditPoint.");
				return;
			}
			document.StoreInsertionPoint("$ZenmeRix$", point.Line, point.LineCharOffset);
		}

		[Obsolete("Use TextDocument.GetInsertionPoint"), EditorBrowsable(EditorBrowsableState.Never)]
		public EnvDTE.EditPoint GetInsertionPoint() {
			return _InsertionPoint;
		}

		[Obsolete("Do not use"), EditorBrowsable(EditorBrowsableState.Never)]
		public void CleanUpInsertionPoint() {
			if (_InsertionPoint == null) return;
			TextDocument document = CodeRush.Documents.FindTextDocument(_InsertionPoint.Parent);
			if (document != null)
				document.RemoveInsertionPoint("$ZenmeRix$");
			_InsertionPoint = null;
		}
		#endregion

		/// <summary>
		/// Plain storage with no validation. This class does not read it anywhere else.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SmartTagProviderBase RefactoringSmartTagProvider {
			get { return _RefactoringSmartTagProvider; }
			set { _RefactoringSmartTagProvider = value; }
		}
	}
}
