using System.ComponentModel.Composition;
using DevExpress.ZenmeRix.Adornments;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{
  /// <summary>
  /// Adornments shown inside the text, between characters: the view's IntraTextTagger holds them,
  /// and the editor lays them out as intra-text adornment tags.
  /// </summary>
  public class IntraTextLayer : WPFLayerBase
  {
    public const string LayerName = "CR_IntraText";
    public IntraTextLayer(WpfTextViewExtensionManager manager) : base(manager)
    {
    }
    protected override IAdornmentVisualizer GetVisualizer()
    {
      if (View == null)
        return null;
      return GetTagger(View);
    }
    /// <summary>
    /// One tagger per view, kept in the view's properties, so the layer and the editor's tagger
    /// provider share it.
    /// </summary>
    internal static IntraTextTagger GetTagger(ITextView view)
    {
      IWpfTextView wpfView = view as IWpfTextView;
      if (wpfView == null)
        return null;
      return wpfView.Properties.GetOrCreateSingletonProperty(IntraTextTagger.STR_DXIntraTextTagger, () => new IntraTextTagger(wpfView));
    }
    public override string Name
    {
      get { return LayerName; }
    }
  }

  /// <summary>
  /// Hands the editor the view's IntraTextTagger, so the intra-text adornments it holds are shown.
  /// </summary>
  [Export(typeof(IViewTaggerProvider))]
  [ContentType("code")]
  [TextViewRole(PredefinedTextViewRoles.Interactive)]
  [TagType(typeof(IntraTextAdornmentTag))]
  internal class IntraTextTaggerProvider : IViewTaggerProvider
  {
    public ITagger<T> CreateTagger<T>(ITextView textView, ITextBuffer buffer) where T : ITag
    {
      if (textView == null || buffer != textView.TextBuffer)
        return null;
      return IntraTextLayer.GetTagger(textView) as ITagger<T>;
    }
  }
}
