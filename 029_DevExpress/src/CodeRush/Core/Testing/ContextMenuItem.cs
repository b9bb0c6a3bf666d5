using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core.Testing {
  /// <summary>
  /// Represents the context menu item for unit tests.
  /// </summary>
  public class ContextMenuItem {
    ToolStripMenuItem _Item;
    ContextMenuStrip _ContextMenu;
    TestMethodCollection _Tests;
    StructuralParser.IElement _Element;

    /// <summary>
    /// Subscribes to the menu item's Click; Remove is what detaches this handler.
    /// </summary>
    public ContextMenuItem(ToolStripMenuItem item, ContextMenuStrip contextMenu) {
      _ContextMenu = contextMenu;
      _Item = item;
      Item.Click += new EventHandler(Item_Click);
    }

    /// <summary>
    /// Removes the unit test context menu item.
    /// </summary>
    public void Remove() {
      // Removed is raised before the item is detached, so handlers still see Item, Tests and
      // Element. Handler exceptions are logged and not rethrown.
      if (Removed != null) {
        try {
          Removed(this);
        } catch (Exception e) {
          DevExpress.CodeRush.Diagnostics.Core.Log.SendExceptionSync(e);
        }
      }
      _ContextMenu.Items.Remove(Item);
      // Unsubscribing with a new delegate works because delegate equality compares target and
      // method.
      Item.Click -= new EventHandler(Item_Click);
      // After this, Item, Tests and Element are null; Remove is meant to be called once, since a
      // second call would use the null menu.
      _Item = null;
      _ContextMenu = null;
      _Tests = null;
      _Element = null;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SetData(StructuralParser.IElement element, TestMethodCollection tests) {
      _Element = element;
      _Tests = tests;
    }

    /// <summary>
    /// Returns the underlying menu item that is used by the context menu.
    /// </summary>
    public ToolStripMenuItem Item {
      get { return _Item; }
    }
    /// <summary>
    /// Returns the collection of tests that menu item will handle.
    /// </summary>
    public TestMethodCollection Tests {
      get { return _Tests; }
    }
    public bool IsNamespace {
      get { return Element is StructuralParser.INamespaceElement; }
    }
    public bool IsType {
      get { return _Element is StructuralParser.ITypeElement; }
    }
    public bool IsMethod {
      get { return Element is StructuralParser.IMethodElement; }
    }
    public StructuralParser.IElement Element {
      get { return _Element; }
    }
    public event ContextMenuItemEventHandler Click;
    /// <summary>
    /// Handler exceptions are logged so that a failing subscriber does not escape into the Windows
    /// Forms click dispatch.
    /// </summary>
    private void Item_Click(object sender, EventArgs e) {
      if (Click != null) {
        try {
          Click(this);
        } catch (Exception exc) {
          DevExpress.CodeRush.Diagnostics.Core.Log.SendExceptionSync(exc);
        }
      }
    }
    public delegate void ContextMenuItemEventHandler(ContextMenuItem sender);
    public event ContextMenuItemEventHandler Removed;
  }
}
