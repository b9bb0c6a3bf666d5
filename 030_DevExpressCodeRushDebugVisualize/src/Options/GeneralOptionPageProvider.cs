/*
 * Exported so the options system can find page types; it returns a one-element list holding
 * GeneralOptionPage.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Options;

namespace DevExpress.CodeRush.DebugVisualizer.Options {
	[Export(typeof(IOptionsPageTypeProvider))]
	public class GeneralOptionPageProvider : IOptionsPageTypeProvider {
		public OptionsPageType[] GetOptionPageTypes() {
			return OptionsPageType.FromTypes(new Type[] { typeof(GeneralOptionPage) });
		}
	}
}
