namespace DevExpress.ZenmeRix.Achievements {
  /// <summary>
  /// A point of an achievement's brush (the origin of a radial gradient), in relative units.
  /// </summary>
  public struct PointInfo {
    public PointInfo(double x, double y) {
      X = x;
      Y = y;
    }

    public double X { get; private set; }
    public double Y { get; private set; }
  }
}
