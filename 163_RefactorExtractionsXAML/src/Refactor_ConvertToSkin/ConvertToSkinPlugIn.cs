/*
 * Implements a refactoring that turns a CSS style rule into an ASP.NET skin entry for the server
 * controls that use the rule as their CssClass. The availability check finds the rule under the
 * caret and the project's first .skin file. It then collects the linked controls of one control
 * type and the declarations that map to control attributes, storing all of these in fields. Apply
 * reads those fields without refilling them, so it depends on a preceding availability check. It
 * builds the skin control, then inside one multi-file compound action it removes the moved CSS,
 * appends the skin, swaps each control's CssClass for the SkinID and gives each control's page the
 * skin's theme.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;

namespace Refactor_ConvertToSkin {
    public partial class ConvertToSkinPlugIn : StandardPlugIn {
        #region Private fields

        /// <summary>
        /// Controls whose CssClass equals the rule's first selector name, limited to the type of
        /// the first such control found; filled by FindLinkedControls.
        /// </summary>
        private ArrayList _LinkedControls = new ArrayList();
        /// <summary>
        /// Declarations of the rule that PropertyHelper can turn into control attributes.
        /// BuildSkinControl and DeleteCssStyle compare its count with the rule's property count to
        /// decide whether the whole rule goes away.
        /// </summary>
        private ArrayList _PropertiesToMove = new ArrayList();
        /// <summary>
        /// Parsed tree of the first .skin file in the project, or null when there is none; its Name
        /// also supplies the theme folder.
        /// </summary>
        private SourceFile _SkinFile;
        /// <summary>
        /// Element name of the first linked control; empty means none was found.
        /// </summary>
        private string _ControlType = String.Empty;
        /// <summary>
        /// Set in BuildSkinControl and written into each linked control by UpdateControls.
        /// </summary>
        private string _SkinID = String.Empty;
        #endregion

        /// <summary>
        /// Converts CSS Class to an ASP Server Control skin
        /// </summary>
        public ConvertToSkinPlugIn() {
            // The following line is required for the DevExpress Visual Designer to work correctly.
            InitializeComponent();
            // Runs after InitializeComponent so the resource texts replace the designer-set
            // Description and ActionHintText.
            LoadUserInterfaceText();
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Availability
        /// <summary>
        /// Returns true at the first project file whose name ends in .skin in any letter case;
        /// further skin files are ignored. Resets _SkinFile first so a failed check keeps no tree
        /// from an earlier run.
        /// </summary>
        private bool SkinFilePresent() {
            _SkinFile = null;
            ProjectElement activeProject = CodeRush.Source.ActiveProject;
            if (activeProject == null) {
                return false;
            }
            NodeList files = activeProject.AllFiles;
            int count = files.Count;
            for (int i = 0; i < count; i++) {
                if ((files[i] as SourceFile).Name.ToLower().EndsWith(".skin")) {
                    _SkinFile = (files[i] as SourceFile).ParsedTree;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fails when no declaration maps to a control attribute, for example a rule holding only
        /// margin.
        /// </summary>
        private bool FindPropertiesToMove(CssStyleRule active) {
            _PropertiesToMove.Clear();
            foreach (CssPropertyDeclaration declaration in active.Properties) {
                if (PropertyHelper.IsStyleProperty(declaration)) {
                    _PropertiesToMove.Add(declaration);
                }
            }
            if (_PropertiesToMove.Count <= 0) {
                return false;
            }
            return true;
        }
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            LanguageElement activeElement = ea.CodeActive;
            // With the caret on a selector, the rule that owns the selector is checked instead.
            if (activeElement is CssSelector) activeElement = activeElement.Parent;
            // Order matters: the later tests rely on the type test passing, and each helper fills
            // a field that Apply later reads. A NotAvailable result can therefore leave the fields
            // partly filled.
            if ((!(activeElement is CssStyleRule))
                || (!SkinFilePresent()) || (!FindLinkedControls(activeElement as CssStyleRule))
                || (!FindPropertiesToMove(activeElement as CssStyleRule))) return RefactoringAvailability.NotAvailable;
            return RefactoringAvailability.Available;
        }

        #endregion Availability

        #region Skin creation
        /// <summary>
        /// Attribute names compare in any case and values compare exactly, against the rule's first
        /// selector only. A rule with several selectors links only through its first one.
        /// </summary>
        private bool ControlHasLink(ServerControlElement element, CssStyleRule active) {
            foreach (HtmlAttribute attr in ((HtmlElement)element).Attributes) {
                if ((attr.Name.ToLower() == "cssclass") &&
                    (attr.Value == ((CssStyleRule)active).Selectors[0].Name)) return true;
            }
            return false;
        }

        /// <summary>
        /// Walks every element of every project file's parse tree. The first linked control fixes
        /// _ControlType, and linked controls with any other element name are skipped. A rule shared
        /// by two control types therefore yields only controls of the type met first.
        /// </summary>
        private bool FindLinkedControls(CssStyleRule active) {
            _ControlType = String.Empty;
            _LinkedControls.Clear();
            bool isFirst = true;
            ProjectElement activeProject = CodeRush.Source.ActiveProject;
            if (activeProject == null) {
                return false;
            }
            NodeList files = activeProject.AllFiles;
            int count = files.Count;
            for (int i = 0; i < count; i++) {
                foreach (LanguageElement element in (files[i] as SourceFile).ParsedTree) {
                    if (element is ServerControlElement) {
                        if (ControlHasLink(element as ServerControlElement, active)) {
                            if (isFirst) {
                                _ControlType = element.Name;
                                isFirst = false;
                            }
                            if (element.Name == _ControlType) {
                                _LinkedControls.Add(element as ServerControlElement);
                            }
                        }
                    }
                }
            }
            if ((_LinkedControls.Count <= 0) || (_ControlType == String.Empty)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes every digit wherever it sits: "Skin12" gives "Skin" and "Sk1in" gives "Skin".
        /// </summary>
        private string GetNameWithoutNumbers(string name) {
            string numbers = "1234567890";
            string result = "";
            foreach (char c in name) {
                if (!(numbers.Contains(c.ToString()))) {
                    result += c.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Value of the first attribute named SkinID in any letter case, or empty when the control
        /// has none.
        /// </summary>
        private string GetSkinIDAttribute(ServerControlElement element) {
            foreach (HtmlAttribute attr in ((HtmlElement)element).Attributes) {
                if (attr.Name.ToLower() == "skinid") {
                    return attr.Value;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Finds skin entries whose SkinID has the same letters as _SkinID and returns the highest
        /// suffix plus one. Example: Skin1 and Skin3 present gives "Skin4". With no match, _SkinID
        /// is returned unchanged. A matching id without a trailing number after the letters, such as
        /// "Skin" or "1Skin", is not counted.
        /// </summary>
        private string GetSkinID() {
            ArrayList ids = new ArrayList();
            string nameOnly = GetNameWithoutNumbers(_SkinID);
            int number;
            foreach (LanguageElement element in _SkinFile) {
                if ((element is ServerControlElement)
                    && (GetNameWithoutNumbers(GetSkinIDAttribute(element as ServerControlElement)) == nameOnly)
                    && int.TryParse(GetSkinIDAttribute(element as ServerControlElement).Substring(nameOnly.Length), out number)) {
                    ids.Add(number);
                }
            }
            if (ids.Count <= 0) {
                return _SkinID;
            }
            // The list holds boxed ints, so the sort is numeric: Skin9 and Skin10 give Skin11, not
            // Skin10.
            ids.Sort();
            return nameOnly + Convert.ToString((int)ids[ids.Count - 1] + 1);
        }

        private ServerControlElement BuildSkinControl(CssStyleRule active) {
            if (active == null) {
                return null;
            }
            // The seed fixes the letters searched for in the skin file, so ids take the form SkinN
            // and the first skin is Skin1.
            _SkinID = "Skin1";
            ServerControlElement element = new ServerControlElement();
            element.Name = _ControlType;

            _SkinID = GetSkinID();
            element.AddAttribute("SkinID", _SkinID);
            element.AddAttribute("runat", "server");
            // CssClass stays on the skin only when some declarations are not moved, because
            // DeleteCssStyle then keeps the rule with those leftovers.
            if (active.Properties.Count != _PropertiesToMove.Count) {
                element.AddAttribute("CssClass", ((CssStyleRule)active).Selectors[0].Name);
            }
            // Each moved declaration becomes one attribute: color becomes ForeColor, and
            // font-weight:bold becomes Font-Bold="True".
            foreach (object o in _PropertiesToMove) {
                HtmlAttribute attr = PropertyHelper.ExtractAttributeFromProperty((CssPropertyDeclaration)o);
                element.AddAttribute(attr.Name, attr.Value);
            }
            return element;
        }

        /// <summary>
        /// Edits the document that holds the rule directly rather than through a file change.
        /// </summary>
        private void DeleteCssStyle(CssStyleRule active, TextDocument document) {
            if ((active == null) || (document == null)) {
                return;
            }
            // When every declaration is moved, the rule's whole range is removed so no empty rule
            // is left behind.
            if (active.Properties.Count == _PropertiesToMove.Count) {
                //we just want to delete the whole thing
                document.DeleteText(active.Range);
                return;
            }
            // Otherwise only the moved declarations are removed, and the rest of the rule stays in
            // place.
            foreach (CssPropertyDeclaration declaration in active.Properties) {
                if (_PropertiesToMove.Contains(declaration)) {
                    document.DeleteText(declaration.Range);
                }
            }
        }

        private void AddSkin(ServerControlElement skinControl) {
            if (skinControl == null) {
                return;
            }
            // Targets the line after the skin file's last line, so the new entry comes after the
            // existing content.
            SourceRange positionReference = new SourceRange(_SkinFile.EndLine + 1, _SkinFile.StartOffset);
            FileChangeCollection changes = new FileChangeCollection();
            string text = CodeRush.Language.GenerateElement(skinControl);
            FileChange change = new FileChange(_SkinFile.Name, positionReference, text);
            changes.Add(change);
            CodeRush.File.ApplyChanges(changes);
        }

        /// <summary>
        /// Replaces the range of each CssClass attribute on every linked control with SkinID="..."
        /// text, so the class reference gives way to the skin id. All edits go through one
        /// ApplyChanges call.
        /// </summary>
        private void UpdateControls() {
            SourceRange positionReference;
            FileChangeCollection changes = new FileChangeCollection();
            string text = "SkinID=\"" + _SkinID + "\"";
            FileChange change;
            foreach (ServerControlElement control in _LinkedControls) {
                foreach (HtmlAttribute attr in ((HtmlElement)control).Attributes) {
                    if (attr.Name.ToLower() == "cssclass") {
                        positionReference = attr.Range;
                        change = new FileChange(((LanguageElement)control).FileNode.Name, positionReference, text);
                        changes.Add(change);
                    }
                }
            }
            CodeRush.File.ApplyChanges(changes);
        }

        /// <summary>
        /// Used only for pages without a directive, so the new directive carries just Theme.
        /// </summary>
        private PageDirective GetNewPageDirective() {
            PageDirective directive = new PageDirective();
            directive.AddAttribute(GetThemeAttribute().Name, GetThemeAttribute().Value);
            return directive;
        }

        /// <summary>
        /// Only pages that lack a page directive get one, placed at the start of the page's html
        /// element with Theme already set. Pages that already have a directive are left to
        /// InsertThemeAttribute.
        /// </summary>
        private void InsertDirective() {
            SourcePoint insertPoint;
            PageDirective directive;
            string text;
            foreach (ServerControlElement control in _LinkedControls) {
                directive = AspHelper.GetPageDirective(((LanguageElement)control).FileNode);
                if (directive == null) {
                    //create new
                    directive = GetNewPageDirective();
                    insertPoint = AspHelper.GetHtmlElement(((LanguageElement)control).FileNode).Range.Start;
                    text = CodeRush.Language.GenerateElement(directive);
                    InsertInPage(control, insertPoint, text);
                }
            }
        }
        /// <summary>
        /// Theme is the name of the folder holding the skin file. For
        /// ...\App_Themes\Blue\Main.skin, cutting at the last separator leaves ...\App_Themes\Blue,
        /// and the part after its last separator, Blue, is the value.
        /// </summary>
        private HtmlAttribute GetThemeAttribute() {
            HtmlAttribute themeAttr = new HtmlAttribute();
            themeAttr.Name = "Theme";
            string val = _SkinFile.Name;
            int lastIndex = val.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            val = val.Substring(0, lastIndex);
            lastIndex = val.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1;
            themeAttr.Value = val.Substring(lastIndex, val.Length - lastIndex);
            return themeAttr;
        }

        /// <summary>
        /// Pages without a directive are skipped. Theme names compare exactly, and a matching Theme
        /// with the same value is left alone. A directive without Theme gets it after its last
        /// attribute, or after the directive name when it has no attributes.
        /// </summary>
        private void InsertThemeAttribute(HtmlAttribute themeAttr) {
            string text = CodeRush.Language.GenerateElement(themeAttr);
            SourcePoint insertPoint;
            PageDirective directive;
            foreach (ServerControlElement control in _LinkedControls) {
                directive = AspHelper.GetPageDirective(((LanguageElement)control).FileNode);
                bool found = false;
                if (directive != null) {
                    if (directive.Attributes.Count > 0) {
                        foreach (HtmlAttribute attr in ((HtmlElement)directive).Attributes) {
                            if (attr.Name == themeAttr.Name) {
                                found = true;
                                // another theme gives way to the skin's: a second Theme attribute would not compile
                                if (attr.Value != themeAttr.Value)
                                    InsertInPage(control, attr.Range, text);
                            }
                        }
                        if (found) continue;
                        insertPoint = ((HtmlElement)directive).Attributes[((NodeList)directive.Attributes).Count - 1].Range.End;
                    } else {
                        insertPoint = ((LanguageElement)directive).NameRange.End;
                    }
                    InsertInPage(control, insertPoint, text);
                }
            }
        }

        /// <summary>
        /// Inserts the text in the control's page and formats it: through the page's document, reparsed at once, where a
        /// view has it open; else, where the page has no document, through a file change.
        /// </summary>
        private void InsertInPage(ServerControlElement control, SourcePoint insertPoint, string text) {
            // A point range makes the replace overload do a plain insert.
            InsertInPage(control, new SourceRange(insertPoint), text);
        }

        /// <summary>Puts the text in place of the range (an insert where the range is a point).</summary>
        private void InsertInPage(ServerControlElement control, SourceRange range, string text) {
            TextDocument doc = (TextDocument)((LanguageElement)control).FileNode.Document;
            if (doc == null) {
                FileChangeCollection changes = new FileChangeCollection();
                changes.Add(new FileChange(((LanguageElement)control).FileNode.Name, range, text));
                CodeRush.File.ApplyChanges(changes, rpConvertToSkin.DisplayName, true, true);
                return;
            }
            // Deleting and then inserting at range.Start makes the call a replace; for a point
            // range the delete removes nothing.
            doc.DeleteText(range);
            SourceRange rg = doc.InsertText(range.Start, text);
            doc.Format(rg);
            // Reparsing keeps this page's tree current for later loop passes that look up its
            // directive again.
            doc.ParseIfTextChanged();
        }

        /// <summary>
        /// Theme is computed once here for InsertThemeAttribute; InsertDirective builds its own
        /// copy for the directives it creates.
        /// </summary>
        private void AddPageDirective() {
            InsertDirective();
            HtmlAttribute attr = GetThemeAttribute();
            InsertThemeAttribute(attr);
        }

        /// <summary>
        /// All four edits run inside one multi-file compound action under the refactoring's display
        /// name. The action is closed in finally, so it ends even when a step throws. The CSS is
        /// deleted first, in the document the event supplied.
        /// </summary>
        private void ApplySkinControl(ServerControlElement skinControl, CssStyleRule active, TextDocument document) {
            if ((skinControl == null) || (active == null)) {
                return;
            }
            ICompoundAction multiFileAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpConvertToSkin.DisplayName, true);
            try {
                DeleteCssStyle(active, document);
                AddSkin(skinControl);
                UpdateControls();
                AddPageDirective();
            } finally {
                multiFileAction.Close();
            }
        }

        #endregion

        #region Routines per plugin standards and supporting routines
        /// <summary>
        /// Nothing is applied when no skin control can be built, which includes an element that is
        /// not a CSS style rule.
        /// </summary>
        private void DoApply(LanguageElement active, TextDocument document) {
            if (active == null) {
                return;
            }
            ServerControlElement skinControl = BuildSkinControl(active as CssStyleRule);
            if (skinControl == null) {
                return;
            }
            ApplySkinControl(skinControl, active as CssStyleRule, document);
        }
        #endregion

        #region PlugIn Executing Code

        /// <summary>
        /// Resolves a selector to its rule the same way the availability check does, then works
        /// from the fields that check filled.
        /// </summary>
        private void rpConvertToSkin_Apply(object sender, ApplyRefactoringEventArgs ea) {
            LanguageElement activeElement = ea.CodeActive;
            if (activeElement is CssSelector) activeElement = activeElement.Parent;
            if (!(activeElement is CssStyleRule)) return;
            DoApply(activeElement, ea.TextDocument);
        }

        private void rpConvertToSkin_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// The refactoring is offered only for the four language ids listed.
        /// </summary>
        private void rpConvertToSkin_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = (ea.LanguageID == "HTMLX")
                            || (ea.LanguageID == "HTML")
                            || (ea.LanguageID == "HTML/XML")

                            || (ea.LanguageID == "CSS");
        }

        #endregion
        #region LoadUserInterfaceText
        // This region holds code that loads the PlugIn’s user interface described in external resources.

        public void LoadUserInterfaceText() {
            this.rpConvertToSkin.Description = DevExpress.Refactor.Core.UI.ConvertToSkin.Description;
            this.rpConvertToSkin.DisplayName = DevExpress.Refactor.Core.UI.ConvertToSkin.Name;
            this.rpConvertToSkin.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToSkin.ActionHintText;
        }
        #endregion
    }
}
