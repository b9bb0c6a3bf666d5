using DevExpress.CodeRush.Foundation.Options;
using System;
using System.ComponentModel.Composition;

namespace DevExpress.IntelliRush.Options
{
    /// <summary>
    /// Defines an Options Page the CodeRush for Roslyn xTension adds to Tools>Options window.
    /// This page contains the settings of the embedded IntelliRush add-on.
    /// </summary>
    [Export(typeof(IOptionsPageTypeProvider))]
    public class IntelliRushOptionsPageProvider : IOptionsPageTypeProvider
    {
        /// <summary>
        /// Adds the IntelliRush page to the options dialog.
        /// </summary>
        public OptionsPageType[] GetOptionPageTypes()
        {
            return OptionsPageType.FromTypes(new Type[] { typeof(IntelliRushOptionsPage) });
        }
    }
}
