namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// What every adornment has: the feature it belongs to (holders group adornments by it) and the
  /// owner that added it.
  /// </summary>
  public abstract class AdornmentBase {
    string _Feature;
    IAdornmentOwner _Owner;

    protected AdornmentBase(string feature) {
      _Feature = feature ?? string.Empty;
    }

    /// <summary>
    /// Called when the visual that showed the adornment is taken off its view.
    /// </summary>
    public virtual void OnRemoveVisual() {
    }

    public string Feature {
      get { return _Feature; }
      protected set { _Feature = value ?? string.Empty; }
    }
    public IAdornmentOwner Owner {
      get { return _Owner; }
      set { _Owner = value; }
    }
  }
}
