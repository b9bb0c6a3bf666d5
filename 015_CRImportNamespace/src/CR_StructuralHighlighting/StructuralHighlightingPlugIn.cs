/*
 * Draws structural highlighting lines in the code editor by adding connection adornments while the
 * editor decorates each language element. The lines link a block's start to its end, an if keyword
 * to its else, and the bounds of lambdas, anonymous delegates, initializers and unsafe blocks.
 * LoadSettings reads the options storage into a per-element setting collection and several static
 * flags; it runs at initialization, on theme change and when this plug-in's options page changes,
 * and dark themes then get raised contrast. A toolbar action flips the enabled flag and saves it.
 * Each decoration passes from ehDecorateLanguageElement through AddStructuralHighlight and
 * AddConnection to AddConnectionAdornment, which builds the adornment.
 */
namespace CR_StructuralHighlighting
{
	using System;
	using System.ComponentModel;
	using System.Drawing;

	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Platform;
    using DevExpress.ZenmeRix.Threading;

    public class StructuralHighlightingPlugIn : StandardPlugIn
    {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // LoadSettings must come before the toolbar line because it reads _Enabled from
            // storage; otherwise the button would show the field's default rather than the saved
            // state.
            LoadSettings();

            actToggleStructuralHighlighting.ToolbarItem.ButtonIsPressed = _Enabled;

            EventNexus.DecorateLanguageElement += ehDecorateLanguageElement;
            CodeRush.VSSettings.VSThemeChanged += VSSettings_VSThemeChanged;

            // The dark-theme check is queued onto the UI thread context instead of running inline,
            // so contrast is raised on the collection LoadSettings has just built.
            SynchronizationManager.UIThreadContext.Post(s =>
            {
                if (CodeRush.VSSettings.IsDarkThemeEnabled())
                {
                    _StructuralElementSettings.IncreaseContrast();
                }
            }, null);
        }

        void VSSettings_VSThemeChanged(object sender, EventArgs e)
        {
            // LoadSettings builds a new collection each time, so IncreaseContrast acts on freshly
            // loaded values instead of compounding on values that were already raised.
            LoadSettings();
            if (CodeRush.VSSettings.IsDarkThemeEnabled())
            {
                _StructuralElementSettings.IncreaseContrast();
            }
        }
        #endregion

        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            // Handlers are detached before the collection is nulled, because the decoration
            // handler dereferences _StructuralElementSettings.
            EventNexus.DecorateLanguageElement -= ehDecorateLanguageElement;
            CodeRush.VSSettings.VSThemeChanged -= VSSettings_VSThemeChanged;

            _StructuralElementSettings.Clear();
            _StructuralElementSettings = null;

            base.FinalizePlugIn();
        }
        #endregion

        #region StructuralHighlightingPlugIn_OptionsChanged
        private void StructuralHighlightingPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Only changes to this plug-in's own options page cause a reload; changes to other
            // pages are ignored.
            if (!ea.OptionsPages.Contains(typeof(OptStructuralHighlighting)))
                return;

            LoadSettings();
            if (CodeRush.VSSettings.IsDarkThemeEnabled())
            {
                _StructuralElementSettings.IncreaseContrast();
            }
            // Resyncs the toolbar button with the reloaded flag, then repaints the views so the
            // new settings take effect at once.
            actToggleStructuralHighlighting.ToolbarItem.ButtonIsPressed = _Enabled;
            CodeRush.TextViews.Refresh();
        }
        #endregion
        #region actToggleStructuralHighlighting_BeforeQueryStatus
        private void actToggleStructuralHighlighting_BeforeQueryStatus(QueryStatusEventArgs ea)
        {
            // Keeps the command's latched (pressed) state matched to _Enabled each time its status
            // is queried.
            ea.Action.Latched = _Enabled;
        }
        #endregion
        #region actToggleStructuralHighlighting_Execute
        private void actToggleStructuralHighlighting_Execute(ExecuteEventArgs ea)
        {
            // Flipping the flag is enough to hide or show the lines, because
            // ehDecorateLanguageElement returns early when it is false; the refreshes force a
            // redraw.
            _Enabled = !_Enabled;
            CodeRush.Adornments.RefreshAll();
            CodeRush.TextViews.Refresh();

            using (DecoupledStorage storage = OptStructuralHighlighting.Storage)
            {
                // Written to the same Globals/Enabled key that LoadSettings reads, so the toggle
                // survives later reloads.
                storage.WriteBoolean("Globals", "Enabled", _Enabled);
            }
            CodeRush.Options.Reload(typeof(OptStructuralHighlighting));
        }
        #endregion
        #region InitializeComponent
        /// <summary>
        /// Wires up the toggle action and the handlers for execute, status query and options
        /// changes.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            actToggleStructuralHighlighting = new DevExpress.CodeRush.Core.Action(components);
            ((ISupportInitialize)(actToggleStructuralHighlighting)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // actToggleStructuralHighlighting
            // 
            actToggleStructuralHighlighting.ActionName = "ToggleStructuralHighlighting";
            actToggleStructuralHighlighting.ButtonText = "Toggle Structural Highlighting";
            actToggleStructuralHighlighting.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.CRDefault;
            actToggleStructuralHighlighting.Description = "Toggles the Structural Highlighting on and off in the code.";
            actToggleStructuralHighlighting.ImageBackColor = System.Drawing.Color.Empty;
            actToggleStructuralHighlighting.RegisterInVS = true;
            actToggleStructuralHighlighting.ToolbarItem.BeginGroup = true;
            actToggleStructuralHighlighting.ToolbarItem.ButtonIsPressed = false;
            actToggleStructuralHighlighting.ToolbarItem.Caption = "Structural Highlighting";
            actToggleStructuralHighlighting.ToolbarItem.Image = null;
            actToggleStructuralHighlighting.ToolbarItem.ImageIndex = 177;
            actToggleStructuralHighlighting.ToolbarItem.Index = 5;
            actToggleStructuralHighlighting.ToolbarItem.PlaceIntoToolbar = true;
            actToggleStructuralHighlighting.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
            actToggleStructuralHighlighting.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(actToggleStructuralHighlighting_Execute);
            actToggleStructuralHighlighting.BeforeQueryStatus += actToggleStructuralHighlighting_BeforeQueryStatus;
            this.OptionsChanged += StructuralHighlightingPlugIn_OptionsChanged;
            ((ISupportInitialize)(actToggleStructuralHighlighting)).EndInit();
            ((ISupportInitialize)(this)).EndInit();

        }
        #endregion

        private IContainer components;
        private DevExpress.CodeRush.Core.Action actToggleStructuralHighlighting;
        private StructuralElementSettingCollection _StructuralElementSettings;
        /// <summary>
        /// Static flags are shared by all instances and overwritten on each LoadSettings; their
        /// initial values apply only until the first load.
        /// </summary>
        private static bool _AllowDiagonalLines;
        private static bool _UseSingleVerticalLine;
        private static bool _UseTagLines = true;
        private static bool _Enabled = true;

        public StructuralHighlightingPlugIn()
            : base()
        {
            // This call is required by the Component Designer.
            InitializeComponent();
        }

        private void LoadSettings()
        {
            // A fresh collection replaces the old one on every load, so no entries carry over
            // between loads.
            _StructuralElementSettings = new StructuralElementSettingCollection();

            using (DecoupledStorage storage = OptStructuralHighlighting.Storage)
            {
                _StructuralElementSettings.Load("StructuralHighlighting", storage);

                // If storage holds no element settings, the built-in defaults are used.
                if (_StructuralElementSettings.Count == 0)
                {
                    _StructuralElementSettings.InitializeWithDefaults();
                }

                // Storage defaults are: no diagonal lines, no single vertical line, tag lines on,
                // enabled. Default color, opacity and thickness go into static fields on
                // StructuralElementSetting and are used for XML elements that have no setting of
                // their own.
                _AllowDiagonalLines = storage.ReadBoolean("Globals", "AllowDiagonalLines", false);
                _UseSingleVerticalLine = storage.ReadBoolean("Globals", "UseSingleVerticalLine", false);
                _UseTagLines = storage.ReadBoolean("Globals", "UseTagLines", true);
                _Enabled = storage.ReadBoolean("Globals", "Enabled", true);
                StructuralElementSetting.DefaultColor = storage.ReadColor("Globals", "DefaultColor", Color.DarkBlue);
                StructuralElementSetting.DefaultOpacity = storage.ReadInt32("Globals", "DefaultOpacity", 75);
                StructuralElementSetting.DefaultThickness = storage.ReadInt32("Globals", "DefaultThickness", 1);
            }
        }

        private ConnectionStyle GetConnectionStyle(ICapableBlock block)
        {
            // Tag blocks get an elbow line when _UseTagLines is set, otherwise a simple line;
            // statement blocks always get a simple line; every other block type gets a rectangle.
            switch (block.BlockType)
            {
                case DelimiterBlockType.Tag:
                    return _UseTagLines ? ConnectionStyle.Elbow : ConnectionStyle.Simple;
                case DelimiterBlockType.Statement:
                    return ConnectionStyle.Simple;
                default:
                    return ConnectionStyle.Rectangle;
            }
        }

        private bool IsIf(LanguageElement element)
        {
            return element != null &&
                element.ElementType == LanguageElementType.IfStatement;
        }

        private bool IsElse(LanguageElement element)
        {
            return element != null &&
                element.ElementType == LanguageElementType.ElseStatement;
        }

        private LanguageElement GetElseBlock(LanguageElement ifBlock)
        {
            if (ifBlock == null)
                return null;

            // An else is paired only when it is the immediate next code sibling of the if.
            LanguageElement elseBlock = ifBlock.NextCodeSibling;
            if (!IsElse(elseBlock))
                return null;

            return elseBlock;
        }

        private LanguageElement GetIfBlock(LanguageElement elseBlock)
        {
            // The reverse lookup requires the else to complete the previous element and that
            // previous code sibling to be an if.
            if (elseBlock == null ||
                !elseBlock.CompletesPrevious)
                return null;

            LanguageElement ifBlock = elseBlock.PreviousCodeSibling;
            if (!IsIf(ifBlock))
                return null;

            return ifBlock;
        }

        /// <summary>
        /// Returns true only when both halves are found; when false, one out value may still hold
        /// the element that was passed in.
        /// </summary>
        private bool GetIfElseBlock(LanguageElement element, out LanguageElement ifBlock, out LanguageElement elseBlock)
        {
            ifBlock = null;
            elseBlock = null;

            if (element == null)
                return false;

            if (IsIf(element))
            {
                ifBlock = element;
                elseBlock = GetElseBlock(ifBlock);
                return elseBlock != null;
            }

            if (IsElse(element))
            {
                elseBlock = element;
                ifBlock = GetIfBlock(elseBlock);
                return ifBlock != null;
            }

            return false;
        }

        private void AddStructuralHighlight(DecorateLanguageElementEventArgs ea)
        {
            // All three checks run on every element and each exits early when it does not apply,
            // so a single element can receive more than one connection.
            AddDelimiterCapableBlockConnection(ea);
            AddIfElseConnection(ea);
            AddExpressionConnection(ea);
        }

        private void AddDelimiterCapableBlockConnection(DecorateLanguageElementEventArgs ea)
        {
            LanguageElement element = ea.LanguageElement;
            ICapableBlock block = element as ICapableBlock;
            if (block == null || !block.HasDelimitedBlock)
                return;

            bool isXml = element is XmlElement;
            // A block counts as collapsed when its start and end delimiters begin on the same
            // line, or when it is folded in the active view.
            bool isCollBlock = block.BlockStart.Start.Line == block.BlockEnd.Start.Line || element.IsCollapsedInView(ea.TextDocument.ActiveView);
            if (isXml && isCollBlock)
            {
                // Collapsed XML elements are skipped entirely in single-vertical-line or diagonal
                // mode.
                if (_UseSingleVerticalLine || _AllowDiagonalLines) 
                {
                    return;
                }
            }

            StructuralElementSetting setting = _StructuralElementSettings.Find(element);
            // XML elements with no configured setting get a setting built on the spot from the
            // global defaults, with an empty name and the Html element type.
            if(setting == null && element is XmlElement)
            {
                setting = new StructuralElementSetting("", LanguageElementType.Html, LanguageElementType.Html, StructuralElementSetting.DefaultColor, StructuralElementSetting.DefaultOpacity);
                setting.Thickness = StructuralElementSetting.DefaultThickness;
            }
            if (setting == null || !setting.ShouldPaint)
                return;

            ConnectionStyle connectionStyle = GetConnectionStyle(block);
            SourcePoint startPoint = block.BlockStart.Start;

            // For a collapsed XML element drawn as an elbow, the line starts at the end of the
            // opening delimiter instead of its start.
            if (element is XmlElement && connectionStyle == ConnectionStyle.Elbow && isCollBlock)
            {
                startPoint = block.BlockStart.End;
            }

            AddConnection(ea, setting, connectionStyle, startPoint, block.BlockEnd.Start, 0);
        }

        private void AddIfElseConnection(DecorateLanguageElementEventArgs ea)
        {
            LanguageElement element = ea.LanguageElement;
            LanguageElement ifBlock;
            LanguageElement elseBlock;

            if (!GetIfElseBlock(element, out ifBlock, out elseBlock))
                return;

            // The if/else setting is found by the type pair and may be null; AddKeywordConnection
            // checks for that.
            StructuralElementSetting setting = _StructuralElementSettings.Find(LanguageElementType.IfStatement, LanguageElementType.ElseStatement);

            // The line runs from the start of the if to the start of the else, joining the two
            // keywords.
            AddKeywordConnection(ea, setting, ifBlock.Range.Start, elseBlock.Range.Start);
        }

        private void AddExpressionConnection(DecorateLanguageElementEventArgs ea)
        {
            LanguageElement element = ea.LanguageElement;
            // The setting is looked up by element type alone; types other than the four handled
            // below leave both points empty, so nothing is drawn.
            StructuralElementSetting setting = _StructuralElementSettings.Find(element.ElementType);

            if (setting == null || !setting.ShouldPaint)
                return;

            SourcePoint startPoint = SourcePoint.Empty;
            SourcePoint stopPoint = SourcePoint.Empty;

            switch (element.ElementType)
            {
                case LanguageElementType.LambdaExpression:
                case LanguageElementType.AnonymousDelegateExpression:
                    AnonymousMethodExpression anon = element as AnonymousMethodExpression;
                    startPoint = anon.BlockStart.Start;
                    stopPoint = anon.BlockEnd.Start;
                    break;
                case LanguageElementType.InitializerExpression:
                case LanguageElementType.UnsafeStatement:
                    startPoint = element.InternalRange.Start;
                    // The stop point is one column left of the internal range end; if that range
                    // ends at column 20, the line stops at column 19.
                    stopPoint = element.InternalRange.End.OffsetPoint(0, -1);
                    break;
            }

            // Both points must be set before a connection is added.
            if (!(startPoint.IsEmpty || stopPoint.IsEmpty))
            {
                AddConnection(ea, setting, ConnectionStyle.Rectangle, startPoint, stopPoint, 0);
            }
        }

        private void AddConnection(DecorateLanguageElementEventArgs ea, StructuralElementSetting setting, ConnectionStyle connectionStyle, SourcePoint startPoint, SourcePoint stopPoint, int linePositionOffset)
        {
            TextDocument document = ea.TextDocument;

            // In single-vertical-line mode, a connection spanning lines has the point with the
            // larger tab column moved back to the smaller one. For example, with start at column 8
            // and stop at column 4, the start is moved to column 4 on its own line. Tab columns
            // are used so the two ends line up visually when tabs are present.
            if(_UseSingleVerticalLine && startPoint.Line != stopPoint.Line)
            {
                int start = document.OffsetToTabColumn(startPoint.Line, startPoint.Offset);
                int stop = document.OffsetToTabColumn(stopPoint.Line, stopPoint.Offset);

                if(start > stop)
                {
                    startPoint.Offset = document.TabColumnToOffset(startPoint.Line, stop);
                }
                else if(stop > start)
                {
                    stopPoint.Offset = document.TabColumnToOffset(stopPoint.Line, start);
                }
                
            }

            // Line height stays 0 when the document has no active view.
            int lineHeight = 0;
            if (document.ActiveView != null)
                lineHeight = document.ActiveView.LineHeight;

            AddConnectionAdornment(ea, setting, startPoint, stopPoint, connectionStyle, _AllowDiagonalLines, linePositionOffset, lineHeight);
        }

        private void AddKeywordConnection(DecorateLanguageElementEventArgs ea, StructuralElementSetting setting, SourcePoint start, SourcePoint stop)
        {
            if (setting == null || !setting.ShouldPaint)
                return;

            // Keyword connections use a line position offset of -2, while block and expression
            // connections pass 0.
            AddConnection(ea, setting, ConnectionStyle.Simple, start, stop, -2);
        }

        private void AddConnectionAdornment(DecorateLanguageElementEventArgs ea, StructuralElementSetting setting, SourcePoint startPoint, SourcePoint stopPoint, ConnectionStyle connectionStyle, bool allowDiagonalLines, int linePositionOffset, int lineHeight)
        {
            // Identical start and stop points would give a zero-length line, so no adornment is
            // added.
            if (startPoint == stopPoint)
                return;

            DocPoint ptStart = new DocPoint(startPoint.Line, 0f, startPoint.Offset, 0f);
            DocPoint ptStop = new DocPoint(stopPoint.Line, 0f, stopPoint.Offset, 0f);
            ConnectionStyleInfo connectionInfo = new ConnectionStyleInfo();
            Color color = setting.GetLineColor();
            // Copies the setting's System.Drawing color channel by channel into the platform's
            // color type.
            connectionInfo.Color = DevExpress.ZenmeRix.Platform.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            connectionInfo.AllowDiagonalLines = allowDiagonalLines;
            connectionInfo.ConnectionStyle = connectionStyle;
            connectionInfo.LinePositionOffset = linePositionOffset;
            connectionInfo.LineHeight = lineHeight;
            connectionInfo.Thickness = setting.Thickness;
            connectionInfo.UseSingleVerticalLine = _UseSingleVerticalLine;

            if (!_UseSingleVerticalLine)
            {
                // check if text is pressent on the curve point
                int startCol = startPoint.Offset;
                int stopCol = stopPoint.Offset;
                if (stopCol < startCol)
                {
                    // When the stop column is left of the start column, the text on the start line
                    // between those columns is checked. For example, with start offset 12 and stop
                    // offset 4, columns 4 to 12 are read, and any non-whitespace sets
                    // HasStartPrevText.
                    string interval = ea.TextDocument.GetText(startPoint.Line, stopPoint.Offset, startPoint.Line, startPoint.Offset);
                    if (!string.IsNullOrEmpty(interval))
                        connectionInfo.HasStartPrevText = interval.Trim() != string.Empty;
                }
                else if(stopCol > startCol)
                {
                    // When the stop column is right of the start column, the matching span on the
                    // stop line is checked and sets HasEndPrevText instead. Equal columns set
                    // neither flag. Raw offsets are used here, not tab columns.
                    string interval = ea.TextDocument.GetText(stopPoint.Line, startPoint.Offset, stopPoint.Line, stopPoint.Offset);
                    if (!string.IsNullOrEmpty(interval))
                        connectionInfo.HasEndPrevText = interval.Trim() != string.Empty;
                }
            }

            // The adornment is tagged with the plug-in's name and added to the editor background
            // layer, so the lines are drawn behind the text.
            DocumentConnectionAdornment connectionAdornment = new DocumentConnectionAdornment("StructuralHighlighting", ptStart, ptStop, connectionInfo);
            ea.AddAdornment("CR_EditorBackground", connectionAdornment);
        }
        #region ehDecorateLanguageElement
        private void ehDecorateLanguageElement(object sender, DevExpress.CodeRush.Core.DecorateLanguageElementEventArgs ea)
        {
            // The handler stays subscribed while disabled and just skips decoration, which is why
            // toggling only needs a refresh.
            if (!_Enabled)
                return;

            AddStructuralHighlight(ea);
        }
        #endregion
    }
}
