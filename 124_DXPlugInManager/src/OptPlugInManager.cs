/*
 * Shows an options page that lists plug-in assemblies in a grid, with a side tree of the focused
 * assembly's demandable items grouped by demand type. When the page is prepared it fills the combo
 * editors, rebuilds the shared bound collection from four loader-engine sources and restores a
 * saved grid layout. Commit saves the collection's edits, and both commit and cancel save the
 * layout. Moving focus in the grid rebuilds the tree and the toolbar button states, and moving
 * focus in the tree enables the go-to-options-page button. Toolbar clicks, context menu items and
 * options-changed events reload the collection while keeping the grid's scroll position and
 * focused row handle.
 */
namespace DX_PlugInManager {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Collections.Generic;
    using DevExpress.ZenmeRix.Controls.XtraBars;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraTreeList;
    using System.Windows.Forms.VisualStyles;
    using System.Drawing.Drawing2D;
    using DevExpress.CodeRush.Common;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Diagnostics.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
    using System.IO;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
    using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;


    [UserLevel(UserLevel.Expert)]
    public class OptPlugInManager : OptionsPage {
        /// <summary>
        /// The one collection bound to the grid for the page's lifetime; ReLoadCollection clears
        /// and refills it rather than replacing it, so every focused-row lookup and the commit-time
        /// SaveChanges use this same instance.
        /// </summary>
        GridIBindingListRecords _DisplayedCollection;
        /// <summary>
        /// Starts false; each press of the Only Developed button flips it, and ReLoadCollection
        /// passes it to every CollectPluginAssemblies call as the filter flag.
        /// </summary>
        bool _ShowOnlyUnderDevelop;

        public OptPlugInManager() {
            InitializeComponent();
            // Paired with the removal in Dispose; without that removal the event would keep
            // calling into a disposed page.
            EventNexus.OptionsChanged += EventNexus_OptionsChanged;
            _DisplayedCollection = new GridIBindingListRecords();
            gridAssembly.DataSource = _DisplayedCollection;
            // These FieldName values repeat the designer's settings after InitializeComponent, and
            // each must name the record member that the column shows; a mismatch leaves the column
            // empty.
            gridColumnGroup.FieldName = "AssemblyType";
            gridColumnAssembly.FieldName = "Name";
            gridColumnLoadType.FieldName = "LoadType";
            gridColumnLoadState.FieldName = "State";
            gridColumnLoadTime.FieldName = "LoadTime";
            gridColumnLoadDisable.FieldName = "LoadDisable";
            gridColumnLDAfterRestart.FieldName = "LoadDisableAfterRestart";
            gridColumnEvaluationStatus.FieldName = "EvalStatus";
            gridColumnAssemblyVersion.FieldName = "AssemblyVersion";
            gridColumnCommunity.FieldName = "Community";
        }


        protected override void Initialize() {
            base.Initialize();
            // Removed again in Dispose, together with the OptionsChanged handler added in the
            // constructor.
            EventNexus.VisualStudioDeactivated += EventNexus_VisualStudioDeactivated;
        }

        public static string GetCategory() {
            return "Core";
        }


        public static string GetPageName() {
            return "Plug-in Manager";
        }

        public static DecoupledStorage Storage {
            // Uses the same category and page name that the Category and PageName overrides
            // report, so this storage and the page stay keyed alike.
            get { return CodeRush.Options.GetStorage(OptPlugInManager.GetCategory(), OptPlugInManager.GetPageName()); }
        }

        #region Overrides of ControlBase

        public override string Category {
            get { return GetCategory(); }
        }

        public override string PageName {
            get { return GetPageName(); }
        }

        #endregion

        #region Page Events
        #region CommitChanges

        private void OptPlugInManager_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
            // Tooltips are cleared first so none stays on screen after the page closes; then the
            // edits are saved, and only after that is the layout written.
            gridView1.ClearToolTips();
            _DisplayedCollection.SaveChanges();
            SaveLayout();
        }

        #endregion

        #region PreparePage

        private void OptPlugInManager_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            // Enum.GetValues returns an untyped Array, so each value is copied into an object[] to
            // suit Items.AddRange; the combo then offers every PlugInLoadType member in
            // declaration order.
            System.Array arKind = Enum.GetValues(typeof(DevExpress.CodeRush.Common.PlugInLoadType));
            object[] objectsKind = new object[arKind.Length];
            for (int i = 0; i < arKind.Length; i++)
                objectsKind[i] = arKind.GetValue(i);

            cmbLoadType.Items.AddRange(objectsKind);

             // Same copy as above, for the EvaluationStatus editor.
             System.Array arKind3 = Enum.GetValues(typeof(DevExpress.CodeRush.Common.EvaluationStatus));
             object[] objectsKind3 = new object[arKind3.Length];
             for (int i = 0; i < arKind3.Length; i++)
                 objectsKind3[i] = arKind3.GetValue(i);

             cmbEvaluationStatus.Items.AddRange(objectsKind3);

            // Data is loaded before the layout is restored, so the restored sorting and grouping
            // apply to the filled grid.
            ReLoadCollection();
            RestoreLayout();
            // Moving focus forward and back raises FocusedRowChanged, which fills the profile tree
            // and button states for the first row; on an empty or one-row grid a move may fail,
            // and any exception is ignored.
            try {
                gridView1.MoveNext();
                gridView1.MovePrev();
            }
            catch { ;}
        }

        #endregion

        #region CancelChanges

        private void OptPlugInManager_CancelChanges(object sender, OptionsPageStorageEventArgs ea) {
            // Cancel discards no collection edits here; it only clears tooltips and still saves
            // the grid layout.
            gridView1.ClearToolTips();
            SaveLayout();
        }

        #endregion
        #endregion

        #region Collection load helpers
        /// <summary>
        /// Detaching the data source while clearing and refilling keeps the grid from reacting to
        /// each change; the finally block reattaches it and ends the update even if a collect call
        /// throws, leaving whatever was gathered so far.
        /// </summary>
        private void ReLoadCollection() {
            gridView1.BeginUpdate();
            gridAssembly.DataSource = null;
            _DisplayedCollection.Clear();
            try {
                // The loader's assembly lists are refreshed before they are read, so newly added
                // or deleted files show up.
                CodeRush.LoaderEngine.RefreshPluginAssemblyCollections();
                // Rows are appended in this order: plug-ins, system plug-ins, community plug-ins,
                // then community system assemblies; the last argument is true only for the two
                // community sources.
                PluginManagerHelper.CollectPluginAssemblies(CodeRush.LoaderEngine.PlugIns, _DisplayedCollection, _ShowOnlyUnderDevelop, false);
                PluginManagerHelper.CollectPluginAssemblies(CodeRush.LoaderEngine.SystemPlugIns, _DisplayedCollection, _ShowOnlyUnderDevelop, false);
                PluginManagerHelper.CollectPluginAssemblies(CodeRush.LoaderEngine.CommunityPlugIns, _DisplayedCollection, _ShowOnlyUnderDevelop, true);
                PluginManagerHelper.CollectPluginAssemblies(CodeRush.LoaderEngine.CommunitySystemAssemblies, _DisplayedCollection, _ShowOnlyUnderDevelop, true); 
            } finally {
                gridAssembly.DataSource = _DisplayedCollection;
                gridView1.EndUpdate();
            }
        }
        #endregion

        #region Open path in Explorer
        private void OpenPathInExplorer(string filePath) {
            // The path is wrapped in quotes so a folder name with spaces reaches Explorer as one
            // argument.
            System.Diagnostics.Process.Start("explorer.exe", "\"" + filePath + "\"");
        }

        /// <summary>
        /// Opens the folder that holds the assembly file, not the file itself; returns quietly when
        /// no row is focused.
        /// </summary>
        private void OpenAssemblyInExplorer() {
            IPlugInAssembly focusedRowAssembly = PluginManagerHelper.GetFocusedRowAssembly(gridView1, _DisplayedCollection);
            if(focusedRowAssembly == null) return;

            string directory = Path.GetDirectoryName(focusedRowAssembly.FileName);
            OpenPathInExplorer(directory);
           
        }
        #endregion

        /// <summary>
        /// Forces the focused assembly to load; does nothing when no row is focused.
        /// </summary>
        public void LoadAssembly() {
            IPlugInAssembly focusedRowAssembly = PluginManagerHelper.GetFocusedRowAssembly(gridView1, _DisplayedCollection);
            if(focusedRowAssembly != null) CodeRush.LoaderEngine.ForcedAssemblyLoad(focusedRowAssembly);
        }

        #region Context menu
        private void ShowContextMenu(Point point) {
            // The click location is relative to the grid, so it is converted to screen coordinates
            // before the popup is shown there.
            point = gridAssembly.PointToScreen(point);
            grdContextMenu.ShowPopup(point);
        }


        private void PrepareContextMenu() {
            IPlugInAssembly currentRecord = PluginManagerHelper.GetFocusedRowAssembly(gridView1, _DisplayedCollection);
            // Copying the name also requires a known assembly type; the path and folder items only
            // need a focused row.
            btnPlugInNameToClipboard.Enabled = currentRecord != null && currentRecord.AssemblyType != ZenmeRixAssemblyType.None;
            btnCopyFullPath.Enabled = currentRecord != null;
            btnOpenContainingFolder.Enabled = currentRecord != null;
        }
        #endregion

        #region String and Text Measure Helpers
        /// <summary>
        /// Returns the bounds the whole text takes when laid out in rect with the given format. For
        /// null or empty text it returns rect's origin with zero size, and for a null Graphics,
        /// font or format it returns RectangleF.Empty.
        /// </summary>
        private RectangleF StringRectF(Graphics g, string text, Font font, Rectangle rect, StringFormat format) {
            if(g == null || font == null || format == null) return RectangleF.Empty;
            RectangleF resultBounds = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height); 

            if(string.IsNullOrEmpty(text)) {
                resultBounds.Width = 0;
                resultBounds.Height = 0;
                return resultBounds;
            }

            // The caller's format is copied so that setting measurable ranges does not change it.
            StringFormat resultFormat = new StringFormat(format);
            // One range covering every character makes MeasureCharacterRanges return a single
            // region, the union of all glyph boxes; index 0 below relies on that.
            resultFormat.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, text.Length) });
            Region[] resultRegion = new Region[1];
            resultRegion = g.MeasureCharacterRanges(text, font, resultBounds, resultFormat);
            return resultRegion[0].GetBounds(g);
        }

        private void DrawOverlayTransparentRect(Graphics g, Color color, Rectangle boundsRect) {
            if(g == null) return;
            // An alpha of 80 out of 255 is about 31 percent opacity, so the color tints the
            // background already painted under it instead of hiding it.
            const int alpha = 80;
            using(Brush brush = new SolidBrush(Color.FromArgb(alpha, color))) {
                g.FillRectangle(brush, boundsRect);
            }
        }

        /// <summary>
        /// Draws text at rect's left edge, then moves rect past the measured width, rounded up, so
        /// a second call continues to the right. For example, a measured width of 37.2 becomes 38,
        /// and rect X 10, Width 100 becomes X 48, Width 62.
        /// </summary>
        private void DrawSubText(CustomDrawNodeCellEventArgs e, string text, Font font, Brush brush, ref Rectangle rect) {
            if(CodeRush.StrUtil.IsNullOrEmpty(text)) return;
            if(e == null || font == null || brush == null) return;
            Graphics g = e.Graphics;
            g.DrawString(text, font, brush, rect, e.Appearance.GetStringFormat());
            
            RectangleF rectF = StringRectF(g, text, font, rect, e.Appearance.GetStringFormat());
            int textWidth = (int)Math.Ceiling(rectF.Width);
            rect.X += textWidth;
            rect.Width -= textWidth;
        }

        private void DrawText(CustomDrawNodeCellEventArgs e) {
            if(e == null) return;

            // Columns[0] and Columns[1] are colCategory and colProfileItem in the designer's
            // order; the cast throws if the first node value is not a boxed DemandType.
            string textDemandType = ((DemandType)e.Node.GetValue(tlProfile.Columns[0])).ToString();
            string text = (string)e.Node.GetValue(tlProfile.Columns[1]);
            // The text area is inset one pixel at top and bottom, leaving room for the focus lines
            // drawn along those edges.
            Rectangle rect = new Rectangle(e.Bounds.Left, e.Bounds.Top + 1, e.Bounds.Width, e.Bounds.Height - 2);

            if(text != null && textDemandType != null) {
                Font font = e.Appearance.GetFont();
                Brush brush = System.Drawing.SystemBrushes.WindowText;

                // Each cell draws only its own column's value; parent nodes hold an empty name, so
                // DrawSubText draws nothing in their Item cell.
                if(e.Column == colCategory) {
                    DrawSubText(e, textDemandType, font, brush, ref rect);
                } else if(e.Column == colProfileItem) {
                    DrawSubText(e, text, font, brush, ref rect);
                }
            }
            // Marked handled even when nothing was drawn, so the default painter does not draw
            // text over the custom background.
            e.Handled = true;
        }
        #endregion
       
        #region Refresh/ReLoad
        private void barBtnRefresh_ItemClick(object sender, ItemClickEventArgs e) {
            ReLoad();
        }

        /// <summary>
        /// The scroll position and focus are restored by row handle, not by assembly, so when the
        /// list changes (for example after a delete) focus lands on whatever row now has that
        /// handle.
        /// </summary>
        private void ReLoad() {
            int topIndex = gridView1.TopRowIndex;
            int focusedRowHandle = gridView1.FocusedRowHandle;

            ReLoadCollection();

            gridView1.FocusedRowHandle = focusedRowHandle;
            gridView1.TopRowIndex = topIndex;
        }
        #endregion

        #region Cell color
        private void GridDrawText(RowCellCustomDrawEventArgs e) {
            if(e == null) return;
            // The two check-box columns return before Handled is set, so the grid still paints
            // their check boxes itself.
            if(e.Column == gridColumnLoadDisable) return;
            if(e.Column == gridColumnLDAfterRestart) return;
            // Handled is set before the empty-text check, so an empty cell shows only the custom
            // background.
            e.Handled = true;
            string text = gridView1.GetRowCellValue(e.RowHandle, e.Column).ToString();

            Rectangle rect = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
            if(string.IsNullOrEmpty(text)) return;

            Font font = e.Appearance.GetFont();
            Brush brush = System.Drawing.SystemBrushes.WindowText;
            GridDrawSubText(e, text, font, brush, ref rect);
        }

        /// <summary>
        /// Unlike DrawSubText, this draws once and does not move rect.
        /// </summary>
        private void GridDrawSubText(RowCellCustomDrawEventArgs e, string text, Font font, Brush brush, ref Rectangle rect) {
            if(CodeRush.StrUtil.IsNullOrEmpty(text)) return;
            if(e == null || font == null || brush == null) return;
            Graphics g = e.Graphics;
            g.DrawString(text, font, brush, rect, e.Appearance.GetStringFormat());
        }

        private void gridView1_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e) {
            // Only the focused row is owner-drawn; every other row keeps the grid's default look.
            if(e.RowHandle != gridView1.FocusedRowHandle) return;
            Rectangle bounds = e.Bounds;
            Graphics g = e.Graphics;
            g.FillRectangle(System.Drawing.SystemBrushes.Window, bounds);
            DrawOverlayTransparentRect(g, Color.Lavender, bounds);
            GridDrawText(e);
            // The second line sits at Bottom - 1 because Bottom is the first pixel row outside the
            // cell.
            g.DrawLine(Pens.LightSteelBlue, bounds.Left, bounds.Top, bounds.Right, bounds.Top);
            g.DrawLine(Pens.LightSteelBlue, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
		}

        #endregion

        #region TreeList helpers
        /// <summary>
        /// Load and Delete are both enabled only for an assembly that is not loaded; a null
        /// assembly leaves both buttons as they were.
        /// </summary>
        private void CheckButtonsStateFor(IPlugInAssembly assembly) {
            if(assembly == null) return;
            barBtnLoad.Enabled = assembly.Loaded == false;
            barBtnUnInstallAssembly.Enabled = assembly.Loaded == false;
        }

        /// <summary>
        /// True only for an options-page node that carries a page name; group parent nodes hold an
        /// empty name, so they give false.
        /// </summary>
        private bool CheckBtnGoToOptPage(TreeListNode node) {
            if(node == null) return false;
            if(((DemandType)node.GetValue(colCategory)) == DemandType.OptionsPage) {
                string s = (string)node.GetValue(colProfileItem);
                return (string.IsNullOrEmpty(s) == false);
            }
            return false;
        }
        #endregion
        
        #region Layout Persist
        /// <summary>
        /// Keeps the storage file's folder under SettingsPreferredPath and swaps its extension for
        /// .xml; for example, a storage file "Sub\Page.ext" gives
        /// "&lt;SettingsPreferredPath&gt;\Sub\Page.xml".
        /// </summary>
        private string GetXmlFileName() {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
            string fileName = paths.SettingsPreferredPath + Path.DirectorySeparatorChar + CodeRush.Options.GetStorageFile(this);
            string folder = Path.GetDirectoryName(fileName);
            fileName = Path.GetFileNameWithoutExtension(fileName) + ".xml";
            return folder + Path.DirectorySeparatorChar + fileName;
        }

        /// <summary>
        /// No exception is caught here, so a failed write surfaces in the commit or cancel handler
        /// that called it.
        /// </summary>
        private void SaveLayout() {
            string fileName = GetXmlFileName();
            if(String.IsNullOrEmpty(fileName)) return;
            gridView1.SaveLayoutToXml(fileName);
        }

        private void RestoreLayout() {
            string fileName = GetXmlFileName();
            // With no saved file the designer layout stays; a file that fails to load is logged
            // and the current layout is kept.
            if(String.IsNullOrEmpty(fileName) || !File.Exists(fileName)) return;
            try {
                gridView1.RestoreLayoutFromXml(fileName);
            }
            catch(Exception e) {
                Log.SendException("Exception while restore GridView LayOut: ", e);
            }
        }
        #endregion

        #region TreeList events
        private void tlProfile_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
            TreeListNode treeNode = tlProfile.FocusedNode;
            // Re-checked on every focus change, so the button tracks the focused node.
            barBtnGoToOptPage.Enabled = CheckBtnGoToOptPage(treeNode);
        }
        #endregion

        #region UnInstall Button
        private void barBtnUnInstallAssembly_ItemClick(object sender, ItemClickEventArgs e) {
            IPlugInAssembly focusedRowAssembly = PluginManagerHelper.GetFocusedRowAssembly(gridView1, _DisplayedCollection);
            // Only an assembly that is not loaded can be deleted; the toolbar state set in
            // CheckButtonsStateFor follows the same rule.
            if(focusedRowAssembly == null || focusedRowAssembly.Loaded) return;

            string assembly = focusedRowAssembly.FileName;
            DialogResult result = MessageBox.Show(this, string.Format("Are you sure you want to delete this assembly {0}?", assembly), "", MessageBoxButtons.YesNo);
            if(result == DialogResult.Yes) {
                try {
                    File.Delete(assembly);
                }
                catch(Exception ex) {
                    MessageBox.Show(string.Format("Couldn't delete the assembly: {0}.\r\n{1}", assembly, ex.Message));
                }
                finally {
                    // Runs after either outcome of a confirmed delete, so the grid drops the
                    // deleted row or shows the file still there; nothing reloads when the user
                    // answers No.
                    ReLoad();
                }
            }
        }
        #endregion Uninstall

        #region Grid events
        private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea) {
            // Reloads when the event names no pages or asks for a full reload, and ignores changes
            // scoped to particular pages.
            if(ea.OptionsPages.Count != 0 && ea.OptionsPages.ReloadAll == false) return;
            ReLoad();
            // barBtnLoad_ItemClick sets the wait cursor and does not reset it on success; this is
            // where it returns to the default.
            Cursor = Cursors.Default;
        }

        private void barBtnGoToOptPage_Click(object sender, ItemClickEventArgs e) {
            TreeListNode treeNode = tlProfile.FocusedNode;
            if(treeNode == null) return;
            // Checks the same rule as CheckBtnGoToOptPage, since the button state could be stale
            // when it is clicked.
            if(((DemandType)treeNode.GetValue(colCategory)) == DemandType.OptionsPage) {
                string optionsPageName = (string)treeNode.GetValue(colProfileItem);
                if(string.IsNullOrEmpty(optionsPageName)) return;
                // Asks the options dialog to switch to the page named in the focused node.
                EventNexus.OnSetNewOptionPage(new SetNewOptionPageEventArgs(optionsPageName));
            }
        }

        private void barBtnLoad_ItemClick(object sender, ItemClickEventArgs e) {
            try {
                // The cursor stays as a wait cursor after a successful load; only the catch block
                // and EventNexus_OptionsChanged reset it.
                this.Cursor = Cursors.WaitCursor;
                LoadAssembly();
                CodeRush.Options.ReloadAll();
            }
            catch(Exception ex) {
                this.Cursor = Cursors.Default;
                Log.SendException(ex);
                MessageBox.Show(string.Format("Couldn't load the assembly.\r\n{0}", ex.Message));
            }
        }
        #endregion

        #region Grid view
        private void gridView1_FocusedRowChanged(object sender, DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.FocusedRowChangedEventArgs e) {
            IPlugInAssembly focusedRowAssembly = PluginManagerHelper.GetFocusedRowAssembly(gridView1, _DisplayedCollection);
            // The tree is cleared first, so it stays empty when no row is focused.
            tlProfile.ClearNodes();
            if(focusedRowAssembly == null) return;

            CheckButtonsStateFor(focusedRowAssembly);

            IDemandableItemTable assemblyProfile = focusedRowAssembly.DemandableItems;
            // Begin/EndUnboundLoad batch the node appends; the finally block closes the batch and
            // expands all groups even if building throws.
            tlProfile.BeginUnboundLoad();
            try {
                // Walks every DemandType in enum order; a type with no items adds no node.
                foreach(DemandType tlKey in Enum.GetValues(typeof(DemandType))) {
                    TreeListNode parentNode = null;
                    IDemandableItem[] tlValues = assemblyProfile[tlKey];

                    for(int i = 0; i < tlValues.Length; i++) {
                        if(parentNode == null) {
                            // The parent is created lazily from the first item, holding its Type
                            // and an empty name. For example, two items of one type give one
                            // parent plus two children, and zero items give nothing.
                            parentNode = tlProfile.AppendNode(new object[] { tlValues[i].Type, string.Empty }, parentNode);
                        }
                        tlProfile.AppendNode(new object[] { tlValues[i].Type, tlValues[i].Name }, parentNode);
                    }
                }
            }
            finally {
                tlProfile.EndUnboundLoad();
                tlProfile.ExpandAll();
            }
        }
        #endregion

        private void EventNexus_VisualStudioDeactivated() {
            // Clears grid tooltips when Visual Studio loses focus, so none are left floating over
            // other windows.
            gridView1.ClearToolTips();
        }

        private void OptPlugInManager_VisibleChanged(object sender, EventArgs e) {
            // Also clears them when the page is hidden.
            if(Visible == false) gridView1.ClearToolTips();
        }

        private void tlProfile_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e) {
            Rectangle rect = e.Bounds;
            Graphics g = e.Graphics;
            // Every cell gets a window-colored background first; the focused node then adds the
            // same tint and border lines the focused grid row uses.
            g.FillRectangle(System.Drawing.SystemBrushes.Window, rect);

            if(e.Node == tlProfile.FocusedNode) {
                DrawOverlayTransparentRect(g, Color.Lavender, rect);
                g.DrawLine(Pens.LightSteelBlue, rect.Left, rect.Top, rect.Right, rect.Top);
                g.DrawLine(Pens.LightSteelBlue, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
            }

            // DrawText marks the cell handled itself, so the default text is never painted over
            // this background.
            DrawText(e);
            e.Handled = true;
        }

        private void gridAssembly_MouseClick(object sender, MouseEventArgs ea) {
            try {
                // Only a right click opens the menu; any failure while preparing or showing it is
                // logged rather than thrown out of the mouse handler.
                if(ea.Button != MouseButtons.Right) return;
                PrepareContextMenu();
                ShowContextMenu(ea.Location);
            }
            catch(Exception e) {
                Log.SendException(e);
            }
        }

        private void bsiOpenContainingFolder_Click(object sender, ItemClickEventArgs e) {
            try {
                // The handler logs failures such as Explorer not starting, instead of letting them
                // escape the menu click.
                OpenAssemblyInExplorer();
            }
            catch(Exception ea) {
                Log.SendException(ea);
            }
        }

        private void bsiCopyFullPath_Click(object sender, ItemClickEventArgs e) {
            try {
                IPlugInAssembly focusedRowAssembly = PluginManagerHelper.GetFocusedRowAssembly(gridView1, _DisplayedCollection);
                // Copies the assembly's full file path; the clipboard can throw when another
                // process holds it, and that is logged.
                if(focusedRowAssembly != null) Clipboard.SetText(focusedRowAssembly.FileName);
            }
            catch(Exception ea) {
                Log.SendException(ea);
            }
        }

        private void bsiLoadAssembly_Click(object sender, ItemClickEventArgs e) {
            // The context-menu Load item runs LoadAssembly alone, without the wait cursor, options
            // reload or error message of the toolbar button.
            LoadAssembly();
        }

        private void btnPlugInNameToClipboard_Click(object sender, ItemClickEventArgs e) {
            try {
                IPlugInAssembly focusedRowAssembly = PluginManagerHelper.GetFocusedRowAssembly(gridView1, _DisplayedCollection);
                // Copies the assembly's Name, the value shown in the Assembly Name column.
                if(focusedRowAssembly != null) Clipboard.SetText(focusedRowAssembly.Name);
            }
            catch(Exception ea) {
                Log.SendException(ea);
            }
        }

        private void btnOnlyDeveloped_ItemPress(object sender, ItemClickEventArgs e) {
            // The field flips on each press, like the check button's own pressed state, and the
            // reload applies the new filter while keeping the focused row handle.
            _ShowOnlyUnderDevelop = !_ShowOnlyUnderDevelop;
            ReLoad();
        }

        protected override void Dispose(bool disposing) {
            // Both event handlers are removed before the components are disposed, so neither
            // handler can run on a page that is being torn down.
            EventNexus.VisualStudioDeactivated -= EventNexus_VisualStudioDeactivated;
            EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the grid, the profile tree, the toolbar and the context menu, and wires the
        /// page's CommitChanges, PreparePage, CancelChanges and VisibleChanged events to the
        /// handlers above.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.gridAssembly = new DevExpress.ZenmeRix.Controls.XtraGrid.GridControl();
            this.gridView1 = new CustomGridView();
            this.gridColumnGroup = new CustomGridColumn();
            this.gridColumnAssembly = new CustomGridColumn();
            this.gridColumnLoadType = new CustomGridColumn();
            this.cmbLoadType = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
            this.gridColumnLoadState = new CustomGridColumn();
            this.gridColumnLoadTime = new CustomGridColumn();
            this.gridColumnLoadDisable = new CustomGridColumn();
            this.gridColumnLDAfterRestart = new CustomGridColumn();
            this.gridColumnEvaluationStatus = new CustomGridColumn();
            this.gridColumnAssemblyVersion = new CustomGridColumn();
            this.gridColumnCommunity = new CustomGridColumn();
            this.chEditLoadDisable = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.cmbLoadState = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
            this.cmbEvaluationStatus = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemCheckEdit2 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.tlProfile = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.colCategory = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colProfileItem = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.optBarManager = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.barBtnLoad = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barBtnRefresh = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barBtnGoToOptPage = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barBtnUnInstallAssembly = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnOnlyDeveloped = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barButtonItem1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barCheckItem1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
            this.barEditItem1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem();
            this.repositoryItemRadioGroup1 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemRadioGroup();
            this.barEditItem2 = new DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem();
            this.repositoryItemCheckEdit1 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.barEditItem3 = new DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem();
            this.repositoryItemRadioGroup2 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemRadioGroup();
            this.barCheckItem2 = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
            this.barCheckItem3 = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
            this.btnOpenContainingFolder = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnCopyFullPath = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnLoadAssembly = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnPlugInNameToClipboard = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.repositoryItemTextEdit1 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemTextEdit();
            this.chkListPluginTypes = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit();
            this.grdContextMenu = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridAssembly)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLoadType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chEditLoadDisable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLoadState)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbEvaluationStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlProfile)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.optBarManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRadioGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRadioGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkListPluginTypes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdContextMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.gridAssembly);
            this.panel1.Controls.Add(this.tlProfile);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(922, 518);
            this.panel1.TabIndex = 0;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(716, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 518);
            this.splitter1.TabIndex = 8;
            this.splitter1.TabStop = false;
            // 
            // gridAssembly
            // 
            this.gridAssembly.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridAssembly.Location = new System.Drawing.Point(0, 0);
            this.gridAssembly.MainView = this.gridView1;
            this.gridAssembly.Name = "gridAssembly";
            this.gridAssembly.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
                this.cmbLoadType,
                this.chEditLoadDisable,
                this.cmbLoadState,
                this.cmbEvaluationStatus,
                this.repositoryItemCheckEdit2});
            this.gridAssembly.Size = new System.Drawing.Size(719, 518);
            this.gridAssembly.TabIndex = 0;
            this.gridAssembly.ViewCollection.AddRange(new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.BaseView[] {
                this.gridView1});
            this.gridAssembly.MouseClick += new System.Windows.Forms.MouseEventHandler(this.gridAssembly_MouseClick);
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn[] {
                this.gridColumnGroup,
                this.gridColumnAssembly,
                this.gridColumnLoadType,
                this.gridColumnLoadState,
                this.gridColumnLoadTime,
                this.gridColumnLoadDisable,
                this.gridColumnLDAfterRestart,
                this.gridColumnEvaluationStatus,
                this.gridColumnAssemblyVersion,
                this.gridColumnCommunity});
            this.gridView1.GridControl = this.gridAssembly;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsNavigation.UseTabKey = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.FocusedRowChanged += new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView1_FocusedRowChanged);
            // 
            // gridColumnGroup
            // 
            this.gridColumnGroup.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumnGroup.AppearanceCell.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.gridColumnGroup.Caption = "Assembly Type";
            this.gridColumnGroup.FieldName = "AssemblyType";
            this.gridColumnGroup.Name = "gridColumnGroup";
            this.gridColumnGroup.OptionsColumn.AllowEdit = false;
            this.gridColumnGroup.ToolTip = "Assembly Type";
            this.gridColumnGroup.ToolTipDescription = "Plug-in is a standard ZenmeRix plug-in. System Plug-in is a standard ZenmeRix plg-in that is loaded before all other plug-ins. Unknown - unknown assembly type.";
            this.gridColumnGroup.ToolTipHint = null;
            this.gridColumnGroup.Visible = true;
            this.gridColumnGroup.VisibleIndex = 0;
            this.gridColumnGroup.Width = 70;
            // 
            // gridColumnAssembly
            // 
            this.gridColumnAssembly.Caption = "Assembly Name";
            this.gridColumnAssembly.FieldName = "Name";
            this.gridColumnAssembly.Name = "gridColumnAssembly";
            this.gridColumnAssembly.OptionsColumn.AllowEdit = false;
            this.gridColumnAssembly.ToolTip = "Assembly Name";
            this.gridColumnAssembly.ToolTipDescription = "The name of an assembly.";
            this.gridColumnAssembly.ToolTipHint = null;
            this.gridColumnAssembly.Visible = true;
            this.gridColumnAssembly.VisibleIndex = 1;
            this.gridColumnAssembly.Width = 34;
            // 
            // gridColumnLoadType
            // 
            this.gridColumnLoadType.Caption = "Load Type";
            this.gridColumnLoadType.ColumnEdit = this.cmbLoadType;
            this.gridColumnLoadType.FieldName = "LoadType";
            this.gridColumnLoadType.Name = "gridColumnLoadType";
            this.gridColumnLoadType.ToolTip = "Load Type";
            this.gridColumnLoadType.ToolTipDescription = "The load type of a plug-in assembly: Idle, Startup, Demand, Default.";
            this.gridColumnLoadType.ToolTipHint = null;
            this.gridColumnLoadType.Visible = true;
            this.gridColumnLoadType.VisibleIndex = 2;
            this.gridColumnLoadType.Width = 34;
            // 
            // cmbLoadType
            // 
            this.cmbLoadType.AutoHeight = false;
            this.cmbLoadType.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbLoadType.Name = "cmbLoadType";
            // 
            // gridColumnLoadState
            // 
            this.gridColumnLoadState.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumnLoadState.AppearanceCell.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.gridColumnLoadState.Caption = "Load State";
            this.gridColumnLoadState.FieldName = "State";
            this.gridColumnLoadState.Name = "gridColumnLoadState";
            this.gridColumnLoadState.OptionsColumn.AllowEdit = false;
            this.gridColumnLoadState.ToolTip = "Load State ";
            this.gridColumnLoadState.ToolTipDescription = "The current state of an assembly - loaded or unloaded.";
            this.gridColumnLoadState.ToolTipHint = null;
            this.gridColumnLoadState.Visible = true;
            this.gridColumnLoadState.VisibleIndex = 3;
            this.gridColumnLoadState.Width = 34;
            // 
            // gridColumnLoadTime
            // 
            this.gridColumnLoadTime.Caption = "Load Time";
            this.gridColumnLoadTime.FieldName = "LoadTime";
            this.gridColumnLoadTime.GroupFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.gridColumnLoadTime.Name = "gridColumnLoadTime";
            this.gridColumnLoadTime.OptionsColumn.AllowEdit = false;
            this.gridColumnLoadTime.ToolTip = "Load Time";
            this.gridColumnLoadTime.ToolTipDescription = "The assembly loading time in seconds.";
            this.gridColumnLoadTime.ToolTipHint = null;
            this.gridColumnLoadTime.Visible = true;
            this.gridColumnLoadTime.VisibleIndex = 4;
            this.gridColumnLoadTime.Width = 34;
            // 
            // gridColumnLoadDisable
            // 
            this.gridColumnLoadDisable.Caption = "Suppress Loading";
            this.gridColumnLoadDisable.FieldName = "LoadDisable";
            this.gridColumnLoadDisable.Name = "gridColumnLoadDisable";
            this.gridColumnLoadDisable.ToolTip = "Suppress Loading";
            this.gridColumnLoadDisable.ToolTipDescription = "Suppress on demand loading of this plug-in during this instance if it  is not yet loaded. Note that the plug-in will be loaded again on the next VS startup.";
            this.gridColumnLoadDisable.ToolTipHint = null;
            this.gridColumnLoadDisable.Visible = true;
            this.gridColumnLoadDisable.VisibleIndex = 5;
            this.gridColumnLoadDisable.Width = 36;
            // 
            // gridColumnLDAfterRestart
            // 
            this.gridColumnLDAfterRestart.Caption = "Always Disabled";
            this.gridColumnLDAfterRestart.FieldName = "LoadDisableAfterRestart";
            this.gridColumnLDAfterRestart.Name = "gridColumnLDAfterRestart";
            this.gridColumnLDAfterRestart.ToolTip = "Always Disabled";
            this.gridColumnLDAfterRestart.ToolTipDescription = "Disable loading of this plug-in after VS is restarted. Note that this option won't unload the plug-in during this instance.";
            this.gridColumnLDAfterRestart.ToolTipHint = null;
            this.gridColumnLDAfterRestart.Visible = true;
            this.gridColumnLDAfterRestart.VisibleIndex = 6;
            this.gridColumnLDAfterRestart.Width = 40;
            // 
            // gridColumnEvaluationStatus
            // 
            this.gridColumnEvaluationStatus.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumnEvaluationStatus.AppearanceCell.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.gridColumnEvaluationStatus.Caption = "Evaluation Status";
            this.gridColumnEvaluationStatus.FieldName = "EvalStatus";
            this.gridColumnEvaluationStatus.Name = "gridColumnEvaluationStatus";
            this.gridColumnEvaluationStatus.OptionsColumn.AllowEdit = false;
            this.gridColumnEvaluationStatus.ToolTip = "Evaluation Status";
            this.gridColumnEvaluationStatus.ToolTipDescription = "Defines an evaluation status of a plug-in assembly.";
            this.gridColumnEvaluationStatus.ToolTipHint = null;
            this.gridColumnEvaluationStatus.Visible = true;
            this.gridColumnEvaluationStatus.VisibleIndex = 7;
            this.gridColumnEvaluationStatus.Width = 41;
            // 
            // gridColumnAssemblyVersion
            // 
            this.gridColumnAssemblyVersion.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumnAssemblyVersion.AppearanceCell.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.gridColumnAssemblyVersion.AppearanceCell.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.gridColumnAssemblyVersion.Caption = "Assembly Version";
            this.gridColumnAssemblyVersion.FieldName = "AssemblyVersion";
            this.gridColumnAssemblyVersion.Name = "gridColumnAssemblyVersion";
            this.gridColumnAssemblyVersion.OptionsColumn.AllowEdit = false;
            this.gridColumnAssemblyVersion.ToolTip = "Assembly Version";
            this.gridColumnAssemblyVersion.ToolTipDescription = "The Assembly Version of a plug-in.";
            this.gridColumnAssemblyVersion.ToolTipHint = null;
            this.gridColumnAssemblyVersion.Visible = true;
            this.gridColumnAssemblyVersion.VisibleIndex = 9;
            // 
            // gridColumnCommunity
            // 
            this.gridColumnCommunity.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumnCommunity.AppearanceCell.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.gridColumnCommunity.AppearanceCell.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.gridColumnCommunity.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumnCommunity.AppearanceHeader.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.gridColumnCommunity.AppearanceHeader.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.gridColumnCommunity.Caption = "Is Community Plug-in";
            this.gridColumnCommunity.FieldName = "Community";
            this.gridColumnCommunity.Name = "gridColumnCommunity";
            this.gridColumnCommunity.OptionsColumn.AllowEdit = false;
            this.gridColumnCommunity.OptionsColumn.ReadOnly = true;
            this.gridColumnCommunity.ShowButtonMode = DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.gridColumnCommunity.Tag = true;
            this.gridColumnCommunity.ToolTip = "Is Community Plug-in";
            this.gridColumnCommunity.ToolTipDescription = "\"Yes\" if this is a community plug-in assembly.";
            this.gridColumnCommunity.ToolTipHint = null;
            this.gridColumnCommunity.UnboundType = DevExpress.ZenmeRix.Controls.Data.UnboundColumnType.String;
            this.gridColumnCommunity.Visible = true;
            this.gridColumnCommunity.VisibleIndex = 8;
            // 
            // chEditLoadDisable
            // 
            this.chEditLoadDisable.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.chEditLoadDisable.AutoHeight = false;
            this.chEditLoadDisable.Name = "chEditLoadDisable";
            // 
            // cmbLoadState
            // 
            this.cmbLoadState.AutoHeight = false;
            this.cmbLoadState.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbLoadState.Name = "cmbLoadState";
            // 
            // cmbEvaluationStatus
            // 
            this.cmbEvaluationStatus.AutoHeight = false;
            this.cmbEvaluationStatus.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbEvaluationStatus.Name = "cmbEvaluationStatus";
            // 
            // repositoryItemCheckEdit2
            // 
            this.repositoryItemCheckEdit2.AutoHeight = false;
            this.repositoryItemCheckEdit2.ExportMode = DevExpress.ZenmeRix.Controls.XtraEditors.Repository.ExportMode.DisplayText;
            this.repositoryItemCheckEdit2.Name = "repositoryItemCheckEdit2";
            this.repositoryItemCheckEdit2.NullStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.StyleIndeterminate.Grayed;
            this.repositoryItemCheckEdit2.ReadOnly = true;
            // 
            // tlProfile
            // 
            this.tlProfile.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
                this.colCategory,
                this.colProfileItem});
            this.tlProfile.Dock = System.Windows.Forms.DockStyle.Right;
            this.tlProfile.Location = new System.Drawing.Point(719, 0);
            this.tlProfile.Name = "tlProfile";
            this.tlProfile.OptionsBehavior.AutoChangeParent = false;
            this.tlProfile.OptionsBehavior.AutoSelectAllInEditor = false;
            this.tlProfile.OptionsBehavior.CloseEditorOnLostFocus = false;
            this.tlProfile.OptionsBehavior.Editable = false;
            this.tlProfile.OptionsBehavior.ExpandNodeOnDrag = false;
            this.tlProfile.OptionsBehavior.KeepSelectedOnClick = false;
            this.tlProfile.OptionsBehavior.MoveOnEdit = false;
            this.tlProfile.OptionsMenu.EnableColumnMenu = false;
            this.tlProfile.OptionsMenu.EnableFooterMenu = false;
            this.tlProfile.OptionsView.ShowIndicator = false;
            this.tlProfile.Size = new System.Drawing.Size(203, 518);
            this.tlProfile.TabIndex = 1;
            this.tlProfile.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlProfile_FocusedNodeChanged);
            // 
            // colCategory
            // 
            this.colCategory.Caption = "Category";
            this.colCategory.FieldName = "Category";
            this.colCategory.Name = "colCategory";
            this.colCategory.Visible = true;
            this.colCategory.VisibleIndex = 0;
            this.colCategory.Width = 32;
            // 
            // colProfileItem
            // 
            this.colProfileItem.Caption = "Item";
            this.colProfileItem.FieldName = "Item";
            this.colProfileItem.Name = "colProfileItem";
            this.colProfileItem.Visible = true;
            this.colProfileItem.VisibleIndex = 1;
            this.colProfileItem.Width = 65;
            // 
            // optBarManager
            // 
            this.optBarManager.AllowCustomization = false;
            this.optBarManager.AllowMoveBarOnToolbar = false;
            this.optBarManager.AllowQuickCustomization = false;
            this.optBarManager.AllowShowToolbarsPopup = false;
            this.optBarManager.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
                this.bar1});
            this.optBarManager.DockControls.Add(this.barDockControlTop);
            this.optBarManager.DockControls.Add(this.barDockControlBottom);
            this.optBarManager.DockControls.Add(this.barDockControlLeft);
            this.optBarManager.DockControls.Add(this.barDockControlRight);
            this.optBarManager.Form = this;
            this.optBarManager.Images = this.Images16x16;
            this.optBarManager.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
                this.barButtonItem1,
                this.barBtnLoad,
                this.barBtnRefresh,
                this.barBtnGoToOptPage,
                this.barBtnUnInstallAssembly,
                this.barCheckItem1,
                this.barEditItem1,
                this.barEditItem2,
                this.barEditItem3,
                this.barCheckItem2,
                this.barCheckItem3,
                this.btnOpenContainingFolder,
                this.btnCopyFullPath,
                this.btnLoadAssembly,
                this.btnPlugInNameToClipboard,
                this.btnOnlyDeveloped});
            this.optBarManager.MaxItemId = 26;
            this.optBarManager.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
                this.repositoryItemRadioGroup1,
                this.repositoryItemCheckEdit1,
                this.repositoryItemRadioGroup2,
                this.repositoryItemTextEdit1,
                this.chkListPluginTypes});
            // 
            // bar1
            // 
            this.bar1.BarName = "Custom 2";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
                new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barBtnLoad),
                new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barBtnRefresh),
                new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barBtnGoToOptPage),
                new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barBtnUnInstallAssembly),
                new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnOnlyDeveloped)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.Text = "btnBar";
            // 
            // barBtnLoad
            // 
            this.barBtnLoad.Caption = "Load Assembly";
            this.barBtnLoad.Hint = "Load focused plug-in assembly";
            this.barBtnLoad.Id = 1;
            this.barBtnLoad.ImageIndex = 344;
            this.barBtnLoad.ImageIndexDisabled = 345;
            this.barBtnLoad.Name = "barBtnLoad";
            this.barBtnLoad.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.barBtnLoad_ItemClick);
            // 
            // barBtnRefresh
            // 
            this.barBtnRefresh.Caption = "Refresh";
            this.barBtnRefresh.Hint = "Refresh the content of the plug-in's table";
            this.barBtnRefresh.Id = 2;
            this.barBtnRefresh.ImageIndex = 346;
            this.barBtnRefresh.ImageIndexDisabled = 347;
            this.barBtnRefresh.Name = "barBtnRefresh";
            this.barBtnRefresh.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.barBtnRefresh_ItemClick);
            // 
            // barBtnGoToOptPage
            // 
            this.barBtnGoToOptPage.Caption = "Go to OptionPage";
            this.barBtnGoToOptPage.Hint = "Go to the focused options page";
            this.barBtnGoToOptPage.Id = 3;
            this.barBtnGoToOptPage.ImageIndex = 349;
            this.barBtnGoToOptPage.Name = "barBtnGoToOptPage";
            this.barBtnGoToOptPage.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.barBtnGoToOptPage_Click);
            // 
            // barBtnUnInstallAssembly
            // 
            this.barBtnUnInstallAssembly.Caption = "Delete";
            this.barBtnUnInstallAssembly.Hint = "Permanently delete the focused plug-in's assembly";
            this.barBtnUnInstallAssembly.Id = 4;
            this.barBtnUnInstallAssembly.ImageIndex = 109;
            this.barBtnUnInstallAssembly.ImageIndexDisabled = 110;
            this.barBtnUnInstallAssembly.Name = "barBtnUnInstallAssembly";
            this.barBtnUnInstallAssembly.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.barBtnUnInstallAssembly_ItemClick);
            // 
            // btnOnlyDeveloped
            // 
            this.btnOnlyDeveloped.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnOnlyDeveloped.Caption = "Only Developed";
            this.btnOnlyDeveloped.Hint = "Show only plug-ins under development";
            this.btnOnlyDeveloped.Id = 25;
            this.btnOnlyDeveloped.ImageIndex = 351;
            this.btnOnlyDeveloped.Name = "btnOnlyDeveloped";
            this.btnOnlyDeveloped.ItemPress += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnOnlyDeveloped_ItemPress);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(922, 24);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 542);
            this.barDockControlBottom.Size = new System.Drawing.Size(922, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 24);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 518);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(922, 24);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 518);
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "barButtonItem1";
            this.barButtonItem1.Id = 0;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // barCheckItem1
            // 
            this.barCheckItem1.Caption = "none";
            this.barCheckItem1.Id = 8;
            this.barCheckItem1.Name = "barCheckItem1";
            // 
            // barEditItem1
            // 
            this.barEditItem1.Caption = "filtering";
            this.barEditItem1.Edit = this.repositoryItemRadioGroup1;
            this.barEditItem1.Id = 9;
            this.barEditItem1.Name = "barEditItem1";
            // 
            // repositoryItemRadioGroup1
            // 
            this.repositoryItemRadioGroup1.Name = "repositoryItemRadioGroup1";
            // 
            // barEditItem2
            // 
            this.barEditItem2.Caption = "barEditItem2";
            this.barEditItem2.Edit = this.repositoryItemCheckEdit1;
            this.barEditItem2.Id = 10;
            this.barEditItem2.Name = "barEditItem2";
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // barEditItem3
            // 
            this.barEditItem3.Caption = "barEditItem3";
            this.barEditItem3.Edit = this.repositoryItemRadioGroup2;
            this.barEditItem3.Id = 11;
            this.barEditItem3.Name = "barEditItem3";
            // 
            // repositoryItemRadioGroup2
            // 
            this.repositoryItemRadioGroup2.Columns = 1;
            this.repositoryItemRadioGroup2.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "sdfsdf"),
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "ewrwer"),
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "ewrwerert")});
            this.repositoryItemRadioGroup2.Name = "repositoryItemRadioGroup2";
            // 
            // barCheckItem2
            // 
            this.barCheckItem2.Caption = "barCheckItem2";
            this.barCheckItem2.Id = 12;
            this.barCheckItem2.Name = "barCheckItem2";
            // 
            // barCheckItem3
            // 
            this.barCheckItem3.Caption = "barCheckItem3";
            this.barCheckItem3.Id = 13;
            this.barCheckItem3.Name = "barCheckItem3";
            // 
            // btnOpenContainingFolder
            // 
            this.btnOpenContainingFolder.Caption = "Open Containing Folder";
            this.btnOpenContainingFolder.Hint = "Open the folder of a plug-in in Windows Explorer";
            this.btnOpenContainingFolder.Id = 21;
            this.btnOpenContainingFolder.Name = "btnOpenContainingFolder";
            this.btnOpenContainingFolder.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.bsiOpenContainingFolder_Click);
            // 
            // btnCopyFullPath
            // 
            this.btnCopyFullPath.Caption = "Copy Full Plug-in Path to Clipboard";
            this.btnCopyFullPath.Hint = "Copy the path of a plug-in to clipboard";
            this.btnCopyFullPath.Id = 22;
            this.btnCopyFullPath.Name = "btnCopyFullPath";
            this.btnCopyFullPath.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.bsiCopyFullPath_Click);
            // 
            // btnLoadAssembly
            // 
            this.btnLoadAssembly.Caption = "Load Assembly";
            this.btnLoadAssembly.Hint = "Load focused plug-in assembly";
            this.btnLoadAssembly.Id = 23;
            this.btnLoadAssembly.ImageIndex = 344;
            this.btnLoadAssembly.ImageIndexDisabled = 345;
            this.btnLoadAssembly.Name = "btnLoadAssembly";
            this.btnLoadAssembly.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.bsiLoadAssembly_Click);
            // 
            // btnPlugInNameToClipboard
            // 
            this.btnPlugInNameToClipboard.Caption = "Copy Plug-in Name to Clipboard";
            this.btnPlugInNameToClipboard.Hint = "Copy the name of a plug-in to clipboard";
            this.btnPlugInNameToClipboard.Id = 24;
            this.btnPlugInNameToClipboard.Name = "btnPlugInNameToClipboard";
            this.btnPlugInNameToClipboard.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnPlugInNameToClipboard_Click);
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.AutoHeight = false;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // chkListPluginTypes
            // 
            this.chkListPluginTypes.AutoHeight = false;
            this.chkListPluginTypes.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.chkListPluginTypes.Name = "chkListPluginTypes";
            this.chkListPluginTypes.NullText = "Show ...";
            // 
            // grdContextMenu
            // 
            this.grdContextMenu.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
                new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnOpenContainingFolder),
                new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnCopyFullPath),
                new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnPlugInNameToClipboard)});
            this.grdContextMenu.Manager = this.optBarManager;
            this.grdContextMenu.Name = "grdContextMenu";
            // 
            // OptPlugInManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "OptPlugInManager";
            this.Size = new System.Drawing.Size(922, 542);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptPlugInManager_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptPlugInManager_PreparePage);
            this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.OptPlugInManager_CancelChanges);
            this.VisibleChanged += new System.EventHandler(this.OptPlugInManager_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridAssembly)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLoadType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chEditLoadDisable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLoadState)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbEvaluationStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlProfile)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.optBarManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRadioGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRadioGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkListPluginTypes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdContextMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private DevExpress.ZenmeRix.Controls.XtraGrid.GridControl gridAssembly;
        /// <summary>
        /// The grid's main view; the focused-row lookups, layout save and restore, and custom cell
        /// drawing all go through it.
        /// </summary>
        private CustomGridView gridView1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox cmbLoadType;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit chEditLoadDisable;
        /// <summary>
        /// Holds the focused assembly's demandable items; it is rebuilt on every grid focus change
        /// and is not editable.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlProfile;
        /// <summary>
        /// Holds a DemandType value per node; DrawText and the options-page checks cast this
        /// column's value to DemandType.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colCategory;
        /// <summary>
        /// Holds the item name as a string, empty for group parent nodes.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colProfileItem;
        private System.Windows.Forms.Splitter splitter1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox cmbLoadState;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarManager optBarManager;
        private DevExpress.ZenmeRix.Controls.XtraBars.Bar bar1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barBtnLoad;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barBtnRefresh;
        private CustomGridColumn gridColumnGroup;
        private CustomGridColumn gridColumnAssembly;
        private CustomGridColumn gridColumnLoadType;
        private CustomGridColumn gridColumnLoadState;
        private CustomGridColumn gridColumnLoadTime;
        private CustomGridColumn gridColumnLoadDisable;
        private CustomGridColumn gridColumnEvaluationStatus;
        private CustomGridColumn gridColumnLDAfterRestart;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barBtnGoToOptPage;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox cmbEvaluationStatus;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barBtnUnInstallAssembly;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem barCheckItem1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem barEditItem1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemRadioGroup repositoryItemRadioGroup1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem barEditItem2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem barEditItem3;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemRadioGroup repositoryItemRadioGroup2;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem barCheckItem2;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem barCheckItem3;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit chkListPluginTypes;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private CustomGridColumn gridColumnAssemblyVersion;
        private CustomGridColumn gridColumnCommunity;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit2;
        /// <summary>
        /// Shown on right-click over the grid; its three items are enabled by PrepareContextMenu
        /// just before it opens.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu grdContextMenu;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnOpenContainingFolder;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnCopyFullPath;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnPlugInNameToClipboard;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnOnlyDeveloped;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnLoadAssembly;
    }
}
