using System;
using System.Windows.Media;
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.Text.Editor;
using DdpRect = DevExpress.ZenmeRix.Platform.Drawing.Rect;

namespace DevExpress.ZenmeRix.MefComponents
{
  /// <summary>
  /// Puts a core space reservation agent (a hint or popup that asks the editor for room) into a
  /// view's space reservation manager. It adds itself on creation, and each time the agent reports
  /// itself invalid it is laid out again.
  /// </summary>
  internal class DXSpaceReservationAgent : ISpaceReservationAgent
  {
    readonly IDXSpaceReservationAgent _Agent;
    readonly ISpaceReservationManager _Manager;

    public DXSpaceReservationAgent(IDXSpaceReservationAgent agent, ISpaceReservationManager manager)
    {
      _Agent = agent;
      _Manager = manager;
      _Agent.Invalidated += ehAgentInvalidated;
      _Manager.AddAgent(this);
    }
    void ehAgentInvalidated(object sender, EventArgs e)
    {
      if (_Manager.Agents.Contains(this))
        _Manager.RemoveAgent(this);
      _Manager.AddAgent(this);
    }
    /// <summary>
    /// Returns null, and so gives up the space, when the agent shows nothing.
    /// </summary>
    public Geometry PositionAndDisplay(Geometry reservedSpace)
    {
      System.Windows.Rect bounds = reservedSpace == null ? System.Windows.Rect.Empty : reservedSpace.Bounds;
      DdpRect reserved = bounds.IsEmpty ? DdpRect.Empty : new DdpRect(bounds.X, bounds.Y, bounds.Width, bounds.Height);
      DdpRect? shown = _Agent.PositionAndDisplay(reserved);
      if (!shown.HasValue || shown.Value.IsEmpty)
        return null;
      return new RectangleGeometry(new System.Windows.Rect(shown.Value.X, shown.Value.Y, shown.Value.Width, shown.Value.Height));
    }
    public void Hide()
    {
      _Agent.Hide();
    }
    public bool IsMouseOver
    {
      get { return _Agent.IsMouseOver; }
    }
    public bool HasFocus
    {
      get { return _Agent.HasFocus; }
    }
    public event EventHandler GotFocus;
    public event EventHandler LostFocus;
  }
}
