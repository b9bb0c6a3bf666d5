/*
 * Models a selected range inside a method-like element (`_Target`) and collects what the selection
 * depends on. This collected data is then available for extracting the selection into new code.
 * `DetectItems` rebuilds the collections in a fixed order: local declarations of the whole target,
 * then references to those locals whose names occur in the range, then flow breaks split into
 * returns and other breaks, and optionally field, method and `this` references. Ranges stored in
 * the collections are relative to the target's start, and `HasCodeAfter` turns them back into
 * document positions. `TakeElementsFrom` moves items that fall inside this range out of another
 * `MethodRange`. `UsedNamespaces` gathers namespaces of resolved types across calls; nothing here
 * clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_Extractions {
	/// <summary>
	/// Represents a range within a method.
	/// </summary>
	public partial class MethodRange : CodeRange {

		/// <summary>
		/// Pairs one namespace name with the document ranges of every element whose resolved type
		/// belongs to that namespace.
		/// </summary>
		public class UsedNamespace {

			public SourceRangeCollection Ranges;
			public string NamespaceName;

			public UsedNamespace(string namespaceName) {
				this.Ranges = new SourceRangeCollection();
				this.NamespaceName = namespaceName;
			}

		}

		/// <summary>
		/// Keeps at most one entry per namespace name. `Find` scans linearly with an ordinal,
		/// case-sensitive string comparison and returns null when no entry matches.
		/// </summary>
		public class UsedNamespaceList : List<UsedNamespace> {

			public UsedNamespace Find(string namespaceName) {
				foreach (UsedNamespace ns in this) {
					if (ns.NamespaceName == namespaceName)
						return ns;
				}
				return null;
			}

			/// <summary>
			/// Merges by name. For example, `Add("A.B", r1)` followed by `Add("A.B", r2)` leaves
			/// one entry whose `Ranges` holds r1 and r2, while `Add("A.C", r3)` creates a second
			/// entry.
			/// </summary>
			public void Add(string namespaceName, SourceRange range) {
				UsedNamespace ns = Find(namespaceName);
				if (ns == null) {
					ns = new UsedNamespace(namespaceName);
					base.Add(ns);
				}
				ns.Ranges.Add(range);
			}

		}

		/// <summary>
		/// Supplies this range's name, and its start is the origin for every relative range built
		/// below.
		/// </summary>
		private LanguageElement _Target;

		/// <summary>
		/// Maps each local `BaseVariable` to a collection of its references. A variable is entered
		/// only the first time it is seen, so later `DetectItems` calls do not refresh its
		/// collection. `GetReferencesHash` exposes this map.
		/// </summary>
		private Hashtable _LocalsHash;

		private CodeRangeCollection _LocalDeclarations;
		private CodeRangeCollection _LocalReferences;
		private CodeRangeCollection _FieldReferences;
		private CodeRangeCollection _QualifiedReferences;
		private CodeRangeCollection _FlowBreaks;
		private CodeRangeCollection _ReturnStatements;

		private UsedNamespaceList _UsedNamespaces;

		public MethodRange(LanguageElement target, SmartTextBuffer buffer, SourceRange range)
			: base(buffer, range) {
			_Target = target;
			_LocalsHash = new Hashtable();
			this._Name = _Target.Name;
			_LocalDeclarations = new CodeRangeCollection();
			_LocalReferences = new CodeRangeCollection();
			_FieldReferences = new CodeRangeCollection();
			_QualifiedReferences = new CodeRangeCollection();
			_FlowBreaks = new CodeRangeCollection();
			_ReturnStatements = new CodeRangeCollection();
			_UsedNamespaces = new UsedNamespaceList();
		}

		/// <summary>
		/// True only for variables flagged implicit that are not `ImplicitVariable` instances. Such
		/// variables get a buffer-less `LocalDeclaration` instead of source ranges.
		/// </summary>
		private bool IsImplicitVariableWithNoRange(BaseVariable variable) {
			if(variable is ImplicitVariable)
				return false;
			return variable.IsImplicit;
		}

		/// <summary>
		/// Returns null when there is no buffer or target, or when the element is not a
		/// `BaseVariable`. Otherwise it stores the element's whole range and name range relative to
		/// `Target.Range.Start`.
		/// </summary>
		private LocalDeclaration ToDeclaration(LanguageElement element) {
			if (Buffer == null || Target == null)
				return null;
			LocalDeclaration result = null;
			if (!(element is BaseVariable))
				return null;
			BaseVariable var = (BaseVariable)element;
			if (IsImplicitVariableWithNoRange(var))
				return new LocalDeclaration(var);
			SourceRange sourceRange = element.Range.ExtractFromDocument(Target.Range.Start);
			SourceRange nameRange = element.NameRange.ExtractFromDocument(Target.Range.Start);
			result = new LocalDeclaration(Buffer, sourceRange, element);
			result.NameReference = Buffer.CreateReference(nameRange);
			// Uninitialized declarations return here, before `InitReference` and `OriginalRange`
			// are assigned.
			if (!result.IsInitialized)
				return result;
			InitializedVariable expr = element as InitializedVariable;
			if (expr != null)
				if (expr.Expression != null) {
					SourceRange initRange = expr.Expression.Range.ExtractFromDocument(Target.Range.Start);
					result.InitReference = Buffer.CreateReference(initRange);
				}
			result.OriginalRange = element.Range;
			return result;
		}

		/// <summary>
		/// Only `ElementReferenceExpression` elements report `IsModified`. Every other element kind
		/// yields an unmodified reference. `OriginalRange` keeps the absolute document range next
		/// to the relative one.
		/// </summary>
		private LocalReference ToReference(LanguageElement element) {
			bool modified = false;
			if (element is ElementReferenceExpression)
				modified = (element as ElementReferenceExpression).IsModified;
			SourceRange sourceRange = element.Range.ExtractFromDocument(Target.Range.Start);
			return new LocalReference(Buffer, sourceRange, element.Name) {
				Element = element, IsModified = modified, OriginalRange = element.Range
			};
		}

		/// <summary>
		/// Builds the range from the element's line and offset coordinates. It rebases the range
		/// onto the target's start line and offset, the same origin used by the other conversions.
		/// </summary>
		private FlowBreak ToFlowBreak(LanguageElement element) {
			SourcePoint p = new SourcePoint(Target.StartLine, Target.StartOffset);
			SourceRange sa = new SourceRange(element.StartLine, element.StartOffset, element.EndLine, element.EndOffset);
			sa = sa.ExtractFromDocument(p);
			FlowBreak result = new FlowBreak(Buffer, sa, element);
			return result;
		}

		/// <summary>
		/// Goes from element to its declaration, then to the declared element's resolved type, then
		/// to that type's namespace. Any missing link ends the call silently. The recorded range is
		/// the element's absolute document range, not a relative one.
		/// </summary>
		private void AddUsedNamespace(LanguageElement element) {
			if (element == null)
				return;
			LanguageElement le = null;
			IElement decl = element.GetDeclaration();
			if (decl != null)
				le = decl.ToLanguageElement();
			if (le == null)
				return;
			ITypeElement it = ParserServices.SourceTreeResolver.ResolveElementType(le) as ITypeElement;
			if (it == null || it.ParentNamespace == null)
				return;
			_UsedNamespaces.Add(it.ParentNamespace.FullName, element.Range);
		}

		/// <summary>
		/// Collects every local of the whole target, not just those in the selection. Declarations
		/// that `ToDeclaration` rejects are dropped before the namespace check.
		/// </summary>
		private void FillLocalDeclarations(bool checkNamespaces) {
			_LocalDeclarations.Clear();
			ArrayList arrLocalDelarations = CodeRush.Refactoring.CollectLocalDeclarations(Target);
			for (int i = 0; i < arrLocalDelarations.Count; i++) {
				LanguageElement element = (LanguageElement)arrLocalDelarations[i];
				if (element != null) {
					LocalDeclaration decl = ToDeclaration(element);
					if (decl != null) {
						_LocalDeclarations.Add(decl);
						if (checkNamespaces)
							AddUsedNamespace(element);
					}
				}
			}
		}

		/// <summary>
		/// `usedLocalsHash` acts as a name filter. When the variable's name occurs in the range,
		/// all of the variable's references are taken, including those outside the range. When the
		/// name is absent, the variable still gets an empty entry in `_LocalsHash`, but no
		/// references are added.
		/// </summary>
		private void FillLocalReferences(Hashtable usedLocalsHash, LocalDeclaration declaration, bool checkNamespaces) {
			if (declaration == null)
				return;
			BaseVariable var = declaration.Element as BaseVariable;
			if (var == null)
				return;
			ArrayList arrReferences = usedLocalsHash.ContainsKey(var.Name) ? var.References : null;

			if (!_LocalsHash.ContainsKey(var)) {
				LanguageElementCollection arr = new LanguageElementCollection();
				if (arrReferences != null)
					arr.AddRange(arrReferences);
				_LocalsHash.Add(var, arr);
			}

			if (arrReferences != null) {
				for (int i = 0; i < arrReferences.Count; i++) {
					LanguageElement element = (LanguageElement)arrReferences[i];
					LocalReference reference = ToReference(element);
					reference.Declaration = declaration;
					declaration.LocalReferences.Add(reference);
					_LocalReferences.Add(reference);
					if (checkNamespaces)
						AddUsedNamespace(element);
				}

			}
		}

		/// <summary>
		/// Maps each name that `LocalNameFilter` matches within the range to the first element seen
		/// with that name. Key matching follows the language's case sensitivity, so in a
		/// case-insensitive language `Total` and `total` share one key.
		/// </summary>
		private Hashtable GetPossibleUsedLocalsHash(LanguageElement target, SourceRange range) {
			Hashtable hashLocals = HashtableUtils.CreateHashtable(
				CodeRush.Language.IsLanguageCaseSensitive(target));

			LocalNameFilter filter = new LocalNameFilter(range);
			foreach (LanguageElement element in new ElementEnumerable(target, filter, true)) {
				if (!hashLocals.ContainsKey(element.Name)) {
					hashLocals.Add(element.Name, element);
				}
			}

			return hashLocals;
		}

		private LanguageElement GetDeclaration(LanguageElement element) {
			if (element == null)
				return null;
			IElement decl = element.GetDeclaration();
			if (decl == null)
				return null;
			return decl.ToLanguageElement();
		}

		/// <summary>
		/// Sets `descends` when the target type is the member's declaring type or derives from it.
		/// The declaring type is returned either way, or null when the element has no enclosing
		/// class, interface, struct or module.
		/// </summary>
		private TypeDeclaration GetParentType(LanguageElement element, TypeDeclaration target, out bool descends) {
			descends = false;
			if (element == null || target == null)
				return null;
			TypeDeclaration type = element.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (type == null)
				return null;
			descends = target.DescendsFrom(type.FullName) || target.FullName == type.FullName;
			return type;
		}

		/// <summary>
		/// True when the element's qualifier resolves to a declaration lying inside the range, such
		/// as a local declared in the selection. `base`, `this`, and qualifiers containing a pre-
		/// or post-increment always give false.
		/// </summary>
		private bool IsQualifierInRange(LanguageElement element, SourceRange range) {
			if (element == null || range.IsEmpty)
				return false;
			if (!(element is IHasQualifier))
				return false;
			LanguageElement qualifier = ((IHasQualifier)element).Qualifier;

			if(qualifier == null)
				return false;
			if (qualifier is BaseReferenceExpression || qualifier is ThisReferenceExpression ||
				(qualifier.FindChildByElementType(LanguageElementType.PostIncrementExpression, true) != null) ||
				(qualifier.FindChildByElementType(LanguageElementType.PreIncrementExpression, true) != null))
				return false;

			IElement m_element = qualifier.GetDeclaration();
			if (m_element == null)
				return false;
			LanguageElement langElement = m_element.ToLanguageElement();
			if (langElement == null)
				return false;

			return range.Contains(langElement.Range);
		}

		/// <summary>
		/// True only for an explicit qualifier other than `this` or `base`. Such references already
		/// name their own instance, so no qualifier has to be generated.
		/// </summary>
		private bool HasQualifier(LanguageElement element) {
			if (element == null)
				return false;
			if (!(element is IHasQualifier))
				return false;
			Expression qualifier = ((IHasQualifier)element).Qualifier;
			if (qualifier == null || qualifier is BaseReferenceExpression || qualifier is ThisReferenceExpression)
				return false;
			return true;
		}

		/// <summary>
		/// Walks every element of the target and keeps those that do not start before the range
		/// start; the end of the range is not checked here. References to fields, properties and
		/// methods are then sorted into qualified or plain field references.
		/// </summary>
		private void FillFieldReferences(SourceRange range) {
			TypeDeclaration declaredType = _Target.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (declaredType == null)
				return;
			string className  = declaredType.FullName;
			foreach (LanguageElement element in new ElementEnumerable(_Target, true)) {
				if (element == null)
					continue;
				if (element.Range.StartsBefore(range.Start.Line, range.Start.Offset))
					continue;
				if (IsQualifierInRange(element, range))
					continue;
				Member decl = GetDeclaration(element) as Member;
				if (decl == null)
					continue;
				// Locals are filtered out here because only members whose variable is a field
				// continue.
				if (!(decl is BaseVariable || decl is Property || decl is Method))
					continue;
				if (decl is BaseVariable && !((BaseVariable)decl).IsField)
					continue;
				LocalReference reference = ToReference(element);
				// `ToDeclaration` accepts only `BaseVariable`, so properties and methods get null
				// here. That is why properties, and below methods, fall back to a declaration
				// built from the member alone.
				reference.Declaration = ToDeclaration(decl);
				if (reference.Declaration == null) {
					if (decl is Property)
						reference.Declaration = new LocalDeclaration(decl);
				}
				bool descends;
				reference.DeclarationParentType = GetParentType(decl, declaredType, out descends);
				if (reference.DeclarationParentType == null)
					continue;
				// Members of the declaring type or its ancestors that are neither private nor
				// family are reached through a qualifier. Anything else, including private fields
				// of the type itself, goes to `_FieldReferences`.
				if (descends && decl.Visibility != MemberVisibility.Private && decl.Visibility != MemberVisibility.Family) {
					reference.DeclarationParentType = declaredType;
					if (reference.Declaration == null) {
						if (decl is Method)
							reference.Declaration = new LocalDeclaration(decl);
					}
					if (!HasQualifier(element)) {
						// A static member's text is rewritten to qualifier plus name and it is not
						// listed. An instance member is listed so its parameter-style qualifier
						// can be supplied. References with their own qualifier are neither
						// rewritten nor listed.
						reference.QualifierName = GetQualifiedName(className, !decl.IsStatic);
						if (decl.IsStatic)
							reference.Text = reference.QualifierName + reference.Name;
						else
							_QualifiedReferences.Add(reference);
					}
				} else
					_FieldReferences.Add(reference);
				AddUsedNamespace(element);
			}
		}

		/// <summary>
		/// True when the variable's declaring type is `targetType` itself or one of its ancestors.
		/// False when either argument is null or the variable has no enclosing type.
		/// </summary>
		private bool IsValidLocation(TypeDeclaration targetType, BaseVariable declaration) {
			if (targetType == null || declaration == null)
				return false;
			TypeDeclaration parentType = declaration.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (parentType == null)
				return false;
			if (targetType.FullName == parentType.FullName || targetType.DescendsFrom(parentType.FullName))
				return true;
			return false;
		}

		/// <summary>
		/// With `formatName`, the type name is turned into a parameter-style name and made unique
		/// first. The language generator then renders a member access with an empty member name, so
		/// the result is the qualifier text followed by the access separator. C++ uses the pointer
		/// member reference form.
		/// </summary>
		private string GetQualifiedName(string typeName, bool formatName) {
			string name = typeName;
			if (formatName) {
				name = ExtractMethodRefactoring.FormatParamName(typeName);
				name = ExtractMethodRefactoring.MakeUniqueName(name);
			}
			if (CodeRush.Language.IsCPlusPlus) {
				PointerMethodReference reference = new PointerMethodReference(null, string.Empty, SourceRange.Empty);
				reference.Qualifier = new ElementReferenceExpression(name);
				return CodeRush.Language.GenerateElement(reference);
			}
			MethodReferenceExpression reference2 = new MethodReferenceExpression(string.Empty, SourceRange.Empty);
			reference2.Qualifier = new ElementReferenceExpression(name);
			return CodeRush.Language.GenerateElement(reference2);
		}

		/// <summary>
		/// Considers only method calls lying wholly inside the range whose qualifier is not
		/// declared in the range. These must be declared in the target's type or an ancestor, and
		/// must have visibility `Other` or descend. Unlike `FillFieldReferences`, the qualifier is
		/// built from the type's short `Name`.
		/// </summary>
		private void FillMethodCallReferences(SourceRange range) {
			TypeDeclaration declaredType = _Target.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (declaredType == null)
				return;
			foreach (MethodReferenceExpression methodReferenceExpression in new ElementEnumerable(_Target, LanguageElementType.MethodReferenceExpression, true)) {
				if (!range.Contains(methodReferenceExpression.Range))
					continue;
				if (IsQualifierInRange(methodReferenceExpression, range))
					continue;
				Method decl = GetDeclaration(methodReferenceExpression) as Method;
				if (decl == null)
					continue;
				bool descends;
				LocalReference reference = ToReference(methodReferenceExpression);
				reference.DeclarationParentType = GetParentType(decl, declaredType, out descends);
				if (reference.DeclarationParentType == null)
					continue;
				if (reference.DeclarationParentType.FullName == declaredType.FullName || descends) {
					if (decl.Visibility == MemberVisibility.Other || descends) {
						reference.Declaration = new LocalDeclaration(decl);
						if (descends && !HasQualifier(methodReferenceExpression)) {
							reference.QualifierName = GetQualifiedName(declaredType.Name, !decl.IsStatic);
							reference.DeclarationParentType = declaredType;
						}
						_QualifiedReferences.Add(reference);
						// The namespace is taken from the declaring type element itself rather
						// than from the call expression.
						AddUsedNamespace(reference.DeclarationParentType);
					}
				}
			}
			AddThisReferences(range, declaredType);
		}

		/// <summary>
		/// this used on its own in the range (passed on, returned, compared): code extracted into
		/// another type reaches the instance through a parameter of the declaring type, so each
		/// such use is a qualified reference whose text becomes that parameter's name. this as the
		/// qualifier of a member goes with the member's reference.
		/// </summary>
		private void AddThisReferences(SourceRange range, TypeDeclaration declaredType) {
			foreach (LanguageElement element in new ElementEnumerable(_Target, typeof(ThisReferenceExpression), true)) {
				if (element == null || !range.Contains(element.Range))
					continue;
				IHasQualifier parent = element.Parent as IHasQualifier;
				if (parent != null && parent.Qualifier == element)
					continue;
				SourceRange sourceRange = element.Range.ExtractFromDocument(Target.Range.Start);
				LocalReference reference = new LocalReference(Buffer, sourceRange, string.Empty) {
					Element = element, OriginalRange = element.Range
				};
				reference.Declaration = new LocalDeclaration(declaredType);
				reference.DeclarationParentType = declaredType;
				reference.QualifierName = GetQualifiedName(declaredType.Name, true);
				_QualifiedReferences.Add(reference);
			}
		}

		/// <summary>
		/// True when the element lies in an anonymous method or lambda inside the target (the
		/// innermost method, accessor or anonymous method that holds the selection): its flow
		/// breaks leave that body, not the extracted code.
		/// </summary>
		private bool IsInsideSelectedAnonymousMethodOrLambda(LanguageElement target, LanguageElement element) {
			for (LanguageElement parent = element.Parent; parent != null && parent != target; parent = parent.Parent)
				if (parent is AnonymousMethodExpression)
					return true;
			return false;
		}

		/// <summary>
		/// Must run after `FillLocalDeclarations`, because references are gathered per declaration.
		/// `BeginResolve` and `EndResolve` bracket the batch of resolutions, and the `finally`
		/// block ends the session even when collecting throws.
		/// </summary>
		private void FillLocalReferences(SourceRange range, bool checkNamespace) {
			Hashtable hash = GetPossibleUsedLocalsHash(_Target, range);
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			resolver.BeginResolve();
			try {
				_LocalReferences.Clear();
				for (int i = 0; i < _LocalDeclarations.Count; i++)
					FillLocalReferences(hash, _LocalDeclarations[i] as LocalDeclaration, checkNamespace);
			} finally {
				resolver.EndResolve();
			}
		}

		/// <summary>
		/// Gathers flow breaks of the whole target. Breaks inside a nested anonymous method or
		/// lambda are dropped, and the rest are split into return statements and other breaks.
		/// </summary>
		private void FillFlowBreaks() {
			_FlowBreaks.Clear();
			_ReturnStatements.Clear();
			ArrayList arrFlowBreaks = SourceUtils.GetFlowBreaks(Target);
			for (int i = 0; i < arrFlowBreaks.Count; i++) {
				LanguageElement element = (LanguageElement)arrFlowBreaks[i];
				if (element != null) {
					FlowBreak fb = ToFlowBreak(element);
					if (!IsInsideSelectedAnonymousMethodOrLambda(Target, element)) {
						if (SourceUtils.IsReturnFlowBreak(element))
							_ReturnStatements.Add(fb);
						else
							_FlowBreaks.Add(fb);
					}
				}
			}
		}

		/// <summary>
		/// Iterates backwards so that removing an item does not shift the indices still to be
		/// visited. Only items whose range this range contains are moved from `elements` to
		/// `destination`.
		/// </summary>
		private void TakeElements(CodeRangeCollection destination, CodeRangeCollection elements) {
			if (elements == null || destination == null)
				return;
			for (int i = elements.Count - 1; i >= 0; i--) {
				if (Contains(elements[i].Range)) {
					destination.Add(elements[i]);
					elements.Remove(elements[i]);
				}
			}
		}

		/// <summary>
		/// Finds all the range's local elements.
		/// </summary>
		public void DetectItems(SourceRange range) {
			DetectItems(range, true);
		}

		/// <summary>
		/// Leaves field and method detection off.
		/// </summary>
		public void DetectItems(SourceRange range, bool checkNamespaces) {
			DetectItems(range, checkNamespaces, false);
		}

		/// <summary>
		/// Field and qualified references are cleared even when `withFieldsAndMethods` is false, so
		/// they are empty after such a call. Declarations must come before references.
		/// </summary>
		public void DetectItems(SourceRange range, bool checkNamespaces, bool withFieldsAndMethods) {
			_FieldReferences.Clear();
			_QualifiedReferences.Clear();
			FillLocalDeclarations(checkNamespaces);
			FillLocalReferences(range, checkNamespaces);
			FillFlowBreaks();
			if (!withFieldsAndMethods)
				return;
			FillFieldReferences(range);
			FillMethodCallReferences(range);
		}

		/// <summary>
		/// Moves each kind of collected item that lies inside this range out of `range` and into
		/// the matching collection here, leaving the rest in `range`.
		/// </summary>
		public void TakeElementsFrom(MethodRange range) {
			TakeElements(this.LocalDeclarations, range.LocalDeclarations);
			TakeElements(this.LocalReferences, range.LocalReferences);
			TakeElements(this.FlowBreaks, range.FlowBreaks);
			TakeElements(this.ReturnStatements, range.ReturnStatements);
			TakeElements(this.FieldReferences, range.FieldReferences);
			TakeElements(this.QualifiedReferences, range.QualifiedReferences);
		}

		/// <summary>
		/// With a null range, the answer is whether the target has any child nodes. Otherwise the
		/// relative start and end are restored against the target's start, and the root nodes
		/// inside that span are found. The result is true when the last root node has a following
		/// statement to execute, and false when there are none.
		/// </summary>
		public bool HasCodeAfter(CodeRange range) {
			if (range == null)
				return _Target.NodeCount > 0;
			SourcePoint ttt = _Target.Range.Start;
			SourcePoint tst = range.Start.RestoreToDocument(ttt);
			SourcePoint target = range.End.RestoreToDocument(ttt);
			SourceRange rg = new SourceRange(tst, target);
			LanguageElement[] elements = SourceModelUtils.GetNodesAffectedByRange(_Target, rg);
			elements = SourceModelUtils.GetRootNodesInsideRange(elements, rg);
			int count = elements.Length;
			if (count == 0)
				return false;
			LanguageElement lastElement = elements[count - 1];
			return CodeRush.Source.GetNextStatementToExecute(lastElement) != null;
		}

		/// <summary>
		/// Matches references by the declaration's name, not by object identity.
		/// </summary>
		public CodeRangeCollection FindLocalReferences(LocalDeclaration declaration) {
			return LocalReferences.FindRange(declaration.Name);
		}

		/// <summary>
		/// Filters the name matches down to references flagged `IsModified` by `ToReference`.
		/// </summary>
		public CodeRangeCollection FindModifiedReferences(LocalDeclaration declaration) {
			CodeRangeCollection attr = new CodeRangeCollection();
			CodeRangeCollection refs = FindLocalReferences(declaration);
			for (int i = 0; i < refs.Count; i++) {
				LocalReference r = refs[i] as LocalReference;
				if (r != null)
					if (r.IsModified)
						attr.Add(refs[i]);
			}
			return attr;
		}

		/// <summary>
		/// Applies the same `IsModified` filter across all local references regardless of
		/// declaration.
		/// </summary>
		public CodeRangeCollection FindAllModifiedReferences() {
			CodeRangeCollection attr = new CodeRangeCollection();
			for (int i = 0; i < LocalReferences.Count; i++) {
				LocalReference r = LocalReferences[i] as LocalReference;
				if (r != null)
					if (r.IsModified)
						attr.Add(LocalReferences[i]);
			}
			return attr;
		}

		/// <summary>
		/// Returns the declaration that precedes `d` in `LocalDeclarations`, or null when `d` is
		/// first.
		/// </summary>
		public LocalDeclaration GetRightDeclaration(LocalDeclaration d) {
			LocalDeclaration result = null;
			int pos = this.LocalDeclarations.IndexOf(d);
			if (pos > 0)
				result = (LocalDeclaration)LocalDeclarations[pos - 1];
			return result;
		}

		/// <summary>
		/// Returns the declaration that follows `d` in `LocalDeclarations`, or null when `d` is
		/// last.
		/// </summary>
		public LocalDeclaration GetLeftDeclaration(LocalDeclaration d) {
			LocalDeclaration result = null;
			int pos = this.LocalDeclarations.IndexOf(d);
			if (pos < LocalDeclarations.Count - 1)
				result = (LocalDeclaration)LocalDeclarations[pos + 1];
			return result;
		}

		/// <summary>
		/// Collects the target's declarations again from the source tree instead of reading
		/// `_LocalDeclarations`. The raw elements are returned, including those `ToDeclaration`
		/// would reject, with null entries skipped.
		/// </summary>
		public LanguageElementCollection GetVariableDeclarations() {
			if (_LocalDeclarations == null)
				return null;
			ArrayList decls = CodeRush.Refactoring.CollectLocalDeclarations(_Target);
			LanguageElementCollection result = new LanguageElementCollection();
			foreach (LanguageElement decl in decls) {
				if (decl != null)
					result.Add(decl);
			}
			return result;
		}

		public Hashtable GetReferencesHash() {
			return _LocalsHash;
		}

		#region properties
		public LanguageElement Target {
			get { return _Target; }
		}

		/// <summary>
		/// Computed from the target on each read, not cached.
		/// </summary>
		public bool IsEnclosedInLoop {
			get { return SourceUtils.IsEnclosedInLoop(_Target); }
		}

		public bool HasReturnStatemens {
			get { return this.ReturnStatements.Count > 0; }
		}

		public CodeRangeCollection ReturnStatements {
			get { return _ReturnStatements; }
		}

		public CodeRangeCollection LocalDeclarations {
			get { return _LocalDeclarations; }
		}

		public CodeRangeCollection LocalReferences {
			get { return _LocalReferences; }
		}

		public CodeRangeCollection FieldReferences {
			get { return _FieldReferences; }
		}

		public CodeRangeCollection QualifiedReferences {
			get { return _QualifiedReferences; }
		}

		public CodeRangeCollection FlowBreaks {
			get { return _FlowBreaks; }
		}

		public UsedNamespaceList UsedNamespaces {
			get { return _UsedNamespaces; }
		}
		#endregion

	}
}
