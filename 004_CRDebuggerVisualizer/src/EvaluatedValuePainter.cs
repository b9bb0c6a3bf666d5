/*
 * Measures and draws an evaluated value, made of formatted text runs, inside a border whose color
 * depends on focus. DrawEvaluatedValue copies the runs into an array. The core method then
 * measures every run, draws the border through the base class with the chosen rounded corners,
 * computes the per-run character counts and draws the text. The overrides supply the border and
 * background colors, border opacity and thickness: active colors when the node is focused, parent
 * colors when a child is focused, and plain colors otherwise.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using DevExpress.CodeRush.Common;

namespace CR_DebuggerVisualizer
	{
	class EvaluatedValuePainter : BaseValuePainter
		{
		/// <summary>
		/// Returns one size per run, in run order, each measured with that run's own font name,
		/// size and style.
		/// </summary>
		public IEnumerable<Size> MeasureDisplayValue(IDrawingSurface context, IEnumerable<FormattedString> displayValue)
			{
			List<Size> result = new List<Size>();
			foreach (FormattedString formattedString in displayValue)
				{
				result.Add(context.MeasureString(formattedString.Value, formattedString.Font.Name, formattedString.Font.Size, formattedString.Font.Style, true));
				}
			return result;
			}
		public void DrawEvaluatedValue(IDrawingSurface context, Rect borderRectangle, Rect textRectangle, IEnumerable<FormattedString> displayValue, bool roundTopLeftCorner, bool roundBottomLeftCorner, bool roundTopRightCorner, bool roundBottomRightCorner)
			{
			DrawEvaluatedValueCore(context, borderRectangle, textRectangle, displayValue.ToArray(), roundTopLeftCorner, roundBottomLeftCorner, roundTopRightCorner, roundBottomRightCorner);
			}
		void DrawEvaluatedValueCore(IDrawingSurface context, Rect borderRectangle, Rect textRectangle, FormattedString[] displayValue, bool roundTopLeft, bool roundBottomLeft, bool roundTopRight, bool roundBottomRight)
			{
			Size[] realDisplaySize = MeasureDisplayValue(context, displayValue).ToArray();
			// The corner flags are passed in top-left, top-right, bottom-left, bottom-right order,
			// which differs from this method's parameter order.
			RenderValueBorder(context, borderRectangle, roundTopLeft, roundTopRight, roundBottomLeft, roundBottomRight);
			int[] padSize = CalculatePadSize(displayValue);
			RenderValueText(context, textRectangle, realDisplaySize, padSize, displayValue);
			}
		/// <summary>
		/// Every non-empty run is appended to one composite string with its own font and color, and
		/// the whole string is drawn with a single call into the text rectangle. A null or empty
		/// run adds nothing, and a value whose runs are all empty draws an empty composite.
		/// </summary>
		void RenderValueText(IDrawingSurface context, Rect rectangle, Size[] realDisplaySize, int[] padSize, FormattedString[] displayValue)
			{
			IMultiFormattedString composite = context.CreateMultiFormattedString();
			for (int i = 0; i < displayValue.Length; i++)
				{
				FormattedString displayPart = displayValue[i];
				if (string.IsNullOrEmpty(displayPart.Value))
					continue;
				composite.Append(displayPart.Value, displayPart.Font.Name, displayPart.Font.Size, displayPart.Font.Style, displayPart.Color);
				}
			context.DrawString(composite, rectangle);
			}
		/// <summary>
		/// Each entry is the total character count from that run to the end. For runs "ab", "c",
		/// "def" the result is 6, 4, 3. A null Value counts as zero characters, as RenderValueText
		/// skips nulls.
		/// </summary>
		int[] CalculatePadSize(FormattedString[] displayValue)
			{
			int[] result = new int[displayValue.Length];
			int length = 0;
			for (int i = displayValue.Length - 1; i >= 0; i--)
				{
				length += displayValue[i].Value == null ? 0 : displayValue[i].Value.Length;
				result[i] = length;
				}
			return result;
			}
		protected override Color GetValueBorderColor(IColorOptions options, ExpressionTreeNodeState state)
			{
			if (state.Focus == ExpressionTreeNodeFocus.Focused)
				return options.ExpressionValueActiveBorderColor;
			else if (state.Focus == ExpressionTreeNodeFocus.ChildFocused)
				return options.ExpressionValueParentBorderColor;
			return options.ExpressionValueBorderColor;
			}
		/// <summary>
		/// The border is fully opaque under the mouse and drawn at 0.7 otherwise.
		/// </summary>
		protected override double GetValueBorderOpacity(IColorOptions options, ExpressionTreeNodeState state)
			{
			if (state.MouseOver)
				return 1.0;
			else
				return 0.7;
			}
		protected override Color GetValueBackgroundColor(IColorOptions options, ExpressionTreeNodeState state)
			{
			if (state.Focus == ExpressionTreeNodeFocus.Focused)
				return options.ExpressionValueActiveBackgroundColor;
			else if (state.Focus == ExpressionTreeNodeFocus.ChildFocused)
				return options.ExpressionValueParentBackgroundColor;
			return options.ExpressionValueBackgroundColor;
			}
		protected override double GetValueBorderThickness(ExpressionTreeNodeState state)
			{
			return 1;
			}
		}
	}
