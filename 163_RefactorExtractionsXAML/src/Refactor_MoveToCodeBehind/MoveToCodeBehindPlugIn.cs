/*
 * Moves the code of a server-side script block in an ASP.NET web form into the form's code-behind
 * class, as a CodeRush refactoring. CheckAvailability finds the script block around the caret,
 * checks it, and stores the web form file, the script and the preview ranges in fields. The Apply
 * handler then either creates a new code-behind file that holds the script code, inserts the code
 * at the start of an empty code-behind class, or starts a target picker whose TargetSelected
 * handler finishes the move at the chosen spot. Every step reads and writes the same private
 * fields, so CheckAvailability must run before Apply, and each finished or failed run ends with
 * CleanUpFields and Deactivate.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;


using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.Refactor.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;



namespace Refactor_MoveToCodeBehind
{
    /// <summary>
    /// The fields below hold the state of one refactoring run. CleanUpFields resets all of them
    /// except _Options, _AspLngID and _ScriptLngID, which keep their last values until the next
    /// Apply overwrites them.
    /// </summary>
    public class MoveToCodeBehindPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Created in InitializeComponent, where its availability, apply, preview and cancel events
        /// are wired to the handlers further down.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpMoveToCodeBehind;
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.PlugInCore.TargetPicker tpMoveToCodeBehind;
        private DevExpress.CodeRush.Core.ShortcutsHint keyHntMoveToCodeBehind;
        /// <summary>
        /// The range that RestoreSelection puts back as the selection when the target picker is
        /// cancelled: either the user's selection or the whole script tag.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourceRange _SelectedRange;
        /// <summary>
        /// The range shown struck through in the preview. It is the selection only when the
        /// selection lies inside the script's code, and the whole tag otherwise.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourceRange _StrikethroughRange;
        /// <summary>
        /// The script block found by CheckAvailability. Most helpers read it without a null check,
        /// so they rely on CheckAvailability having set it first.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.HtmlScriptDefinition _Script;
        /// <summary>
        /// Set by ShowTargetPicker or by Apply through EnsureCodeBehind. The TextChanged and
        /// DocumentClosing handlers only act while both this and _InlineDoc are set.
        /// </summary>
        private DevExpress.CodeRush.Core.TextDocument _CodeBehindDoc;
        private DevExpress.CodeRush.StructuralParser.SourceFile _CodeBehindFile;
        /// <summary>
        /// The text taken from the web form in the Apply handler. TargetSelected checks whether it
        /// begins with a line break.
        /// </summary>
        private string _CodeToMove;
        /// <summary>
        /// The web form's parsed file. CheckAvailability sets it, and EnsureCodeBehind may replace
        /// it with a freshly fetched node after it rewrites the directive.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourceFile _FileNode;
        private MoveToCodeBehindOptions _Options;
        private DevExpress.CodeRush.Core.TextDocument _InlineDoc;
        private DevExpress.CodeRush.Core.TextViewSelection _InlineSelection;
        private string _AspLngID;
        private string _ScriptLngID;

        #region Options
        /// <summary>
        /// Loads the options on the first read. The OptionsChanged handler reloads them when their
        /// page changes.
        /// </summary>
        private MoveToCodeBehindOptions Options
        {
            get
            {
                if (_Options == null)
                {
                    LoadOptions();
                }
                return _Options;
            }
        }
        #endregion


        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText sets properties on the
        /// components it creates.
        /// </summary>
        public MoveToCodeBehindPlugIn()
        {
            // Required for Windows.Forms ClassDesigner support
            InitializeComponent();

            LoadUserInterfaceText();
        }
        /// <summary>
        /// Replaces the designer's placeholder texts with the shared UI strings. The four action
        /// names passed to ChangeBehaviorDescription are the same as the ActionName values of the
        /// four hint rows added in InitializeComponent.
        /// </summary>
        private void LoadUserInterfaceText()
        {
            // Set Help Descriptions ( visible from CR Options->Keyboard Tab or Help->Keyboard Reference)
            rpMoveToCodeBehind.Description = DevExpress.Refactor.Core.UI.MoveToCodeBehind.Description;
            rpMoveToCodeBehind.DisplayName = DevExpress.Refactor.Core.UI.MoveToCodeBehind.Name;

            // Set ShortcutHint Captions
            keyHntMoveToCodeBehind.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
            keyHntMoveToCodeBehind.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
            keyHntMoveToCodeBehind.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.MoveToCodeBehind.DeclareAtTarget);
            keyHntMoveToCodeBehind.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelChanges);
            keyHntMoveToCodeBehind.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
            keyHntMoveToCodeBehind.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
            keyHntMoveToCodeBehind.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
            keyHntMoveToCodeBehind.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
            keyHntMoveToCodeBehind.Title = DevExpress.Refactor.Core.UI.MoveToCodeBehind.TargetingTitle;
        }

        #region InitializePlugIn & FinalizePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion


        #region InitializeComponent
        /// <summary>
        /// Designer code that builds the provider, the target picker and its shortcuts hint, and
        /// hooks every event handler of this class. AutoActivate is off because the Apply handler
        /// calls Activate itself once the fields are filled. AutoUndo is off because the apply
        /// paths group their edits in a multi-file compound action and push their own undo units.
        /// The Description and hint texts set here are replaced afterwards by
        /// LoadUserInterfaceText.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoveToCodeBehindPlugIn));
            DevExpress.CodeRush.Core.InsertionPoint insertionpoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutshintrow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutshintrow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutshintrow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutshintrow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            this.rpMoveToCodeBehind = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.tpMoveToCodeBehind = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
            this.keyHntMoveToCodeBehind = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveToCodeBehind)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpMoveToCodeBehind)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpMoveToCodeBehind
            // 
            this.rpMoveToCodeBehind.ActionHintText = "Move To Code-behind";
            this.rpMoveToCodeBehind.AutoActivate = false;
            this.rpMoveToCodeBehind.AutoUndo = false;
            this.rpMoveToCodeBehind.Description = "$Moves code located in <script> tags to the code-behind file.";
            this.rpMoveToCodeBehind.NeedsSelection = false;
            this.rpMoveToCodeBehind.ProviderName = "Move to Code-behind";
            this.rpMoveToCodeBehind.Register = true;
            this.rpMoveToCodeBehind.SupportsAsyncMode = false;
            this.rpMoveToCodeBehind.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMoveToCodeBehind_LanguageSupported);
            this.rpMoveToCodeBehind.Apply += new ApplyRefactoringEventHandler(this.rpMoveToCodeBehind_Apply);
            this.rpMoveToCodeBehind.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpMoveToCodeBehind_Cancelled);
            this.rpMoveToCodeBehind.CheckAvailability += new CheckAvailabilityEventHandler(this.rpMoveToCodeBehind_CheckAvailability);
            this.rpMoveToCodeBehind.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpMoveToCodeBehind_PreparePreview);
            // 
            // tpMoveToCodeBehind
            // 
            this.tpMoveToCodeBehind.BigHint = null;
            this.tpMoveToCodeBehind.Code = null;
            insertionpoint1.ArrowFillColor = System.Drawing.Color.Red;
            insertionpoint1.ArrowFillOpacity = 30;
            insertionpoint1.ArrowLineColor = System.Drawing.Color.Red;
            insertionpoint1.LineColor = System.Drawing.Color.Red;
            insertionpoint1.LineOpacity = 200;
            this.tpMoveToCodeBehind.InsertionPoint = insertionpoint1;
            this.tpMoveToCodeBehind.IsModalMode = true;
            this.tpMoveToCodeBehind.ShortcutsHint = this.keyHntMoveToCodeBehind;
            this.tpMoveToCodeBehind.ShowHint = true;
            this.tpMoveToCodeBehind.Canceled += new System.EventHandler(this.tpMoveToCodeBehind_Canceled);
            this.tpMoveToCodeBehind.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpMoveToCodeBehind_TargetSelected);
            // 
            // keyHntMoveToCodeBehind
            // 
            this.keyHntMoveToCodeBehind.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Slow;
            this.keyHntMoveToCodeBehind.Behavior = "Behavior";
            this.keyHntMoveToCodeBehind.FeatureDetail = null;
            this.keyHntMoveToCodeBehind.Key = "Key";
            shortcutshintrow1.ActionName = "Refactor Target Move Up";
            shortcutshintrow1.Behavior = "$Move the target picker <b>up</b>.";
            shortcutshintrow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.CRIcon;
            shortcutshintrow1.RowName = "";
            shortcutshintrow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutshintrow2.ActionName = "Refactor Target Move Down";
            shortcutshintrow2.Behavior = "$Move the target picker <b>down</b>.";
            shortcutshintrow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.CRIcon;
            shortcutshintrow2.RowName = "";
            shortcutshintrow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutshintrow3.ActionName = "Refactor Accept";
            shortcutshintrow3.Behavior = "$<b>Declare the new property</b> at the target location.";
            shortcutshintrow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Input;
            shortcutshintrow3.RowName = "";
            shortcutshintrow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutshintrow4.ActionName = "Refactor Cancel";
            shortcutshintrow4.Behavior = "$<b>Cancel</b> this refactoring.";
            shortcutshintrow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Cancel;
            shortcutshintrow4.RowName = "";
            shortcutshintrow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Dimmed;
            this.keyHntMoveToCodeBehind.Shortcuts.Add(shortcutshintrow1);
            this.keyHntMoveToCodeBehind.Shortcuts.Add(shortcutshintrow2);
            this.keyHntMoveToCodeBehind.Shortcuts.Add(shortcutshintrow3);
            this.keyHntMoveToCodeBehind.Shortcuts.Add(shortcutshintrow4);
            this.keyHntMoveToCodeBehind.Title = "$Move To Code-behind - Targeting";
            this.keyHntMoveToCodeBehind.UserGuidePage = null;
            // 
            // MoveToCodeBehindPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.MoveToCodeBehindPlugIn_OptionsChanged);
            this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.MoveToCodeBehindPlugIn_DocumentClosing);
            this.TextChanged += new DevExpress.CodeRush.Core.TextChangedEventHandler(this.MoveToCodeBehindPlugIn_TextChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveToCodeBehind)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpMoveToCodeBehind)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion


        /// <summary>
        /// Fills _SelectedRange and _StrikethroughRange from the current selection and _Script, for
        /// use in the preview and when the picker is cancelled.
        /// </summary>
        private void DetermineRanges(TextViewSelection selection)
        {
            // With no selection the whole script tag is both restored and struck through.
            if (selection == null || selection.Exists == false)
            {
                _SelectedRange = _Script.Range;
                _StrikethroughRange = _Script.Range.Clone();
            }
            else
            {
                _SelectedRange = selection.Range;

                // A selection inside the code part strikes through only itself. A selection that
                // also covers tag markup strikes through the whole tag, because the whole block is
                // what gets moved.
                if (_Script.CodeRange.Contains(selection.Range))
                {
                    _StrikethroughRange = selection.Range.Clone();
                }
                else
                {
                    _StrikethroughRange = _Script.Range.Clone();
                }
            }
        }

        /// <summary>
        /// Returns the element itself when it is a script definition, otherwise asks for a parent
        /// of that element type. The result is null when the caret is not in a script block.
        /// </summary>
        public HtmlScriptDefinition GetActiveScriptDefinition(LanguageElement active)
        {
            if (active == null)
                return null;

            if (active is HtmlScriptDefinition)
                return (active as HtmlScriptDefinition);
            else
                return active.GetParent(LanguageElementType.HtmlScriptDefinition) as HtmlScriptDefinition;
        }
        /// <summary>
        /// Scans the script tag's detail nodes for runat="server", comparing name and value without
        /// regard to case, and returns true on the first match. Each detail node is treated as an
        /// HTML attribute.
        /// </summary>
        private bool HasRunAtAttribute()
        {
            for (int i = 0; i < _Script.DetailNodes.Count; i++)
            {
                HtmlAttribute Attribute = _Script.DetailNodes[i] as HtmlAttribute;

                if (string.Compare(Attribute.Name, "runat", true) == 0 && (string.Compare(Attribute.Value, "server", true) == 0))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Returns true when the selection straddles the edge between the script's tag markup and
        /// its code, with one end inside the code and the other outside. A selection wholly inside
        /// the code range, a selection that covers the whole tag, and no selection at all return
        /// false. Example: code range (5,10)-(8,3), so the inner range is (5,11)-(8,2). A selection
        /// from (4,1) to (6,5) starts outside and ends inside, so the result is true and the
        /// refactoring is not offered.
        /// </summary>
        private bool IsServerTagAndCodeSelected(TextViewSelection selection)
        {
            if (selection == null || selection.Exists == false)
                return false;

            // if whole server tag is selected then it is acceptable (VS says: server tags is treated as pair of delimiters)
            if (_Script.CodeRange.Contains(selection.Range))
                return false;

            // Compares logical ranges so that the direction of the selection does not matter.
            SourcePoint selectionStart = selection.Range.LogicalRange.Start;
            SourcePoint selectionEnd = selection.Range.LogicalRange.End;

            SourceRange codeRange = _Script.CodeRange.LogicalRange;

            SourcePoint codeStart = codeRange.Start;
            SourcePoint codeEnd = codeRange.End;

            // Shrinks the code range by one column at each end, so a selection end that sits
            // exactly on the code's edge counts as outside.
            SourcePoint pointInCodeStart = new SourcePoint(codeStart.Line, codeStart.Offset + 1);
            SourcePoint pointInCodeEnd = new SourcePoint(codeEnd.Line, codeEnd.Offset - 1);

            SourceRange insideCode = new SourceRange(pointInCodeStart, pointInCodeEnd);

            bool startOurside = !insideCode.Contains(selectionStart);
            bool endOutside = !insideCode.Contains(selectionEnd);
            bool startInside = insideCode.Contains(selectionStart);
            bool endInside = insideCode.Contains(selectionEnd);

            // Only these two mixed cases are rejected. Both ends outside means the selection
            // covers the tag as a whole.
            bool startTagDetailSelected = startOurside && endInside;
            bool endTagDetailSelected = startInside && endOutside;

            if (startTagDetailSelected == true || endTagDetailSelected == true)
                return true;


            return false;
        }

        /// <summary>
        /// Collects the names of the namespace references that are direct children of the
        /// document's file node. References nested inside a namespace block are not counted.
        /// </summary>
        private System.Collections.ArrayList GetCodeBehindImports(TextDocument doc)
        {
            System.Collections.ArrayList codeBehindImports = new System.Collections.ArrayList();

            for (int i = 0; i < doc.FileNode.NodeCount; i++)
            {
                NamespaceReference childNamespace = doc.FileNode.Nodes[i] as NamespaceReference;
                if (childNamespace != null)
                {
                    codeBehindImports.Add(childNamespace.Name);
                }
            }

            return codeBehindImports;
        }
        /// <summary>
        /// Returns the web form imports that are not yet in the code-behind, comparing without
        /// regard to case and keeping their order. Example: web form {System.Data, System.Xml} and
        /// code-behind {system.data} give {System.Xml}.
        /// </summary>
        private System.Collections.ArrayList GetNewImports(System.Collections.ArrayList webformImports, System.Collections.ArrayList codeBehindImports)
        {
            System.Collections.ArrayList newImports = new System.Collections.ArrayList();

            foreach (string ns in webformImports)
            {
                bool found = false;
                foreach (string strCbNs in codeBehindImports)
                {
                    if (string.Compare(ns, strCbNs, true) == 0)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                    newImports.Add(ns);
            }

            return newImports;
        }
        private System.Collections.ArrayList DetermineNewImports(SourceFile fileNode, TextDocument doc)
        {
            if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                return null;

            System.Collections.ArrayList webformImports = AspHelper.GetImportDirectives(fileNode);
            System.Collections.ArrayList codeBehindImports = GetCodeBehindImports(doc);

            return GetNewImports(webformImports, codeBehindImports);
        }

        #region Add Code To File

        /// <summary>
        /// Adds a fixed set of namespace references to a new file: seven common ones, then three
        /// more for VS 2005 or later or two more for older versions. A newline snippet follows to
        /// separate them from the code after them.
        /// </summary>
        private void AddUsings(SourceFile file, bool vs2005orLatest)
        {
            file.AddNode(new NamespaceReference("System"));
            file.AddNode(new NamespaceReference("System.Collections"));
            file.AddNode(new NamespaceReference("System.Data"));
            file.AddNode(new NamespaceReference("System.Web"));
            file.AddNode(new NamespaceReference("System.Web.UI"));
            file.AddNode(new NamespaceReference("System.Web.UI.WebControls"));
            file.AddNode(new NamespaceReference("System.Web.UI.HtmlControls"));
            if (vs2005orLatest)
            {
                file.AddNode(new NamespaceReference("System.Configuration"));
                file.AddNode(new NamespaceReference("System.Web.Security"));
                file.AddNode(new NamespaceReference("System.Web.UI.WebControls.WebParts"));
            }
            else
            {
                file.AddNode(new NamespaceReference("System.ComponentModel"));
                file.AddNode(new NamespaceReference("System.Web.SessionState"));
            }

            file.AddNode(new SnippetCodeElement(Environment.NewLine));
        }
        /// <summary>
        /// Returns null for an empty name, and the caller then adds the class straight to the file.
        /// </summary>
        private Namespace AddNameSpace(SourceFile file, string namespaceName)
        {
            if (namespaceName == null || namespaceName.Length == 0)
                return null;

            Namespace setextendedProperty = new Namespace(namespaceName);
            file.AddNode(setextendedProperty);

            return setextendedProperty;
        }
        /// <summary>
        /// Builds a public class that derives from UserControl for a control and from Page
        /// otherwise. The script text is pasted into its body as one raw snippet. Returns null for
        /// an empty class name.
        /// </summary>
        private Class GetClass(string className, string script, bool userControl)
        {
            if (className == null || className.Length == 0)
                return null;

            Class newClass;
            newClass = new Class(className);
            if (userControl)
            {
                newClass.PrimaryAncestorType = new TypeReferenceExpression("System.Web.UI.UserControl");
            }
            else
            {
                newClass.PrimaryAncestorType = new TypeReferenceExpression("System.Web.UI.Page");
            }
            newClass.Visibility = MemberVisibility.Public;

            if (script != null && script.Length > 0)
            {
                newClass.AddNode(new SnippetCodeElement(script));
            }

            return newClass;
        }

        /// <summary>
        /// Builds an in-memory source tree of usings, an optional namespace and the class, then
        /// generates its text in codeLanguage. Example: namespace "Shop", class "Default", VS 2005:
        /// the usings, then namespace Shop holding a public partial class Default deriving from
        /// System.Web.UI.Page, with the script text followed by an empty protected void Page_Load.
        /// An empty class name gives an empty string.
        /// </summary>
        public string GetNewFileCode(string namespaceName, string className, string script, string codeLanguage, bool vsLatest2005, bool isUserControl)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(className))
                return String.Empty;

            SourceFile file = new SourceFile();

            AddUsings(file, vsLatest2005);

            Namespace nameSpace = AddNameSpace(file, namespaceName);

            Class newClass = GetClass(className, script, isUserControl);

            // Without a namespace the class sits directly in the file.
            if (nameSpace != null)
                nameSpace.AddNode(newClass);
            else
                file.AddNode(newClass);

            // The VS 2005 model pairs the page with a partial class through the CodeFile
            // attribute, so the generated class is partial and gets a Page_Load stub.
            if (vsLatest2005)
            {
                newClass.IsPartial = true;
                Method newMethod = new Method("Page_Load");

                newMethod.Visibility = MemberVisibility.Protected;
                newMethod.MethodType = MethodTypeEnum.Void;
                newClass.AddNode(newMethod);
            }

            string code = CodeRush.Language.GenerateElement(file, codeLanguage);

            return code;
        }

        #endregion

        /// <summary>
        /// Takes the whole ScriptText when there is no selection or when the selection equals the
        /// whole tag or exactly the code range. Any other selection gives just the selected text.
        /// RemoveScriptCode uses the same test, so the text removed matches the text taken.
        /// </summary>
        private string GetScriptCode(TextDocument doc, TextViewSelection selection)
        {
            if (doc == null)
                return String.Empty;

            string code = String.Empty;
            if (selection == null || selection.Exists == false || selection.Range == this._Script.Range.LogicalRange || selection.Range == _Script.CodeRange)
            {
                code = _Script.ScriptText;
            }
            else
            {
                code = selection.Text;
            }

            return code;
        }
        /// <summary>
        /// The directive attribute that names the code-behind file is CodeBehind before VS 2005 and
        /// CodeFile from VS 2005 on.
        /// </summary>
        private string GetCodeBehindFileAttributeName()
        {
            string attrName = "CodeBehind";
            if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
            {
                attrName = "CodeFile"; // change in VS 2005
            }

            return attrName;
        }
        private SourceFile GetCodeBehindFile(SourceFile fileNode, string languageID)
        {
            if (fileNode == null || CodeRush.StrUtil.IsNullOrEmpty(languageID))
                return null;

            ProjectElement activeProject = fileNode.Project as ProjectElement;
            if (activeProject == null)
            {
                Log.SendErrorWithStackTrace("Active Project is null.");
                return null;
            }

            string webFormPath = Path.GetDirectoryName(fileNode.FilePath);
            string cbFilePath = this.GetCodeBehindFilePath(fileNode);

            // find link to code-behind file in VS 2005 / VS 2008:
            AspDirective directive = fileNode.FindChildByElementType(LanguageElementType.AspPageDirective) as AspDirective;
            if (directive == null)
                directive = fileNode.FindChildByElementType(LanguageElementType.AspControlDirective) as AspDirective;

            string attrName = this.GetCodeBehindFileAttributeName();
            HtmlAttribute codeBehindAttrib = null;

            if (directive != null)
                codeBehindAttrib = directive.Attributes[attrName];

            if (codeBehindAttrib == null)
            {
                // file doesn't have CodeBehind attribute, but there is always possibility to find code-behind by name:
                return activeProject.FindDiskFile(cbFilePath);
            }
            else
            {
                // file has CodeBehind attribute, take file from its value:
                cbFilePath = codeBehindAttrib.Value;

                if (Path.IsPathRooted(cbFilePath) == false)
                    cbFilePath = activeProject.GetFullPath(fileNode, cbFilePath);

                if (File.Exists(cbFilePath) == false)
                    return null;

                return activeProject.FindDiskFile(cbFilePath);
            }
        }
        /// <summary>
        /// Derives the conventional code-behind file name from the web form's path and its page
        /// language, through AspHelper.
        /// </summary>
        private string GetCodeBehindFilePath(SourceFile fileNode)
        {
            if (fileNode == null)
                return String.Empty;

            string filePath = fileNode.FilePath;
            string langID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);

            return AspHelper.GetCodeBehindFileName(filePath, langID, ".aspx");
        }
        /// <summary>
        /// Looks the path up in the active project, not in the web form's project, and returns
        /// false for an empty path or when there is no active project.
        /// </summary>
        private bool CodeBehindExists(string filePath)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(filePath))
                return false;

            ProjectElement activeProject = CodeRush.Source.ActiveProject;
            if (activeProject == null)
                return false;

            SourceFile sourceFile = activeProject.FindDiskFile(filePath);

            return sourceFile != null;
        }
        /// <summary>
        /// Makes sure the web form's directive points at a code-behind file and that the file
        /// exists, creating it with generated code when it is missing. The class name comes from
        /// the web form's file name and the namespace from the project's default namespace. With a
        /// non-empty script the code goes into the new file and the method returns null. With an
        /// empty script it activates the code-behind, refreshes _FileNode and returns the
        /// code-behind document.
        /// </summary>
        private TextDocument EnsureCodeBehind(SourceFile fileNode, string aspLngID, string scriptLngID, string script)
        {
            if (fileNode == null)
                return null;

            string currentDocFileName = fileNode.Name;

            AspDirective directive = GetAspDirective(fileNode);
            string className = AspHelper.GetClassName(Path.GetFileNameWithoutExtension(fileNode.FilePath));
            string attrName = "CodeBehind";

            string cbCode = String.Empty;
            string namespaceName = string.Empty;
            ProjectElement webFormProject = fileNode.Project as ProjectElement;
            if (webFormProject == null)
            {
                Log.SendErrorWithStackTrace("Active Project is null.");
                return null;
            }

            namespaceName = webFormProject.DefaultNamespace;

            // These two version tests together cover every version, so cbCode is always generated,
            // but with or without the partial class and Page_Load.
            if (CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.VS2003))
            {
                cbCode = this.GetNewFileCode(namespaceName, className, script, scriptLngID, false, (directive is ControlDirective));
            }
            else if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
            {
                attrName = "CodeFile"; // change in VS 2005
                cbCode = this.GetNewFileCode(namespaceName, className, script, scriptLngID, true, (directive is ControlDirective));
            }

            string webFormPath = Path.GetDirectoryName(fileNode.FilePath);
            string cbFilePath = GetCodeBehindFilePath(fileNode);
            HtmlAttribute codeBehindAttrib = null;
            if (directive != null)
            {
                codeBehindAttrib = directive.Attributes[attrName];
            }


            // With no link attribute, Inherits is set to the namespace-qualified class name.
            // Example: namespace "Shop" and class name "Default" give "Shop.Default". The link
            // attribute is then added with the bare file name, and the directive's text is
            // rewritten.
            if (codeBehindAttrib == null)
            {
                string className2 = className;
                if (namespaceName != null && namespaceName.Length > 0)
                {
                    className2 = namespaceName + "." + className;
                }

                // Set the Inherits attribute. It wouldn't have been there before if there
                // wasn't corresponding code-behind. VS automatically includes Inherits attrib
                // because it simultaneously creates code-behind for form with code.
                HtmlAttribute inheritsAttr = directive.Attributes["Inherits"];

                if (inheritsAttr == null)
                    directive.AddAttribute("Inherits", className2);
                else
                    inheritsAttr.Value = className2;

                if (codeBehindAttrib == null)
                {
                    string cbFileName = Path.GetFileName(cbFilePath);
                    directive.AddAttribute(attrName, cbFileName);
                    this.RegenerateElement(directive);

                    // A file already on disk at the conventional path is kept as it is and gets no
                    // code.
                    if (File.Exists(cbFilePath) == false)
                    {
                        this.CreateCodeBehind(fileNode, className, cbCode);
                    }
                }


                // @Page directive will be floated to top of file automatically by the language's generator


            }
            else
            {
                // attribute is there, so check if it's valid:
                cbFilePath = codeBehindAttrib.Value;
                // A relative attribute value is resolved against the project before it is checked
                // on disk.
                if (Path.IsPathRooted(cbFilePath) == false)
                {
                    cbFilePath = webFormProject.GetFullPath(fileNode, cbFilePath);
                }
                // check if code-behind exists
                if (File.Exists(cbFilePath) == false)
                {
                    cbFilePath = GetCodeBehindFilePath(fileNode);
                    codeBehindAttrib.Value = Path.GetFileName(cbFilePath);
                    this.CreateCodeBehind(fileNode, className, cbCode);
                }
                // The directive is written back to the buffer after the attribute value may have
                // changed above, so the new value reaches the text.
                this.RegenerateElement(directive);
            }

            // A non-empty script was written into the new file's class, so there is nothing to
            // return for an insert.
            if (script != null && script.Length > 0)
                return null;

            CodeRush.File.Activate(cbFilePath);
            
            // The web form document is fetched again by name after the directive was rewritten,
            // and _FileNode takes its current file node.
            TextDocument doc = CodeRush.Documents.GetTextDocument(currentDocFileName);
            if (doc == null)
                Log.SendWarningWithStackTrace("Can't get a TextDocument for a WebForm file.");
            else
                _FileNode = doc.FileNode as SourceFile;
            
            return CodeRush.Documents.GetTextDocument(cbFilePath);
        }
        /// <summary>
        /// Writes initialCode to a new file on disk, pushes undo units for the file creation and
        /// for adding it to the project, then opens the file's buffer and formats all of it. The
        /// file is written before it is added to the project. The undo units land inside the
        /// caller's compound action.
        /// </summary>
        private void CreateCodeBehind(SourceFile fileNode, string className, string initialCode)
        {
            if (fileNode == null)
                return;

            CreatedFileUndoUnit undo = null;

            string cbFilePath = GetCodeBehindFilePath(fileNode);
            ProjectElement webFormProject = fileNode.Project as ProjectElement;

            // Resolves a relative derived path against the web form's project.
            if (Path.IsPathRooted(cbFilePath) == false)
            {
                cbFilePath = webFormProject.GetFullPath(cbFilePath);
            }

            // Create the file on disk:
            string projectName = fileNode.Project.Name;
            // File.CreateText overwrites an existing file, so callers only reach this when the
            // file is missing on disk.
            using (StreamWriter codeBehindWriter = File.CreateText(cbFilePath))
            {
                codeBehindWriter.WriteLine(initialCode);
                undo = new CreatedFileUndoUnit(cbFilePath, initialCode);
                CodeRush.UndoStack.Add(undo);
            }

            CodeRush.Solution.AddFileToProject(projectName, cbFilePath);
            AddedProjectFileUndoUnit projUndo = new AddedProjectFileUndoUnit(projectName, cbFilePath);
            CodeRush.UndoStack.Add(projUndo);



            // The buffer is opened so the freshly written text can be formatted in place.
            ITextBuffer buffer = CodeRush.TextBuffers.Open(cbFilePath); // CR.Open: purpose => it reformats file ("properly" tabb)
            buffer.Format(buffer.Range);

        }


        #region Load Options
        /// <summary>
        /// Reads the options page's stored settings into _Options.
        /// </summary>
        private void LoadOptions()
        {
            _Options = OptMoveToCodeBehind.LoadOptions();
        }
        #endregion


        #region Clean-up
        /// <summary>
        /// Resets the per-run state. Both apply paths call it in a finally block, so a run that
        /// fails leaves no stale script, documents or ranges for the next one.
        /// </summary>
        private void CleanUpFields()
        {
            _SelectedRange = SourceRange.Empty;
            _StrikethroughRange = SourceRange.Empty;
            _Script = null;
            _CodeBehindDoc = null;
            _CodeBehindFile = null;
            _CodeToMove = null;
            _FileNode = null;
            _InlineDoc = null;
            _InlineSelection = null;
        }
        #endregion


        #region Performing Extract
        private void RemoveScriptCode(TextDocument doc, TextViewSelection selection)
        {
            if (doc == null)
                return;

            if (selection == null || selection.Exists == false || selection.Range == this._Script.Range.LogicalRange || selection.Range == _Script.CodeRange)
            {
                int tempOffset = _Script.Range.Start.Line;
                doc.DeleteText(_Script.Range);
                if (CodeRush.StrUtil.IsNullOrEmpty(doc.GetLine(tempOffset).Trim()))
                    doc.DeleteLine(tempOffset);
            }
            else
            {
                doc.DeleteText(selection.Range);
            }
        }
        /// <summary>
        /// Uses the web form document and selection captured in the Apply handler, because the
        /// target picker's event gives neither.
        /// </summary>
        private void MoveToCodeBehind(SourcePoint insertPoint)
        {
            MoveScriptToCodeBehind(_InlineDoc, _InlineSelection, insertPoint);
        }
        /// <summary>
        /// Reads the code before removing it, because removal changes the text the selection and
        /// _Script point at. Then it inserts the code at insertPoint, formats the code-behind, and
        /// marks the web form's parse as out of date.
        /// </summary>
        private void MoveScriptToCodeBehind(TextDocument document, TextViewSelection selection, SourcePoint insertPoint)
        {
            string code = GetScriptCode(document, selection);
            RemoveScriptCode(document, selection);

            _CodeBehindDoc.InsertText(insertPoint, code);
            _CodeBehindDoc.Format();

            _FileNode.Invalidate();
        }
        /// <summary>
        /// Returns the last namespace reference that is a direct child of the document's file node,
        /// or null when there is none.
        /// </summary>
        private NamespaceReference GetLastNamespaceReference(TextDocument doc)
        {
            NamespaceReference aspNamespaceReference = null;
            for (int i = 0; i < doc.FileNode.NodeCount; i++)
            {
                NamespaceReference childNamespace = doc.FileNode.Nodes[i] as NamespaceReference;
                if (childNamespace != null)
                {
                    aspNamespaceReference = childNamespace;
                }
            }

            return aspNamespaceReference;
        }
        /// <summary>
        /// Declares each missing namespace one at a time through
        /// CodeRush.Source.DeclareNamespaceReference, which takes no document argument.
        /// EnsureCodeBehind has activated the code-behind just before this is called from Apply.
        /// </summary>
        private void InsertImports(SourceFile fileNode, TextDocument doc)
        {
            System.Collections.ArrayList newImports = DetermineNewImports(fileNode, doc);

            if (newImports == null || newImports.Count == 0)
                return;

            // the only sensible way to insert import directive is with help of SourceFile/Class Provider
            foreach (string ns in newImports)
                CodeRush.Source.DeclareNamespaceReference(ns);
        }
        /// <summary>
        /// Moves the code into an existing code-behind at insertionPoint. All edits run in one
        /// multi-file compound action so a single undo reverts them. It returns at once when no
        /// code-behind file was found. The finally block closes the action, clears the fields and
        /// deactivates the provider even when a step throws.
        /// </summary>
        private void Apply(SourceFile fileNode, string aspLngID, string scriptLngID, SourcePoint insertionPoint, bool initiatedFromTargetPicker)
        {
            if (_CodeBehindFile == null)
                return;

            ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpMoveToCodeBehind.DisplayName, true);
            try
            {
                CodeRush.UndoStack.Add(new FileActivateUndoUnit(_FileNode.FilePath));   // Add FileActivate Undo Unit.

                // The target picker's shortcuts hint is still on screen only when the run came
                // through the picker.
                if (initiatedFromTargetPicker)
                    CodeRush.Hints.HideShortcutsHint();

                // An empty script string makes EnsureCodeBehind return the code-behind document
                // instead of writing code into a new file.
                _CodeBehindDoc = EnsureCodeBehind(fileNode, aspLngID, scriptLngID, String.Empty);
                MoveToCodeBehind(insertionPoint);
                InsertImports(_FileNode, _CodeBehindDoc);   // after moving to prevent new AspPageDirective member

                // Drops a marker in the web form where the moved code began.
                CodeRush.Markers.Drop(_InlineDoc, _InlineSelection.LogicalRange.Start, MarkerStyle.TinyCheck, false, true);
            }
            finally
            {
                action.Close();

                CleanUpFields();
                rpMoveToCodeBehind.Deactivate();
            }
        }
        /// <summary>
        /// Used when no code-behind file was found: the script code is baked into the newly
        /// generated class. cbExisted is read before EnsureCodeBehind, because that call may create
        /// the file. A file already on disk gets no code, so the script is removed from the web
        /// form only when the file was newly created.
        /// </summary>
        private void ApplyAndCreateCodeBehind(SourceFile fileNode, string aspLngID, string scriptLngID)
        {

            ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpMoveToCodeBehind.DisplayName, true);
            try
            {
                CodeRush.UndoStack.Add(new FileActivateUndoUnit(_FileNode.FilePath));   // Add FileActivate Undo Unit.

                string code = GetScriptCode(_InlineDoc, _InlineSelection);
                bool cbExisted = File.Exists(GetCodeBehindFilePath(fileNode));

                EnsureCodeBehind(fileNode, aspLngID, scriptLngID, code);                
                if (cbExisted == false)
                    RemoveScriptCode(_InlineDoc, _InlineSelection);    // only after code is created
            }
            finally
            {
                action.Close();

                CleanUpFields();
                rpMoveToCodeBehind.Deactivate();
            }
        }
        private AspDirective GetAspDirective(SourceFile fileNode)
        {
            if (fileNode == null)
                return null;

            AspDirective directive = AspHelper.GetPageDirective(fileNode);
            
            if (directive == null)
            {
                directive = AspHelper.GetControlDirective(fileNode);
                if (directive == null)
                    return null;
            }

            return directive;
        }
        /// <summary>
        /// Returns the Inherits value of the page or control directive, or null when the directive
        /// or the attribute is missing.
        /// </summary>
        private string GetInheritsValue(SourceFile fileNode)
        {
            AspDirective directive = GetAspDirective(fileNode);
            if (directive == null)
                return null;

            HtmlAttribute inheritsAttr = directive.Attributes["Inherits"];
            if (inheritsAttr == null)
                return null;

            return inheritsAttr.Value;
        }
        /// <summary>
        /// Uses the script tag's own language, falling back to the page's language when the tag
        /// names none. Returns an empty string for a null file or script.
        /// </summary>
        private string GetScriptLanguageID(SourceFile fileNode, HtmlScriptDefinition script)
        {
            string langID = String.Empty;

            if (fileNode == null || script == null)
                return langID;

            langID = AspHelper.GetAspPageLanguageID(script.Language);
            if (CodeRush.StrUtil.IsNullOrEmpty(langID) == true)
            {
                langID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
            }

            return langID;
        }
        /// <summary>
        /// Finds, in the code-behind file, the class named by the web form's Inherits attribute.
        /// Returns null when there is no Inherits value.
        /// </summary>
        private Class GetCodeBehindClass(SourceFile fileNode, SourceFile codeBehind)
        {
            if (fileNode == null || codeBehind == null)
                return null;

            string className = GetInheritsValue(fileNode);
            if (CodeRush.StrUtil.IsNullOrEmpty(className))
                return null;

            return AspHelper.GetClassElement(codeBehind, className);
        }
        #endregion


        #region Refactor Provider Handlers

        /// <summary>
        /// Accepts every language here. The real language check is the IsAspLanguage test in
        /// CheckAvailability.
        /// </summary>
        private void rpMoveToCodeBehind_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = true;
        }
        /// <summary>
        /// Leaves Availability unchanged at each failed check, so the refactoring is offered only
        /// when every test passes. It also sets _FileNode and _Script as it goes, even when a later
        /// test fails.
        /// </summary>
        private void rpMoveToCodeBehind_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Validate input
            if (ea.TextDocument == null) return;
            if (ea.TextView == null) return;

            LanguageElement element = ea.Element;
            if (element == null)
                return;

            SourceFile fileNode = element.FileNode;
            if (fileNode == null)
                return;

            // invalid:    webforms without code-behind file
            //             webforms in misc project
            ProjectElement project = fileNode.Project as ProjectElement;
            if (project == null || project.IsMiscProject == true)
                return;

            if (AspHelper.IsAspLanguage(ea.TextDocument.Language) == false)
                return;

            // Stored for the Apply handler, which relies on this file node.
            _FileNode = ea.Element.FileNode;
            if (_FileNode == null)
                return;

            // A web form without an Inherits attribute has no code-behind class to move code into.
            if (CodeRush.StrUtil.IsNullOrEmpty(GetInheritsValue(_FileNode)))
                return;

            _Script = GetActiveScriptDefinition(ea.Element);
            TextViewSelection selection = ea.TextView.Selection;
            // Rejects the caret outside a script block, an empty block, a block without
            // runat="server", and a selection that cuts across tag markup and code.
            if (_Script == null || _Script.NodeCount == 0 || HasRunAtAttribute() == false || IsServerTagAndCodeSelected(selection) == true)
            {
                return;
            }


            // Computed here so the preview and a later cancel have ranges to use.
            DetermineRanges(selection);

            ea.Availability = RefactoringAvailability.Available;
        }
        /// <summary>
        /// Captures the web form document and selection, takes the code, and finds the code-behind
        /// file. Without a file it creates one that holds the code. With a file it inserts directly
        /// when the class has no members, shows the target picker when it has some, and deactivates
        /// when no matching class is found.
        /// </summary>
        private void rpMoveToCodeBehind_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            _InlineDoc = ea.TextDocument;
            _InlineSelection = ea.TextView.Selection;
            _AspLngID = ea.ActiveLanguage;

            // Get code to move
            _CodeToMove = GetScriptCode(_InlineDoc, _InlineSelection);
            if (CodeRush.StrUtil.IsNullOrEmpty(_CodeToMove))
                return;

            _ScriptLngID = GetScriptLanguageID(_FileNode, _Script);
            _CodeBehindFile = GetCodeBehindFile(ea.Element.FileNode, _ScriptLngID);

            rpMoveToCodeBehind.Activate();  // after filing fields, as Activate adds first undo unit

            if (_CodeBehindFile == null)
            {
                ApplyAndCreateCodeBehind(ea.Element.FileNode, _AspLngID, _ScriptLngID);
                return;
            }

            // The class is found by the web form's Inherits value. A missing class ends the run
            // without changes.
            Class codeBehindClass = GetCodeBehindClass(_FileNode, _CodeBehindFile);
            if (codeBehindClass != null)
            {
                // MemberFirstStrategy only if class has no methods:
                if (codeBehindClass.NodeCount == 0)
                {
                    // The start of the class's block is the only sensible place when the class is
                    // empty.
                    this.Apply(ea.Element.FileNode, _AspLngID, _ScriptLngID, codeBehindClass.BlockCodeRange.Start, false);
                    return;
                }

                this.ShowTargetPicker(codeBehindClass);
            }
            else
            {
                rpMoveToCodeBehind.Deactivate();
            }
        }
        /// <summary>
        /// Strikes through the text that will leave the web form. Nothing is marked when the range
        /// is empty.
        /// </summary>
        private void rpMoveToCodeBehind_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            if (_StrikethroughRange.IsEmpty) return;
            ea.AddStrikethrough(_StrikethroughRange);
        }
        /// <summary>
        /// Cancelling the refactoring also cancels a running target picker.
        /// </summary>
        private void rpMoveToCodeBehind_Cancelled(object sender, RefactoringCancelledEventArgs ea)
        {
            CancelTargetPicker();
        }

        #endregion

        #region TargetPicker Handlers

        private void tpMoveToCodeBehind_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            SourcePoint target = ea.Location.SourcePoint;
            // Above a member of the class (the picker's own start and end marks hang from the file), code that starts
            // with a line break goes at the end of the line before it, so its last line break separates it from the member.
            if (ea.Location.HasBottomElement && !(ea.Location.BottomElement.Parent is SourceFile) && CodeRush.StrUtil.StartsWithLineTerminator(_CodeToMove))
                target = new SourcePoint(target.Line - 1, _CodeBehindDoc.LengthOfLine(target.Line - 1) + 1);
            this.Apply(_FileNode, _AspLngID, _ScriptLngID, target, true);
        }
        /// <summary>
        /// Restores the user's selection in the web form, and the finally block deactivates the
        /// provider even if restoring fails.
        /// </summary>
        private void tpMoveToCodeBehind_Canceled(object sender, EventArgs e)
        {
            try
            {
                RestoreSelection();
            }
            finally
            {
                rpMoveToCodeBehind.Deactivate();
            }
        }

        #endregion

        #region PlugIn Handlers

        private void MoveToCodeBehindPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Did this event affect our Page?
            if (ea.OptionsPages.Contains(typeof(OptMoveToCodeBehind)))
                LoadOptions();  // Yes, so update our state
        }
        /// <summary>
        /// Closing either document stops the target picker, but only while both documents of a run
        /// are known.
        /// </summary>
        private void MoveToCodeBehindPlugIn_DocumentClosing(DocumentEventArgs ea)
        {
            if (_InlineDoc == null || _CodeBehindDoc == null)
                return;

            if (_InlineDoc == ea.Document || _CodeBehindDoc == ea.Document)
                this.StopTargetPicker();
        }
        /// <summary>
        /// Any edit to the web form or the code-behind stops the target picker. StopTargetPicker
        /// does nothing when the picker is not active.
        /// </summary>
        private void MoveToCodeBehindPlugIn_TextChanged(TextChangedEventArgs ea)
        {
            if (_InlineDoc == null || _CodeBehindDoc == null)
                return;

            if (_InlineDoc == ea.TextDocument || _CodeBehindDoc == ea.TextDocument)
                this.StopTargetPicker();
        }

        #endregion


        /// <summary>
        /// Activates the code-behind, takes the first of its text views and starts the target
        /// picker at the class's first member, or at the class itself when it has none. It returns
        /// without starting the picker when the document cannot be fetched.
        /// </summary>
        private void ShowTargetPicker(Class codeBehindClass)
        {


            // Get first child node in class (if any):
            TextView codeBehindView;
            LanguageElement firstChild;

            CodeRush.File.Activate(_CodeBehindFile.Name);
            _CodeBehindDoc = CodeRush.Documents.GetTextDocument(_CodeBehindFile.Name);
            if (_CodeBehindDoc == null)
                return;

            TextView[] codeBehindViews = CodeRush.TextViews.Get(_CodeBehindDoc);
            codeBehindView = codeBehindViews[0];
            firstChild = codeBehindClass.FirstChild;
            if (firstChild == null)
            {
                tpMoveToCodeBehind.Start(codeBehindView, (LanguageElement)codeBehindClass);
                return;
            }

            tpMoveToCodeBehind.Start(codeBehindView, firstChild);
        }
        /// <summary>
        /// Cancels the picker only while it is active, and logs any exception instead of throwing
        /// it.
        /// </summary>
        private void CancelTargetPicker()
        {
            try
            {
                if (tpMoveToCodeBehind != null && tpMoveToCodeBehind.IsActive == true)
                    tpMoveToCodeBehind.Cancel();
            }
            catch (Exception x)
            {
                Log.SendException(x);
            }
        }   // try/catch added after instabilities occured
        /// <summary>
        /// Like CancelTargetPicker, but calls Stop, and is used when the document changes or
        /// closes.
        /// </summary>
        private void StopTargetPicker()
        {
            try
            {
                if (tpMoveToCodeBehind != null && tpMoveToCodeBehind.IsActive == true)
                    tpMoveToCodeBehind.Stop();
            }
            catch (Exception x)
            {
                Log.SendException(x);
            }
        }    // try/catch added after instabilities occured

        /// <summary>
        /// Puts _SelectedRange back as the selection in the web form's active view.
        /// </summary>
        private void RestoreSelection()
        {
            if (_InlineDoc == null)
                return;

            _InlineDoc.ActiveView.Selection.Set(_SelectedRange, true);
        }

        /// <summary>
        /// Regenerates the element as HTML, which is how the ASP directive is written back after
        /// its attributes change.
        /// </summary>
        public void RegenerateElement(LanguageElement element)
        {
            this.RegenerateElement(element, "HTML");
        }
        /// <summary>
        /// Generates the element's text in lngID, then deletes its old range and inserts the new
        /// text at the old start. The start point is read before the deletion. Nothing happens when
        /// the element or its document is null.
        /// </summary>
        public void RegenerateElement(LanguageElement element, string lngID)
        {
            if (element == null || element.Document == null)
                return;

            IDocument document = element.Document;

            string todo = CodeRush.Language.GenerateElement(element, lngID);
            SourcePoint point = element.Range.Start;
            document.DeleteText(element.Range);
            document.InsertText(point, todo);
        }
    }
}
