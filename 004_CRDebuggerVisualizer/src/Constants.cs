/*
 * Gathers the fixed identifiers and values the visualizer shares: classification ids, action names
 * and captions as strings, then layout sizes, font size, line thicknesses, opacities and colors as
 * numbers. Every member is const except the two colors, which are static readonly because struct
 * values such as Color cannot be compile-time constants.
 */
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer
{
	internal sealed class Constants
	{
        /// <summary>
        /// Classification ids; any code matching on these must use the same text as the value here.
        /// </summary>
        public const string ClassificationIdDeadCode = "DebugVisualizer.DeadCode";
        public const string ClassificationIdExpressionCode = "DebugVisualizer.ExpressionCode";

        /// <summary>
        /// Action names grouped by feature: test generation, expression visualizer navigation,
        /// value visibility toggles, breakpoint toggles and stepping without breakpoints.
        /// </summary>
        public const string GenerateTestActionName = "GenerateTestFromRuntime";
        public const string ClearTests = "UnitTestBuilderClearTests";

        public const string OpenActionName = "ExpressionVisualizerOpen";
        public const string CloseActionName = "ExpressionVisualizerClose";
        public const string ToggleCurrentValueActionName = "ExpressionVisualizerToggleCurrentValue";
        public const string EvaluateCurrentValueActionName = "ExpressionVisualizerEvaluateCurrentValue";
        public const string MoveTopActionName = "ExpressionVisualizerMoveTop";
        public const string MoveLeftActionName = "ExpressionVisualizerMoveLeft";
        public const string MoveRightActionName = "ExpressionVisualizerMoveRight";
        public const string MoveDownActionName = "ExpressionVisualizerMoveDown";
        public const string MoveUpActionName = "ExpressionVisualizerMoveUp";
        public const string FocusNextExpresionActionName = "ExpressionVisualizerFocusNextExpresion";
        public const string FocusPreviousExpresionActionName = "ExpressionVisualizerFocusPreviousExpresion";

        public const string ToggleHiddenExpressionValuesActionName = "ToggleHiddenExpressionValues";
        public const string ToggleExpressionValuesVisibilityActionName = "ToggleExpressionValuesVisibility";
        public const string ToggleDebugVisualizerActionName = "ToggleDebugVisualizer";

        public const string ToggleBreakOnExceptionActionName = "ToggleBreakOnExceptions";
        public const string ToggleTempBreakpointActionName = "ToggleTempBreakpoint";

        public const string StepOverNoBreakpointsActionName = "StepOverNoBreakpoints";
        public const string StepOutNoBreakpointsActionName = "StepOutNoBreakpoints";
        public const string RunToCursorNoBreakpointsActionName = "RunToCursorNoBreakpoints";

        public const string UseCustomExpressionActionName = "UseCustomExpression";
        public const string StepIntoMemberActionName = "StepIntoMember";

        /// <summary>
        /// Captions are display text, kept apart from the action name strings above.
        /// </summary>
        public const string CaptionToggleBreakpointScopedToCurrentThread = "Toggle Breakpoint Scoped To Current Thread";
        public const string CaptionToggleTempBreakpoint = "Toggle Temp Breakpoint";

		/// <summary>
		/// Limits for an expansion offset, the inclusive range 1 to 500.
		/// </summary>
		public const int MinExpansionOffset = 1;
		public const int MaxExpansionOffset = 500;
		public const int MinLineTransformationHeight = 13;
		public const int LineTransformationFooterHeight = 3;
		public const int ExpressionLineHeight = 3;
		public const float TextFontSize = 8.0f;
		public const float TileOpacity = 1.0f;
		public const int TileWidth = 16;
		public const int TileHeight = 16;
		public const int CursorHintVerticalSpacing = 3;
		public const int CursorHeightAdjust = 11;
		/// <summary>
		/// Focused thickness is twice the initial thickness, 2 against 1.
		/// </summary>
		public const double FocusedTopLineThickness = 2;
		public const double InitialTopLineThickness = 1;
		/// <summary>
		/// Opacities run from 0.0, the TransparentOpacity value, to 1.0; a value border is 0.7
		/// normally and fully opaque at 1.0 on hover.
		/// </summary>
		public const double ValueBorderOpacity = 0.7;
		public const double HoverValueBorderOpacity = 1.0;
        public const double TransparentOpacity = 0.0;
        /// <summary>
        /// Uses the ZenmeRix Drawing Color type, unlike the System.Drawing.Color field at the end
        /// of the class, so the two are not interchangeable.
        /// </summary>
        public static readonly Color TransparentColor = Color.Zero;
		public const string TempBreakpoint = "$CodeRushTempBreakpoint$";
		/// <summary>
		/// Alpha 127 out of 255 makes this gray about 50 percent opaque.
		/// </summary>
		public static readonly System.Drawing.Color ExpressionVisualizerHorizontalLineColor = System.Drawing.Color.FromArgb(127, System.Drawing.Color.Gray);
	}
}
