/*
 * A CodeRush refactoring for ASP markup that moves a server control's style attributes into a CSS
 * class and gives the control a CssClass attribute naming that class. InitializeComponent creates
 * the refactoring provider and wires its availability, preview, language and apply events to the
 * handlers below. The availability, preview and apply handlers each resolve the control from the
 * element at the caret and collect the attributes to move with GetAttributesToMove. Preview and
 * apply then build the style definition and pick the class name, reusing an existing selector
 * whose properties match. The shared styleprops field decides which attributes count as style and
 * produces the CSS text from them. Apply deletes the attributes, inserts the CssClass attribute,
 * and adds and links a new style only when no matching selector was found.
 */
using System;
using System.Collections;

using DevExpress.CodeRush.Core;

using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;

namespace Refactor_MoveStyleToCss
{
    /// <summary>
    /// Refactoring example that moves style attributes from a server 
    /// control to a CSS class and adds a class attribute to the control.
    /// </summary>
    public class Refactor_MoveStyleToCssPlugIn : StandardPlugIn
    {
        #region Refactoring Data Members

        /// <summary>
        /// Created in InitializeComponent; its display strings are then overwritten by
        /// LoadUserInterfaceText.
        /// </summary>
        private RefactoringProvider rpMoveStyleToCss;
        private System.ComponentModel.IContainer components;

        #endregion Refactoring Data Members

        #region Constructor
        public Refactor_MoveStyleToCssPlugIn()
        {
            // InitializeComponent must run first, because LoadUserInterfaceText dereferences
            // rpMoveStyleToCss, which stays null until the provider is created.
            InitializeComponent();
            LoadUserInterfaceText();
        }
        #endregion
        #region LoadUserInterfaceText
        /// <summary>
        /// Replaces the description, name and hint text assigned in InitializeComponent with the UI
        /// resource strings; it runs from the constructor and again from InitializePlugIn.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpMoveStyleToCss.Description = UI.MoveStyleToCss.Description;
            rpMoveStyleToCss.DisplayName = UI.MoveStyleToCss.Name;
            rpMoveStyleToCss.ActionHintText = UI.MoveStyleToCss.ActionHintText;
        }
        #endregion
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Reapplies the UI strings after base initialization.
            LoadUserInterfaceText();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Refactoring Provider State Variable
        /// <summary>
        /// Shared by every handler: Contains(name, value) decides whether an attribute is a style
        /// attribute, and GetStyleCode turns the chosen attributes into the CSS body.
        /// </summary>
        private StyleProperties styleprops = new StyleProperties();
        #endregion
        // ZenmeRix-generated code...
        #region InitializeComponent
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpMoveStyleToCss = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveStyleToCss)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpMoveStyleToCss
            // 
            this.rpMoveStyleToCss.ActionHintText = "$";
            this.rpMoveStyleToCss.AutoActivate = true;
            this.rpMoveStyleToCss.AutoUndo = true;
            this.rpMoveStyleToCss.Description = "$Moves styling attributes from the active control to a new CSS class and applies" +
                " the class to the control.";
            this.rpMoveStyleToCss.ProviderName = "Move Style Attributes to CSS";
            this.rpMoveStyleToCss.Register = true;
            this.rpMoveStyleToCss.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveStyleToCSS_CheckAvailability);
            this.rpMoveStyleToCss.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMoveStyleToCss_PreparePreview);
            this.rpMoveStyleToCss.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMoveStyleToCss_LanguageSupported);
            this.rpMoveStyleToCss.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMoveStyleToCSS_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveStyleToCss)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #region Custom Methods

        #region GetRangeWithoutClosingTag
        /// <summary>
        /// Pulls the range end back so it stops two characters before the control's own end,
        /// keeping the tag's closing characters intact; for a control ending at offset 40 on the
        /// end line, a range ending at 40 is trimmed to 38, while one ending at 30 is left as is.
        /// </summary>
        private SourceRange GetRangeWithoutClosingTag(ServerControlElement control, SourceRange range)
        {
            // Without a control there is no limit to apply, so the range comes back unchanged.
            if (control == null)
                return range;

            SourcePoint endWithoutClosingTag = control.Range.End;
            endWithoutClosingTag = endWithoutClosingTag.OffsetPoint(0, -2);

            if (range.End > endWithoutClosingTag)
                range.End = endWithoutClosingTag;

            return range;
        }
        #endregion
        #region GetServerControl
        /// <summary>
        /// Resolves the control in three steps: the element itself, else the HtmlAttribute it is or
        /// lies within, then that attribute's parent; the result is null when none of these is a
        /// ServerControlElement.
        /// </summary>
        private ServerControlElement GetServerControl(LanguageElement element)
        {
            if (element == null)
                return null;

            ServerControlElement serverControlElement = element as ServerControlElement;
            if (serverControlElement != null)
                return serverControlElement;

            HtmlAttribute htmlAttribute = element as HtmlAttribute;
            if (htmlAttribute == null)
                htmlAttribute = element.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;

            if (htmlAttribute == null)
                return null;

            return htmlAttribute.Parent as ServerControlElement;
        }
        #endregion
        #region DeleteAttributes
        /// <summary>
        /// With a selection, deletes one span, the selection; otherwise deletes each attribute
        /// separately. Nothing happens for a null or empty attribute list or a null selection.
        /// </summary>
        private void DeleteAttributes(TextDocument doc, HtmlAttributeCollection attributesToMove, TextViewSelection selection)
        {
            if (doc == null || attributesToMove == null || attributesToMove.Count == 0 || selection == null)
                return;

            if (selection.Exists)
            {
                SourceRange range = selection.Range;

                // The last attribute added by GetAttributesToMove decides how far the selected
                // span reaches.
                HtmlAttribute htmlAttribute = attributesToMove[attributesToMove.Count - 1];
                if (htmlAttribute != null)
                {
                    LanguageElement langElementNextSibling = htmlAttribute.NextSibling;
                    if (langElementNextSibling != null && langElementNextSibling is HtmlAttribute)
                    {
                        SourceRange nextSiblingRange = langElementNextSibling.Range;
                        // Stops the span one character before the following attribute, so that
                        // attribute and the character just before it survive the deletion.
                        range.End = nextSiblingRange.Start.OffsetPoint(0, -1);
                    }

                    ServerControlElement control = GetServerControl(htmlAttribute);
                    // The end is also clamped so the span never reaches the control's last two
                    // characters.
                    doc.DeleteText(GetRangeWithoutClosingTag(control, range));
                }
            }
            else
            {
                SourceRangeCollection delRanges = new SourceRangeCollection();
                foreach (HtmlAttribute htmlAttribute in attributesToMove)
                {
                    // Each attribute's range is extended to the start of the next sibling
                    // attribute, so the text between the two goes with it; the last attribute
                    // keeps its own range.
                    SourceRange range = htmlAttribute.Range;
                    SourceRange delRange = range.Clone();

                    LanguageElement langElementNextSibling = htmlAttribute.NextSibling;
                    if (langElementNextSibling != null && langElementNextSibling is HtmlAttribute)
                        delRange.End = langElementNextSibling.Range.Start;

                    // Binding makes each range follow earlier edits; after the first deletion, the
                    // later ranges would otherwise point at shifted text.
                    delRange.BindToCode(doc);
                    delRanges.Add(delRange);
                }

                foreach (SourceRange delRange in delRanges)
                {
                    // Each binding is removed once its range has been deleted.
                    doc.DeleteText(delRange);
                    delRange.RemoveBinding();
                }
            }
        }
        #endregion

        #region CreateCssStyleDefinition
        /// <summary>
        /// The class name comes from AspHelper.GetStyleName with the control's Name, and the CSS
        /// body comes from styleprops. The result is null only for null input; an empty attribute
        /// list still produces a definition.
        /// </summary>
        protected StyleDefinition CreateCssStyleDefinition(TextDocument doc, ServerControlElement control, HtmlAttributeCollection attributesToMove)
        {
            if (doc == null || control == null || attributesToMove == null)
                return null;

            string elementName = control.Name;
            string styleName = AspHelper.GetStyleName(doc, elementName);
            string styleCode = styleprops.GetStyleCode(attributesToMove);

            StyleDefinition styleDef = new StyleCssClassDefinition(doc, styleName, styleCode, elementName);
            return styleDef;
        }
        #endregion
        #region CreateAttributeDefinition
        protected AttributeDefinition CreateAttributeDefinition(string Value)
        {
            return new AttributeCssClassDefinition(Value);
        }
        #endregion

        #region GetIDName
        protected SourceRange GetIDNameRange(AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint)
        {
            if (attributeDef == null || NewAttributeSourcePoint == SourcePoint.Empty)
                return SourceRange.Empty;

            // Start location for the newly added attribute
            int line = NewAttributeSourcePoint.Line;
            int offset = NewAttributeSourcePoint.Offset + 10;
            
            // Create a source range for the class name
            return new SourceRange(line, offset, line, offset + attributeDef.Value.Length);
        }
        #endregion

        #region ServerControlHasStyleAttributes
        /// <summary>
        /// Returns true at the first attribute that styleprops recognizes; any single match is
        /// enough.
        /// </summary>
        private bool ServerControlHasStyleAttributes(ServerControlElement control)
        {
            if (control == null)
                return false;

            for (int i = 0; i < control.Attributes.Count; i++)
            {
                HtmlAttribute htmlAttribute = control.Attributes[i];
                if (htmlAttribute != null && styleprops.Contains(htmlAttribute.Name, htmlAttribute.Value))
                    return true;
            }

            return false;
        }
        #endregion
        #region HasCssClassAttribute
        private bool HasCssClassAttribute(ServerControlElement control)
        {
            if (control == null)
                return false;

            // Looks the attribute up by name; availability requires that no CssClass attribute is
            // present.
            return control.Attributes["CssClass"] != null;
        }
        #endregion
        #region ValidSelection
        private bool ValidSelection(ServerControlElement control, TextViewSelection selection)
        {
            if (control == null)
                return false;

            // Without a selection, all of the control's style attributes will move, so there is
            // nothing more to check.
            if (selection == null || !selection.Exists)
                return true;

            // A selection must lie inside the control and must yield at least one attribute to
            // move.
            if (!control.Range.Contains(selection.Range))
                return false;

            HtmlAttributeCollection attributesToMove = GetAttributesToMove(control, selection);
            return (attributesToMove != null && attributesToMove.Count > 0);
        }
        #endregion
        #region GetAttributesToMove
        /// <summary>
        /// Returns null, rather than an empty collection, when any attribute partly overlaps the
        /// selection. An attribute inside the selection that is not a style attribute also falls
        /// into the overlap test. Its start then lies strictly inside the selection unless it sits
        /// exactly on the selection's edge, so the whole selection is rejected.
        /// </summary>
        private HtmlAttributeCollection GetAttributesToMove(ServerControlElement control, TextViewSelection selection)
        {
            if (control == null || selection == null)
                return null;

            HtmlAttributeCollection attributesToMove = new HtmlAttributeCollection();

            for (int i = 0; i < control.Attributes.Count; i++)
            {
                HtmlAttribute htmlAttribute = control.Attributes[i];
                if (htmlAttribute == null)
                    continue;

                if (selection.Exists)
                {
                    if (selection.Range.Contains(htmlAttribute.Range) && styleprops.Contains(htmlAttribute.Name, htmlAttribute.Value))
                        attributesToMove.Add(htmlAttribute);
                    else
                    {
                        // Strict comparisons: an attribute whose start or end lies exactly on a
                        // selection boundary does not reject the selection.
                        if ((htmlAttribute.Range.Start > selection.Range.LogicalRange.Start && htmlAttribute.Range.Start < selection.Range.LogicalRange.End) ||
                            (htmlAttribute.Range.End > selection.Range.LogicalRange.Start && htmlAttribute.Range.End < selection.Range.LogicalRange.End))
                            return null;
                    }
                }
                else if (styleprops.Contains(htmlAttribute.Name, htmlAttribute.Value))
                    attributesToMove.Add(htmlAttribute);
            }

            return attributesToMove;
        }
        #endregion

        #region GetNewPropertiesTrimmed
        /// <summary>
        /// Splits the style text on ';', drops empty pieces and normalizes each "name : value"
        /// pair. For example, "width: 50px; color :red;" becomes ["width:50px", "color:red"], which
        /// is the form compared with existing selector values.
        /// </summary>
        private ArrayList GetNewPropertiesTrimmed(string styleValue)
        {
            string[] properties = styleValue.Split(new char[] { ';' });

            ArrayList newProperties = new ArrayList();

            for (int i = 0; i < properties.Length; i++)
            {
                string property = properties[i].Trim();
                if (property != string.Empty)
                {
                    // Style name and attribute value are grouped together by a ':' character.
                    // The style property is composed of a name/value pair: "width:50px"
                    string[] elem = (property.Split(new char[] { ':' }));
                    newProperties.Add(elem[0].Trim() + ":" + elem[1].Trim());
                }
            }

            return newProperties;
        }
        #endregion
        #region StyleDefinitionExists
        /// <summary>
        /// Returns the name of the first CSS selector whose values equal the new property list, or
        /// an empty string when the input is empty, no selectors exist or none matches.
        /// </summary>
        private string StyleDefinitionExists(string styleValue, SourceFile fileNode)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(styleValue) || fileNode == null)
                return string.Empty;

            ArrayList newProperties = GetNewPropertiesTrimmed(styleValue);
            if (newProperties == null || newProperties.Count == 0)
                return string.Empty;

            HtmlStyleDefinition en = AspHelper.GetStyleDefinition(fileNode);
            CssSelectorCollection selectors = AspHelper.GetCssSelectors(en);
            if (selectors == null || selectors.Count == 0)
                return string.Empty;

            foreach (CssSelector selector in selectors)
            {
                if (AspHelper.AreEqualArrayLists(AspHelper.GetSelectorValues(selector), newProperties))
                    return selector.Name;
            }

            return string.Empty;
        }
        #endregion

        #endregion Custom Methods
        #region Refactoring Event Handlers

        #region rpMoveStyleToCSS_CheckAvailability
        private void rpMoveStyleToCSS_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ServerControlElement control = GetServerControl(ea.Element);
            if (control == null)
                return;

            TextViewSelection textViewSelection = ea.TextView.Selection;

            // All four conditions must hold: the file has an HTML element, the control has no
            // CssClass, it has a style attribute, and the selection is valid.
            if (AspHelper.HasHtmlElement(control.FileNode) && !HasCssClassAttribute(control)
                && ServerControlHasStyleAttributes(control) && ValidSelection(control, textViewSelection))
            {
                // The hint shows one description for moving the selected attributes and another
                // for moving all of them.
                ea.HintText = textViewSelection.Exists ? UI.MoveStyleToCss.Description : UI.MoveStyleToCss.DescriptionAll;
                ea.Availability = RefactoringAvailability.FullyAvailable;
            }
        }
        #endregion

        #region rpMoveStyleToCSS_Apply
        /// <summary>
        /// Does the edits in a fixed order: delete the attributes, insert the CssClass attribute,
        /// then, only for a new class, insert the style and link the two names.
        /// </summary>
        private void rpMoveStyleToCSS_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            TextDocument document = ea.TextDocument;
            ServerControlElement control = GetServerControl(ea.Element);
            if (control == null)
                return;

            HtmlAttributeCollection attributesToMove = GetAttributesToMove(control, ea.TextView.Selection);
            if (attributesToMove == null || attributesToMove.Count == 0)
                return;

            StyleDefinition styleDef = CreateCssStyleDefinition(document, control, attributesToMove);
            if (styleDef == null)
                return;

            // Does this style already exist?
            string ExistName = StyleDefinitionExists(styleDef.StyleValue, ea.Element.FileNode);

            // Create a new style the CssClass attribute if there's no matching style
            string IDName = (!CodeRush.StrUtil.IsNullOrEmpty(ExistName)) ? ExistName : styleDef.StyleName;

            // The attribute value is either the existing selector's name or the newly generated
            // style name.
            AttributeDefinition attributeDef = CreateAttributeDefinition(IDName);
            if (attributeDef == null)
                return;

            // Start location for the newly added attribute
            SourcePoint NewAttributeSourcePoint = control.Attributes[0].Range.Start;

            // Remove the specified attributes
            this.DeleteAttributes(document, attributesToMove, ea.TextView.Selection);

            // Add a CssClass attribute to the control and select the attribute value
            document.InsertText(NewAttributeSourcePoint, attributeDef.AttributeString + " ");
            // Drops a marker at the insertion point.
            CodeRush.Markers.Drop(document, NewAttributeSourcePoint, MarkerStyle.Expanded, 0, false, true);

            // When an existing selector matches, no style is inserted and there is nothing to
            // link.
            if (!CodeRush.StrUtil.IsNullOrEmpty(ExistName))
                return;
            // The rename infrastructure can't handle CSS selectors, so the CSS class
            // needs to trim off the '.' prefix when preparing the name replacement.
            SourceRange idNameRange = GetIDNameRange(attributeDef, NewAttributeSourcePoint);
            // Binding keeps the class-name range in step while styleDef.Insert adds text to the
            // document.
            idNameRange.BindToCode(document);

            // Insert the style definition after the class attribute has been added
            styleDef.Insert();

            // Link the CssClass attribute value with the new style name
            ILinkedIdentifierList listToMove = AspHelper.CreateNewLIDList(document);
            if (listToMove == null)
            {
                // The binding is released even when no linked list could be created.
                idNameRange.RemoveBinding();
                return;
            }

            // Linking the attribute value with the style name makes an edit to one also change the
            // other.
            listToMove.Add(idNameRange);
            idNameRange.RemoveBinding();

            // Reparses so that the inserted style definition can be found by
            // GetStyleDefinitionRange.
            CodeRush.Source.ParseIfTextChanged();

            SourceFile fileNode = (SourceFile)CodeRush.Source.ActiveFileNode;
            if (fileNode == null)
                return;

            // Finds the new class's name in the parsed style block; if it cannot be located, the
            // attribute value stays unlinked.
            SourceRange styleDefRange = AspHelper.GetStyleDefinitionRange(StyleScopes.Class, fileNode, styleDef.StyleName, styleDef.CssClassIndicator, string.Empty);
            if (styleDefRange == SourceRange.Empty)
                return;

            listToMove.Add(styleDefRange);
            // Selects the new style name, which the user can then edit through the linked list.
            document.ActiveView.Select(styleDefRange);
            listToMove.Invalidate();
        }
        #endregion

        #region rpMoveStyleToCss_LanguageSupported
        private void rpMoveStyleToCss_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // The refactoring is offered only in languages that AspHelper identifies as ASP.
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }
        #endregion

        #region rpMoveStyleToCss_PreparePreview
        /// <summary>
        /// Repeats Apply's calculations but only marks the view: a strikethrough over what will be
        /// removed, an insert symbol, and code previews.
        /// </summary>
        private void rpMoveStyleToCss_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            ServerControlElement control = GetServerControl(ea.Element);
            if (control == null)
                return;

            HtmlAttributeCollection attributesToMove = GetAttributesToMove(control, ea.TextView.Selection);
            if (attributesToMove == null || attributesToMove.Count == 0)
                return;

            StyleDefinition styleDef = CreateCssStyleDefinition(ea.TextDocument, control, attributesToMove);
            if (styleDef == null)
                return;

            // Does this style already exist?
            string ExistName = StyleDefinitionExists(styleDef.StyleValue, ea.Element.FileNode);

            // Create a new style the CssClass attribute if there's no matching style
            string IDName = (!CodeRush.StrUtil.IsNullOrEmpty(ExistName)) ? ExistName : styleDef.StyleName;

            AttributeDefinition attributeDef = CreateAttributeDefinition(IDName);
            if (attributeDef == null)
                return;

            TextViewSelection selection = ea.TextView.Selection;
            if (selection.Exists)
            {
                ServerControlElement control2 = GetServerControl(attributesToMove[0]);
                // The strikethrough covers the selection clamped before the closing tag, without
                // the next-sibling trimming that DeleteAttributes applies.
                SourceRange strikethruRange = GetRangeWithoutClosingTag(control2, selection.Range);
                ea.AddStrikethrough(strikethruRange);
            }
            else
            {
                SourceRangeCollection attrRanges = GetAttributeRanges(attributesToMove);
                foreach (SourceRange attrRange in attrRanges)
                    ea.AddStrikethrough(attrRange);
            }

            // Start location for the newly added attribute
            SourcePoint NewAttributeSourcePoint = control.Attributes[0].Range.Start;

            ea.AddInsertSymbol(NewAttributeSourcePoint);

            // The style name exists, so skip the new style code preview
            if (CodeRush.StrUtil.IsNullOrEmpty(ExistName))
                ea.AddCodePreview(styleDef.PreviewPoint, styleDef.StyleCode.Trim());

            ea.AddCodePreview(NewAttributeSourcePoint, attributeDef.AttributeString);
        }
        #endregion

        #region GetAttributeRanges
        /// <summary>
        /// Collects each attribute's own range, without the extension to the next sibling used when
        /// deleting.
        /// </summary>
        private SourceRangeCollection GetAttributeRanges(HtmlAttributeCollection attributesToMove)
        {
            SourceRangeCollection ranges = new SourceRangeCollection();
            foreach (HtmlAttribute htmlAttribute in attributesToMove)
                ranges.Add(htmlAttribute.Range);

            return ranges;
        }
        #endregion

        #endregion Refactoring Event Handlers
    }
}
