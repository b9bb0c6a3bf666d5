/*
 * Helpers and data holders for an add-parameter refactoring that serves both C# and Visual Basic.
 * AddParameterLanguageService picks a language helper or syntax rewriter from the Roslyn language
 * name, and AddParameterHelper uses those helpers to find the declaration under the caret, pick a
 * parameter name that doesn't clash, and decide whether a method's root definition is outside the
 * source or whether derived classes call a parameterless base constructor implicitly. ParamInfo
 * describes one new parameter or argument. Container gathers ParamInfo entries per syntax node
 * under four roles. Several lookups block on asynchronous results through WaitForResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.CSharp.Refactorings.AddParameter;
using DevExpress.CodeAnalysis.Metadata;
using DevExpress.CodeAnalysis.TextFields;
using DevExpress.CodeAnalysis.VisualBasic.Refactorings.AddParameter;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Services;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Editing;

namespace DevExpress.CodeAnalysis.Refactorings.AddParameter {
	static class AddParameterHelper {
		public const string AddParameterStartMarker = "Add Parameter Start";
		public const string ArgumentGroup = "ArgumentGroup";
		public const string ParamGroup = "ParamGroup";
		public const string ParamTagName = "param";
		public const string DefaultParameterName = "name";
		public const string DefaultTypeName = "object";
		public static string STR_ArgumentMessage = "Specify the argument";
		public static string STR_Step1Message = "Step 1: specify the object type";
		public static string STR_Step2Message = "Step 2: specify the parameter name";

		public static string DefaultArgumentValue = "null";
		public static string DefaultVisualBasicArgumentValue = "Nothing";

		/// <summary>
		/// In an extension method the receiver is parameter 0, so only that index is shifted: (0,
		/// true) gives 1, (0, false) gives 0, and (2, true) gives 2.
		/// </summary>
		public static int CorrectParameterForExtensionMethod(int pos, bool isExtension) {
			if(isExtension && pos == 0)
				return 1;
			return pos;
		}

		/// <summary>
		/// Drops every character that isn't a letter or digit, uppercases the next kept character
		/// and lowercases the first one. For example "List&lt;int&gt;" becomes "listInt". A leading
		/// symbol uppercases the first kept letter, so "_foo" becomes "Foo". Null or empty input is
		/// returned unchanged, and an all-symbol name gives "".
		/// </summary>
		public static string GetParamName(this string typeName) {
			if(string.IsNullOrEmpty(typeName))
				return typeName;
			var sb = new System.Text.StringBuilder();
			var upper = false;
			foreach(var c in typeName) {
				if(!char.IsLetterOrDigit(c))
					upper = true;
				else if(upper) {
					sb.Append(char.ToUpper(c));
					upper = false;
				}
				else if(sb.Length == 0)
					sb.Append(char.ToLower(c));
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Only the last character is examined, so `name` must be non-empty: "name" becomes
		/// "name1", "name1" becomes "name2" and "name9" becomes "name10".
		/// </summary>
		static string GetNewName(string name) {
			var lastChar = name[name.Length - 1];
			if(int.TryParse(lastChar.ToString(), out var lastIndex))
				return name.Substring(0, name.Length - 1) + ++lastIndex;
			return name + "1";
		}

		/// <summary>
		/// Returns a bumped name only when `name` equals the name of some parameter that isn't in
		/// excludedParams. It returns null when there is no language helper, the list is empty, or
		/// nothing clashes. Only one bump happens per call, and ParamInfo.SetName repeats the call
		/// until it gets null.
		/// </summary>
		public static string GetParamNewName(Document document, SyntaxNode node, string name, HashSet<SyntaxNode> excludedParams = null) {
			var helper = AddParameterLanguageService.GetLanguageHelper(document);
			if(helper == null)
				return null;
			var parameters = helper.GetParametersFromParameterListSyntax(node);
			if(parameters == null || parameters.Count == 0)
				return null;
			foreach(var parameter in parameters) {
				if(excludedParams != null && excludedParams.Contains(parameter))
					continue;
				if(!string.IsNullOrEmpty(name) && helper.GetName(parameter) == name)
					return GetNewName(name);
			}
			return null;
		}

		public static Tuple<SyntaxNode, SyntaxNode> GetMethodWithParameters(RefactoringContext context, Type type) {
			var root = context.Root;
			if(root == null)
				return null;
			// The match is on the exact runtime type, so a subclass of `type` is passed over while
			// the walk goes on upward from the token at the selection start.
			var declaration = root.FindToken(context.TextSpan.Start).Parent.FirstAncestorOrSelf<SyntaxNode>(node => node.GetType() == type);
			if(declaration == null)
				return null;
			var helper = AddParameterLanguageService.GetLanguageHelper(context);
			if(helper == null)
				return null;
			return Tuple.Create(declaration, helper.GetParameterList(declaration, context.Document));
		}

		/// <summary>
		/// Blocks on the compilation. It returns true only when the assembly is the symbol of one
		/// of the project's metadata references, meaning a referenced binary and not project
		/// source.
		/// </summary>
		static bool IsMetadataReference(Project project, IAssemblySymbol assemblySymbol) {
			if(!project.SupportsCompilation)
				return false;
			var compilation = project.GetCompilationAsync().WaitForResult();
			if(compilation == null)
				return false;
			foreach(var reference in project.MetadataReferences)
				if(assemblySymbol == compilation.GetAssemblyOrModuleSymbol(reference))
					return true;
			return false;
		}

		/// <summary>
		/// Follows OverriddenMethod up to the root declaration, stopping if a method reports itself
		/// as its own override. True when that root's first location is outside source and belongs
		/// to a referenced assembly; otherwise the result is IsInterfaceImplementor(true).
		/// </summary>
		public static bool HasDefinitionInNotSource(this IMethodSymbol symbol, Project project) {
			var methodSymbol = symbol.OriginalDefinition;
			while(methodSymbol?.OverriddenMethod != null && methodSymbol?.OverriddenMethod != methodSymbol)
				methodSymbol = methodSymbol?.OverriddenMethod;
			var location = methodSymbol?.Locations[0];
			if(location != null && !location.IsInSource)
				if(IsMetadataReference(project, location?.MetadataModule?.ContainingAssembly))
					return true;
			return symbol.IsInterfaceImplementor(true);
		}

		/// <summary>
		/// Null nodes and nodes without diagnostics give false without walking the diagnostics;
		/// warnings and info do not count.
		/// </summary>
		public static bool HasErrorDiagnostics(this SyntaxNode node) {
			if(node == null || !node.ContainsDiagnostics)
				return false;
			return node.GetDiagnostics().Any(d => d.Severity == DiagnosticSeverity.Error);
		}

		/// <summary>
		/// Only a parameterless constructor can return true. It does so when some class deriving
		/// directly from the constructor's containing type (compared by original definition) has an
		/// implicit parameterless constructor, or an explicit one with no constructor initializer.
		/// In both cases the base parameterless constructor is called implicitly. Constructors
		/// whose location, document or language helper can't be resolved are skipped.
		/// </summary>
		public static async Task<bool> HasImplicitInitializersForDefaultConstructor(this IMethodSymbol symbol, Solution solution, CancellationToken cancellationToken = default(CancellationToken)) {
			if(symbol.MethodKind == MethodKind.Constructor && symbol.Parameters.Length == 0) {
				var symbolClass = symbol?.OriginalDefinition?.ContainingType;
				if(symbolClass == null)
					return false;
				var allDerivedClasses = await new DependentTypeFinder(solution, true).FindDerivedClassesAsync(symbolClass, cancellationToken).ConfigureAwait(false);
				if(allDerivedClasses == null)
					return false;
				foreach(var derived in allDerivedClasses) {
					if(derived.BaseType?.OriginalDefinition != symbolClass)
						continue;
					foreach(var method in derived.Constructors) {
						if(method.MethodKind != MethodKind.Constructor || method.Parameters.Length != 0)
							continue;
						if(method.IsImplicitlyDeclared)
							return true;
						var location = method.Locations.First();
						if(location == null)
							continue;
						var doc = solution.GetDocument(location.SourceTree);
						if(doc == null)
							continue;
						var langHelper = AddParameterLanguageService.GetLanguageHelper(doc);
						if(langHelper == null)
							continue;
						var constructorDeclaration = await LocationExt.GetNode(location, langHelper.ConstructorDeclarationSyntaxType, solution, true, false, false, cancellationToken).ConfigureAwait(false);
						if(!langHelper.HasConstructorInitializer(constructorDeclaration))
							return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The static constructor makes one helper per language, and every caller shares those
	/// instances.
	/// </summary>
	public static class AddParameterLanguageService {
		static IAddParameterLanguageHelper CSharpLanguageHelper;
		static IAddParameterLanguageHelper VBLanguageHelper;

		static AddParameterLanguageService() {
			CSharpLanguageHelper = new AddParameterCSharpHelper();
			VBLanguageHelper = new AddParameterVisualBasicHelper();
		}

		public static IAddParameterLanguageHelper GetLanguageHelper(RefactoringContext context) {
			return GetLanguageHelper(context?.Root.Language);
		}

		public static IAddParameterLanguageHelper GetLanguageHelper(Document document) {
			return GetLanguageHelper(document?.GetLanguage()?.WaitForResult());
		}

		public static IAddParameterLanguageHelper GetLanguageHelper(Project project) {
			return GetLanguageHelper(project?.Language);
		}

		/// <summary>
		/// Any name other than the C# or Visual Basic constants, including null, gives null, so
		/// every caller checks the result.
		/// </summary>
		public static IAddParameterLanguageHelper GetLanguageHelper(string language) {
			if(language == LanguageNames.CSharp)
				return CSharpLanguageHelper;
			if(language == LanguageNames.VisualBasic)
				return VBLanguageHelper;
			return null;
		}

		public static ISyntaxRewriter CreateRewriter(RefactoringContext context, Container container, AnnotationBinder binder = null) {
			return CreateRewriter(context?.Root?.Language, container, binder);
		}
		public static ISyntaxRewriter CreateRewriter(Document document, Container container, AnnotationBinder binder = null) {
			return CreateRewriter(document?.GetLanguage()?.WaitForResult(), container, binder);
		}
		public static ISyntaxRewriter CreateRewriter(Project project, Container container, AnnotationBinder binder = null) {
			return CreateRewriter(project?.Language, container, binder);
		}

		/// <summary>
		/// Unlike the helpers, each call builds a new rewriter bound to the given container and
		/// binder. Other languages give null.
		/// </summary>
		public static ISyntaxRewriter CreateRewriter(string language, Container container, AnnotationBinder binder = null) {
			if(language == LanguageNames.CSharp)
				return new CSharpRewriter(container, binder);
			if(language == LanguageNames.VisualBasic)
				return new VisualBasicRewriter(container, binder);
			return null;
		}
	}

	public class ConstructorInfo {
		public ParamInfo ParamInfo;
		public SyntaxNode OldConstructor;

		public ConstructorInfo(ParamInfo info, SyntaxNode constructorDeclarationSyntax) {
			ParamInfo = info;
			OldConstructor = constructorDeclarationSyntax;
		}
	}

	/// <summary>
	/// Each map is created on its first Add, so any of them may still be null; the Contains methods
	/// treat null as empty.
	/// </summary>
	public class Container {
		public Dictionary<SyntaxNode, ParamInfo> Arguments;
		public Dictionary<SyntaxNode, ParamInfo> Declarations;
		public Dictionary<SyntaxNode, ParamInfo> Parameters;
		public Dictionary<SyntaxNode, ParamInfo> MethodGroups;
		public ConstructorInfo DefaultConstructor;
		public FieldInfo FieldInfo;
		public IMethodSymbol OriginalMethod;

		/// <summary>
		/// Passed by ref so the lazy creation lands in the field itself. The first ParamInfo stored
		/// for a node wins, and later adds for the same node are ignored silently.
		/// </summary>
		void Add(ref Dictionary<SyntaxNode, ParamInfo> elements, SyntaxNode element, ParamInfo info) {
			if(elements == null)
				elements = new Dictionary<SyntaxNode, ParamInfo>();
			else if(elements.ContainsKey(element))
				return;
			elements.Add(element, info);
		}
		/// <summary>
		/// FieldInfo must be assigned before either getter is called.
		/// </summary>
		public string GetFieldType() {
			return FieldInfo.TypeName;
		}
		public string GetFieldName() {
			return FieldInfo.FieldName;
		}

		internal void AddDeclaration(SyntaxNode method, ParamInfo info) {
			Add(ref Declarations, method, info);
		}

		internal void AddArgument(SyntaxNode element, ParamInfo info) {
			Add(ref Arguments, element, info);
		}

		internal void AddParameter(SyntaxNode element, ParamInfo info) {
			Add(ref Parameters, element, info);
		}

		internal void AddMethodGroup(SyntaxNode element, ParamInfo info) {
			Add(ref MethodGroups, element, info);
		}

		public bool ContainsArgument(SyntaxNode element) {
			return Arguments != null && Arguments.ContainsKey(element);
		}

		public bool ContainsParameter(SyntaxNode element) {
			return Parameters != null && Parameters.ContainsKey(element);
		}

		public bool ContainsDeclaration(SyntaxNode element) {
			return Declarations != null && Declarations.ContainsKey(element);
		}

		public bool ContainsMethodGroup(SyntaxNode element) {
			return MethodGroups != null && MethodGroups.ContainsKey(element);
		}
	}

	public class FieldInfo {
		public FieldInfo(string typeName, string fieldName, ParamInfo info) {
			TypeName = typeName;
			FieldName = fieldName;
			ParamInfo = info;
		}
		public string FieldName {
			get;
		}
		public string TypeName {
			get;
		}
		public ParamInfo ParamInfo {
			get;
		}
	}

	public class ParamInfo {
		string Name;
		string unresolvedTypeName;
		/// <summary>
		/// Set when the caller supplied a name. ParamName then returns Name verbatim; otherwise
		/// Name goes through the naming-convention service.
		/// </summary>
		bool exactName;

		public bool AddTextField;
		public Action<FieldInfoEventArgs> argumentActivator;
		public Action<FieldInfoEventArgs> argumentDeactivator;
		public int OrderNumber;
		public SyntaxNode OriginalArgument;
		public SyntaxNode OriginalParameter;
		public Action<FieldInfoEventArgs> ParamNameActivator;
		public ParamTypeContainer TypeContainer;
		public int TypeParameterOrderNumber;
		public Func<FieldInfoEventArgs, Task<bool>> Validate;

		/// <summary>
		/// Defaults are type "object", name "name", type-parameter order -1 and RefKind.None.
		/// </summary>
		public ParamInfo(int orderNumber, ParamTypeContainer typeContainer, string paramTypeName = AddParameterHelper.DefaultTypeName, string name = null, int typeParamOrderNumber = -1, RefKind refKind = RefKind.None) {
			unresolvedTypeName = paramTypeName;
			TypeContainer = typeContainer;
			if(string.IsNullOrEmpty(name))
				Name = AddParameterHelper.DefaultParameterName;
			else {
				Name = name;
				exactName = true;
			}
			OrderNumber = orderNumber;
			TypeParameterOrderNumber = typeParamOrderNumber;
			RefKind = refKind;
		}

		public RefKind RefKind { get; }

		public ParamInfo Clone() {
			// Name is never empty here, so the constructor would always set exactName; the
			// initializer restores the source's real flag.
			return new ParamInfo(OrderNumber, TypeContainer, unresolvedTypeName, Name, TypeParameterOrderNumber, RefKind) { exactName = exactName };
		}

		public ParamInfo CreateArgument() {
			// Same as Clone except that TypeParameterOrderNumber falls back to -1.
			return new ParamInfo(OrderNumber, TypeContainer, unresolvedTypeName, Name, refKind: RefKind) { exactName = exactName };
		}

		/// <summary>
		/// Recurses until GetParamNewName finds no clash or returns the current name. With
		/// parameters "name" and "name1", Name goes "name" to "name1" to "name2", then the call
		/// returns null and recursion stops. exactName is left unchanged.
		/// </summary>
		public void SetName(Document document, SyntaxNode parameterList) {
			var newName = AddParameterHelper.GetParamNewName(document, parameterList, ParamName(parameterList.Language));
			if(newName == null || Name == newName)
				return;
			Name = newName;
			SetName(document, parameterList);
		}

		/// <summary>
		/// Without a resolved symbol, the raw type text is returned. Special types get their
		/// language keyword through a SyntaxGenerator from a new AdhocWorkspace, so System.Int32
		/// gives "int" for C# and "Integer" for Visual Basic. Other types use the symbol's
		/// ToString.
		/// </summary>
		public string ParamTypeName(string language = LanguageNames.CSharp) {
			var type = TypeContainer?.TypeSymbol;
			if(type == null)
				return unresolvedTypeName;
			if(type.SpecialType != SpecialType.None) {
				var workspace = new AdhocWorkspace();
				var syntaxGenerator = workspace.Services?.GetLanguageServices(language)?.GetService<SyntaxGenerator>();
				var compiledType = syntaxGenerator?.TypeExpression(type.SpecialType);
				if(compiledType != null)
					return compiledType.ToString();
			}
			return type.ToString();
		}

		public string ParamName(string language = LanguageNames.CSharp) {
			return exactName ? Name : ServiceLocator.NameConventionService.SuggestName(DevExpress.CodeAnalysis.Naming.NamingConventionType.Parameters, Name, language);
		}
	}

	public class ParamTypeContainer {
		public ITypeSymbol TypeSymbol;
		public SemanticModel SemanticModel;
		public int Position;
		public Document Document;
		public ParamTypeContainer(ITypeSymbol typeSymbol, SemanticModel semanticModel, Document document, int position) {
			TypeSymbol = typeSymbol;
			SemanticModel = semanticModel;
			Position = position;
			Document = document;
		}
	}
}
