using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.StructuralParser.Diagnostics;

namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>
		/// The instance constructors of the type's base class with parameters, other than its private ones, that the type
		/// declares no constructor for with the same parameter types: the constructors it can take over.
		/// With <paramref name="stopAtFirst"/> the search ends at the first one found (enough to tell that one is missing).
		/// </summary>
		public static IElementCollection GetMissingConstructors(ITypeElement type, bool stopAtFirst)
		{
			if (type == null)
				return new IElementCollection();
			IElementCollection types = new IElementCollection();
			types.Add(type);
			return GetMissingConstructors(types, stopAtFirst);
		}
		/// <summary>
		/// The base class constructors that none of the types declares (the types are parts of one class,
		/// such as the designer part holding InitializeComponent and the type itself): see above.
		/// </summary>
		public static IElementCollection GetMissingConstructors(IElementCollection types, bool stopAtFirst)
		{
			IElementCollection result = new IElementCollection();
			if (types == null)
				return result;
			ITypeElement baseType = null;
			IElementCollection declared = new IElementCollection();
			foreach (IElement element in types)
			{
				ITypeElement type = element as ITypeElement;
				if (type == null)
					continue;
				if (baseType == null)
					baseType = type.GetBaseType();
				foreach (IElement constructor in GetConstructors(type, true))
					declared.Add(constructor);
			}
			if (baseType == null)
				return result;
			foreach (IElement element in GetConstructors(baseType, true))
			{
				IMethodElement constructor = (IMethodElement)element;
				if (constructor.Visibility == MemberVisibility.Private || IsDefaultConstructor(constructor) || HasConstructorLike(declared, constructor))
					continue;
				result.Add(constructor);
				if (stopAtFirst)
					break;
			}
			return result;
		}
		static bool HasConstructorLike(IElementCollection constructors, IMethodElement constructor)
		{
			foreach (IElement element in constructors)
				if (SignatureHelper.ParametersMatch(ParserServices.SourceTreeResolver, ((IMethodElement)element).Parameters, constructor.Parameters))
					return true;
			return false;
		}
		/// <summary>The interface member the member implements, or null.</summary>
		public static IMemberElement GetInterfaceImplementedMember(IMemberElement member)
		{
			IMemberElement interfaceMember;
			return IsInterfaceImplementedMember(member, out interfaceMember) ? interfaceMember : null;
		}

		/// <summary>The member that overrides or implements args.Member in args.ActiveType, as the arguments say (an explicit implementation's name calculated or not).</summary>
		public static Member ImplementMember(MemberImplementationArgs args)
		{
			return Helpers.MemberImplementationHelper.ImplementMember(args);
		}
		/// <summary>
		/// The constructors of the member's type that an initialization of the member goes into: the static constructor
		/// for a static member, else the instance constructors, leaving out those that call another constructor of the
		/// type (: this(...)), where the called one initializes it. With <paramref name="stopAtFirst"/> the search ends
		/// at the first one found.
		/// </summary>
		public static LanguageElementCollection GetConstructorsForInitialization(LanguageElement member, bool isStatic, bool stopAtFirst)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			TypeDeclaration type = member == null ? null : member.Parent as TypeDeclaration;
			if (type == null)
				return result;
			for (int i = 0; i < type.NodeCount; i++)
			{
				Method constructor = type.Nodes[i] as Method;
				if (constructor == null || !constructor.IsConstructor || constructor.IsStatic != isStatic)
					continue;
				if (constructor.Initializer != null && constructor.Initializer.Target == InitializerTarget.This)
					continue;
				result.Add(constructor);
				if (stopAtFirst)
					break;
			}
			return result;
		}
		/// <summary>The whole range of the element: a parsed element's Range, else the union of the element's ranges (empty without any).</summary>
		public static SourceRange GetFullRange(IElement element)
		{
			if (element == null)
				return SourceRange.Empty;
			LanguageElement languageElement = element as LanguageElement;
			if (languageElement != null)
				return languageElement.Range;
			SourceRange result = SourceRange.Empty;
			if (element.Ranges != null)
				foreach (TextRange textRange in element.Ranges)
				{
					SourceRange range = textRange;
					if (!range.IsEmpty)
						result = result.IsEmpty ? range : SourceRange.Union(result, range);
				}
			return result;
		}

		// The MVC helpers declare MVC action and controller (003) and the core's contexts (106) call.
		/// <summary>Whether the element is a string argument of an MVC call that names an action (see below).</summary>
		public static bool IsActionUsing(IElement element)
		{
			return IsActionUsing(element, true);
		}
		/// <summary>
		/// Whether the element is in an MVC call that names an action and controller by strings (ActionLink, Action,
		/// RenderAction, RedirectToAction, BeginForm, ...); with <paramref name="checkForCaret"/>, only where the element is
		/// one of those string arguments itself.
		/// </summary>
		public static bool IsActionUsing(IElement element, bool checkForCaret)
		{
			LanguageElement call = GetParentMethodCall(element as LanguageElement, SourcePoint.Empty);
			IHasArguments arguments = call as IHasArguments;
			if (arguments == null || !IsActionUsingName(call.Name))
				return false;
			if (!checkForCaret)
				return true;
			PrimitiveExpression primitive = element as PrimitiveExpression;
			return primitive != null && primitive.PrimitiveType == PrimitiveType.String && arguments.Arguments.Contains(primitive);
		}
		/// <summary>The action the element names, and the controllers of its project with the name it gives (none without a name).</summary>
		public static void GetMvcActionInfo(IElement element, out List<ITypeElement> controllers, out string actionName)
		{
			string controllerName;
			GetMvcControllerAndActionInfo(element, false, out controllers, out actionName, out controllerName);
		}
		/// <summary>As GetMvcActionInfo: declare controller asks whether a controller of that name exists.</summary>
		public static void GetMvcControllerInfo(IElement element, out List<ITypeElement> controllers, out string actionName)
		{
			GetMvcActionInfo(element, out controllers, out actionName);
		}
		/// <summary>The action name and the controller's class name (Name + Controller) the element gives (by its MVC call, or, when asked, by the view file it is in), and the controllers of that name.</summary>
		public static void GetMvcControllerAndActionInfo(IElement element, bool fromViewFile, out List<ITypeElement> controllers, out string actionName, out string controllerName)
		{
			GetControllerAndAction(element, fromViewFile, out controllerName, out actionName);
			controllers = FindControllers(element, controllerName);
			if (!string.IsNullOrEmpty(controllerName))
				controllerName += STR_Controller;
		}
		/// <summary>The action an MVC call names (not a view file's): see GetMvcControllerAction(element, fromViewFile).</summary>
		public static IMethodElement GetMvcControllerAction(IElement element)
		{
			return GetMvcControllerAction(element, false);
		}

		/// <summary>
		/// A reference to type written as short as it reads at relativeTo: the namespaces that
		/// relativeTo's file imports and those that enclose relativeTo are left out of the name.
		/// </summary>
		public static TypeReferenceExpression GetRelativeQualifier(LanguageElement relativeTo, ITypeElement type)
		{
			TypeReferenceExpression result = CreateTypeReference(type, (INamespaceElement)null);
			if (result == null || relativeTo == null)
				return result;
			List<string> imported = new List<string>();
			if (relativeTo.FileNode != null)
				foreach (LanguageElement element in new ElementEnumerable(relativeTo.FileNode, typeof(NamespaceReference), true))
				{
					NamespaceReference reference = element as NamespaceReference;
					if (reference != null && !reference.IsAlias)
						imported.Add(reference.Name);
				}
			for (LanguageElement parent = relativeTo; parent != null; parent = parent.Parent)
				if (parent is Namespace)
					imported.Add(((Namespace)parent).FullName);
			SimplifyName(result, imported, null, relativeTo);
			return result;
		}
		/// <summary>GetOverrideCode's override of member written for currentType (its names seen from there).</summary>
		public static string GetOverrideCode(IMemberElement member, ITypeElement currentType, bool callBase, string codeBefore, string codeAfter)
		{
			if (member == null || !ParserServices.HasLanguageService)
				return string.Empty;
			Member overrideMember = ImplementMember(currentType as TypeDeclaration, member, false, false);
			if (overrideMember == null)
				return string.Empty;
			if (overrideMember is Property)
			{
				for (int i = 0; i < overrideMember.NodeCount; i++)
				{
					LanguageElement accessor = overrideMember.Nodes[i] as LanguageElement;
					if (accessor is Get || accessor is Set)
						FillOverrideBody(accessor, callBase, codeBefore, codeAfter);
				}
			}
			else if (overrideMember is Method)
				FillOverrideBody(overrideMember, callBase, codeBefore, codeAfter);
			return ParserServices.LanguageService.GenerateElement(overrideMember);
		}

		/// <summary>The class the type derives from (its primary ancestor, not an interface), or null.</summary>
		public static ITypeElement GetAncestorType(ITypeElement type)
		{
			return type == null ? null : type.GetBaseType();
		}
		/// <summary>
		/// Whether the method is an action of a controller of a project on disk that has no view: no page
		/// Views/&lt;Controller&gt;/&lt;Action&gt; nor Views/Shared/&lt;Action&gt; (see GetMvcActionViewFilename).
		/// </summary>
		public static bool ViewForMvcActionIsMissing(IMethodElement method)
		{
			return IsAction(method) && GetProjectFolder(method) != null && GetMvcActionViewFilename(method).Length == 0;
		}

		/// <summary>The element's parents from the root down; with includeElement the element itself ends the list.</summary>
		public static List<IElement> GetParents(IElement element, bool includeElement)
		{
			List<IElement> result = GetParents(element);
			if (!includeElement && result.Count > 0)
				result.RemoveAt(result.Count - 1);
			return result;
		}
		/// <summary>The code element a page's code embedding holds (its first node); null when it holds none.</summary>
		public static LanguageElement GetCodeActiveElement(AspCodeEmbedding embedding)
		{
			if (embedding == null || embedding.NodeCount == 0)
				return null;
			return embedding.Nodes[0] as LanguageElement;
		}

		/// <summary>
		/// The range in a markup element's end tag (&lt;/name&gt;) that matches nameRange in its start tag
		/// (the whole name or its part after a prefix); false where the element at nameRange has no end tag.
		/// </summary>
		public static bool RetrieveEndTagRange(IElement element, SourceFile file, SourceRange nameRange, out SourceRange endRange)
		{
			endRange = SourceRange.Empty;
			if (file == null || nameRange.IsEmpty)
				return false;
			XmlElement tag = FindTagWithName(file, nameRange);
			if (tag == null || tag.IsEmptyTag || tag.CloseTagNameRange.IsEmpty)
				return false;
			SourceRange startName = tag.NameRange;
			SourceRange closeName = tag.CloseTagNameRange;
			int shift = nameRange.Start.Line == startName.Start.Line ? nameRange.Start.Offset - startName.Start.Offset : 0;
			int length = nameRange.End.Line == nameRange.Start.Line ? nameRange.End.Offset - nameRange.Start.Offset : closeName.End.Offset - closeName.Start.Offset - shift;
			endRange = new SourceRange(closeName.Start.Line, closeName.Start.Offset + shift, closeName.Start.Line, closeName.Start.Offset + shift + length);
			return true;
		}
		static XmlElement FindTagWithName(LanguageElement parent, SourceRange nameRange)
		{
			for (int i = 0; i < parent.NodeCount; i++)
			{
				LanguageElement node = parent.Nodes[i] as LanguageElement;
				if (node == null)
					continue;
				XmlElement tag = node as XmlElement;
				if (tag != null && tag.NameRange.Contains(nameRange))
					return tag;
				if (node.Range.IsEmpty || node.Range.Contains(nameRange))
				{
					XmlElement found = FindTagWithName(node, nameRange);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Whether the method is the one the parser wraps an ASP page's inline server code in (named
		/// FictiveMethod, in an ASP file): it stands for no member the page declares.
		/// </summary>
		public static bool IsFictiveAspMethod(Method method)
		{
			if (method == null || string.Compare(method.Name, "FictiveMethod", true) != 0)
				return false;
			SourceFile file = method.FileNode;
			return file != null && file.IsAspFile;
		}

		// The MVC conventions 106's MVC searcher asks: controllers, the calls that name actions, layouts and their pages.
		static readonly string[] _ActionFirstCalls = { "Action", "RenderAction", "RedirectToAction", "BeginForm" };
		const string STR_ActionName = "actionName";

		/// <summary>A class named ...Controller that derives from an MVC controller base class.</summary>
		public static bool IsMvcControllerClass(IClassElement clazz)
		{
			return clazz != null && IsControllerName(clazz.Name) && DerivesFromController(clazz, new HashSet<ITypeElement>());
		}
		/// <summary>The controller the element names (by an MVC call's arguments), or null.</summary>
		public static ITypeElement GetMvcController(IElement element)
		{
			return GetMvcController(element, false) as ITypeElement;
		}
		/// <summary>
		/// The index of the action name among the arguments of an MVC call of that name: 1 for ActionLink("text", "Action",
		/// "Controller"), 0 for Action, RenderAction, RedirectToAction and BeginForm ("Action", "Controller"); -1 for any other.
		/// </summary>
		public static int GetActionArgumentIndex(string methodName)
		{
			if (methodName == "ActionLink")
				return 1;
			return Array.IndexOf(_ActionFirstCalls, methodName) >= 0 ? 0 : -1;
		}
		/// <summary>
		/// The controller a call names no controller for: the folder of the view it is in (Views/&lt;Controller&gt;/...,
		/// none for Views/Shared), else the controller class it is in (without the Controller suffix); empty for neither.
		/// </summary>
		public static string GetControllerNameFromPath(IElement element)
		{
			string path = GetFilePath(element);
			if (!string.IsNullOrEmpty(path) && IsViewPath(path))
			{
				string folder = Path.GetFileName(Path.GetDirectoryName(path));
				return string.Equals(folder, STR_Shared, StringComparison.OrdinalIgnoreCase) || string.Equals(folder, STR_Views, StringComparison.OrdinalIgnoreCase) ? string.Empty : folder;
			}
			for (IElement current = element; current != null; current = current.Parent)
			{
				ITypeElement type = current as ITypeElement;
				if (type != null)
					return IsControllerName(type.Name) ? GetControllerName(type) : string.Empty;
			}
			return string.Empty;
		}
		/// <summary>
		/// The methods of the element's solution that name an action by a string: the MVC helpers (see
		/// GetActionArgumentIndex) declared with an actionName parameter, in the types of every project.
		/// </summary>
		public static IElementCollection GetMvcActionUsingMethods(IElement element)
		{
			IElementCollection result = new IElementCollection();
			if (element == null)
				return result;
			List<ProjectElement> projects = new List<ProjectElement>();
			SolutionElement solution = element.Solution as SolutionElement;
			if (solution != null)
				foreach (ProjectElement project in solution.AllProjects)
					projects.Add(project);
			else if (element.Project is ProjectElement)
				projects.Add((ProjectElement)element.Project);
			foreach (ProjectElement project in projects)
				foreach (ITypeElement type in project.AllTypes)
					foreach (IElement member in type.Members)
					{
						IMethodElement method = member as IMethodElement;
						if (method != null && GetActionArgumentIndex(method.Name) >= 0 && HasParameter(method, STR_ActionName))
							result.Add(method);
					}
			return result;
		}
		static bool HasParameter(IMethodElement method, string name)
		{
			if (method.Parameters == null)
				return false;
			for (int i = 0; i < method.Parameters.Count; i++)
				if (method.Parameters[i] != null && string.Equals(method.Parameters[i].Name, name, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}
		/// <summary>The page's own path and those of its layouts, each the layout of the one before (see GetLayoutPageFileNode).</summary>
		public static List<string> GetLayoutPaths(SourceFile file)
		{
			List<string> result = new List<string>();
			for (SourceFile current = file; current != null && !string.IsNullOrEmpty(current.FilePath); current = GetLayoutPageFileNode(current))
			{
				if (result.Contains(current.FilePath))
					break;
				result.Add(current.FilePath);
			}
			return result;
		}
		/// <summary>
		/// The Razor pages of the project that are one of the layouts, or whose layouts include one of them: the pages that
		/// define or render the sections those layouts share.
		/// </summary>
		public static List<string> GetRelatedPages(List<string> layoutPaths, ProjectElement project)
		{
			List<string> result = new List<string>();
			if (layoutPaths == null || layoutPaths.Count == 0 || project == null)
				return result;
			foreach (object node in project.AllFiles)
			{
				SourceFile file = node as SourceFile;
				if (file == null || string.IsNullOrEmpty(file.FilePath) || !IsRazorFile(file) || result.Contains(file.FilePath))
					continue;
				foreach (string path in GetLayoutPaths(file))
					if (layoutPaths.Contains(path))
					{
						result.Add(file.FilePath);
						break;
					}
			}
			return result;
		}

		static readonly string[] _TestAttributes = { "Test", "TestMethod", "TestCase", "TestCaseSource", "Fact", "Theory" };
		/// <summary>A unit test: a method marked with a test framework's attribute (NUnit, MSTest, xUnit).</summary>
		public static bool IsTestMethod(IMethodElement method)
		{
			foreach (string name in _TestAttributes)
				if (HasAttribute(method, name))
					return true;
			return false;
		}

		/// <summary>The type a reference type (C++ T&amp;) refers to, where a value of it is to be returned; any other type as it is.</summary>
		public static TypeReferenceExpression ReplaceReferenceType(TypeReferenceExpression type)
		{
			if (type != null && type.IsReferenceType && type.BaseType != null)
				return type.BaseType.Clone() as TypeReferenceExpression;
			return type;
		}

		/// <summary>The name qualified by the type's name with the language's type access operator (C++ A::F); the name alone without a qualifier.</summary>
		public static string GetTypeQualifiedName(string qualifier, string name)
		{
			if (string.IsNullOrEmpty(qualifier))
				return name;
			ILanguageService language = ParserServices.HasLanguageService ? ParserServices.LanguageService : null;
			string separator = language != null && !string.IsNullOrEmpty(language.TypeAccessOperator) ? language.TypeAccessOperator : ".";
			return qualifier + separator + name;
		}

		/// <summary>A reference to the type, by its full name where useFullName is set (162's create ternary simplifies it after).</summary>
		public static TypeReferenceExpression CreateTypeReference(ITypeElement type, bool useFullName)
		{
			return CreateTypeReferenceExpression(type, useFullName);
		}

		/// <summary>Whether the documentation comment holds a &lt;summary&gt; element (create overload copies such a comment only).</summary>
		public static bool ContainsSummary(XmlDocComment comment)
		{
			return comment != null && HoldsXmlElement(comment, "summary");
		}
		static bool HoldsXmlElement(LanguageElement parent, string name)
		{
			foreach (LanguageElement node in parent.Nodes)
			{
				XmlElement element = node as XmlElement;
				if (element != null && string.Equals(element.Name, name, System.StringComparison.OrdinalIgnoreCase))
					return true;
				if (HoldsXmlElement(node, name))
					return true;
			}
			return false;
		}

		/// <summary>Whether the element's name (as a signature writes it) is the name given, with or without case as its language compares names.</summary>
		public static bool NamesMatch(IElement element, string name)
		{
			return LiteModelUtils.NamesMatch(element, name);
		}

		/// <summary>
		/// The initializer an implicitly typed declaration takes so that its type stays the declared one: the
		/// expression cast to the declared type where both types are known and differ (object o = "s" gives
		/// (object)"s"); null where the expression keeps its type or a type is not known.
		/// </summary>
		public static Expression MakeImplicitGetCorrectExpression(Expression expression, TypeReferenceExpression type)
		{
			if (expression == null || type == null)
				return null;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IElement declared = type.Resolve(resolver);
			IElement actual = expression.Resolve(resolver);
			if (declared == null || actual == null || declared.FullName == actual.FullName)
				return null;
			Expression target = expression.Clone() as Expression;
			if (target is BinaryOperatorExpression || target is ConditionalExpression)
				target = new ParenthesizedExpression(target);
			return new TypeCastExpression(type.Clone() as TypeReferenceExpression, target);
		}

		/// <summary>Each element with its parents from the root down (without the element itself).</summary>
		public static Dictionary<IElement, List<IElement>> GetParents(List<IElement> elements)
		{
			return GetParents(elements, false);
		}
		/// <summary>Each element with its parents from the root down; with includeElements the element itself ends its list.</summary>
		public static Dictionary<IElement, List<IElement>> GetParents(List<IElement> elements, bool includeElements)
		{
			Dictionary<IElement, List<IElement>> result = new Dictionary<IElement, List<IElement>>();
			if (elements == null)
				return result;
			foreach (IElement element in elements)
			{
				if (element == null || result.ContainsKey(element))
					continue;
				List<IElement> parents = GetParents(element);
				if (!includeElements)
					parents.RemoveAt(parents.Count - 1);
				result.Add(element, parents);
			}
			return result;
		}
		/// <summary>The deepest element that every list (root first) holds at one place; index is that place, -1 with none.</summary>
		public static IElement GetCommonParent(Dictionary<IElement, List<IElement>> parents, out int index)
		{
			index = -1;
			IElement result = null;
			if (parents == null || parents.Count == 0)
				return null;
			for (int i = 0; ; i++)
			{
				IElement candidate = null;
				foreach (List<IElement> list in parents.Values)
				{
					if (i >= list.Count || (candidate != null && list[i] != candidate))
						return result;
					candidate = list[i];
				}
				result = candidate;
				index = i;
			}
		}
		/// <summary>Logs an element met twice in a walk of the tree (a loop in the parse tree).</summary>
		public static void LogParseTreeLoopError(IElement element)
		{
			Log.SendError("Parse tree loop at " + (element == null ? "null" : element.ElementType + " " + element.Name + " " + element.FirstRange));
		}
		/// <summary>The nodes under scope (at any depth) whose ranges lie in range, outermost first, in order.</summary>
		public static List<LanguageElement> GetNodesInRange(LanguageElement scope, SourceRange range)
		{
			List<LanguageElement> result = new List<LanguageElement>();
			if (scope != null)
				CollectNodesInRange(scope, range, result);
			return result;
		}
		static void CollectNodesInRange(LanguageElement scope, SourceRange range, List<LanguageElement> result)
		{
			for (int i = 0; i < scope.NodeCount; i++)
			{
				LanguageElement node = scope.Nodes[i] as LanguageElement;
				if (node == null)
					continue;
				if (range.Contains(node.Range))
					result.Add(node);
				else if (node.Range.IntersectsWith(range))
					CollectNodesInRange(node, range, result);
			}
		}
		/// <summary>The code embedding the element is in, else the method call it is in (the outermost one), else null.</summary>
		public static LanguageElement GetParentCallOrEmbedding(this LanguageElement element)
		{
			LanguageElement call = null;
			for (LanguageElement current = element; current != null; current = current.Parent)
			{
				if (current is AspCodeEmbedding)
					return current;
				if (current is MethodCall || current is MethodCallExpression)
					call = current;
			}
			return call;
		}
	}

	public static class ReferenceExpressionExtensions
	{
		/// <summary>Whether the reference names the interface member that an explicit implementation implements (void I.F()), and which.</summary>
		public static bool IsExplicitImplementer(this IReferenceExpression expression, out IMemberElement implementedMember)
		{
			return LiteModelUtils.IsExplicitImplementer(expression, out implementedMember);
		}
	}

	/// <summary>The source model's helpers as the markup extractions call them, on the file or element.</summary>
	public static class SourceModelExtensions
	{
		/// <summary>The model type of a view (SourceModelUtils.GetModel).</summary>
		public static string GetModel(this SourceFile file)
		{
			return SourceModelUtils.GetModel(file);
		}
		public static TypeReferenceExpression CreateTypeReferenceExpression(this IElement type, bool useFullName)
		{
			return SourceModelUtils.CreateTypeReferenceExpression(type, useFullName);
		}
	}
}
