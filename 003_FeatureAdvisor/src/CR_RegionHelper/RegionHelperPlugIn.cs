/*
 * Adds two CodeRush actions: one wraps the member at the caret in a region directive, the other
 * toggles the collapsed state of the region at the caret. InitializeComponent wires the actions'
 * Execute and CheckAvailability handlers. The availability check and the create command both
 * resolve their target through GetActiveMember, so the command is offered only when there is a
 * member to wrap. The create command builds the region caption from that member, inserts the
 * header and footer lines as one undo step, then points the action hint at the caret.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace CR_RegionHelper {
    public class RegionHelperPlugIn : StandardPlugIn {
        private DevExpress.CodeRush.Core.Action cmdRegionAutoCreate;
        private ActionHint actHntAutoRegion;
        private DevExpress.CodeRush.Core.Action actToggleRegion;
        private System.ComponentModel.IContainer components;

        public RegionHelperPlugIn() {
            InitializeComponent();
        }
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegionHelperPlugIn));
            this.cmdRegionAutoCreate = new DevExpress.CodeRush.Core.Action(this.components);
            this.actHntAutoRegion = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.actToggleRegion = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cmdRegionAutoCreate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntAutoRegion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleRegion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cmdRegionAutoCreate
            // 
            this.cmdRegionAutoCreate.ActionName = "RegionAutoCreate";
            this.cmdRegionAutoCreate.ButtonText = "Region Auto Create";
            this.cmdRegionAutoCreate.CommonMenu = default(DevExpress.CodeRush.Menus.VsCommonBar);
            this.cmdRegionAutoCreate.Description = "Creates a region around the active method or property";
            this.cmdRegionAutoCreate.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdRegionAutoCreate.Execute += new CommandExecuteEventHandler(this.cmdRegionAutoCreate_Execute);
            this.cmdRegionAutoCreate.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdRegionAutoCreate_CheckAvailability);
            // 
            // actHntAutoRegion
            // 
            this.actHntAutoRegion.Color = System.Drawing.Color.IndianRed;
            this.actHntAutoRegion.DisplayLimit = ((byte)4);
            this.actHntAutoRegion.Distance = 75;
            this.actHntAutoRegion.Feature = "Regions";
            this.actHntAutoRegion.OptionsPath = null;
            this.actHntAutoRegion.ResetDisplayCountOnStartup = false;
            this.actHntAutoRegion.Text = "Auto Region";
            // 
            // actToggleRegion
            // 
            this.actToggleRegion.ActionName = "ToggleRegion";
            this.actToggleRegion.CommonMenu = default(DevExpress.CodeRush.Menus.VsCommonBar);
            this.actToggleRegion.Description = "Toggles the collapsed state of the currently active region.";
            this.actToggleRegion.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.actToggleRegion.Execute += new CommandExecuteEventHandler(this.actToggleRegion_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.cmdRegionAutoCreate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntAutoRegion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleRegion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        /// <summary>
        /// Example: for a member with a generic modifier, the caption is its name followed by the
        /// generated modifier text with the final line terminator cut off; any other element gives
        /// just its name.
        /// </summary>
        private string GetRegionCaption(LanguageElement element) {
            // builds the region name from the element name plus its generic modifier, if any.
            if (element == null)
                return string.Empty;

            string text = element.Name;
            Member member = element as Member;
            if (member != null && member.GenericModifier != null) {
                GenericModifier modifierClone = (GenericModifier)member.GenericModifier.Clone();
                string modifier = CodeRush.Language.GenerateElement(modifierClone);
                // Remove final CrLf
                text += CodeRush.StrUtil.RemoveLastLineTerminator(modifier);
            }
            return text;
        }

        /// <summary>
        /// The active method, property or event is returned as is; otherwise the caret element is
        /// mapped to what its XML doc comment, attribute section or support element targets, and
        /// kept only if that is a property, method or event.
        /// </summary>
        private LanguageElement GetActiveMember() {
            LanguageElement element = CodeRush.Source.ActiveMethodPropertyOrEvent;
            if (element == null) {

                element = CodeRush.Source.Active;
                if (CodeRush.Source.InsideXMLDocComment) {
                    XmlDocComment xmlDocComment = CodeRush.Source.ActiveXMLDocComment;
                    if (xmlDocComment != null) {
                        element = xmlDocComment.TargetNode;
                    }
                }
                else if (CodeRush.Source.InsideAttribute) {
                    // Walks up from the caret element to the enclosing attribute section and takes
                    // the member it is attached to.
                    AttributeSection attributeSection = element.GetParent(LanguageElementType.AttributeSection) as AttributeSection;
                    if (attributeSection != null)
                        element = attributeSection.TargetNode;
                }
                else if (element is SupportElement) {
                    element = (element as SupportElement).TargetNode;
                }


                // Any of the three mappings can yield no target, so this check must come before
                // the type filter below.
                if (element == null)
                    return null;

                // all instances must be either a property, method or an event. handle attribute section elements 
                // and xmldoc comments as well. 
                if (element.ElementType != LanguageElementType.Property && element.ElementType != LanguageElementType.Method && element.ElementType != LanguageElementType.Event)
                    return null;
            }
            return element;

        }

        /// <summary>
        /// Does nothing when the caret is not inside a region.
        /// </summary>
        private void actToggleRegion_Execute(ExecuteEventArgs e) {
            RegionDirective region = CodeRush.Source.ActiveRegion;
            if (region != null)
                region.ToggleCollapsedState();

        }

        /// <summary>
        /// Reparses before resolving the member, so the target reflects unsaved edits.
        /// </summary>
        private void cmdRegionAutoCreate_Execute(ExecuteEventArgs e) {
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            if (doc != null)
                CodeRush.Source.ParseIfTextChanged(doc);

            LanguageElement m = GetActiveMember();
            if (m != null) {
                CodeGen codegen = CodeRush.Language.GetActiveCodeGenerator();
                // Without a code generator, no blank lines are added.
                bool allowBlankLines = ((codegen != null) ? codegen.Options.BlankLines.InsideRegionDirectives : false);

                List<string> header = new List<string>();
                List<string> footer = new List<string>();
         
                // The blank line goes before the end directive here and after the start directive
                // below, so with blank lines on, header is [start, ""] and footer is ["", end],
                // which keeps the blank lines inside the region.
                if (allowBlankLines)
                    footer.Add(String.Empty);

                string regionCaption = GetRegionCaption(m);
                string regionHeader;
                string regionFooter;
                CodeRush.Language.GetRegionHeaderAndFooter(regionCaption, out regionHeader, out regionFooter);
                header.Add(regionHeader);
                footer.Add(regionFooter);

                if (allowBlankLines)
                    header.Add(String.Empty);
                
                // Groups the insertion into one undo entry named after the member; the finally
                // ensures EndUpdate runs even if AddHeaderFooter throws.
                CodeRush.UndoStack.BeginUpdate(String.Format("Create region - \"{0}\"", m.Name));

                try {
                    m.AddHeaderFooter(header.ToArray(), footer.ToArray(), false);
                } finally {
                    CodeRush.UndoStack.EndUpdate();
                }

                actHntAutoRegion.PointToCaret();
            }
        }

        /// <summary>
        /// Starts as unavailable and stays so when the active language cannot format regions or no
        /// member resolves.
        /// </summary>
        private void cmdRegionAutoCreate_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
            ea.Available = false;
            if (CodeRush.Language.ActiveExtension == null || !CodeRush.Language.ActiveExtension.SupportsFormatRegion)
                return;

            LanguageElement m = GetActiveMember();
            ea.Available = (m != null);
        }
    }
}
