/*
 * Offers an ASP.NET refactoring that, when the caret sits in a server-side input control and
 * nothing is selected, lists five validator kinds and inserts a self-closing asp validator right
 * after that control. CheckAvailability accepts either a runat="server" HTML input or a server
 * control whose type carries ValidationPropertyAttribute, which it checks by loading the control's
 * assembly through reflection. It also stores the insertion point in _InsertionPoint.
 * PreparePreview and Apply then build the same validator through CreateValidator, render it as
 * text with GenerateValidatorCode, and show or insert it at that stored point. Both therefore rely
 * on CheckAvailability having run first for the same element.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using System.Web.UI;
using System.Reflection;
using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;

namespace Refactor_AddValidator
{
    /// <summary>
    /// Plug-in hosting a single code provider whose four handlers are wired in InitializeComponent
    /// and share the _InsertionPoint field.
    /// </summary>
    public class Refactor_AddValidator : StandardPlugIn
    {
        // Constants
        const string STR_SystemWebFullName = "System.Web, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";

        // ZenmeRix-generated fields
        #region Component Designer generated code
        private CodeProvider rpAddValidator;
        private System.ComponentModel.IContainer components;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Make your initialization calls here
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
            // Clean up any initializations here
        }

        /// <summary>
        /// Creates the provider, sets its default texts and flags, and subscribes the handlers;
        /// LoadUserInterfaceText later overwrites the description and action hint set here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            rpAddValidator = new DevExpress.CodeRush.Core.CodeProvider(components);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddValidator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpAddValidator
            // 
            this.rpAddValidator.ActionHintText = "";
            this.rpAddValidator.AutoActivate = true;
            this.rpAddValidator.AutoUndo = true;
            this.rpAddValidator.Description = "$Adds a selected Validator to the active input control.";
            this.rpAddValidator.ProviderName = "Add Validator";
            this.rpAddValidator.Register = true;
            this.rpAddValidator.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpAddValidator_CheckAvailability);
            this.rpAddValidator.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpAddValidator_PreparePreview);
            this.rpAddValidator.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpAddValidator_LanguageSupported);
            this.rpAddValidator.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpAddValidator_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddValidator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        // Constructors
        private string CompareValidatorHintText = "$Adds a validator to compare the value entered to the value of another input control or to a fixed value using a specified comparison operator (<, =, >, etc.).";
        /// <summary>
        /// These hint strings are only defaults: LoadUserInterfaceText replaces each of them, and
        /// CheckAvailability passes them as the hints of the submenu items.
        /// </summary>
        private string CustomValidatorHintText = "$Adds a validator to check the value entered using custom validation code placed in a callback method.";
        private string RangeValidatorHintText = "$Adds a validator to ensure the value entered falls between the specified lower and upper bounds (of numbers, characters, or dates).";
        private string RegularExpressionValidatorHintText = "$Adds a validator to ensure the value entered matches the specified regular expression pattern.";
        private string RequiredFieldValidatorHintText = "$Adds a validator to prevent the user from skipping over this control.";
        public Refactor_AddValidator()
        {
            // Required by Designer
            InitializeComponent();

            // Must follow InitializeComponent, because it writes to rpAddValidator, which
            // InitializeComponent creates.
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Takes the provider's display name, description and action hint, plus the five submenu
        /// hints, from the shared UI resources; the display name also serves as the action hint.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpAddValidator.Description = DevExpress.Refactor.Core.UI.AddValidator.Description;
            rpAddValidator.DisplayName = DevExpress.Refactor.Core.UI.AddValidator.Name;
            rpAddValidator.ActionHintText = DevExpress.Refactor.Core.UI.AddValidator.Name;

            CompareValidatorHintText = DevExpress.Refactor.Core.UI.AddValidator.CompareValidatorHintText;
            CustomValidatorHintText = DevExpress.Refactor.Core.UI.AddValidator.CustomValidatorHintText;
            RangeValidatorHintText = DevExpress.Refactor.Core.UI.AddValidator.RangeValidatorHintText;
            RegularExpressionValidatorHintText = DevExpress.Refactor.Core.UI.AddValidator.RegularExpressionValidatorHintText;
            RequiredFieldValidatorHintText = DevExpress.Refactor.Core.UI.AddValidator.RequiredFieldValidatorHintText;
        }

        /// <summary>
        /// Returns the tag prefix before the first colon of the control's name, e.g. "asp:TextBox"
        /// gives "asp"; a null control, an empty name or a name without a colon yields an empty
        /// string.
        /// </summary>
        private string GetPrefix(ServerControlElement control)
        {
            if (control != null)
            {
                string name = control.Name;
                if (!CodeRush.StrUtil.IsNullOrEmpty(name))
                {
                    // Check for prefix.
                    int pos = name.IndexOf(":");
                    if (pos != -1)
                    {
                        return name.Substring(0, pos);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the part after the first colon, or the whole name when there is no colon, e.g.
        /// "asp:TextBox" and "TextBox" both give "TextBox"; a null control or empty name yields an
        /// empty string.
        /// </summary>
        private string GetType(ServerControlElement control)
        {
            if (control == null)
            {
                return string.Empty;
            }

            string name = control.Name;
            if (!CodeRush.StrUtil.IsNullOrEmpty(name))
            {
                // Check for prefix.
                int pos = name.IndexOf(":");
                if (pos != -1)
                {
                    return name.Substring(pos + 1);
                }
                else
                {
                    return name;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Treats a type as an input control when it, or a base class (inherit is true), carries
        /// ValidationPropertyAttribute; the assembly is loaded by name and the type is looked up
        /// without throwing.
        /// </summary>
        private bool HasValidationPropertyAttribute(string assemblyName, string controlType)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(assemblyName) ||
                CodeRush.StrUtil.IsNullOrEmpty(controlType))
            {
                return false;
            }

            Type type;
            try
            {
                Assembly assembly = Assembly.Load(assemblyName);
                if (assembly == null)
                {
                    return false;
                }

                // ignoreCase is true, so the type name matches regardless of letter case.
                type = assembly.GetType(controlType, false, true);
                if (type == null)
                {
                    return false;
                }

                if (type.GetCustomAttributes(typeof(ValidationPropertyAttribute), true).Length == 0)
                {
                    return false;
                }
            }
            catch
            {
                // Load failures, such as an unknown assembly name, are swallowed, so the
                // availability check just reports no input control.
                return false;
            }
            return true;
        }

        private bool IsAspInputControl(string assemblyName, string controlType)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(assemblyName) ||
                CodeRush.StrUtil.IsNullOrEmpty(controlType))
            {
                return false;
            }

            return HasValidationPropertyAttribute(assemblyName, controlType);
        }

        /// <summary>
        /// Every Register directive whose prefix matches (ignoring case) is checked until one of
        /// them yields an input control.
        /// </summary>
        private bool IsCustomInputControl(ServerControlElement control)
        {
            if (control == null)
            {
                return false;
            }
            // Prefix and type come from the tag name, e.g. "uc:MyBox" gives prefix "uc" and type
            // "MyBox".
            string prefix = GetPrefix(control);
            string type = GetType(control);

            // Search register directives.
            foreach (RegisterDirective directive in AspHelper.GetRegisterDirectives(control.FileNode))
            {
                if (string.Compare(directive.TagPrefix, prefix, true) == 0)
                {
                    // The full type name is the directive's Namespace plus "." plus the tag type,
                    // e.g. "My.Controls" and "MyBox" give "My.Controls.MyBox", looked up in the
                    // directive's Assembly.
                    if (HasValidationPropertyAttribute(directive.Assembly, directive.Namespace + "." + type))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the element, or failing that its direct parent, so a child such as an attribute
        /// still resolves to its tag. The tag needs runat="server" (any case) and an ID, and must
        /// be a select, textarea or fileupload tag, or an input whose type is file, password or
        /// text; e.g. &lt;input type="checkbox" runat="server" id="x"&gt; returns false.
        /// </summary>
        private bool IsHtmlInputControl(LanguageElement element)
        {
            if (element == null)
            {
                return false;
            }
            HtmlElement htmlControl = element as HtmlElement;
            if (htmlControl == null)
            {
                htmlControl = element.Parent as HtmlElement;
                if (htmlControl == null)
                {
                    return false;
                }
            }
            HtmlAttribute runatAttribute = htmlControl.Attributes["runat"];
            if (runatAttribute == null)
            {
                return false;
            }
            if (string.Compare(runatAttribute.Value, "server", true) != 0)
            {
                return false;
            }
            if (!AspHelper.HasIDAttribute(htmlControl))
            {
                return false;
            }
            string[] htmlInputControlsNoType = { "select", "textarea", "fileupload" };
            foreach (string controlInputName in htmlInputControlsNoType)
            {
                if (string.Compare(htmlControl.Name, controlInputName, true) == 0)
                {
                    return true;
                }
            }

            string[] htmlInputControls = { "file", "password", "text" };
            // An input tag without a type attribute falls through and returns false.
            if (string.Compare(htmlControl.Name, "input", true) == 0)
            {
                HtmlAttribute typeAttribute = htmlControl.Attributes["type"];
                if (typeAttribute != null)
                {
                    foreach (string controlInputType in htmlInputControls)
                    {
                        if (string.Compare(typeAttribute.Value, controlInputType, true) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the server control at the element or at its caret-containing parent and requires
        /// an id attribute. The prefix then decides the check: "asp" controls are looked up in
        /// System.Web.UI.WebControls, and any other prefix goes through the page's Register
        /// directives.
        /// </summary>
        private bool IsServerInputControl(LanguageElement element)
        {
            if (element == null)
            {
                return false;
            }
            // Is this the server control?
            ServerControlElement serverControl = GetServerControl(element);
            if (serverControl == null)
            {
                return false;
            }

            // Has the id attribute?
            if (serverControl.Attributes["id"] == null)
            {
                return false;
            }

            string prefix = GetPrefix(serverControl);
            string type = GetType(serverControl);

            // From VS2008 on, the full display name in STR_SystemWebFullName is used instead of
            // the bare name, so Assembly.Load resolves System.Web by its full identity.
            string systemWebFullName = "System.Web";
            if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008))
			{
				systemWebFullName = STR_SystemWebFullName;
			}

            // The "asp" prefix is compared case-insensitively, so any casing is treated as a
            // standard control.
            if (string.Compare(prefix, "asp", true) == 0)
            {
                // Is .NET Input Control?
                return IsAspInputControl(systemWebFullName, "System.Web.UI.WebControls." + type);
            }
            else
            {
                // Is third-party Input Control? 
                return IsCustomInputControl(serverControl);
            }
        }

        /// <summary>
        /// Returns the direct parent only when it is a ServerControlElement whose range contains
        /// the current caret; grandparents are never examined.
        /// </summary>
        private ServerControlElement GetParentServerControl(LanguageElement element)
        {
            if (element == null)
            {
                return null;
            }
            SourcePoint cursor = CodeRush.Caret.SourcePoint;
            // Check Parent
            ServerControlElement parent = element.Parent as ServerControlElement;
            if (parent != null)
            {
                if (parent.Range.Contains(cursor))
                {
                    return parent;
                }
            }
            return null;
        }

        /// <summary>
        /// Prefers the element itself, with no caret check, and otherwise falls back to a parent
        /// under the caret; returns null when neither is a server control.
        /// </summary>
        private ServerControlElement GetServerControl(LanguageElement element)
        {
            if (element == null)
            {
                return null;
            }

            // Check Self
            ServerControlElement self = element as ServerControlElement;
            if (self != null)
            {
                return self;
            }

            // Check Parent
            return GetParentServerControl(element);
        }

        /// <summary>
        /// Returns the element or its direct parent as an HtmlElement, without checking runat, id
        /// or caret position; returns null if neither is one.
        /// </summary>
        private HtmlElement GetHtmlServerControl(LanguageElement element)
        {
            if (element == null)
            {
                return null;
            }

            // Check Self
            HtmlElement self = element as HtmlElement;
            if (self == null)
            {
                self = element.Parent as HtmlElement;
            }

            return self;
        }

        /// <summary>
        /// Adds attributes in a fixed order: id, ControlToValidate, the type-specific ones,
        /// ErrorMessage, then runat. Returns without adding anything if any argument is null or
        /// empty. Tag names match case-insensitively, and RequiredFieldValidator gets no extra
        /// attributes.
        /// </summary>
        private void SetValidatorAttributes(ServerControlElement validator, string tagName, string newValidatorID, string controlToValidateID, bool isPreview)
        {
            if (validator == null ||
                CodeRush.StrUtil.IsNullOrEmpty(tagName) ||
                CodeRush.StrUtil.IsNullOrEmpty(newValidatorID) ||
                CodeRush.StrUtil.IsNullOrEmpty(controlToValidateID))
            {
                return;
            }

            // Add Attributes
            if (!isPreview)
            {
                // Add caret in new slot ID
                newValidatorID = DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor + DevExpress.ZenmeRix.Constants.TextCommands.Field(newValidatorID) + DevExpress.ZenmeRix.Constants.TextCommands.Caret;
            }
            // Outside preview, the id has been wrapped in the BlockAnchor, Field and Caret text
            // commands, so the inserted ID becomes an editable field; the preview shows the plain
            // ID.
            validator.AddAttribute("id", newValidatorID);
            validator.AddAttribute("ControlToValidate", controlToValidateID);

            if (string.Compare(tagName, "CompareValidator", true) == 0)
            {
                // ControlToCompare defaults to the validated control's own ID, wrapped as an
                // editable field outside preview.
                string controlToCompare = isPreview ? controlToValidateID : DevExpress.ZenmeRix.Constants.TextCommands.Field(controlToValidateID);
                validator.AddAttribute("ControlToCompare", controlToCompare);
            }
            if (string.Compare(tagName, "RangeValidator", true) == 0)
            {
                // RangeValidator defaults to Type "String" with empty bounds, and each of these
                // becomes a field on Apply.
                validator.AddAttribute("Type", isPreview ? "String" : DevExpress.ZenmeRix.Constants.TextCommands.Field("String"));
                validator.AddAttribute("MinimumValue", isPreview ? string.Empty : DevExpress.ZenmeRix.Constants.TextCommands.Field(string.Empty));
                validator.AddAttribute("MaximumValue", isPreview ? string.Empty : DevExpress.ZenmeRix.Constants.TextCommands.Field(string.Empty));
            }
            if (string.Compare(tagName, "CustomValidator", true) == 0)
            {
                validator.AddAttribute("ClientValidationFunction", isPreview ? string.Empty : DevExpress.ZenmeRix.Constants.TextCommands.Field(string.Empty));
                validator.AddAttribute("OnServerValidate", isPreview ? string.Empty : DevExpress.ZenmeRix.Constants.TextCommands.Field(string.Empty));
            }
            if (string.Compare(tagName, "RegularExpressionValidator", true) == 0)
            {
                string controlToCompare = isPreview ? string.Empty : DevExpress.ZenmeRix.Constants.TextCommands.Field(string.Empty);
                validator.AddAttribute("ValidationExpression", controlToCompare);
            }

            // ErrorMessage defaults to the tag name, e.g. "RangeValidator".
            validator.AddAttribute("ErrorMessage", isPreview ? tagName : DevExpress.ZenmeRix.Constants.TextCommands.Field(tagName));

            //Runat
            validator.AddAttribute("runat", "server");
        }

        /// <summary>
        /// Builds a detached, self-closing validator element for the control under the element. The
        /// ID to validate comes from the server control if one is found, otherwise from the HTML
        /// element or its parent. The validator's own ID comes from AspHelper.GetUniqueID for this
        /// file and tagName.
        /// </summary>
        private ServerControlElement CreateValidator(LanguageElement element, string tagName, bool isPreview)
        {
            if (element == null ||
                CodeRush.StrUtil.IsNullOrEmpty(tagName))
            {
                return null;
            }

            // Get Existent ID Or GetUniqueID
            string controlToValidateID = string.Empty;
            ServerControlElement serverControl = GetServerControl(element);
            if (serverControl != null)
            {
                controlToValidateID = serverControl.Attributes["id"].Value;
            }
            else
            {
                HtmlElement htmlControl = GetHtmlServerControl(element);
                controlToValidateID = htmlControl.Attributes["id"].Value;
            }

            // Create ServerControlElement with type tagName 
            ServerControlElement validator = new ServerControlElement();

            // The prefix is always "asp", even when the validated control is an HTML or
            // third-party control.
            validator.Name = "asp:" + tagName;
            validator.IsEmptyTag = true;

            // Add attributes
            string unicID = AspHelper.GetUniqueID(element.FileNode, tagName);
            SetValidatorAttributes(validator, tagName, unicID, controlToValidateID, isPreview);
            return validator;
        }

        /// <summary>
        /// Renders the element with an HTML element builder for the active language, then strips
        /// the final line terminator so inserting it adds no trailing line break.
        /// </summary>
        private string GenerateValidatorCode(ServerControlElement validator, String activeLanguage)
        {
            if (validator == null ||
                CodeRush.StrUtil.IsNullOrEmpty(activeLanguage))
            {
                return string.Empty;
            }
            ElementBuilder builder = ElementBuilderFactory.CreateElementBuilder(ParserLanguageID.HTML);
            builder.AddNode(null, validator);
            string code = builder.GenerateCode(activeLanguage);
            return CodeRush.StrUtil.RemoveLastLineTerminator(code);
        }

        /// <summary>
        /// Set by CheckAvailability and read by PreparePreview and Apply, so those handlers use the
        /// position computed by the most recent availability check.
        /// </summary>
        SourcePoint _InsertionPoint;

        /// <summary>
        /// Returns the end of the server control (the element itself or its caret-containing
        /// parent), otherwise the end of the HTML element or its parent, so the validator goes
        /// directly after the validated control.
        /// </summary>
        private SourcePoint GetInsertionPoint(LanguageElement element)
        {
            if (element == null)
            {
                return SourcePoint.Empty;
            }

            // Is this a runat server element? (inside an input control)
            ServerControlElement serverControl = GetServerControl(element);
            if (serverControl != null)
            {
                return serverControl.Range.End;
            }
            // Is this an HTML server control?
            return GetHtmlServerControl(element).Range.End;
        }

        /// <summary>
        /// Offered only when nothing is selected, the element is a server or HTML input control,
        /// and the file is not a Razor file. Each submenu item uses the validator tag name as both
        /// its name and its text, and that name reaches CreateValidator as tagName.
        /// </summary>
        private void rpAddValidator_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            TextViewSelection sel = ea.TextView.Selection;
            if (sel != null && sel.Exists)
            {
                return;
            }

            if (!IsServerInputControl(ea.Element) &&
                !IsHtmlInputControl(ea.Element))
            {
                return;
            }
            // Do not provide it if RazorFile
            if (ea.Element != null && SourceModelUtils.IsRazorFile(ea.Element.FileNode))
            {
                return;
            }

            // Offer available menu options
            ea.AddSubMenuItem("CompareValidator", "CompareValidator", CompareValidatorHintText);
            ea.AddSubMenuItem("CustomValidator", "CustomValidator", CustomValidatorHintText);
            ea.AddSubMenuItem("RangeValidator", "RangeValidator", RangeValidatorHintText);
            ea.AddSubMenuItem("RegularExpressionValidator", "RegularExpressionValidator", RegularExpressionValidatorHintText);
            ea.AddSubMenuItem("RequiredFieldValidator", "RequiredFieldValidator", RequiredFieldValidatorHintText);

            // Stored here because Apply and PreparePreview read it instead of computing it again.
            _InsertionPoint = GetInsertionPoint(ea.Element);

            ea.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// Builds the validator with text commands embedded, moves the caret to the stored point
        /// and inserts the code there as a text expansion, prefixed by FinalTarget.
        /// </summary>
        private void rpAddValidator_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            SubMenuItem selected = ea.SelectedSubMenuItem;
            if (selected == null ||
                CodeRush.StrUtil.IsNullOrEmpty(selected.Name))
            {
                return;
            }

            // Create Validator
            ServerControlElement validator = CreateValidator(ea.Element, selected.Name, false);
            if (validator == null)
            {
                return;
            }

            string validatorCode = GenerateValidatorCode(validator, ea.ActiveLanguage);
            if (CodeRush.StrUtil.IsNullOrEmpty(validatorCode))
            {
                return;
            }
            TextDocument document = ea.TextDocument;

            CodeRush.Caret.MoveTo(_InsertionPoint);
            SourcePoint newInsertionPoint = _InsertionPoint.Clone();
            newInsertionPoint.Offset += validatorCode.Length;
            // Inserting through the text-expansion engine lets it process the Field, BlockAnchor
            // and Caret commands that SetValidatorAttributes embedded.
            CodeRush.TextExpansions.Insert(document, _InsertionPoint, DevExpress.ZenmeRix.Constants.TextCommands.FinalTarget + validatorCode);
        }

        /// <summary>
        /// Builds the same validator with isPreview true, so plain values replace the field
        /// commands, and shows its text at the stored insertion point.
        /// </summary>
        private void rpAddValidator_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            SubMenuItem selected = ea.SelectedSubMenuItem;
            if (selected == null)
            {
                return;
            }
            if (CodeRush.StrUtil.IsNullOrEmpty(selected.Name))
            {
                return;
            }

            // Create Validator
            ServerControlElement validator = CreateValidator(ea.Element, selected.Name, true);

            string validatorCode = GenerateValidatorCode(validator, ea.ActiveLanguage);

            ea.AddCodePreview(_InsertionPoint, validatorCode);
        }

        private void rpAddValidator_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Handle 'Asp' and 'Razor' languages
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }
    }
}
