/*
 * Resolves XAML entities (object creations, root control types and markup extensions) into
 * XamlEntityResolvigResult objects that carry the entity's declaration, its candidate constructors
 * and the members its initializers name. It then uses those results to find the declarations that
 * XAML values and arguments refer to. FindXamlInitializerValueDeclaration picks a lookup strategy
 * from the type the value must have, and FindMarkupExtensionArgumentDeclaration feeds it each
 * constructor parameter type of a resolved extension. EvaluateMarkupExtension goes further: it
 * loads the extension's runtime type by reflection, builds an instance from the converted
 * arguments, sets its properties and invokes ProvideValue. The rest are static scope, naming and
 * visibility helpers, plus two nested caches that hold declarations by scope and locals by name.
 */
using System;
using EnvDTE;
using VSLangProj;
using DevExpress.CodeRush.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Reflection;
using VSLangProj80;
using System.Linq;
namespace DevExpress.CodeRush.StructuralParser {
    public partial class SourceTreeResolver : ISourceTreeResolver {
		/// <summary>
		/// Two-level cache: the outer table is keyed by the scope element that GetScope returns,
		/// and the inner HybridObjectStorage is keyed by name and can be searched with or without
		/// case. A null name is never stored and never found.
		/// </summary>
		class ResolverDeclarationsCache {
			/// <summary>
			/// Maps each scope element to its name bucket. It is created by the constructor and set
			/// to null by Clear.
			/// </summary>
			Hashtable _Cache;
			public ResolverDeclarationsCache() {
				_Cache = new Hashtable();
			}
			/// <summary>
			/// Reports a hit only when the scope already has a bucket and that bucket contains the
			/// name under the requested case mode. In every other case it returns false with
			/// declarations left null.
			/// </summary>
			private bool GetDeclarations(Hashtable cache, IElement scope, string name, bool ignoreCase, out IElementCollection declarations) {
				declarations = null;
				object obj = cache[scope];
				HybridObjectStorage scopeBucket = null;
				if (obj != null) {
					scopeBucket = (HybridObjectStorage)obj;
					string key = name;
					if (key != null) {
						if (scopeBucket.Contains(key, ignoreCase)) {
							declarations = (IElementCollection)scopeBucket.Get(key, ignoreCase);
							return true;
						}
					}
				}
				return false;
			}
			/// <summary>
			/// Creates the bucket the first time a scope is stored. The bucket is added even when
			/// name is null, so a scope can end up with an empty bucket.
			/// </summary>
			private void PutDeclarations(Hashtable cache, IElement scope, string name, IElementCollection declarations) {
				object obj = cache[scope];
				HybridObjectStorage scopeBucket = null;
				if (obj != null)
					scopeBucket = (HybridObjectStorage)obj;
				if (scopeBucket == null) {
					scopeBucket = new HybridObjectStorage();
					cache.Add(scope, scopeBucket);
				}
				string key = name;
				if (key != null)
					scopeBucket.Add(key, declarations);
			}
			/// <summary>
			/// Normalizes the start element to its scope first, so every element in the same type,
			/// namespace or XAML file shares entries. An element with no scope is never cached, so
			/// the lookup reports a miss.
			/// </summary>
			public bool GetDeclarations(IElement start, string name, bool ignoreCase, out IElementCollection declarations) {
				declarations = null;
				IElement scope = SourceTreeResolver.GetScope(start);
				if (scope == null)
					return false;
				return GetDeclarations(_Cache, scope, name, ignoreCase, out declarations);
			}
			/// <summary>
			/// Uses the same scope normalization as GetDeclarations. When there is no scope, the
			/// value is dropped without error.
			/// </summary>
			public void PutDeclarations(IElement start, string name, IElementCollection declarations) {
				IElement scope = SourceTreeResolver.GetScope(start);
				if (scope == null)
					return;
				PutDeclarations(_Cache, scope, name, declarations);
			}
			/// <summary>
			/// After Clear the table reference is null. The null check makes a second call
			/// harmless.
			/// </summary>
			public void Clear() {
				if (_Cache != null)
					_Cache.Clear();
				_Cache = null;
			}
		}
		/// <summary>
		/// The branches are tried in order, and the first non-null collection wins. Example: for a
		/// System.Object value, a StaticResource or DynamicResource key lookup runs first, then the
		/// context-dependent reference lookup, and only if both fail do the later kind-based checks
		/// run. When no branch matches, the result is null.
		/// </summary>
		internal IElementCollection FindXamlInitializerValueDeclaration(IElementCollection lContexts, XamlEntityResolvigResult resolvingResult, ITypeElement valueType, IReferenceExpression reference) {
			if (valueType == null || reference == null)
				return null;
			// A string value can name anything, so only the context of the resolving result
			// decides what it refers to.
			if (valueType.FullName == "System.String") {
				IElementCollection nDecls = FindXamlReferenceDeclarationContextDependent(reference, resolvingResult);
				return nDecls;
			}
			if (valueType.FullName == "System.Object") {
				IElementCollection nDecls = FindResourceKeyDeclaration(resolvingResult, valueType, reference);
				if (nDecls != null)
					return nDecls;
				nDecls = FindXamlReferenceDeclarationContextDependent(reference, resolvingResult);
				if (nDecls != null)
					return nDecls;
			}
			// For a type-valued property, the reference is first passed through
			// PrepareXamlReferenceIfNeed and then resolved against the contexts as a control type.
			if (valueType.FullName == STR_SystemType) {
				IElementCollection nDecls = FindXamlControlDeclaration(lContexts, XamlNamespaceHelper.PrepareXamlReferenceIfNeed(reference));
				if (nDecls != null)
					return nDecls;
			}
			// Dependency properties, property paths, enums and named types all use the
			// context-dependent lookup first. Only inside a Setter does the code fall back to
			// resolving the reference as a control declaration.
			if (valueType.FullName == "System.Windows.DependencyProperty" || valueType.FullName == "System.Windows.PropertyPath" || valueType.ElementType == LanguageElementType.Enum || valueType.ElementType == LanguageElementType.NamedType) {
				IElementCollection decls = FindXamlReferenceDeclarationContextDependent(reference, resolvingResult);
				if (decls != null) {
					return decls;
				}
				if (resolvingResult != null) {
					if (resolvingResult.IsSetter()) {
						IElement decl = FindXamlControlDeclaration(reference);
						if (decl != null)
							return new IElementCollection() { decl };
					}
				}
			}
			// An unqualified name for a delegate-typed value is looked up as a member of the
			// delegate type itself, and the first match is returned.
			if (valueType.ElementType == LanguageElementType.Delegate && reference.Source == null) {
				IElement member = LiteModelUtils.FindMember(valueType, reference.Name, new MemberFilter(), true);
				if (member != null)
					return new IElementCollection() { member };
			}
			// The value type is cast to IDelegateElement. If the cast fails,
			// FindXamlEventDeclaration receives null and returns null.
			if (valueType.ElementType == LanguageElementType.Event && reference.Source == null) {
				IElement decl = FindXamlEventDeclaration(reference, resolvingResult, valueType as IDelegateElement);
				if (decl != null)
					return new IElementCollection() { decl };
			}
			return null;
		}
		/// <summary>
		/// Collects the members with the reference's name in the type that contains the reference,
		/// using the language's case sensitivity. It keeps those that MatchDelegateFilter accepts
		/// for the delegate type and returns the first one left.
		/// </summary>
		IElement FindXamlEventDeclaration(IReferenceExpression reference, XamlEntityResolvigResult resolvingResult, IDelegateElement delegateType) {
			if (delegateType == null)
				return null;
			ITypeElement parentType = GetParentType(reference);
			if (parentType == null)
				return null;
			IElementCollection decls = LiteModelUtils.FindMembers(parentType, reference.Name, IsLanguageCaseSensitive(reference));
			if (decls == null || decls.Count == 0)
				return null;
			MatchDelegateFilter filter = new MatchDelegateFilter(this, delegateType, reference);
			decls = filter.Apply(decls);
			if (decls == null || decls.Count == 0)
				return null;
			return decls[0];
		}
		/// <summary>
		/// Acts only for System.Object values inside a StaticResource or DynamicResource extension.
		/// It searches from resolvingResult.Entity for a resource whose key equals the reference
		/// name. On that path resolvingResult is dereferenced, so callers pass a non-null result
		/// there.
		/// </summary>
		internal IElementCollection FindResourceKeyDeclaration(XamlEntityResolvigResult resolvingResult, ITypeElement valueType, IReferenceExpression reference) {
			if (valueType.FullName == "System.Object") {
				if (resolvingResult.IsStaticResource() || resolvingResult.IsDynamicResource()) {
					XamlResourceHelper xrh = new XamlResourceHelper(this);
					IElement decl = xrh.FindResourceDeclarationByKey(resolvingResult.Entity, reference.Name);
					if (decl != null)
						return new IElementCollection() { decl };
				}
			}
			return null;
		}
		/// <summary>
		/// Handles a reference that is a positional argument of a markup extension.
		/// IsXamlEntityArgument supplies its index, and each constructor whose parameter count
		/// equals the argument count is tried with the parameter type at that index. Example: for a
		/// single-argument StaticResource extension, index 0 has type Object, which leads to
		/// FindResourceKeyDeclaration.
		/// </summary>
		IElementCollection FindMarkupExtensionArgumentDeclaration(IElementCollection lContexts, IElement element) {
			IReferenceExpression reference = element as IReferenceExpression;
			if (reference == null)
				return null;
			IMarkupExtensionExpression markupExtension = element.GetParent(LanguageElementType.MarkupExtensionExpression) as IMarkupExtensionExpression;
			int argumentIndex;
			if (XamlResolvingHelper.IsXamlEntityArgument(markupExtension, element, out argumentIndex)) {
				XamlEntityResolvigResult resolvedME = ResolveMarkupExtension(markupExtension);
				if (resolvedME == null)
					return null;
				foreach (IMethodElement ctor in resolvedME.Constructors) {
					IParameterElement parameter = ctor.Parameters[argumentIndex];
					// A parameter whose type cannot be resolved yields a null type.
					// FindXamlInitializerValueDeclaration returns null for it, so the next
					// constructor is tried.
					ITypeElement parameterType = (parameter != null && parameter.Type != null)? parameter.Type.GetDeclaration() as ITypeElement: null;
					IElementCollection decls = FindXamlInitializerValueDeclaration(lContexts, resolvedME, parameterType, reference);
					if (decls != null)
						return decls;
				}
			}
			return null;
		}
		/// <summary>
		/// Yields constructors whose parameter count exactly equals the number of positional
		/// arguments. Because this is an iterator, the returned sequence is never null, even when
		/// the inputs are.
		/// </summary>
		IEnumerable<IMethodElement> FindAppropriateConstructors(IMarkupExtensionExpression markupExtension, ITypeElement markupExtensionDeclaration) {
			if (markupExtension != null && markupExtensionDeclaration != null) {
				int argumentCount = markupExtension.Args.Count;
				foreach (IMemberElement member in markupExtensionDeclaration.Members) {
					IMethodElement method = member as IMethodElement;
					if (method != null && method.IsConstructor && method.Parameters.Count == argumentCount) {
						yield return method;
					}
				}
			}
		}
		/// <summary>
		/// Yields, for each named initializer, the first member of the extension type that has that
		/// name. Initializers whose name matches no member are skipped, so the sequence can be
		/// shorter than the initializer list. The iterator runs this check only when the sequence
		/// is enumerated.
		/// </summary>
		IEnumerable<IElement> GetMarkupExtensionInitializers(IMarkupExtensionExpression markupExtension, ITypeElement markupExtensionDeclaration) {
			if (markupExtension.Initializers == null || markupExtension.Initializers.Count == 0)
				yield break;
			foreach (IElement initializer in markupExtension.Initializers) {
				IAttributeVariableInitializer avi = initializer as IAttributeVariableInitializer;
				if (avi != null && avi.LeftSide != null) {
					IMemberElementCollection decls = LiteModelUtils.FindMembers(this, markupExtensionDeclaration, avi.LeftSide.Name, new MemberFilter(), true);
					if (decls != null && decls.Count > 0)
						yield return decls[0];
				}
			}
		}
		/// <summary>
		/// A root control's initializers are its InitializeComponent methods, matched by name with
		/// the language's case sensitivity.
		/// </summary>
		IEnumerable<IElement> GetRootControlInitializers(ITypeElement rootControlDeclaration) {
			foreach (IMemberElement member in rootControlDeclaration.FindMembersByName("InitializeComponent", PrimitiveComparisonTypes.LanguageCaseSensitivity)) {
				IMethodElement method = member as IMethodElement;
				if (method != null)
					yield return method;
			}
		}
		/// <summary>
		/// Yields at most one constructor: the first one whose parameter count equals the argument
		/// count. A creation with no arguments yields nothing.
		/// </summary>
		IEnumerable<IElement> GetObjectCreationInitializers(IObjectCreationExpression objectCreation, ITypeElement objectDeclaration) {
			if (objectDeclaration == null)
				yield break;
			if (objectCreation == null)
				yield break;
			if (objectCreation.Args.Count == 0)
				yield break;
			foreach (IMemberElement member in objectDeclaration.GetAllMembers(false).FindByCriteria(new CRCallByName(new CRByElementType(LanguageElementType.Constructor)))) {
				IMethodElement ctor = member as IMethodElement;
				if (ctor.Parameters.Count != objectCreation.Args.Count)
					continue;
				yield return ctor;
				yield break;
			}
		}
		/// <summary>
		/// Both sequences come from iterators, so they are never null, and only a missing extension
		/// declaration makes this return null. Constructors and initializers are not computed until
		/// the result enumerates them.
		/// </summary>
		internal XamlEntityResolvigResult ResolveMarkupExtension(IMarkupExtensionExpression markupExtension) {
			if (markupExtension == null)
				return null;
			ITypeElement resExtension = FindMarkupExtensionDeclaration(markupExtension.Source) as ITypeElement;
			IEnumerable<IMethodElement> ctors = FindAppropriateConstructors(markupExtension, resExtension);
			IEnumerable<IElement> initializers = GetMarkupExtensionInitializers(markupExtension, resExtension);
			if (resExtension == null || ctors == null || initializers == null)
				return null;
			XamlEntityResolvigResult result = new XamlEntityResolvigResult(markupExtension, resExtension, ctors, initializers);
			return result;
		}
		/// <summary>
		/// All analysis of the creation expression is delegated to
		/// XamlObjectCreationResolvigResult, which receives this resolver.
		/// </summary>
		internal XamlEntityResolvigResult ResolveXamlControlCreation(IObjectCreationExpression controlCreation) {
			if (controlCreation == null)
				return null;
			XamlEntityResolvigResult result = new XamlObjectCreationResolvigResult(controlCreation, this);
			return result;
		}
		/// <summary>
		/// These overloads differ only in whether the originating reference is recorded in the
		/// result. Each one passes the InitializeComponent sequence, which is enumerated lazily.
		/// </summary>
		internal XamlEntityResolvigResult ResolveXamlRootControl(ITypeElement controlDeclaration) {
			IEnumerable<IElement> initializers = GetRootControlInitializers(controlDeclaration);
			XamlEntityResolvigResult result = new XamlEntityResolvigResult(controlDeclaration, initializers);
			return result;
		}
		internal XamlEntityResolvigResult ResolveXamlRootControl(IReferenceExpression reference, ITypeElement controlDeclaration) {
			IEnumerable<IElement> initializers = GetRootControlInitializers(controlDeclaration);
			XamlEntityResolvigResult result = new XamlEntityResolvigResult(reference, controlDeclaration, initializers);
			return result;
		}
		/// <summary>
		/// The reference is resolved as a control declaration. Any result that is not a type
		/// element becomes null through the cast.
		/// </summary>
		internal XamlEntityResolvigResult ResolveXamlRootControl(IReferenceExpression reference) {
			if (reference == null)
				return null;
			ITypeElement controlDeclaration = FindXamlControlDeclaration(reference) as ITypeElement;
			XamlEntityResolvigResult result = ResolveXamlRootControl(reference, controlDeclaration);
			return result;
		}
		/// <summary>
		/// Dispatches on the element kind: object creation, named type or markup extension. Any
		/// other kind returns null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public XamlEntityResolvigResult ResolveXamlEntity(IElement entity) {
			if (entity == null)
				return null;
			XamlEntityResolvigResult result = null;
			switch (entity.ElementType) {
				case LanguageElementType.ObjectCreationExpression:
					result = ResolveXamlControlCreation(entity as IObjectCreationExpression);
					break;
				case LanguageElementType.NamedType:
					result = ResolveXamlRootControl(entity as ITypeElement);
					break;
				case LanguageElementType.MarkupExtensionExpression:
					result = ResolveMarkupExtension(entity as IMarkupExtensionExpression);
					break;
			}
			return result;
		}
		/// <summary>
		/// Every failed step of markup evaluation returns through here, so a failed step produces
		/// null rather than an exception.
		/// </summary>
		object ThrowMarkupEvaluation() {
			return null;
		}
		/// <summary>
		/// Any exception from the domain scan or from Assembly.Load is logged and turned into null.
		/// </summary>
		Assembly GetLoadedAssembly(string assemblyName) {
			try {
				Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
				if (assemblies == null)
					return null;
				foreach (Assembly assembly in assemblies) {
					// Matching compares the simple name or the full display name as a whole, so
					// the first loaded assembly with that name wins. Loading by name is
					// tried only when nothing already in the domain matches.
					if (string.Equals(assembly.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase) || string.Equals(assembly.FullName, assemblyName, StringComparison.OrdinalIgnoreCase))
						return assembly;
				}
				return System.Reflection.Assembly.Load(new AssemblyName(assemblyName));
			}
			catch (Exception e) {
				DevExpress.CodeRush.Diagnostics.TextViews.Log.SendException(e);
				return null;
			}
		}
		/// <summary>
		/// Only string targets are converted, taking the element's Name text as the value. Every
		/// other target type receives null.
		/// </summary>
		object ConvertExpressionToValue(IElement expression, string typeName) { 
			if (typeName == "System.String") {
				return expression.Name;
			}
			return null;
		}
		/// <summary>
		/// Builds arguments for the first candidate constructor whose parameter types all resolve.
		/// Example: with two arguments, if the second parameter type of the first constructor does
		/// not resolve, the loop breaks with one value, 1 ≠ 2, and the next constructor is tried.
		/// An empty array makes Activator.CreateInstance look for a parameterless constructor.
		/// </summary>
		object[] GetMarkupEvaluationArgs(XamlEntityResolvigResult resolvedMarkupExtension) {
			IMarkupExtensionExpression markupExtension = resolvedMarkupExtension.MarkupExpression;
			if (markupExtension.Args == null)
				return new object[0];
			foreach (IMethodElement constructor in resolvedMarkupExtension.Constructors) {
				List<object> args = new List<object>();
				for (int i = 0; i < markupExtension.Args.Count; i++) {
					// Index i is within range because the candidate constructors have exactly as
					// many parameters as there are arguments.
					IParameterElement parameter = constructor.Parameters[i];
					IElement expression = markupExtension.Args[i];
					ITypeElement parameterType = parameter.Type.GetDeclaration() as ITypeElement;
					if (parameterType == null) {
						break; 
					}
					args.Add(ConvertExpressionToValue(expression, parameterType.FullName));
				}
				if (args.Count == constructor.Parameters.Count) {
					return args.ToArray();
				}
			}
			return new object[0];
		}
		/// <summary>
		/// Sets each resolved initializer property by reflection, with values from
		/// ConvertExpressionToValue. If the runtime type lacks a property or no initializer names
		/// it, the whole step returns false.
		/// </summary>
		bool InitializeMarkupProperties(XamlEntityResolvigResult resolvedMarkupExtension, System.Type extensionType, object markupInstance) {
			if (markupInstance == null || extensionType == null)
				return false;
			List<IElement> declarations = new List<IElement>(resolvedMarkupExtension.InitializerDeclarations);
			IMarkupExtensionExpression markupExtension = resolvedMarkupExtension.MarkupExpression;
			// Each declaration is paired with the markup initializer that names it, because
			// GetMarkupExtensionInitializers skips initializers that did not resolve to a member.
			for (int i = 0; i < declarations.Count; i++) {
				// GetProperty with default binding matches names case-sensitively, while
				// FindMarkupInitializer compares names without case.
				PropertyInfo propertyInfo = extensionType.GetProperty(declarations[i].Name);
				if (propertyInfo == null)
					return false;
				IAttributeVariableInitializer initializer = FindMarkupInitializer(markupExtension, declarations[i].Name);
				if (initializer == null)
					return false;
				propertyInfo.SetValue(markupInstance, ConvertExpressionToValue(initializer.RightSide, propertyInfo.PropertyType.FullName), null);
			}
			return true;
		}
		/// <summary>
		/// Returns the first named initializer whose left-side name equals the given name, ignoring
		/// case, or null when none does.
		/// </summary>
		IAttributeVariableInitializer FindMarkupInitializer(IMarkupExtensionExpression markupExtension, string name) {
			foreach (IElement element in markupExtension.Initializers) {
				IAttributeVariableInitializer avi = element as IAttributeVariableInitializer;
				if (avi != null && avi.LeftSide != null && string.Compare(avi.LeftSide.Name, name, true) == 0)
					return avi;
			}
			return null;
		}
		/// <summary>
		/// Chains these steps: take the assembly name from the model, find or load that assembly,
		/// get the type by full name, create an instance, set its properties, then call
		/// ProvideValue with a null service provider. Any check that fails returns null. Exceptions
		/// thrown by CreateInstance, SetValue or Invoke propagate to the caller.
		/// </summary>
		object EvaluateMarkupExtension(XamlEntityResolvigResult resolvedMarkupExtension) {
			if (resolvedMarkupExtension == null)
				return ThrowMarkupEvaluation();
			IAssemblyModel assemblyModel = resolvedMarkupExtension.EntityType.AssemblyModel;
			string assemblyName = assemblyModel != null && assemblyModel.Assembly != null ? assemblyModel.Assembly.Name : string.Empty;
			if (string.IsNullOrEmpty(assemblyName))
				return ThrowMarkupEvaluation();
			Assembly assembly = GetLoadedAssembly(assemblyName);
			if (assembly == null)
				return ThrowMarkupEvaluation();
			System.Type extensionType = assembly.GetType(resolvedMarkupExtension.EntityType.FullName, false);
			if (extensionType == null)
				return ThrowMarkupEvaluation();
			object[] args = GetMarkupEvaluationArgs(resolvedMarkupExtension);
			// The type lookup above does not throw on a miss, so a missing type is rejected
			// before the activator is called.
			object extensionInstance = Activator.CreateInstance(extensionType, args);
			if (!InitializeMarkupProperties(resolvedMarkupExtension, extensionType, extensionInstance))
				return ThrowMarkupEvaluation();
			MethodInfo providerMethod = extensionType.GetMethod("ProvideValue");
			if (providerMethod == null)
				return ThrowMarkupEvaluation();
			return providerMethod.Invoke(extensionInstance, new object[] { null });
		}
		/// <summary>
		/// Resolves the expression and then evaluates it. A null expression resolves to null, which
		/// evaluation turns into a null result.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object EvaluateMarkupExtension(IMarkupExtensionExpression markupExtension) {
			XamlEntityResolvigResult resolvedMarkupExtension = ResolveMarkupExtension(markupExtension);
			return EvaluateMarkupExtension(resolvedMarkupExtension);
		}
		/// <summary>
		/// Takes the nearest enclosing type, then the enclosing namespace, then the file itself
		/// when its full name ends with "xaml" in any case. A null result means the element has no
		/// cacheable scope.
		/// </summary>
		internal static IElement GetScope(IElement start) {
			if (start == null)
				return null;
			IElement scope = start.ParentType;
			if (scope == null)
				scope = start.ParentNamespace;
			if (scope == null && start.FirstFile != null && start.FirstFile.FullName.ToLower().EndsWith("xaml")) {
				scope = start.FirstFile;
			}
			return scope;
		}
		/// <summary>
		/// Joins the non-empty parts with dots after ReplaceAccessOperators. A single part is
		/// returned unchanged, without that replacement. Example: ("A", null, "B") gives "A.B", and
		/// ("", "B") gives "B", because a dot is added only after something has been written.
		/// </summary>
		public static string GetFullName(params string[] parts) {
			if (parts == null || parts.Length == 0) {
				return string.Empty;
			}
			if (parts.Length == 1) {
				return parts[0];
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			string part = parts[0];
			if (part != null && part.Length > 0) {
				sb.Append(SourceModelUtils.ReplaceAccessOperators(part));
			}
			int len = parts.Length;
			for (int i = 1; i < len; i++) {
				part = parts[i];
				if (part != null && part.Length > 0) {
					if (sb.Length > 0)
						sb.Append(".");
					sb.Append(SourceModelUtils.ReplaceAccessOperators(part));
				}
			}
			string result = sb.ToString();
			return result;
		}
		/// <summary>
		/// Compares file names without their extension and ignoring case, and returns the first
		/// match. Example: "MainWindow" matches either "MainWindow.xaml" or "MainWindow.cs",
		/// whichever comes first in the collection.
		/// </summary>
		static ISourceFile FindFile(IProjectElement project, string name) {
			ISourceFileCollection files = project.GetAllFiles();
			if (files == null) {
				return null;
			}
			int count = files.Count;
			for (int i = 0; i < count; ++i) {
				ISourceFile item = files[i];
				string itemName = System.IO.Path.GetFileNameWithoutExtension(item.Name);
				if (String.Compare(itemName, name, true) == 0) {
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// Checks the attribute's trimmed string-literal arguments for one that begins with the
		/// value followed by a comma. Example: "Foo" matches " Foo, Bar" but not "Foo" alone or
		/// "FooBar, X".
		/// </summary>
		static bool HasArgument(IAttributeElement attr, string value) {
			if (attr == null || attr.Arguments == null || string.IsNullOrEmpty(value))
				return false;
			int count = attr.Arguments.Count;
			for (int i = 0; i < count; i++) {
				IPrimitiveExpression expression = attr.Arguments[i] as IPrimitiveExpression;
				if (expression != null && expression.Value != null && expression.PrimitiveType == PrimitiveType.String) {
					string str = (string)expression.Value;
					str = str.Trim();
					if (str.StartsWith(value + ","))
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Namespaces and elements of the same project are always visible. Otherwise the element
		/// must be a member, and each member up its containing chain must be public, protected,
		/// protected internal, or internal with internals visible to the project. Any other
		/// visibility returns false.
		/// </summary>
		public static bool IsVisibleFromImports(IProjectElement project, IElement element) {
			if (element == null)
				return false;
			if (element is INamespaceElement)
				return true;
			IProjectElement evenPrj = element.Project;
			if (evenPrj != null && evenPrj == project)
				return true;
			IMemberElement member = element as IMemberElement;
			if (member == null)
				return false;
			while (member != null) {
				switch (member.Visibility) {
					case MemberVisibility.Public:
						break;	
					case MemberVisibility.Internal:
						// The internals check is made against the original element, not against
						// the containing member currently being examined.
						if (InternalsAreVisibleToProject(element, project))
							break;
						return false;
					case MemberVisibility.Protected:
						break;
					case MemberVisibility.ProtectedInternal:
						break;
					default:
						return false;
				}
				member = member.Parent as IMemberElement;
			}
			return true;
		}
		/// <summary>
		/// Without a language service the answer is true. Non-namespace elements always return
		/// true, and for namespaces the language decides.
		/// </summary>
		public static bool SupportsNestedSearch(IElement element) {
			if (element == null)
				return false;
			if (ParserServices.LanguageService == null)
				return true;
			string languageID = ParserServices.LanguageService.GetLanguageID(element);
			return !(element is INamespaceElement) || ParserServices.LanguageService.SupportsNestedNamespaceSearch(languageID);
		}
		/// <summary>
		/// Returns true only for a reference expression that is not inside a namespace reference.
		/// In Visual Basic the reference also must not sit under another reference expression or an
		/// attribute.
		/// </summary>
		public static bool CheckSkipNamespaces(IElement element) {
			if (element == null)
				return false;
			IReferenceExpression refExp = element as IReferenceExpression;
			if (refExp == null)
				return false;
			IElement parent = refExp.Parent;
			if (parent is INamespaceReference)
				return false;
			if (ParserServices.IsInVisualBasic(element) && (parent is IReferenceExpression || parent is IAttributeElement)) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns true only when the reference's parent is a method reference expression that is
		/// not a namespace reference.
		/// </summary>
		public static bool CheckTypesFirst(IElement element) {
			if (element == null)
				return false;
			IReferenceExpression refExp = element as IReferenceExpression;
			if (refExp == null)
				return false;
			if (refExp.Parent is INamespaceReference)
				return false;
			IReferenceExpression parentRef = refExp.Parent as IReferenceExpression;
			return parentRef is IMethodReferenceExpression;
		}
		ISourceTreeResolverOptions ISourceTreeResolver.Options { get { return Options; } }
		#region Nested Types
		/// <summary>
		/// Orders by optional parameter count, smallest first. An element with no
		/// optional-parameter collection sorts before any element that has one, even an empty one.
		/// Example: counts 0 and 2 compare as -1.
		/// </summary>
		sealed class OptionalParametersCountComparer : IComparer {
			public static readonly OptionalParametersCountComparer Default = new OptionalParametersCountComparer();
			#region IComparer Members
			public int Compare(object x, object y) {
				IElementCollection paramsX = ParametersHelper.GetOptionalParameters(x as IWithParameters);
				IElementCollection paramsY = ParametersHelper.GetOptionalParameters(y as IWithParameters);
				if (paramsX == null && paramsY == null)
					return 0;
				if (paramsX == null)
					return -1;
				if (paramsY == null)
					return 1;
				return Comparer.DefaultInvariant.Compare(paramsX.Count, paramsY.Count);
			}
			#endregion
		}
		/// <summary>
		/// Indexes locals by signature part in a table whose case sensitivity follows the language.
		/// Each key holds a list in insertion order, and lookups scan that list from the end.
		/// </summary>
		sealed class LocalDeclarationCache {
			Hashtable _Locals;
			#region .ctor
			public LocalDeclarationCache(IElementCollection locals, bool isCaseSensitive) {
				_Locals = HashtableUtils.CreateHashtable(isCaseSensitive);
				if (locals == null || locals.Count == 0)
					return;
				foreach (IElement decl in locals) {
					AddLocal(decl);
				}
			}
			#endregion
			/// <summary>
			/// Compares the start points of the first name ranges. When either element has no name
			/// range, the result is false, so that local is not excluded by position.
			/// </summary>
			private bool StartsAfter(IElement declaration, IElement element) {
				if (declaration == null || element == null)
					return false;
				if (declaration.NameRanges == null || declaration.NameRanges.Count == 0)
					return false;
				if (element.NameRanges == null || element.NameRanges.Count == 0)
					return false;
				TextRange afterNameRange = declaration.NameRanges[0];
				TextRange beforeNameRange = element.NameRanges[0];
				SourcePoint mNameRangeStart = afterNameRange.Start;
				SourcePoint sNameRangeStart = beforeNameRange.Start;
				return mNameRangeStart > sNameRangeStart;
			}
			/// <summary>
			/// A missing key gives an empty collection, and an entry that is not a collection gives
			/// null through the cast. FindDeclaration treats both as not found.
			/// </summary>
			IElementCollection GetLocals(string name) {
				IElementCollection empty = new IElementCollection();
				if (!_Locals.ContainsKey(name))
					return empty;
				return _Locals[name] as IElementCollection;
			}
			/// <summary>
			/// Scans backwards so that later-added locals shadow earlier ones. It skips locals
			/// declared after start, locals without a parent and arglist parameters, then returns
			/// the first whose parent encloses start. Example: for two locals named i in sibling
			/// loops with start inside the second loop, the second i is met first and its loop
			/// encloses start, so it is returned.
			/// </summary>
			public IElement FindDeclaration(IElement start, string name) {
				IElementCollection locals = GetLocals(name);
				if (locals == null || locals.Count == 0)
					return null;
				int allCount = locals.Count;
				for (int i = allCount - 1; i >= 0; i--) {
					IElement local = locals[i];
					if (StartsAfter(local, start))
						continue;
					IElement parent = SourceModelUtils.GetParent(local);
					if (parent == null)
						continue;
					IParameterElement parameter = local as IParameterElement;
					if (parameter != null && parameter.IsArgList)
						continue;
					if (start.IsParentedBy(parent))
						return local;
				}
				return null;
			}
			/// <summary>
			/// Locals with a null signature part are not indexed. Locals that share a key are
			/// appended to the same list in the order they arrive.
			/// </summary>
			public void AddLocal(IElement local) {
				string key = LiteModelUtils.GetSignaturePart(local);
				if (key == null) {
					return;
				}
				IElementCollection locals = null;
				if (_Locals.ContainsKey(key)) {
					locals = _Locals[key] as IElementCollection;
				} else {
					locals = new IElementCollection();
					_Locals.Add(key, locals);
				}
				locals.Add(local);
			}
		}
    #endregion
	}
}
