using System.Collections.Generic;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// An adornment of one text view: it is bound to an element frame (a range, a point, a tile of
  /// that view), which says where it lies, and keeps its drawing values (colors, sizes, points) as
  /// named properties. A property registered here is bound by the surface the adornment renders
  /// on, so setting its value (SetValue) repaints the adornment with it; this is how adornments are
  /// animated. Values set for a name with no property are kept as they are.
  /// </summary>
  public abstract partial class TextViewAdornment : AdornmentBase {
    readonly IElementFrame _Binding;
    readonly Dictionary<string, Property> _Properties = new Dictionary<string, Property>();
    readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
    bool _IsSelected;

    protected TextViewAdornment(IElementFrame binding)
      : this(string.Empty, binding) {
    }
    protected TextViewAdornment(string feature, IElementFrame binding)
      : base(feature) {
      _Binding = binding;
    }

    /// <summary>
    /// Where the adornment lies now, as its binding calculates it; a zero geometry when it has no
    /// binding or the binding has no place.
    /// </summary>
    public virtual ElementFrameGeometry CalculateGeometry() {
      ElementFrameGeometry geometry = _Binding == null ? null : _Binding.CalculateGeometry();
      return geometry ?? ElementFrameGeometry.Zero;
    }

    /// <summary>
    /// Registers the property under the name, replacing an earlier one, and returns it. A value
    /// set for the name before is handed to the property.
    /// </summary>
    public Property RegisterProperty(string name, Property property) {
      if (property == null)
        return null;
      _Properties[name] = property;
      object value;
      if (_Values.TryGetValue(name, out value)) {
        _Values.Remove(name);
        property.SetValue(value);
      }
      return property;
    }

    protected Property GetProperty(string name) {
      Property property;
      _Properties.TryGetValue(name, out property);
      return property;
    }

    /// <summary>
    /// The value of the named property; null for a name that has neither a property nor a value.
    /// </summary>
    public object GetValue(string name) {
      Property property = GetProperty(name);
      if (property != null)
        return property.GetValue();
      object value;
      _Values.TryGetValue(name, out value);
      return value;
    }

    public void SetValue(string name, object value) {
      Property property = GetProperty(name);
      if (property != null)
        property.SetValue(value);
      else
        _Values[name] = value;
    }

    internal void HandleAddedToHolder(AdornmentsHolder holder) {
      OnAddedToHolder(holder);
    }
    internal void HandleRemovedFromHolder(AdornmentsHolder holder) {
      OnRemovedFromHolder(holder);
    }
    protected virtual void OnAddedToHolder(AdornmentsHolder holder) {
    }
    protected virtual void OnRemovedFromHolder(AdornmentsHolder holder) {
    }

    public IElementFrame Binding {
      get { return _Binding; }
    }
    /// <summary>
    /// Whether the view keeps room free for the adornment.
    /// </summary>
    public virtual bool ReserveSpace {
      get { return false; }
    }
    /// <summary>
    /// Whether the adornment is marked selected while the view's selection covers it.
    /// </summary>
    public virtual bool CheckSelection {
      get { return false; }
    }
    /// <summary>
    /// Whether the view draws the adornment on the lines as they are transformed (moved down by
    /// space reserved above them).
    /// </summary>
    public virtual bool CheckLineTransformation {
      get { return false; }
    }
    public bool IsSelected {
      get { return _IsSelected; }
      set {
        if (_IsSelected == value)
          return;
        _IsSelected = value;
        OnIsSelectedChanged();
      }
    }
  }
}
