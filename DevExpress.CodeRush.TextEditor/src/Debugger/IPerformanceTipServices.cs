using System;

namespace DevExpress.CodeRush.Foundation.Debugger {
	/// <summary>Tells when the debugger's performance tip appears, changes or goes, so values can stay clear of it.</summary>
	public interface IPerformanceTipServices {
		event EventHandler<PerformanceTipChangedEventArgs> PerformanceTipChanged;
	}
}
