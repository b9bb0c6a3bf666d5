/*
 * Provides an options page that edits the font used for debug-visualizer values and previews how
 * each group of visualizer colors will look. PreparePage sizes the node-map panels and calls
 * Reload, which loads the settings from storage into the font editors, sets the preview
 * backgrounds and gives every painter its colors. Selecting a color setting picks a group from the
 * text before the first "." in its name and shows one preview panel, whose Paint handler draws a
 * fixed sample statement through the painters. The painters and two sample expression trees are
 * created once in Initialize and shared by all handlers. CommitChanges writes the editor values
 * back to storage, and RestoreDefaults only refills the editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using SizeF = System.Drawing.SizeF;
using Font = System.Drawing.Font;
using FontStyle = DevExpress.ZenmeRix.Platform.Drawing.FontStyle;

namespace CR_DebuggerVisualizer.Options {
    /// <summary>
    /// Besides being an options page, the class hands out preview controls through GetPreview,
    /// which can be called for a single color setting outside this page's own preview area.
    /// </summary>
    [UserLevel(UserLevel.Expert)]
    public class OptDebuggerVisualizerPainting : OptionsPage,
        IOverlayTextProvider, IColorSamplePreviewProvider {
        /// <summary>
        /// Controls and event wiring come from InitializeComponent, while the painters and sample
        /// trees are created later, in Initialize.
        /// </summary>
        public OptDebuggerVisualizerPainting() {
            InitializeComponent();
        }

        /// <summary>
        /// The storage is looked up on every access from the same category and page name the page
        /// reports, so static callers read the same settings the page saves.
        /// </summary>
        public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }

        /// <summary>
        /// Category and PageName forward to the static getters, so the instance values, Storage and
        /// FullPath all use one pair of strings.
        /// </summary>
        public override string Category {
            get { return GetCategory(); }
        }

        public override string PageName {
            get { return GetPageName(); }
        }

        /// <summary>
        /// Joins category and page name with a backslash, giving "Editor\Painting\Debug
        /// Visualizer", which is the path Show passes to the options command.
        /// </summary>
        public static string FullPath {
            get { return GetCategory() + "\\" + GetPageName(); }
        }

        public static string GetCategory() {
            return @"Editor\Painting";
        }

        public static string GetPageName() {
            return "Debug Visualizer";
        }
        /// <summary>
        /// Opens the options dialog at this page by running the "Options" command with FullPath as
        /// its argument.
        /// </summary>
        public static void Show() {
            CodeRush.Command.Execute("Options", FullPath);
        }
        /// <summary>
        /// Stays false until Reload has pushed the stored values into the editors. ReloadPainters
        /// and ceEvaluatedValueOption_Changed return at once while it is false, so change events
        /// raised while the editors are being filled do not rebuild painters from half-loaded
        /// input.
        /// </summary>
        private bool _Initialized = false;

        /// <summary>
        /// The constructor flag separates the two node-map painters: false draws _NodeMapTree and
        /// true draws _NodeMapConclusiveTree. Each painter is always used with its own tree and its
        /// own panel.
        /// </summary>
        private ExpressionTreeNodeMapPainter _NodeMapPainter;
        private ExpressionTreeNodeMapPainter _NodeMapConclusivePainter;
        private ExpressionVisualizerPainter _ExpressionVisualizerPainter;
        /// <summary>
        /// Value and line painters come in groups of three (plain, focused, parent). They share a
        /// type and differ only in the node state ReloadPainters gives them, which lets a single
        /// preview show all three focus looks side by side.
        /// </summary>
        private EvaluatedValuePainter _EvaluatedValuePainter;
        private EvaluatedValuePainter _FocusedValuePainter;
        private EvaluatedValuePainter _ParentValuePainter;
        /// <summary>
        /// Line painters get two flags in ReloadColors: evaluated lines receive (true, false),
        /// unevaluated lines (false, false) and the exception line (true, true).
        /// </summary>
        private ExpressionLinePainter _EvaluatedLinePainter;
        private ExpressionLinePainter _FocusedLinePainter;
        private ExpressionLinePainter _ParentLinePainter;
        private UnevaluatedValuePainter _UnevaluatedValuePainter;
        private UnevaluatedValuePainter _FocusedUnevaluatedValuePainter;
        private UnevaluatedValuePainter _ParentUnevaluatedValuePainter;
        private ExpressionLinePainter _UnevaluatedLinePainter;
        private ExpressionLinePainter _FocusedUnevaluatedLinePainter;
        private ExpressionLinePainter _ParentUnevaluatedLinePainter;
        private EpseCallPainter _EpseCallPainter;
        private ExceptionThrownValuePainter _ExceptionThrownPainter;
        private ExpressionLinePainter _ExceptionLinePainter;
        private EvaluatedCodeBorderPainter _EvaluatedCodeBorderPainter;
        private UnevaluatedCodeBorderPainter _UnevaluatedCodeBorderPainter;
        private LoopIterationPainter _LoopIterationPainter;

        /// <summary>
        /// These three states differ only in Focus: Focused, ChildFocused and NotFocused. They are
        /// handed to the painters as the focus each one should draw.
        /// </summary>
        private ExpressionTreeNodeState _FocusedState;
        private ExpressionTreeNodeState _ParentState;
        private ExpressionTreeNodeState _State;

        /// <summary>
        /// Sample trees for the node-map previews. They are built once and never change, and each
        /// is measured by its painter to size its panel.
        /// </summary>
        private ExpressionTree _NodeMapTree;
        private ExpressionTree _NodeMapConclusiveTree;

        /// <summary>
        /// Creates every painter and both sample trees. The painters get no colors here; they
        /// receive them in ReloadPainters once Reload has run.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();

            _NodeMapPainter = new ExpressionTreeNodeMapPainter(false);
            _NodeMapConclusivePainter = new ExpressionTreeNodeMapPainter(true);
            _ExpressionVisualizerPainter = new ExpressionVisualizerPainter();
            _EvaluatedValuePainter = new EvaluatedValuePainter();
            _FocusedValuePainter = new EvaluatedValuePainter();
            _ParentValuePainter = new EvaluatedValuePainter();
            _EvaluatedLinePainter = new ExpressionLinePainter();
            _FocusedLinePainter = new ExpressionLinePainter();
            _ParentLinePainter = new ExpressionLinePainter();
            _UnevaluatedValuePainter = new UnevaluatedValuePainter();
            _FocusedUnevaluatedValuePainter = new UnevaluatedValuePainter();
            _ParentUnevaluatedValuePainter = new UnevaluatedValuePainter();
            _UnevaluatedLinePainter = new ExpressionLinePainter();
            _FocusedUnevaluatedLinePainter = new ExpressionLinePainter();
            _ParentUnevaluatedLinePainter = new ExpressionLinePainter();
            _EpseCallPainter = new EpseCallPainter();
            _ExceptionThrownPainter = new ExceptionThrownValuePainter();
            _ExceptionLinePainter = new ExpressionLinePainter();
            _EvaluatedCodeBorderPainter = new EvaluatedCodeBorderPainter();
            _UnevaluatedCodeBorderPainter = new UnevaluatedCodeBorderPainter();
            _LoopIterationPainter = new LoopIterationPainter();
            _FocusedState = new ExpressionTreeNodeState { Focus = ExpressionTreeNodeFocus.Focused };
            _ParentState = new ExpressionTreeNodeState { Focus = ExpressionTreeNodeFocus.ChildFocused };
            _State = new ExpressionTreeNodeState { Focus = ExpressionTreeNodeFocus.NotFocused };

            // One empty decor array is shared by every sample node.
            ExpressionDecor[] decors = new ExpressionDecor[0];

            ElementReferenceExpression fieldExpr = new ElementReferenceExpression("field", new SourceRange(1, 11, 1, 16));
            ElementReferenceExpression propExpr = new ElementReferenceExpression("Property", new SourceRange(1, 11, 1, 25));
            propExpr.NameQualifier = fieldExpr;
            PrimitiveExpression falseExpr = new PrimitiveExpression("false", new SourceRange(1, 29, 1, 34));
            ElementReferenceExpression localExpr = new ElementReferenceExpression("local", new SourceRange(1, 38, 1, 43));
            BinaryOperatorExpression andExpr2 = new BinaryOperatorExpression(falseExpr, BinaryOperatorType.BooleanAnd, localExpr);
            BinaryOperatorExpression andExpr1 = new BinaryOperatorExpression(propExpr, BinaryOperatorType.BooleanAnd, andExpr2);

            // The first constructor argument of each node is its parent, taken from earlier list
            // entries. Nodes must therefore be added parent first, and the indices used below
            // depend on this order.
            List<ExpressionTreeNode> nodes = new List<ExpressionTreeNode>();

            // Root node for the whole expression, evaluated to "false" and marked ChildFocused.
            // Its single decor marks the first "&&" at columns 26 to 28.
            ExpressionInfo ei0 = new ExpressionInfo {
                SourceCode = "field.Property && false && local",
                CodeToEvaluate = "field.Property && false && local"
            };
            ei0.Add(new ExpressionDecor(new SourceRange(1, 26, 1, 28), "&&"));
            nodes.Add(new ExpressionTreeNode(null, ei0, new StringExpressionResult("false"), BooleanConclusiveness.NotConclusive, ExpressionTreeNodeFocus.ChildFocused, andExpr1.Range, decors));

            ExpressionInfo ei1 = new ExpressionInfo {
                SourceCode = "field.Property",
                CodeToEvaluate = "field.Property"
            };
            ei1.Add(new ExpressionDecor(new SourceRange(1, 16, 1, 17), "."));
            // nodes[1] is "field.Property" under the root. It evaluates to "true" and is the
            // focused node, which is why the root is ChildFocused. Its decor is the "." at columns
            // 16 to 17.
            nodes.Add(new ExpressionTreeNode(nodes[0], ei1, new StringExpressionResult("true"), BooleanConclusiveness.NotConclusive, ExpressionTreeNodeFocus.Focused, propExpr.Range, decors));

            ExpressionInfo ei2 = new ExpressionInfo {
                SourceCode = "false",
                CodeToEvaluate = "false"
            };
            // nodes[2] is the "false" literal, a second child of the root.
            nodes.Add(new ExpressionTreeNode(nodes[0], ei2, new StringExpressionResult("false"), BooleanConclusiveness.NotConclusive, ExpressionTreeNodeFocus.NotFocused, falseExpr.Range, decors));

            ExpressionInfo ei4 = new ExpressionInfo {
                SourceCode = "field",
                CodeToEvaluate = "field"
            };
            // nodes[3] is "field", hanging under nodes[1], so the tree is three levels deep.
            nodes.Add(new ExpressionTreeNode(nodes[1], ei4, new StringExpressionResult("true"), BooleanConclusiveness.NotConclusive, ExpressionTreeNodeFocus.NotFocused, fieldExpr.Range, decors));

            nodes[0].CreateVisualInfo();
            nodes[1].CreateVisualInfo();
            nodes[2].CreateVisualInfo();
            // The tree is built with empty ranges; only the node list matters to the node-map
            // painter calls below.
            _NodeMapTree = new ExpressionTree(nodes, SourceRange.Empty, SourceRange.Empty);

            // The conclusive sample has the same shape and reuses ei0 and ei1, but uses fresh
            // infos with the same text for "false" and "field". It differs from the first tree
            // only in conclusiveness: the root is SingleConclusive, its two children are
            // MultipleConclusive and the leaf is NotConclusive.
            List<ExpressionTreeNode> nodesConclusive = new List<ExpressionTreeNode>();

            ExpressionInfo ei2Conclusive = new ExpressionInfo {
                SourceCode = "false",
                CodeToEvaluate = "false"
            };
            ExpressionInfo ei4Conclusive = new ExpressionInfo {
                SourceCode = "field",
                CodeToEvaluate = "field"
            };
            nodesConclusive.Add(new ExpressionTreeNode(null, ei0, new StringExpressionResult("false"), BooleanConclusiveness.SingleConclusive, ExpressionTreeNodeFocus.ChildFocused, andExpr1.Range, decors));
            nodesConclusive.Add(new ExpressionTreeNode(nodesConclusive[0], ei1, new StringExpressionResult("true"), BooleanConclusiveness.MultipleConclusive, ExpressionTreeNodeFocus.Focused, propExpr.Range, decors));
            nodesConclusive.Add(new ExpressionTreeNode(nodesConclusive[0], ei2Conclusive, new StringExpressionResult("false"), BooleanConclusiveness.MultipleConclusive, ExpressionTreeNodeFocus.NotFocused, falseExpr.Range, decors));
            nodesConclusive.Add(new ExpressionTreeNode(nodesConclusive[1], ei4Conclusive, new StringExpressionResult("true"), BooleanConclusiveness.NotConclusive, ExpressionTreeNodeFocus.NotFocused, fieldExpr.Range, decors));

            nodesConclusive[0].CreateVisualInfo();
            nodesConclusive[1].CreateVisualInfo();
            nodesConclusive[2].CreateVisualInfo();
            _NodeMapConclusiveTree = new ExpressionTree(nodesConclusive, SourceRange.Empty, SourceRange.Empty);

            // The theme subscription depends on VSSettings being present. Dispose removes it under
            // the same check, so after disposal the page is no longer reachable through that
            // event.
            if (CodeRush.VSSettings != null) {
                CodeRush.VSSettings.VSThemeChanged += VSSettings_VSThemeChanged;
            }

            // The page starts with no preview visible until a color setting is selected.
            HideAllPanels();
        }

        /// <summary>
        /// Unsubscribes from the theme event before disposing the designer components and the base
        /// page.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (CodeRush.VSSettings != null) {
                    CodeRush.VSSettings.VSThemeChanged -= VSSettings_VSThemeChanged;
                }
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Options Page

        /// <summary>
        /// Fills the three font editors only; colors are edited in lbColors. Setting EditValue
        /// raises EditValueChanged, which reaches ceEvaluatedValueOption_Changed.
        /// </summary>
        private void TransferOptionsToUI(IColorOptionsPageModel options) {
            fontEvaluatedValue.EditValue = options.ExpressionValueValueFontName;
            ceEvaluatedValueFontUseVS.Checked = options.ExpressionValueValueFontNameUseVSFont;
            spinEvaluatedValueFontSize.EditValue = options.ExpressionValueValueFontSizeRelative;
        }

        /// <summary>
        /// Builds a new model carrying only the three font values; other members keep whatever the
        /// ColorOptions initializer gives them. The spin editor holds whole numbers from 50 to 200
        /// in steps of 5, so a value of 75 converts to the int 75.
        /// </summary>
        private ColorOptions GetOptionsFromUI() {
            return new ColorOptions {
                ExpressionValueValueFontName = (string)fontEvaluatedValue.EditValue,
                ExpressionValueValueFontNameUseVSFont = ceEvaluatedValueFontUseVS.Checked,
                ExpressionValueValueFontSizeRelative = Convert.ToInt32(spinEvaluatedValueFontSize.EditValue)
            };
        }

        /// <summary>
        /// Any change to the page's storage reloads the editors and painters in the same way
        /// PreparePage does.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
            Reload(ea);
        }

        /// <summary>
        /// Clears _Initialized first so that the editor events fired by TransferOptionsToUI skip
        /// their painter reloads. The painters are then rebuilt once, at the end, from the loaded
        /// model.
        /// </summary>
        private void Reload(OptionsPageStorageEventArgs ea) {
            _Initialized = false;
            IColorOptionsPageModel options = ColorOptions.LoadOptions(ea.Storage);
            TransferOptionsToUI(options);
            // The five preview panels take the editor's plain-text background, so the samples
            // appear on the same backdrop as code.
            Color backData = CodeRush.VSSettings.PlainText.BackgroundColor;
            pnlPreviewNodeMap.BackColor = backData;
            pnlPreviewExpressionVisualizer.BackColor = backData;
            pnlPreviewEpseCall.BackColor = backData;
            pnlPreviewDebuggerVisualizer.BackColor = backData;
            pnlPreviewExceptions.BackColor = backData;
            // The loaded model is also used as the color source, so the painters get the colors
            // read from storage and not the partial model built from the editors.
            IColorOptions colors = (IColorOptions)options;
            // This must be set before ReloadPainters, which returns immediately while the flag is
            // false.
            _Initialized = true;
            ReloadPainters(colors);
        }

        /// <summary>
        /// Gives each painter its colors together with the node state it represents. The node-map
        /// painters also receive the panel they draw on. Painters reloaded here keep their colors
        /// until the next call.
        /// </summary>
        private void ReloadPainters(IColorOptions options) {
            if (!_Initialized) {
                return;
            }
            _NodeMapPainter.ReloadColors(pnlNodeMap, options);
            _NodeMapConclusivePainter.ReloadColors(pnlConclusiveNodeMap, options);
            _ExpressionVisualizerPainter.ReloadColors(options);
            _EvaluatedValuePainter.ReloadColors(options, _State);
            _FocusedValuePainter.ReloadColors(options, _FocusedState);
            _ParentValuePainter.ReloadColors(options, _ParentState);
            _EvaluatedLinePainter.ReloadColors(options, _State, true, false);
            _FocusedLinePainter.ReloadColors(options, _FocusedState, true, false);
            _ParentLinePainter.ReloadColors(options, _ParentState, true, false);
            _UnevaluatedValuePainter.ReloadColors(options, _State);
            _FocusedUnevaluatedValuePainter.ReloadColors(options, _FocusedState);
            _ParentUnevaluatedValuePainter.ReloadColors(options, _ParentState);
            _UnevaluatedLinePainter.ReloadColors(options, _State, false, false);
            _FocusedUnevaluatedLinePainter.ReloadColors(options, _FocusedState, false, false);
            _ParentUnevaluatedLinePainter.ReloadColors(options, _ParentState, false, false);
            // The refresh-call painter and both code-border painters always use the focused state,
            // because the previews only draw them around the focused sub-expression.
            _EpseCallPainter.ReloadColors(options, _FocusedState);
            _ExceptionThrownPainter.ReloadColors(options, _State);
            _ExceptionLinePainter.ReloadColors(options, _State, true, true);
            _EvaluatedCodeBorderPainter.ReloadColors(options, _FocusedState);
            _UnevaluatedCodeBorderPainter.ReloadColors(options, _FocusedState);
            _LoopIterationPainter.ReloadColors(options);
        }

        /// <summary>
        /// Returns a new 300-pixel-wide panel for one setting, or null for a null setting or a name
        /// with no ".". Its Tag holds ColorOptions.Current, and the Paint handlers read options
        /// from Tag, so this panel draws with the current saved colors and not the page's editors.
        /// </summary>
        public Control GetPreview(ColorSetting setting) {
            if (setting == null) {
                return null;
            }

            // The group is the text before the first "."; a name such as "Node Map.X" selects the
            // "Node Map" group.
            int separatorIndex = setting.Name.IndexOf(".");
            if (separatorIndex == -1) {
                return null;
            }

            PanelControl panel = new PanelControl {
                Width = 300,
                BorderStyle = BorderStyles.NoBorder,
                Tag = ColorOptions.Current,
                BackColor = CodeRush.VSSettings.BackgroundColor
            };

            string group = setting.Name.Substring(0, separatorIndex);
            switch (group) {
                // Both expression groups share the evaluated-expression sample.
                case "Expression Value":
                case "Expression Visualizer":
                    panel.Paint += pnlPreviewExpressionVisualizer_Paint;
                    break;
                case "Node Map":
                    // Lays out two node-map panels side by side. The first is at (10, 10) and the
                    // second at x = 10 + 10 + first width, so a 120-pixel-wide first panel puts
                    // the second at x = 140 with a 10-pixel gap. Each panel's size comes from its
                    // painter measuring the matching sample tree.
                    Panel nodeMapPanel = new Panel();
                    nodeMapPanel.Location = new Point(10, 10);
                    nodeMapPanel.ClientSize = _NodeMapPainter.CalculateSize(_NodeMapTree);
                    nodeMapPanel.Paint += pnlNodeMap_Paint;
                    nodeMapPanel.BackColor = ColorOptions.Current.NodeMapBackground;
                    panel.Controls.Add(nodeMapPanel);
                    Panel nodeMapConclusivePanel = new Panel();
                    nodeMapConclusivePanel.Location = new Point(10 + 10 + nodeMapPanel.Width, 10);
                    nodeMapConclusivePanel.ClientSize = _NodeMapConclusivePainter.CalculateSize(_NodeMapConclusiveTree);
                    nodeMapConclusivePanel.Paint += pnlConclusiveNodeMap_Paint;
                    nodeMapConclusivePanel.BackColor = ColorOptions.Current.NodeMapBackground;
                    panel.Controls.Add(nodeMapConclusivePanel);
                    break;
                case "Refresh Button":
                    panel.Paint += pnlPreviewEpseCall_Paint;
                    break;
                case "Debug Visualizer":
                    panel.Paint += pnlPreviewDebuggerVisualizer_Paint;
                    break;
                case "Exception Thrown":
                    panel.Paint += pnlPreviewExceptions_Paint;
                    break;
                // An unknown group yields an empty panel with no Paint handler.
                default: break;
            }
            return panel;
        }

        /// <summary>
        /// Rebuilds every painter from a model made from the editors, then shows the one preview
        /// panel that matches the selected group. A missing selection or a name without "." hides
        /// all previews.
        /// </summary>
        private void lbColors_ColorChanged(object sender, EventArgs e) {
            ColorSetting selectedSetting = lbColors.SelectedColorSetting;
            if (selectedSetting == null) {
                HideAllPanels();
                return;
            }
            int separatorIndex = selectedSetting.Name.IndexOf(".");
            if (separatorIndex == -1) {
                HideAllPanels();
                return;
            }
            ReloadPainters(GetOptionsFromUI());
            string group = selectedSetting.Name.Substring(0, separatorIndex);
            switch (group) {
                // "Expression Value" and "Expression Visualizer" end up showing the same panel
                // through two methods with identical bodies.
                case "Expression Value":
                    ShowVisualizedValuePanels();
                    break;
                case "Expression Visualizer":
                    ShowExpressionVisualizerPanels();
                    break;
                case "Node Map":
                    ShowNodeMapPanels();
                    break;
                case "Refresh Button":
                    ShowRefreshButtonPanels();
                    break;
                // The "Debug Visualizer" group shows the loop-iteration tile sample.
                case "Debug Visualizer":
                    ShowOtherPanels();
                    break;
                case "Exception Thrown":
                    ShowExceptionPanels();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Only the preview backgrounds follow a theme change; painter colors stay as they were
        /// until the next reload.
        /// </summary>
        private void VSSettings_VSThemeChanged(object sender, EventArgs e) {
            Color backData = CodeRush.VSSettings.PlainText.BackgroundColor;
            pnlPreviewNodeMap.BackColor = backData;
            pnlPreviewExpressionVisualizer.BackColor = backData;
            pnlPreviewEpseCall.BackColor = backData;
            pnlPreviewDebuggerVisualizer.BackColor = backData;
            pnlPreviewExceptions.BackColor = backData;
        }

        /// <summary>
        /// Sizes the two node-map panels from their sample trees before loading, using the same
        /// layout as GetPreview: the first at (10, 10) and the second 10 pixels to the right of the
        /// first.
        /// </summary>
        private void OptDebuggerVisualizerPainting_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            pnlNodeMap.ClientSize = _NodeMapPainter.CalculateSize(_NodeMapTree);
            pnlConclusiveNodeMap.ClientSize = _NodeMapConclusivePainter.CalculateSize(_NodeMapConclusiveTree);
            pnlNodeMap.Location = new Point(10, 10);
            pnlConclusiveNodeMap.Location = new Point(10 + 10 + pnlNodeMap.Width, 10);
            Reload(ea);
        }

        /// <summary>
        /// Saves exactly the model GetOptionsFromUI builds, meaning the three font values shown in
        /// the editors.
        /// </summary>
        private void OptDebuggerVisualizerPainting_CommitChanges(object sender, CommitChangesEventArgs ea) {
            ColorOptions model = GetOptionsFromUI();
            ColorOptions.SaveOptions(ea.Storage, model);
        }

        /// <summary>
        /// Puts the default font values into the editors without touching storage. Their change
        /// events repaint the previews, and the defaults are saved only if the page is later
        /// committed.
        /// </summary>
        private void OptDebuggerVisualizerPainting_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            TransferOptionsToUI(ColorOptions.Default);
        }

        void IOverlayTextProvider.OverlayText(string text, int lineNumber, int offset, DevExpress.ZenmeRix.Platform.Drawing.Color textColor, bool bold) {
        }

        /// <summary>
        /// Hides all five preview panels. Every Show method calls this first, so at most one
        /// preview is visible at a time.
        /// </summary>
        private void HideAllPanels() {
            pnlPreviewExpressionVisualizer.Visible = false;
            pnlPreviewNodeMap.Visible = false;
            pnlPreviewEpseCall.Visible = false;
            pnlPreviewDebuggerVisualizer.Visible = false;
            pnlPreviewExceptions.Visible = false;
        }

        /// <summary>
        /// Docks the chosen panel to fill the preview area, makes it visible and invalidates it so
        /// it repaints with the reloaded painters.
        /// </summary>
        private void ShowExpressionVisualizerPanels() {
            HideAllPanels();
            pnlPreviewExpressionVisualizer.Dock = DockStyle.Fill;
            pnlPreviewExpressionVisualizer.Visible = true;
            pnlPreviewExpressionVisualizer.Invalidate();
        }

        /// <summary>
        /// Shows the same panel as ShowExpressionVisualizerPanels; the "Expression Value" group
        /// calls this one.
        /// </summary>
        private void ShowVisualizedValuePanels() {
            HideAllPanels();
            pnlPreviewExpressionVisualizer.Dock = DockStyle.Fill;
            pnlPreviewExpressionVisualizer.Visible = true;
            pnlPreviewExpressionVisualizer.Invalidate();
        }

        private void ShowRefreshButtonPanels() {
            HideAllPanels();
            pnlPreviewEpseCall.Dock = DockStyle.Fill;
            pnlPreviewEpseCall.Visible = true;
            pnlPreviewEpseCall.Invalidate();
        }

        private void ShowNodeMapPanels() {
            HideAllPanels();
            pnlPreviewNodeMap.Dock = DockStyle.Fill;
            pnlPreviewNodeMap.Visible = true;
            pnlPreviewNodeMap.Invalidate();
        }

        private void ShowExceptionPanels() {
            HideAllPanels();
            pnlPreviewExceptions.Dock = DockStyle.Fill;
            pnlPreviewExceptions.Visible = true;
            pnlPreviewExceptions.Invalidate();
        }

        /// <summary>
        /// Shows the loop-iteration tile preview used by the "Debug Visualizer" group.
        /// </summary>
        private void ShowOtherPanels() {
            HideAllPanels();
            pnlPreviewDebuggerVisualizer.Dock = DockStyle.Fill;
            pnlPreviewDebuggerVisualizer.Visible = true;
            pnlPreviewDebuggerVisualizer.Invalidate();
        }

        /// <summary>
        /// While checked, the font picker is disabled and set to the editor's font name. That
        /// assignment raises EditValueChanged, so the previews redraw. Unchecking re-enables the
        /// picker and keeps the last name.
        /// </summary>
        private void ceEvaluatedValueFontUseVS_CheckedChanged(object sender, EventArgs e) {
            fontEvaluatedValue.Enabled = !ceEvaluatedValueFontUseVS.Checked;
            if (ceEvaluatedValueFontUseVS.Checked) {
                fontEvaluatedValue.EditValue = CodeRush.VSSettings.FontName;
            }
        }

        /// <summary>
        /// Runs on font or size edits. It rebuilds only the value and line painters of the
        /// evaluated, unevaluated and exception samples, invalidating each sample's panel after its
        /// painters. The node-map, visualizer, refresh-call, border and loop painters keep their
        /// colors.
        /// </summary>
        private void ceEvaluatedValueOption_Changed(object sender, EventArgs e) {
            if (!_Initialized) {
                return;
            }
            ColorOptions options = GetOptionsFromUI();
            _EvaluatedValuePainter.ReloadColors(options, _State);
            _FocusedValuePainter.ReloadColors(options, _FocusedState);
            _ParentValuePainter.ReloadColors(options, _ParentState);
            _EvaluatedLinePainter.ReloadColors(options, _State, true, false);
            _FocusedLinePainter.ReloadColors(options, _FocusedState, true, false);
            _ParentLinePainter.ReloadColors(options, _ParentState, true, false);
            pnlPreviewExpressionVisualizer.Invalidate();
            _UnevaluatedValuePainter.ReloadColors(options, _State);
            _FocusedUnevaluatedValuePainter.ReloadColors(options, _FocusedState);
            _ParentUnevaluatedValuePainter.ReloadColors(options, _ParentState);
            _UnevaluatedLinePainter.ReloadColors(options, _State, false, false);
            _FocusedUnevaluatedLinePainter.ReloadColors(options, _FocusedState, false, false);
            _ParentUnevaluatedLinePainter.ReloadColors(options, _ParentState, false, false);
            pnlPreviewEpseCall.Invalidate();
            _ExceptionThrownPainter.ReloadColors(options, _State);
            _ExceptionLinePainter.ReloadColors(options, _State, true, true);
            pnlPreviewExceptions.Invalidate();
        }

        #region Paint

        /// <summary>
        /// Tag holds options only on panels made by GetPreview; the page's own panels have no Tag
        /// and fall back to the editors. The row height is scaled from 96 dpi, so a height of 16 at
        /// 144 dpi gives 24 pixels.
        /// </summary>
        private void pnlPreviewExpressionVisualizer_Paint(object sender, PaintEventArgs e) {
            Control ctrl = (Control)sender;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The drawing surface wraps this Graphics so the painters, which draw through the
            // platform surface, paint into this Paint event.
            IDrawingSurface surface = PlatformEngine.CreateDrawingSurface<GdiDrawingSurfaceContext>(new GdiDrawingSurfaceContext(e.Graphics, this));
            IColorOptions options = ctrl.Tag as IColorOptions;
            if (options == null) {
                options = GetOptionsFromUI();
            }
            Font font = CodeRush.VSSettings.Font;
            double lineYOffset = options.LineTransformationLevelHeight * e.Graphics.DpiY / 96d;
            DevExpress.ZenmeRix.Platform.Drawing.Point topLeft = new DevExpress.ZenmeRix.Platform.Drawing.Point(10, 10);

            PaintEvaluatedExpressionsPreview(e, surface, options, font, topLeft, lineYOffset);
        }

        /// <summary>
        /// Options here feed only the row-height calculation; the unevaluated sample takes no font
        /// or color model.
        /// </summary>
        private void pnlPreviewEpseCall_Paint(object sender, PaintEventArgs e) {
            Control ctrl = (Control)sender;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            IDrawingSurface surface = PlatformEngine.CreateDrawingSurface<GdiDrawingSurfaceContext>(new GdiDrawingSurfaceContext(e.Graphics, this));
            IColorOptions options = ctrl.Tag as IColorOptions;
            if (options == null) {
                options = GetOptionsFromUI();
            }
            Font font = CodeRush.VSSettings.Font;
            double lineYOffset = options.LineTransformationLevelHeight * e.Graphics.DpiY / 96d;
            DevExpress.ZenmeRix.Platform.Drawing.Point topLeft = new DevExpress.ZenmeRix.Platform.Drawing.Point(10, 10);

            PaintUnevaluatedExpressionsPreview(e, surface, font, topLeft, lineYOffset);
        }

        private void pnlPreviewExceptions_Paint(object sender, PaintEventArgs e) {
            Control ctrl = (Control)sender;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            IDrawingSurface surface = PlatformEngine.CreateDrawingSurface<GdiDrawingSurfaceContext>(new GdiDrawingSurfaceContext(e.Graphics, this));
            IColorOptions options = ctrl.Tag as IColorOptions;
            if (options == null) {
                options = GetOptionsFromUI();
            }
            Font font = CodeRush.VSSettings.Font;
            double lineYOffset = options.LineTransformationLevelHeight * e.Graphics.DpiY / 96d;
            DevExpress.ZenmeRix.Platform.Drawing.Point topLeft = new DevExpress.ZenmeRix.Platform.Drawing.Point(10, 10);

            PaintExceptionsPreview(e, surface, font, topLeft, lineYOffset);
        }

        /// <summary>
        /// The node-map handlers draw their fixed tree into whichever panel raised the event, which
        /// may be the page's panel or one created by GetPreview.
        /// </summary>
        private void pnlNodeMap_Paint(object sender, PaintEventArgs e) {
            _NodeMapPainter.DrawNodeMap(_NodeMapTree, (Control)sender, e);
        }
        private void pnlConclusiveNodeMap_Paint(object sender, PaintEventArgs e) {
            _NodeMapConclusivePainter.DrawNodeMap(_NodeMapConclusiveTree, (Control)sender, e);
        }
        /// <summary>
        /// Draws one red loop-iteration tile labelled "1" at (10, 10). Its side is 16 pixels scaled
        /// by dpi, so it is 20 pixels at 120 dpi.
        /// </summary>
        private void pnlPreviewDebuggerVisualizer_Paint(object sender, PaintEventArgs e) {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            IDrawingSurface surface = PlatformEngine.CreateDrawingSurface<GdiDrawingSurfaceContext>(new GdiDrawingSurfaceContext(e.Graphics, this));
            TileIconData iconData = new TileIconData(SourceRange.Empty, SourcePoint.Empty, IconImage.Red);
            iconData.TextValue = "1";
            double tileHeight = 16 * e.Graphics.DpiY / 96d;
            _LoopIterationPainter.DrawTileIcon(surface, new Rect(10, 10, tileHeight, tileHeight), iconData);
        }

        /// <summary>
        /// Draws "var foo = bar.Baz &amp;&amp; false &amp;&amp; local;" and stacks value rows under
        /// it, each lineYOffset high. Row two shows "false" under the whole expression with the
        /// parent painters. Row three shows "true" under "bar.Baz" with the focused painters,
        /// followed by echoed "&amp;&amp;" operators and the values under "false" and "local". The
        /// background is drawn before the border and the code text, so the text ends up on top.
        /// </summary>
        private void PaintEvaluatedExpressionsPreview(PaintEventArgs e, IDrawingSurface surface, IColorOptions options, Font font, DevExpress.ZenmeRix.Platform.Drawing.Point topLeft, double lineYOffset) {
            SizeF sizeFirstLine = e.Graphics.MeasureString("var foo = ", font);
            Rect rcFirstLine = new Rect(topLeft.X, topLeft.Y, sizeFirstLine.Width, Math.Floor(sizeFirstLine.Height));
            _ExpressionVisualizerPainter.DrawCurrentStatementCode(surface, "var foo = ", rcFirstLine);
            SizeF sizeCode = e.Graphics.MeasureString("bar.Baz && false && local", font);
            SizeF sizeFirstExpr = e.Graphics.MeasureString("bar.Baz", font);
            // Only the Right edge of this rectangle is used: it places ";" right after the code,
            // at the first line's right edge plus the measured code width.
            Rect rcFirstExprError = new Rect(rcFirstLine.Right, rcFirstLine.Bottom, sizeCode.Width, 2.5 * lineYOffset);
            // Box widths are floored and reduced by one pixel, so a measured width of 52.7 gives a
            // 51-pixel box.
            Rect rcFirstExpr = new Rect(rcFirstLine.TopRight, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeFirstExpr.Width) - 1, sizeFirstExpr.Height));
            Rect rcCode = new Rect(rcFirstLine.Right, rcFirstLine.Top, sizeCode.Width, Math.Floor(sizeCode.Height));
            SizeF sizeSemicolon = e.Graphics.MeasureString(";", font);
            Rect rcSemicolon = new Rect(rcFirstExprError.Right, rcFirstLine.Top, sizeSemicolon.Width, Math.Floor(sizeSemicolon.Height));
            _ExpressionVisualizerPainter.DrawCurrentStatementCode(surface, ";", rcSemicolon);
            _ExpressionVisualizerPainter.DrawExpressionVisualizerCodeBackground(surface, rcCode);
            _EvaluatedCodeBorderPainter.DrawCodeBorder(surface, rcFirstExpr);
            _ExpressionVisualizerPainter.DrawExpressionVisualizerCode(surface, "bar.Baz && false && local", rcCode);
            // The second row starts one pixel below the code rectangle, and each further row sits
            // one lineYOffset lower.
            DevExpress.ZenmeRix.Platform.Drawing.Point secondLine = rcCode.BottomLeft.Offset(0, 1);
            Rect rc2 = new Rect(secondLine, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(rcCode.Width) - 1, lineYOffset));
            FormattedStringFont fontValue = new FormattedStringFont(options.ExpressionValueValueFontName, options.ExpressionValueValueFontSize, FontStyle.Regular);
            _ParentValuePainter.DrawEvaluatedValue(surface, rc2, rc2, new FormattedString[] {
                new FormattedString("false", fontValue, options.ExpressionValueValueTextColor)
            }, false, false, false, false);
            _ParentLinePainter.DrawTopLine(surface, secondLine, rc2.TopRight);
            DevExpress.ZenmeRix.Platform.Drawing.Point thirdLine = secondLine.Offset(0, lineYOffset);
            Rect rc3 = new Rect(thirdLine, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeFirstExpr.Width) - 1, lineYOffset));
            _FocusedValuePainter.DrawEvaluatedValue(surface, rc3, rc3, new FormattedString[] {
                new FormattedString("true", fontValue, options.ExpressionValueValueTextColor)
            }, false, true, false, true);
            _FocusedLinePainter.DrawTopLine(surface, thirdLine, rc3.TopRight);
            SizeF sizeSpace = e.Graphics.MeasureString(" ", font);
            SizeF sizeAnd = e.Graphics.MeasureString("&&", font);
            DevExpress.ZenmeRix.Platform.Drawing.Size andSize = new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeAnd.Width) - 1, lineYOffset);
            // Each next box starts one measured space width to the right of the previous box, so
            // the echoed operators and values line up with the spacing of the code text.
            DevExpress.ZenmeRix.Platform.Drawing.Point firstAndPosition = rc3.TopRight.Offset(sizeSpace.Width, 0);
            Rect rcFirstAnd = new Rect(firstAndPosition, andSize);
            _ExpressionVisualizerPainter.DrawExpressionVisualizerRepeatedCode(surface, "&&", rcFirstAnd);
            SizeF sizeFalse = e.Graphics.MeasureString("false", font);
            DevExpress.ZenmeRix.Platform.Drawing.Point falsePosition = rcFirstAnd.TopRight.Offset(sizeSpace.Width, 0);
            Rect rcFalse = new Rect(falsePosition, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeFalse.Width) - 1, lineYOffset));
            // The conclusive "false" is drawn in italics with the conclusive text color; the other
            // values are regular with the normal value color.
            FormattedStringFont fontItalicValue = new FormattedStringFont(options.ExpressionValueValueFontName, options.ExpressionValueValueFontSize, FontStyle.Italic);
            _EvaluatedValuePainter.DrawEvaluatedValue(surface, rcFalse, rcFalse, new FormattedString[] {
                new FormattedString("false", fontItalicValue, options.ExpressionValueConclusiveValueTextColor)}
            , false, true, false, true);
            _EvaluatedLinePainter.DrawTopLine(surface, falsePosition, rcFalse.TopRight);
            DevExpress.ZenmeRix.Platform.Drawing.Point secondAndPosition = rcFalse.TopRight.Offset(sizeSpace.Width, 0);
            Rect rcSecondAnd = new Rect(secondAndPosition, andSize);
            _ExpressionVisualizerPainter.DrawExpressionVisualizerRepeatedCode(surface, "&&", rcSecondAnd);
            SizeF sizeLocal = e.Graphics.MeasureString("local", font);
            DevExpress.ZenmeRix.Platform.Drawing.Point localPosition = rcSecondAnd.TopRight.Offset(sizeSpace.Width, 0);
            Rect rcLocal = new Rect(localPosition, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeLocal.Width) - 1, lineYOffset));
            _EvaluatedValuePainter.DrawEvaluatedValue(surface, rcLocal, rcLocal, new FormattedString[] {
                new FormattedString("true", fontValue, options.ExpressionValueValueTextColor)}
            , false, true, false, true);
            _EvaluatedLinePainter.DrawTopLine(surface, localPosition, rcLocal.TopRight);
        }

        /// <summary>
        /// Uses the same layout as the evaluated sample with "bar.Bar() &amp;&amp; Baz()". The
        /// boxes show unevaluated markers instead of values: parent under the whole code, focused
        /// under "bar.Bar()" and plain under "Baz()". A refresh-call underline is drawn under
        /// "Bar".
        /// </summary>
        private void PaintUnevaluatedExpressionsPreview(PaintEventArgs e, IDrawingSurface surface, Font font, DevExpress.ZenmeRix.Platform.Drawing.Point topLeft, double lineYOffset) {
            SizeF sizeFirstLine = e.Graphics.MeasureString("var foo = ", font);
            Rect rcFirstLine = new Rect(topLeft.X, topLeft.Y, sizeFirstLine.Width, Math.Floor(sizeFirstLine.Height));
            _ExpressionVisualizerPainter.DrawCurrentStatementCode(surface, "var foo = ", rcFirstLine);
            SizeF sizeCode = e.Graphics.MeasureString("bar.Bar() && Baz()", font);
            SizeF sizeFirstExpr = e.Graphics.MeasureString("bar.Bar()", font);
            Rect rcFirstExprError = new Rect(rcFirstLine.Right, rcFirstLine.Bottom, sizeCode.Width, 2.5 * lineYOffset);
            Rect rcFirstExpr = new Rect(rcFirstLine.TopRight, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeFirstExpr.Width) - 1, sizeFirstExpr.Height));
            Rect rcCode = new Rect(rcFirstLine.Right, rcFirstLine.Top, sizeCode.Width, Math.Floor(sizeCode.Height));
            SizeF sizeSemicolon = e.Graphics.MeasureString(";", font);
            Rect rcSemicolon = new Rect(rcFirstExprError.Right, rcFirstLine.Top, sizeSemicolon.Width, Math.Floor(sizeSemicolon.Height));
            _ExpressionVisualizerPainter.DrawCurrentStatementCode(surface, ";", rcSemicolon);
            _ExpressionVisualizerPainter.DrawExpressionVisualizerCodeBackground(surface, rcCode);
            _UnevaluatedCodeBorderPainter.DrawCodeBorder(surface, rcFirstExpr);
            _ExpressionVisualizerPainter.DrawExpressionVisualizerCode(surface, "bar.Bar() && Baz()", rcCode);
            DevExpress.ZenmeRix.Platform.Drawing.Point secondLine = rcCode.BottomLeft.Offset(0, 1);
            Rect rc2 = new Rect(secondLine, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(rcCode.Width) - 1, lineYOffset));
            _ParentUnevaluatedValuePainter.DrawUnevaluatedValue(surface, rc2, true);
            _ParentUnevaluatedLinePainter.DrawTopLine(surface, secondLine, rc2.TopRight);
            SizeF sizeBar = e.Graphics.MeasureString("Bar", font);
            SizeF sizeBarDot = e.Graphics.MeasureString("bar.", font);
            // The underline starts at the first line's right edge plus floor(width of "bar.")
            // minus 2, at the first line's bottom, and is floor(width of "Bar") minus 3 long. For
            // example, widths of 28.4 and 22.6 start it 26 pixels into the code and make it 19
            // pixels long.
            DevExpress.ZenmeRix.Platform.Drawing.Point dotTop = new DevExpress.ZenmeRix.Platform.Drawing.Point(rcFirstLine.Right + Math.Floor(sizeBarDot.Width) - 2, rcFirstLine.Bottom);
            _EpseCallPainter.DrawEpseUnderline(surface, dotTop, dotTop.Offset(Math.Floor(sizeBar.Width) - 3, 0));
            DevExpress.ZenmeRix.Platform.Drawing.Point thirdLine = secondLine.Offset(0, lineYOffset);
            Rect rc3 = new Rect(thirdLine, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeFirstExpr.Width) - 1, lineYOffset));
            _FocusedUnevaluatedValuePainter.DrawUnevaluatedValue(surface, rc3, true);
            _FocusedUnevaluatedLinePainter.DrawTopLine(surface, thirdLine, rc3.TopRight);
            SizeF sizeSpace = e.Graphics.MeasureString(" ", font);
            SizeF sizeAnd = e.Graphics.MeasureString("&&", font);
            DevExpress.ZenmeRix.Platform.Drawing.Size andSize = new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeAnd.Width) - 1, lineYOffset);
            DevExpress.ZenmeRix.Platform.Drawing.Point firstAndPosition = rc3.TopRight.Offset(sizeSpace.Width, 0);
            Rect rcFirstAnd = new Rect(firstAndPosition, andSize);
            _ExpressionVisualizerPainter.DrawExpressionVisualizerRepeatedCode(surface, "&&", rcFirstAnd);
            SizeF sizeBaz = e.Graphics.MeasureString("Baz()", font);
            DevExpress.ZenmeRix.Platform.Drawing.Point bazPosition = rcFirstAnd.TopRight.Offset(sizeSpace.Width, 0);
            Rect rcBaz = new Rect(bazPosition, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeBaz.Width) - 1, lineYOffset));
            _UnevaluatedValuePainter.DrawUnevaluatedValue(surface, rcBaz, true);
            _UnevaluatedLinePainter.DrawTopLine(surface, bazPosition, rcBaz.TopRight);
        }

        /// <summary>
        /// Uses the same code and layout as the unevaluated sample, but every row box uses the
        /// exception painter. Its top line runs from the box's left edge to its right edge, and one
        /// line painter is shared by all three rows.
        /// </summary>
        private void PaintExceptionsPreview(PaintEventArgs e, IDrawingSurface surface, Font font, DevExpress.ZenmeRix.Platform.Drawing.Point topLeft, double lineYOffset) {
            SizeF sizeFirstLine = e.Graphics.MeasureString("var foo = ", font);
            Rect rcFirstLine = new Rect(topLeft.X, topLeft.Y, sizeFirstLine.Width, Math.Floor(sizeFirstLine.Height));
            _ExpressionVisualizerPainter.DrawCurrentStatementCode(surface, "var foo = ", rcFirstLine);
            SizeF sizeCode = e.Graphics.MeasureString("bar.Bar() && Baz()", font);
            SizeF sizeFirstExpr = e.Graphics.MeasureString("bar.Bar()", font);
            Rect rcFirstExprError = new Rect(rcFirstLine.Right, rcFirstLine.Bottom, sizeCode.Width, 2.5 * lineYOffset);
            Rect rcFirstExpr = new Rect(rcFirstLine.TopRight, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeFirstExpr.Width) - 1, sizeFirstExpr.Height));
            Rect rcCode = new Rect(rcFirstLine.Right, rcFirstLine.Top, sizeCode.Width, Math.Floor(sizeCode.Height));
            SizeF sizeSemicolon = e.Graphics.MeasureString(";", font);
            Rect rcSemicolon = new Rect(rcFirstExprError.Right, rcFirstLine.Top, sizeSemicolon.Width, Math.Floor(sizeSemicolon.Height));
            _ExpressionVisualizerPainter.DrawCurrentStatementCode(surface, ";", rcSemicolon);
            _ExpressionVisualizerPainter.DrawExpressionVisualizerCodeBackground(surface, rcCode);
            _UnevaluatedCodeBorderPainter.DrawCodeBorder(surface, rcFirstExpr);
            _ExpressionVisualizerPainter.DrawExpressionVisualizerCode(surface, "bar.Bar() && Baz()", rcCode);
            DevExpress.ZenmeRix.Platform.Drawing.Point secondLine = rcCode.BottomLeft.Offset(0, 1);
            Rect rcFirstError = new Rect(secondLine, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(rcCode.Width) - 1, lineYOffset));
            _ExceptionThrownPainter.DrawExceptionThrownValue(surface, rcFirstError, true);
            _ExceptionLinePainter.DrawTopLine(surface, rcFirstError.TopLeft, rcFirstError.TopRight);
            DevExpress.ZenmeRix.Platform.Drawing.Point thirdLine = secondLine.Offset(0, lineYOffset);
            Rect rcFirstExprError2 = new Rect(thirdLine, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeFirstExpr.Width) - 1, lineYOffset));
            _ExceptionThrownPainter.DrawExceptionThrownValue(surface, rcFirstExprError2, true);
            _ExceptionLinePainter.DrawTopLine(surface, rcFirstExprError2.TopLeft, rcFirstExprError2.TopRight);
            SizeF sizeSpace = e.Graphics.MeasureString(" ", font);
            SizeF sizeAnd = e.Graphics.MeasureString("&&", font);
            DevExpress.ZenmeRix.Platform.Drawing.Size andSize = new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeAnd.Width) - 1, lineYOffset);
            DevExpress.ZenmeRix.Platform.Drawing.Point firstAndPosition = rcFirstExprError2.TopRight.Offset(sizeSpace.Width, 0);
            Rect rcFirstAnd = new Rect(firstAndPosition, andSize);
            _ExpressionVisualizerPainter.DrawExpressionVisualizerRepeatedCode(surface, "&&", rcFirstAnd);
            SizeF sizeBaz = e.Graphics.MeasureString("Baz()", font);
            DevExpress.ZenmeRix.Platform.Drawing.Point bazPosition = rcFirstAnd.TopRight.Offset(sizeSpace.Width, 0);
            Rect rcBaz = new Rect(bazPosition, new DevExpress.ZenmeRix.Platform.Drawing.Size(Math.Floor(sizeBaz.Width) - 1, lineYOffset));
            _ExceptionThrownPainter.DrawExceptionThrownValue(surface, rcBaz, true);
            _ExceptionLinePainter.DrawTopLine(surface, rcBaz.TopLeft, rcBaz.TopRight);
        }

        #endregion
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Container of designer components, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlPreviewExpressionVisualizer;
        private System.Windows.Forms.Panel pnlPreviewNodeMap;
        /// <summary>
        /// Hosts the five preview panels, which the Show methods dock to fill it one at a time.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl gcPreview;
        private System.Windows.Forms.Panel pnlPreviewEpseCall;
        private System.Windows.Forms.Panel pnlPreviewDebuggerVisualizer;
        private System.Windows.Forms.Panel pnlPreviewExceptions;
        /// <summary>
        /// The color list bound to the "Debug Visualizer" group. Its ColorChanged event drives
        /// which preview is shown.
        /// </summary>
        private DevExpress.CodeRush.UserControls.ColorSettingList lbColors;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.FontEdit fontEvaluatedValue;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spinEvaluatedValueFontSize;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblEvaluatedCodeFont;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblEvaluatedValueFontSize;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceEvaluatedValueFontUseVS;
        /// <summary>
        /// Children of pnlPreviewNodeMap. PreparePage replaces their designer sizes and locations
        /// with values measured from the sample trees.
        /// </summary>
        private System.Windows.Forms.Panel pnlNodeMap;
        private System.Windows.Forms.Panel pnlConclusiveNodeMap;

        /// <summary>
        /// Creates and lays out the controls and wires every handler the page relies on. This
        /// covers Paint for four preview panels and both node maps, EditValueChanged of the font
        /// and size editors, the check box, the color list, and the page's CommitChanges,
        /// PreparePage and RestoreDefaults events. The size editor starts at 50 and accepts whole
        /// numbers from 50 to 200 in steps of 5.
        /// </summary>
        private void InitializeComponent() {
            this.pnlPreviewExpressionVisualizer = new System.Windows.Forms.Panel();
            this.pnlPreviewNodeMap = new System.Windows.Forms.Panel();
            this.pnlPreviewEpseCall = new System.Windows.Forms.Panel();
            this.gcPreview = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.pnlPreviewExceptions = new System.Windows.Forms.Panel();
            this.pnlPreviewDebuggerVisualizer = new System.Windows.Forms.Panel();
            this.lbColors = new DevExpress.CodeRush.UserControls.ColorSettingList();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.fontEvaluatedValue = new DevExpress.ZenmeRix.Controls.XtraEditors.FontEdit();
            this.spinEvaluatedValueFontSize = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lblEvaluatedCodeFont = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblEvaluatedValueFontSize = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.ceEvaluatedValueFontUseVS = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.pnlNodeMap = new System.Windows.Forms.Panel();
            this.pnlConclusiveNodeMap = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcPreview)).BeginInit();
            this.gcPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lbColors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fontEvaluatedValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEvaluatedValueFontSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceEvaluatedValueFontUseVS.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlPreviewExpressionVisualizer
            // 
            this.pnlPreviewExpressionVisualizer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pnlPreviewExpressionVisualizer.Location = new System.Drawing.Point(24, 25);
            this.pnlPreviewExpressionVisualizer.Name = "pnlPreviewExpressionVisualizer";
            this.pnlPreviewExpressionVisualizer.Size = new System.Drawing.Size(339, 136);
            this.pnlPreviewExpressionVisualizer.TabIndex = 36;
            this.pnlPreviewExpressionVisualizer.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreviewExpressionVisualizer_Paint);
            // 
            // pnlPreviewNodeMap
            // 
            this.pnlPreviewNodeMap.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pnlPreviewNodeMap.Controls.Add(this.pnlNodeMap);
            this.pnlPreviewNodeMap.Controls.Add(this.pnlConclusiveNodeMap);
            this.pnlPreviewNodeMap.Location = new System.Drawing.Point(8, 29);
            this.pnlPreviewNodeMap.Name = "pnlPreviewNodeMap";
            this.pnlPreviewNodeMap.Size = new System.Drawing.Size(339, 136);
            this.pnlPreviewNodeMap.TabIndex = 37;
            // 
            // pnlPreviewEpseCall
            // 
            this.pnlPreviewEpseCall.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pnlPreviewEpseCall.Location = new System.Drawing.Point(5, 61);
            this.pnlPreviewEpseCall.Name = "pnlPreviewEpseCall";
            this.pnlPreviewEpseCall.Size = new System.Drawing.Size(339, 136);
            this.pnlPreviewEpseCall.TabIndex = 1;
            this.pnlPreviewEpseCall.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreviewEpseCall_Paint);
            // 
            // gcPreview
            // 
            this.gcPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gcPreview.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gcPreview.Controls.Add(this.pnlPreviewExceptions);
            this.gcPreview.Controls.Add(this.pnlPreviewDebuggerVisualizer);
            this.gcPreview.Controls.Add(this.pnlPreviewEpseCall);
            this.gcPreview.Controls.Add(this.pnlPreviewExpressionVisualizer);
            this.gcPreview.Controls.Add(this.pnlPreviewNodeMap);
            this.gcPreview.Location = new System.Drawing.Point(7, 323);
            this.gcPreview.Name = "gcPreview";
            this.gcPreview.Size = new System.Drawing.Size(513, 119);
            this.gcPreview.TabIndex = 8;
            // 
            // pnlPreviewExceptions
            // 
            this.pnlPreviewExceptions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pnlPreviewExceptions.Location = new System.Drawing.Point(37, 19);
            this.pnlPreviewExceptions.Name = "pnlPreviewExceptions";
            this.pnlPreviewExceptions.Size = new System.Drawing.Size(339, 136);
            this.pnlPreviewExceptions.TabIndex = 39;
            this.pnlPreviewExceptions.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreviewExceptions_Paint);
            // 
            // pnlPreviewDebuggerVisualizer
            // 
            this.pnlPreviewDebuggerVisualizer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pnlPreviewDebuggerVisualizer.Location = new System.Drawing.Point(13, 24);
            this.pnlPreviewDebuggerVisualizer.Name = "pnlPreviewDebuggerVisualizer";
            this.pnlPreviewDebuggerVisualizer.Size = new System.Drawing.Size(339, 136);
            this.pnlPreviewDebuggerVisualizer.TabIndex = 38;
            this.pnlPreviewDebuggerVisualizer.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreviewDebuggerVisualizer_Paint);
            // 
            // lbColors
            // 
            this.lbColors.BindingGroup = "Debug Visualizer";
            this.lbColors.Location = new System.Drawing.Point(7, 88);
            this.lbColors.Name = "lbColors";
            this.lbColors.PageName = null;
            this.lbColors.Size = new System.Drawing.Size(521, 210);
            this.lbColors.TabIndex = 9;
            this.lbColors.ColorChanged += new System.EventHandler(this.lbColors_ColorChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelControl1.Location = new System.Drawing.Point(7, 69);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(39, 13);
            this.labelControl1.TabIndex = 10;
            this.labelControl1.Text = "Colors:";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(7, 304);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(79, 13);
            this.labelControl2.TabIndex = 11;
            this.labelControl2.Text = "Sample preview:";
            // 
            // fontEvaluatedValue
            // 
            this.fontEvaluatedValue.Location = new System.Drawing.Point(7, 11);
            this.fontEvaluatedValue.Name = "fontEvaluatedValue";
            this.fontEvaluatedValue.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.fontEvaluatedValue.Size = new System.Drawing.Size(100, 20);
            this.fontEvaluatedValue.TabIndex = 17;
            this.fontEvaluatedValue.EditValueChanged += new System.EventHandler(this.ceEvaluatedValueOption_Changed);
            // 
            // spinEvaluatedValueFontSize
            // 
            this.spinEvaluatedValueFontSize.EditValue = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.spinEvaluatedValueFontSize.Location = new System.Drawing.Point(7, 35);
            this.spinEvaluatedValueFontSize.Name = "spinEvaluatedValueFontSize";
            this.spinEvaluatedValueFontSize.Properties.AllowNullInput = DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.False;
            this.spinEvaluatedValueFontSize.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spinEvaluatedValueFontSize.Properties.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.spinEvaluatedValueFontSize.Properties.IsFloatValue = false;
            this.spinEvaluatedValueFontSize.Properties.Mask.EditMask = "P0";
            this.spinEvaluatedValueFontSize.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.spinEvaluatedValueFontSize.Properties.MaxValue = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.spinEvaluatedValueFontSize.Properties.MinValue = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.spinEvaluatedValueFontSize.Size = new System.Drawing.Size(100, 20);
            this.spinEvaluatedValueFontSize.TabIndex = 16;
            this.spinEvaluatedValueFontSize.EditValueChanged += new System.EventHandler(this.ceEvaluatedValueOption_Changed);
            // 
            // lblEvaluatedCodeFont
            // 
            this.lblEvaluatedCodeFont.Location = new System.Drawing.Point(115, 14);
            this.lblEvaluatedCodeFont.Name = "lblEvaluatedCodeFont";
            this.lblEvaluatedCodeFont.Size = new System.Drawing.Size(64, 13);
            this.lblEvaluatedCodeFont.TabIndex = 14;
            this.lblEvaluatedCodeFont.Text = "Font of value";
            // 
            // lblEvaluatedValueFontSize
            // 
            this.lblEvaluatedValueFontSize.Location = new System.Drawing.Point(115, 39);
            this.lblEvaluatedValueFontSize.Name = "lblEvaluatedValueFontSize";
            this.lblEvaluatedValueFontSize.Size = new System.Drawing.Size(215, 13);
            this.lblEvaluatedValueFontSize.TabIndex = 15;
            this.lblEvaluatedValueFontSize.Text = "Font size, relative to VS code editor font size";
            // 
            // ceEvaluatedValueFontUseVS
            // 
            this.ceEvaluatedValueFontUseVS.Location = new System.Drawing.Point(224, 11);
            this.ceEvaluatedValueFontUseVS.Name = "ceEvaluatedValueFontUseVS";
            this.ceEvaluatedValueFontUseVS.Properties.Caption = "Match the VS editor font";
            this.ceEvaluatedValueFontUseVS.Size = new System.Drawing.Size(150, 19);
            this.ceEvaluatedValueFontUseVS.TabIndex = 0;
            this.ceEvaluatedValueFontUseVS.CheckedChanged += new System.EventHandler(this.ceEvaluatedValueFontUseVS_CheckedChanged);
            // 
            // pnlNodeMap
            // 
            this.pnlNodeMap.Location = new System.Drawing.Point(397, 45);
            this.pnlNodeMap.Name = "pnlNodeMap";
            this.pnlNodeMap.Size = new System.Drawing.Size(200, 100);
            this.pnlNodeMap.TabIndex = 40;
            this.pnlNodeMap.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlNodeMap_Paint);
            // 
            // pnlConclusiveNodeMap
            // 
            this.pnlConclusiveNodeMap.Location = new System.Drawing.Point(336, 5);
            this.pnlConclusiveNodeMap.Name = "pnlConclusiveNodeMap";
            this.pnlConclusiveNodeMap.Size = new System.Drawing.Size(200, 100);
            this.pnlConclusiveNodeMap.TabIndex = 0;
            this.pnlConclusiveNodeMap.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlConclusiveNodeMap_Paint);
            // 
            // OptDebuggerVisualizerPainting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.ceEvaluatedValueFontUseVS);
            this.Controls.Add(this.lblEvaluatedValueFontSize);
            this.Controls.Add(this.lblEvaluatedCodeFont);
            this.Controls.Add(this.spinEvaluatedValueFontSize);
            this.Controls.Add(this.fontEvaluatedValue);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.lbColors);
            this.Controls.Add(this.gcPreview);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "OptDebuggerVisualizerPainting";
            this.Size = new System.Drawing.Size(527, 445);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptDebuggerVisualizerPainting_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptDebuggerVisualizerPainting_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptDebuggerVisualizerPainting_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcPreview)).EndInit();
            this.gcPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lbColors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fontEvaluatedValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEvaluatedValueFontSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceEvaluatedValueFontUseVS.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
