/*
 * Adds a XAML refactoring that lifts a template assigned to a control property into a keyed
 * resource, then points the control at that resource through a StaticResource reference. CodeRush
 * calls the provider's CheckAvailability handler. It accepts the active tag only when the tag is
 * assigned to a property whose type derives from FrameworkTemplate, has no ResourceDictionary
 * ancestor, and is exactly covered by any selection. The Apply handler finds the property-element
 * tag and the template tag, and builds one FileChangeCollection holding both the control edit and
 * the resource insertion. It applies that collection as a single named change, then selects the
 * first linked identifier inside the control.
 */
namespace Refactor_ExtractionsXAML {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using DevExpress.Refactor.Core;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;

    using DevExpress.CodeRush.StructuralParser;
    using static DevExpress.Refactor.Core.UI;
    using DevExpress.ZenmeRix.Constants;
    using DevExpress.CodeRush.Core.Replacement;

    public class ExtractToXAMLTemplatePlugIn: StandardPlugIn {
        private IContainer components;
        /// <summary>
        /// The only refactoring provider here. Its display name, hint and description stay empty
        /// until InitializePlugIn runs LoadUserInterface.
        /// </summary>
        private RefactoringProvider rpExtractToXAMLTemplate;

        public ExtractToXAMLTemplatePlugIn() {
            InitializeComponent();
        }
        /// <summary>
        /// Disposing the container also disposes the provider, because InitializeComponent created
        /// the provider inside it.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the provider inside the container and wires its three event handlers, with the
        /// property settings bracketed by BeginInit/EndInit on both objects. The text properties
        /// are left empty here and filled from ExtractToXamlTemplate by LoadUserInterface.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            this.rpExtractToXAMLTemplate = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpExtractToXAMLTemplate)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.rpExtractToXAMLTemplate.ActionHintText = "";
            this.rpExtractToXAMLTemplate.AutoActivate = true;
            this.rpExtractToXAMLTemplate.AutoUndo = false;
            this.rpExtractToXAMLTemplate.Description = "";
            this.rpExtractToXAMLTemplate.ProviderName = "Extract to XAML Template";
            this.rpExtractToXAMLTemplate.Register = true;
            this.rpExtractToXAMLTemplate.SupportsAsyncMode = false;
            this.rpExtractToXAMLTemplate.LanguageSupported += new LanguageSupportedEventHandler(this.rpExtractToXAMLTemplate_LanguageSupported);
            this.rpExtractToXAMLTemplate.Apply += new ApplyRefactoringEventHandler(this.rpExtractToXAMLTemplate_Apply);
            this.rpExtractToXAMLTemplate.CheckAvailability += new CheckAvailabilityEventHandler(this.rpExtractToXAMLTemplate_CheckAvailability);
            ((ISupportInitialize)(this.rpExtractToXAMLTemplate)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Runs the base initialization first, then fills in the provider's user-visible text.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            LoadUserInterface();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        private void LoadUserInterface() {
            rpExtractToXAMLTemplate.DisplayName = ExtractToXamlTemplate.Name;
            rpExtractToXAMLTemplate.ActionHintText = ExtractToXamlTemplate.Name;
            rpExtractToXAMLTemplate.Description = ExtractToXamlTemplate.Description;
        }

        /// <summary>
        /// Resolves the XAML assignment the element represents, takes the property declared on its
        /// left side, and checks that the property's type descends from
        /// System.Windows.FrameworkTemplate. Any step that fails to resolve (no assignment, no left
        /// side, no property, no type) yields false.
        /// </summary>
        private bool IsFrameworkTemplate(HtmlElement element) {
            if(element == null)
                return false;
            IAssignmentExpression assignment = XamlResolvingHelper.FindXamlElement(element) as IAssignmentExpression;
            if(assignment == null || assignment.LeftSide == null)
                return false;
            IPropertyElement prop = assignment.LeftSide.GetDeclaration() as IPropertyElement;
            if(prop == null || prop.Type == null)
                return false;
            ITypeElement type = prop.Type.GetDeclaration() as ITypeElement;
            return (type != null) && (type.DescendsFrom("System.Windows.FrameworkTemplate"));
        }
        /// <summary>
        /// Returns the property-element tag that holds the template. A dotted name such as
        /// Button.Template is already that tag. An undotted tag maps to its parent, but only when
        /// it passes IsFrameworkTemplate; otherwise the result is null.
        /// </summary>
        private HtmlElement GetDotTemplateTag(HtmlElement element) {
            if(element == null)
                return null;
            if(element.Name.Contains("."))
                return element;
            else {
                return IsFrameworkTemplate(element) ? element.Parent as HtmlElement : null;
            }
        }
        /// <summary>
        /// The range runs from the tag's start to the next sibling's start, so whitespace between
        /// them is removed along with the tag. A last child stops at its own end, which leaves
        /// trailing whitespace in place. A null tag gives SourceRange.Empty.
        /// </summary>
        private SourceRange GetDotTemplateRemoveRange(HtmlElement dotTemplate) {
            if(dotTemplate == null)
                return SourceRange.Empty;
            SourcePoint start = dotTemplate.Range.Start;
            SourcePoint end;
            LanguageElement next = dotTemplate.NextSibling;
            if(next != null)
                end = next.Range.Start;
            else
                end = dotTemplate.Range.End;
            return new SourceRange(start, end);
        }
        /// <summary>
        /// Counterpart of GetDotTemplateTag: an undotted tag is the template itself. A dotted
        /// property element yields its first child, or null when that child is not an HtmlElement.
        /// </summary>
        private HtmlElement GetTemplateTag(HtmlElement element) {
            if(element == null)
                return null;
            if(!element.Name.Contains("."))
                return element;
            else
                return element.FirstChild as HtmlElement;

        }
        /// <summary>
        /// The element handed in may be a child node rather than a tag, so anything that is not an
        /// HtmlElement falls back to its parent tag.
        /// </summary>
        private HtmlElement GetActiveTag(LanguageElement element) {
            HtmlElement htmlElement = element as HtmlElement;
            if(htmlElement == null)
                htmlElement = element.Parent as HtmlElement;
            return htmlElement;
        }
        /// <summary>
        /// Having no selection imposes no constraint; an existing selection must match the active
        /// tag exactly.
        /// </summary>
        private bool GetAvailability(LanguageElement element, TextViewSelection selection) {
            if(element == null)
                return false;
            HtmlElement activeElement = GetActiveTag(element);
            if(activeElement == null)
                return false;

            if(!IsValidTarget(activeElement))
                return false;

            if(selection.Exists) {
                if(!IsValidSelection(activeElement, selection))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Accepts a selection that covers exactly the tag in either direction. A forward selection
        /// must equal the range. A backward one, whose start lies after its end, must have the two
        /// ends swapped.
        /// </summary>
        private bool IsValidSelection(HtmlElement target, TextViewSelection selection) {
            if((target == null) || (selection == null))
                return false;
            if(selection.Range.StartPrecedesEnd)
                return (target.Range == selection.Range);
            return (target.Range.Start == selection.Range.End) && (target.Range.End == selection.Range.Start);
        }

        /// <summary>
        /// Walks up the ancestors until it reaches the SourceFile node, comparing names exactly.
        /// Any template already nested under a ResourceDictionary is therefore rejected.
        /// </summary>
        private HtmlElement GetParentResourceDictionary(HtmlElement target) {
            if(target == null)
                return null;
            LanguageElement element = target;
            while((element != null) && (!(element is SourceFile))) {
                if(element.Name == "ResourceDictionary")
                    return element as HtmlElement;
                element = element.Parent;
            }
            return null;
        }
        private bool IsValidTarget(HtmlElement target) {
            if(target == null)
                return false;
            if(!IsFrameworkTemplate(target))
                return false;
            if(GetParentResourceDictionary(target) != null)
                return false;
            return true;
        }
        /// <summary>
        /// The property element must belong to a file with a non-empty name, which becomes the
        /// target of every FileChange. It must also have a parent tag, which is treated as the
        /// control.
        /// </summary>
        private void Apply(HtmlElement dotTemplate, HtmlElement template) {
            if((dotTemplate == null) || (template == null) || (dotTemplate.FileNode == null))
                return;
            string controlTemplate = dotTemplate.FileNode.Name;
            if(string.IsNullOrEmpty(controlTemplate))
                return;
            HtmlElement control = dotTemplate.Parent as HtmlElement;
            if(control == null)
                return;
            string templateName = GetTemplateName(control, template);
            FileChangeCollection changes = new FileChangeCollection();

            // Both edits go into one collection and are applied together below. They share the
            // same templateName, so the StaticResource reference matches the new x:Key.
            AddTemplateAttributeToControl(control, dotTemplate, templateName, controlTemplate, changes);
            MoveTemplateToResourceSection(template, templateName, controlTemplate, changes);

            // The control's range is bound to the active document before the changes are applied.
            // Afterwards it bounds the search for linked identifiers produced by the MultiLink
            // name.
            SourceRange range = control.Range;
            range.BindToCode(CodeRush.Documents.ActiveTextDocument);
            XamlHelper.ApplyChanges(changes, this.rpExtractToXAMLTemplate.DisplayName);

            IList<ILinkedIdentifier> linksIdentifiers = CodeRush.LinkedIdentifiers.Find(CodeRush.Documents.ActiveTextDocument, range);
            if(linksIdentifiers == null || linksIdentifiers.Count == 0)
                return;
            SourceRange identifierRange = linksIdentifiers[0].Range;
            // Selects the first linked identifier from end to start, which is the backward form
            // that IsValidSelection also accepts.
            CodeRush.Documents.ActiveTextView.Selection.Set(identifierRange.End, identifierRange.Start);
        }
        /// <summary>
        /// Works on a clone carrying x:Key, so the parsed template node is left unchanged. An
        /// existing resource dictionary receives the clone at the end of its inner range. Otherwise
        /// GenerateResourceDictionary wraps the clone and picks the insertion point. Nothing is
        /// added when no point is found.
        /// </summary>
        private void MoveTemplateToResourceSection(HtmlElement controlTemplate, string templateName, string file, FileChangeCollection changes) {
            if((controlTemplate == null) || (changes == null) || (string.IsNullOrEmpty(templateName)) || (string.IsNullOrEmpty(file)))
                return;
            HtmlElement template = (HtmlElement)controlTemplate.Clone();
            template.AddAttribute("x:Key", templateName);
            HtmlElement resources = XamlHelper.GetResourceDictionary(file);
            SourcePoint insertionPoint = SourcePoint.Empty;
            if(resources != null)
                insertionPoint = resources.InnerRange.End;
            else
                template = GenerateResourceDictionary(file, template, out insertionPoint);
            if((template == null) || (insertionPoint.IsEmpty))
                return;
            string code = CodeRush.Language.GenerateElement(template);
            code = CodeRush.StrUtil.RemoveLastLineTerminator(code);
            FileChange change = new FileChange(file, new SourceRange(insertionPoint), code);
            changes.Add(change);
        }
        /// <summary>
        /// Wraps the template in a new ResourceDictionary. If the file has a class resources
        /// element, the dictionary goes at the end of that element's inner range. Otherwise the
        /// wrapping continues in GenerateClassResources.
        /// </summary>
        private HtmlElement GenerateResourceDictionary(string file, HtmlElement node, out SourcePoint insertionPoint) {
            insertionPoint = SourcePoint.Empty;
            if(string.IsNullOrEmpty(file) || (node == null))
                return null;
            HtmlElement resources = new HtmlElement();
            resources.Name = "ResourceDictionary";
            resources.HasCloseTag = true;
            resources.AddNode(node);
            HtmlElement classResources = XamlHelper.GetClassResourcesElement(file);
            if(classResources != null) {
                insertionPoint = classResources.InnerRange.End;
                return resources;
            }
            return GenerateClassResources(file, resources, out insertionPoint);
        }
        /// <summary>
        /// Builds a property element named after the root class element (a root Window gives
        /// Window.Resources) that holds the dictionary. It is inserted at the start of the class
        /// element's inner range. Returns null when the file has no class element, which cancels
        /// the insertion.
        /// </summary>
        private HtmlElement GenerateClassResources(string file, HtmlElement node, out SourcePoint insertionPoint) {
            insertionPoint = SourcePoint.Empty;
            if(string.IsNullOrEmpty(file) || (node == null))
                return null;
            HtmlElement classElement = XamlHelper.GetClassElement(file);
            if(classElement == null)
                return null;
            HtmlElement result = new HtmlElement();
            result.Name = string.Format("{0}.Resources", classElement.Name);
            result.HasCloseTag = true;
            result.AddNode(node);
            insertionPoint = classElement.InnerRange.Start;
            return result;
        }
        /// <summary>
        /// With one child or none, the whole control is regenerated by ReplaceControlTag. Otherwise
        /// the property element is removed, and an attribute named after the text following the dot
        /// (Template for Button.Template) is inserted right after the control's name.
        /// </summary>
        private void AddTemplateAttributeToControl(HtmlElement control, HtmlElement dotTemplate, string templateName, string file, FileChangeCollection changes) {
            if(control == null || dotTemplate == null || changes == null || string.IsNullOrEmpty(templateName) || string.IsNullOrEmpty(file))
                return;
            if(control.NodeCount <= 1) {
                ReplaceControlTag(control, dotTemplate, templateName, file, changes);
                return;
            }
            SourceRange removeRange = GetDotTemplateRemoveRange(dotTemplate);
            FileChange removeDotTemplateChange = new FileChange(file, removeRange, string.Empty);
            changes.Add(removeDotTemplateChange);
            HtmlAttribute attribute = new HtmlAttribute();
            attribute.Name = dotTemplate.Name.Split(new char[] { '.' })[1];
            // This value carries its own double quotes, unlike the unquoted value that
            // ReplaceControlTag passes to AddAttribute.
            attribute.Value = string.Format("\"{{StaticResource {0}}}\"", templateName);
            string code = CodeRush.Language.GenerateElement(attribute);
            FileChange addAttributeChange = new FileChange(file, new SourceRange(control.NameRange.End), code);
            changes.Add(addAttributeChange);
        }
        /// <summary>
        /// Mutates the parsed control node by adding the attribute and marking it as an empty tag,
        /// then regenerates it to replace the control's entire range. A property element with no
        /// dot falls back to the Template property.
        /// </summary>
        private void ReplaceControlTag(HtmlElement control, HtmlElement dotTemplate, string templateName, string file, FileChangeCollection changes) {
            if(control == null || dotTemplate == null || changes == null || string.IsNullOrEmpty(templateName) || string.IsNullOrEmpty(file))
                return;
            string[] propertyValue = dotTemplate.Name.Split(new char[] { '.' });
            string property = propertyValue.Length > 1 ? propertyValue[1] : "Template";
            control.AddAttribute(property, String.Format("{{StaticResource {0}}}", templateName));
            control.IsEmptyTag = true;
            string code = CodeRush.Language.GenerateElement(control);
            code = CodeRush.StrUtil.RemoveLastLineTerminator(code);
            FileChange replaceChange = new FileChange(file, control.Range, code);
            changes.Add(replaceChange);
        }
        /// <summary>
        /// Example: a control named Button with a template named ControlTemplate gives the base
        /// ButtonControlTemplate, which GetUniqueXKey makes unique within the control's file before
        /// MultiLink wraps it. A null control gives an empty name, and then both edit methods do
        /// nothing. The template must not be null.
        /// </summary>
        private string GetTemplateName(HtmlElement control, HtmlElement template) {
            if(control == null)
                return string.Empty;
            return TextCommands.MultiLink(XamlHelper.GetUniqueXKey(control.Name + template.Name, control.FileNode));
        }

        private void rpExtractToXAMLTemplate_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Only the "XAML" language ID enables the provider.
            ea.Handled = ea.LanguageID == "XAML";
        }

        private void rpExtractToXAMLTemplate_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = GetAvailability(ea.Element, ea.Selection);
        }

        private void rpExtractToXAMLTemplate_Apply(object sender, ApplyContentEventArgs ea) {
            HtmlElement htmlElement = GetActiveTag(ea.Element);
            if(htmlElement == null)
                return;
            Apply(GetDotTemplateTag(htmlElement), GetTemplateTag(htmlElement));
        }
    }
}
