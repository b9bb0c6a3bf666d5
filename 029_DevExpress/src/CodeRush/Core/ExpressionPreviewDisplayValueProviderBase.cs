/*
 * Base class for expression-preview providers that produce a display string from a runtime
 * context, with a per-instance event args object reused on every request.
 */
using DevExpress.CodeRush.PlugInCore;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	public abstract class ExpressionPreviewDisplayValueProviderBase : ExpressionPreviewProviderBase {

		GetExpressionDisplayValueEventArgs _GetExpressionValueArgs;
		protected ExpressionPreviewDisplayValueProviderBase(IContainer container) : base(container) {
		}
		protected ExpressionPreviewDisplayValueProviderBase() : base() {
		}
		/// <summary>
		/// The args object is created once per provider and refilled with the given context on each
		/// call, so an earlier returned reference sees the newer values.
		/// </summary>
		protected GetExpressionDisplayValueEventArgs GetExpressionPreviewEventArgs(RuntimeContext context) {
			if (_GetExpressionValueArgs == null)
				_GetExpressionValueArgs = new GetExpressionDisplayValueEventArgs();
			_GetExpressionValueArgs.SetValues(context);
			return _GetExpressionValueArgs;
		}
		public abstract bool IsAvailable(RuntimeContext context);
		public abstract string GetDisplayValue(RuntimeContext context);
	}
}
