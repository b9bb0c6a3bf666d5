/*
 * Base class for expression-preview providers that adjust how a display value is formatted.
 * Subclasses decide from the context and display text whether they apply, then change the
 * formatting of a FormattableString. GetExpressionFormatEventArgs supplies the event data for that
 * work, refilled with the current context and value on every call.
 */
using DevExpress.CodeRush.PlugInCore;
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	public abstract class ExpressionPreviewDisplayFormatProviderBase : ExpressionPreviewProviderBase {
		/// <summary>
		/// Static, so one instance is shared by every provider of every subclass; each call to
		/// GetExpressionFormatEventArgs overwrites its values, so a returned object must not be
		/// kept across calls.
		/// </summary>
		private static GetExpressionDisplayFormatEventArgs _GetExpressionFormatArgs;

		protected ExpressionPreviewDisplayFormatProviderBase(IContainer container) : base(container) {
		}
		protected ExpressionPreviewDisplayFormatProviderBase() : base() {
		}
		protected GetExpressionDisplayFormatEventArgs GetExpressionFormatEventArgs(RuntimeContext context, FormattableString formattedValue) {
			if (_GetExpressionFormatArgs == null)
				_GetExpressionFormatArgs = new GetExpressionDisplayFormatEventArgs();
			_GetExpressionFormatArgs.SetValues(context, formattedValue);
			return _GetExpressionFormatArgs;
		}
		public abstract bool IsAvailable(RuntimeContext context, string displayText);
		public abstract void FormatDisplayValue(RuntimeContext context, FormattableString formattedValue);
	}
}
