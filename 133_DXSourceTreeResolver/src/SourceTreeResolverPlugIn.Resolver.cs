using DevExpress.CodeRush.StructuralParser;

namespace DX_SourceTreeResolver
{
    /// <summary>
    /// The rest of the plug-in: where its options are stored and the resolver it registers with the parser.
    /// </summary>
    public partial class SourceTreeResolverPlugIn
    {
        private const string STR_Category = "Core";
        private const string STR_PageName = "Source Tree Resolver";

        private System.ComponentModel.IContainer components;
        private ISourceTreeResolver _SourceTreeResolver;
        private SourceTreeResolverOptions _Options;

        /// <summary>
        /// The resolver of the parser's source model and language services, with the stored options.
        /// </summary>
        private ISourceTreeResolver CreateSourceTreeResolver()
        {
            return new SourceTreeResolver(Options);
        }
    }
}
