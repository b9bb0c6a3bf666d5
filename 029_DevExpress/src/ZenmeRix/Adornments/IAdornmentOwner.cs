namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// Whatever added a set of adornments (a decorator, a painter); holders remove the adornments of
  /// an owner together. It has no members: it serves as an identity.
  /// </summary>
  public interface IAdornmentOwner {
  }
}
