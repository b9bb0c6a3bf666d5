/*
 * Implements the menu abstractions as no-op objects that draw nothing. Setters discard their
 * values. Getters return fixed defaults such as zero, false, an empty string or an Unknown enum
 * member. Searches return null, enumerators yield nothing and every Count is 0. Creation calls
 * such as Add, Insert, GetBar and CreateControl return fresh default objects, so menu-building
 * code still gets usable results. DefaultMenuManager leads to the other types through Bars and
 * GetMenuBarFinder, and its cached bar collection is the only state held here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.Menus {
  /// <summary>
  /// A bar that reports itself alive but holds no controls: Count 0, an empty enumerator and a
  /// throwing indexer all agree that it is empty.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DefaultMenuBar : MenuBar {
    protected override void DeleteBar() {
    }
    protected internal override bool IsAlive {
      get { return true; }
    }
    /// <summary>
    /// Picks the default class by requested type so that the casts in MenuBar.AddButton,
    /// AddComboBox and AddPopup succeed. For example, Dropdown gives a DefaultMenuComboBox, while
    /// Edit or any unlisted type gives a plain DefaultMenuControl. The new control is not stored,
    /// so Count stays 0.
    /// </summary>
    public override IMenuControl Add(ControlType type) {
      switch(type) {
        case ControlType.Button:
          return new DefaultMenuButton();
        case ControlType.ComboBox:
        case ControlType.Dropdown:
          return new DefaultMenuComboBox();
        case ControlType.ButtonPopup:
        case ControlType.GraphicPopup:
        case ControlType.Popup:
        case ControlType.SplitButtonMRUPopup:
        case ControlType.SplitButtonPopup:
          return new DefaultMenuPopup();
      }
      return new DefaultMenuControl();
    }
    public override IMenuControl Find(ControlType type, string tag, bool recursive) {
      return null;
    }
    public override IMenuControl FindByCaption(ControlType type, string caption, bool recursive) {
      return null;
    }
    /// <summary>
    /// The yield break makes this an empty iterator rather than a null result, so a foreach over
    /// the bar runs zero times.
    /// </summary>
    public override IEnumerator<IMenuControl> GetEnumerator() {
      yield break;
    }
    /// <summary>
    /// Ignores both index and type and returns a plain control, so unlike Add, Insert(0,
    /// ControlType.Button) gives no IMenuButton.
    /// </summary>
    public override IMenuControl Insert(int index, ControlType type) {
      return new DefaultMenuControl();
    }
    public override void RemoveAt(int index) {
    }
    public override void Reset() {
    }
    public override void ShowPopup() {
    }
    public override void ShowPopup(int x, int y) {
    }
    public override bool AdaptiveMenu {
      get { return false; }
      set { }
    }
    public override bool BuiltIn {
      get { return false; }
    }
    public override string Context {
      get { return string.Empty; }
      set { }
    }
    public override int Count {
      get { return 0; }
    }
    public override bool Enabled {
      get { return false; }
      set { }
    } 
    public override int Height {
      get { return 0; }
      set { }
    } 
    public override int ID {
      get { return 0; }
    }
    public override int Index {
      get { return 0; }
    }
    public override int Left {
      get { return 0; }
      set { }
    } 
    public override string LocalizedName {
      get { return string.Empty; }
      set { }
    } 
    public override string Name {
      get { return string.Empty; }
      set { }
    } 
    public override object Parent {
      get { return null; }
    }
    public override BarPosition Position {
      get { return BarPosition.Unknown; }
      set { }
    }
    public override BarProtection Protection {
      get { return BarProtection.Unknown; }
      set { }
    }
    public override int RowIndex {
      get { return 0; }
      set { }
    }
    public override int Top {
      get { return 0; }
      set { }
    }
    public override BarType Type {
      get { return BarType.Unknown; }
    }
    public override bool Visible {
      get { return false; }
      set { }
    }
    public override int Width {
      get { return 0; }
      set { }
    }
    /// <summary>
    /// Any index, even 0, throws because Count is 0; the exception records the requested index as
    /// its actual value.
    /// </summary>
    public override IMenuControl this[int index] {
      get { throw new ArgumentOutOfRangeException("index", index, "Argument out of range."); }
    }
  }
  /// <summary>
  /// Each bar lookup returns a new empty DefaultMenuBar, never null, so repeated calls give
  /// distinct objects.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DefaultMenuBarFinder : MenuBarFinder {
    protected override MenuBar GetDebugMenu() { return new DefaultMenuBar(); }
    protected override MenuBar GetDevExpress() { return new DefaultMenuBar(); }
    protected override MenuBar GetEditMenu() { return new DefaultMenuBar(); }
    protected override MenuBar GetEditorContext() { return new DefaultMenuBar(); }
    protected override MenuBar GetFileMenu() { return new DefaultMenuBar(); }
    protected override MenuBar GetHelpMenu() { return new DefaultMenuBar(); }
    protected override MenuBar GetMainMenu() { return new DefaultMenuBar(); }
    protected override MenuBar GetProjectContext() { return new DefaultMenuBar(); }
    protected override MenuBar GetSolutionContext() { return new DefaultMenuBar(); }
    protected override MenuBar GetToolsMenu() { return new DefaultMenuBar(); }
    protected override MenuBar GetWindowMenu() { return new DefaultMenuBar(); }
    protected override MenuBar GetModulesWindowContext() { return new DefaultMenuBar(); }
  }
  /// <summary>
  /// A bar collection that reports no bars through Count, Exists, FindByID and GetMenuBar. The
  /// name, position and temporary flag passed to Add are ignored, and each Add returns a new bar.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DefaultMenuBars : MenuBars {
    public override MenuBar Add(string name) {
      return new DefaultMenuBar();
    }
    public override MenuBar Add(string name, BarPosition position) {
      return new DefaultMenuBar();
    }
    public override MenuBar Add(string name, bool temprary) {
      return new DefaultMenuBar();
    }
    public override bool Exists(string name) {
      return false;
    }
    public override MenuBar FindByID(int id) {
      return null;
    }
    public override void ReleaseFocus() {
    }
    public override MenuBar GetMenuBar(string name) {
      return null;
    }
    public override int Count {
      get { return 0; }
    }
    /// <summary>
    /// Returns a fresh bar for any index or name, even past Count 0, whereas FindByID and
    /// GetMenuBar return null for the same requests.
    /// </summary>
    public override MenuBar this[int index] {
      get { return new DefaultMenuBar(); }
    }
    public override MenuBar this[string name] {
      get { return new DefaultMenuBar(); }
    }
  }
  /// <summary>
  /// A button whose face, mask, state, style and shortcut members keep nothing: Face and Mask read
  /// back null and the enum members report Unknown.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DefaultMenuButton : DefaultMenuControl, IMenuButton {
    public void CopyFace() {
    }
    public void PasteFace() {
    }
    public void ResetFace() {
    }
    public void SetFace(Bitmap bmp) {
    }
    public void SetFace(Bitmap bmp, Bitmap mask) {
    }
    public bool BuiltInFace { get { return false; } }
    public Bitmap Face {
      get { return null; }
      set { }
    }
    public int FaceID {
      get { return 0; }
      set { }
    }
    public ButtonHyperlinkType HyperlinkType {
      get { return ButtonHyperlinkType.Unknown; }
      set { }
    }
    public Bitmap Mask {
      get { return null; }
      set { }
    }
    public string ShortcutText {
      get { return string.Empty; }
      set { }
    }
    public ButtonState State {
      get { return ButtonState.Unknown; }
      set { }
    }
    public ButtonStyle Style {
      get { return ButtonStyle.Unknown; }
      set { }
    }
    public bool IsDown {
      get { return false; }
      set { }
    }
    /// <summary>
    /// Hides the inherited Click with a new event whose accessors drop subscribers, so handlers
    /// attached through this type are never stored or invoked.
    /// </summary>
    new public event MenuButtonClickEventHandler Click {
      add { }
      remove { }
    }
  }
  /// <summary>
  /// A combo box with no items: AddItem, RemoveItem and Clear do nothing, Count stays 0, Text is
  /// empty and the Change event drops its handlers.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DefaultMenuComboBox : DefaultMenuControl, IMenuComboBox {
    public void AddItem(string text, int index) {
    }
    public void AddItem(string text) {
    }
    public void Clear() {
    }
    public void RemoveItem(int index) {
    }
    public int Count {
      get { return 0; }
    }
    public int DropDownLines {
      get { return 0; }
      set { }
    }
    public int DropDownWidth {
      get { return 0; }
      set { }
    }
    public int HeaderCount {
      get { return 0; }
      set { }
    }
    public int SelectedIndex {
      get { return 0; }
      set { }
    }
    public ComboStyle Style {
      get { return ComboStyle.Unknown; }
      set { }
    }
    public string Text {
      get { return string.Empty; }
      set { }
    }
    /// <summary>
    /// Both get and set throw for every index because the list is empty; SelectedIndex still reads
    /// 0, a value this indexer would reject.
    /// </summary>
    public string this[int index] {
      get { throw new ArgumentOutOfRangeException("index", index, "Argument out of range."); }
      set { throw new ArgumentOutOfRangeException("index", index, "Argument out of range."); }
    }

    public event MenuComboBoxEventHandler Change {
      add { }
      remove { }
    }
  }
  /// <summary>
  /// Base of the default button, combo box and popup. Execute, CopyTo, MoveTo, Reset and SetFocus
  /// do nothing, and Command is null.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DefaultMenuControl : MenuControl {
    protected override void DeleteControl() {
    }
    protected internal override bool IsAlive {
      get { return true; }
    }
    public override void CopyTo(MenuBar bar, int index) {
    }
    public override void Execute() {
    }
    public override void MoveTo(MenuBar bar, int index) {
    }
    public override void Reset() {
    }
    public override void SetFocus() {
    }
    public override bool BeginGroup {
      get { return false; }
      set { }
    }
    public override bool BuiltIn {
      get { return false; }
    }
    public override string Caption {
      get { return string.Empty; }
      set { }
    }
    public override Command Command {
      get { return null; }
    }
    public override string DescriptionText {
      get { return string.Empty; }
      set { }
    }
    public override bool Enabled {
      get { return false; }
      set { }
    }
    public override int Height {
      get { return 0; }
      set { }
    }
    public override int HelpContextID {
      get { return 0; }
      set { }
    }
    public override string HelpFile {
      get { return string.Empty; }
      set { }
    }
    public override int ID {
      get { return 0; }
    }
    public override int Index {
      get { return 0; }
    }
    public override bool IsPriorityDropped {
      get { return false; }
    }
    public override ControlOLEUsage OLEUsage {
      get { return ControlOLEUsage.Unknown; }
      set { }
    }
    public override string OnAction {
      get { return string.Empty; }
      set { }
    }
    public override string Parameter {
      get { return string.Empty; }
      set { }
    }
    /// <summary>
    /// Creates a new DefaultMenuBar on each read, so two reads of Parent never return the same
    /// reference.
    /// </summary>
    public override MenuBar Parent {
      get { return new DefaultMenuBar(); }
    }
    public override int Priority {
      get { return 0; }
      set { }
    }
    public override string Tag {
      get { return string.Empty; }
      set { }
    }
    public override string TooltipText {
      get { return string.Empty; }
      set { }
    }
    public override ControlType Type {
      get { return ControlType.Unknown; }
    }
    public override bool Visible {
      get { return false; }
      set { }
    }
    public override int Width {
      get { return 0; }
      set { }
    }
    /// <summary>
    /// Reads -1 rather than 0, the only negative default among these classes.
    /// </summary>
    public override int SortedIndex {
      get { return -1; }
      set { }
    }
  }
  /// <summary>
  /// A manager whose Initialize ignores the DTE and whose factory methods return fresh default
  /// bars, controls and finders without reading their arguments.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DefaultMenuManager : MenuManager {
    MenuBars m_Bars;

    protected internal override void Initialize(EnvDTE.DTE applicationObject) {
    }
    /// <summary>
    /// Runs the base shutdown first, then drops the cached collection so that a later Bars read
    /// creates a new one.
    /// </summary>
    protected internal override void ShutDown() {
      base.ShutDown();
      m_Bars = null;
    }
    public override IMenuControl CreateControl(object ctrl) {
      return new DefaultMenuControl();
    }
    [Obsolete("Use CreateControlForCommand(string commandName, MenuBar bar, int index) instead."), EditorBrowsable(EditorBrowsableState.Never)]
    protected override IMenuControl CreateControlForCommand(Command command, MenuBar bar, int index) {
      return new DefaultMenuControl();
    }
    protected override IMenuControl CreateControlForCommand(string commandName, MenuBar bar, int index) {
      return new DefaultMenuControl();
    }

    public override MenuBar GetBar(object bar) {
      return new DefaultMenuBar();
    }
    public override IMenuControl GetControl(object ctrl) {
      return new DefaultMenuControl();
    }
    public override MenuBarFinder GetMenuBarFinder() {
      return new DefaultMenuBarFinder();
    }
    /// <summary>
    /// Creates the collection on first read and returns that same instance until ShutDown clears
    /// it.
    /// </summary>
    public override MenuBars Bars {
      get {
        if(m_Bars == null)
          m_Bars = new DefaultMenuBars();
        return m_Bars;
      }
    }
  }
  /// <summary>
  /// Defines the methods and properties of a menu item.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DefaultMenuPopup : DefaultMenuControl, IMenuPopup {
    /// <summary>
    /// Returns a new empty bar on each read, matching the popup's own empty contents.
    /// </summary>
    public MenuBar Bar {
      get { return new DefaultMenuBar(); }
    }
    public OLEMenuGroup OLEMenuGroup {
      get { return OLEMenuGroup.Unknown; }
      set { }
    }
    /// <summary>
    /// The non-generic enumerator forwards to the generic iterator, so both forms enumerate
    /// nothing.
    /// </summary>
    IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    public IEnumerator<IMenuControl> GetEnumerator() {
      yield break;
    }
    /// <summary>
    /// Uses the same type-to-class mapping as DefaultMenuBar.Add, so the casts in the typed helpers
    /// below succeed. For example, AddPopup passes Popup, receives a DefaultMenuPopup and casts it
    /// to IMenuPopup. Nothing is stored, so Count remains 0 and IsEmpty remains true.
    /// </summary>
    public IMenuControl Add(ControlType type) {
      switch(type) {
        case ControlType.Button:
          return new DefaultMenuButton();
        case ControlType.ComboBox:
        case ControlType.Dropdown:
          return new DefaultMenuComboBox();
        case ControlType.ButtonPopup:
        case ControlType.GraphicPopup:
        case ControlType.Popup:
        case ControlType.SplitButtonMRUPopup:
        case ControlType.SplitButtonPopup:
          return new DefaultMenuPopup();
      }
      return new DefaultMenuControl();
    }
    public IMenuButton AddButton() {
      return (IMenuButton)Add(ControlType.Button);
    }
    public IMenuComboBox AddComboBox() {
      return (IMenuComboBox)Add(ControlType.ComboBox);
    }
    public IMenuControl AddDropdown() {
      return Add(ControlType.Dropdown);
    }
    /// <summary>
    /// ControlType.Edit has no case in Add, so this returns a plain DefaultMenuControl.
    /// </summary>
    public IMenuControl AddEdit() {
      return Add(ControlType.Edit);
    }
    public IMenuPopup AddPopup() {
      return (IMenuPopup)Add(ControlType.Popup);
    }
    /// <summary>
    /// Every Find, FindByCaption and FindByCommandName overload in this class returns null whatever
    /// the arguments, consistent with a popup that holds no controls.
    /// </summary>
    public IMenuControl Find(ControlType type, string tag, bool recursive) {
      return null;
    }
    public IMenuControl Find(ControlType type, string tag) {
      return null;
    }
    public IMenuControl Find(ControlType type, bool recursive) {
      return null;
    }
    public IMenuControl Find(ControlType type) {
      return null;
    }
    public IMenuControl Find(string tag, bool recursive) {
      return null;
    }
    public IMenuControl Find(string tag) {
      return null;
    }
    public IMenuControl FindByCaption(ControlType type, string caption, bool recursive) {
      return null;
    }
    public IMenuControl FindByCaption(ControlType type, string caption) {
      return null;
    }

    public IMenuControl FindByCaption(string caption, bool recursive) {
      return null;
    }

    public IMenuControl FindByCaption(string caption) {
      return null;
    }

    public IMenuControl FindByCommandName(string commandName) {
      return null;
    }

    /// <summary>
    /// Ignores the index and delegates to Add, so the result still matches the requested type.
    /// </summary>
    public IMenuControl Insert(int index, ControlType type) {
      return Add(type);
    }
    public void Remove(IMenuControl control) {
    }
    public void RemoveAt(int index) {
    }
    public int Count {
      get { return 0; }
    }
    public bool IsEmpty {
      get { return true; }
    }
    /// <summary>
    /// Throws for every index since Count is 0.
    /// </summary>
    public IMenuControl this[int index] {
      get { throw new ArgumentOutOfRangeException("index", index, "Argument out of range."); }
    }
  }
}
