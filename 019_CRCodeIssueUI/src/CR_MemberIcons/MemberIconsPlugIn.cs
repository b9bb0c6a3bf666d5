/*
 * Draws a clickable icon in front of each eligible type member in the CodeRush editor and opens a
 * context menu for it. From the menu the user can change the member's visibility, select, comment,
 * copy or cut it, or use member items that CodeRush supplies. The DecorateLanguageElement handler
 * filters elements through GetMember and adds a DocumentMemberIcon whose Object is a
 * MemberIconRect holding the member. A left mouse-down on such an icon, or the ShowMemberPopup
 * action, stores the member in _MouseDownVisibilityElement, rebuilds and shows the menu, and the
 * Popup and click handlers then act on that stored element. Settings live in one static
 * MemberIconSettings that is loaded in InitializePlugIn and on options changes, and that handlers
 * read for the Enabled flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.ToolWindows;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Adornments;
using Action = DevExpress.CodeRush.Core.Action;
using KeyPressedEventArgs = DevExpress.CodeRush.Core.KeyPressedEventArgs;
using Log = DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.ToolWindows.Log>;

namespace CR_MemberIcons {
    public class MemberIconsPlugIn : StandardPlugIn {
        /// <summary>
        /// Icon width in pixels; GetImageRect steps this far left of the member's start point and
        /// sizes the hit box at this width plus 2, which is 18.
        /// </summary>
        internal static int INT_ImageWidth = 16;
        internal static int INT_MenuTopBorder = 1, INT_MenuLeftBorder = 1, INT_MenuRightBorder = 0, INT_MenuBottomBorder = 0, INT_MenuImageTextSpacer = 2;
        /// <summary>
        /// Extra gap subtracted together with the icon width in GetImageRect; at 0, a start point
        /// at x = 100 gives a box from x = 83 to 101, so its right edge reaches one pixel past the
        /// text start.
        /// </summary>
        internal static int INT_ImageTextBorder = 0;

        /// <summary>
        /// Shared by all handlers and exposed through GetSettings; it is null until LoadSettings
        /// runs, so handlers that read Enabled depend on InitializePlugIn having completed.
        /// </summary>
        static MemberIconSettings _Settings;

        /// <summary>
        /// The member every menu command acts on; set by a left mouse-down on an icon or by the
        /// ShowMemberPopup action, and read by the Popup handler and each click handler. After
        /// edits it may be detached from the parsed file; UpdateMouseDownVisibilityElement then
        /// looks it up again.
        /// </summary>
        AccessSpecifiedElement _MouseDownVisibilityElement = null;
        private ContextMenu ctxVisibilityPopup;
        private MenuItem itmVisibilityHeader, itmVisibilitySeparator, itmMemberHeader, itmMemberSeparator;
        VisibilityMenuItem itmPublic, itmProtectedInternal, itmInternal, itmProtected, itmPrivate;
        private Action atcShowMemberPopup;
        MenuItem itmActionsHeader, itmActionsSeparator;
        MenuItem itmCutMember, itmCopyMember, itmSelectMember, itmCommentMember;
        private IContainer components;

        /// <summary>
        /// _IsMenuActive is true between the menu's Popup and Collapse events, so the KeyPressed
        /// handler reacts only while the menu is open; the two _Show flags choose the menu layout
        /// and are recomputed before each rebuild.
        /// </summary>
        bool _IsMenuActive = false, _ShowVisibilitySection, _ShowCommentAction;
        ContextProvider cntxtMemberIconsEnabled;
        Action actToggleMemberIcons;

        #region Constructor, Initialization and Disposal
        /// <summary>
        /// Builds the menu once with both optional sections on, so every item field is non-null
        /// before any popup; each later popup rebuilds it for its own element.
        /// </summary>
        public MemberIconsPlugIn() {
            InitializeComponent();

            _ShowVisibilitySection = true;
            _ShowCommentAction = true;
            BuildMemberMenu();
        }        
        #endregion

        /// <summary>
        /// Settings are loaded right after subscribing; the decoration handler reads
        /// _Settings.Enabled on every call.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            EventNexus.DecorateLanguageElement += ehDecorateLanguageElement;
            LoadSettings();
        }
        /// <summary>
        /// Unsubscribing keeps the static event from calling back into a finalized plug-in.
        /// </summary>
        public override void FinalizePlugIn() {
            EventNexus.DecorateLanguageElement -= ehDecorateLanguageElement;
            base.FinalizePlugIn();
        }
        /// <summary>
        /// Creates the two actions and the context provider inside the components container, so
        /// Dispose releases them, and wires the options, key and tile mouse events to this
        /// plug-in's handlers.
        /// </summary>
        protected void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.ctxVisibilityPopup = new System.Windows.Forms.ContextMenu();
            this.atcShowMemberPopup = new DevExpress.CodeRush.Core.Action(this.components);
            this.actToggleMemberIcons = new DevExpress.CodeRush.Core.Action(this.components);
            this.cntxtMemberIconsEnabled = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.atcShowMemberPopup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleMemberIcons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntxtMemberIconsEnabled)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // ctxVisibilityPopup
            // 
            this.ctxVisibilityPopup.Popup += new System.EventHandler(this.ctxVisibilityPopup_Popup);
            this.ctxVisibilityPopup.Collapse += new System.EventHandler(this.ctxVisibilityPopup_Collapse);
            // 
            // atcShowMemberPopup
            // 
            this.atcShowMemberPopup.ActionName = "ShowMemberPopup";
            this.atcShowMemberPopup.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.atcShowMemberPopup.Description = "Shows the popup menu for the active member.";
            this.atcShowMemberPopup.ImageBackColor = System.Drawing.Color.Empty;
            this.atcShowMemberPopup.ToolbarItem.ButtonIsPressed = false;
            this.atcShowMemberPopup.ToolbarItem.Caption = null;
            this.atcShowMemberPopup.ToolbarItem.Enabled = true;
            this.atcShowMemberPopup.ToolbarItem.Image = null;
            this.atcShowMemberPopup.UseFeatureUI = false;
            this.atcShowMemberPopup.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.atcShowMemberPopup_Execute);
            // 
            // actToggleMemberIcons
            // 
            this.actToggleMemberIcons.ActionName = "ToggleMemberIcons";
            this.actToggleMemberIcons.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actToggleMemberIcons.ImageBackColor = System.Drawing.Color.Empty;
            this.actToggleMemberIcons.RegisterInVS = true;
            this.actToggleMemberIcons.ToolbarItem.ImageIndex = 138;
            this.actToggleMemberIcons.ToolbarItem.BeginGroup = true;
            this.actToggleMemberIcons.ToolbarItem.ButtonIsPressed = false;
            this.actToggleMemberIcons.ToolbarItem.Caption = "Member Icons";
            this.actToggleMemberIcons.ToolbarItem.Enabled = true;
            this.actToggleMemberIcons.ToolbarItem.Image = null;
            this.actToggleMemberIcons.ToolbarItem.Index = 2;
            this.actToggleMemberIcons.ToolbarItem.PlaceIntoToolbar = true;
            this.actToggleMemberIcons.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
            this.actToggleMemberIcons.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleMemberIcons_Execute);
            this.actToggleMemberIcons.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actToggleMemberIcons_BeforeQueryStatus);
            // 
            // cntxtMemberIconsEnabled
            // 
            this.cntxtMemberIconsEnabled.Description = "Satisfied if Member Icons Enabled";
            this.cntxtMemberIconsEnabled.ProviderName = "Editor\\Painting\\Member Icons Enabled";
            this.cntxtMemberIconsEnabled.Register = true;
            this.cntxtMemberIconsEnabled.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ehCntxtMemberIconsEnabled);
            // 
            // MemberIconsPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.MemberIconsPlugIn_OptionsChanged);
            this.KeyPressed += new DevExpress.CodeRush.Core.KeyPressedEventHandler(this.MemberIconsPlugIn_KeyPressed);
            this.TileVisualMouseDown += new DevExpress.CodeRush.Core.TileVisualMouseEventHandler(this.ehTileVisualMouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.atcShowMemberPopup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleMemberIcons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntxtMemberIconsEnabled)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #region Menu Construction
        /// <summary>
        /// The order is required: items must exist before the sections configure them, and must be
        /// configured before InitializeContextMenu collects them into the menu.
        /// </summary>
        void BuildMemberMenu() {
            CreateMemberMenuItems();
            InitializeMemberIconMenu();
            InitializeContextMenu();
        }
        void CreateMemberMenuItems() {
            // Click handlers are detached from the current instances before the fields are
            // replaced, so the instances being dropped no longer call into this plug-in.
            UnHookItemEvents();
            itmVisibilityHeader = new MenuItem();
            itmVisibilitySeparator = new MenuItem();
            itmMemberHeader = new MenuItem();
            itmMemberSeparator = new MenuItem();

            // The visibility entries use VisibilityMenuItem, while headers, separators and actions
            // use plain MenuItem.
            itmPublic = new VisibilityMenuItem();
            itmProtectedInternal = new VisibilityMenuItem();
            itmInternal = new VisibilityMenuItem();
            itmProtected = new VisibilityMenuItem();
            itmPrivate = new VisibilityMenuItem();

            itmActionsHeader = new MenuItem();
            itmSelectMember = new MenuItem();
            itmCommentMember = new MenuItem();
            itmCopyMember = new MenuItem();
            itmCutMember = new MenuItem();
            itmActionsSeparator = new MenuItem();
        }

        /// <summary>
        /// On the first build, from the constructor, every field is still null, so each detach is
        /// guarded.
        /// </summary>
        void UnHookItemEvents() {
            if (itmPublic != null)
                itmPublic.Click -= new System.EventHandler(this.itmPublic_Click);
            if (itmProtectedInternal != null)
                itmProtectedInternal.Click -= new System.EventHandler(this.itmProtectedInternal_Click);
            if (itmInternal != null)
                itmInternal.Click -= new System.EventHandler(this.itmInternal_Click);
            if (itmProtected != null)
                itmProtected.Click -= new System.EventHandler(this.itmProtected_Click);
            if (itmPrivate != null)
                itmPrivate.Click -= new System.EventHandler(this.itmPrivate_Click);
            if (itmSelectMember != null)
                itmSelectMember.Click -= new System.EventHandler(this.itmSelectMember_Click);
            if (itmCommentMember != null)
                itmCommentMember.Click -= new System.EventHandler(this.itmCommentMember_Click);
            if (itmCopyMember != null)
                itmCopyMember.Click -= new System.EventHandler(this.itmCopyMember_Click);
            if (itmCutMember != null)
                itmCutMember.Click -= new System.EventHandler(this.itmCutMember_Click);

        }

        /// <summary>
        /// Configure all items in this plugin's memberIconMenu.
        /// </summary>
        void InitializeMemberIconMenu() {
            // Runs the visibility section first, because it decides whether the Actions header
            // starts a new column.
            InitializeVisibilitySection();
            InitializeActionsSection();
            InitializeMemberSection();
        }

        void InitializeVisibilitySection() {
            // Without the visibility section the Actions header is the first item and needs no
            // column break; with it, Actions starts a second column beside Visibility.
            if (!_ShowVisibilitySection) {
                itmActionsHeader.BarBreak = false;
                return;
            }

            itmActionsHeader.BarBreak = true;
            // A disabled header renders as a label that cannot be clicked.
            itmVisibilityHeader.Enabled = false;
            itmVisibilityHeader.Index = 0;
            itmVisibilityHeader.Text = "Visibility";
            itmVisibilityHeader.Visible = true;

            // WinForms draws a MenuItem whose text is "-" as a separator line.
            itmVisibilitySeparator.Index = 1;
            itmVisibilitySeparator.Text = "-";
            itmVisibilitySeparator.Visible = true;
            itmVisibilitySeparator.Visible = true;

            itmPublic.Index = 2;
            itmPublic.ImageIndex = 109;
            itmPublic.Text = "public";
            // Each build creates fresh items, so this subscription never stacks on a handler that
            // is already attached.
            itmPublic.Click += new EventHandler(itmPublic_Click);

            itmProtectedInternal.Index = 3;
            itmProtectedInternal.ImageIndex = 36;
            itmProtectedInternal.Text = "protected internal";
            itmProtectedInternal.Click += new EventHandler(itmProtectedInternal_Click);

            itmInternal.Index = 4;
            itmInternal.ImageIndex = 28;
            itmInternal.Text = "internal";
            itmInternal.Click += new EventHandler(itmInternal_Click);

            itmProtected.Index = 5;
            itmProtected.ImageIndex = 35;
            itmProtected.Text = "protected";
            itmProtected.Click += new EventHandler(itmProtected_Click);

            itmPrivate.Index = 6;
            itmPrivate.ImageIndex = 33;
            itmPrivate.Text = "private";
            itmPrivate.Click += new EventHandler(itmPrivate_Click);
        }             

        void InitializeActionsSection() {
            itmActionsHeader.Index = 7;
            itmActionsHeader.Text = "Actions";
            itmActionsHeader.Enabled = false;
            
            itmActionsSeparator.Index = 8;
            itmActionsSeparator.Text = "-";

            itmSelectMember.Index = 9;
            itmSelectMember.Text = "Select";
            itmSelectMember.Click += new System.EventHandler(this.itmSelectMember_Click);

            // The Comment item gets its caption and handler only when commenting is possible for
            // the element; otherwise it is hidden but still added to the menu.
            if (_ShowCommentAction) {
                itmCommentMember.Index = 10;
                itmCommentMember.Text = "Comment";
                itmCommentMember.Click += new System.EventHandler(this.itmCommentMember_Click);
            }
            else
                itmCommentMember.Visible = false;


            itmCopyMember.Index = 11;
            itmCopyMember.Text = "Copy";
            itmCopyMember.Click += new System.EventHandler(this.itmCopyMember_Click);

            itmCutMember.Index = 12;
            itmCutMember.Text = "Cut";
            itmCutMember.Click += new System.EventHandler(this.itmCutMember_Click);

            
        }
        /// <summary>
        /// Whether the member header and separator are shown is decided later in
        /// AddMemberMenuItems, depending on whether CodeRush supplies any member items.
        /// </summary>
        void InitializeMemberSection() {
            itmMemberHeader.Enabled = false;
            itmMemberHeader.Index = 13;
            itmMemberHeader.Text = "Member";

            itmMemberSeparator.Index = 14;
            itmMemberSeparator.Text = "-";
        }

        /// <summary>
        /// Builds the context menu from all the items in memberIconMenu.
        /// </summary>
        void InitializeContextMenu() {
            // Clearing first keeps a rebuild from adding every item a second time.
            if(ctxVisibilityPopup.MenuItems != null)
                ctxVisibilityPopup.MenuItems.Clear();

            // The visibility items are added only when the section is needed. Actions and the
            // member header always follow in this order, so items appended later land after the
            // member separator.
            if (_ShowVisibilitySection)
                ctxVisibilityPopup.MenuItems.AddRange(new MenuItem[] { 
          itmVisibilityHeader,
          itmVisibilitySeparator,
          itmPublic,
          itmProtectedInternal,
          itmInternal,
          itmProtected,
          itmPrivate});

            ctxVisibilityPopup.MenuItems.AddRange(new MenuItem[] { 
          itmActionsHeader,
          itmActionsSeparator,
          itmSelectMember,
          itmCommentMember,
          itmCopyMember,
          itmCutMember,
          itmMemberHeader,
          itmMemberSeparator});

        }
        #endregion

        /// <summary>
        /// Disposing the container also disposes the actions and the context provider created with
        /// it in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool aDisposing) {
            if (aDisposing && components != null)
                components.Dispose();
            base.Dispose(aDisposing);
        }

        #region GetMember,GetLocation,GetImageRect,NewMemberIconRect
        /// <summary>
        /// Returns the element as an AccessSpecifiedElement only when it should get an icon, and
        /// null for every rejected case. Rejected cases are null or fake nodes,
        /// non-access-specified elements, languages whose extension says they do not support types,
        /// non-field variables, variables that inherit modifiers, enum elements, fictive ASP
        /// methods and elements whose parent is one.
        /// </summary>
        AccessSpecifiedElement GetMember(LanguageElement languageElement) {
            if (languageElement == null)
                return null;

            if (languageElement.IsFakeNode)
                return null;

            var member = languageElement as AccessSpecifiedElement;
            if (member == null)
                return null;

            var langID = CodeRush.Language.GetLanguageID(languageElement);
            var languageExtension = CodeRush.Language.GetLanguageExtension(langID);
            // A missing language extension does not reject the element; only an extension
            // reporting no type support does.
            if (languageExtension != null && !languageExtension.SupportsTypes)
                return null;

            var field = member as BaseVariable;
            // A BaseVariable that is not a field, such as a local, gets no icon.
            if (field != null && !field.IsField)
                return null;

            var variable = member as Variable;
            if (variable != null && variable.InheritsModifiers)
                return null;

            if (member is EnumElement)
                return null;

            var m = member as Method;
            if (m != null && SourceModelUtils.IsFictiveAspMethod(m))
                return null;

            // Catches members nested directly in a fictive ASP method, not just the method itself.
            var m2 = member.Parent as Method;
            if (m2 != null && SourceModelUtils.IsFictiveAspMethod(m2))
                return null;

            return member;
        }

        /// <summary>
        /// Converts the anchor chosen by the SourcePoint overload into a view pixel point; returns
        /// false when the view cannot map it.
        /// </summary>
        bool GetPointBeforeAttributes(TextView view, LanguageElement element, out Point point) {
            var sourcePoint = GetPointBeforeAttributes(element);
            return view.GetPoint(sourcePoint, out point);
        }

        /// <summary>
        /// Places the icon anchor before attributes that share the member's line, so the icon does
        /// not overlap them. For "[Serializable] public class C" on one line, the anchor is the
        /// '['. When the attributes sit on a line above, the anchor is the member's own start.
        /// </summary>
        SourcePoint GetPointBeforeAttributes(LanguageElement element) {
            if (element != null && element is CodeElement) {
                var codeElement = element as CodeElement;
                if (codeElement.AttributeSections != null && codeElement.AttributeSections.Count > 0) {
                    var attributeSection = codeElement.AttributeSections[0] as AttributeSection;
                    // A first section of an unexpected type falls back to the element start.
                    if (attributeSection == null)
                        return new SourcePoint(element.Range.Start);
                    if (attributeSection.StartLine == element.StartLine)
                        return new SourcePoint(attributeSection.Range.Start);
                }
            }
            return new SourcePoint(element.Range.Start);
        }

        /// <summary>
        /// Worked example: a mapped point (100, 40) becomes X = 100 - 0 - 16 = 84 and Y = 40 - 9 =
        /// 31, giving Rectangle(83, 31, 18, 18), vertically centred on the point's Y.
        /// </summary>
        bool GetImageRect(TextView view, LanguageElement aLanguageElement, out Rectangle rect) {
            Point modelPoint;
            if (!GetPointBeforeAttributes(view, aLanguageElement, out modelPoint)) {
                rect = Rectangle.Empty;
                return false;
            }

            modelPoint.X -= INT_ImageTextBorder + INT_ImageWidth;
            int boxSide = (INT_ImageWidth + 2);

            modelPoint.Y -= boxSide / 2;

            rect = new Rectangle(modelPoint.X - 1, modelPoint.Y, boxSide, boxSide);
            return true;
        }

        /// <summary>
        /// Pairs the element with its pixel box; rect is null when the position cannot be mapped.
        /// </summary>
        bool NewMemberIconRect(TextView view, AccessSpecifiedElement accessSpecifiedElement, out MemberIconRect rect) {
            Rectangle imageRect;
            if (!GetImageRect(view, accessSpecifiedElement, out imageRect)) {
                rect = null;
                return false;
            }
            rect = new MemberIconRect(accessSpecifiedElement, imageRect);
            return true;
        }
        #endregion

        /// <summary>
        /// A tile yields an element only when it belongs to this plug-in and its Object is a
        /// MemberIconRect, as attached by the decoration handler.
        /// </summary>
        AccessSpecifiedElement GetMemberIconTargetElement(TileVisual tile) {
            if (tile == null || !TileVisualIsOurs(tile)) return null;
            var memberIconRect = tile.Object as MemberIconRect;
            if (memberIconRect == null) return null;
            return memberIconRect.Element;
        }

        #region Menu Item Handling Code
        /// <summary>
        /// Relabels the visibility items with the keywords of the element's language. When a lookup
        /// fails, the item keeps its previous caption: the C# keyword set in
        /// InitializeVisibilitySection, or a label set by an earlier call.
        /// </summary>
        public void SetVisibilityMenuNames(LanguageElement element) {
            if (element == null)
                return;
            if (element != null) {
                var languageExtension = CodeRush.Language.GetLanguageExtension(CodeRush.Language.GetLanguageID(element));
                string visString = "";
                if (CodeRush.Language.GetVisibility(MemberVisibility.Public, languageExtension, out visString))
                    itmPublic.Text = visString;
                if (CodeRush.Language.GetVisibility(MemberVisibility.Assembly, languageExtension, out visString))
                    itmInternal.Text = visString;
                if (CodeRush.Language.GetVisibility(MemberVisibility.ProtectedOrAssembly, languageExtension, out visString))
                    itmProtectedInternal.Text = visString;
                if (CodeRush.Language.GetVisibility(MemberVisibility.Protected, languageExtension, out visString))
                    itmProtected.Text = visString;
                if (CodeRush.Language.GetVisibility(MemberVisibility.Private, languageExtension, out visString))
                    itmPrivate.Text = visString;
            }
        }

        /// <summary>
        /// Runs from the Popup handler after the menu has been built, so the _ShowVisibilitySection
        /// value set here affects only the next build. Items for visibilities the element does not
        /// support are hidden; a null array hides all five. Exactly one item is checked.
        /// </summary>
        void CheckVisibilityMenu(AccessSpecifiedElement element) {
            if (element == null)
                return;

            _ShowVisibilitySection = VisibilitySectionNeeded(element);
            if (!_ShowVisibilitySection)
                return;

            itmPublic.Checked = false;
            itmInternal.Checked = false;
            itmProtectedInternal.Checked = false;
            itmProtected.Checked = false;
            itmPrivate.Checked = false;

            List<MemberVisibility> supportedVisibilitiesList = new List<MemberVisibility>();
            var arr = GetSupportedVisibilities(element);
            if(arr != null)
                supportedVisibilitiesList.AddRange(arr);

            itmPublic.Visible = supportedVisibilitiesList.Contains(MemberVisibility.Public);
            itmInternal.Visible = supportedVisibilitiesList.Contains(MemberVisibility.Assembly); 
            itmProtectedInternal.Visible = supportedVisibilitiesList.Contains(MemberVisibility.ProtectedOrAssembly);
            itmProtected.Visible = supportedVisibilitiesList.Contains(MemberVisibility.Protected); 
            itmPrivate.Visible = supportedVisibilitiesList.Contains(MemberVisibility.Private); 

            switch (element.Visibility) {
                case MemberVisibility.Private:
                    itmPrivate.Checked = true;
                    break;
                case MemberVisibility.Protected:
                    itmProtected.Checked = true;
                    break;
                case MemberVisibility.ProtectedOrAssembly:
                    itmProtectedInternal.Checked = true;
                    break;
                case MemberVisibility.Assembly:
                    itmInternal.Checked = true;
                    break;
                // Public and any visibility not listed above both check the public item.
                default:
                    itmPublic.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// The popup member is registered before CodeRush's member items are fetched and is cleared
        /// in finally, even when building or showing the menu throws. The menu is rebuilt here so
        /// its sections match this element.
        /// </summary>
        void ShowPopupMenu(TileVisual tile, TextView textView, LanguageElement element) {
            CodeRush.Menus.SetPopupMember(element);
            try {
                _ShowVisibilitySection = VisibilitySectionNeeded(element);
                _ShowCommentAction = CommentActionNeeded(element);
                BuildMemberMenu();                
                var itemCollection = CodeRush.Menus.GetMemberPopupMenuItems(element);
                AddMemberMenuItems(itemCollection);
                textView.ShowMenu(ctxVisibilityPopup, tile);
            }
            finally {
                CodeRush.Menus.SetPopupMember(null);
            }
        }

        /// <summary>
        /// An element that is not an AccessSpecifiedElement passes the first test; JavaScript
        /// elements never show the section.
        /// </summary>
        bool VisibilitySectionNeeded(LanguageElement element) {
            var accessSpecifiedElement = element as AccessSpecifiedElement;
            if (accessSpecifiedElement != null && !CodeRush.Source.CanChangeVisibility(accessSpecifiedElement))
                return false;
            if (element != null && CodeRush.Language.IsJavaScriptLanguage(CodeRush.Language.GetLanguageID(element)))
                return false;
            return true;
        }

        /// <summary>
        /// Uses the active language extension rather than the element's own language; a missing
        /// single-line comment token or an ASP code-embedding parent hides the Comment action.
        /// </summary>
        bool CommentActionNeeded(LanguageElement element) {
            if (element == null)
                return false;

            var languageExtension = CodeRush.Language.ActiveExtension;
            if (languageExtension == null)
                return false;

            if (string.IsNullOrEmpty(languageExtension.SingleLineCommentBegin))
                return false;

            if (element.Parent is IAspCodeEmbedding)
                return false;

            return true;
        }

        MemberVisibility[] GetSupportedVisibilities(AccessSpecifiedElement element) {
            return CodeRush.Source.GetSupportedVisibilities(element);
        }

        /// <summary>
        /// CodeRush's items are appended in order after everything already in the menu, which
        /// places them below the member separator; an empty collection hides the header and
        /// separator and clears the header's column break.
        /// </summary>
        void AddMemberMenuItems(MenuItemCollection menuItemCollection) {
            if (menuItemCollection.Count == 0) {
                itmMemberHeader.Visible = false;
                itmMemberHeader.BarBreak = false;
                itmMemberSeparator.Visible = false;
                return;
            }

            itmMemberHeader.Visible = true;
            itmMemberSeparator.Visible = true;
            itmMemberHeader.BarBreak = true;

            int nMenuItemIndex = ctxVisibilityPopup.MenuItems.Count;
            foreach (MenuItem item in menuItemCollection) {
                ctxVisibilityPopup.MenuItems.Add(nMenuItemIndex, item);
                nMenuItemIndex++;
            }
        }
        #endregion

        /// <summary>
        /// Returns null until LoadSettings has run.
        /// </summary>
        public static MemberIconSettings GetSettings() {
            return _Settings;
        }

        /// <summary>
        /// If _MouseDownVisibilityElement no longer belongs to a file node, looks it up again in the active file
        /// </summary>
        void UpdateMouseDownVisibilityElement() {
            Log.Send(string.Format("Change visibility UpdateMouseDownVisibilityElement _MouseDownVisibilityElement == null {0}", _MouseDownVisibilityElement == null));
            
            if (_MouseDownVisibilityElement == null)
                return;

            Log.Send(string.Format("Change visibility UpdateMouseDownVisibilityElement _MouseDownVisibilityElement.FileNode != null {0}", _MouseDownVisibilityElement.FileNode != null));
            
            if (_MouseDownVisibilityElement.FileNode != null)
                return;

            var newElement = CodeRush.Source.ActiveFileNode.GetNodeAt(_MouseDownVisibilityElement.Range.Start) as AccessSpecifiedElement;

            Log.Send(string.Format("Change visibility UpdateMouseDownVisibilityElement newElement != null {0}", newElement != null));

            if (newElement != null)
                _MouseDownVisibilityElement = newElement;
        }

        #region Menu Item Click Handlers
        /// <summary>
        /// Each visibility handler first refreshes the stored element. It uses the section-based
        /// change when the language supports visibility sections and the direct change otherwise,
        /// and does nothing when no element is stored.
        /// </summary>
        void itmPublic_Click(object sender, System.EventArgs e) {
            UpdateMouseDownVisibilityElement();
            Log.Send(string.Format("Change visibility Public _MouseDownVisibilityElement == null {0}", _MouseDownVisibilityElement == null));
            if (_MouseDownVisibilityElement != null && !CodeRush.Language.SupportsVisibilitySections)
                CodeRush.Source.ChangeVisibility(_MouseDownVisibilityElement, MemberVisibility.Public);
            else if (_MouseDownVisibilityElement != null && CodeRush.Language.SupportsVisibilitySections)
                CodeRush.Language.ChangeElementSectionVisibility(_MouseDownVisibilityElement, MemberVisibility.Public);
        }

        void itmPrivate_Click(object sender, System.EventArgs e) {
            UpdateMouseDownVisibilityElement();
            
            Log.Send(string.Format("Change visibility Private _MouseDownVisibilityElement == null {0}", _MouseDownVisibilityElement == null));
            if (_MouseDownVisibilityElement != null && !CodeRush.Language.SupportsVisibilitySections)
                CodeRush.Source.ChangeVisibility(_MouseDownVisibilityElement, MemberVisibility.Private);
            else if (_MouseDownVisibilityElement != null && CodeRush.Language.SupportsVisibilitySections)
                CodeRush.Language.ChangeElementSectionVisibility(_MouseDownVisibilityElement, MemberVisibility.Private);
        }

        void itmProtected_Click(object sender, System.EventArgs e) {
            UpdateMouseDownVisibilityElement();
            Log.Send(string.Format("Change visibility Protected _MouseDownVisibilityElement == null {0}", _MouseDownVisibilityElement == null));
            if (_MouseDownVisibilityElement != null && !CodeRush.Language.SupportsVisibilitySections)
                    CodeRush.Source.ChangeVisibility(_MouseDownVisibilityElement, MemberVisibility.Protected);
            else if (_MouseDownVisibilityElement != null && CodeRush.Language.SupportsVisibilitySections)
                CodeRush.Language.ChangeElementSectionVisibility(_MouseDownVisibilityElement, MemberVisibility.Protected);
        }

        void itmInternal_Click(object sender, System.EventArgs e) {
            UpdateMouseDownVisibilityElement();
            Log.Send(string.Format("Change visibility Internal _MouseDownVisibilityElement == null {0}", _MouseDownVisibilityElement == null));
            if (_MouseDownVisibilityElement != null && !CodeRush.Language.SupportsVisibilitySections)
                CodeRush.Source.ChangeVisibility(_MouseDownVisibilityElement, MemberVisibility.Assembly);
            else if (_MouseDownVisibilityElement != null && CodeRush.Language.SupportsVisibilitySections)
                CodeRush.Language.ChangeElementSectionVisibility(_MouseDownVisibilityElement, MemberVisibility.Assembly);
        }

        /// <summary>
        /// This handler always calls CodeRush.Source.ChangeVisibility, with no visibility-section
        /// branch.
        /// </summary>
        void itmProtectedInternal_Click(object sender, System.EventArgs e) {
            UpdateMouseDownVisibilityElement();
            Log.Send(string.Format("Change visibility Protected Internal _MouseDownVisibilityElement == null {0}", _MouseDownVisibilityElement == null));
            if (_MouseDownVisibilityElement != null)
                CodeRush.Source.ChangeVisibility(_MouseDownVisibilityElement, MemberVisibility.ProtectedOrAssembly);
        }
        #endregion

        /// <summary>
        /// Marks the menu active for Escape handling, then relabels and checks the visibility items
        /// for the stored element; it depends on _MouseDownVisibilityElement having been set before
        /// ShowMenu.
        /// </summary>
        private void ctxVisibilityPopup_Popup(object sender, EventArgs e) {
            _IsMenuActive = true;
            SetVisibilityMenuNames(_MouseDownVisibilityElement);
            CheckVisibilityMenu(_MouseDownVisibilityElement);
        }

        private void ctxVisibilityPopup_Collapse(object sender, EventArgs e) {
            _IsMenuActive = false;
        }

        /// <summary>
        /// Replaces the shared settings object, so later reads of GetSettings see the new instance.
        /// </summary>
        void LoadSettings() {
            _Settings = MemberIconSettings.Load();
        }

        /// <summary>
        /// Writes the current settings to the storage of the options page type OptMemberIcons.
        /// </summary>
        void SaveSettings() {
            _Settings.SaveTo(OptMemberIcons.Storage);
        }

        #region Event Handlers
        /// <summary>
        /// Runs for each element CodeRush decorates and adds nothing when the feature is disabled.
        /// Elements that GetMember rejects, or whose anchor is empty, get no icon.
        /// </summary>
        void ehDecorateLanguageElement(object sender,DevExpress.CodeRush.Core.DecorateLanguageElementEventArgs ea) {
            if (!_Settings.Enabled)
                return;

            var element = ea.LanguageElement;
            var doc = ea.TextDocument;
            var member = GetMember(element);
            if (member == null)
                return;

            var visibilityPoint = member.Range.Start;
            // Members starting in tab-expanded columns 0 to 2 get no icon; a member at column 4
            // gets one.
            if (doc.OffsetToTabColumn(visibilityPoint.Line, visibilityPoint.Offset) < 3)
                return;

            var startPoint = GetPointBeforeAttributes(element);
            if (startPoint.IsEmpty)
                return;
            
            var imageDocumentPoint = new DocPoint(startPoint);

            // The MemberIconRect carried as the adornment's Object is what
            // GetMemberIconTargetElement reads back on mouse-down.
            var memberIconRect = new MemberIconRect(member);
            var memberIcon = new DocumentMemberIcon(imageDocumentPoint,this);
            memberIcon.Object = memberIconRect;
            ea.AddAdornment(memberIcon);
        }

        /// <summary>
        /// Reloads only when this plug-in's page is among the changed pages, then refreshes
        /// adornments so decoration runs again with the new Enabled value.
        /// </summary>
        private void MemberIconsPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            if (ea.OptionsPages.Contains(typeof(OptMemberIcons))) {
                LoadSettings();
                CodeRush.Adornments.RefreshAll();
            }
        }

        #region Menu Action Code
        /// <summary>
        /// Selects text of current element.
        /// </summary>
        Boolean SelectTargetElement() {
            if (_MouseDownVisibilityElement == null)
                return false;

            var range = _MouseDownVisibilityElement.GetFullBlockRange(BlockElements.AttributeSections | BlockElements.Attributes | BlockElements.DocComments | BlockElements.BodyFromPoint);
            if (range.LineCount > 1)
                range.Start.Offset = 1;
            CodeRush.Selection.SelectRange(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
            return true;
        }

        /// <summary>
        /// Comment, Copy and Cut run editor commands on the current selection, so each stops when
        /// SelectTargetElement fails, rather than acting on an unrelated selection.
        /// </summary>
        void itmCommentMember_Click(object sender, EventArgs e) {
            if (!SelectTargetElement()) return;
            
            CodeRush.Command.Execute("SelectionComment");
        }

        void itmSelectMember_Click(object sender, EventArgs e) {
            SelectTargetElement();
        }

        void itmCopyMember_Click(object sender, EventArgs e) {
            if (!SelectTargetElement())
                return;
            CodeRush.Command.Execute("Edit.Copy");

        }

        void itmCutMember_Click(object sender, EventArgs e) {
            if (!SelectTargetElement())
                return;
            CodeRush.Command.Execute("Edit.Cut");

        }
        #endregion

        #region Command Event Handlers
        /// <summary>
        /// Keyboard path to the same menu: it targets the active member, stores it before building
        /// so the Popup handler sees it, and places the menu one text line below the member's
        /// anchor. For example, point (120, 48) with a line height of 16 becomes (120, 64).
        /// </summary>
        void atcShowMemberPopup_Execute(ExecuteEventArgs ea) {
            var accessSpecifiedElement = GetMember(CodeRush.Source.ActiveMember);
            if (accessSpecifiedElement == null) return;
            _MouseDownVisibilityElement = accessSpecifiedElement;
            var textView = CodeRush.TextViews.Active;
            if (textView == null) return;
            var startPoint = GetPointBeforeAttributes(accessSpecifiedElement);
            if (startPoint.IsEmpty) return;
            Point point;
            if (!textView.GetPoint(startPoint, out point))
                return;
            // Offset shifts the menu one line down so it does not cover the member's own line.
            point.Offset(0, (int)textView.TextLineHeight);
            CodeRush.Menus.SetPopupMember(accessSpecifiedElement);
            try {
                _ShowVisibilitySection = VisibilitySectionNeeded(accessSpecifiedElement);
                _ShowCommentAction = CommentActionNeeded(accessSpecifiedElement);
                BuildMemberMenu();
                MenuItemCollection menuItemCollection = CodeRush.Menus.GetMemberPopupMenuItems(accessSpecifiedElement);
                AddMemberMenuItems(menuItemCollection);
                textView.ShowMenu(ctxVisibilityPopup, point.X, point.Y);
            }
            finally {
                CodeRush.Menus.SetPopupMember(null);
            }
        }
        #endregion

        /// <summary>
        /// While the menu is open, Escape sends WM_CANCELMODE to the editor window, which closes
        /// the menu; only GDI-based text views expose the needed window handle.
        /// </summary>
        void MemberIconsPlugIn_KeyPressed(KeyPressedEventArgs ea) {
            if (!_IsMenuActive)
                return;

            var textView = CodeRush.TextViews.Active;
            if (textView == null)
                return;

            var gdiTextView = textView as IGdiTextView;
            if (gdiTextView == null)
                return;

            IntPtr editorWindowHandle = gdiTextView.Handle;

            if (ea.IsEscape)
                NativeMethods.SendMessage((HWND)editorWindowHandle, WindowMessage.WM_CANCELMODE, IntPtr.Zero, IntPtr.Zero);
        }

        #region ActToggleMemberIcons
        /// <summary>
        /// Latched mirrors the setting, so the toolbar button shows as pressed while icons are
        /// enabled.
        /// </summary>
        void actToggleMemberIcons_BeforeQueryStatus(QueryStatusEventArgs ea) {
            ea.Action.Latched = _Settings.Enabled;
        }

        /// <summary>
        /// Flips and saves the setting, reloads the options page so it shows the new value, and
        /// refreshes adornments so icons appear or disappear at once.
        /// </summary>
        void actToggleMemberIcons_Execute(ExecuteEventArgs ea) {
            _Settings.Enabled = !_Settings.Enabled;
            SaveSettings();
            CodeRush.Options.Reload(typeof(OptMemberIcons));
            CodeRush.Adornments.RefreshAll();
        }
        #endregion

        /// <summary>
        /// Only left clicks on this plug-in's tiles open the menu; setting Cancel keeps the editor
        /// from also handling the click.
        /// </summary>
        void ehTileVisualMouseDown(object sender, TileVisualMouseEventArgs ea) {
            if (ea.MouseArgs.Button != MouseButtons.Left
                || !TileVisualIsOurs(ea.Tile))
                return;

            _MouseDownVisibilityElement = GetMemberIconTargetElement(ea.Tile);
            if (_MouseDownVisibilityElement == null)
                return;

            ShowPopupMenu(ea.Tile, ea.Tile.TextView, _MouseDownVisibilityElement);
            ea.MouseArgs.Cancel = true;
        }

        /// <summary>
        /// The registered context is satisfied exactly when icons are enabled, so bindings that
        /// name this context follow the setting.
        /// </summary>
        private void ehCntxtMemberIconsEnabled(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = _Settings.Enabled;
        }
        #endregion
    }
}
