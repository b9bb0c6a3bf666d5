/*
 * Finds the occurrences of a XAML resource key, starting from either its x:Key declaration or a
 * StaticResource or DynamicResource use of it. IsAvailable and GetRanges both start from the XAML
 * element at the caret and accept the same two cases. GetRanges then resolves the resource
 * declaration, asks the refactoring service for its references across the project, and adds the
 * x:Key value itself if it is missing.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;

namespace ObreRio {
	static class XamlResourceKeysSearcherHelper {
		const string STR_ResourceKey = "ResourceKey";
		const string STR_AppXaml = "App.xaml";
		const string STR_ThemesGenericXaml = @"Themes\Generic.xaml";

		static bool IsXKeyValue(IElement activeXamlElement) {
			IObjectCreationExpression resourceDeclaration;
			return IsXKeyValue(activeXamlElement, out resourceDeclaration);
		}
		/// <summary>
		/// The caret element counts as a key value only when it is the very element on the right of
		/// x:Key in its nearest enclosing object creation. That object creation is then returned as
		/// the resource declaration.
		/// </summary>
		static bool IsXKeyValue(IElement activeXamlElement, out IObjectCreationExpression resourceDeclaration) {
			resourceDeclaration = null;
			if (activeXamlElement == null)
				return false;
			XamlResourceHelper xamlResourceHelper = new XamlResourceHelper();
			IObjectCreationExpression resource = activeXamlElement.GetParent((LanguageElementType.ObjectCreationExpression))as IObjectCreationExpression;
			IElement xAttributeValue = xamlResourceHelper.GetXKeyRightSide(resource);
			if (activeXamlElement == xAttributeValue) {
				resourceDeclaration = resource;
				return true;
			} else {
				resourceDeclaration = null;
				return false;
			}
		}
		/// <summary>
		/// Requires the enclosing XAML entity to be a StaticResource or DynamicResource. With
		/// exactly one markup argument, the key is that positional argument; otherwise it is looked
		/// up in the ResourceKey named value. In both cases the match compares element references
		/// with the caret element.
		/// </summary>
		static bool IsResourceKeyReference(IElement activeXamlElement) {
			SourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
			if (sourceTreeResolver == null)
				return false;
			XamlEntityResolvigResult xamlEntityResolvingResult = XamlResolvingHelper.ResolveParentXamlEntity(sourceTreeResolver, activeXamlElement);
			if (xamlEntityResolvingResult == null)
				return false;
			if (!xamlEntityResolvingResult.IsStaticResource() && !xamlEntityResolvingResult.IsDynamicResource())
				return false;
			IElement parameterExpression = null;
			IMarkupExtensionExpression markupExpression = xamlEntityResolvingResult.MarkupExpression;
			if (markupExpression != null && markupExpression.Args != null && markupExpression.Args.Count == 1) {
				return markupExpression.Args[0] == activeXamlElement;
			} else {
				parameterExpression = xamlEntityResolvingResult.GetInitializerValue("ResourceKey");
				return parameterExpression == activeXamlElement;
			}
		}
		/// <summary>
		/// Cuts the project file path at its last backslash to get its folder, so X:\P\P.csproj
		/// gives X:\P. A null project or a path without a backslash gives an empty string.
		/// </summary>
		static string GetProjectRoot(IProjectElement project) {
			if (project == null)
				return string.Empty;
			string projectPath = project.FilePath;
			int rootEndIndex = projectPath.LastIndexOf('\\');
            projectPath = rootEndIndex >= 0 ? projectPath.Substring(0, rootEndIndex) : String.Empty;
			return projectPath;
		}

		/// <summary>
		/// The file name is compared case-insensitively with App.xaml in the project folder.
		/// </summary>
		static bool IsAppDefinition(ISourceFile fileNode) {
			string projectRoot = GetProjectRoot(fileNode.Project);
			string appXamlPath = System.IO.Path.Combine(projectRoot, STR_AppXaml);
			return String.Equals(fileNode.Name, appXamlPath, StringComparison.CurrentCultureIgnoreCase);
		}
		static bool IsThemesGeneric(ISourceFile fileNode) {
			string projectRoot = GetProjectRoot(fileNode.Project);
			string generic = System.IO.Path.Combine(projectRoot, STR_ThemesGenericXaml);
			return String.Equals(fileNode.Name, generic, StringComparison.CurrentCultureIgnoreCase);
		}
		static bool CheckGlobalScope(IElement resourceDeclaration) {
			ISourceFile file = resourceDeclaration.FirstFile;
			return IsAppDefinition(file) || IsThemesGeneric(file);
		}
		/// <summary>
		/// Searches the whole project of the caret element. With no refactoring service, or no
		/// result, it returns null.
		/// </summary>
		static Dictionary<IElement, FileSourceRange> GetRangesFromGlobalScope(IElement activeXamlElement, IElement resourceDeclaration) {
			IElementCollection refs = null;
			if (ParserServices.HasRefactoringService)
				refs = ParserServices.RefactoringService.FindAllReferences(activeXamlElement.Project as ProjectElement, resourceDeclaration);
			if (refs == null)
				return null;
			Dictionary<IElement, FileSourceRange> result = new Dictionary<IElement, FileSourceRange>();
			foreach (IElement iElem in refs)
				result.Add(iElem, new FileSourceRange(iElem.FirstFile as SourceFile, iElem.FirstNameRange));
			return result;
		}
		/// <summary>
		/// The same search, limited to the file that holds the caret element.
		/// </summary>
		static Dictionary<IElement, FileSourceRange> GetRangesFromSourceFile(IElement activeXamlElement, IElement resourceDeclaration) {
			IElementCollection refs = null;
			if (ParserServices.HasRefactoringService)
				refs = ParserServices.RefactoringService.FindAllReferences(activeXamlElement.FirstFile, resourceDeclaration);
			if (refs == null)
				return null;
			Dictionary<IElement, FileSourceRange> result = new Dictionary<IElement, FileSourceRange>();
			foreach (IElement iElem in refs)
				result.Add(iElem, new FileSourceRange(iElem.FirstFile as SourceFile, iElem.FirstNameRange));
			return result;
		}

		#region Common Methods
		public static bool IsAvailable(IElement activeElement, SourcePoint caret) {
			IElement activeXamlElement = XamlResolvingHelper.FindXamlElement(activeElement, caret);
			if (activeXamlElement == null)
				return false;
			if (IsXKeyValue(activeXamlElement))
				return true;
			if (IsResourceKeyReference(activeXamlElement))
				return true;
			return false;
		}
		/// <summary>
		/// The resource declaration comes straight from the x:Key case, or, for a resource
		/// reference, from resolving the element's declaration.
		/// </summary>
		public static Dictionary<IElement, FileSourceRange> GetRanges(IElement activeElement, SourcePoint caret) {
			IElement activeXamlElement = XamlResolvingHelper.FindXamlElement(activeElement, caret);
			IObjectCreationExpression resourceDeclaration;
			if (!IsXKeyValue(activeXamlElement, out resourceDeclaration) && !IsResourceKeyReference(activeXamlElement))
				return null;
			if (resourceDeclaration == null)
				resourceDeclaration = activeXamlElement.GetDeclaration(false) as IObjectCreationExpression;
			if (resourceDeclaration == null)
				return null;
			Dictionary<IElement, FileSourceRange> results = GetRangesFromGlobalScope(activeXamlElement, resourceDeclaration);
			IElement keyValue = XamlResourceHelper.GetXKeyValue(resourceDeclaration);
			// The x:Key value is added only when the reference search did not already return it,
			// so Dictionary.Add never meets a repeated key here. When the search gives null,
			// nothing is added and null is returned.
			if (keyValue != null && results != null && !results.ContainsKey(keyValue))
				results.Add(keyValue, new FileSourceRange(keyValue.FirstFile as SourceFile, keyValue.FirstNameRange));
			return results;
		}
		#endregion
	}
}
