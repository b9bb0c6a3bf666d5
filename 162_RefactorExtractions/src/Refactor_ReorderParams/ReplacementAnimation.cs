/*
 * Plays an animation over a text view: a background Picture plus a list of AnimationRegion
 * objects, each moving one bitmap along its own path. Setting MaxValue or Step passes the value on
 * to every region. Draw copies Picture, lets each region paint onto the copy, and shows the result
 * as an image adornment at DisplayPoint, replacing the previous frame's adornment. Bounds must be
 * set before regions are added from bitmaps, and MaxValue before Step.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

using CodePoint = System.Drawing.Point;
using CodeSize = System.Drawing.Size;
using CodeImage = System.Drawing.Image;

namespace Refactor_ReorderParams
{
  public class ReplacementAnimation
  {    
    private Bitmap _Picture;
    private Rectangle _Bounds;
    private ArrayList _Regions;
    private int _Step;
    private int _MaxValue;
    private CodePoint _DisplayPoint;
    private CodeSize _ImageSize;
    private ImageAdornment _ImageAdornment;

    public ReplacementAnimation()
    {
      _Regions = new ArrayList();
      InitializeVariables();
    }

    /// <summary>
    /// Resets the animation state for reuse; _ImageAdornment and _ImageSize are left as they are.
    /// </summary>
    public void InitializeVariables()
    {
      _Bounds = Rectangle.Empty;
      _DisplayPoint = CodePoint.Empty;
      _Regions.Clear();
      _Step = 0;
      _MaxValue = 0;
      _Picture = null;
    }

    /// <summary>
    /// A value below the current step is raised to it; each region then rebuilds its own path for
    /// the new frame count.
    /// </summary>
    private void SetMaxValue(int value)
    {
      if (value < _Step)
        value = _Step;      
      _MaxValue = value;
      for (int i = 0; i < _Regions.Count; i++)
      {
        ((AnimationRegion)_Regions[i]).MaxValue = _MaxValue;
      }
    }

    /// <summary>
    /// Clamps to MaxValue - 1 before passing the value on; each region clamps again to its own path
    /// length, so a region with a shorter path stays on its last point.
    /// </summary>
    private void SetStep(int value)
    {
      if (value > _MaxValue - 1)
        value = _MaxValue - 1;
      _Step = value;
      for (int i = 0; i < _Regions.Count; i++)
      {
        ((AnimationRegion)_Regions[i]).Step = _Step;
      }
    }

    /// <summary>
    /// The region is silently dropped unless Bounds is already set and both points differ from
    /// Point.Empty, so a point at the origin (0, 0) is rejected too.
    /// </summary>
    public void AddRegion(Bitmap regionBitmap, CodePoint fromPoint, CodePoint toPoint, int animationHeight)
    {
      if ((regionBitmap == null) ||
        (_Bounds == Rectangle.Empty) ||
        (fromPoint == CodePoint.Empty) ||
        (toPoint == CodePoint.Empty))
        return;
      _Regions.Add(new AnimationRegion(regionBitmap, fromPoint, toPoint, animationHeight));
    }

    public void AddRegion(AnimationRegion region)
    {
      if (region == null)
        return;
      _Regions.Add(region);
    }

    public void RemoveRegion(AnimationRegion region)
    {
      _Regions.Remove(region);
    }

    public void ClearRegions()
    {
      _Regions.Clear();
    }

    public int RegionCount
    {
      get { return _Regions.Count; }
    }

    public int MaxValue
    {
      get { return _MaxValue; }
      set { SetMaxValue(value); }
    }

    /// <summary>
    /// Goes through the Step setter, so repeated calls stop at MaxValue - 1; with MaxValue 10, the
    /// steps run 0 to 9.
    /// </summary>
    public void StepIt()
    {
      Step += 1;
    }

    /// <summary>
    /// The previous adornment is removed first, and the frame bitmap is disposed at the end of the
    /// using block, after it has been converted for the new adornment.
    /// </summary>
    public void Draw(TextView view)
    {
      HideImageAdornment();
      using (Bitmap bm = GraphicUtils.CopyBitmap(_Picture))
      {
        for (int i = 0; i < _Regions.Count; i++)
        {
          AnimationRegion region = _Regions[i] as AnimationRegion;
          if (region != null)
            region.Draw(bm);
        }                
        AddImageAdornment(view, _DisplayPoint, bm, _ImageSize);
      }      
    }

    /// <summary>
    /// Removes the adornment from the host of the view it was added to and clears the field, so a
    /// second call does nothing.
    /// </summary>
    public void HideImageAdornment()
    {
        if (_ImageAdornment == null || _ImageAdornment.TextView == null)
            return;
        AdornmentsHost adornmentsHost = _ImageAdornment.TextView.GetAdornmentsHost();
        if (adornmentsHost != null)
            adornmentsHost.RemoveAdornment(_ImageAdornment);
        _ImageAdornment = null;
    }

    /// <summary>
    /// Converts the System.Drawing bitmap, point and size into platform drawing types; nothing is
    /// shown if the view or its adornments host is missing.
    /// </summary>
    private void AddImageAdornment(TextView view, CodePoint point, Bitmap bitmap, CodeSize size)
    {
      if ((view == null) || (bitmap == null))
        return;
      AdornmentsHost host = view.GetAdornmentsHost();
      if (host == null)
        return;
      DevExpress.ZenmeRix.Platform.Drawing.Image curimage = DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(bitmap);
      DevExpress.ZenmeRix.Platform.Drawing.Point newpoint = DevExpress.ZenmeRix.Platform.Drawing.Point.ConvertFrom(point);
      DevExpress.ZenmeRix.Platform.Drawing.Size newsize = new DevExpress.ZenmeRix.Platform.Drawing.Size((Coordinate)(double)size.Width, (Coordinate)(double)size.Height);
      _ImageAdornment = new ImageAdornment(view, curimage, newpoint, false, newsize);
      host.AddAdornment(_ImageAdornment);
    }

    public Bitmap Picture
    {
      get { return _Picture; }
      set
      {
        if (_Picture == value)
          return;
        _Picture = value;
      }
    }

    public CodePoint DisplayPoint
    {
      get { return _DisplayPoint; }
      set { _DisplayPoint = value; }
    }

    public CodeSize ImageSize
    {
      get { return _ImageSize; }      
      set { _ImageSize = value; }
    }    

    public Rectangle Bounds
    {
      get { return _Bounds; }
      set
      {
        if (_Bounds == value)
          return;
        _Bounds = value;
      }
    }

    public int Step
    {
      get { return _Step; }
      set { SetStep(value); }
    }
  }
}
