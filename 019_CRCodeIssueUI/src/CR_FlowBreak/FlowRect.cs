using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_FlowBreak
{
  /// <summary>
  /// Links one flow-break statement to its rectangle in the editor. Equality depends only on that
  /// rectangle, so two markers at the same position are equal whatever their elements.
  /// </summary>
  public class FlowRect
  {
    Rectangle editRect;
    FlowBreak element;

    public FlowBreak Element
    {
      get { return element; }
    }
    public Rectangle EditRect
    {
      get { return editRect; }
      set { editRect = value; }
    }

    public void DrawSelected(Graphics graphics)
    {
      // This mode stays set on the caller's graphics after the icon is drawn.
      graphics.SmoothingMode = SmoothingMode.None;
      CodeRush.Resources.DrawSourceModelImage(graphics, editRect.X, editRect.Y, element.GetImageIndex(), 1);
    }
    public FlowRect(FlowBreak aElement, Rectangle aRectangle)
    {
      editRect = aRectangle;
      element = aElement;
    }

    public override int GetHashCode()
    {
      return editRect.GetHashCode();
    }

    /// <summary>
    /// A null marker throws here rather than giving an empty rectangle.
    /// </summary>
    public static implicit operator Rectangle(FlowRect flowRect)
    {
      return flowRect.editRect;
    }

    public override bool Equals(object aObj)
    {
      // If parameter is null return false.
      if (aObj == null)
      {
        return false;
      }

      // If parameter cannot be cast to FlowRect return false.
      if (!(aObj is FlowRect))
      {
        return false;
      }

      // Return true if the fields match:
      return Equals((FlowRect)aObj);
    }

    public bool Equals(FlowRect flowRect)
    {
      // If parameter is null return false:
      if ((object)flowRect == null)
      {
        return false;
      }
      // The element is never compared; position alone decides.
      if (flowRect.EditRect == EditRect)
        return true;
      return ((object)flowRect == (object)this);
    }

    public static bool operator ==(FlowRect flowRect1, FlowRect flowRect2)
    {
      // If the first is null, they are equal only when the second is null too.
      if ((object)flowRect1 == null)
        return (object)flowRect2 == null;

      return flowRect1.Equals(flowRect2);
    }

    public static bool operator !=(FlowRect flowRect1, FlowRect flowRect2)
    {
      return !(flowRect1 == flowRect2);
    }
  }
}
