/*
 * Finds code issues in a parsed source scope and reports them through a CheckCodeIssuesEventArgs:
 * smells for overly complex members, errors for references with no declaration, and dead code for
 * declarations nothing refers to. Each searcher overrides CheckCodeIssues, reads ea.Scope, gathers
 * candidate elements and reports each one only if ea.IsSuppressed does not exclude it. The
 * abstract base supplies shared helpers that inspect member bodies, thrown exceptions, case
 * sensitivity and DllImport attributes. The undeclared search asks ea.ResolveScope to pair every
 * reference with its declaration and keeps the unmatched ones after excluding many
 * language-specific cases. The unused search enumerates declarations of the element types a
 * subclass names and asks a ReferenceSearcher for their references; DeclarationReferenceFilter
 * decides which elements count as references worth checking.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Root of the searchers; subclasses implement CheckCodeIssues and use the protected helpers,
	/// which all return false on null input rather than throwing.
	/// </summary>
	public abstract class BaseCodeIssueSearcher {
		private const string STR_InitializeComponent = "InitializeComponent";
		public abstract void CheckCodeIssues(CheckCodeIssuesEventArgs ea);
		/// <summary>
		/// Returns the type being constructed in a thrown expression, after unwrapping any depth of
		/// parentheses. For example, throw ((new FooException())) yields the FooException type
		/// reference. Rethrowing a variable, as in throw e, is not an object creation and yields
		/// null.
		/// </summary>
		private ITypeReferenceExpression GetExceptionTypeReference(IExpression throwExp) {
			if (throwExp == null)
				return null;
			while (throwExp as IParenthesizedExpression != null)
				throwExp = (throwExp as IParenthesizedExpression).Expression;
			IObjectCreationExpression creationExp = throwExp as IObjectCreationExpression;
			if (creationExp != null)
				return creationExp.ObjectType;
			return null;
		}
		/// <summary>
		/// The HasCode overloads all funnel into the collection overload. ignoreThrow defaults to
		/// true, so a body made only of throw statements counts as having no code.
		/// </summary>
		protected bool HasCode(IElement element) {
			return HasCode(element, true);
		}
		protected bool HasCode(ScopeResolveResult resolveResult, IElement element) {
			return HasCode(resolveResult, element, true);
		}
		protected bool HasCode(IElement element, bool ignoreThrow) {
			return HasCode(null, element, ignoreThrow);
		}
		protected bool HasCode(ScopeResolveResult resolveResult, IElement element, bool ignoreThrow) {
			if (element == null)
				return false;
			IElementCollection children = element.CodeChildren;
			return HasCode(resolveResult, children, ignoreThrow);
		}
		/// <summary>
		/// The loop returns at the first element that is not a throw, or at the first element of
		/// any kind when ignoreThrow is false. For example, with ignoreThrow true, { throw x; }
		/// gives false and { throw x; Foo(); } gives true. An empty or null collection gives false.
		/// </summary>
		protected bool HasCode(ScopeResolveResult resolveResult, IElementCollection children, bool ignoreThrow) {
			if (children == null || children.Count == 0)
				return false;
			foreach (IElement node in children) {
				IThrowStatement throwStatement = node as IThrowStatement;
				if (throwStatement == null)
					return true;
				if (!ignoreThrow)
					return true;
			}
			return false;
		}
		/// <summary>
		/// An exception counts as user-defined when the constructed type resolves to a declaration
		/// outside referenced assemblies. For example, new ArgumentException() resolves into a
		/// referenced assembly and gives false, while an exception class declared in the solution
		/// gives true. If the type cannot be resolved, the result is also false.
		/// </summary>
		protected bool IsUserException(ScopeResolveResult resolveResult, IExpression throwExp) {
			if (throwExp == null)
				return false;
			ITypeReferenceExpression typeRef = GetExceptionTypeReference(throwExp);
			if (typeRef == null)
				return false;
			IElement exceptionTypeDeclaration = null;
			// A precomputed scope resolution is reused through its reference-to-declaration
			// mapping when one is given. Otherwise the type reference is resolved on demand with
			// the global source tree resolver.
			if (resolveResult != null) {
				ReferenceDeclarationMapping mapping = resolveResult.GetReferenceDeclarationMapping();
				if (mapping != null)
					exceptionTypeDeclaration = mapping[typeRef];
			}
			else {
				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				exceptionTypeDeclaration = ((IExpression)typeRef).Resolve(resolver);
			}
			return exceptionTypeDeclaration != null && !exceptionTypeDeclaration.InReferencedAssembly;
		}
		protected bool IsUserException(ScopeResolveResult resolveResult, IThrowStatement throwStatement) {
			return throwStatement != null && IsUserException(resolveResult, throwStatement.Expression);
		}
		/// <summary>
		/// Case sensitivity is decided by the element's project, so an element with no project is
		/// treated as case-insensitive.
		/// </summary>
		protected bool IsCaseSensitive(IElement element) {
			if (element == null)
				return false;
			IProjectElement project = element.Project;
			if (project == null)
				return false;
			return project.IsCaseSensitive(element);
		}
		protected bool HasDllImportAttribute(IMemberElement member) {
			if (member == null)
				return false;
			IAttributeElementCollection attributes = member.Attributes;
			if (attributes == null)
				return false;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			// The cheap name comparison runs first, and only attributes written exactly as
			// DllImport are resolved. Such an attribute counts only when it resolves to the
			// System.Runtime.InteropServices type, so a user attribute that happens to have the
			// same name does not match.
			foreach (IAttributeElement attribute in attributes) {
				if (attribute.Name == "DllImport") {
					ITypeElement attributeDeclaration = resolver.FindAttributeDeclaration(attribute) as ITypeElement;
					if (attributeDeclaration != null && attributeDeclaration.FullName == "System.Runtime.InteropServices.DllImportAttribute")
						return true;
				}
			}
			return false;
		}
	}
	/// <summary>
	/// Reports a smell on members whose maintenance complexity exceeds the smell threshold, with a
	/// score that grows with complexity.
	/// </summary>
	public class ComplexMemberIssueSearcher : BaseCodeIssueSearcher {
		const double SmellMaxScore = 100.0d; //Score for a really complex method
		const double SmellStartingScore = 0; //Starting Smell value
		/// <summary>
		/// The constants are defined in terms of one another: hint = 100, warning = 200, error =
		/// 400, smell = 800 and SmellMaxComplexity = 1600.
		/// </summary>
		const double SmellMaxComplexity = 8 * ComplexMethodWarning; //Complexity for member smell score of 100
		const int ComplexMethodSmell = 8 * ComplexMethodHint; //Complexity to generate a smell
		const int ComplexMethodError = 4 * ComplexMethodHint; //Complexity to generate an error
		const int ComplexMethodWarning = 2 * ComplexMethodHint; //Complexity to generate a warning
		const int ComplexMethodHint = 10 * 10; //Complexity to generate a hint
		/// <summary>
		/// Thresholds are strict, so exactly 200 is still a Hint and 201 is a Warning. 100 or less
		/// gives None, and anything above 400 gives Error.
		/// </summary>
		private CodeIssueType GetIssueType(Member member, int complexity) {
			if (complexity > ComplexMethodError)
				return CodeIssueType.Error;
			else if (complexity > ComplexMethodWarning)
				return CodeIssueType.Warning;
			else if (complexity > ComplexMethodHint)
				return CodeIssueType.Hint;
			else
				return CodeIssueType.None;
		}
		private bool MemberSmells(Member member, int complexity) {
			return complexity > ComplexMethodSmell;
		}
		/// <summary>
		/// The score scales linearly and is capped at 1600. For example, complexity 1000 gives 1000
		/// * 100 / 1600 = 62.5, and 2000 is capped to give 100. Smells are only raised above 800,
		/// so reported scores fall above 50 and at most 100.
		/// </summary>
		private double GetMemberSmellScore(Member member, int complexity) {
			return SmellStartingScore + (Math.Min(complexity, SmellMaxComplexity) * SmellMaxScore / SmellMaxComplexity);
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			LanguageElement scope = ea.Scope as LanguageElement;
			if (scope == null) return;
			SourceFile file = scope as SourceFile;
			// Files that are not open in the editor are skipped entirely.
			if (file != null)
				if (!file.IsOpened) return;
			// A project's disk file (the proxy its file manager holds) has no nodes of its own: its parsed tree is walked.
			if (file != null && file.NodeCount == 0)
				scope = file.ParsedTree;
			// Every type declaration under the scope is visited. AllMembers supplies each member
			// to be measured.
			ElementEnumerable typeDeclarations = new ElementEnumerable(scope, typeof(TypeDeclaration), true);
			foreach (TypeDeclaration typeDeclaration in typeDeclarations) {
				foreach (Member member in typeDeclaration.AllMembers) {
					// Fake nodes and the designer's InitializeComponent method are excluded, so
					// generated code is never flagged as complex.
					if (member.IsFakeNode) continue;
					if (LiteModelUtils.IsInitializeComponent(member)) continue;
					int complexity = member.GetMaintenanceComplexity();
					if (MemberSmells(member, complexity)) {
						double smell = GetMemberSmellScore(member, complexity);
						if (!ea.IsSuppressed(member))
							ea.AddSmell(member.NameRange, "Complex member", smell);
					}
				}
			}
		}
	}
	/// <summary>
	/// Selects the elements whose declarations are worth looking up: attributes, constructor
	/// initializers, typed object creations, member initializers, and references not excluded by
	/// CanCheckUndeclaredReference.
	/// </summary>
	public class DeclarationReferenceFilter : ElementFilterBase {
		private bool CanCheckUndeclaredReference(IReferenceExpression reference) {
			if (reference == null) return false;
			// Built-in types, type references with a nonzero TypeReferenceType, nullable type
			// references, and XML element or attribute references are all excluded from checking.
			if (ParserServices.IsBuiltInType(reference)) return false;
			ITypeReferenceExpression typeReference = reference as ITypeReferenceExpression;
			if (typeReference != null)
				if (typeReference.TypeReferenceType != 0) return false;
			if (typeReference != null && typeReference.IsNullable)
				return false; // for example a nullable type - "string?"
			if (reference is IXmlElementReferenceExpression) return false;
			if (reference is IXmlAttributeReferenceExpression) return false;
			return true;
		}
		public override bool Apply(IElement element) {
			if (element is IAttributeElement) return true;
			if (element is IConstructorInitializerElement) return true;
			IObjectCreationExpression objectCreation = element as IObjectCreationExpression;
			if (objectCreation != null && objectCreation.ObjectType != null)
				return true;
			IMemberInitializerExpression var = element as IMemberInitializerExpression;
			if (var != null)
				return true;
			IReferenceExpression reference = element as IReferenceExpression;
			if (reference == null || !CanCheckUndeclaredReference(reference))
				return false;
			return true;
		}
		public DeclarationReferenceFilter() : base() { }
	}
	public class UndeclaredElementIssueSearcher : BaseCodeIssueSearcher {
		/// <summary>
		/// Each error is anchored on the element's first name range, so only the name gets
		/// underlined rather than the whole expression.
		/// </summary>
		private static void AddUndeclaredElementError(CheckCodeIssuesEventArgs ea, IElement element) {
			if (!ea.IsSuppressed(element))
				ea.AddError(element.FirstNameRange, "Undeclared element");
		}
		private static void AddUndeclaredElementError(CheckCodeIssuesEventArgs ea, IElementCollection elements) {
			if (elements == null) return;
			foreach (IElement element in elements)
				AddUndeclaredElementError(ea, element);
		}
		/// <summary>
		/// Only the null check uses scope; the references come from ea.ResolveScope, which resolves
		/// the whole scope of the event args.
		/// </summary>
		private static IElementCollection GetUndeclaredElements(CheckCodeIssuesEventArgs ea, IElement scope) {
			if (scope == null) return null;
			ScopeResolveResult resolveResult = ea.ResolveScope();
			if (resolveResult == null) return null;
			return GetUndeclaredElements(ea, resolveResult, resolveResult.References);
		}
		private static bool IsGlobalReferenceExpression(IReferenceExpression expression) {
			return SourceModelUtils.IsGlobalReferenceExpression(expression);
		}
		private static bool IsDynamicOrEmptyTypeReference(IReferenceExpression expression) {
			if (expression == null)
				return false;
			ITypeReferenceExpression typeReference = expression as ITypeReferenceExpression;
			if (typeReference == null)
				return false;
			if (typeReference.IsDynamic)
				return true;
			return String.IsNullOrEmpty(typeReference.Name);
		}
		private static bool IsAliasNameExpression(IReferenceExpression expression) {
			if (expression == null)
				return false;
			INamespaceReference namespaceReference = expression.Parent as INamespaceReference;
			if (namespaceReference == null)
				return false;
			// Matches only the alias name itself in an aliased namespace import, which declares
			// the name rather than referring to an existing declaration.
			if (namespaceReference.IsAlias && namespaceReference.NameExpression == expression)
				return true;
			return false;
		}
		private static bool IsXmlNamespaceReference(IReferenceExpression expression) {
			if (expression == null)
				return false;
			INamespaceReference namespaceReference = expression.Parent as INamespaceReference;
			if (namespaceReference != null)
				if (namespaceReference is IXmlNamespaceReference)
					return true;
			return false;
		}
		private static bool IsXmlNamespaceOperator(IReferenceExpression expression) {
			if (expression == null)
				return false;
			IGetXmlNamespaceOperator xmlNamespaceOperator = expression.Parent as IGetXmlNamespaceOperator;
			if (xmlNamespaceOperator != null)
				return true;
			return false;
		}
		/// <summary>
		/// Only applies to Visual Basic. References rooted at My.Computer, My.Application or
		/// My.Project are not reported as undeclared.
		/// </summary>
		private static bool IsGeneratedCodeReference(IReferenceExpression expression) {
			if (!ParserServices.IsInVisualBasic(expression))
				return false;
			IExpression firstElement, secondElement;
			GetStartElements(expression, out firstElement, out secondElement);
			return firstElement != null && secondElement != null && firstElement.Name == "My" && (secondElement.Name == "Computer" || secondElement.Name == "Application" || secondElement.Name == "Project");
		}
		/// <summary>
		/// Follows the Source chain to the leftmost reference and also returns the element just to
		/// its right. For example, in VB My.Computer.Name, the walk from Name goes to Computer and
		/// then to My, so first is My and second is My's parent, Computer. If the immediate source
		/// is not a reference, both results stay null.
		/// </summary>
		private static void GetStartElements(IReferenceExpression expression, out IExpression first, out IExpression second) {
			first = null;
			second = null;
			if (expression == null)
				return;
			IExpression expr = expression.Source;
			IReferenceExpression reference = expr as IReferenceExpression;
			IReferenceExpression leftmostReference = null;
			while (reference != null) {
				leftmostReference = reference;
				expr = reference.Source;
				reference = expr as IReferenceExpression;
			}
			first = leftmostReference;
			if (leftmostReference != null && leftmostReference != expression)
				second = leftmostReference.Parent as IExpression;
		}
		/// <summary>
		/// Matches the name on the left side of a named argument inside an attribute.
		/// </summary>
		private static bool IsAttributeVariableInitializerName(IReferenceExpression expression) {
			if (expression == null)
				return false;
			IAttributeVariableInitializer initializer = expression.Parent as IAttributeVariableInitializer;
			return initializer != null && initializer.LeftSide == expression;
		}
		/// <summary>
		/// Excludes aggregate fields and any reference directly inside an aggregate clause.
		/// </summary>
		private static bool IsAggregateElement(IReferenceExpression expression) {
			if (expression == null)
				return false;
			if (expression.ElementType == LanguageElementType.AggregateField) return true;
			IExpression parent = expression.Parent as IExpression;
			if (parent == null)
				return false;
			if (parent.ElementType == LanguageElementType.AggregateClause) return true;
			return false;
		}
		private static bool IsInsideBasicIndexerExpression(IReferenceExpression expression) {
			if (expression == null)
				return false;
			if (!ParserServices.IsInVisualBasic(expression))
				return false;
			// Only Visual Basic references inside an indexer expression reach the argument scan.
			IIndexerExpression indexerExpression = expression.GetParent(LanguageElementType.IndexerExpression) as IIndexerExpression;
			if (indexerExpression == null)
				return false;
			SourceRange position = expression.FirstNameRange;
			IExpressionCollection expressions = indexerExpression.Arguments;
			foreach (IExpression arg in expressions)
				if (arg.FirstNameRange.Contains(position))
					return true;
			return indexerExpression != null;
		}
		/// <summary>
		/// Keeps references whose resolved declaration is null, then drops each one matched by any
		/// of the exclusion checks nested below; a qualified alias expression is dropped before
		/// those checks run.
		/// </summary>
		private static IElementCollection GetUndeclaredElements(CheckCodeIssuesEventArgs ea, ScopeResolveResult resolved, ResolvedReferenceCollection references) {
			IElementCollection result = new IElementCollection();
			foreach (ResolvedReference item in references)
				if (item.Declaration == null) {
					IExpression reference = item.Reference as IExpression;
					if (!(reference is IQualifiedAliasExpression)) {
						IReferenceExpression referenceExpression = reference as IReferenceExpression;
						if (!IsGlobalReferenceExpression(referenceExpression))
							if (!IsDynamicOrEmptyTypeReference(referenceExpression))
								if (!IsAliasNameExpression(referenceExpression))
									if (!IsXmlNamespaceReference(referenceExpression))
										if (!IsXmlNamespaceOperator(referenceExpression))
											if (!IsGeneratedCodeReference(referenceExpression))
												if (!IsAttributeVariableInitializerName(referenceExpression))
													if (!IsAggregateElement(referenceExpression))
														if (!IsInsideBasicIndexerExpression(referenceExpression))
															if (!SourceModelUtils.IsCSharpUndokumentedKeywordExpression(referenceExpression)) {
																// Attributes and constructor initializers are added
																// as elements in their own right, each after its own
																// suppression check.
																if (reference != null && !ea.IsSuppressed(reference)) result.Add(reference);
																if (item.Reference is IAttributeElement)
																	if (!ea.IsSuppressed(item.Reference)) result.Add(item.Reference);
																if (item.Reference is IConstructorInitializerElement)
																	if (!ea.IsSuppressed(item.Reference))
																		result.Add(item.Reference);
															}
					}
				}
			return result;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElement scope = ea.Scope;
			if (scope == null) return;
			AddUndeclaredElementError(ea, GetUndeclaredElements(ea, scope));
		}
	}
	/// <summary>
	/// Reports declarations with no meaningful references as dead code. Subclasses choose the
	/// element types through GetDeclarationTypes and can narrow the search scope, the checks and
	/// the issue text through the virtual members.
	/// </summary>
	public abstract class UnusedElementIssueSearcher : BaseCodeIssueSearcher {
		/// <summary>
		/// Holds the current ea.Scope only while CheckCodeIssues runs; the finally block resets it
		/// to null even when the search throws.
		/// </summary>
		IElement _CheckScope;
		protected abstract Type[] GetDeclarationTypes();
		private void CollectUnusedDeclarations(IElementCollection list, ReferenceSearcher searcher, ScopeResolveResult resolveResult, SolutionElement solution, IElementCollection elements, ElementTypeFilter filter) {
			if (elements == null) return;
			int count = elements.Count;
			for (int i = 0; i < count; i++)
				CollectUnusedDeclarations(list, searcher, resolveResult, solution, elements[i], filter);
		}
		/// <summary>
		/// Fake nodes have no children here. A project source file's children come from the
		/// project's cached snapshot list for that file name, and a project without that cache
		/// yields null, which ends the recursion at that file.
		/// </summary>
		private IElementCollection GetElementChildren(IElement element) {
			if (element.IsFakeNode)
				return new IElementCollection();
			if (element is ISourceFile && element.Project != null) {
				IProjectElement project = element.Project;
				ProjectSourceModelCache cache = project.SourceModel as ProjectSourceModelCache;
				if (cache == null)
					return null;
				return cache.GetFileSnapshotList(element.Name);
			}
			return element.Children;
		}
		/// <summary>
		/// Depth-first walk: the element is tested against the type filter before its children are
		/// visited, so matches are listed in document order.
		/// </summary>
		private void CollectUnusedDeclarations(IElementCollection list, ReferenceSearcher searcher, ScopeResolveResult resolveResult, SolutionElement solution, IElement element, ElementTypeFilter filter) {
			if (element == null) return;
			if (filter.Apply(element)) {
				if (IsUnusedDeclaration(searcher, resolveResult, solution, element))
					list.Add(element);
			}
			IElementCollection elementChildren = GetElementChildren(element);
			CollectUnusedDeclarations(list, searcher, resolveResult, solution, elementChildren, filter);
		}
		/// <summary>
		/// Detects a declaration whose only reference lies inside its own range, such as a method
		/// that only calls itself. Callers must pass a nonempty collection, because references[0]
		/// is read once the count is known not to exceed one.
		/// </summary>
		private bool DeclarationContainsSingleReference(IElement declaration, IElementCollection references) {
			if (declaration == null)
				return false;
			SourceRange declarationRange = declaration.FirstRange;
			if (declarationRange.IsEmpty)
				return false;
			if (references == null || references.Count > 1)
				return false;
			IElement reference = references[0];
			SourceRange referenceRange = reference.FirstNameRange;
			if (referenceRange.IsEmpty)
				return false;
			// The declaration may come from the file's parsed tree and the reference from the project's snapshot (whose
			// file is the project's disk-file proxy): the same file is told by its name.
			ISourceFile declarationFile = declaration.FirstFile;
			ISourceFile referenceFile = reference.FirstFile;
			return declarationRange.Contains(referenceRange) && (declarationFile == referenceFile || declarationFile != null && referenceFile != null && declarationFile.Name == referenceFile.Name);
		}
		protected bool IsEventHandler(ScopeResolveResult resolveResult, IMemberElement member) {
			if (resolveResult == null)
				return false;
			if (member == null)
				return false;
			return resolveResult.IsEventHandler(member as IMethodElement);
		}
		protected void AddDeadCode(CheckCodeIssuesEventArgs ea, IElementCollection elements) {
			if (elements == null) return;
			foreach (IElement element in elements)
				AddDeadCode(ea, element);
		}
		/// <summary>
		/// The default searches the whole checked scope; overrides can narrow the scope for each
		/// declaration.
		/// </summary>
		protected virtual IElement GetSearchScope(IElement scope, IElement declaration) {
			return scope;
		}
		protected virtual void AddDeadCode(CheckCodeIssuesEventArgs ea, IElement element) {
			ea.AddDeadCode(element.FirstNameRange, GetIssueName(element));
		}
		/// <summary>
		/// A null result from FindLiteReferences counts as unused. Any declaration carrying
		/// attributes is never reported, because attributes may cause it to be used in ways the
		/// searcher cannot see. Otherwise the declaration counts as unused when it has no
		/// references, or when its single reference sits inside itself.
		/// </summary>
		protected virtual bool IsUnusedDeclaration(ReferenceSearcher searcher, ScopeResolveResult resolveResult, IElement scope, IElement declaration) {
			if (declaration == null) return false;
			if (!CanCheckUnusedDeclaration(resolveResult, declaration)) return false;
			IElementCollection references = searcher.FindLiteReferences(scope, declaration);
			if (references == null) return true;
			IHasAttributes hasAttributeDeclaration = declaration as IHasAttributes;
			if (hasAttributeDeclaration != null && hasAttributeDeclaration.Attributes != null && hasAttributeDeclaration.Attributes.Count > 0)
				return false;
			return (references == null || references.Count == 0 || DeclarationContainsSingleReference(declaration, references));
		}
		protected virtual IElementCollection FilterReferencesByScope(IElementCollection references, IElement declaration, IElement scope) {
			return references;
		}
		/// <summary>
		/// Declarations come from ea.GetEnumerable filtered by the subclass's types. Each
		/// declaration is searched within its own scope and kept only if it is unused and not
		/// suppressed.
		/// </summary>
		protected virtual IElementCollection GetUnusedDeclarations(CheckCodeIssuesEventArgs ea, IElement scope, Type[] types) {
			ElementTypeFilter filter = new ElementTypeFilter(types);
			ReferenceSearcher searcher = new ReferenceSearcher();
			IElementCollection list = new IElementCollection();
			ScopeResolveResult resolveResult = ea.ResolveScope();
			System.Collections.Generic.IEnumerable<IElement> enumerable = ea.GetEnumerable(scope, filter);
			foreach (IElement declaration in enumerable) {
				if (IsUnusedDeclaration(searcher, resolveResult, GetSearchScope(scope, declaration), declaration) && !ea.IsSuppressed(declaration))
					list.Add(declaration);
			}
			return list;
		}
		protected virtual string IssueName { get { return "Unused declaration"; } }
		protected virtual string GetIssueName(IElement element) {
			return IssueName;
		}
		protected virtual bool CanCheckUnusedDeclaration(IElement declaration) {
			return true;
		}
		/// <summary>
		/// The resolve-aware overload forwards to the simpler one, so a subclass can override
		/// whichever overload needs the data it uses. The default allows every declaration to be
		/// checked.
		/// </summary>
		protected virtual bool CanCheckUnusedDeclaration(ScopeResolveResult resolveResult, IElement declaration) {
			return CanCheckUnusedDeclaration(declaration);
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElement scope = ea.Scope;
			if (scope == null) return;
			_CheckScope = scope;
			try {
				// GetDeclarationTypes is called once per check to build the type filter.
				IElementCollection unusedDeclarations = GetUnusedDeclarations(ea, scope, GetDeclarationTypes());
				AddDeadCode(ea, unusedDeclarations);
			}
			finally {
				_CheckScope = null;
			}
		}
	}
}
