/*
 * Provides three CodeRush search providers: references to an MVC action, references to an MVC
 * controller, and declarations or mentions of a Razor section, all usable for navigation and
 * renaming. Each CheckAvailability handler resolves the code element at the caret, including code
 * embedded in markup, and decides whether its provider applies. Each SearchReferences handler
 * collects FileSourceRanges for that element, and the action and controller providers also report
 * the view file or Views folder a rename touches. Action and controller searches add ordinary code
 * references to string literal arguments of routing calls found through SourceModelUtils. The
 * Razor section handlers share _spRazorSectionPaths: CheckAvailability fills it and
 * SearchReferences reads it, so availability must be checked first.
 */
using System;
using DevExpress.CodeRush.Core;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common.Processing;
using System.IO;

namespace ObreRio.Searchers {
	public partial class MvcSearcherPlugIn : StandardPlugIn {
        private const string STR_SystemWebMvcController = "System.Web.Mvc.Controller";
        private const string STR_SystemWebMvcActionResult = "System.Web.Mvc.ActionResult";
        /// <summary>
        /// Suffix stripped from controller class names to get the name used in routing strings and
        /// view folders.
        /// </summary>
        private const string STR_Controller = "Controller";

        /// <summary>
        /// InitializeComponent creates the three SearchProvider instances and attaches the handlers
        /// below, so the providers exist and respond only after construction.
        /// </summary>
        public MvcSearcherPlugIn() {
            InitializeComponent();
        }

		// ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

         
        #endregion

        private bool IsMvcProject(ProjectElement project) {
            if (project == null)
                return false;
            return project.IsMvcProject;
        }
        /// <summary>
        /// Accepts a class element directly; for anything else, such as a reference, it resolves
        /// the declaration and tests that instead, so a usage of a controller type also qualifies.
        /// </summary>
        private bool IsMvcController(IElement type) {
            if (type == null)
                return false;
            IClassElement clazz = type as IClassElement;
            if (clazz == null) {
                IElement declaration = type.GetDeclaration(false);
                clazz = declaration as IClassElement;
                if (clazz == null)
                    return false;
            }
            return SourceModelUtils.IsMvcControllerClass(clazz);

        }
        /// <summary>
        /// Tests both the element and its declaration, so the caret may sit on the action method
        /// itself or on a call to it.
        /// </summary>
        private bool IsMvcAction(IElement element) {
            if (element == null)
                return false;
            IElement declaration = element.GetDeclaration(false);
            return SourceModelUtils.IsMvcActionMethod(element) || SourceModelUtils.IsMvcActionMethod(declaration);
        }
        /// <summary>
        /// Availability needs both an MVC project and either an action element or an element
        /// accepted by IsMvcActionNameArgument.
        /// </summary>
        private bool MvcActionSearchingIsAvailable(IElement element) {
            if (element == null)
                return false;
            if (!IsMvcProject(element.Project as ProjectElement))
                return false;
            return IsMvcAction(element) || IsMvcActionNameArgument(element);
        }
        /// <summary>
        /// Same gate as the action check, but for controller classes or elements accepted by
        /// IsMvcControllerNameArgument.
        /// </summary>
        private bool MvcControllerSearchingIsAvailable(IElement element) {
            if (element == null)
                return false;
            if (!IsMvcProject(element.Project as ProjectElement))
                return false;
            return IsMvcController(element) || IsMvcControllerNameArgument(element);

        }

        /// <summary>
        /// Only a trailing suffix is removed, e.g. "HomeController" becomes "Home", while "Home"
        /// stays "Home"; null or empty input gives an empty string.
        /// </summary>
        private string GetControllerName(string name) {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            if (name.EndsWith(STR_Controller))
                return name.Substring(0, name.Length - STR_Controller.Length);
            return name;
        }
        /// <summary>
        /// Sorts a routing method into the form whose controller is implied by its path: true when
        /// it has at least one parameter and none named "controllerName" (ignoring case). A method
        /// with (actionName, routeValues) is short; (actionName, controllerName) is not; a method
        /// with no parameters returns false and is handled as the full form.
        /// </summary>
        private bool IsShortActionUsing(IMethodElement methodElement) {
            if (methodElement == null)
                return false;
            IParameterElementCollection prms = methodElement.Parameters;
            if (prms == null || prms.Count == 0)
                return false;
            for (int i = 0; i < prms.Count; i++) {
                IParameterElement prm = prms[i];
                if (prm == null || string.IsNullOrEmpty(prm.Name))
                    continue;
                if (string.Compare(prm.Name, "controllerName", true) == 0)
                    return false;
                
            }
            return true;
        }
        /// <summary>
        /// When renaming, the range loses one character at each end so only the text inside the
        /// string literal's quotes is replaced. For "Index" spanning offsets 10 to 17, the renaming
        /// range becomes 11 to 16, covering exactly Index.
        /// </summary>
        private static FileSourceRange GetFileSourceRangeForActionOrControllerReference(IExpression referenceToAdd, bool isRenaming) {
            if (referenceToAdd == null)
                return null;
            SourceRange renamingRange = (SourceRange)referenceToAdd.FirstNameRange;
            if (isRenaming)
                renamingRange = new SourceRange(renamingRange.Start.Line, renamingRange.Start.Offset + 1, renamingRange.End.Line, renamingRange.End.Offset - 1);
            FileSourceRange fsrRenamingFileSourceRange = new FileSourceRange(referenceToAdd, renamingRange);
            return fsrRenamingFileSourceRange;
        }

        /// <summary>
        /// Handles calls whose controller is not passed as an argument: the controller is read from
        /// the call's path via GetControllerNameFromPath and must equal controllerName exactly
        /// (case-sensitive), and only the action argument is then matched and recorded.
        /// </summary>
        private void AddShortActionUsingReferences(FileSourceRangeCollection result, IElementCollection references, string methodElementName, string actionName, string controllerName, bool isRenaming) {
            foreach (IElement expression in references) {
                IWithArguments routingCall = expression as IWithArguments;
                if (routingCall == null)
                    continue;
                IExpressionCollection args = routingCall.Args;
                // The argument position depends on the routing method name; -1 means the method is
                // not recognised and the call is skipped.
                int actionNameParamIndex = SourceModelUtils.GetActionArgumentIndex(methodElementName);
                if (actionNameParamIndex == -1 || args == null || args.Count <= actionNameParamIndex)
                    continue;
                string cntrlNameRef = SourceModelUtils.GetControllerNameFromPath(expression);
                if (string.IsNullOrEmpty(cntrlNameRef) || string.Compare(controllerName, cntrlNameRef) != 0)
                    continue;
                if (!CheckArgument(args[actionNameParamIndex], actionName))
                    continue;
                SearcherHelper.AddRange(result, GetFileSourceRangeForActionOrControllerReference(args[actionNameParamIndex], isRenaming));

            }
        }
        /// <summary>
        /// Handles calls that pass both names: the action string sits at the action index and the
        /// controller string immediately after it, so the call needs at least index + 2 arguments
        /// and both must match before the action argument is recorded.
        /// </summary>
        private void AddActionUsingReferences(FileSourceRangeCollection result, IElementCollection references, string methodElementName, string actionName, string controllerName, bool isRenaming) {
            foreach (IElement expression in references) {
                IWithArguments routingCall = expression as IWithArguments;
                if (routingCall == null)
                    continue;
                IExpressionCollection args = routingCall.Args;
                int actionNameParamIndex = SourceModelUtils.GetActionArgumentIndex(methodElementName);
                if (actionNameParamIndex == -1 || args == null || args.Count <= actionNameParamIndex  + 1)
                    continue;
                if (!CheckArgument(args[actionNameParamIndex], actionName))
                    continue;
                if (!CheckArgument(args[actionNameParamIndex + 1], controllerName))
                    continue;
                SearcherHelper.AddRange(result, GetFileSourceRangeForActionOrControllerReference(args[actionNameParamIndex], isRenaming));
                
            }
        }

        /// <summary>
        /// Preview searches run without a progress display; callers must tolerate a null
        /// visualizer, as the loops below do.
        /// </summary>
        public static IProgressVisualizer GetVisualizer(bool isPreview) {
            if (isPreview)
                return null;
            else
                return CodeRush.Searchers.GetProgressVisualizer();
        }

        /// <summary>
        /// Resolution order matters: the declaration is preferred, then the element itself, and
        /// only then SourceModelUtils.GetMvcControllerAction, which can map other elements to an
        /// action; null means no action was found.
        /// </summary>
        private IMethodElement GetMvcAction(IElement element) {
            if (element == null)
                return null;
            IMethodElement method = null;
            IElement declaration = element.GetDeclaration(false);
            if (IsMvcAction(declaration))
                method = declaration as IMethodElement;
            else
                if (IsMvcAction(element))
                    method = element as IMethodElement;
                else
                    method = SourceModelUtils.GetMvcControllerAction(element);
            return method;
        }
        
        /// <summary>
        /// Builds the action result in three layers: the method declaration, its normal code
        /// references, then string arguments naming it in routing calls. Returns null when no
        /// action resolves, which the handler treats like an empty result.
        /// </summary>
        private FileSourceRangeCollection GetMvcActionRanges(IElement element, bool isRenaming) {
            IMethodElement method = GetMvcAction(element);
            if (method == null)
                return null;
            FileSourceRangeCollection result = new FileSourceRangeCollection();
            SearcherHelper.AddRange(result, method);
            SearcherHelper.AddReferenceRanges(result, method, method.Solution, false);
            IElementCollection actionUsingMethods = SourceModelUtils.GetMvcActionUsingMethods(method);
            if (actionUsingMethods == null || actionUsingMethods.Count == 0)
                return result;
            // Progress numbers are derived from the count of routing methods, e.g. 10 methods give
            // checkPointStep 18 and a third ItemProcessed argument of 10, 8, 6 and so on as items
            // are processed.
            int delta = actionUsingMethods.Count;
            int checkPointStep = (int)(delta * 1.8);
            // Without a parent type the controller name cannot be derived, so only the declaration
            // and code references are returned.
            ITypeElement @class = method.ParentType;
            if (@class == null)
                return result;
            string actionName = method.Name;
            string controllerName = GetControllerName(@class.Name);
            
            IProgressVisualizer visualizer = GetVisualizer(false);
            try {
                int processedElements = 0;
                if (visualizer != null)
                    visualizer.ProcessingStarted(-1);
                // An abort from the progress display returns the ranges gathered so far; the
                // finally block still calls ProcessingFinished.
                foreach (IElement usingMethod in actionUsingMethods) {
                    if (visualizer != null) {
                        if (visualizer.ProcessingAborted)
                            return result;
                        visualizer.ItemProcessed(usingMethod, checkPointStep, delta - (processedElements * 2));
                    }
                    if (usingMethod == null)
                        continue;
                    // References to each routing method are its call sites, and each call's
                    // arguments are inspected for the action name.
                    IElementCollection references = usingMethod.FindAllReferences();
                    if (references == null || references.Count == 0)
                        continue;
                    IMethodElement methodElement = usingMethod as IMethodElement;
                        
                    if (IsShortActionUsing(methodElement))
                        AddShortActionUsingReferences(result, references, usingMethod.Name, actionName, controllerName, isRenaming);
                    else
                        AddActionUsingReferences(result, references, usingMethod.Name, actionName, controllerName, isRenaming);
                    processedElements++;
                }
                return result;
            }
            finally {
                if (visualizer != null)
                    visualizer.ProcessingFinished();
            }
        }

        /// <summary>
        /// Only a string literal whose value equals the expected name exactly matches; variables,
        /// constants or concatenations never match, so such calls are not found or renamed.
        /// </summary>
        private bool CheckArgument(IElement argument, string value) {
            IPrimitiveExpression expression = argument as IPrimitiveExpression;
            if (expression == null)
                return false;
            return expression.PrimitiveType == PrimitiveType.String && (string)expression.Value == value;
        }

        /// <summary>
        /// Collects the type declaration and its references into a temporary list first, because
        /// renaming needs each range cut down before it reaches result.
        /// </summary>
        private void AddControllerRange(ITypeElement controllerType, FileSourceRangeCollection result, bool isRenaming) {
            if (controllerType == null)
                return;
            SourceRange cntrlRename = (SourceRange)controllerType.FirstNameRange;
            FileSourceRangeCollection temp = new FileSourceRangeCollection();
            SearcherHelper.AddRange(temp, controllerType);
            SearcherHelper.AddTypeDeclarationReferences(temp, null, controllerType, controllerType.Solution, false);
            // For renaming, each range keeps only the text before "Controller", so
            // "HomeController" (index 4) renames just "Home". A name without "Controller" adds
            // nothing to result.
            if (isRenaming) {
                int index = controllerType.Name.IndexOf(STR_Controller);
                if (index == -1)
                    return;
                for (int i = 0; i < temp.Count; i++) { 
                    SourceFile file = temp[i].File;
                    SourceRange range = temp[i].Range;
                    // The new range starts and ends on the start line, so it assumes each name
                    // occurrence lies on one line.
                    SourceRange correctRange = new SourceRange(range.Start.Line, range.Start.Offset, range.Start.Line, range.Start.Offset + index);
                    result.Add(new FileSourceRange(file, correctRange));
                }
            }
            else
                result.AddRange(temp);
        }
        /// <summary>
        /// Same resolution order as GetMvcAction: declaration, then the element, then
        /// SourceModelUtils.GetMvcController; null means no controller.
        /// </summary>
        private ITypeElement GetControllerType(IElement element) {
            if (element == null)
                return null;
            ITypeElement controllerType = null;
            IElement declaration = element.GetDeclaration(false);
            if (IsMvcController(declaration))
                controllerType = declaration as ITypeElement;
            else
                if (IsMvcController(element))
                    controllerType = element as ITypeElement;
                else
                    controllerType = SourceModelUtils.GetMvcController(element);
            return controllerType;
        }
        /// <summary>
        /// Combines the controller type and its references with controller string arguments in
        /// routing calls; returns null when no controller resolves.
        /// </summary>
        private FileSourceRangeCollection GetMvcControllerRanges(IElement element, bool isRenaming) {
            ITypeElement controllerType = GetControllerType(element);
            if (controllerType == null)
                return null;

            FileSourceRangeCollection result = new FileSourceRangeCollection();
            AddControllerRange(controllerType, result, isRenaming);
            IElementCollection actionUsingMethods = SourceModelUtils.GetMvcActionUsingMethods(controllerType);
            if (actionUsingMethods == null || actionUsingMethods.Count == 0)
                return result;
            int delta = actionUsingMethods.Count;
            // Same progress arithmetic as the action search, e.g. 5 routing methods give
            // checkPointStep 9.
            int checkPointStep = (int)(delta * 1.8);
           
            string controllerName = GetControllerName(controllerType.Name);
            
            IProgressVisualizer visualizer = GetVisualizer(false);
            try {
                int processedElements = 0;
                if (visualizer != null)
                    visualizer.ProcessingStarted(-1);
                foreach (IElement usingMethod in actionUsingMethods) {
                    if (visualizer != null) {
                        if (visualizer.ProcessingAborted)
                            return result;
                        visualizer.ItemProcessed(usingMethod, checkPointStep, delta - (processedElements * 2));
                    }
                    if (usingMethod == null)
                        continue;
                    IElementCollection references = usingMethod.FindAllReferences();
                    if (references == null || references.Count == 0)
                        continue;
                    foreach (IElement expression in references) {
                        IWithArguments routingCall = expression as IWithArguments;
                        if (routingCall == null)
                            continue;
                        IExpressionCollection args = routingCall.Args;
                        // The controller argument follows the action argument; an unknown routing
                        // method yields -1, which becomes 0 here and is skipped. Every call is
                        // checked at this position, including calls to routing methods without a
                        // controllerName parameter.
                        int controllerParamNameIndex = SourceModelUtils.GetActionArgumentIndex(usingMethod.Name) + 1;
                        if (controllerParamNameIndex == 0 || args == null || args.Count <= controllerParamNameIndex)
                            continue;
                        if (!CheckArgument(args[controllerParamNameIndex], controllerName))
                            continue;
                        SearcherHelper.AddRange(result, GetFileSourceRangeForActionOrControllerReference(args[controllerParamNameIndex], isRenaming));
                        // Here processedElements counts matched arguments rather than routing
                        // methods, so the progress values differ from the action search.
                        processedElements++;
                    }
                }
                return result;
            }
            finally {
                if (visualizer != null)
                    visualizer.ProcessingFinished();
            }
        }

        /// <summary>
        /// The caret element is first mapped through any embedding so checks run on the underlying
        /// code element.
        /// </summary>
        private void spMvcAction_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
            ea.Available = MvcActionSearchingIsAvailable(SourceModelUtils.GetCodeElementFromEmbeddingCaret(ea.Element, ea.Caret));

        }
        private void spMvcAction_SearchReferences(object sender, SearchEventArgs ea) {
            // A rename target switches ranges to the inner text of string literals and the
            // controller name prefix.
            FileSourceRangeCollection result = GetMvcActionRanges(SourceModelUtils.GetCodeElementFromEmbeddingCaret(ea.Element, ea.Caret), ea.SearchTarget == SearchTarget.Rename);
            if (result == null || result.Count == 0)
                return;
            ea.AddRanges(result);
        }

        private void spMvcController_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
            ea.Available = MvcControllerSearchingIsAvailable(SourceModelUtils.GetCodeElementFromEmbeddingCaret(ea.Element, ea.Caret));

        }
        private void spMvcController_SearchReferences(object sender, SearchEventArgs ea) {
            FileSourceRangeCollection result = GetMvcControllerRanges(SourceModelUtils.GetCodeElementFromEmbeddingCaret(ea.Element, ea.Caret), ea.SearchTarget == SearchTarget.Rename);
            if (result == null || result.Count == 0)
                return;
            ea.AddRanges(result);
        }

        /// <summary>
        /// A controller rename also names the Views subfolder for that controller. For
        /// "HomeController" in a project whose file sits in directory D, the folder reported is D
        /// combined with Views\Home (platform separator).
        /// </summary>
        private void spMvcController_CollectAffectedProjectItems(object sender, GetAffectedProjectItemsEventArgs ea) {
            ITypeElement controllerType = GetControllerType(SourceModelUtils.GetCodeElementFromEmbeddingCaret(ea.Element, ea.Caret));
            if (controllerType == null || string.IsNullOrEmpty(controllerType.Name))
                return;
            ProjectElement containerProject = controllerType.Project as ProjectElement;
            if (containerProject == null)
                return;
            int index = controllerType.Name.IndexOf(STR_Controller);
            if (index == -1)
                return;
            // Remove cuts at the first occurrence of "Controller", which matches the intended
            // suffix for ordinary names like "HomeController".
            string viewFolderName = controllerType.Name.Remove(index, STR_Controller.Length);
            viewFolderName = Path.Combine("Views", viewFolderName);
            string viewsFolder = Path.GetDirectoryName(containerProject.FilePath);
            string folderPath = Path.Combine(viewsFolder, viewFolderName);
            ea.AddProjectItemName(folderPath, ProjectItemType.Folder);
        }

        /// <summary>
        /// An action rename also names its view file, taken from SourceModelUtils; no name means no
        /// project item is reported.
        /// </summary>
        private void spMvcAction_CollectAffectedProjectItems(object sender, GetAffectedProjectItemsEventArgs ea) {
            IMethodElement method = GetMvcAction(SourceModelUtils.GetCodeElementFromEmbeddingCaret(ea.Element, ea.Caret));
            if (method == null)
                return;
            string viewFilename = SourceModelUtils.GetMvcActionViewFilename(method);
            if (string.IsNullOrEmpty(viewFilename))
                return;
            ea.AddProjectItemName(viewFilename, ProjectItemType.FilePath);
        }



        /// <summary>
        /// Passing -1 removes the limit: count is only decremented, so it never reaches the 0 that
        /// stops the loop.
        /// </summary>
        private FileSourceRangeCollection GetRazorSectionMentions(string sectionName, ProjectElement activeProject, List<string> files) {
            return GetRazorSectionMentions(sectionName, activeProject, files, -1);
        }

        /// <summary>
        /// Each file contributes at most one range: the section declaration when present, otherwise
        /// the first mention found. A positive count stops the scan after that many ranges, e.g. 2
        /// stops at the second matching file.
        /// </summary>
        private FileSourceRangeCollection GetRazorSectionMentions(string sectionName, ProjectElement activeProject, List<string> files, int count) {
            FileSourceRangeCollection result = new FileSourceRangeCollection();
            for (int i = 0; i < files.Count; i++) {
                if (count == 0)
                    break;
                // Paths not known to the project are skipped rather than loaded.
                SourceFile file = activeProject.FindDiskFile(files[i]);
                if (file == null)
                    continue;
                RazorSection razorSection = SourceModelUtils.GetSectionDeclaration(file, sectionName);
                if (razorSection != null) {
                    result.Add(new FileSourceRange(file, razorSection.NameRange));
                    count--;
                }
                else {
                    IElement outExp = null;
                    SourceModelUtils.FindSectionMention(file, sectionName, ref outExp);
                    if (outExp != null) {
                        // The mention is a string literal; shifting start right and end left by
                        // one keeps only the section name inside the quotes.
                        SourceRange sectionNameRange = (outExp as PrimitiveExpression).Range;
                        sectionNameRange.Start.Offset++;
                        sectionNameRange.End.Offset--;
                        result.Add(new FileSourceRange(file, sectionNameRange));
                        count--;
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Both outputs start empty or null so callers can test them after any early return.
        /// Related pages are found from the file's layout paths, and the section name is read only
        /// when some related page exists.
        /// </summary>
        private void GetSearchingParams(SourcePoint caret, LanguageElement activeElement,  out string sectionName, out List<string> paths) {
            sectionName = string.Empty;
            paths = null;
            if (activeElement == null)
                return;
            SourceFile sourceFile = activeElement.FileNode;
            if (sourceFile == null)
                return;
            ProjectElement activeProject = sourceFile.Project as ProjectElement;
            if (activeProject == null)
                return;
            List<string> layoutPaths =  SourceModelUtils.GetLayoutPaths(sourceFile);
            paths = SourceModelUtils.GetRelatedPages(layoutPaths, activeProject);
            if (paths == null || paths.Count == 0)
                return;
            LanguageElement _;
            sectionName = SourceModelUtils.GetRazorSectionNameFromCaret(caret, sourceFile, out _);
            
        }

        /// <summary>
        /// Exceptions are logged and swallowed, leaving Available unset so the provider is simply
        /// not offered.
        /// </summary>
        private void spRazorSection_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
            try {
                if (ea.Element == null || ea.Element.FileNode == null || ea.Element.Project == null)
                    return;
                if (!SourceModelUtils.IsRazorFile(ea.Element.FileNode))
                    return;            
                string sectionName;
                // Stores the related pages in the shared field for the later SearchReferences call
                // on this provider.
                GetSearchingParams(ea.Caret, ea.Element, out sectionName, out _spRazorSectionPaths);
                if (string.IsNullOrEmpty(sectionName) || _spRazorSectionPaths == null || _spRazorSectionPaths.Count == 0) 
                    return;
                // A limit of 2 ends the scan early, since availability only needs to know that
                // more than one file declares or mentions the section, e.g. a declaration in one
                // page and a use in another.
                FileSourceRangeCollection ranges = GetRazorSectionMentions(sectionName, ea.Element.Project as ProjectElement, _spRazorSectionPaths, 2);
                ea.Available = ranges != null && ranges.Count > 1;
            }
            catch (Exception exc) {
                DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendException(exc);
            }
        }

        /// <summary>
        /// Written by spRazorSection_CheckAvailability and read by spRazorSection_SearchReferences;
        /// it keeps the last checked file's pages until the next check.
        /// </summary>
        private List<string> _spRazorSectionPaths;
        /// <summary>
        /// Recomputes the section name from the caret but reuses the page list from the last
        /// availability check, then collects every matching file with no limit; exceptions are
        /// logged instead of propagated.
        /// </summary>
        private void spRazorSection_SearchReferences(object sender, SearchEventArgs ea) {
            try {
                LanguageElement activeElement;
                string sectionName = SourceModelUtils.GetRazorSectionNameFromCaret(ea.Caret, ea.Element.FileNode, out activeElement);                
                FileSourceRangeCollection ranges = GetRazorSectionMentions(sectionName, ea.Element.Project as ProjectElement, _spRazorSectionPaths);
                ea.AddRanges(ranges);
            }
            catch (Exception ex) {
                DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendException(ex);
            }
        }
    }
}
