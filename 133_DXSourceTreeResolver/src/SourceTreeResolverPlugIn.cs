/*
 * Registers a source tree resolver with CodeRush parser services when the plug-in initializes and
 * unregisters it when it finalizes. The resolver and the options are each built on first access
 * and cached in a field, the options being read from storage selected by category and page name.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;

namespace DX_SourceTreeResolver
{
    public partial class SourceTreeResolverPlugIn : StandardPlugIn
    {
        public SourceTreeResolverPlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Reading SourceTreeResolver here creates the resolver on first access, after base
            // initialization has run.
            ParserServices.RegisterSourceTreeResolver(SourceTreeResolver);
        }

        public override void FinalizePlugIn()
        {
            // Unregistration comes before base finalization, the reverse of the order used in
            // InitializePlugIn.
            ParserServices.UnregisterSourceTreeResolver();
            base.FinalizePlugIn();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        private SourceTreeResolverOptions LoadOptions()
        {
            SourceTreeResolverOptions options = new SourceTreeResolverOptions();
            // The using block disposes the storage once Load returns; each read of Storage calls
            // GetStorage again.
            using (DecoupledStorage storage = Storage)
            {
                options.Load(storage);
            }
            return options;
        }

        #region Properties

        private ISourceTreeResolver SourceTreeResolver
        {
            get
            {
                if (_SourceTreeResolver == null)
                {
                    _SourceTreeResolver = CreateSourceTreeResolver();
                }
                return _SourceTreeResolver;
            }
        }

        private SourceTreeResolverOptions Options
        {
            get
            {
                if (_Options == null)
                {
                    _Options = LoadOptions();
                }
                return _Options;
            }
        }

        private DecoupledStorage Storage
        {
            get
            {
                return CodeRush.Options.GetStorage(STR_Category, STR_PageName);
            }
        }
        #endregion Properties
    }
}
