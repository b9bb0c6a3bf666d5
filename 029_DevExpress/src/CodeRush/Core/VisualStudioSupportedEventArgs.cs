/*
 * Carries a VisualStudioVersion and a writable Handled flag that starts false; it does not derive
 * from EventArgs, and the parameterless constructor sets Version to Unknown.
 */
namespace DevExpress.CodeRush.Core
{
    public class VisualStudioSupportedEventArgs
    {
        private VisualStudioVersion _Version;
        private bool _Handled = false;

        public VisualStudioSupportedEventArgs()
        {
            this._Version = VisualStudioVersion.Unknown;
        }
        public VisualStudioSupportedEventArgs(VisualStudioVersion version)
        {
            this._Version = version;
        }
        public VisualStudioVersion Version
        {
            get { return _Version; }
        }

        public bool Handled
        {
            get { return _Handled; }
            set { _Handled = value; }
        }
    }
}
