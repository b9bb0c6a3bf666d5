/*
 * Exposes the shared XAML language services through MEF as both the language-services contract and
 * a startable component. It hands the base class the imported project-files helper, and it ties
 * the base class's event hooking to Start and unhooking to Stop.
 */
using DevExpress.CodeAnalysis.Xaml;
using DevExpress.CodeRush.Platform;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.XamlLanguage
{
    [Export(typeof(IXamlLanguageServices))]
    [Export(typeof(IStartable))]
    sealed class VSXamlServices : XamlLanguageServices, IStartable
    {
        [Import]
        IXamlProjectFilesHelper projectFilesHelper { get; set; }

        public void Start()
        {
            HookEvents();
        }

        public void Stop()
        {
            UnhookEvents();
        }
        /// <summary>
        /// Set one above the files helper's Order of 152.
        /// </summary>
        public int Order { get { return 153; } }
        protected override IXamlProjectFilesHelper ProjectFilesHelper
        {
            get
            {
                return projectFilesHelper;
            }
        }
    }
}
