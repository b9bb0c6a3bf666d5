/*
 * Contract that lays out an array of tab headers according to the given options and returns the
 * result.
 */
using System.Windows;

namespace DevExpress.Xpf.Layout.Core {
	public interface ITabHeaderLayoutCalculator {
		ITabHeaderLayoutResult Calc(ITabHeaderInfo[] headers, ITabHeaderLayoutOptions options);
	}
}
