/*
 * Exposes Register and a GetQuickFixes event carrying GetQuickFixesEventArgs, and is released
 * through IDisposable.
 */
using System;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.SmartTags {
	public interface IVBQuickFixAggregator : IDisposable {
		void Register();
		event EventHandler<GetQuickFixesEventArgs> GetQuickFixes;
	}
}
