/*
 * Implements the CodeRush navigation providers of the plug-in: jump to implementations, MVC action
 * to view and back, view to controller, partial views, editor templates, and Razor sections
 * between views and their layouts. Each CheckAvailability handler works out the navigation target
 * and enables the provider only when one exists, and the matching Apply handler works out the same
 * target again rather than caching it. Template lookup pulls a model type and template name from
 * the call's arguments, builds candidate folders, then searches project items by name and then by
 * model type. Section lookup either walks up the layout chain or scans the project for views that
 * use the active layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;

using CR_Navigation.NavExt;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;
using TextRange = DevExpress.CodeRush.StructuralParser.TextRange;

namespace CR_Navigation {
	public partial class NavigationPlugIn : StandardPlugIn {

		#region Jump to Implementations

		/// <summary>
		/// Overload for callers that need only the member and not the start element it was resolved
		/// from.
		/// </summary>
		private IMemberElement GetMemberFromReference(LanguageElement[] selectedNodes, LanguageElement codeActive) {
			IElement active;
			return GetMemberFromReference(selectedNodes, codeActive, out active);
		}

		/// <summary>
		/// Takes the start element from the selection or active code. For method references, method
		/// calls, call statements and element references it resolves the declaration; any other
		/// element is returned only if it is itself a member. Gives null when there is no start
		/// element or nothing resolves to a member, but the active out value is still set in that
		/// case.
		/// </summary>
		private IMemberElement GetMemberFromReference(LanguageElement[] selectedNodes, LanguageElement codeActive, out IElement active) {
			active = GetStartElement(selectedNodes, codeActive);
			if (active == null) return null;
			if (active is IMethodReferenceExpression ||
				 active is IMethodCallExpression ||
				 active is IMethodCallStatement ||
				 active is IElementReferenceExpression)
				return active.GetDeclaration(false) as IMemberElement;
			else
				return active as IMemberElement;
		}

		/// <summary>
		/// The member may be null here; the helper built from it and the start element decides
		/// availability.
		/// </summary>
		private void npJumpToImplementations_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IElement active;
			IMemberElement me = GetMemberFromReference(ea.SelectedNodes, ea.CodeActive, out active);
			CheckAvailability(new JumpToImplementationsHelper(me, active), ea);
		}

		/// <summary>
		/// Repeats the same resolution as the availability check, so both agree on the target.
		/// </summary>
		private void npJumpToImplementations_Apply(object sender, ApplyContentEventArgs ea) {
			IElement active;
			IMemberElement me = GetMemberFromReference(ea.SelectedNodes, ea.CodeActive, out active);
			DoNavigation(new JumpToImplementationsHelper(me, active));
		}

		#endregion

		#region MVC

		/// <summary>
		/// Available is cleared first so every early return leaves the provider disabled.
		/// </summary>
		private void npGotoMvcView_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea) {
			ea.Available = false;
			IElement active = ea.Element;
			if (active == null) return;
			if (string.IsNullOrEmpty(SourceModelUtils.GetMvcActionViewFilename(active))) return;
			ea.Available = true;
		}

		/// <summary>
		/// The view name is derived again instead of trusting the availability check; the marker is
		/// dropped just before the switch so the user can return to the action.
		/// </summary>
		private void npGotoMvcView_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea) {
			string viewFile = SourceModelUtils.GetMvcActionViewFilename(ea.Element);
			if (string.IsNullOrEmpty(viewFile)) return;
			DropMarker();
			CodeRush.File.Activate(viewFile);
		}

		private void npGotoAction_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea) {
			ea.Available = false;
			LanguageElement mvcView = ea.Element;
			if (mvcView == null) return;
			// Maps the caret inside embedded view code to its code element, then looks up the
			// controller action with the same arguments Apply uses.
			IElement viewElement = SourceModelUtils.GetCodeElementFromEmbeddingCaret(mvcView, ea.Caret);
			IMethodElement mvcAction = SourceModelUtils.GetMvcControllerAction(viewElement, true);
			if (mvcAction == null) return;
			ea.Available = true;
		}

		private void npGotoAction_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea) {
			LanguageElement mvcView = ea.Element;
			if (mvcView == null) return;

			IElement viewElement = SourceModelUtils.GetCodeElementFromEmbeddingCaret(mvcView, ea.Caret);
			IMethodElement mvcAction = SourceModelUtils.GetMvcControllerAction(viewElement, true);
			if (mvcAction == null) return;
			// Without a source file for the action nothing happens, not even a marker drop.
			SourceFile sourceFile = mvcAction.FirstFile as SourceFile;
			if (sourceFile == null) return;
			DropMarker();
			// The name range is read before activation; the caret lands on the start of the
			// action's name.
			TextRange actionPos = mvcAction.FirstNameRange;
			CodeRush.File.Activate(sourceFile.Name);
			CodeRush.Caret.MoveTo(actionPos.Start);
		}

		private void npGotoController_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea) {
			ea.Available = false;
			// Uses the same caret mapping and lookup as Apply, so availability matches what Apply
			// will find.
			IElement controllerElement = SourceModelUtils.GetCodeElementFromEmbeddingCaret(ea.Element, ea.Caret);
			IElement mvcController = SourceModelUtils.GetMvcController(controllerElement, true);
			if (mvcController == null) return;
			ea.Available = true;
		}

		private void npGotoController_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea) {
			LanguageElement activeElement = ea.Element;
			if (activeElement == null) return;

			IElement controllerElement = SourceModelUtils.GetCodeElementFromEmbeddingCaret(activeElement, ea.Caret);
			IElement controller = SourceModelUtils.GetMvcController(controllerElement, true);

			SourceFile sourceFile = controller.FirstFile as SourceFile;
			if (sourceFile == null) return;
			DropMarker();
			// The caret lands on the start of the controller class name.
			TextRange classPos = controller.FirstNameRange;
			CodeRush.File.Activate(sourceFile.Name);
			CodeRush.Caret.MoveTo(classPos.Start);
		}

		//###############
		// partial view
		//###############

		private string GetPartialViewFilename(LanguageElement activeElement, SourcePoint caret) {
			// Each failure returns an empty string, which both handlers read as no target; an
			// active project, text view and source file are all required.
			if (CodeRush.Project.Active == null)
				return string.Empty;
			TextView activeTextView = CodeRush.TextViews.Active;
			if (activeTextView == null)
				return string.Empty;
			SourceFile activeFile = activeTextView.FileNode as SourceFile;
			if (activeFile == null)
				return string.Empty;

			// The active file's model is the default model name; ExtractTemplateInfo may replace
			// it with the type of an argument.
			string model = SourceModelUtils.GetModel(activeFile);
			// Only the nearest method call enclosing the caret is considered, and it must be a
			// Partial or RenderPartial call.
			LanguageElement renderPartialCall = SourceModelUtils.GetParentMethodCall(activeElement, caret);
			if (!IsPartialCall(renderPartialCall))
				return string.Empty;

			string templateType;
			string templateName;
			ExtractTemplateInfo(renderPartialCall, model, out templateType, out templateName);
			// With neither a model nor a name there is nothing to search for.
			if (string.IsNullOrEmpty(templateType) && string.IsNullOrEmpty(templateName))
				return string.Empty;

			string viewExtension;
			// An empty template type makes the candidates the view's own folder and the shared
			// folder; the extension comes from the document path.
			List<string> paths = GetPathsForTemplates(activeFile.FilePath, string.Empty, out viewExtension);
			if (paths == null)
				return string.Empty;
			// Non-Razor views look for .ascx partials, while Razor views keep their own file
			// extension.
			viewExtension = SourceModelUtils.IsRazorFile(activeFile) ? viewExtension : ".ascx";
			return SearchTemplateFile(paths, templateType, templateName, viewExtension);
		}


		/// <summary>
		/// Partial is matched only as a call expression and RenderPartial only as a call statement,
		/// with exact, case-sensitive names.
		/// </summary>
		public static bool IsPartialCall(LanguageElement renderPartialCall) {
			MethodCallExpression partialCall = renderPartialCall as MethodCallExpression;

			if (partialCall != null && partialCall.Name == "Partial")
				return true;

			MethodCall aspRenderPartialCall = renderPartialCall as MethodCall;
			if (aspRenderPartialCall != null && aspRenderPartialCall.Name == "RenderPartial")
				return true;

			return false;
		}

		private void npGotoPartialView_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			// Returns without touching Available when there is no element or caret.
			if (ea.Element == null || ea.Caret == SourcePoint.Empty) return;
			ea.Available = !String.IsNullOrEmpty(GetPartialViewFilename(ea.Element, ea.Caret));
		}

		private void npGotoPartialView_Apply(object sender, ApplyContentEventArgs ea) {
			string fileName = GetPartialViewFilename(ea.Element, ea.Caret);
			// The marker is dropped even when no file was found.
			DropMarker();
			if (!String.IsNullOrEmpty(fileName))
				CodeRush.File.Activate(fileName);
		}

		/// <summary>
		/// Folds Path.Combine from an empty start, so CombinePaths("Views", "Home") gives
		/// "Views\Home" on Windows; a rooted segment later in the list discards those before it.
		/// </summary>
		private string CombinePaths(params string[] paths) {
			string result = string.Empty;
			for (int i = 0; i < paths.Length; i++) {
				result = Path.Combine(result, paths[i]);
			}
			return result;
		}

		/// <summary>
		/// Returns null when the path is empty or when PrepareMvcDocumentPath yields no extension,
		/// views folder or common folder. Order matters because searches take the first hit: views
		/// folder plus templateType comes first, unless the document is in the shared folder or its
		/// matching folder equals templateType, then the common folder with STR_Shared and
		/// templateType. With an empty templateType a non-shared view always gets both entries.
		/// </summary>
		private List<string> GetPathsForTemplates(string documentPath, string templateType, out string docExtension) {
			docExtension = string.Empty;
			string viewsFolder = string.Empty;
			string commonFolder = string.Empty;
			string matchingFolder = string.Empty;
			bool sharedFolder = false;
			if (string.IsNullOrEmpty(documentPath))
				return null;

			SourceModelUtils.PrepareMvcDocumentPath(documentPath, out docExtension, out viewsFolder, out commonFolder, out matchingFolder, out sharedFolder);

			if (string.IsNullOrEmpty(docExtension) || string.IsNullOrEmpty(viewsFolder) || string.IsNullOrEmpty(commonFolder))
				return null;

			List<string> paths = new List<string>();

			if (!sharedFolder) {
				if (string.IsNullOrEmpty(matchingFolder) || matchingFolder != templateType)
					paths.Add(CombinePaths(viewsFolder, templateType));
			}
			paths.Add(CombinePaths(commonFolder, STR_Shared, templateType));
			return paths;
		}

		/// <summary>
		/// Resolves the expression's type and renders it as source text in the current language;
		/// this text is later compared with each file's ModelTypeName.
		/// </summary>
		private string GetModelName(Expression modelReference) {
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			TypeReferenceExpression modelRef = SourceModelUtils.CreateTypeReferenceExpression(modelReference.Resolve(resolver), true);
			return CodeRush.Language.GenerateExpressionCode(modelRef);
		}

		// template parameters resolver

		private void ExtractTemplateInfo(LanguageElement editorCall, string model, out string modelName, out string templateName) {
			// Defaults: the model passed in and no template name, which is what every early return
			// leaves.
			modelName = model;
			templateName = string.Empty;
			if (editorCall == null)
				return;
			// The call is found again by its name position in the active ASP file's code tree, so
			// a file of another kind yields only the defaults.
			IAspSourceFile aspSourceFile = CodeRush.Source.ActiveFileNode as IAspSourceFile;
			if (aspSourceFile == null || aspSourceFile.Code == null)
				return;
			LanguageElement editorCallExpression = aspSourceFile.Code.GetChildAt(editorCall.NameRange.Start);
			if (editorCallExpression == null)
				return;

			// When the element at that position is an invocation expression rather than an
			// argument holder, its parent supplies the arguments.
			IHasArguments hasArgElement = editorCallExpression as IHasArguments;
			if (hasArgElement == null) {
				if (editorCallExpression.ElementType == LanguageElementType.InvocationExpression) {
					hasArgElement = editorCallExpression.Parent as IHasArguments;
				}
			}
			if (hasArgElement == null)
				return;
			// Only calls with one or two arguments are read; any other count keeps the defaults.
			if (hasArgElement.Arguments.Count != 1 && hasArgElement.Arguments.Count != 2)
				return;

			ExpressionCollection arguments = hasArgElement.Arguments;
			// An object creation gives the model from the created type, a string literal gives the
			// template name, and a lambda whose first node is an element reference gives the model
			// from that reference's type. A later argument of the same kind overwrites an earlier
			// one; for example, a lambda plus the literal "Addr" yields the lambda target's type
			// and the name "Addr".
			for (int i = 0; i < arguments.Count; i++) {
				Expression argument = arguments[i];
				switch (argument.ElementType) {
					case LanguageElementType.ObjectCreationExpression:
						modelName = GetModelName(argument);
						break;

					case LanguageElementType.PrimitiveExpression:
						PrimitiveExpression priExp = argument as PrimitiveExpression;
						if (priExp.PrimitiveType == PrimitiveType.String)
							templateName = priExp.PrimitiveValue as string;
						break;

					case LanguageElementType.LambdaExpression:
						LambdaExpression lambdaExp = argument as LambdaExpression;
						if (lambdaExp.Nodes.Count == 0)
							break;
						ElementReferenceExpression elemRefExp = lambdaExp.Nodes[0] as ElementReferenceExpression;
						if (elemRefExp == null)
							break;
						modelName = GetModelName(elemRefExp);
						break;
				}

			}



		}

		/// <summary>
		/// Folders are the outer loop and extensions the inner one, so an earlier folder wins over
		/// a later one for any extension; the first path that exists as a project item is returned.
		/// </summary>
		private string SearchTemplateByName(EnvDTE.Project project, List<string> paths, string templateName, List<string> extList) {
			if (string.IsNullOrEmpty(templateName))
				return string.Empty;
			for (int i = 0; i < paths.Count; i++) {
				string filename = string.Empty;
				for (int j = 0; j < extList.Count; j++) {
					filename = CombinePaths(new string[] { paths[i], templateName + extList[j] });
					if (CodeRush.Solution.FindProjectItemByPath(project, filename) != null)
						return filename;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Each candidate folder is looked up as a project item with a trailing separator, and its
		/// children are walked with the 1-based COM index. The first child whose file in CodeRush's
		/// active project has a ModelTypeName equal to modelName is returned; an empty model name
		/// skips the search.
		/// </summary>
		private string SearchTemplateByModel(EnvDTE.Project project, List<string> paths, string modelName) {
			if (!string.IsNullOrEmpty(modelName)) {
				for (int i = 0; i < paths.Count; i++) {
					string templatesFolder = paths[i];
					ProjectItem folderItem = CodeRush.Solution.FindProjectItemByPath(project, PathUtils.AddDirSeparatorIfNeed(templatesFolder));
					if (folderItem == null)
						continue;
					for (int j = 1; j <= folderItem.ProjectItems.Count; j++) {
						ProjectItem item = folderItem.ProjectItems.Item(j);
						if (item != null) {
							string path = item.get_FileNames(0);
							SourceFile itemFile = CodeRush.Source.ActiveProject.FindDiskFile(path);
							if (itemFile != null && itemFile.ModelTypeName == modelName)
								return path;
						}
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// A name match is tried before a model match; an empty extension falls back to every ASP
		/// page extension.
		/// </summary>
		private string SearchTemplateFile(List<string> paths, string modelName, string templateName, string docExtension) {
			// Assumes an active CodeRush project, which both callers check before getting here.
			EnvDTE.Project activePrj = CodeRush.Solution.FindEnvDTEProject(CodeRush.Project.Active.Name);
			if (activePrj == null)
				return string.Empty;
			List<string> ext = null;
			if (string.IsNullOrEmpty(docExtension))
				ext = SourceModelUtils.AspPageExtensions;
			else
				ext = new List<string>() { docExtension };
			string res = SearchTemplateByName(activePrj, paths, templateName, ext);
			if (!string.IsNullOrEmpty(res))
				return res;
			return SearchTemplateByModel(activePrj, paths, modelName);
		}

		//###############
		// editor template
		//###############

		private string GetEditorTemplateFileName(LanguageElement element, SourcePoint point) {
			// Follows the same steps as the partial view lookup, but requires an editor-for-model
			// call and searches under the STR_EditorTemplates subfolder.
			if (CodeRush.Project.Active == null || element == null)
				return string.Empty;
			TextView activeTextView = CodeRush.TextViews.Active;
			if (activeTextView == null)
				return string.Empty;
			SourceFile activeFile = activeTextView.FileNode as SourceFile;
			if (activeFile == null)
				return string.Empty;

			string model = SourceModelUtils.GetModel(activeFile);
			LanguageElement editorForModelCall = SourceModelUtils.GetParentMethodCall(element, point);
			if (!SourceModelUtils.IsEditorForModel(editorForModelCall))
				return string.Empty;

			string templateType;
			string templateName;
			ExtractTemplateInfo(editorForModelCall, model, out templateType, out templateName);
			if (string.IsNullOrEmpty(templateType) && string.IsNullOrEmpty(templateName))
				return string.Empty;

			string viewExtension;
			List<string> paths = GetPathsForTemplates(activeFile.FilePath, STR_EditorTemplates, out viewExtension);
			if (paths == null)
				return string.Empty;
			viewExtension = SourceModelUtils.IsRazorFile(activeFile) ? viewExtension : ".ascx";
			return SearchTemplateFile(paths, templateType, templateName, viewExtension);
		}

		private void npGotoEditorTemplate_Apply(object sender, ApplyContentEventArgs ea) {
			string fileName = GetEditorTemplateFileName(ea.Element, ea.Caret);
			DropMarker();
			if (!String.IsNullOrEmpty(fileName))
				CodeRush.File.Activate(fileName);
		}

		private void npGotoEditorTemplate_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea) {
			if (CodeRush.Documents.Active == null) return;
			// Enabled only when an editor template file is actually found.
			ea.Available = !String.IsNullOrEmpty(GetEditorTemplateFileName(ea.Element, ea.Caret));
		}

		//###############
		// go to layout section
		//###############

		private void FindCorrespondingRenderSection(SourcePoint caret, LanguageElement activeElement, out String layoutPagePath, out SourcePoint renderSectionPos) {
			layoutPagePath = string.Empty;
			renderSectionPos = SourcePoint.Empty;
			if (activeElement == null)
				return;
			LanguageElement elementFromCaret = null;
			// The caret must sit on a named section definition; anywhere else gives no target.
			String sectionName = SourceModelUtils.GetRazorSectionNameFromCaret(caret, activeElement.FileNode, out elementFromCaret);
			if (String.IsNullOrEmpty(sectionName) || elementFromCaret.ElementType != LanguageElementType.RazorDefineSection)
				return;
			FindCorrespondingRenderSection(sectionName, activeElement, out layoutPagePath, out renderSectionPos);
		}

		private void FindCorrespondingRenderSection(string sectionName, LanguageElement activeElement, out SourceFile layoutPage, out IElement sectionMention) {
			layoutPage = null;
			sectionMention = null;
			SourceFile file = activeElement.FileNode;
			HashSet<string> visitedFiles = new HashSet<string>();
			// Walk up the layout chain from the active file until some layout mentions the
			// section. The walk stops in four cases: a file names itself as its layout, or the
			// chain returns to a file already visited, either of which would otherwise loop
			// forever; a mention is found; or there is no further layout,
			// which ends the loop with layoutPage null.
			while (file != null) {
				if (!visitedFiles.Add(file.Name))
					break;
				// When this layout has no mention of the section it becomes the next file to
				// examine. A break on self-layout or on a revisited file can leave layoutPage set
				// while sectionMention is null, so callers must test both.
				layoutPage = SourceModelUtils.GetLayoutPageFileNode(file);
				if (layoutPage != null) {
					if (layoutPage.Name == file.Name)
						break;
					sectionMention = null;
					SourceModelUtils.FindSectionMention(layoutPage, sectionName, ref sectionMention);
					if (sectionMention != null)
						break;
				}
				file = layoutPage;
			}
		}

		private void FindCorrespondingRenderSection(string sectionName, LanguageElement activeElement, out String layoutPagePath, out SourcePoint renderSectionPos) {
			layoutPagePath = string.Empty;
			renderSectionPos = SourcePoint.Empty;
			SourceFile layoutPage = null;
			IElement sectionMention = null;
			FindCorrespondingRenderSection(sectionName, activeElement, out layoutPage, out sectionMention);
			if (layoutPage == null || sectionMention == null)
				return;
			layoutPagePath = layoutPage.Name;
			// The mention is treated as a language element, and the target is the start of its
			// name.
			renderSectionPos = (sectionMention as LanguageElement).NameRange.Start;
			return;
		}

		private void npGotoRenderSection_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea) {
			if (CodeRush.Project.Active == null)
				return;
			if (CodeRush.Documents.Active == null)
				return;

			SourcePoint renderSectionPos = SourcePoint.Empty;
			String layoutPagePath = string.Empty;
			FindCorrespondingRenderSection(ea.Caret, ea.Element, out layoutPagePath, out renderSectionPos);
			// Enabled only when both a layout path and a position were found.
			ea.Available = (!String.IsNullOrEmpty(layoutPagePath) && !renderSectionPos.Equals(SourcePoint.Empty));
			return;
		}

		private void npGotoRenderSection_Apply(object sender, ApplyContentEventArgs ea) {
			SourcePoint renderSectionPos = SourcePoint.Empty;
			String layoutPagePath = string.Empty;
			FindCorrespondingRenderSection(ea.Caret, ea.Element, out layoutPagePath, out renderSectionPos);
			if (!String.IsNullOrEmpty(layoutPagePath)) {
				DropMarker();
				// The caret moves only if the activated document resolves to a source file; the
				// marker has already been dropped.
				SourceFile file = (CodeRush.File.Activate(layoutPagePath) as DevExpress.CodeRush.Core.TextDocument)?.FileNode as SourceFile;
				if (file != null)
					CodeRush.Caret.MoveTo(renderSectionPos);
			}
		}

		#region Go to Razor section
		/// <summary>
		/// Works in the opposite direction to the layout walk: from a layout down to its views.
		/// Every project file that is a view or layout and names the active file as its layout
		/// (compared by name) is checked, and the first one declaring the section wins, so project
		/// file order decides between several.
		/// </summary>
		private void FindDocumentWithSectionDeclaration(SourceFile activeFileNode, string sectionName, out string documentPath, out RazorSection sectionDeclaration) {
			documentPath = null;
			sectionDeclaration = null;

			ProjectElement project = activeFileNode.Project as ProjectElement;
			if (project == null)
				return;
			for (int i = 0; i < project.AllFiles.Count; i++) {
				SourceFile file = project.AllFiles[i] as SourceFile;
				if (file != null && SourceModelUtils.IsViewOrLayout(file)) {
					SourceFile fileLayout = SourceModelUtils.GetLayoutPageFileNode(file);
					if (fileLayout == null || fileLayout.Name != activeFileNode.Name)
						continue;
					RazorSection sectionFound = SourceModelUtils.GetSectionDeclaration(file, sectionName);
					if (sectionFound != null) {
						sectionDeclaration = sectionFound;
						documentPath = file.Name;
						return;
					}
				}
			}
		}

		private void npGotoRazorSection_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea) {
			if (CodeRush.Project.Active == null)
				return;
			if (CodeRush.TextViews.Active == null)
				return;
			if (ea.Element == null || ea.Element.FileNode == null)
				return;
			LanguageElement elementFound = null;
			string sectionName = SourceModelUtils.GetRazorSectionNameFromCaret(ea.Caret, ea.Element.FileNode, out elementFound);
			// A caret on a section definition belongs to the go-to-render-section provider; this
			// one handles other section name positions.
			if (string.IsNullOrEmpty(sectionName) || elementFound.ElementType == LanguageElementType.RazorDefineSection)
				return;

			string docPath = string.Empty;
			RazorSection sectionDeclaration = null;
			FindDocumentWithSectionDeclaration(ea.Element.FileNode, sectionName, out docPath, out sectionDeclaration);
			if (string.IsNullOrEmpty(docPath))
				return;
			ea.Available = sectionDeclaration != null;
		}

		private void npGotoRazorSection_Apply(object sender, ApplyContentEventArgs ea) {
			LanguageElement elementFound = null;
			// Unlike the availability check, this does not test for an active project, text view
			// or file node before the lookup.
			string sectionName = SourceModelUtils.GetRazorSectionNameFromCaret(ea.Caret, ea.Element.FileNode, out elementFound);
			if (string.IsNullOrEmpty(sectionName) || elementFound.ElementType == LanguageElementType.RazorDefineSection)
				return;

			string docPath = string.Empty;
			RazorSection sectionDeclaration = null;
			FindDocumentWithSectionDeclaration(ea.Element.FileNode, sectionName, out docPath, out sectionDeclaration);
			if (string.IsNullOrEmpty(docPath))
				return;
			DropMarker();
			// The caret moves to the start of the declaration's range only if activation yields a
			// source file.
			SourceFile sourceFile = (CodeRush.File.Activate(docPath) as DevExpress.CodeRush.Core.TextDocument)?.FileNode as SourceFile;
			if (sourceFile != null)
				CodeRush.Caret.MoveTo(sectionDeclaration.Range.Start);
		}
		#endregion Go to Razor section


		#endregion

	}
}
