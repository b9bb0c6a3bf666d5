using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_StructuralHighlighting
{
    /// <summary>
    /// A connection line in one view: painted by a ConnectionPainer over the geometry of the
    /// document adornment's start and end points.
    /// </summary>
    class ViewConnectionAdornment : VisualObjectAdornment
    {
        private ConnectionStyleInfo _Info;

        public ViewConnectionAdornment(string feature, IElementFrame binding, ConnectionStyleInfo info)
            : base(feature, binding)
        {
            _Info = info;
        }

        public override void Render(IDrawingSurface context)
        {
            new ConnectionPainer(CalculateGeometry().ToLocation(), _Info).Render(context);
        }
    }
}
