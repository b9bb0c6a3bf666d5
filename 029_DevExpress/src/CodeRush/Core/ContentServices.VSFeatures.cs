using DevExpress.CodeRush.Core.VSFeatures;

namespace DevExpress.CodeRush.Core
{
    public partial class ContentServices
    {
        VisualStudioFeatures _VSFeatures;

        /// <summary>The IDE's own code generation features (generate class, field, method, ...), which the declare providers offer beside theirs.</summary>
        public VisualStudioFeatures VSFeatures
        {
            get
            {
                if (_VSFeatures == null)
                    _VSFeatures = new VisualStudioFeatures();
                return _VSFeatures;
            }
        }
    }
}
