/*
 * Adds table and grid sizing tools to the CodeRush editor, all driven through the FrmTableUI
 * picker dialog. Text commands let templates ask for a table size, keep it in the TableRows and
 * TableColumns template variables, remember the last accepted size in options storage, and then
 * repeat a template once per column or row. Actions and contexts for HTML table cell navigation
 * hand their work to CellNavigation. For XAML, code providers find a Grid above the active element
 * and let the user reposition a control, insert definitions while shifting later controls, or
 * delete definitions while shifting or removing controls, with the document edits queued and
 * applied in batches. Every dialog saves the caret in a static field before it opens and restores
 * it after it closes, and the cell picker reads and writes the selected* fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;

namespace CR_TableSizeUI
{
    /// <summary>
    /// Defines a plug-in that displays a user interface to select table row and column counts.
    /// </summary>
    public class TableSizeUIPlugIn : StandardPlugIn
    {
        #region Constants
        /// <summary>
        /// Element and attribute names matched against parsed XAML; every comparison with them is
        /// exact, case-sensitive string equality through switch or != on Name.
        /// </summary>
        private const string TAG_ColumnDefinition = "ColumnDefinition";
        private const string TAG_RowDefinition = "RowDefinition";
        private const string TAG_GridColumnDefinitions = "Grid.ColumnDefinitions";
        private const string TAG_GridRowDefinitions = "Grid.RowDefinitions";
        private const string TAG_GridControl = "Grid";
        /// <summary>
        /// Prefix of property-element tags such as Grid.ColumnDefinitions; CanBeMoved uses it to
        /// keep those children out of the control-shifting loops.
        /// </summary>
        private const string TAG_GridDotPrefix = "Grid.";
        private const string PROP_GridColumn = "Grid.Column";
        private const string PROP_GridRow = "Grid.Row";
        private const string PROP_GridColumnSpan = "Grid.ColumnSpan";
        private const string PROP_GridRowSpan = "Grid.RowSpan";
        private const string PROP_Width = "Width";
        private const string PROP_Height = "Height";

        /// <summary>
        /// Names of the template string variables that carry the chosen table size from the
        /// GetTableDimensions command or context to the ForEachColumn and ForEachRow commands.
        /// </summary>
        private const string TableRowsVarName = "TableRows";
        private const string TableColumnsVarName = "TableColumns";
        private const string TitleParameterName = "Title";
        private const string MaxRecommendedCellsParameterName = "MaxRecommendedCells";
        private const string SkipIfOneParameterNameCommon = "SkipIfOne";
        private const string TemplateNameParameterName = "TemplateName";
        private const string BeforeAllTemplateNameParameterName = "BeforeAllTemplateName";
        private const string AfterAllTemplateNameParameterName = "AfterAllTemplateName";
        /// <summary>
        /// Options storage path holding the last accepted table size, so the next
        /// GetTableDimensions dialog opens at that size.
        /// </summary>
        private const string TableSizeStorageLocation = "Editor\\TableSize";
        private const string StorageDimensions = "Dimensions";
        private const string StorageNumRows = "NumRows";
        private const string StorageNumColumns = "NumColumns";
        /// <summary>
        /// Options page whose FormatTemplate preference SetTemplateFormatting switches off while
        /// the ForEach commands expand templates.
        /// </summary>
        private const string FormattingStorageLocation = "Editor\\Code Style\\Formatting";
        private const string PreferencesSection = "Preferences";
        private const string FormatTemplateSetting = "FormatTemplate";
        /// <summary>
        /// Variable assignments made before each per-column or per-row expansion; indexes start at
        /// 0, so the third column runs with ColumnNum=2.
        /// </summary>
        private const string ColumnNumTemplate = "ColumnNum={0}";
        private const string RowNumTemplate = "RowNum={0}";
        private const string LanguageID_Html = "HTML";
        private const string TextAttributeName = "Text";
        /// <summary>
        /// Passed to Strings.Get to read a template variable by name; VariableSetTemplate builds
        /// the matching name=value text, for example TableRows=3.
        /// </summary>
        private const string VariableGetTemplate = "Get";
        private const string VariableSetTemplate = "{0}={1}";
        /// <summary>
        /// Formats one attribute assignment: Grid.Row with 2 becomes Grid.Row="2".
        /// </summary>
        private const string AttributeValueTemplate = "{0}=\"{1}\"";
        /// <summary>
        /// One definition element: {0} is the tag, {1} the size attribute, and {2} and {3} receive
        /// the Caret and BlockAnchor markers for the first new definition only; the field markup
        /// inside the value is interpreted when ExpandText inserts the text.
        /// </summary>
        private const string DefinitionTemplate = "<{0} {1}=\"{2}«FieldStart()»«PrimaryLink(Auto,Text,Weak)»«FieldEnd»{3}\"/>";
        /// <summary>
        /// Single tab placed before definitions written into a new block or appended at an existing
        /// block's closing tag.
        /// </summary>
        private const string IndentTemplate1 = "\t";
        private const string GridColumnDefinitionsTemplate = "<{0}>";
        private const string GridRowDefinitionsTemplate = "<{0}>";
        private const string ClosingTagTemplate = "</{0}>";
        private const string InsertColumnsTemplate = "Insert {0} Columns";
        private const string InsertRowsTemplate = "Insert {0} Rows";
        #endregion

        #region Fields
        /// <summary>
        /// Cell and spans seeded into the cell picker by GetCellPosition and overwritten with the
        /// user's choice on OK; PositionControlOnGrid compares them with the control's original
        /// values to decide whether any edit is needed.
        /// </summary>
        private int selectedColumn;
        private int selectedColumnSpan;
        private int selectedRow;
        private int selectedRowSpan;
        /// <summary>
        /// Static, so it holds the caret point from the most recent PositionFormNearCaret call by
        /// any dialog; RestoreCaretPosition moves the caret back there after the modal form closes.
        /// </summary>
        private static SourcePoint savedCaretPosition = SourcePoint.Empty;
        /// <summary>
        /// Owns every designer-created component below and is disposed together with the plug-in.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Core.TextCommand txtGetTableDimensions;
        private DevExpress.CodeRush.Core.TextCommand txtForEachColumn;
        private DevExpress.CodeRush.Core.TextCommand txtForEachRow;
        private DevExpress.CodeRush.Core.ShortcutsHint shortcutsSetGridDimensions;
        private DevExpress.CodeRush.Core.Action actTableCellNext;
        private DevExpress.CodeRush.Core.Action actTableCellPrevious;
        private DevExpress.CodeRush.Extensions.ContextProvider ctxCellNavigationAvailable;
        private DevExpress.CodeRush.Extensions.ContextProvider ctxCellNavToolTipIsUp;
        private DevExpress.CodeRush.Core.Action actCloseCellNavHint;
        private DevExpress.CodeRush.Extensions.ContextProvider ctxTableDimensionsAreSet;
        private DevExpress.CodeRush.Core.Action actGridCellPosition;
        private DevExpress.CodeRush.Core.ShortcutsHint shortcutsGetCellPosition;
        private DevExpress.CodeRush.Core.CodeProvider cpPositionInGrid;
        private DevExpress.CodeRush.Core.CodeProvider cpInsertColumns;
        private DevExpress.CodeRush.Core.ShortcutsHint shortcutsInsertColumns;
        private DevExpress.CodeRush.Core.ShortcutsHint shortcutsInsertRows;
        private DevExpress.CodeRush.Core.CodeProvider cpInsertRows;
        private DevExpress.CodeRush.Core.CodeProvider cpDeleteRows;
        private DevExpress.CodeRush.Core.CodeProvider cpDeleteColumns;
        private DevExpress.CodeRush.Core.ShortcutsHint shortcutsDeleteRows;
        private DevExpress.CodeRush.Core.ShortcutsHint shortcutsDeleteColumns;
        private DevExpress.CodeRush.Core.CodeProvider cpDeleteColumnsAndContainedControls;
        private DevExpress.CodeRush.Core.CodeProvider cpDeleteRowsAndContainedControls;
        #endregion

        #region Initialization
        /// <summary>
        /// All commands, actions, contexts, hints and code providers are created and wired by
        /// InitializeComponent.
        /// </summary>
        public TableSizeUIPlugIn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the owned components only on explicit disposal, then lets the base plug-in
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: each text command, action, context provider, shortcuts hint and
        /// code provider gets its name, parameters and descriptions and is hooked to its handler
        /// further down. The shortcuts hints only list key bindings; the handlers show and hide
        /// them around each FrmTableUI dialog. All seven code providers sit under the Grid menu and
        /// answer language checks through languageIsXaml, and the BeginInit and EndInit pairs
        /// bracket the property assignments.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableSizeUIPlugIn));
            DevExpress.CodeRush.Core.Parameter paramTitle = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter paramMaxRecommendedCells = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
            DevExpress.CodeRush.Core.Parameter paramTemplateName = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter paramBeforeAllTemplateName = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter paramAfterAllTemplateName = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter paramSkipIfOne = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.BooleanParameterType());
            DevExpress.CodeRush.Core.Parameter paramTemplateName2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter paramBeforeAllTemplateName2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter paramAfterAllTemplateName2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter paramSkipIfOne2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.BooleanParameterType());
            DevExpress.CodeRush.Core.Parameter paramTitle2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter paramMaxRecommendedCells2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerMoveRight = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerMoveLeft = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerMoveDown = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerMoveUp = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerAccept = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerCancel = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow movementRow = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow extendRow = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerAccept2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerCancel2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow increaseRowsRow = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow decreaseRowsRow = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerAccept3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerCancel3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerMoveRight2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerMoveLeft2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow increaseColumnsRow = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow decreaseColumnsRow = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerAccept4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerCancel4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerMoveRight3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerMoveLeft3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerAccept5 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerCancel5 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerAccept6 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerCancel6 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerMoveRight4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerMoveLeft4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerAccept7 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerCancel7 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow deletionPointRightRow = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow deletionPointLeftRow = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerAccept8 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow targetPickerCancel8 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            this.txtGetTableDimensions = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.txtForEachColumn = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.txtForEachRow = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.shortcutsSetGridDimensions = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.actTableCellNext = new DevExpress.CodeRush.Core.Action(this.components);
            this.actTableCellPrevious = new DevExpress.CodeRush.Core.Action(this.components);
            this.ctxCellNavigationAvailable = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            this.ctxCellNavToolTipIsUp = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            this.actCloseCellNavHint = new DevExpress.CodeRush.Core.Action(this.components);
            this.ctxTableDimensionsAreSet = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            this.actGridCellPosition = new DevExpress.CodeRush.Core.Action(this.components);
            this.shortcutsGetCellPosition = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.cpPositionInGrid = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpInsertColumns = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.shortcutsInsertColumns = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.shortcutsInsertRows = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.cpInsertRows = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeleteRows = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeleteColumns = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.shortcutsDeleteRows = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.shortcutsDeleteColumns = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.cpDeleteColumnsAndContainedControls = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeleteRowsAndContainedControls = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGetTableDimensions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtForEachColumn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtForEachRow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actTableCellNext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actTableCellPrevious)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCellNavigationAvailable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCellNavToolTipIsUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCloseCellNavHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxTableDimensionsAreSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actGridCellPosition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpPositionInGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpInsertColumns)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpInsertRows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeleteRows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeleteColumns)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeleteColumnsAndContainedControls)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeleteRowsAndContainedControls)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // txtGetTableDimensions
            // 
            this.txtGetTableDimensions.CommandName = "GetTableDimensions";
            this.txtGetTableDimensions.Description = resources.GetString("txtGetTableDimensions.Description");
            paramTitle.DefaultValue = "Table Size";
            paramTitle.Description = "The title for the GetTableDimensions window. If omitted, the default \"Table Size\"" +
                " text will be displayed.";
            paramTitle.Name = "Title";
            paramTitle.Optional = true;
            paramMaxRecommendedCells.DefaultValue = 0;
            paramMaxRecommendedCells.Description = "The maximum number of cells that should be specified.";
            paramMaxRecommendedCells.Name = "MaxRecommendedCells";
            paramMaxRecommendedCells.Optional = true;
            this.txtGetTableDimensions.Parameters.Add(paramTitle);
            this.txtGetTableDimensions.Parameters.Add(paramMaxRecommendedCells);
            this.txtGetTableDimensions.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtGetTableDimensions_Execute);
            // 
            // txtForEachColumn
            // 
            this.txtForEachColumn.CommandName = "ForEachColumn";
            this.txtForEachColumn.Description = resources.GetString("txtForEachColumn.Description");
            paramTemplateName.DefaultValue = "";
            paramTemplateName.Description = "The name of the template to expand.";
            paramTemplateName.Name = "TemplateName";
            paramTemplateName.Optional = false;
            paramBeforeAllTemplateName.DefaultValue = "";
            paramBeforeAllTemplateName.Description = "The name of the template to expand before iteration. This template will only expa" +
                "nd if one or more columns are defined.";
            paramBeforeAllTemplateName.Name = "BeforeAllTemplateName";
            paramBeforeAllTemplateName.Optional = true;
            paramAfterAllTemplateName.DefaultValue = "";
            paramAfterAllTemplateName.Description = "The name of the template to expand after column iteration is complete. This templa" +
                "te will only expand if one or more columns are defined.";
            paramAfterAllTemplateName.Name = "AfterAllTemplateName";
            paramAfterAllTemplateName.Optional = true;
            paramSkipIfOne.DefaultValue = false;
            paramSkipIfOne.Description = "If this optional parameter is set to true, and if there is only one column, all t" +
                "emplates will be skipped.";
            paramSkipIfOne.Name = "SkipIfOne";
            paramSkipIfOne.Optional = true;
            this.txtForEachColumn.Parameters.Add(paramTemplateName);
            this.txtForEachColumn.Parameters.Add(paramBeforeAllTemplateName);
            this.txtForEachColumn.Parameters.Add(paramAfterAllTemplateName);
            this.txtForEachColumn.Parameters.Add(paramSkipIfOne);
            this.txtForEachColumn.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtForEachColumn_Execute);
            // 
            // txtForEachRow
            // 
            this.txtForEachRow.CommandName = "ForEachRow";
            this.txtForEachRow.Description = resources.GetString("txtForEachRow.Description");
            paramTemplateName2.DefaultValue = "";
            paramTemplateName2.Description = "The name of the template to expand.";
            paramTemplateName2.Name = "TemplateName";
            paramTemplateName2.Optional = false;
            paramBeforeAllTemplateName2.DefaultValue = "";
            paramBeforeAllTemplateName2.Description = "The name of the template to expand before iteration. This template will only expa" +
                "nd if one or more rows are defined.";
            paramBeforeAllTemplateName2.Name = "BeforeAllTemplateName";
            paramBeforeAllTemplateName2.Optional = true;
            paramAfterAllTemplateName2.DefaultValue = "";
            paramAfterAllTemplateName2.Description = "The name of the template to expand after row iteration is complete. This template" +
                " will only expand if one or more rows are defined.";
            paramAfterAllTemplateName2.Name = "AfterAllTemplateName";
            paramAfterAllTemplateName2.Optional = true;
            paramSkipIfOne2.DefaultValue = false;
            paramSkipIfOne2.Description = "If this optional parameter is set to true, and if there is only one row, all temp" +
                "lates will be skipped.";
            paramSkipIfOne2.Name = "SkipIfOne";
            paramSkipIfOne2.Optional = true;
            this.txtForEachRow.Parameters.Add(paramTemplateName2);
            this.txtForEachRow.Parameters.Add(paramBeforeAllTemplateName2);
            this.txtForEachRow.Parameters.Add(paramAfterAllTemplateName2);
            this.txtForEachRow.Parameters.Add(paramSkipIfOne2);
            this.txtForEachRow.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtForEachRow_Execute);
            // 
            // shortcutsSetGridDimensions
            // 
            this.shortcutsSetGridDimensions.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.DoNotAnimate;
            this.shortcutsSetGridDimensions.Behavior = "Behavior";
            this.shortcutsSetGridDimensions.FeatureDetail = null;
            this.shortcutsSetGridDimensions.Key = "Key";
            targetPickerMoveRight.ActionName = "Target Picker Move Right";
            targetPickerMoveRight.Behavior = "<b>Add</b> a <b>Column</b>";
            targetPickerMoveRight.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerMoveRight.RowName = "";
            targetPickerMoveRight.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerMoveLeft.ActionName = "Target Picker Move Left";
            targetPickerMoveLeft.Behavior = "<b>Remove</b> a <b>Column</b>";
            targetPickerMoveLeft.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerMoveLeft.RowName = "";
            targetPickerMoveLeft.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
            targetPickerMoveDown.ActionName = "Target Picker Move Down";
            targetPickerMoveDown.Behavior = "<b>Add</b> a <b>Row</b>";
            targetPickerMoveDown.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerMoveDown.RowName = "";
            targetPickerMoveDown.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerMoveUp.ActionName = "Target Picker Move Up";
            targetPickerMoveUp.Behavior = "<b>Remove</b> a <b>Row</b>";
            targetPickerMoveUp.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerMoveUp.RowName = "";
            targetPickerMoveUp.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
            targetPickerAccept.ActionName = "Target Picker Accept";
            targetPickerAccept.Behavior = "<b>Commit</b> Changes";
            targetPickerAccept.Icon = DevExpress.CodeRush.Core.BehaviorIcon.LeftClickMouse;
            targetPickerAccept.RowName = "";
            targetPickerAccept.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerCancel.ActionName = "Target Picker Cancel";
            targetPickerCancel.Behavior = "<b>Cancel</b>";
            targetPickerCancel.Icon = DevExpress.CodeRush.Core.BehaviorIcon.RightClickMouse;
            targetPickerCancel.RowName = "";
            targetPickerCancel.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal2;
            this.shortcutsSetGridDimensions.Shortcuts.Add(targetPickerMoveRight);
            this.shortcutsSetGridDimensions.Shortcuts.Add(targetPickerMoveLeft);
            this.shortcutsSetGridDimensions.Shortcuts.Add(targetPickerMoveDown);
            this.shortcutsSetGridDimensions.Shortcuts.Add(targetPickerMoveUp);
            this.shortcutsSetGridDimensions.Shortcuts.Add(targetPickerAccept);
            this.shortcutsSetGridDimensions.Shortcuts.Add(targetPickerCancel);
            this.shortcutsSetGridDimensions.Title = "Set Table Dimensions";
            this.shortcutsSetGridDimensions.UserGuidePage = null;
            // 
            // actTableCellNext
            // 
            this.actTableCellNext.ActionName = "TableCellNext";
            this.actTableCellNext.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actTableCellNext.Description = "Moves focus to the next cell in an HTML table.";
            this.actTableCellNext.Image = ((System.Drawing.Bitmap)(resources.GetObject("actTableCellNext.Image")));
            this.actTableCellNext.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.actTableCellNext.ToolbarItem.ButtonIsPressed = false;
            this.actTableCellNext.ToolbarItem.Caption = null;
            this.actTableCellNext.ToolbarItem.Image = null;
            this.actTableCellNext.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actNextCell_Execute);
            // 
            // actTableCellPrevious
            // 
            this.actTableCellPrevious.ActionName = "TableCellPrevious";
            this.actTableCellPrevious.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actTableCellPrevious.Description = "Moves focus to the previous cell in an HTML table.";
            this.actTableCellPrevious.Image = ((System.Drawing.Bitmap)(resources.GetObject("actTableCellPrevious.Image")));
            this.actTableCellPrevious.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.actTableCellPrevious.ToolbarItem.ButtonIsPressed = false;
            this.actTableCellPrevious.ToolbarItem.Caption = null;
            this.actTableCellPrevious.ToolbarItem.Image = null;
            this.actTableCellPrevious.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actPreviousCell_Execute);
            // 
            // ctxCellNavigationAvailable
            // 
            this.ctxCellNavigationAvailable.Description = resources.GetString("ctxCellNavigationAvailable.Description");
            this.ctxCellNavigationAvailable.ProviderName = "Editor\\Selection\\Cell Navigation Available";
            this.ctxCellNavigationAvailable.Register = true;
            this.ctxCellNavigationAvailable.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxCellNavigationAvailable_ContextSatisfied);
            // 
            // ctxCellNavToolTipIsUp
            // 
            this.ctxCellNavToolTipIsUp.Description = "Satisfied if the Cell Nav tooltip is active.";
            this.ctxCellNavToolTipIsUp.ProviderName = "System\\CellNavTooltipIsActive";
            this.ctxCellNavToolTipIsUp.Register = true;
            this.ctxCellNavToolTipIsUp.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxCellNavToolTipIsUp_ContextSatisfied);
            // 
            // actCloseCellNavHint
            // 
            this.actCloseCellNavHint.ActionName = "CloseCellNavHint";
            this.actCloseCellNavHint.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCloseCellNavHint.Description = "Closes the Cell Nav hint that appears when cell navigation is active.";
            this.actCloseCellNavHint.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCloseCellNavHint.Image")));
            this.actCloseCellNavHint.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.actCloseCellNavHint.ToolbarItem.ButtonIsPressed = false;
            this.actCloseCellNavHint.ToolbarItem.Caption = null;
            this.actCloseCellNavHint.ToolbarItem.Image = null;
            this.actCloseCellNavHint.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCloseCellNavHint_Execute);
            // 
            // ctxTableDimensionsAreSet
            // 
            this.ctxTableDimensionsAreSet.Description = "Satisfied if table dimensions are set in the dialog window.";
            paramTitle2.DefaultValue = "Table Size";
            paramTitle2.Description = "The title for the GetTableDimensions window. If omitted, the default \"Table Size\"" +
                " text will be displayed.";
            paramTitle2.Name = "Title";
            paramTitle2.Optional = true;
            paramMaxRecommendedCells2.DefaultValue = 0;
            paramMaxRecommendedCells2.Description = "The maximum number of cells that should be specified.";
            paramMaxRecommendedCells2.Name = "MaxRecommendedCells";
            paramMaxRecommendedCells2.Optional = true;
            this.ctxTableDimensionsAreSet.Parameters.Add(paramTitle2);
            this.ctxTableDimensionsAreSet.Parameters.Add(paramMaxRecommendedCells2);
            this.ctxTableDimensionsAreSet.ProviderName = "System\\Table Dimensions Are Set";
            this.ctxTableDimensionsAreSet.Register = true;
            this.ctxTableDimensionsAreSet.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxTableDimensionsAreSet_ContextSatisfied);
            // 
            // actGridCellPosition
            // 
            this.actGridCellPosition.ActionName = "GridCellPosition";
            this.actGridCellPosition.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actGridCellPosition.Description = "Sets or edits the position of the active Xaml control within a grid.";
            this.actGridCellPosition.Image = ((System.Drawing.Bitmap)(resources.GetObject("actGridCellPosition.Image")));
            this.actGridCellPosition.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.actGridCellPosition.ToolbarItem.ButtonIsPressed = false;
            this.actGridCellPosition.ToolbarItem.Caption = null;
            this.actGridCellPosition.ToolbarItem.Image = null;
            this.actGridCellPosition.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actGridCellPosition_Execute);
            // 
            // shortcutsGetCellPosition
            // 
            this.shortcutsGetCellPosition.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.DoNotAnimate;
            this.shortcutsGetCellPosition.Behavior = "Behavior";
            this.shortcutsGetCellPosition.FeatureDetail = null;
            this.shortcutsGetCellPosition.Key = "Key";
            movementRow.ActionName = "$Arrow Keys";
            movementRow.Behavior = "<b>Move</b> control";
            movementRow.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            movementRow.RowName = "";
            movementRow.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
            extendRow.ActionName = "$Shift + Arrow Keys";
            extendRow.Behavior = "<b>Extend</b> column/row span";
            extendRow.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            extendRow.RowName = "";
            extendRow.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerAccept2.ActionName = "Target Picker Accept";
            targetPickerAccept2.Behavior = "<b>Commit</b> Changes";
            targetPickerAccept2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.LeftClickMouse;
            targetPickerAccept2.RowName = "";
            targetPickerAccept2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerCancel2.ActionName = "Target Picker Cancel";
            targetPickerCancel2.Behavior = "<b>Cancel</b>";
            targetPickerCancel2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.RightClickMouse;
            targetPickerCancel2.RowName = "";
            targetPickerCancel2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal2;
            this.shortcutsGetCellPosition.Shortcuts.Add(movementRow);
            this.shortcutsGetCellPosition.Shortcuts.Add(extendRow);
            this.shortcutsGetCellPosition.Shortcuts.Add(targetPickerAccept2);
            this.shortcutsGetCellPosition.Shortcuts.Add(targetPickerCancel2);
            this.shortcutsGetCellPosition.Title = "Set Position";
            this.shortcutsGetCellPosition.UserGuidePage = null;
            // 
            // cpPositionInGrid
            // 
            this.cpPositionInGrid.ActionHintText = "";
            this.cpPositionInGrid.ApplicationSphere.CodeMoving = false;
            this.cpPositionInGrid.ApplicationSphere.CodeSimplification = false;
            this.cpPositionInGrid.ApplicationSphere.MemberSignature = false;
            this.cpPositionInGrid.AutoActivate = true;
            this.cpPositionInGrid.AutoUndo = false;
            this.cpPositionInGrid.CodeIssueMessage = null;
            this.cpPositionInGrid.Description = "Positions the active control inside the parent grid, allowing you" +
    " to visually specify column, row, and span.";
            this.cpPositionInGrid.DisplayName = "Position Control";
            this.cpPositionInGrid.Image = null;
            this.cpPositionInGrid.NeedsSelection = false;
            this.cpPositionInGrid.ParentMenu = "Grid";
            this.cpPositionInGrid.ProviderName = "PositionControlInGrid";
            this.cpPositionInGrid.Register = true;
            this.cpPositionInGrid.RequiresSubMenuChoice = false;
            this.cpPositionInGrid.SupportsAsyncMode = false;
            this.cpPositionInGrid.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpPositionInGrid_CheckAvailability);
            this.cpPositionInGrid.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.languageIsXaml);
            this.cpPositionInGrid.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpPositionInGrid_Apply);
            // 
            // cpInsertColumns
            // 
            this.cpInsertColumns.ActionHintText = "";
            this.cpInsertColumns.ApplicationSphere.CodeMoving = false;
            this.cpInsertColumns.ApplicationSphere.CodeSimplification = false;
            this.cpInsertColumns.ApplicationSphere.MemberSignature = false;
            this.cpInsertColumns.AutoActivate = true;
            this.cpInsertColumns.AutoUndo = false;
            this.cpInsertColumns.CodeIssueMessage = null;
            this.cpInsertColumns.Description = "Inserts columns into the grid at the specified location.";
            this.cpInsertColumns.DisplayName = "Insert Columns";
            this.cpInsertColumns.Image = null;
            this.cpInsertColumns.NeedsSelection = false;
            this.cpInsertColumns.ParentMenu = "Grid";
            this.cpInsertColumns.ProviderName = "InsertColumns";
            this.cpInsertColumns.Register = true;
            this.cpInsertColumns.RequiresSubMenuChoice = false;
            this.cpInsertColumns.SupportsAsyncMode = false;
            this.cpInsertColumns.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.caretIsInGrid);
            this.cpInsertColumns.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.languageIsXaml);
            this.cpInsertColumns.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpInsertColumns_Apply);
            // 
            // shortcutsInsertColumns
            // 
            this.shortcutsInsertColumns.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.DoNotAnimate;
            this.shortcutsInsertColumns.Behavior = "Behavior";
            this.shortcutsInsertColumns.FeatureDetail = null;
            this.shortcutsInsertColumns.Key = "Key";
            increaseRowsRow.ActionName = "Target Picker Move Right";
            increaseRowsRow.Behavior = "Move <b>Insertion Point Right</b>";
            increaseRowsRow.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            increaseRowsRow.RowName = "";
            increaseRowsRow.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            decreaseRowsRow.ActionName = "Target Picker Move Left";
            decreaseRowsRow.Behavior = "Move <b>Insertion Point Left</b>";
            decreaseRowsRow.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            decreaseRowsRow.RowName = "";
            decreaseRowsRow.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
            targetPickerAccept3.ActionName = "$Shift+Right";
            targetPickerAccept3.Behavior = "<b>Increase Columns</b> to Insert";
            targetPickerAccept3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerAccept3.RowName = "";
            targetPickerAccept3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerCancel3.ActionName = "$Shift+Left";
            targetPickerCancel3.Behavior = "<b>Decrease Columns</b> to Insert";
            targetPickerCancel3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerCancel3.RowName = "";
            targetPickerCancel3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
            targetPickerMoveRight2.ActionName = "Target Picker Accept";
            targetPickerMoveRight2.Behavior = "<b>Commit</b> Changes";
            targetPickerMoveRight2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.LeftClickMouse;
            targetPickerMoveRight2.RowName = "";
            targetPickerMoveRight2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerMoveLeft2.ActionName = "Target Picker Cancel";
            targetPickerMoveLeft2.Behavior = "<b>Cancel</b>";
            targetPickerMoveLeft2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.RightClickMouse;
            targetPickerMoveLeft2.RowName = "";
            targetPickerMoveLeft2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal2;
            this.shortcutsInsertColumns.Shortcuts.Add(increaseRowsRow);
            this.shortcutsInsertColumns.Shortcuts.Add(decreaseRowsRow);
            this.shortcutsInsertColumns.Shortcuts.Add(targetPickerAccept3);
            this.shortcutsInsertColumns.Shortcuts.Add(targetPickerCancel3);
            this.shortcutsInsertColumns.Shortcuts.Add(targetPickerMoveRight2);
            this.shortcutsInsertColumns.Shortcuts.Add(targetPickerMoveLeft2);
            this.shortcutsInsertColumns.Title = "Insert Columns";
            this.shortcutsInsertColumns.UserGuidePage = null;
            // 
            // shortcutsInsertRows
            // 
            this.shortcutsInsertRows.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.DoNotAnimate;
            this.shortcutsInsertRows.Behavior = "Behavior";
            this.shortcutsInsertRows.FeatureDetail = null;
            this.shortcutsInsertRows.Key = "Key";
            targetPickerAccept4.ActionName = "Target Picker Move Up";
            targetPickerAccept4.Behavior = "Move <b>Insertion Point Up</b>";
            targetPickerAccept4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerAccept4.RowName = "";
            targetPickerAccept4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerCancel4.ActionName = "Target Picker Move Down";
            targetPickerCancel4.Behavior = "Move <b>Insertion Point Down</b>";
            targetPickerCancel4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerCancel4.RowName = "";
            targetPickerCancel4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
            targetPickerMoveRight3.ActionName = "$Shift+Down";
            targetPickerMoveRight3.Behavior = "<b>Increase Rows</b> to Insert";
            targetPickerMoveRight3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerMoveRight3.RowName = "";
            targetPickerMoveRight3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerMoveLeft3.ActionName = "$Shift+Up";
            targetPickerMoveLeft3.Behavior = "<b>Decrease Rows</b> to Insert";
            targetPickerMoveLeft3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerMoveLeft3.RowName = "";
            targetPickerMoveLeft3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
            targetPickerAccept5.ActionName = "Target Picker Accept";
            targetPickerAccept5.Behavior = "<b>Commit</b> Changes";
            targetPickerAccept5.Icon = DevExpress.CodeRush.Core.BehaviorIcon.LeftClickMouse;
            targetPickerAccept5.RowName = "";
            targetPickerAccept5.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerCancel5.ActionName = "Target Picker Cancel";
            targetPickerCancel5.Behavior = "<b>Cancel</b>";
            targetPickerCancel5.Icon = DevExpress.CodeRush.Core.BehaviorIcon.RightClickMouse;
            targetPickerCancel5.RowName = "";
            targetPickerCancel5.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal2;
            this.shortcutsInsertRows.Shortcuts.Add(targetPickerAccept4);
            this.shortcutsInsertRows.Shortcuts.Add(targetPickerCancel4);
            this.shortcutsInsertRows.Shortcuts.Add(targetPickerMoveRight3);
            this.shortcutsInsertRows.Shortcuts.Add(targetPickerMoveLeft3);
            this.shortcutsInsertRows.Shortcuts.Add(targetPickerAccept5);
            this.shortcutsInsertRows.Shortcuts.Add(targetPickerCancel5);
            this.shortcutsInsertRows.Title = "Insert Rows";
            this.shortcutsInsertRows.UserGuidePage = null;
            // 
            // cpInsertRows
            // 
            this.cpInsertRows.ActionHintText = "";
            this.cpInsertRows.ApplicationSphere.CodeMoving = false;
            this.cpInsertRows.ApplicationSphere.CodeSimplification = false;
            this.cpInsertRows.ApplicationSphere.MemberSignature = false;
            this.cpInsertRows.AutoActivate = true;
            this.cpInsertRows.AutoUndo = false;
            this.cpInsertRows.CodeIssueMessage = null;
            this.cpInsertRows.Description = "Inserts rows into the grid at the specified location.";
            this.cpInsertRows.DisplayName = "Insert Rows";
            this.cpInsertRows.Image = null;
            this.cpInsertRows.NeedsSelection = false;
            this.cpInsertRows.ParentMenu = "Grid";
            this.cpInsertRows.ProviderName = "InsertRows";
            this.cpInsertRows.Register = true;
            this.cpInsertRows.RequiresSubMenuChoice = false;
            this.cpInsertRows.SupportsAsyncMode = false;
            this.cpInsertRows.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.caretIsInGrid);
            this.cpInsertRows.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.languageIsXaml);
            this.cpInsertRows.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpInsertRows_Apply);
            // 
            // cpDeleteRows
            // 
            this.cpDeleteRows.ActionHintText = "";
            this.cpDeleteRows.ApplicationSphere.CodeMoving = false;
            this.cpDeleteRows.ApplicationSphere.CodeSimplification = false;
            this.cpDeleteRows.ApplicationSphere.MemberSignature = false;
            this.cpDeleteRows.AutoActivate = true;
            this.cpDeleteRows.AutoUndo = false;
            this.cpDeleteRows.CodeIssueMessage = null;
            this.cpDeleteRows.Description = "Deletes the specified rows from the grid, shifting controls up as needed. Control" +
                "s within the deleted range are kept on the form and moved up to the deleted row.";
            this.cpDeleteRows.Image = null;
            this.cpDeleteRows.NeedsSelection = false;
            this.cpDeleteRows.ParentMenu = "Grid";
            this.cpDeleteRows.ProviderName = "Delete Rows (keep controls)";
            this.cpDeleteRows.Register = true;
            this.cpDeleteRows.RequiresSubMenuChoice = false;
            this.cpDeleteRows.SupportsAsyncMode = false;
            this.cpDeleteRows.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeleteRows_CheckAvailability);
            this.cpDeleteRows.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.languageIsXaml);
            this.cpDeleteRows.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeleteRows_Apply);
            // 
            // cpDeleteColumns
            // 
            this.cpDeleteColumns.ActionHintText = "";
            this.cpDeleteColumns.ApplicationSphere.CodeMoving = false;
            this.cpDeleteColumns.ApplicationSphere.CodeSimplification = false;
            this.cpDeleteColumns.ApplicationSphere.MemberSignature = false;
            this.cpDeleteColumns.AutoActivate = true;
            this.cpDeleteColumns.AutoUndo = false;
            this.cpDeleteColumns.CodeIssueMessage = null;
            this.cpDeleteColumns.Description = "Deletes the specified columns from the grid, shifting controls left as needed. Co" +
                "ntrols within the deleted range are kept on the form and moved left to the deleted column.";
            this.cpDeleteColumns.Image = null;
            this.cpDeleteColumns.NeedsSelection = false;
            this.cpDeleteColumns.ParentMenu = "Grid";
            this.cpDeleteColumns.ProviderName = "Delete Columns (keep controls)";
            this.cpDeleteColumns.Register = true;
            this.cpDeleteColumns.RequiresSubMenuChoice = false;
            this.cpDeleteColumns.SupportsAsyncMode = false;
            this.cpDeleteColumns.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeleteColumns_CheckAvailability);
            this.cpDeleteColumns.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.languageIsXaml);
            this.cpDeleteColumns.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeleteColumns_Apply);
            // 
            // shortcutsDeleteRows
            // 
            this.shortcutsDeleteRows.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.DoNotAnimate;
            this.shortcutsDeleteRows.Behavior = "Behavior";
            this.shortcutsDeleteRows.FeatureDetail = null;
            this.shortcutsDeleteRows.Key = "Key";
            targetPickerAccept6.ActionName = "$Down";
            targetPickerAccept6.Behavior = "Move <b>Deletion Point Down</b>";
            targetPickerAccept6.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerAccept6.RowName = "";
            targetPickerAccept6.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerCancel6.ActionName = "$Up";
            targetPickerCancel6.Behavior = "Move <b>Deletion Point Up</b>";
            targetPickerCancel6.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerCancel6.RowName = "";
            targetPickerCancel6.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
            targetPickerMoveRight4.ActionName = "$Shift+Down";
            targetPickerMoveRight4.Behavior = "<b>Increase Rows</b> to Delete";
            targetPickerMoveRight4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerMoveRight4.RowName = "";
            targetPickerMoveRight4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerMoveLeft4.ActionName = "$Shift+Up";
            targetPickerMoveLeft4.Behavior = "<b>Decrease Rows</b> to Delete";
            targetPickerMoveLeft4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            targetPickerMoveLeft4.RowName = "";
            targetPickerMoveLeft4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
            targetPickerAccept7.ActionName = "Target Picker Accept";
            targetPickerAccept7.Behavior = "<b>Commit</b> Changes";
            targetPickerAccept7.Icon = DevExpress.CodeRush.Core.BehaviorIcon.LeftClickMouse;
            targetPickerAccept7.RowName = "";
            targetPickerAccept7.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerCancel7.ActionName = "Target Picker Cancel";
            targetPickerCancel7.Behavior = "<b>Cancel</b>";
            targetPickerCancel7.Icon = DevExpress.CodeRush.Core.BehaviorIcon.RightClickMouse;
            targetPickerCancel7.RowName = "";
            targetPickerCancel7.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal2;
            this.shortcutsDeleteRows.Shortcuts.Add(targetPickerAccept6);
            this.shortcutsDeleteRows.Shortcuts.Add(targetPickerCancel6);
            this.shortcutsDeleteRows.Shortcuts.Add(targetPickerMoveRight4);
            this.shortcutsDeleteRows.Shortcuts.Add(targetPickerMoveLeft4);
            this.shortcutsDeleteRows.Shortcuts.Add(targetPickerAccept7);
            this.shortcutsDeleteRows.Shortcuts.Add(targetPickerCancel7);
            this.shortcutsDeleteRows.Title = "Delete Rows";
            this.shortcutsDeleteRows.UserGuidePage = null;
            // 
            // shortcutsDeleteColumns
            // 
            this.shortcutsDeleteColumns.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.DoNotAnimate;
            this.shortcutsDeleteColumns.Behavior = "Behavior";
            this.shortcutsDeleteColumns.FeatureDetail = null;
            this.shortcutsDeleteColumns.Key = "Key";
            deletionPointRightRow.ActionName = "$Right";
            deletionPointRightRow.Behavior = "Move <b>Deletion Point Right</b>";
            deletionPointRightRow.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            deletionPointRightRow.RowName = "";
            deletionPointRightRow.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            deletionPointLeftRow.ActionName = "$Left";
            deletionPointLeftRow.Behavior = "Move <b>Deletion Point Left</b>";
            deletionPointLeftRow.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            deletionPointLeftRow.RowName = "";
            deletionPointLeftRow.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
            increaseColumnsRow.ActionName = "$Shift+Right";
            increaseColumnsRow.Behavior = "<b>Increase Columns</b> to Delete";
            increaseColumnsRow.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            increaseColumnsRow.RowName = "";
            increaseColumnsRow.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            decreaseColumnsRow.ActionName = "$Shift+Left";
            decreaseColumnsRow.Behavior = "<b>Decrease Columns</b> to Delete";
            decreaseColumnsRow.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            decreaseColumnsRow.RowName = "";
            decreaseColumnsRow.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
            targetPickerAccept8.ActionName = "Target Picker Accept";
            targetPickerAccept8.Behavior = "<b>Commit</b> Changes";
            targetPickerAccept8.Icon = DevExpress.CodeRush.Core.BehaviorIcon.LeftClickMouse;
            targetPickerAccept8.RowName = "";
            targetPickerAccept8.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            targetPickerCancel8.ActionName = "Target Picker Cancel";
            targetPickerCancel8.Behavior = "<b>Cancel</b>";
            targetPickerCancel8.Icon = DevExpress.CodeRush.Core.BehaviorIcon.RightClickMouse;
            targetPickerCancel8.RowName = "";
            targetPickerCancel8.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal2;
            this.shortcutsDeleteColumns.Shortcuts.Add(deletionPointRightRow);
            this.shortcutsDeleteColumns.Shortcuts.Add(deletionPointLeftRow);
            this.shortcutsDeleteColumns.Shortcuts.Add(increaseColumnsRow);
            this.shortcutsDeleteColumns.Shortcuts.Add(decreaseColumnsRow);
            this.shortcutsDeleteColumns.Shortcuts.Add(targetPickerAccept8);
            this.shortcutsDeleteColumns.Shortcuts.Add(targetPickerCancel8);
            this.shortcutsDeleteColumns.Title = "Delete Columns";
            this.shortcutsDeleteColumns.UserGuidePage = null;
            // 
            // cpDeleteColumnsAndContainedControls
            // 
            this.cpDeleteColumnsAndContainedControls.ActionHintText = "";
            this.cpDeleteColumnsAndContainedControls.ApplicationSphere.CodeMoving = false;
            this.cpDeleteColumnsAndContainedControls.ApplicationSphere.CodeSimplification = false;
            this.cpDeleteColumnsAndContainedControls.ApplicationSphere.MemberSignature = false;
            this.cpDeleteColumnsAndContainedControls.AutoActivate = true;
            this.cpDeleteColumnsAndContainedControls.AutoUndo = false;
            this.cpDeleteColumnsAndContainedControls.CodeIssueMessage = null;
            this.cpDeleteColumnsAndContainedControls.Description = "Deletes the specified columns (and any contained controls) from the grid, shifting" +
                " controls left as needed.";
            this.cpDeleteColumnsAndContainedControls.Image = null;
            this.cpDeleteColumnsAndContainedControls.NeedsSelection = false;
            this.cpDeleteColumnsAndContainedControls.ParentMenu = "Grid";
            this.cpDeleteColumnsAndContainedControls.ProviderName = "Delete Columns";
            this.cpDeleteColumnsAndContainedControls.Register = true;
            this.cpDeleteColumnsAndContainedControls.RequiresSubMenuChoice = false;
            this.cpDeleteColumnsAndContainedControls.SupportsAsyncMode = false;
            this.cpDeleteColumnsAndContainedControls.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeleteColumns_CheckAvailability);
            this.cpDeleteColumnsAndContainedControls.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.languageIsXaml);
            this.cpDeleteColumnsAndContainedControls.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeleteColumnsAndContainedControls_Apply);
            // 
            // cpDeleteRowsAndContainedControls
            // 
            this.cpDeleteRowsAndContainedControls.ActionHintText = "";
            this.cpDeleteRowsAndContainedControls.ApplicationSphere.CodeMoving = false;
            this.cpDeleteRowsAndContainedControls.ApplicationSphere.CodeSimplification = false;
            this.cpDeleteRowsAndContainedControls.ApplicationSphere.MemberSignature = false;
            this.cpDeleteRowsAndContainedControls.AutoActivate = true;
            this.cpDeleteRowsAndContainedControls.AutoUndo = false;
            this.cpDeleteRowsAndContainedControls.CodeIssueMessage = null;
            this.cpDeleteRowsAndContainedControls.Description = "Deletes the specified rows (and any contained controls) from the grid, shifting c" +
                "ontrols up as needed.";
            this.cpDeleteRowsAndContainedControls.Image = null;
            this.cpDeleteRowsAndContainedControls.NeedsSelection = false;
            this.cpDeleteRowsAndContainedControls.ParentMenu = "Grid";
            this.cpDeleteRowsAndContainedControls.ProviderName = "Delete Rows";
            this.cpDeleteRowsAndContainedControls.Register = true;
            this.cpDeleteRowsAndContainedControls.RequiresSubMenuChoice = false;
            this.cpDeleteRowsAndContainedControls.SupportsAsyncMode = false;
            this.cpDeleteRowsAndContainedControls.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeleteRows_CheckAvailability);
            this.cpDeleteRowsAndContainedControls.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.languageIsXaml);
            this.cpDeleteRowsAndContainedControls.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeleteRowsAndContainedControls_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGetTableDimensions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtForEachColumn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtForEachRow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actTableCellNext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actTableCellPrevious)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCellNavigationAvailable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCellNavToolTipIsUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCloseCellNavHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxTableDimensionsAreSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actGridCellPosition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpPositionInGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpInsertColumns)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpInsertRows)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeleteRows)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeleteColumns)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeleteColumnsAndContainedControls)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeleteRowsAndContainedControls)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region Overrides
        /// <summary>
        /// Only defers to the base class; registration already happened in InitializeComponent.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Code Template

        /// <summary>
        /// Backed by a CodeRush template variable rather than a field, so templates can read and
        /// set it; an absent or non-numeric value reads as 0.
        /// </summary>
        public static int TableRows { get { return GetVariableAsInt(TableRowsVarName); } set { SetVariable(TableRowsVarName, value); } }
        public static int TableColumns { get { return GetVariableAsInt(TableColumnsVarName); } set { SetVariable(TableColumnsVarName, value); } }

        /// <summary>
        /// Writes columns before rows; the dialog paths call it with 0, 0 to mean that no size was
        /// chosen.
        /// </summary>
        private static void SetTableDimensions(int numColumns, int numRows)
        {
            TableColumns = numColumns;
            TableRows = numRows;
        }

        /// <summary>
        /// Runs the modal size picker for the GetTableDimensions command and for
        /// ctxTableDimensionsAreSet. It starts from the last accepted size in storage, or 1 by 1
        /// when none is stored, places the form under the caret, and on OK stores the chosen size
        /// both in the template variables and in storage. A cancelled dialog or a null view leaves
        /// 0, 0, which the context and the ForEach commands read as no table.
        /// </summary>
        private void ShowTableDimensionsDialog(TextView textView, ParameterCollection parameters)
        {
            if (textView == null)
            {
                SetTableDimensions(0, 0);
                return;
            }

            // The hint listing the picker's keys stays visible while the dialog is open and is
            // hidden once the form has been disposed.
            shortcutsSetGridDimensions.Show();

            using (var frmTableUI = new FrmTableUI())
            {
                // Title and cell limit come from the caller's parameter collection, whose declared
                // defaults are "Table Size" and 0.
                frmTableUI.Text = parameters.GetString(TitleParameterName);
                frmTableUI.MaxRecommendedCells = parameters.GetInt(MaxRecommendedCellsParameterName);

                int numRows = 1;
                int numColumns = 1;

                using (DecoupledStorage Storage = CodeRush.Options.GetStorage(TableSizeStorageLocation))
                {
                    numRows = Storage.ReadInt32(StorageDimensions, StorageNumRows, 1);
                    numColumns = Storage.ReadInt32(StorageDimensions, StorageNumColumns, 1);
                }

                // Opens in GetTableDimensions mode at the stored size, for example 4 columns by 2
                // rows if that was the last size confirmed with OK.
                frmTableUI.SetDimensionsAndMode(numColumns, numRows, TableMode.GetTableDimensions);

                TextViewCaret caret = PositionFormNearCaret(textView, frmTableUI);

                frmTableUI.ShowDialog(CodeRush.IDE);
                // The caret goes back to the point saved by PositionFormNearCaret before the
                // dialog result is read.
                RestoreCaretPosition(caret);

                if (frmTableUI.DialogResult == DialogResult.OK)
                {
                    // Only an OK result updates the template variables and the remembered size.
                    SetTableDimensions(frmTableUI.NumColumns, frmTableUI.NumRows);
                    using (DecoupledStorage Storage = CodeRush.Options.GetStorage(TableSizeStorageLocation))
                    {
                        Storage.WriteInt32(StorageDimensions, StorageNumColumns, frmTableUI.NumColumns);
                        Storage.WriteInt32(StorageDimensions, StorageNumRows, frmTableUI.NumRows);
                    }
                }
                else
                    SetTableDimensions(0, 0);
            }

            shortcutsSetGridDimensions.Hide();
        }

        /// <summary>
        /// Places the form's top-left corner at the caret's screen point, one line height lower so
        /// the form opens below the current line, and records the caret point in
        /// savedCaretPosition. With no caret the form keeps its default placement,
        /// savedCaretPosition is left as it was, and the null caret returned makes
        /// RestoreCaretPosition do nothing.
        /// </summary>
        private TextViewCaret PositionFormNearCaret(TextView textView, FrmTableUI frmTableUI)
        {
            SourcePoint sourcePoint = SourcePoint.Empty;
            TextViewCaret caret = textView.Caret;
            if (caret != null)
            {
                sourcePoint = caret.SourcePoint;
                savedCaretPosition = sourcePoint;
                // GetNearestVisiblePoint gives view coordinates for the caret's line and offset,
                // and ToScreenPoint converts them so Left and Top can be set in screen space.
                Point nearestPoint = textView.GetNearestVisiblePoint(caret.SourcePoint.Line, caret.SourcePoint.Offset);
                Point screenPoint = textView.ToScreenPoint(nearestPoint);

                frmTableUI.Left = screenPoint.X;
                frmTableUI.Top = screenPoint.Y + textView.LineHeight;
                frmTableUI.UpdateTop();
            }
            return caret;
        }

        /// <summary>
        /// Returns early for a null caret or an empty saved point; otherwise moves the caret to the
        /// static saved point, which is whatever the last PositionFormNearCaret call recorded.
        /// </summary>
        private static void RestoreCaretPosition(TextViewCaret caret)
        {
            if (caret == null)
                return;

            SourcePoint sourcePoint = savedCaretPosition;
            if (sourcePoint.IsEmpty)
                return;

            caret.MoveTo(sourcePoint);
        }

        /// <summary>
        /// Shows the picker in InsertingRow mode and, on OK, writes the chosen insertion row and
        /// row count back through the ref parameters and returns true; a cancel or a null view
        /// returns false and leaves both untouched. The form gets rowCount + rowsToInsert rows, so
        /// 3 existing rows with 1 to insert open a 4-row grid.
        /// </summary>
        private bool InsertRows(TextView textView, string title, int rowCount, int columnCount, ref int row, ref int rowsToInsert)
        {
            if (textView == null)
                return false;

            shortcutsInsertRows.Show();
            // The finally block hides the Insert Rows hint even when the dialog throws.
            try
            {
                using (var frmTableUI = new FrmTableUI())
                {
                    frmTableUI.Text = title;
                    frmTableUI.MaxRecommendedCells = 0;
                    frmTableUI.SetRowInsertionPoint(row, rowsToInsert);
                    frmTableUI.SetDimensionsAndMode(columnCount, rowCount + rowsToInsert, TableMode.InsertingRow);

                    TextViewCaret caret = PositionFormNearCaret(textView, frmTableUI);

                    frmTableUI.InsertRows(CodeRush.IDE);
                    RestoreCaretPosition(caret);

                    if (frmTableUI.DialogResult == DialogResult.OK)
                    {
                        row = frmTableUI.RowInsertionPoint;
                        rowsToInsert = frmTableUI.NumRowsToInsert;
                        return true;
                    }
                    return false;
                }
            }
            finally
            {
                shortcutsInsertRows.Hide();
            }
        }

        /// <summary>
        /// Column counterpart of InsertRows. Its parameters run columnCount then rowCount, while
        /// InsertRows takes rowCount first, and the form is widened to columnCount +
        /// columnsToInsert columns.
        /// </summary>
        private bool InsertColumns(TextView textView, string title, int columnCount, int rowCount, ref int column, ref int columnsToInsert)
        {
            if (textView == null)
                return false;

            shortcutsInsertColumns.Show();
            try
            {
                using (var frmTableUI = new FrmTableUI())
                {
                    frmTableUI.Text = title;
                    frmTableUI.MaxRecommendedCells = 0;
                    frmTableUI.SetColumnInsertionPoint(column, columnsToInsert);
                    frmTableUI.SetDimensionsAndMode(columnCount + columnsToInsert, rowCount, TableMode.InsertingColumn);

                    TextViewCaret caret = PositionFormNearCaret(textView, frmTableUI);

                    frmTableUI.InsertColumns(CodeRush.IDE);
                    RestoreCaretPosition(caret);

                    if (frmTableUI.DialogResult == DialogResult.OK)
                    {
                        column = frmTableUI.ColumnInsertionPoint;
                        columnsToInsert = frmTableUI.NumColumnsToInsert;
                        return true;
                    }
                    return false;
                }
            }
            finally
            {
                shortcutsInsertColumns.Hide();
            }
        }

        /// <summary>
        /// The parameters shadow the fields of the same names, so the this. qualifiers are what
        /// make the assignments reach the fields.
        /// </summary>
        private void SetCellPosition(int selectedColumn, int selectedColumnSpan, int selectedRow, int selectedRowSpan)
        {
            this.selectedColumn = selectedColumn;
            this.selectedColumnSpan = selectedColumnSpan;
            this.selectedRow = selectedRow;
            this.selectedRowSpan = selectedRowSpan;
        }

        /// <summary>
        /// Shows the picker in SelectingCellLocation mode seeded from the selected* fields, and on
        /// OK copies the chosen cell and spans back into those fields and returns true. Callers
        /// must fill the fields first; PositionControlOnGrid does so from the control's current
        /// attributes.
        /// </summary>
        private bool GetCellPosition(TextView textView, string title, int numColumns, int numRows)
        {
            if (textView == null)
                return false;

            shortcutsGetCellPosition.Show();
            try
            {
                using (var frmTableUI = new FrmTableUI())
                {
                    frmTableUI.Text = title;
                    // The recommended cell limit is one more than the grid's cell count, so a 3 by
                    // 2 grid gives 7.
                    frmTableUI.MaxRecommendedCells = numColumns * numRows + 1;
                    frmTableUI.SetCellPosition(selectedColumn, selectedColumnSpan, selectedRow, selectedRowSpan);
                    frmTableUI.SetDimensionsAndMode(numColumns, numRows, TableMode.SelectingCellLocation);

                    TextViewCaret caret = PositionFormNearCaret(textView, frmTableUI);

                    frmTableUI.GetCellPosition(CodeRush.IDE);
                    RestoreCaretPosition(caret);

                    if (frmTableUI.DialogResult == DialogResult.OK)
                    {
                        SetCellPosition(frmTableUI.SelectedColumn, frmTableUI.SelectedColumnSpan, frmTableUI.SelectedRow, frmTableUI.SelectedRowSpan);
                        return true;
                    }
                    return false;
                }
            }
            finally
            {
                shortcutsGetCellPosition.Hide();
            }
        }

        /// <summary>
        /// Handler for the GetTableDimensions text command; the title and cell limit come from that
        /// command's own parameter collection.
        /// </summary>
        private void txtGetTableDimensions_Execute(ExecuteTextCommandEventArgs ea)
        {
            ShowTableDimensionsDialog(ea.TextView, txtGetTableDimensions.Parameters);
        }

        /// <summary>
        /// Sets the CodeStyle FormatTemplate preference and returns the value it had before, so
        /// callers can restore it afterwards. When the value already equals newValue, or no storage
        /// is returned, nothing is written and no reload happens; otherwise the value is written
        /// and the formatting options location is reloaded.
        /// </summary>
        private static bool SetTemplateFormatting(bool newValue)
        {
            bool lastValue = CodeRush.CodeStyle.FormatTemplate;
            if (lastValue == newValue)
                return lastValue;

            using (DecoupledStorage Storage = CodeRush.Options.GetStorage(FormattingStorageLocation))
            {
                if (Storage == null)
                    return lastValue;

                Storage.WriteBoolean(PreferencesSection, FormatTemplateSetting, newValue);
            }
            CodeRush.Options.Reload(FormattingStorageLocation);

            return lastValue;
        }

        /// <summary>
        /// Expands a template while keeping TableRows and TableColumns intact. A nested template
        /// can assign these variables, for instance by running GetTableDimensions, and the ForEach
        /// loops re-read the count on every pass, so restoring them keeps the number of passes
        /// fixed.
        /// </summary>
        private static void ExpandTemplate(string templateName)
        {
            int tableRows = TableRows;
            int tableColumns = TableColumns;
            CodeRush.Templates.ExpandTemplate(templateName);
            TableRows = tableRows;
            TableColumns = tableColumns;
        }

        /// <summary>
        /// Expands TemplateName once per column with ColumnNum set to 0, 1, and so on before each
        /// pass, optionally wrapped by the BeforeAll and AfterAll templates. Nothing runs when no
        /// columns are set (0 after a cancelled dialog) or when SkipIfOne is true and there is
        /// exactly one column. Template formatting is off for the whole run and restored in finally
        /// even if an expansion throws.
        /// </summary>
        private void txtForEachColumn_Execute(ExecuteTextCommandEventArgs ea)
        {
            if (TableColumns <= 0)
                return;

            ParameterCollection parameters = txtForEachColumn.Parameters;
            if (parameters.GetBool(SkipIfOneParameterNameCommon) && (TableColumns == 1))
                return;

            bool lastFormattingSetting = SetTemplateFormatting(false);
            try
            {
                string templateName = parameters.GetString(TemplateNameParameterName);
                string beforeAllTemplateName = parameters.GetString(BeforeAllTemplateNameParameterName);
                string afterAllTemplateName = parameters.GetString(AfterAllTemplateNameParameterName);
                // The before and after templates are skipped only when GetString returns null; any
                // other value is passed on to ExpandTemplate.
                if (beforeAllTemplateName != null)
                    ExpandTemplate(beforeAllTemplateName);

                // TableColumns is read on each pass, and ExpandTemplate restores it after every
                // expansion, so 3 columns give exactly three passes with ColumnNum=0, 1 and 2.
                for (int i = 0; i < TableColumns; ++i)
                {
                    CodeRush.StrUtil.SetVariables(string.Format(ColumnNumTemplate, i));
                    ExpandTemplate(templateName);
                }
                if (afterAllTemplateName != null)
                    ExpandTemplate(afterAllTemplateName);
            }
            finally
            {
                SetTemplateFormatting(lastFormattingSetting);
            }
        }

        /// <summary>
        /// Row counterpart of txtForEachColumn that sets RowNum for each pass. It reads the
        /// formatting preference directly and then switches it off, which saves the same value
        /// SetTemplateFormatting would have returned.
        /// </summary>
        private void txtForEachRow_Execute(ExecuteTextCommandEventArgs ea)
        {
            if (TableRows <= 0)
                return;

            ParameterCollection parameters = txtForEachRow.Parameters;
            if (parameters.GetBool(SkipIfOneParameterNameCommon) && (TableRows == 1))
                return;

            bool lastFormattingSetting = CodeRush.CodeStyle.FormatTemplate;
            SetTemplateFormatting(false);
            try
            {
                string beforeAllTemplateName = parameters.GetString(BeforeAllTemplateNameParameterName);
                string afterAllTemplateName = parameters.GetString(AfterAllTemplateNameParameterName);
                if (beforeAllTemplateName != null)
                    ExpandTemplate(beforeAllTemplateName);

                string templateName = parameters.GetString(TemplateNameParameterName);
                for (int i = 0; i < TableRows; ++i)
                {
                    CodeRush.StrUtil.SetVariables(string.Format(RowNumTemplate, i));
                    ExpandTemplate(templateName);
                }
                if (afterAllTemplateName != null)
                    ExpandTemplate(afterAllTemplateName);
            }
            finally
            {
                SetTemplateFormatting(lastFormattingSetting);
            }
        }

        /// <summary>
        /// Both cell actions hand their work entirely to CellNavigation.
        /// </summary>
        private void actNextCell_Execute(ExecuteEventArgs ea)
        {
            CellNavigation.MoveToNextCell();
        }

        private void actPreviousCell_Execute(ExecuteEventArgs ea)
        {
            CellNavigation.MoveToPreviousCell();
        }

        /// <summary>
        /// Satisfied only for HTML, when CellNavigation reports an active cell and either nothing
        /// is selected and the caret lies after the cell's start offset, or the selection matches
        /// the cell's inner range or the value range of its Text attribute exactly. Every other
        /// case leaves ea.Satisfied untouched.
        /// </summary>
        private void ctxCellNavigationAvailable_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            if (CodeRush.Language.Active != LanguageID_Html)
                return;

            HtmlElement cell = CellNavigation.GetActiveCell();
            if (cell == null)
                return;

            TextView activeView = CodeRush.TextViews.Active;
            if (activeView == null)
                return;

            // IsPoint means the selection is empty, so only the caret position counts in that
            // branch.
            SourceRange selection = activeView.Selection.LogicalRange;
            if (selection.IsPoint)
            {
                TextViewCaret caret = activeView.Caret;
                // A caret exactly at the cell's start offset does not satisfy the context; it must
                // be strictly past it.
                if (caret.Offset > cell.StartOffset)
                    ea.Satisfied = true;
            }
            else
            {
                if (selection == cell.InnerRange)
                    ea.Satisfied = true;
                else
                {
                    HtmlAttribute attribute = cell.Attributes[TextAttributeName];
                    if (attribute != null)
                    {
                        if (selection == attribute.ValueRange)
                            ea.Satisfied = true;
                    }
                }
            }
        }

        private void ctxCellNavToolTipIsUp_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = CellNavigation.CellToolTipIsUp;
        }

        private void actCloseCellNavHint_Execute(ExecuteEventArgs ea)
        {
            CellNavigation.CloseCellToolTip();
        }

        /// <summary>
        /// Outside a text expansion the context is satisfied without showing a dialog. During an
        /// expansion it runs the size dialog with this context's Title and MaxRecommendedCells
        /// parameters and is satisfied only when both counts are non-zero, so cancelling, which
        /// sets 0, 0, leaves it unsatisfied.
        /// </summary>
        private void ctxTableDimensionsAreSet_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            if (!CodeRush.TextExpansions.IsExpanding)
            {
                ea.Satisfied = true;
                return;
            }

            ShowTableDimensionsDialog(CodeRush.TextViews.Active, ea.Parameters);
            if ((TableColumns != 0) && (TableRows != 0))
                ea.Satisfied = true;
        }

        /// <summary>
        /// Reads the variable through Strings.Get and parses it; an absent, empty or non-numeric
        /// value gives 0, which the ForEach commands treat as no table.
        /// </summary>
        private static int GetVariableAsInt(string variableName)
        {
            int value;
            return Int32.TryParse(CodeRush.Strings.Get(VariableGetTemplate, variableName), out value) ? value : 0;
        }

        /// <summary>
        /// Assigns through StrUtil.SetVariables using name=value text, so
        /// SetVariable("TableColumns", 4) sends TableColumns=4.
        /// </summary>
        private static void SetVariable(string variableName, int value)
        {
            CodeRush.StrUtil.SetVariables(string.Format(VariableSetTemplate, variableName, value));
        }

        /// <summary>
        /// Counts the direct children of parent that are HTML elements named exactly elementName;
        /// deeper descendants are not searched, and a parent that is not an HtmlElement counts as
        /// 0.
        /// </summary>
        private static int GetChildHtmlElementCount(LanguageElement parent, string elementName)
        {
            HtmlElement htmlParent = parent as HtmlElement;
            if (htmlParent == null)
                return 0;

            int result = 0;

            foreach (LanguageElement child in htmlParent.Nodes)
            {
                if (child.ElementType != LanguageElementType.HtmlElement)
                    continue;

                if (child.Name != elementName)
                    continue;

                ++result;
            }

            return result;
        }

        /// <summary>
        /// Looks among the grid's direct children for the Grid.ColumnDefinitions and
        /// Grid.RowDefinitions blocks and counts the ColumnDefinition and RowDefinition entries
        /// inside each. A block that is not present leaves its count at 0, so each caller decides
        /// what an undefined dimension means, and the scan stops as soon as both blocks have been
        /// seen. The column count is the first out parameter.
        /// </summary>
        private static void GetGridDimensions(XmlElement parentGrid, out int columnCount, out int rowCount)
        {
            columnCount = 0;
            rowCount = 0;

            bool haveColumns = false;
            bool haveRows = false;

            foreach (LanguageElement xmlChild in parentGrid.Nodes)
            {
                switch (xmlChild.Name)
                {
                    case TAG_GridColumnDefinitions:
                        columnCount = GetChildHtmlElementCount(xmlChild, TAG_ColumnDefinition);
                        haveColumns = true;
                        if (haveRows)
                            return;
                        continue;
                    case TAG_GridRowDefinitions:
                        rowCount = GetChildHtmlElementCount(xmlChild, TAG_RowDefinition);
                        haveRows = true;
                        if (haveColumns)
                            return;
                        continue;
                }
            }
        }

        /// <summary>
        /// Climbs from an attribute or text node to the element that owns it, so a caret inside an
        /// attribute value or inside element text resolves to the tag itself. Returns null when
        /// nothing above is an HTML element or the element found is not an XmlElement.
        /// </summary>
        private static XmlElement GetActiveControl(LanguageElement element)
        {
            for (
                ;
                (element != null) && ((element.ElementType == LanguageElementType.HtmlAttribute) || (element.ElementType == LanguageElementType.HtmlText));
                element = element.Parent)
            {
            }

            if (element == null || (element.ElementType != LanguageElementType.HtmlElement))
                return null;

            return element as XmlElement;
        }

        /// <summary>
        /// Reads Grid.Column, Grid.Row, Grid.ColumnSpan and Grid.RowSpan from the control's
        /// attributes, starting from 0, 0, 1, 1 for the ones that are absent. A value that does not
        /// parse as an integer, such as a binding expression, keeps its default, and when an
        /// attribute repeats, the last parsable one wins.
        /// </summary>
        private static void GetCurrentPositionAndSpanOnGrid(XmlElement control, out int column, out int row, out int columnSpan, out int rowSpan)
        {
            column = 0;
            row = 0;
            columnSpan = 1;
            rowSpan = 1;

            foreach (LanguageElement xmlAttribute in control.DetailNodes)
            {
                if (xmlAttribute.ElementType != LanguageElementType.HtmlAttribute)
                    continue;

                HtmlAttribute attribute = xmlAttribute as HtmlAttribute;
                if (attribute == null)
                    continue;

                int value;
                switch (xmlAttribute.Name)
                {
                    case PROP_GridColumn:
                        if (Int32.TryParse(attribute.Value, out value))
                            column = value;
                        break;
                    case PROP_GridRow:
                        if (Int32.TryParse(attribute.Value, out value))
                            row = value;
                        break;
                    case PROP_GridColumnSpan:
                        if (Int32.TryParse(attribute.Value, out value))
                            columnSpan = value;
                        break;
                    case PROP_GridRowSpan:
                        if (Int32.TryParse(attribute.Value, out value))
                            rowSpan = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Same parsing as GetCurrentPositionAndSpanOnGrid, limited to column and row; the insert
        /// paths use it to pick a starting insertion point.
        /// </summary>
        private static void GetCurrentPositionOnGrid(XmlElement control, out int column, out int row)
        {
            column = 0;
            row = 0;

            foreach (LanguageElement xmlAttribute in control.DetailNodes)
            {
                if (xmlAttribute.ElementType != LanguageElementType.HtmlAttribute)
                    continue;

                var attribute = xmlAttribute as HtmlAttribute;
                if (attribute == null)
                    continue;

                int value;
                switch (xmlAttribute.Name)
                {
                    case PROP_GridColumn:
                        if (Int32.TryParse(attribute.Value, out value))
                            column = value;
                        break;
                    case PROP_GridRow:
                        if (Int32.TryParse(attribute.Value, out value))
                            row = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Range of the first attribute named attributeName, or SourceRange.Empty when the control
        /// has none; ReplaceAttribute relies on that empty value to choose between inserting and
        /// replacing.
        /// </summary>
        private static SourceRange GetAttributeRange(XmlElement control, string attributeName)
        {
            foreach (LanguageElement xmlAttribute in control.DetailNodes)
            {
                if (xmlAttribute.ElementType != LanguageElementType.HtmlAttribute)
                    continue;

                var attribute = xmlAttribute as HtmlAttribute;
                if (attribute == null)
                    continue;

                if (attribute.Name != attributeName)
                    continue;

                return attribute.Range;
            }

            return SourceRange.Empty;
        }

        /// <summary>
        /// Chooses where a new attribute goes: in front of the first existing attribute, otherwise
        /// right after the tag name, otherwise at the end of the element's range. New attributes
        /// therefore always land first in the attribute list.
        /// </summary>
        private static SourcePoint GetAttributeInsertionPoint(XmlElement control)
        {
            foreach (LanguageElement xmlAttribute in control.DetailNodes)
            {
                if (xmlAttribute.ElementType != LanguageElementType.HtmlAttribute)
                    continue;

                var attribute = xmlAttribute as HtmlAttribute;
                if (attribute == null)
                    continue;

                return attribute.Range.Start;
            }

            var control2 = control as HtmlElement;
            if (control2 != null)
                return control2.NameRange.End;

            return control.Range.End;
        }

        /// <summary>
        /// Rewrites one grid attribute through queued edits that the caller applies later. An
        /// existing attribute is deleted, along with one following space, and the new text goes
        /// where it started; an absent one is inserted at GetAttributeInsertionPoint. When value
        /// equals defaultValue only the deletion happens, so Grid.Row="0" or Grid.ColumnSpan="1" is
        /// removed rather than written.
        /// </summary>
        private static void ReplaceAttribute(TextDocument document, XmlElement control, string attributeName, int value, int defaultValue)
        {
            string endText = " ";

            SourceRange range = GetAttributeRange(control, attributeName);
            SourcePoint insertionPoint;

            if (range == SourceRange.Empty)
                insertionPoint = GetAttributeInsertionPoint(control);
            else
            {
                if (SpaceFollowsRange(document, range))
                    range = new SourceRange(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset + 1);
                document.QueueDelete(range);
                insertionPoint = range.Start;
            }

            if (value != defaultValue)
            {
                string prefix = string.Empty;
                // A space is prefixed when the insertion offset is 1 or less or the preceding
                // character is not a space, and the trailing space is then dropped. On an element
                // with no attributes the point follows the name, giving the name followed by a
                // space and Grid.Row="2"; in front of an existing attribute the text becomes
                // Grid.Row="2" followed by a space.
                if ((insertionPoint.Offset - 1 <= 0) || (document.GetText(insertionPoint.Line, insertionPoint.Offset - 1, insertionPoint.Line, insertionPoint.Offset) != " "))
                {
                    prefix = " ";
                    endText = "";
                }
                document.QueueInsert(insertionPoint, prefix + string.Format(AttributeValueTemplate + endText, attributeName, value));
            }
        }

        /// <summary>
        /// True when the character at the range's end offset is a space and that offset plus one is
        /// still inside the line, letting ReplaceAttribute delete the separator together with the
        /// attribute.
        /// </summary>
        private static bool SpaceFollowsRange(TextDocument document, SourceRange sourceRange)
        {
            return
                (sourceRange.End.Offset + 1 < document.GetLineLength(sourceRange.End.Line)) &&
                (document.GetText(sourceRange.End.Line, sourceRange.End.Offset, sourceRange.End.Line, sourceRange.End.Offset + 1) == " ");
        }

        /// <summary>
        /// The defaults are 0 for Grid.Column and Grid.Row and 1 for the two spans, matching those
        /// assumed by GetCurrentPositionAndSpanOnGrid, so moving a control to column 0 removes its
        /// Grid.Column attribute.
        /// </summary>
        private void ReplaceColumn(TextDocument document, XmlElement control, int column)
        {
            ReplaceAttribute(document, control, PROP_GridColumn, column, 0);
        }

        private void ReplaceRow(TextDocument document, XmlElement control, int row)
        {
            ReplaceAttribute(document, control, PROP_GridRow, row, 0);
        }

        private void ReplaceColumnSpan(TextDocument document, XmlElement control, int columnSpan)
        {
            ReplaceAttribute(document, control, PROP_GridColumnSpan, columnSpan, 1);
        }

        private void ReplaceRowSpan(TextDocument document, XmlElement control, int rowSpan)
        {
            ReplaceAttribute(document, control, PROP_GridRowSpan, rowSpan, 1);
        }

        /// <summary>
        /// Writes only the properties that differ from the control's current values, then applies
        /// all queued edits as a single change named Position in Grid. Returns without editing when
        /// there is no active text document.
        /// </summary>
        private void PositionControlOnGrid(XmlElement control, int selectedColumn, int selectedRow, int selectedColumnSpan, int selectedRowSpan)
        {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;

            int currentColumn;
            int currentRow;
            int currentColumnSpan;
            int currentRowSpan;
            GetCurrentPositionAndSpanOnGrid(control, out currentColumn, out currentRow, out currentColumnSpan, out currentRowSpan);

            if (currentColumn != selectedColumn)
                ReplaceColumn(document, control, selectedColumn);
            if (currentRow != selectedRow)
                ReplaceRow(document, control, selectedRow);
            if (currentColumnSpan != selectedColumnSpan)
                ReplaceColumnSpan(document, control, selectedColumnSpan);
            if (currentRowSpan != selectedRowSpan)
                ReplaceRowSpan(document, control, selectedRowSpan);

            document.ApplyQueuedEdits("Position in Grid");
        }

        /// <summary>
        /// Positioning requires the active element to sit directly inside a Grid: the element that
        /// owns the caret must have a parent named Grid. On failure parentGrid is null, except when
        /// that parent exists but has another name, in which case it is set to that parent.
        /// </summary>
        private bool GridPositioningIsAvailable(LanguageElement element, out XmlElement parentGrid)
        {
            parentGrid = null;

            XmlElement control = GetActiveControl(element);
            if (control == null)
                return false;

            parentGrid = control.Parent as XmlElement;
            if (parentGrid == null)
                return false;

            return parentGrid.Name == TAG_GridControl;
        }

        /// <summary>
        /// Action form of the position feature; when the check fails it only writes a message to
        /// the status bar.
        /// </summary>
        private void actGridCellPosition_Execute(ExecuteEventArgs ea)
        {
            XmlElement parentGrid;
            LanguageElement element = CodeRush.Source.Active;
            if (!GridPositioningIsAvailable(element, out parentGrid))
            {
                CodeRush.ApplicationObject.StatusBar.Text = "Active element needs to be inside a <Grid>.";
                return;
            }
            PositionControlOnGrid(element, parentGrid);
        }

        /// <summary>
        /// Reads the grid size and the control's current cell, seeds the selected* fields with them
        /// and runs the cell picker. A cancel, or an OK that leaves column, row and both spans
        /// unchanged, ends without touching the document.
        /// </summary>
        private void PositionControlOnGrid(LanguageElement element, XmlElement parentGrid)
        {
            int gridColumnCount;
            int gridRowCount;
            GetGridDimensions(parentGrid, out gridColumnCount, out gridRowCount);

            XmlElement activeControl = GetActiveControl(element);

            int elementColumn;
            int elementRow;
            int elementColumnSpan;
            int elementRowSpan;
            GetCurrentPositionAndSpanOnGrid(activeControl, out elementColumn, out elementRow, out elementColumnSpan, out elementRowSpan);

            this.selectedColumn = elementColumn;
            this.selectedColumnSpan = elementColumnSpan;
            this.selectedRow = elementRow;
            this.selectedRowSpan = elementRowSpan;
            if (!GetCellPosition(CodeRush.TextViews.Active, "Set Position", gridColumnCount, gridRowCount))
                return;

            if ((this.selectedColumn == elementColumn) && (this.selectedColumnSpan == elementColumnSpan) && (this.selectedRow == elementRow) && (this.selectedRowSpan == elementRowSpan))
                return;

            PositionControlOnGrid(activeControl, this.selectedColumn, this.selectedRow, this.selectedColumnSpan, this.selectedRowSpan);
        }

        private void cpPositionInGrid_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            XmlElement parentGrid;
            if (GridPositioningIsAvailable(ea.Element, out parentGrid))
                ea.Available = true;
        }

        private void cpPositionInGrid_Apply(object sender, ApplyContentEventArgs ea)
        {
            XmlElement parentGrid;
            if (GridPositioningIsAvailable(ea.Element, out parentGrid))
                PositionControlOnGrid(ea.Element, parentGrid);
        }

        /// <summary>
        /// Unlike GridPositioningIsAvailable, this walks up from element itself through every
        /// ancestor and takes the nearest one named Grid, so it also succeeds with the caret on the
        /// Grid tag, inside a definitions block or deep in nested content.
        /// </summary>
        private bool CaretIsInGrid(LanguageElement element, out XmlElement parentGrid)
        {
            parentGrid = null;
            while (element != null)
            {
                if ((element.ElementType == LanguageElementType.HtmlElement) && (element.Name == TAG_GridControl))
                {
                    parentGrid = element as XmlElement;
                    return true;
                }

                element = element.Parent;
            }

            return false;
        }

        /// <summary>
        /// Gathers the starting values for the insert dialog: the grid size, with a grid that has
        /// no column definitions counted as one column, and the active element's Grid.Column as the
        /// default insertion point, or 0 when there is no element. On OK the chosen point and count
        /// go to InsertColumnsInCode together with the original column count.
        /// </summary>
        private void InsertColumnsInGrid(XmlElement parentGrid, LanguageElement element)
        {
            int gridColumnCount;
            int gridRowCount;
            GetGridDimensions(parentGrid, out gridColumnCount, out gridRowCount);
            if (gridColumnCount == 0)
                gridColumnCount = 1;

            int column = 0;
            int row = 0;
            int columnsToInsert = 1;

            XmlElement parentControl = GetActiveControl(element);
            if (parentControl != null)
                GetCurrentPositionOnGrid(parentControl, out column, out row);

            // Passes gridColumnCount and then gridRowCount, matching the parameter order of
            // InsertColumns.
            if (!InsertColumns(CodeRush.TextViews.Active, "Insert Columns", gridColumnCount, gridRowCount, ref column, ref columnsToInsert))
                return;

            InsertColumnsInCode(parentGrid, gridColumnCount, column, columnsToInsert);
        }

        /// <summary>
        /// Row counterpart of InsertColumnsInGrid: it starts from the active element's Grid.Row and
        /// counts a grid without row definitions as one row.
        /// </summary>
        private void InsertRowsInGrid(XmlElement parentGrid, LanguageElement element)
        {
            int gridColumnCount;
            int gridRowCount;
            GetGridDimensions(parentGrid, out gridColumnCount, out gridRowCount);
            if (gridRowCount == 0)
                gridRowCount = 1;

            int column = 0;
            int row = 0;
            int rowsToInsert = 1;

            XmlElement parentControl = GetActiveControl(element);
            if (parentControl != null)
                GetCurrentPositionOnGrid(parentControl, out column, out row);

            // InsertRows takes the row count first, so gridRowCount comes before gridColumnCount
            // here.
            if (!InsertRows(CodeRush.TextViews.Active, "Insert Rows", gridRowCount, gridColumnCount, ref row, ref rowsToInsert))
                return;

            InsertRowsInCode(parentGrid, gridRowCount, row, rowsToInsert);
        }

        private void cpInsertColumns_Apply(object sender, ApplyContentEventArgs ea)
        {
            XmlElement parentGrid;
            if (CaretIsInGrid(ea.Element, out parentGrid))
                InsertColumnsInGrid(parentGrid, ea.Element);
        }

        /// <summary>
        /// CheckAvailability handler shared by Insert Columns and Insert Rows: the provider is
        /// available whenever some ancestor is a Grid, even if that grid has no definitions yet.
        /// </summary>
        void caretIsInGrid(object sender, CheckContentAvailabilityEventArgs ea)
        {
            XmlElement parentGrid;
            if (CaretIsInGrid(ea.Element, out parentGrid))
                ea.Available = true;
        }

        /// <summary>
        /// LanguageSupported handler for all seven code providers; it reports support only for the
        /// XAML language ID.
        /// </summary>
        void languageIsXaml(LanguageSupportedEventArgs ea)
        {
            ea.Handled = ea.LanguageID == "XAML";
        }

        private void cpInsertRows_Apply(object sender, ApplyContentEventArgs ea)
        {
            XmlElement parentGrid;
            if (CaretIsInGrid(ea.Element, out parentGrid))
                InsertRowsInGrid(parentGrid, ea.Element);
        }

        /// <summary>
        /// First direct child of the grid that is an HTML element named exactly tagName, or null; a
        /// null grid also gives null.
        /// </summary>
        private XmlElement GetChildTag(XmlElement parentGrid, string tagName)
        {
            if (parentGrid == null)
                return null;

            foreach (LanguageElement xmlChild in parentGrid.Nodes)
                if (xmlChild.ElementType == LanguageElementType.HtmlElement)
                    if (xmlChild.Name == tagName)
                        return xmlChild as XmlElement;
            return null;
        }

        private XmlElement GetColumnDefinitions(XmlElement parentGrid)
        {
            return GetChildTag(parentGrid, TAG_GridColumnDefinitions);
        }

        private XmlElement GetRowDefinitions(XmlElement parentGrid)
        {
            return GetChildTag(parentGrid, TAG_GridRowDefinitions);
        }

        /// <summary>
        /// Point in front of the definition numbered insertIndex, counting only tagName children.
        /// Past the last one it returns the start of the block's closing tag when insertIndex
        /// equals their count or the block has no child nodes; any larger index returns
        /// SourcePoint.Empty. With 3 ColumnDefinitions, index 1 gives the second one's start, 3
        /// gives the closing tag and 5 gives Empty.
        /// </summary>
        private SourcePoint GetInsertionPoint(XmlElement definitions, int insertIndex, string tagName)
        {
            int childIndex = 0;
            foreach (LanguageElement childNode in definitions.Nodes)
            {
                if (childNode.ElementType != LanguageElementType.HtmlElement)
                    continue;

                if (childNode.Name != tagName)
                    continue;

                if (childIndex == insertIndex)
                    return childNode.Range.Start;
                ++childIndex;
            }
            if ((definitions.NodeCount == 0) || (childIndex == insertIndex))
                return definitions.BlockEnd.Start;
            return SourcePoint.Empty;
        }

        private SourcePoint GetColumnInsertionPoint(XmlElement columnDefinitions, int columnIndex)
        {
            return GetInsertionPoint(columnDefinitions, columnIndex, TAG_ColumnDefinition);
        }

        private SourcePoint GetRowInsertionPoint(XmlElement rowDefinitions, int rowIndex)
        {
            return GetInsertionPoint(rowDefinitions, rowIndex, TAG_RowDefinition);
        }

        /// <summary>
        /// A newly created definitions block goes in front of the grid's first child node, or at
        /// the closing tag of an empty grid.
        /// </summary>
        private SourcePoint GetFirstChildInsertionPoint(XmlElement parentGrid)
        {
            if (parentGrid.NodeCount > 0)
            {
                LanguageElement child = parentGrid.Nodes[0] as LanguageElement;
                if (child != null)
                    return child.Range.Start;
            }
            return parentGrid.BlockEnd.Start;
        }

        /// <summary>
        /// Builds one definition element; only the first new element gets the Caret and BlockAnchor
        /// markers, and the others get empty strings in those slots.
        /// </summary>
        private static string GetDefinition(bool isFirst, string tagName, string propertyName)
        {
            string caret = string.Empty;
            string blockAnchor = string.Empty;
            if (isFirst)
            {
                caret = "«Caret»";
                blockAnchor = "«BlockAnchor»";
            }
            return string.Format(DefinitionTemplate, tagName, propertyName, caret, blockAnchor);
        }

        private string GetColumnDefinition(bool isFirst = false)
        {
            return GetDefinition(isFirst, TAG_ColumnDefinition, PROP_Width);
        }

        private string GetRowDefinition(bool isFirst = false)
        {
            return GetDefinition(isFirst, TAG_RowDefinition, PROP_Height);
        }

        /// <summary>
        /// Shifts controls after distance rows are inserted at insertRow. A control starting at or
        /// below insertRow moves down by distance, while one that starts above it but spans into it
        /// grows instead. Inserting 2 rows at 2 moves Row 3 to Row 5 and turns Row 1 with RowSpan 3
        /// (rows 1 to 3) into RowSpan 5. Grid.* property elements are skipped, and all edits are
        /// applied together at the end.
        /// </summary>
        private void MoveControlsDown(TextDocument activeDocument, XmlElement parentGrid, int insertRow, int distance)
        {
            int currentColumn;
            int currentRow;
            int currentColumnSpan;
            int currentRowSpan;

            foreach (LanguageElement innerElement in parentGrid.Nodes)
            {
                if (innerElement.ElementType != LanguageElementType.HtmlElement)
                    continue;
                if (!CanBeMoved(innerElement))
                    continue;
                XmlElement childControl = innerElement as XmlElement;
                if (childControl == null)
                    continue;

                GetCurrentPositionAndSpanOnGrid(childControl, out currentColumn, out currentRow, out currentColumnSpan, out currentRowSpan);
                if (currentRow >= insertRow)
                    ReplaceRow(activeDocument, childControl, currentRow + distance);
                else if (currentRow + currentRowSpan - 1 >= insertRow)
                    ReplaceRowSpan(activeDocument, childControl, currentRowSpan + distance);
            }
            activeDocument.ApplyQueuedEdits();
        }

        /// <summary>
        /// Column version of MoveControlsDown: with insertColumn 1 and distance 1, a control at
        /// column 2 moves to 3, and one at column 0 with span 2 covers column 1 and so widens to
        /// span 3.
        /// </summary>
        private void MoveControlsRight(TextDocument activeDocument, XmlElement parentGrid, int insertColumn, int distance)
        {
            int currentColumn;
            int currentRow;
            int currentColumnSpan;
            int currentRowSpan;

            foreach (LanguageElement innerElement in parentGrid.Nodes)
            {
                if (innerElement.ElementType != LanguageElementType.HtmlElement)
                    continue;
                if (!CanBeMoved(innerElement))
                    continue;
                XmlElement childControl = innerElement as XmlElement;
                if (childControl == null)
                    continue;

                GetCurrentPositionAndSpanOnGrid(childControl, out currentColumn, out currentRow, out currentColumnSpan, out currentRowSpan);
                if (currentColumn >= insertColumn)
                    ReplaceColumn(activeDocument, childControl, currentColumn + distance);
                else if (currentColumn + currentColumnSpan - 1 >= insertColumn)
                    ReplaceColumnSpan(activeDocument, childControl, currentColumnSpan + distance);
            }
            activeDocument.ApplyQueuedEdits();
        }

        /// <summary>
        /// Adjusts controls after columnsDeleted columns are removed starting at deleteColumn. With
        /// deleteContainedControls set, a control lying wholly inside the removed range is cut out;
        /// the others move left and lose the part of their span that fell inside the range. Edits
        /// are queued and applied together at the end, which also applies whatever the caller
        /// queued before calling.
        /// </summary>
        private void MoveControlsLeft(TextDocument activeDocument, XmlElement parentGrid, int deleteColumn, int columnsDeleted, bool deleteContainedControls)
        {
            int currentColumn;
            int currentRow;
            int currentColumnSpan;
            int currentRowSpan;

            foreach (LanguageElement innerElement in parentGrid.Nodes)
            {
                if (innerElement.ElementType != LanguageElementType.HtmlElement)
                    continue;
                if (!CanBeMoved(innerElement))
                    continue;
                XmlElement childControl = innerElement as XmlElement;
                if (childControl == null)
                    continue;

                GetCurrentPositionAndSpanOnGrid(childControl, out currentColumn, out currentRow, out currentColumnSpan, out currentRowSpan);
                // Whole containment: deleting 2 columns from column 2, a control at column 2 with
                // span 2 (columns 2 to 3) satisfies 2 + 2 <= 4 and is cut.
                if (deleteContainedControls && (currentColumn >= deleteColumn) && (currentColumn + currentColumnSpan <= deleteColumn + columnsDeleted))
                    activeDocument.QueueDelete(childControl.GetCutRange());
                else
                {
                    // Controls to the right of the range move left by its width, and ones starting
                    // inside it are clamped to deleteColumn. Deleting columns 2 and 3 moves column
                    // 4 to 2, while column 3 would become 1 and is raised to 2.
                    if (currentColumn > deleteColumn)
                    {
                        if (currentColumn > deleteColumn + columnsDeleted - 1)
                            ReplaceColumn(activeDocument, childControl, currentColumn - columnsDeleted);
                        else
                        {
                            int newValue = currentColumn - columnsDeleted;
                            if (newValue < deleteColumn)
                                newValue = deleteColumn;
                            ReplaceColumn(activeDocument, childControl, newValue);
                        }
                    }

                    // The span shrinks when the control covers deleteColumn or lastColumn, by the
                    // range width minus the part of the range lying outside the control. Column 1
                    // with span 4 (1 to 4) loses both deleted columns and becomes span 2; column 3
                    // with span 2 (3 to 4), already moved to 2, loses one and becomes span 1.
                    int lastColumn = deleteColumn + columnsDeleted - 1;
                    int lastCurrentColumn = currentColumn + currentColumnSpan - 1;
                    bool gridDeletionRangeOverlapsCurrent = (currentColumn <= deleteColumn) && (!(lastCurrentColumn < deleteColumn));
                    bool currentColumnSpanRangeOverlapsGrid = (currentColumn <= lastColumn) && (!(lastCurrentColumn < lastColumn));
                    if (gridDeletionRangeOverlapsCurrent || currentColumnSpanRangeOverlapsGrid)
                    {
                        int numColumnsToDelete = columnsDeleted;
                        if (deleteColumn < currentColumn)
                            numColumnsToDelete -= currentColumn - deleteColumn;
                        else if (lastColumn > lastCurrentColumn)
                            numColumnsToDelete -= lastColumn - lastCurrentColumn;

                        ReplaceColumnSpan(activeDocument, childControl, currentColumnSpan - numColumnsToDelete);
                    }
                }
            }
            activeDocument.ApplyQueuedEdits();
        }

        /// <summary>
        /// Rejects null and unnamed nodes and property elements whose names start with Grid., such
        /// as Grid.RowDefinitions, so only child controls get repositioned or cut.
        /// </summary>
        private static bool CanBeMoved(LanguageElement child)
        {
            if (child == null)
                return false;

            string childName = child.Name;
            if (string.IsNullOrEmpty(childName))
                return false;

            return !childName.StartsWith(TAG_GridDotPrefix);
        }

        /// <summary>
        /// Row version of MoveControlsLeft, applying the same containment, shift, clamp and span
        /// rules to Grid.Row and Grid.RowSpan. Deleting row 1 alone moves a Row 3 control to Row 2
        /// and shrinks a Row 0 control with RowSpan 3 to RowSpan 2.
        /// </summary>
        private void MoveControlsUp(TextDocument activeDocument, XmlElement parentGrid, int deleteRow, int rowsDeleted, bool deleteContainedControls)
        {
            int currentColumn;
            int currentRow;
            int currentColumnSpan;
            int currentRowSpan;

            foreach (LanguageElement innerElement in parentGrid.Nodes)
            {
                if (innerElement.ElementType != LanguageElementType.HtmlElement)
                    continue;
                if (!CanBeMoved(innerElement))
                    continue;
                XmlElement childControl = innerElement as XmlElement;
                if (childControl == null)
                    continue;

                GetCurrentPositionAndSpanOnGrid(childControl, out currentColumn, out currentRow, out currentColumnSpan, out currentRowSpan);
                if (deleteContainedControls && (currentRow >= deleteRow) && (currentRow + currentRowSpan <= deleteRow + rowsDeleted))
                    activeDocument.QueueDelete(childControl.GetCutRange());
                else
                {
                    if (currentRow > deleteRow)
                    {
                        if (currentRow > deleteRow + rowsDeleted - 1)
                            ReplaceRow(activeDocument, childControl, currentRow - rowsDeleted);
                        else
                        {
                            int newValue = currentRow - rowsDeleted;
                            if (newValue < deleteRow)
                                newValue = deleteRow;
                            ReplaceRow(activeDocument, childControl, newValue);
                        }
                    }

                    int lastRow = deleteRow + rowsDeleted - 1;
                    int lastCurrentRow = currentRow + currentRowSpan - 1;
                    bool gridDeletionRangeOverlapsCurrent = (currentRow <= deleteRow) && (!(lastCurrentRow < deleteRow));
                    bool currentColumnSpanRangeOverlapsGrid = (currentRow <= lastRow) && (!(lastCurrentRow < lastRow));
                    if (gridDeletionRangeOverlapsCurrent || currentColumnSpanRangeOverlapsGrid)
                    {
                        int numRowsToDelete = rowsDeleted;
                        if (deleteRow < currentRow)
                            numRowsToDelete -= currentRow - deleteRow;
                        else if (lastRow > lastCurrentRow)
                            numRowsToDelete -= lastRow - lastCurrentRow;

                        ReplaceRowSpan(activeDocument, childControl, currentRowSpan - numRowsToDelete);
                    }
                }
            }
            activeDocument.ApplyQueuedEdits();
        }

        /// <summary>
        /// Inserts columnsToInsert ColumnDefinition elements at column and shifts controls right.
        /// With an existing Grid.ColumnDefinitions block, the elements go in front of the
        /// definition at that index, or tab-indented at the closing tag when column equals
        /// columnCount. Without one, a whole block is written before the grid's first child: a
        /// first definition carrying the caret markers plus columnsToInsert more, so 2 requested
        /// columns give 3 definitions, matching InsertColumnsInGrid counting an undefined grid as
        /// one column.
        /// </summary>
        private void InsertColumnsInCode(XmlElement parentGrid, int columnCount, int column, int columnsToInsert)
        {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;

            string newText = string.Empty;
            string indentation = string.Empty;
            string indentation2 = string.Empty;
            SourcePoint insertionPoint;
            int firstInsertionPoint = 0;
            string xmlInsertionPrefix = string.Empty;
            string xmlInsertionSuffix = string.Empty;

            XmlElement columnDefinitions = GetColumnDefinitions(parentGrid);
            if (columnDefinitions != null)
            {
                insertionPoint = GetColumnInsertionPoint(columnDefinitions, column);

                if (column == columnCount)
                    indentation = IndentTemplate1;
            }
            else
            {
                // An empty grid also gets a tab before the block's own open and close tags;
                // otherwise those tags get no indentation and only the definitions inside them are
                // indented.
                if (parentGrid.NodeCount == 0)
                    indentation2 = IndentTemplate1;
                indentation = IndentTemplate1;

                xmlInsertionPrefix = indentation2 + string.Format(GridColumnDefinitionsTemplate, TAG_GridColumnDefinitions) + Environment.NewLine;
                xmlInsertionPrefix += indentation + GetColumnDefinition(true) + Environment.NewLine;
                firstInsertionPoint = -1;
                insertionPoint = GetFirstChildInsertionPoint(parentGrid);
                xmlInsertionSuffix = indentation2 + string.Format(ClosingTagTemplate, TAG_GridColumnDefinitions) + Environment.NewLine;
            }
            newText += xmlInsertionPrefix;
            for (int i = 0; i < columnsToInsert; ++i)
                newText += indentation + GetColumnDefinition(i == firstInsertionPoint) + Environment.NewLine;
            newText += xmlInsertionSuffix;

            // Undo title such as Insert 3 Columns, or Insert 1 Column for a single column.
            string s1 = (columnsToInsert > 1) ? string.Format(InsertColumnsTemplate, columnsToInsert) : "Insert 1 Column";
            // The control shifts and the new definitions fall into this single undo step, which is
            // closed in finally even if an edit throws.
            CodeRush.UndoStack.BeginUpdate(s1);
            try
            {
                CodeRush.Markers.Drop(MarkerStyle.System);
                MoveControlsRight(document, parentGrid, column, columnsToInsert);
                document.ExpandText(insertionPoint, newText);
            }
            finally
            {
                CodeRush.UndoStack.EndUpdate();
            }
        }

        /// <summary>
        /// Row counterpart of InsertColumnsInCode: it writes RowDefinition elements with a Height
        /// field and shifts controls down from row.
        /// </summary>
        private void InsertRowsInCode(XmlElement parentGrid, int rowCount, int row, int rowsToInsert)
        {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;

            string newText = string.Empty;
            string indentation = string.Empty;
            string indentation2 = string.Empty;
            SourcePoint insertionPoint;
            int firstInsertionPoint = 0;
            string xmlInsertionPrefix = string.Empty;
            string xmlInsertionSuffix = string.Empty;

            XmlElement rowDefinitions = GetRowDefinitions(parentGrid);
            if (rowDefinitions != null)
            {
                insertionPoint = GetRowInsertionPoint(rowDefinitions, row);

                if (row == rowCount)
                    indentation = IndentTemplate1;
            }
            else
            {
                if (parentGrid.NodeCount == 0)
                    indentation2 = IndentTemplate1;
                indentation = IndentTemplate1;

                xmlInsertionPrefix = indentation2 + string.Format(GridRowDefinitionsTemplate, TAG_GridRowDefinitions) + Environment.NewLine;
                xmlInsertionPrefix += indentation + GetRowDefinition(true) + Environment.NewLine;
                firstInsertionPoint = -1;
                insertionPoint = GetFirstChildInsertionPoint(parentGrid);
                xmlInsertionSuffix = indentation2 + string.Format(ClosingTagTemplate, TAG_GridRowDefinitions) + Environment.NewLine;
            }
            newText += xmlInsertionPrefix;
            for (int i = 0; i < rowsToInsert; ++i)
                newText += indentation + GetRowDefinition(i == firstInsertionPoint) + Environment.NewLine;
            newText += xmlInsertionSuffix;

            string s1 = (rowsToInsert > 1) ? string.Format(InsertRowsTemplate, rowsToInsert) : "Insert 1 Row";
            CodeRush.UndoStack.BeginUpdate(s1);

            try
            {
                CodeRush.Markers.Drop(MarkerStyle.System);
                MoveControlsDown(document, parentGrid, row, rowsToInsert);
                document.ExpandText(insertionPoint, newText);
            }
            finally
            {
                CodeRush.UndoStack.EndUpdate();
            }
        }

        /// <summary>
        /// Shared by both row delete providers; it offers deletion only inside a Grid whose
        /// Grid.RowDefinitions block has more than one child node.
        /// </summary>
        private void cpDeleteRows_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            XmlElement parentGrid;
            if (!CaretIsInGrid(ea.Element, out parentGrid))
                return;

            XmlElement rowDefinitions = GetRowDefinitions(parentGrid);
            if ((rowDefinitions != null) && (rowDefinitions.NodeCount > 1))
                ea.Available = true;
        }

        /// <summary>
        /// Opens the picker in DeletingColumns mode with the deletion range preset from the caret
        /// or selection, and on OK hands the chosen start and count to DeleteColumnsFromCode.
        /// deleteContainedControls chooses between keeping the controls of deleted columns and
        /// cutting them.
        /// </summary>
        private void DeleteColumns(XmlElement parentGrid, LanguageElement element, bool deleteContainedControls)
        {
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return;

            shortcutsDeleteColumns.Show();
            using (var frmTableUI = new FrmTableUI())
            {
                frmTableUI.Text = "Delete Columns";

                int numColumns;
                int numRows;
                // GetGridDimensions writes the column count first, so numRows holds the column
                // count here and numColumns the row count; both pass on in that same order, so
                // SetDimensionsAndMode receives columns then rows like its other callers.
                GetGridDimensions(parentGrid, out numRows, out numColumns);

                frmTableUI.MaxRecommendedCells = numRows * numColumns;
                frmTableUI.SetDimensionsAndMode(numRows, numColumns, TableMode.DeletingColumns);

                int elementColumn;
                int elementColumnSpan;
                GetInitialColumnsToDelete(parentGrid, element, out elementColumn, out elementColumnSpan);
                frmTableUI.SetDeleteColumn(elementColumn, elementColumnSpan);

                TextViewCaret caret = PositionFormNearCaret(textView, frmTableUI);

                frmTableUI.ShowDialog(CodeRush.IDE);
                RestoreCaretPosition(caret);
                if (frmTableUI.DialogResult == DialogResult.OK)
                    DeleteColumnsFromCode(parentGrid, frmTableUI.ColumnDeletionPoint, frmTableUI.NumColumnsToDelete, deleteContainedControls);
            }

            shortcutsDeleteColumns.Hide();
        }

        private void DeleteRows(XmlElement parentGrid, LanguageElement element, bool deleteContainedControls)
        {
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return;

            shortcutsDeleteRows.Show();
            using (var frmTableUI = new FrmTableUI())
            {
                frmTableUI.Text = "Delete Rows";

                int numColumns;
                int numRows;
                // As in DeleteColumns, numRows receives the column count and numColumns the row
                // count, and they are passed on in that order.
                GetGridDimensions(parentGrid, out numRows, out numColumns);

                frmTableUI.MaxRecommendedCells = numRows * numColumns;
                frmTableUI.SetDimensionsAndMode(numRows, numColumns, TableMode.DeletingRows);

                int elementRow;
                int elementRowSpan;
                GetInitialRowsToDelete(parentGrid, element, out elementRow, out elementRowSpan);
                frmTableUI.SetDeleteRow(elementRow, elementRowSpan);

                TextViewCaret caret = PositionFormNearCaret(textView, frmTableUI);

                frmTableUI.ShowDialog(CodeRush.IDE);
                RestoreCaretPosition(caret);
                if (frmTableUI.DialogResult == DialogResult.OK)
                    DeleteRowsFromCode(parentGrid, frmTableUI.RowDeletionPoint, frmTableUI.NumRowsToDelete, deleteContainedControls);
            }

            shortcutsDeleteRows.Hide();
        }

        /// <summary>
        /// Presets the deletion range from the editor. With a selection, index and span cover the
        /// tagName definitions whose start or end falls inside it, taken as positions in
        /// definitions.Nodes, so a selection touching the nodes at positions 1 and 2 gives index 1
        /// and span 2. Without a selection, index becomes the position of activeControl and span
        /// keeps its value. With no match, view or selection, both keep their incoming values.
        /// </summary>
        private static void GetInitialDefinitionsToDelete(XmlElement definitions, string tagName, XmlElement activeControl, ref int index, ref int span)
        {
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return;

            TextViewSelection selection = textView.Selection;
            if (selection == null)
                return;

            if (selection.Exists)
            {
                int firstIndex = -1;
                int lastIndex = -1;
                for (int i = 0; i < definitions.Nodes.Count; ++i)
                {
                    XmlElement childNode = definitions.Nodes[i] as XmlElement;
                    if (childNode == null)
                        continue;
                    if (childNode.ElementType != LanguageElementType.HtmlElement)
                        continue;
                    if (childNode.Name != tagName)
                        continue;
                    if (selection.Contains(childNode.Range.Start) || selection.Contains(childNode.Range.End))
                    {
                        if (firstIndex == -1)
                            firstIndex = i;
                        lastIndex = i;
                    }
                }
                if (firstIndex >= 0)
                {
                    index = firstIndex;
                    span = lastIndex - firstIndex + 1;
                    return;
                }
            }
            else
            {
                for (int i = 0; i < definitions.Nodes.Count; ++i)
                {
                    XmlElement childNode = definitions.Nodes[i] as XmlElement;
                    if (childNode == null)
                        continue;
                    if (childNode.ElementType != LanguageElementType.HtmlElement)
                        continue;
                    if (childNode.Name != tagName)
                        continue;
                    if (childNode == activeControl)
                    {
                        index = i;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to column 0 with span 1. With the caret on a ColumnDefinition the range comes
        /// from the definitions under the caret or selection; otherwise it comes from the active
        /// control's Grid.Column and Grid.ColumnSpan.
        /// </summary>
        private void GetInitialColumnsToDelete(XmlElement parentGrid, LanguageElement element, out int elementColumn, out int elementColumnSpan)
        {
            XmlElement activeControl = GetActiveControl(element);

            elementColumn = 0;
            elementColumnSpan = 1;

            if (activeControl != null)
            {
                if ((activeControl.ElementType == LanguageElementType.HtmlElement) && (activeControl.Name == TAG_ColumnDefinition))
                    GetInitialDefinitionsToDelete(GetColumnDefinitions(parentGrid), TAG_ColumnDefinition, activeControl, ref elementColumn, ref elementColumnSpan);
                else
                {
                    int elementRow;
                    int elementRowSpan;
                    // Initialize columns and row spans from current control
                    GetCurrentPositionAndSpanOnGrid(activeControl, out elementColumn, out elementRow, out elementColumnSpan, out elementRowSpan);
                }
            }
        }

        /// <summary>
        /// Row version of GetInitialColumnsToDelete, using RowDefinition entries or the control's
        /// Grid.Row and Grid.RowSpan.
        /// </summary>
        private void GetInitialRowsToDelete(XmlElement parentGrid, LanguageElement element, out int elementRow, out int elementRowSpan)
        {
            XmlElement activeControl = GetActiveControl(element);

            elementRow = 0;
            elementRowSpan = 1;

            if (activeControl != null)
            {
                if ((activeControl.ElementType == LanguageElementType.HtmlElement) && (activeControl.Name == TAG_RowDefinition))
                    GetInitialDefinitionsToDelete(GetRowDefinitions(parentGrid), TAG_RowDefinition, activeControl, ref elementRow, ref elementRowSpan);
                else
                {
                    int elementColumn;
                    int elementColumnSpan;
                    // Initialize columns and row spans from current control
                    GetCurrentPositionAndSpanOnGrid(activeControl, out elementColumn, out elementRow, out elementColumnSpan, out elementRowSpan);
                }
            }
        }

        /// <summary>
        /// Keep-controls variant: deleteContainedControls is false, so controls inside the deleted
        /// rows are shifted up rather than cut.
        /// </summary>
        private void cpDeleteRows_Apply(object sender, ApplyContentEventArgs ea)
        {
            XmlElement parentGrid;
            if (CaretIsInGrid(ea.Element, out parentGrid))
                DeleteRows(parentGrid, ea.Element, false);
        }

        /// <summary>
        /// Keep-controls variant for columns; contained controls are shifted left and clamped to
        /// the deletion column.
        /// </summary>
        private void cpDeleteColumns_Apply(object sender, ApplyContentEventArgs ea)
        {
            XmlElement parentGrid;
            if (CaretIsInGrid(ea.Element, out parentGrid))
                DeleteColumns(parentGrid, ea.Element, false);
        }

        /// <summary>
        /// Shared by both column delete providers; it requires the Grid.ColumnDefinitions block to
        /// have more than one child node.
        /// </summary>
        private void cpDeleteColumns_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            XmlElement parentGrid;
            if (!CaretIsInGrid(ea.Element, out parentGrid))
                return;

            XmlElement columnDefinitions = GetColumnDefinitions(parentGrid);
            if ((columnDefinitions != null) && (columnDefinitions.NodeCount > 1))
                ea.Available = true;
        }

        /// <summary>
        /// Queues removal of the ColumnDefinition elements in the chosen range, then lets
        /// MoveControlsLeft queue the control changes and apply everything at once inside one undo
        /// step. i is the position in Nodes and is compared directly with deleteColumn. The undo
        /// title reads Delete Columns 1-3 for start 1 and span 3, or Delete Column 2 for a single
        /// column, with " (and contained controls)" appended for the cutting variant.
        /// </summary>
        private void DeleteColumnsFromCode(XmlElement parentGrid, int deleteColumn, int deleteColumnSpan, bool deleteContainedControls)
        {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;

            XmlElement columnDefinitions = GetColumnDefinitions(parentGrid);
            // Without a column definitions block nothing is deleted and no undo step is opened.
            if (columnDefinitions == null)
                return;

            string undoTransactionTitle;
            if (deleteColumnSpan > 1)
                undoTransactionTitle = string.Format("Delete Columns {0}-{1}", deleteColumn, deleteColumn + deleteColumnSpan - 1);
            else
                undoTransactionTitle = string.Format("Delete Column {0}", deleteColumn);

            if (deleteContainedControls)
                undoTransactionTitle += " (and contained controls)";

            CodeRush.UndoStack.BeginUpdate(undoTransactionTitle);
            try
            {
                int count = columnDefinitions.Nodes.Count;
                for (int i = 0; i < count; ++i)
                {
                    LanguageElement node = columnDefinitions.Nodes[i] as LanguageElement;
                    if (node == null)
                        continue;
                    if (node.ElementType != LanguageElementType.HtmlElement)
                        continue;
                    if (node.Name != TAG_ColumnDefinition)
                        continue;
                    if ((i >= deleteColumn) && (i < deleteColumn + deleteColumnSpan))
                        document.QueueDelete(node.GetCutRange());
                }

                MoveControlsLeft(document, parentGrid, deleteColumn, deleteColumnSpan, deleteContainedControls);
            }
            finally
            {
                CodeRush.UndoStack.EndUpdate();
            }
        }

        /// <summary>
        /// Row counterpart of DeleteColumnsFromCode: it removes RowDefinition elements and shifts
        /// controls up through MoveControlsUp, titling the undo step Delete Rows 0-1 or Delete Row
        /// 2 in the same way.
        /// </summary>
        private void DeleteRowsFromCode(XmlElement parentGrid, int deleteRow, int deleteRowSpan, bool deleteContainedControls)
        {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;

            XmlElement rowDefinitions = GetRowDefinitions(parentGrid);
            if (rowDefinitions == null)
                return;

            string undoTransactionTitle;
            if (deleteRowSpan > 1)
                undoTransactionTitle = string.Format("Delete Rows {0}-{1}", deleteRow, deleteRow + deleteRowSpan - 1);
            else
                undoTransactionTitle = string.Format("Delete Row {0}", deleteRow);

            if (deleteContainedControls)
                undoTransactionTitle += " (and contained controls)";

            CodeRush.UndoStack.BeginUpdate(undoTransactionTitle);
            try
            {
                int count = rowDefinitions.Nodes.Count;
                for (int i = 0; i < count; ++i)
                {
                    LanguageElement node = rowDefinitions.Nodes[i] as LanguageElement;
                    if (node == null)
                        continue;
                    if (node.ElementType != LanguageElementType.HtmlElement)
                        continue;
                    if (node.Name != TAG_RowDefinition)
                        continue;
                    if ((i >= deleteRow) && (i < deleteRow + deleteRowSpan))
                        document.QueueDelete(node.GetCutRange());
                }

                MoveControlsUp(document, parentGrid, deleteRow, deleteRowSpan, deleteContainedControls);
            }
            finally
            {
                CodeRush.UndoStack.EndUpdate();
            }
        }

        /// <summary>
        /// Cutting variant: deleteContainedControls is true, so controls lying entirely within the
        /// deleted rows are cut along with the definitions.
        /// </summary>
        private void cpDeleteRowsAndContainedControls_Apply(object sender, ApplyContentEventArgs ea)
        {
            XmlElement parentGrid;
            if (CaretIsInGrid(ea.Element, out parentGrid))
                DeleteRows(parentGrid, ea.Element, true);
        }

        /// <summary>
        /// Cutting variant for columns, removing controls that lie entirely within the deleted
        /// columns.
        /// </summary>
        private void cpDeleteColumnsAndContainedControls_Apply(object sender, ApplyContentEventArgs ea)
        {
            XmlElement parentGrid;
            if (CaretIsInGrid(ea.Element, out parentGrid))
                DeleteColumns(parentGrid, ea.Element, true);
        }
        #endregion
    }
}
