/*
 * Exports an IApplicationObjectProvider through MEF whose ApplicationObject forwards each read to
 * EnvDTEUtils.ApplicationObject without caching.
 */
using System.ComponentModel.Composition;
using EnvDTE;
using EnvDTE80;
using DevExpress.CodeRush.VisualStudio.Utils;

namespace DevExpress.CodeRush.VisualStudio
{
    [Export(typeof(IApplicationObjectProvider))]
    public class DefaultApplicationObjectProvider : IApplicationObjectProvider
    {
        public DTE ApplicationObject
        {
            get { return EnvDTEUtils.ApplicationObject; }
        }
    }
}
