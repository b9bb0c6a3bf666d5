/*
 * Moves one bitmap along an animated path from a start point to a target point, one frame per
 * step. Setting MaxValue builds the path: DefineInitialRectPath picks either a U-shaped detour or
 * a straight line between the points, ordered left to right, and FilterPathByStep resamples it to
 * at most MaxValue points in start-to-target order. Step then selects one point of that path, and
 * Draw paints the bitmap there onto a caller's bitmap. MaxValue has to be set before Step, because
 * Step is clamped to both MaxValue - 1 and the path length, and the path stays empty until
 * MaxValue is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Diagnostics;

namespace Refactor_ReorderParams
{
  public class AnimationRegion
  {
    /// <summary>
    /// Number of parts GetProportions splits a step count into; with the doubling weights 1, 2, 4
    /// and 8, their sum is 15.
    /// </summary>
    private const int INT_AnimateIterationsCount = 4;

    private Bitmap _RegionBitmap;
    private Point _StartPoint;
    private Point _TargetPoint;
    private int _Step;
    /// <summary>
    /// Frame count of the animation; the path is resampled to at most this many points.
    /// </summary>
    private int _MaxValue;
    /// <summary>
    /// Points of the current path, rebuilt on every MaxValue change; Step is an index into this
    /// list.
    /// </summary>
    private ArrayList _Path;
    /// <summary>
    /// Minimum vertical extent of the U-shaped detour, and also the vertical gap below which that
    /// detour is chosen over a straight line.
    /// </summary>
    private int _AnimationHeight;
    /// <summary>
    /// Decides whether the detour's first leg goes up (Top) or down (Bottom).
    /// </summary>
    private AnimationDirection _AnimationDirection;
    /// <summary>
    /// Records which builder produced the current path; it is set by GetRectPathArray and
    /// GetLinePathArray and read by FilterPathByStep.
    /// </summary>
    private AnimationPathType _AnimationPathType;    

    /// <summary>
    /// Direction is fixed here from the uncorrected points: Top when the start lies at or left of
    /// the target, and Bottom when it lies to its right.
    /// </summary>
    public AnimationRegion(Bitmap regionBitmap, Point startPoint, Point tagretPoint, int animationHeight)
    {
      _Path = new ArrayList();
      _RegionBitmap = regionBitmap;
      _StartPoint = startPoint;
      _TargetPoint = tagretPoint;
      _AnimationDirection = AnimationDirection.Top;
      if (startPoint.X > tagretPoint.X)
        _AnimationDirection = AnimationDirection.Bottom;
      _AnimationHeight = animationHeight;
      Initialize();
    }

    /// <summary>
    /// Resets the path and counters, so MaxValue must be set again to get a path. MakeTransparent
    /// changes the given bitmap in place, so pixels matching the editor background color from
    /// CodeRush.VSSettings become transparent in the caller's bitmap as well.
    /// </summary>
    public void Initialize()
    {
      _Path.Clear();
      _Step = 0;
      _MaxValue = 0;
      _AnimationPathType = AnimationPathType.Rectangle;
      _RegionBitmap.MakeTransparent(CodeRush.VSSettings.BackgroundColor);
    }

    /// <summary>
    /// Orders the points so the returned from-point has the smaller or equal X. Direction is 1 when
    /// they were already in that order and -1 when they were swapped, and callers use it to reverse
    /// built paths back into start-to-target order.
    /// </summary>
    private void CorrectFromToPoints(Point fromPoint, Point toPoint, out Point newFromPoint, out Point newToPoint, out int direction)
    {
      if (toPoint.X >= fromPoint.X)
      {
        direction = 1;
        newFromPoint = fromPoint;
        newToPoint = toPoint;
        return;
      }
      direction = -1;
      newToPoint = fromPoint;
      newFromPoint = toPoint;
    }

    private ArrayList GetMinProportions(int proportionsCount)
    {
      var result = new ArrayList();
      for (int i = 0; i < proportionsCount; i++)
      {
        result.Add(1);
      }
      return result;
    }

    /// <summary>
    /// Returns a new reversed list and leaves the input untouched; a null or empty input gives an
    /// empty list.
    /// </summary>
    private ArrayList InvertArray(ArrayList array)
    {
      var result = new ArrayList();
      if ((array == null) || (array.Count == 0))
        return result;
      for (int i = array.Count - 1; i >= 0; i--)
      {
        result.Add(array[i]);
      }
      return result;
    }

    /// <summary>
    /// Returns the doubling weights 1, 2, 4, ... with their sum in lKoefSum; for proportionsCount 4
    /// this gives 1, 2, 4, 8 and a sum of 15. A count below 1 still yields the single weight 1.
    /// </summary>
    private ArrayList GetProportionsKoefs(int proportionsCount, out int lKoefSum)
    {
      var result = new ArrayList();
      int baseKoef = 1;
      lKoefSum = baseKoef;
      result.Add(baseKoef);
      for (int i = 1; i < proportionsCount; i++)
      {
        baseKoef *= 2;
        lKoefSum += baseKoef;
        result.Add(baseKoef);        
      }
      return result;
    }

    /// <summary>
    /// Splits stepCount into parts in proportion to the doubling weights, using unit stepCount /
    /// weight sum (at least 1). It stops before the total would exceed stepCount and adds the rest
    /// to the last part. With 4 parts, stepCount 40 gives unit 2 and parts 2, 4, 8, 16 (sum 30), so
    /// the last becomes 26; stepCount 10 gives unit 1 and parts 1, 2, 4, where 8 would overflow, so
    /// the result is 1, 2, 7. Direction -1 reverses the list so the large part comes first.
    /// </summary>
    private ArrayList GetProportions(int proportionsCount, int stepCount, int direction)
    {
      var result = new ArrayList();
      if (stepCount <= 0)
        return result;
      int koefSum;
      ArrayList koefs = GetProportionsKoefs(proportionsCount, out koefSum);
      int minStep = stepCount / koefSum;
      if (minStep < 1)
        minStep = 1;
      int summ = 0;
      for (int i = 0; i < koefs.Count; i++)
      {
        int step = (int)koefs[i] * minStep;
        if (summ + step > stepCount)
          break;
        summ += step;
        result.Add(step);
      }
      int diff = stepCount - summ;
      if (diff > 0)
      {
        result[result.Count - 1] = (int)result[result.Count - 1] + diff;
      }
      if (direction == -1)
        return InvertArray(result);
      return result;
    }

    /// <summary>
    /// Returns slice number rangesNumber when the path is cut into rangeCount equal slices of
    /// path.Count / rangeCount points (at least 1). For example, 10 points in 3 slices gives length
    /// 3, and slice 2 covers indices 6 to 8. An empty path or an out-of-range slice number gives an
    /// empty list.
    /// </summary>
    private ArrayList GetPathRange(ArrayList path, int rangesNumber, int rangeCount)
    {
      var result = new ArrayList();
      if ((path == null) || (path.Count == 0))
        return result;
      if (rangesNumber >= rangeCount)
        return result;
      int step = path.Count / rangeCount;
      if (step < 1)
        step = 1;
      int startIdx = step * rangesNumber;
      if (startIdx >= path.Count)
        startIdx = path.Count - 1;
      if (step > 1)
      {
        // A slice longer than one point is shortened until its end stays before the last path
        // element.
        while (startIdx + step >= path.Count)
          step--;
      }
      return path.GetRange(startIdx, step);
    }


    /// <summary>
    /// Picks elementsCount points evenly from that slice, with stride slice length / elementsCount
    /// (at least 1), stopping at the slice end; a 6-point slice with 2 elements yields indices 0
    /// and 3.
    /// </summary>
    private ArrayList GetPathRange(ArrayList path, int rangeNumber, int rangesCount, int elementsCount)
    {
      var result = new ArrayList();
      ArrayList collectedPath = GetPathRange(path, rangeNumber, rangesCount);
      if ((collectedPath == null) || (collectedPath.Count == 0) || (elementsCount == 0))
        return result;
      int step = collectedPath.Count / elementsCount;
      if (step < 1)
        step = 1;
      int currendIndex = 0;
      for (int i = 0; i < elementsCount; i++)
      {
        if (currendIndex >= collectedPath.Count)
          break;
        result.Add(collectedPath[currendIndex]);
        currendIndex += step;        
      }
      return result;
    }

    /// <summary>
    /// Builds frames from weighted slices: slice i contributes as many points as proportion i, the
    /// result is padded with an end point or trimmed towards _MaxValue - 2 points, and the path's
    /// first and last points are then placed around it.
    /// </summary>
    private ArrayList FilterLinePathByStep(ArrayList path, int direction)
    {
      var result = new ArrayList();
      if ((path == null)||(path.Count == 0))
        return result;
      int lStep = _MaxValue - 2;
      ArrayList proportions = GetProportions(INT_AnimateIterationsCount, lStep, direction);
      for (int i = 0; i < proportions.Count; i++)
      {        
        ArrayList pathRange = GetPathRange(path, i, proportions.Count, (int)proportions[i]);
        result.AddRange(pathRange);
      }
      int diff = lStep - result.Count;
      if (diff > 0)
      {
        for (int i = 0; i < diff; i++)
        {
          if (direction == -1)
            result.Insert(0, path[0]);
          else
            result.Add(path[path.Count - 1]);
        }        
      }
      else if (diff < 0)
      {
        int count = Math.Abs(diff);
        if (direction == -1)
          result.RemoveRange(0, count);
        else
          result.RemoveRange(path.Count - count, count);
      }

      // With _MaxValue - 2 slice points, these two end points bring the total to _MaxValue.
      result.Insert(0, path[0]);
      result.Add(path[path.Count - 1]);

      if (direction == -1)
        return InvertArray(result);
      return result;
    }

    /// <summary>
    /// Scans back from the end for the last point whose X differs from the final point's X, which
    /// is where the trailing vertical run begins; for a U-shaped path, that is the point just
    /// before the last leg. Returns -1 for an empty path and Count - 1 when every point shares that
    /// X.
    /// </summary>
    private int GetEndPathStartIdx(ArrayList path)
    {
      if ((path == null) || (path.Count == 0))
        return -1;
      Point lastPoint = ((Point)path[path.Count - 1]);
      for (int i = path.Count - 1; i >= 0; i--)
      {
        if (((Point)path[i]).X != lastPoint.X)
          return i;
      }
      return path.Count - 1;
    }

    /// <summary>
    /// Splits _MaxValue - 1 frames in the ratio 1:2:3 between the start, middle and end sections,
    /// and the remainder from integer division goes to the start section. For example, MaxValue 21
    /// gives 20 frames, split 3, 6 and 10 with a remainder of 1, so the result is 4, 6 and 10.
    /// </summary>
    private void GetPointCounts(ArrayList path, out int startPointsCount, out int middlePointsCount, out int endPointsCount)
    {
      int lStep = _MaxValue - 1;
      int startCoef = 1;
      int middleCoef = 2;
      int endCoef = 3;
      int totalCoef = startCoef + middleCoef + endCoef;
      startPointsCount = lStep * startCoef / totalCoef;
      middlePointsCount = lStep * middleCoef / totalCoef;
      endPointsCount = lStep * endCoef / totalCoef;
      int summ = lStep - (startPointsCount + middlePointsCount + endPointsCount);
      if ((summ > 0) || (startPointsCount > summ))
      {
        startPointsCount += summ;
      }
      else if (middlePointsCount > summ)
      {
        middlePointsCount += summ;
      }
      else if (endPointsCount > summ)
      {
        endPointsCount += summ;
      }
    }

    /// <summary>
    /// Takes the inclusive slice startIdx..endIdx, clamped to the path. If the slice holds more
    /// than pointsCount points, it samples pointsCount of them with a fractional stride; a 10-point
    /// slice sampled to 4 uses stride 2.5 and indices 0, 2, 5, 7. A slice with no more points than
    /// requested is returned whole, so a section can get fewer points than its share.
    /// </summary>
    private ArrayList GetPath(ArrayList path, int startIdx, int endIdx, int pointsCount)
    {
      var result = new ArrayList();
      if ((path == null)||(path.Count == 0))
        return result;
      if (startIdx < 0)
        startIdx = 0;
      if (endIdx > path.Count - 1)
        endIdx = path.Count - 1;
      ArrayList range = path.GetRange(startIdx, endIdx - startIdx + 1);
      if (pointsCount >= range.Count)
        return range;
      float step = (float)range.Count / (float)pointsCount;
      float cIdx = 0;
      for (int i = 0; i < pointsCount; i++)
      {
        result.Add(range[(int)cIdx]);
        cIdx += step;
      }
      return result;
    }

    /// <summary>
    /// A reversed path is first put back in start-to-target order. It is then cut into start,
    /// middle and end sections, and each is sampled to its frame share from GetPointCounts, so the
    /// end section gets half of the frames.
    /// </summary>
    private ArrayList FilterPathByStep(ArrayList path, int direction)
    {
      var result = new ArrayList();
      if ((path == null) || (path.Count == 0))
        return result;
      if (direction == -1)
        path = InvertArray(path);
      int startCount;
      int middleCount;
      int endCount;      
      GetPointCounts(path, out startCount, out middleCount, out endCount);
      int startPathIdx = 0;
      // For a U-shaped path, the end section begins at the last leg found by GetEndPathStartIdx. A
      // straight line has no such leg, so its end section is the last third instead, and the
      // middle section starts halfway to that index.
      int endPathEndIdx = GetEndPathStartIdx(path);
      if (_AnimationPathType == AnimationPathType.Line)
      {
        endPathEndIdx = path.Count * 2 / 3;
      }
      int endPathStartIdx = endPathEndIdx / 2;
      ArrayList startRange = GetPath(path, startPathIdx, endPathStartIdx, startCount);
      ArrayList middleRange = GetPath(path, endPathStartIdx, endPathEndIdx, middleCount);
      // Adjacent sections share their boundary point, so that point can appear twice in a row and
      // hold the bitmap still for one frame.
      ArrayList endRange = GetPath(path, endPathEndIdx, path.Count - 1, endCount);

      result.AddRange(startRange);
      result.AddRange(middleRange);
      result.AddRange(endRange);

      // Capping at _MaxValue - 1 points and then appending the final path point gives at most
      // _MaxValue frames, and the last frame is always the path's last point.
      int dif = _MaxValue - 1;
      int summ = result.Count - dif;
      if (summ > 0)
      {
        result.RemoveRange(result.Count - summ, summ);
      }
      result.Add(path[path.Count - 1]);

      return result;
    }

    /// <summary>
    /// Builds a U-shaped path: a leg from (x0, y0) going up for Top or down for Bottom, a
    /// horizontal run to x1, and a leg at x1 back toward y1. Both legs get at least
    /// _AnimationHeight points, and the first leg is lengthened when the return leg would be short.
    /// For Top with y0 100, y1 95 and height 20, height becomes 20 and width 95 - 80 = 15, so
    /// height grows to 25 and width to 20. That gives y 100 down to 76, a run at y 75, then y 75 to
    /// 94 at x1.
    /// </summary>
    private ArrayList GetRectPathArray(int x0, int y0, int x1, int y1)
    {
      _AnimationPathType = AnimationPathType.Rectangle;
      var result = new ArrayList();
      int height = 0;
      int width = 0;
      switch (_AnimationDirection)
      {
        case AnimationDirection.Top:
          height = y0 - y1;
          if (height < _AnimationHeight)
            height = _AnimationHeight;
          width = y1 - (y0 - height);
          break;
        case AnimationDirection.Bottom:
          height = y1 - y0;
          if (height < _AnimationHeight)
            height = _AnimationHeight;
          width = (y0 + height) - y1;
          break;
      }
      if (width < _AnimationHeight)
      {
        height = height + (_AnimationHeight - width);
        width = _AnimationHeight;
      }

      // Vertical sign of the detour: -1 moves up on screen for Top and 1 moves down for Bottom.
      int coef = -1;
      if (_AnimationDirection == AnimationDirection.Bottom)
        coef = 1;

      for (int i = 0; i < height; i++)
      {
        result.Add(new Point(x0, y0 + coef * i));
      }

      int lXPower = x1 - x0;
      for (int i = 0; i < lXPower; i++)
      {
        result.Add(new Point(x0 + i, y0 + coef * height));
      }

      for (int i = 0; i < width; i++)
      {
        result.Add(new Point(x1, y0 + coef * height - coef * i));
      }
      return result;
    }

    /// <summary>
    /// Builds a straight path with one point per X column, where Y comes from the slope and is
    /// truncated toward zero; (0, 0) to (4, 2) has slope 0.5 and gives Y values 0, 0, 1, 1, 2. A
    /// vertical line instead steps Y one pixel at a time in either direction.
    /// </summary>
    private ArrayList GetLinePathArray(int x0, int y0, int x1, int y1)
    {
      _AnimationPathType = AnimationPathType.Line;
      var result = new ArrayList();
      if (x1 - x0 == 0)
      {
        if (y1 >= y0)
        {
          for (int y = y0; y <= y1; y++)
          {
            result.Add(new Point(x0, y));
          }
        }
        else
        {
          for (int y = y0; y >= y1; y--)
          {
            result.Add(new Point(x0, y));
          }
        }
        return result;
      }
      int xDif = x1 - x0;
      float k = (float)(y1 - y0) / (float)(x1 - x0);
      for (int x = 0; x <= xDif; x++)
      {        
        result.Add(new Point(x0 + x, y0 + (int)(k * (float)x)));
      }
      return result;
    }

    /// <summary>
    /// Orders the points, then uses the U-shaped detour when they lie less than _AnimationHeight
    /// apart vertically and a straight line otherwise.
    /// </summary>
    private ArrayList DefineInitialRectPath(Point fromPoint, Point toPoint, int stepCount, out int direction)
    {
      Point lFromPoint;
      Point lToPoint;
      CorrectFromToPoints(fromPoint, toPoint, out lFromPoint, out lToPoint, out direction);
      ArrayList result;
      if (Math.Abs(lFromPoint.Y - lToPoint.Y) < _AnimationHeight)
      {
        result = GetRectPathArray(lFromPoint.X, lFromPoint.Y, lToPoint.X, lToPoint.Y);
      }
      else
      {        
        result = GetLinePathArray(lFromPoint.X, lFromPoint.Y, lToPoint.X, lToPoint.Y);
      }      
      return result;
    }

    /// <summary>
    /// Any exception while building the path is logged and replaced by an empty path; Draw then
    /// paints nothing, and SetStep clamps Step to -1.
    /// </summary>
    private ArrayList GetPath()
    {
      ArrayList result = null;
      try
      {
        int direction;
        ArrayList initialPath = DefineInitialRectPath(_StartPoint, _TargetPoint, _MaxValue, out direction);
        result = FilterPathByStep(initialPath, direction);
      }
      catch (Exception e)
      {
        LogBase<Log>.SendException("Param Reordering: prepare animation path", e);
        result = new ArrayList();
      }
      return result;
    }

    /// <summary>
    /// A value below the current step is raised to it, so the step stays inside the new range;
    /// every call rebuilds the whole path.
    /// </summary>
    protected void SetMaxValue(int value)
    {
      if (value < _Step)
        value = _Step;
      _MaxValue = value;
      _Path = GetPath();
    }

    /// <summary>
    /// Clamps to the last frame and also to the last path point, since the path can hold fewer than
    /// MaxValue points. Negative values pass through unchanged.
    /// </summary>
    protected void SetStep(int value)
    {
      if (value > _MaxValue - 1)
        value = _MaxValue - 1;
      if (value > _Path.Count - 1)
        value = _Path.Count - 1;
      _Step = value;      
    }

    /// <summary>
    /// Paints the region bitmap onto bm at the current path point, centred vertically on it; a step
    /// beyond the path is clamped to the last point.
    /// </summary>
    public void Draw(Bitmap bm)
    {
      if ((_Path == null) || (_Path.Count == 0))
        return;
      int lStep = _Step;
      if (lStep > _Path.Count - 1)
        lStep = _Path.Count - 1;
      Point lPoint = (Point)_Path[lStep];
      lPoint.Offset(0, -_RegionBitmap.Height / 2);
      // Limits how far above the top edge of bm the bitmap can start to 4 pixels.
      if (lPoint.Y < -4)
        lPoint.Y = -4;
      using (Graphics graphics = Graphics.FromImage(bm))
      {
        Rectangle rect = new Rectangle(lPoint, _RegionBitmap.Size);
        graphics.DrawImage(_RegionBitmap, rect);
      }
    }

    public int Step
    {
      get { return _Step; }
      set { SetStep(value); }
    }

    public int MaxValue
    {
      get { return _MaxValue; }
      set { SetMaxValue(value); }
    }
  }
}
