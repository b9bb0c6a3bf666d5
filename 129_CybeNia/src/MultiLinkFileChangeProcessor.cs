/*
 * Turns multi-link tags embedded in replacement text into LinkInfo records and keeps their
 * positions in step with the document. ProcessChangeTags strips the tags from the change text,
 * returns the cleaned text and hands back the LinkInfo array through data. Once the text is in the
 * buffer, AfterTextBufferChanged moves each link range from text-relative to document coordinates,
 * using the start of the inserted range. LinkInfo itself is a plain property bag that is enabled
 * and of navigation type by default.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using System.Collections;
using Diag = DevExpress.CodeRush.Diagnostics;

namespace CybeNia {
  class LinkInfo {
    SourceRange _Range;
    string _PropagationGroup;
    DevExpress.CodeRush.Core.Propagation _Propagation;
    bool _IsNavField;
    bool _Enabled = true;
    DevExpress.CodeRush.Core.LinkType _LinkType = DevExpress.CodeRush.Core.LinkType.Navigation;
    DevExpress.CodeRush.Core.LinkedIdentifierAffix _Affix;

    public SourceRange Range {
      get { return _Range; }
      set { _Range = value; }
    }
    public string PropagationGroup {
      get { return _PropagationGroup; }
      set { _PropagationGroup = value; }
    }
    public DevExpress.CodeRush.Core.Propagation Propagation {
      get { return _Propagation; }
      set { _Propagation = value; }
    }
    public bool Enabled {
      get { return _Enabled; }
      set { _Enabled = value; }
    }
    public bool IsNavField {
      get { return _IsNavField; }
      set { _IsNavField = value; }
    }
    public DevExpress.CodeRush.Core.LinkType LinkType {
      get { return _LinkType; }
      set { _LinkType = value; }
    }
    public DevExpress.CodeRush.Core.LinkedIdentifierAffix Affix {
      get { return _Affix; }
      set { _Affix = value; }
    }
  }

  class MultiLinkFileChangeProcessor : DevExpress.CodeRush.Core.Replacement.FileChangeProcessor {
    /// <summary>
    /// Returns null when either input is null; otherwise it returns one LinkInfo per tag, in tag
    /// order, with ranges computed from the tag's start and end indexes within the stripped text.
    /// </summary>
    protected static LinkInfo[] TagsToLinkRanges(string text, DevExpress.CodeRush.Text.TagText[] tags) {
      if (text == null || tags == null)
        return null;

      int count = tags.Length;
      LinkInfo[] ranges = new LinkInfo[count];

      for (int tagIndex = 0; tagIndex < count; tagIndex++) {
        DevExpress.CodeRush.Text.TagText tag = tags[tagIndex];
        SourceRange range = DevExpress.CodeRush.Core.CodeRush.StrUtil.ToSourceRange(text, tag.StartIndex, tag.EndIndex);
        LinkInfo lnkInfo = new LinkInfo();
        lnkInfo.Range = range;
        if (tag.Parameters != null) {
          // The first tag parameter names a Propagation value; if Enum.Parse rejects it, for
          // example a misspelled or wrongly cased name, the link keeps Simple. Without parameters,
          // Propagation stays at its default.
          if (tag.Parameters.Length > 0) {
            lnkInfo.Propagation = DevExpress.CodeRush.Core.Propagation.Simple;
            try {
              lnkInfo.Propagation = (DevExpress.CodeRush.Core.Propagation)Enum.Parse(typeof(DevExpress.CodeRush.Core.Propagation), tag.Parameters[0]);
            } catch {}
          }
          if (tag.Parameters.Length > 1)
            lnkInfo.PropagationGroup = tag.Parameters[1]; 
        }
        ranges[tagIndex] = lnkInfo;
      }
      return ranges;
    }
    protected override string ProcessChangeTags(DevExpress.CodeRush.Core.Replacement.FileChange change, out object data) {
      data = null;
      string text = change.Text;
      // A null change text is treated as empty so that tag removal always receives a string.
      if (text == null)
        text = string.Empty;

      ArrayList tags = DevExpress.CodeRush.Core.CodeRush.StrUtil.RemoveMultiLinkTags(ref text);
      data = TagsToLinkRanges(text, (DevExpress.CodeRush.Text.TagText[])tags.ToArray(typeof(DevExpress.CodeRush.Text.TagText)));
      return text; 
    }
    public override void AfterTextBufferChanged(FileSourceRange range) {
      if (range == null || range.Data == null)
        return;
      LinkInfo[] linksInfo = range.Data as LinkInfo[];
      if (linksInfo == null || linksInfo.Length == 0)
        return;
      // Link ranges were computed against the inserted text alone, so they are shifted by the
      // point where that text now starts in the document.
      SourcePoint shift = range.Range.Start;
      for (int index = 0; index < linksInfo.Length; index ++) {
        SourceRange linkRange = linksInfo[index].Range.RestoreToDocument(shift);
        LinkInfo info = linksInfo[index];
        if (info != null)
          info.Range = linkRange;
      }
    }
  }
}
