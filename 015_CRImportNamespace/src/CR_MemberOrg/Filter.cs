/*
 * Sorts members into a tree of filters and rebuilds their text in filter order. Catches gives each
 * member to the first subfilter that accepts it, or else keeps it here if this filter and all its
 * ancestors accept it, and queues its block for deletion. GenerateCode writes the children's
 * members before this filter's own, and CleanUp empties every level.
 */
namespace CR_MemberOrg {
  using DevExpress.CodeRush.Core;
  using DevExpress.CodeRush.StructuralParser;
  using System.Collections.Generic;
  using System.Text;
  using System;
  using System.Collections;

  public abstract class Filter: IComparer {
    private const string CRLF = "\r\n";

    public Filter() {
      _Members = new LanguageElementCollection();
    }

    /// <summary>
    /// Returns 0 when either argument is not a Member, so such items count as equal to anything.
    /// </summary>
    int System.Collections.IComparer.Compare(object x, object y) {
      if ((!(x is Member)) || (!(y is Member))) {
        return 0;
      }
      Member first = (Member)x;
      Member second = (Member)y;
      return this.Compare(first, second);
    }

    protected virtual int Compare(Member x, Member y) {
      return string.Compare(x.Name, y.Name);
    }

    public void Add(Filter filter) {
      if (_SubFilters == null) {
        _SubFilters = new FilterCollection();
      }
      _SubFilters.Add(filter);
      // Linking the parent makes the child's CanHold also require each ancestor's Catches.
      filter._Parent = this;
    }

    public bool CanHold(Member member) {
      return (((_Parent == null) || this._Parent.CanHold(member)) && this.Catches(member));
    }

    /// <summary>
    /// Subfilters are tried in insertion order and the first match wins. So within this subtree a
    /// member is collected and queued for deletion at most once.
    /// </summary>
    public bool Catches(TextDocument textDocument, Member member) {
      if (_SubFilters != null) {
        foreach (Filter filter in _SubFilters) {
          if (filter.Catches(textDocument, member)) {
            return true;
          }
        }
      }
      if (this.CanHold(member)) {
        _Members.Add(member);
        textDocument.QueueDelete(member.GetFullBlockCutRange());
        return true;
      }
      return false;
    }

    public void GenerateCode(TextDocument textDocument, StringBuilder code) {
      // This marks where this filter's output starts. It shows whether anything was appended and
      // where the header goes.
      int length = code.Length;
      if (_SubFilters != null) {
        foreach (Filter filter in _SubFilters) {
          filter.GenerateCode(textDocument, code);
        }
      }
      _Members.Sort(this);
      foreach (Member member in _Members) {
        string blockCut = textDocument.GetText(member.GetFullBlockCutRange());
        code.Append(blockCut);
      }
      // For example, if code held 100 characters and the members added 40, the header goes in at
      // index 100 and the region footer after them. A filter that added nothing gets no wrapper.
      if (((this.Wrapper != 0) && (length != code.Length))) {
        if (this.Wrapper == WrapperMode.Region) {
          code.Insert(length, CodeRush.Language.GetRegionHeader(this.Name) + CRLF);
          code.Append(CodeRush.Language.GetRegionFooter() + CRLF);
        } else {
          code.Insert(length, CodeRush.Language.GetComment(this.Name) + CRLF);
        }
      }
    }

    public void CleanUp() {
      if (_SubFilters != null) {
        foreach (Filter filter in _SubFilters) {
          filter.CleanUp();
        }
      }
      _Members.Clear();
    }

    protected abstract bool Catches(Member member);

    public LanguageElementCollection Members {
      get { return this._Members; }
    }

    public WrapperMode Wrapper {
      get { return this._Wrapper; }
      set { this._Wrapper = value; }
    }

    public string Name {
      get {
        return _Name;
      }
      set {
        _Name = value;
      }
    }

    private LanguageElementCollection _Members;
    private FilterCollection _SubFilters;
    private Filter _Parent;
    private WrapperMode _Wrapper;
    private string _Name;
  }
}
