/*
 * Extracts the inline JavaScript of an HTML script block into a .js file in the same project and
 * replaces the block with a src reference. The availability check accepts only a client-side
 * JScript block with real code, not just comments, in a project other than the misc project. It
 * then lists "Create new file..." plus each project .js file that exists on disk as submenu
 * choices. Apply stores the script, its range and the document in fields that the helpers read. It
 * then either writes a new numbered file, adds it to the project and links it, or appends the code
 * to the chosen file and links or removes the block, all inside one multi-file compound action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using System.IO;

namespace Refactor_ExtractScript {
    public partial class ExractScriptPlugIn : StandardPlugIn {
        /// <summary>
        /// _Document, _Script and _ScriptRange are set at the start of ApplyRefactoring and read by
        /// LinkScriptFile, RemoveScript, GenerateScriptCode and the project helpers, so those
        /// helpers work only during an apply.
        /// </summary>
        private TextDocument _Document;
        /// <summary>
        /// Used both as the first submenu caption and in the test in ApplyRefactoring; changing one
        /// without the other would send the create choice to MoveCodeToExistingFile.
        /// </summary>
        private const string STR_CreateNewFile = "Create new file...";
        HtmlScriptDefinition _Script;
        /// <summary>
        /// Captured before any edit, so the marker in LinkScriptFile is dropped at the block's
        /// original start.
        /// </summary>
        SourceRange _ScriptRange;

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Returns true when every element in the list, and recursively every child of those
        /// elements, is a comment; a null or empty list also counts as comment-only.
        /// </summary>
        private bool IsNodesOnlyComents(NodeList node) {
            if(node == null)
                return true;
            foreach(LanguageElement element in node) {
                if(!(element is Comment))
                    return false;
                if(element.NodeCount != 0 && !IsNodesOnlyComents(element.Nodes))
                    return false;
            }
            return true;
        }
        private bool ShouldExtractScript(HtmlScriptDefinition script) {
            if(script == null)
                return false;
            // A runat attribute marks server-side script and an existing src already points to an
            // external file, so neither kind of block is offered.
            if(script.Attributes["runat"] != null || script.Attributes["src"] != null)
                return false;
            if(script.Language != DotNetLanguageType.JScript)
                return false;
            if(string.IsNullOrEmpty(script.ScriptText) || script.NodeCount == 0)
                return false;
            if(IsNodesOnlyComents(script.Nodes))
                return false;
            return true;

        }
        /// <summary>
        /// The caret may rest on the script tag itself or on one of its attributes; both resolve to
        /// the script block, and anything else gives null.
        /// </summary>
        private HtmlScriptDefinition GetScript(LanguageElement element) {
            if(element == null)
                return null;
            if(element is HtmlScriptDefinition)
                return element as HtmlScriptDefinition;
            if(element is HtmlAttribute && element.Parent is HtmlScriptDefinition)
                return element.Parent as HtmlScriptDefinition;
            return null;
        }
        private bool IsAvailable(LanguageElement element) {
            if(element == null)
                return false;
            SourceFile file = element.FileNode;
            if(file == null)
                return false;
            ProjectElement project = file.Project as ProjectElement;
            // Files outside a real project are excluded, since the new file is placed in the
            // owning project's folder and added to that project.
            if(project == null || project.IsMiscProject)
                return false;
            HtmlScriptDefinition script = GetScript(element);
            return ShouldExtractScript(script);
        }
        private void PreparePreview(PrepareContentPreviewEventArgs ea) {
            LanguageElement element = ea.Element;
            if(element == null)
                return;
            HtmlScriptDefinition script = GetScript(element);
            if(script == null)
                return;
            // The preview strikes out the whole script block, which is the range that
            // LinkScriptFile replaces or RemoveScript deletes.
            ea.AddStrikethrough(script.Range);
        }

        private bool IsJavaScriptFile(LanguageElement currentItem) {
            if(currentItem == null || string.IsNullOrEmpty(currentItem.Name))
                return false;
            // Matches ".js" as the extension only, ignoring case.
            return currentItem.Name.EndsWith(".js", StringComparison.InvariantCultureIgnoreCase);
        }
        private string GetRelativeName(string name, string projectName) {
            if(string.IsNullOrEmpty(name) || string.IsNullOrEmpty(projectName))
                return name;
            string projectFolder = Path.GetDirectoryName(projectName);
            // Strips the project folder plus one separator, e.g. name C:\Web\scripts\a.js with
            // project C:\Web\Site.csproj gives folder C:\Web (6 chars), removes 7 and yields
            // scripts\a.js; the name must lie under that folder.
            return name.Remove(0, projectFolder.Length + 1);
        }
        private StringCollection GetProjectScriptFiles(ProjectElement project) {
            if(project == null)
                return null;
            ProjectElement currentProject = project;
            StringCollection collection = new StringCollection();
            NodeList nodes = currentProject.AllFiles;
            if(nodes == null)
                return collection;
            for(int i = 0, nodesCount = nodes.Count; i < nodesCount; i++) {
                LanguageElement element = nodes[i] as LanguageElement;
                if(element != null && IsJavaScriptFile(element)) {
                    // Project entries whose file is missing on disk are left out of the submenu.
                    if(!File.Exists(element.Name))
                        continue;
                    string relativeName = GetRelativeName(element.Name, currentProject.FilePath);
                    collection.Add(relativeName);
                }
            }
            return collection;
        }
        private void FillSubMenu(CheckContentAvailabilityEventArgs ea, LanguageElement activeElement) {
            // The create entry comes first and is added even when no .js files are found.
            ea.AddSubMenuItem(STR_CreateNewFile);
            StringCollection names = GetProjectScriptFiles(activeElement.Project as ProjectElement);
            if(names == null || names.Count == 0)
                return;
            for(int i = 0; i < names.Count; i++)
                ea.AddSubMenuItem(names[i]);
        }
        /// <summary>
        /// Tries JavaScriptFile.js, then JavaScriptFile1.js, JavaScriptFile2.js and so on in the
        /// project folder until a name is free; the search stops once the counter passes 1000.
        /// </summary>
        private string GenerateFileName(string projectPath) {
            const string strFileExtension = ".js";
            const string strFileName = "JavaScriptFile";
            string fileName = Path.Combine(projectPath, strFileName + strFileExtension);
            int i = 0;
            while(File.Exists(fileName)) {
                i++;
                fileName = Path.Combine(projectPath, strFileName + i.ToString() + strFileExtension);
                if(i > 1000)
                    break;
            }
            return fileName;
        }
        /// <summary>
        /// Any file already at the path is deleted first, so the file holds exactly the generated
        /// code.
        /// </summary>
        private void CreateFile(string name, string code) {
            if(File.Exists(name))
                File.Delete(name);
            using(StreamWriter sw = new StreamWriter(name))
                sw.Write(code);
        }
        private void AddFileToProject(string name, string projectName) {
            CodeRush.Solution.AddFileToProject(projectName, name);
        }
        private void MoveCodeToFile(string name, string code) {
            ITextBuffer buffer = CodeRush.TextBuffers.Open(name);
            if(buffer == null)
                return;
            // Code is appended at the end of the buffer after a line break, leaving the file's
            // existing content in place.
            SourcePoint point = buffer.Range.End;
            buffer.SetText(point, point, "\r\n" + code);
        }
        private void LinkScriptFile(string fileName, string projectPath) {
            // Strips the project folder and separator, e.g. C:\Web\JavaScriptFile.js with
            // projectPath C:\Web becomes JavaScriptFile.js, which becomes the src value.
            string shortName = fileName.Remove(0, projectPath.Length + 1);
            // The clone gets a src attribute and loses its inline text and child nodes, so the
            // HTML generated from it is a script tag with no body that references the file.
            HtmlScriptDefinition newScript = _Script.Clone() as HtmlScriptDefinition;
            newScript.AddAttribute("src", shortName);
            newScript.ScriptText = string.Empty;
            newScript.Nodes.Clear();
            string code = CodeRush.Language.GenerateElement(newScript, "HTML");
            // The generated tag replaces the old block's range and is then formatted; a system
            // marker is dropped at the block's original start.
            SourceRange range = _Document.SetText(_ScriptRange, code);
            _Document.Format(range);
            CodeRush.Markers.Drop(_Document, _ScriptRange.Start, MarkerStyle.System, 0, false, true);
        }
        private string GetProjectName() {
            ProjectElement project = _Script.Project as ProjectElement;
            if(project == null)
                return string.Empty;
            return project.Name;
        }
        private string GetProjectPath() {
            ProjectElement project = _Script.Project as ProjectElement;
            if(project == null)
                return string.Empty;
            return Path.GetDirectoryName(project.FilePath);
        }
        private void MoveCodeToNewFile(string projectPath) {
            string fileName = string.Empty;
            // Groups all edits under the refactoring's display name; the action is closed in
            // finally even when a step throws.
            ICompoundAction ca = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpExtractScript.DisplayName, true);
            try {
                string projectName = GetProjectName();
                fileName = GenerateFileName(projectPath);
                string code = GenerateScriptCode();
                // The file is written to disk before it is added to the project, and each step
                // pushes its own undo unit right after it runs.
                CreateFile(fileName, code);
                CreatedFileUndoUnit fileUndoUnit = null;
                fileUndoUnit = new CreatedFileUndoUnit(fileName, code);
                CodeRush.UndoStack.Add(fileUndoUnit);
                AddFileToProject(fileName, projectName);
                CodeRush.UndoStack.Add(new AddedProjectFileUndoUnit(projectName, fileName));
                // Linking runs last, once the file exists and belongs to the project.
                LinkScriptFile(fileName, projectPath);
            } finally {
                if(ca != null)
                    ca.Close();
            }
            // Activation happens after the compound action is closed, and ActivateFile only logs
            // failures, so an exception there does not escape the refactoring.
            ActivateFile(fileName);
        }
        private void ActivateFile(string fileName) {
            try {
                CodeRush.File.Activate(fileName);
            } catch(Exception e) {
                Log.SendException("Exception was thrown while trying to activate file", e);
            }
        }
        /// <summary>
        /// Uses ordinal, case-sensitive string.Equals against the full path, so a path that differs
        /// only in case counts as not used.
        /// </summary>
        private bool ScriptFileAlreadyUsed(StringCollection includedScriptFiles, string fullName) {
            if(includedScriptFiles == null || string.IsNullOrEmpty(fullName))
                return false;
            for(int i = 0; i < includedScriptFiles.Count; i++) {
                if(string.Equals(includedScriptFiles[i], fullName))
                    return true;
            }
            return false;
        }
        private void RemoveScript() {
            _Document.DeleteText(_ScriptRange);
        }
        /// <summary>
        /// Concatenates the JavaScript generated from each child node of the script, skipping
        /// children that are not LanguageElement; an unset script or one without nodes yields an
        /// empty string.
        /// </summary>
        private string GenerateScriptCode() {
            if(_Script == null || _Script.NodeCount == 0)
                return string.Empty;
            string code = string.Empty;
            for(int i = 0; i < _Script.NodeCount; i++) {
                LanguageElement element = _Script.Nodes[i] as LanguageElement;
                if(element == null)
                    continue;
                string currCode = CodeRush.Language.GenerateElement(element, "JavaScript");
                code += currCode;
            }
            return code;
        }
        private void MoveCodeToExistingFile(string projectPath, string shortName) {
            ICompoundAction ca = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpExtractScript.DisplayName, true);
            try {
                string fileName = Path.Combine(projectPath, shortName);
                string code = GenerateScriptCode();
                MoveCodeToFile(fileName, code);

                SourceFile file = _Script.FileNode;
                // If the page already includes this file, the block is only deleted so no second
                // reference is added; otherwise the block is replaced by a src link.
                if(ScriptFileAlreadyUsed(file.IncludedScriptFiles, fileName))
                    RemoveScript();
                else
                    LinkScriptFile(fileName, projectPath);
                CodeRush.File.Activate(fileName);
            } finally {
                ca.Close();
            }
        }
        private void ApplyRefactoring(ApplyContentEventArgs ea) {
            // The fields are filled before any helper runs, because the helpers read them instead
            // of taking parameters.
            _Script = GetScript(ea.Element);
            _ScriptRange = _Script.Range;
            _Document = ea.TextDocument;
            string selectedFile = string.Empty;
            if(ea.SelectedSubMenuItem != null)
                selectedFile = ea.SelectedSubMenuItem.Caption;
            string projectPath = GetProjectPath();
            // No selection or the create caption leads to a new file; any other caption is a
            // relative path from FillSubMenu, later combined with projectPath.
            if(string.IsNullOrEmpty(selectedFile) || selectedFile == STR_CreateNewFile)
                MoveCodeToNewFile(projectPath);
            else
                MoveCodeToExistingFile(projectPath, selectedFile);
        }
        private void rpExtractScript_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            // Clears the script left from an earlier apply; availability is computed from
            // ea.Element alone.
            _Script = null;
            LanguageElement element = ea.Element;
            ea.Available = IsAvailable(element);
            if(!ea.Available)
                return;
            FillSubMenu(ea, element);
        }
        private void rpExtractScript_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            this.PreparePreview(ea);
        }
        private void rpExtractScript_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Reports support for every language; the real filtering is done in CheckAvailability.
            ea.Handled = true;
        }
        private void rpExtractScript_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyRefactoring(ea);
        }
    }

}
