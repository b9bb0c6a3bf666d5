/*
 * Holds the tab pages of a tabbed MDI manager in a non-generic list. Pages can be looked up by
 * position or by the MDI child form they host, and are disposed as a group.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Security.Permissions;
namespace DevExpress.ZenmeRix.Controls.XtraTabbedMdi {
  [ListBindable(false)]
  public class XtraMdiTabPageCollection : CollectionBase, IDisposable {
    [DXDescription("DevExpress.ZenmeRix.Controls.XtraTabbedMdi.XtraMdiTabPageCollection,Item")]
    public XtraMdiTabPage this[int index] {
      get { return (XtraMdiTabPage)List[index]; }
    }
    public int Add(XtraMdiTabPage page) {
      return List.Add(page);
    }
    public void Dispose() {
      // Loops over a snapshot array so the loop still works if disposing a page changes the list.
      XtraMdiTabPage[] pages = new XtraMdiTabPage[Count];
      List.CopyTo(pages, 0);
      for (int n = 0; n < pages.Length; n++) {
        ((IDisposable)pages[n]).Dispose();
      }
      List.Clear();
      GC.SuppressFinalize(this);
    }
    [DXDescription("DevExpress.ZenmeRix.Controls.XtraTabbedMdi.XtraMdiTabPageCollection,Item")]
    public XtraMdiTabPage this[System.Windows.Forms.Form mdiChild] {
      get {
        foreach(XtraMdiTabPage page in this) {
          // Matches by reference rather than Equals, and returns the first match; a null argument
          // matches a page whose MdiChild is null.
          if(object.ReferenceEquals(mdiChild, page.MdiChild)) return page;
        }
        return null;
      }
    }
    public void Remove(DevExpress.ZenmeRix.Controls.XtraTab.IXtraTabPage page) {
      List.Remove(page);
    }
    public int IndexOf(DevExpress.ZenmeRix.Controls.XtraTab.IXtraTabPage page) {
      return List.IndexOf(page);
    }
    public void Insert(int index, DevExpress.ZenmeRix.Controls.XtraTab.IXtraTabPage page) {
      List.Insert(index, page);
    }
    /// <summary>
    /// With three pages, indexes 0 to 2 return true, while -1 and 3 return false.
    /// </summary>
    public bool IsValid(int index) { return index >= 0 && index < List.Count; }
  }
}
