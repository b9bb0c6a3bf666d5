/*
 * Animates bitmaps, one per region, sliding across a snapshot picture of the editor, and shows the
 * result as an image adornment. Each AnimationRegion builds a pixel path from its start point to
 * its target point, either a raised or lowered rectangle or a straight line, and samples it into
 * at most MaxValue points. The samples are spaced more closely toward the end of the path.
 * ReplacementAnimation owns the picture and the regions and pushes its MaxValue and Step into
 * every region. Bounds must be non-empty before regions are added from points, and MaxValue must
 * be set before Step, because setting MaxValue builds the paths and Step is clamped against both
 * the paths and MaxValue. Each Draw copies the picture, paints every region at its current step
 * and replaces the previous adornment.
 */
using System;
using System.Drawing;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.ZenmeRix.Adornments;
using Image = DevExpress.ZenmeRix.Platform.Drawing.Image;

namespace Refactor_ReorderAttributes
{
	public class AnimationRegion
	{
		#region fields
		private const int INT_AnimateIterationsCount = 4;
		/// <summary>
		/// Calling Initialize changes this bitmap itself, because it makes the editor background
		/// colour transparent.
		/// </summary>
		private Bitmap _RegionBitmap;
		private Point _StartPoint;
		private Point _TargetPoint;
		private int _Step;
		private int _MaxValue;
		/// <summary>
		/// Sampled path points, rebuilt each time MaxValue is set; Draw uses the entry at index
		/// _Step.
		/// </summary>
		private ArrayList _Path;

		private int _AnimationHeight;
		private AnimationDirection _AnimationDirection;
		private AnimationPathType _AnimationPathType;
		#endregion
		// constructors
		public AnimationRegion(Bitmap regionBitmap, Point startPoint, Point tagretPoint, int animationHeight)
		{
			_Path = new ArrayList();
			_RegionBitmap = regionBitmap;
			_StartPoint = startPoint;
			_TargetPoint = tagretPoint;

			// Regions that move right arc upward (Top) and regions that move left arc downward
			// (Bottom), so two regions that swap places do not overlap on the way.
			_AnimationDirection = AnimationDirection.Top;
            if (startPoint.X > tagretPoint.X)
                _AnimationDirection = AnimationDirection.Bottom;

			_AnimationHeight = animationHeight;

			Initialize();
		}

		public void Initialize()
		{
			_Path.Clear();
			_Step = 0;
			_MaxValue = 0;
			_AnimationPathType = AnimationPathType.Rectangle;
			_RegionBitmap.MakeTransparent(CodeRush.VSSettings.BackgroundColor);
		}

		/// <summary>
		/// Orders the two points from left to right; direction -1 tells callers that the points
		/// were swapped and that the path built from them must be reversed.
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
			ArrayList arrResult = new ArrayList();
			for(int i=0; i<proportionsCount; i++)
				arrResult.Add(1);
			return arrResult;
		}

		private ArrayList InvertArray(ArrayList array)
		{
			ArrayList arrResult = new ArrayList();
			if(array == null || array.Count == 0)
				return arrResult;

			for(int i=array.Count-1; i>=0; i--)
				arrResult.Add(array[i]);
			return arrResult;
		}

		/// <summary>
		/// Doubling weights: for 4 proportions it returns 1, 2, 4, 8 with a sum of 15.
		/// </summary>
		private ArrayList GetProportionsKoefs(int proportionsCount, out int lKoefSum)
		{
			ArrayList arrResult = new ArrayList();

			int nKoef = 1;
			lKoefSum = nKoef;

			arrResult.Add(nKoef);
			for(int i=1; i<proportionsCount; i++)
			{
				nKoef *= 2;
				lKoefSum += nKoef;
				arrResult.Add(nKoef);
			}

			return arrResult;
		}

		/// <summary>
		/// Splits stepCount into weighted parts. For 4 parts and 30 steps the unit is 2, giving 2,
		/// 4, 8, 16. For 20 steps the unit is 1, giving 1, 2, 4, 8 with 5 left over that is added
		/// to the last part: 1, 2, 4, 13. Direction -1 reverses the order.
		/// </summary>
		private ArrayList GetProportions(int proportionsCount, int stepCount, int direction)
		{
			ArrayList arrResult = new ArrayList();
			if(stepCount <= 0)
				return arrResult;

			int lKoefSum;
			ArrayList arrKoefs = this.GetProportionsKoefs(proportionsCount, out lKoefSum);

			int oneStepCount = stepCount / lKoefSum;
			if(oneStepCount < 1)
				oneStepCount = 1;

			int lSum = 0;
			for(int i=0; i<arrKoefs.Count; i++)
			{
				int lAval = (int)arrKoefs[i] * oneStepCount;
				if(lSum + lAval > stepCount)
					break;
				lSum += lAval;
				arrResult.Add(lAval);
			}

			int lLast = stepCount - lSum;

			if(lLast > 0)
				arrResult[arrResult.Count-1] = ((int)arrResult[arrResult.Count-1] + lLast);

			if(direction == -1)
				return InvertArray(arrResult);
			return arrResult;
		}

		private ArrayList GetPathRange(ArrayList path, int rangesNumber, int rangeCount)
		{
			ArrayList arrResult = new ArrayList();

			if(path == null || path.Count == 0 || rangesNumber >= rangeCount)
				return arrResult;

			// The path is cut into rangeCount equal slices; the slice width shrinks until the
			// slice fits inside the path.
			int lPathStep = path.Count / rangeCount;
			if(lPathStep < 1)
				lPathStep = 1;

			int lTekRange = lPathStep * rangesNumber;
			if(lTekRange >= path.Count)
				lTekRange = path.Count-1;

			if(lPathStep > 1)
				while(lTekRange + lPathStep >= path.Count)
					lPathStep --;

			return path.GetRange(lTekRange, lPathStep);
		}

		private ArrayList GetPathRange(ArrayList path, int rangeNumber, int rangesCount, int elementsCount)
		{
			ArrayList arrResult = new ArrayList();
			ArrayList arrRanges = GetPathRange(path, rangeNumber, rangesCount);

			if(arrRanges == null || arrRanges.Count == 0 || elementsCount == 0)
				return arrResult;

			// Takes up to elementsCount evenly spaced points from the selected slice.
			int lDivValue = arrRanges.Count / elementsCount;
			if(lDivValue < 1)
				lDivValue = 1;

			int nIdx = 0;
			for(int i=0; i<elementsCount; i++)
			{
				if(nIdx >= arrRanges.Count)
					break;
				arrResult.Add(arrRanges[nIdx]);
				nIdx += lDivValue;
			}
			return arrResult;
		}

		private ArrayList FilterLinePathByStep(ArrayList path, int direction)
		{
			ArrayList arrResult = new ArrayList();
			if(path == null || path.Count == 0)
				return arrResult;
			
			// Needs room for the two end points, which are added at the end of this method.
			int lRangeCount = this._MaxValue - 2;

			int lRangesCount = 4;
			ArrayList arrProportions = this.GetProportions(lRangesCount, lRangeCount, direction);

			for(int i=0; i<arrProportions.Count; i++)
			{
				ArrayList arrPath = GetPathRange(path, i, arrProportions.Count, (int)arrProportions[i]);
				arrResult.AddRange(arrPath);
			}

			int lLast = lRangeCount - arrResult.Count;
			if(lLast > 0)
			{
				for(int i=0; i<lLast; i++)
				{
					if(direction == -1)
						arrResult.Insert(0, path[0]);
					else
						arrResult.Add(path[path.Count-1]);
				}
			}
			else
				if(lLast < 0)
			{
				int lAbs = Math.Abs(lLast);
				if(direction == -1)
					arrResult.RemoveRange(0, lAbs);
				else
					arrResult.RemoveRange(path.Count - lAbs, lAbs); // remove last
			}

			arrResult.Insert(0, path[0]);
			arrResult.Add(path[path.Count-1]);
			if(direction == -1)
				return InvertArray(arrResult);
			return arrResult;
		}

		/// <summary>
		/// Returns the last index whose X differs from the final point's X. On a rectangle path
		/// this is the end of the horizontal leg, just before the final vertical leg; on a vertical
		/// path it is Count-1.
		/// </summary>
		private int GetEndPathStartIdx(ArrayList path)
		{
			if(path == null || path.Count == 0)
				return -1;

			Point pntEndPath = (Point)path[path.Count-1];

			for(int i=path.Count-1; i>=0; i--)
			{
				if(((Point)path[i]).X != pntEndPath.X)
				{
					return i;
				}
			}

			return path.Count-1;
		}

		/// <summary>
		/// Splits MaxValue-1 points in a 1:2:3 ratio across start, middle and end. For MaxValue 10,
		/// 9 points give 1, 3 and 4, and the leftover 1 from integer division goes to the start
		/// count, giving 2, 3, 4.
		/// </summary>
		private void GetPointCounts(ArrayList path, out int startPointsCount, out int middlePointsCount, out int endPointsCount)
		{
			int intMax = this._MaxValue - 1;

			int X1 = 1; // for first points
			int X2 = 2; // for middle points
			int X3 = 3; // for final points

			int lSumX = X1 + X2 + X3;

			startPointsCount = (intMax * X1) / lSumX;
			middlePointsCount = (intMax * X2) / lSumX;
			endPointsCount = (intMax * X3) / lSumX;

			int intRemainder = intMax - (startPointsCount + middlePointsCount + endPointsCount);
			if(intRemainder > 0 || startPointsCount > intRemainder)
				startPointsCount += intRemainder;
			else
				if(middlePointsCount > intRemainder)
				middlePointsCount += intRemainder;
			else
				if(endPointsCount > intRemainder)
				endPointsCount += intRemainder;
		}

		/// <summary>
		/// Clamps the bounds and takes the inclusive range. When fewer points are asked for than
		/// the range holds, it picks them evenly with a float stride: 10 points with 4 wanted gives
		/// stride 2.5 and indices 0, 2, 5, 7. Otherwise the whole range is returned, so fewer
		/// points than pointsCount can come back.
		/// </summary>
		private ArrayList GetPath(ArrayList path, int startIdx, int endIdx, int pointsCount)
		{
			ArrayList arrResult = new ArrayList();

			if(path == null || path.Count == 0)
				return arrResult;

			if(startIdx < 0)
				startIdx = 0;

			if(endIdx > path.Count-1)
				endIdx = path.Count-1;

			ArrayList arrPath = path.GetRange(startIdx, endIdx - startIdx + 1);
			if(pointsCount >= arrPath.Count)
				return arrPath;

			float lStep = (float)arrPath.Count / (float)pointsCount;

			float lTek = 0;
			for(int i=0; i<pointsCount; i++)
			{
				arrResult.Add(arrPath[(int)lTek]);
				lTek += lStep;
			}
			return arrResult;
		}

		private ArrayList FilterPathByStep(ArrayList path, int direction)
		{
			ArrayList arrResult = new ArrayList();
			if(path == null || path.Count == 0)
				return arrResult;

			// Reversing here makes the path run from this region's start point to its target even
			// when CorrectFromToPoints swapped them.
			if(direction == -1)
				path = InvertArray(path);

			int nStartPointsCount;
			int nMiddlePointsCount;
			int nEndPointsCount; 
			GetPointCounts(path, out nStartPointsCount, out nMiddlePointsCount, out nEndPointsCount);

			int nStartIdx = 0;

			// The end segment is the final leg and gets the most samples, and the first half gets
			// the fewest over the longest stretch, so movement is fast at first and slows toward
			// the target. A straight line has no separate final leg, so its last third is used
			// instead.
			int nMidIdxEnd = GetEndPathStartIdx(path);

			if(_AnimationPathType == AnimationPathType.Line)
				nMidIdxEnd = path.Count*2/3;

			int nFinalStartIdx = nMidIdxEnd/2;

			// Neighbouring segments share their boundary index, so a boundary point can appear
			// twice.
			ArrayList arrBigSteps = GetPath(path, nStartIdx, nFinalStartIdx, nStartPointsCount);
			ArrayList arrMidSteps = GetPath(path, nFinalStartIdx, nMidIdxEnd, nMiddlePointsCount);
			ArrayList arrEndSteps = GetPath(path, nMidIdxEnd, path.Count-1, nEndPointsCount);

			arrResult.AddRange(arrBigSteps);
			arrResult.AddRange(arrMidSteps);
			arrResult.AddRange(arrEndSteps);

			int intMaxValue = this._MaxValue - 1;

			// Trims to MaxValue-1 and then appends the exact final point, so the last step always
			// lands on the target.
			int nRemoveCount = arrResult.Count - intMaxValue;
			if(nRemoveCount > 0)
				arrResult.RemoveRange(arrResult.Count-nRemoveCount, nRemoveCount); // remove last

			arrResult.Add(path[path.Count-1]);
			return arrResult;
		}
		/// <summary>
		/// Builds three legs: a vertical rise (or drop for Bottom) at x0, a horizontal run from x0
		/// to x1, and a vertical leg back at x1. Both vertical legs are at least _AnimationHeight
		/// long. Example for Top with y0 100, y1 95 and height 20: the first leg is 20, the last
		/// would be 15, so 5 is added to the first leg, giving legs of 25 and 20 with the peak at y
		/// 75.
		/// </summary>
		private ArrayList GetRectPathArray(int x0, int y0, int x1, int y1)
		{ 
			_AnimationPathType = AnimationPathType.Rectangle;
			ArrayList arrResult = new ArrayList();

			int int1Height = 0;
			int int3Height = 0;
			switch (_AnimationDirection)
			{
				case AnimationDirection.Top:
					int1Height = (y0-y1);
					if(int1Height < _AnimationHeight)
						int1Height = _AnimationHeight;

					int3Height = y1 - (y0-int1Height);
					break;
				case AnimationDirection.Bottom:
					int1Height = (y1-y0);
					if(int1Height < _AnimationHeight)
						int1Height = _AnimationHeight;

					int3Height = y0+int1Height - y1;
					break;
			}

			if(int3Height < _AnimationHeight)
			{
				int1Height += (_AnimationHeight - int3Height);
				int3Height = _AnimationHeight;
			}

			// Screen Y grows downward, so -1 moves up for Top and +1 moves down for Bottom.
			int nDirection = -1;
			if(_AnimationDirection == AnimationDirection.Bottom)
				nDirection = 1;

			for(int i=0; i<int1Height; i++)
				arrResult.Add(new Point(x0, y0 + nDirection*i));

			int int2Width = x1-x0;

			for(int i=0; i<int2Width; i++)
				arrResult.Add(new Point(x0+i, y0 + nDirection*int1Height));

			for(int i=0; i<int3Height; i++)
				arrResult.Add(new Point(x1, y0+nDirection*int1Height - nDirection*i));

			return arrResult;
		}

		/// <summary>
		/// Gives one point per x from x0 to x1, with y interpolated and truncated. (0,0) to (4,2)
		/// gives y values 0, 0, 1, 1, 2. A vertical line gives one point per y instead.
		/// </summary>
		private ArrayList GetLinePathArray(int x0, int y0, int x1, int y1)
		{ 
			_AnimationPathType = AnimationPathType.Line;
			ArrayList arrResult = new ArrayList();

			if(x1-x0 == 0)
			{
				if(y1>=y0)
				{
					for(int i=y0; i<=y1; i++)
						arrResult.Add(new Point(x0, i));
				}else
				{
					for(int i=y0; i>=y1; i--)
						arrResult.Add(new Point(x0, i));
				}
				return arrResult;
			}

			int intX = x1-x0;

			float fltY = (float)(y1-y0)/(float)(x1-x0);

			// CorrectFromToPoints has already made x1 no smaller than x0, so the loop always runs
			// forward.
			for(int i=0; i<=intX; i++)
				arrResult.Add(new Point(x0 + i, y0 + (int)(fltY*i)));

			return arrResult;
		}

		private ArrayList DefineInitialRectPath(Point fromPoint, Point toPoint, int stepCount, out int direction)
		{
			Point rForm;
			Point rTo;

			CorrectFromToPoints(fromPoint, toPoint, out rForm, out rTo, out direction);

			ArrayList rRes;

			// Points that are nearly level get the arched rectangle so the region visibly clears
			// the text; points farther apart vertically travel in a straight line.
			if(Math.Abs(rForm.Y-rTo.Y) < this._AnimationHeight)
				rRes = GetRectPathArray(rForm.X, rForm.Y, rTo.X, rTo.Y);
			else
				rRes = GetLinePathArray(rForm.X, rForm.Y, rTo.X, rTo.Y);

			return rRes;
		}

		private ArrayList GetPath()
		{
			ArrayList rRes = null;
			try
			{
				int nDirection;

				ArrayList arrInitialPath = DefineInitialRectPath(_StartPoint, _TargetPoint, _MaxValue, out nDirection);

				rRes = FilterPathByStep(arrInitialPath, nDirection);
			}
			catch (Exception e)
			{
				// Any failure while building the path is logged and leaves an empty path, which
				// makes Draw do nothing.
				Log.SendException("Param Reordering: prepare animation path", e);
				rRes = new ArrayList();
			} return rRes;
		}
		#region properties
		protected void SetMaxValue(int value)
		{
			// MaxValue is never lowered below the current step; each call rebuilds the whole path.
			if(value < _Step)
				value = _Step;
			this._MaxValue = value;
			_Path = GetPath();
		}

		protected void SetStep(int value)
		{
			// The step is clamped both to MaxValue-1 and to the last path index, because the
			// sampled path can hold fewer points than MaxValue.
			if(value > _MaxValue-1)
				value =  _MaxValue-1;

			if(value > _Path.Count-1)
				value = _Path.Count-1;
			
			this._Step = value;
		}

		#endregion

		public void Draw(Bitmap bm)
		{
			if(_Path == null || _Path.Count == 0)
				return;

			int lStep = _Step;
			if(lStep > _Path.Count-1)
				lStep = _Path.Count-1;

			Point pnt_From= (Point)_Path[lStep];
			if(pnt_From.X < 0) pnt_From.X = 0;
			if(pnt_From.Y < 0) pnt_From.Y = 0;

			// Coordinates are clamped to zero first, then the bitmap is moved up by half its
			// height so it is centred on the path point, with -4 as the lowest allowed Y.
			pnt_From.Offset(0, -_RegionBitmap.Height/2);

            if (pnt_From.Y < -4)
                pnt_From.Y = -4;

			using (Graphics rGraphics = Graphics.FromImage(bm))
			{
				Rectangle rRect = new Rectangle(pnt_From, _RegionBitmap.Size);
				rGraphics.DrawImage(_RegionBitmap, rRect);
			}
		}

		#region properties
		public int Step
		{
			get
			{
				return this._Step;
			}
			set
			{
				this.SetStep(value);
			}
		}

		public int MaxValue
		{
			get
			{
				return this._MaxValue;
			}
			set
			{
				this.SetMaxValue(value);
			}
		}
		#endregion
	}

	public class ReplacementAnimation
	{
		#region fields
		private Bitmap _Picture;
		private Rectangle _Bounds;
		private ArrayList _Regions;
		private Point _DisplayPoint;
		private Size _ImageSize;

		private int _Step;
		private int _MaxValue;

		private ImageAdornment _ImageAdornment;
		#endregion

		public ReplacementAnimation()
		{
			_Regions = new ArrayList();
			InitializeVariables();
		}

		/// <summary>
		/// Resets the animation state and the regions; the current adornment and ImageSize are not
		/// touched.
		/// </summary>
		public void InitializeVariables()
		{
			this._Bounds = Rectangle.Empty;
			this._DisplayPoint = Point.Empty;
			this._Regions.Clear();
			this._Step = 0;
			this._MaxValue = 0;
			this._Picture = null;
		}

		private void SetMaxValue(int value)
		{
			// Clamped as in AnimationRegion; assigning MaxValue on each region rebuilds that
			// region's path.
			if(value < _Step)
				value = _Step;
			this._MaxValue = value;

			for(int i=0; i<this._Regions.Count; i++)
				((AnimationRegion)this._Regions[i]).MaxValue = this._MaxValue;
		}

		private void SetStep(int value)
		{
			// Each region clamps the step again to its own path length.
			if(value > _MaxValue-1)
				value =  _MaxValue-1;
			
			this._Step = value;

			for(int i=0; i<this._Regions.Count; i++)
				((AnimationRegion)this._Regions[i]).Step = this._Step;
		}

		public void AddRegion(Bitmap regionBitmap, Point fromPoint, Point toPoint, int animationHeight)
		{
			// Empty bounds or a point at (0,0) means nothing is added, so Bounds has to be
			// assigned before calling this overload.
			if(regionBitmap != null && this._Bounds != Rectangle.Empty && fromPoint != Point.Empty && toPoint != Point.Empty)
				this._Regions.Add(new AnimationRegion(regionBitmap, fromPoint, toPoint, animationHeight));
		}

		public void AddRegion(AnimationRegion region)
		{
			if(region!=null)
				this._Regions.Add(region);
		}

		public void RemoveRegion(AnimationRegion region)
		{
			this._Regions.Remove(region);
		}

		public void ClearRegions()
		{
			this._Regions.Clear();
		}

		/// <summary>
		/// Goes through the Step setter, so repeated calls stop at MaxValue-1.
		/// </summary>
		public void StepIt()
		{
			this.Step++;
		}

		public void Draw(TextView view)
		{
			// Removing the old adornment first keeps exactly one frame on screen. Regions paint
			// onto a copy, so Picture stays free of region drawings for the next frame.
			HideImageAdornment();
			using (Bitmap bitmap = GraphicUtils.CopyBitmap(_Picture))
			{
				for (int i = 0; i < this._Regions.Count; i++)
				{
					AnimationRegion region = this._Regions[i] as AnimationRegion;
					if (region != null)
						region.Draw(bitmap);
				}
				AddImageAdornment(view, _DisplayPoint, bitmap, _ImageSize);
			}
		}
		public void HideImageAdornment()
		{
			if(_ImageAdornment == null || _ImageAdornment.TextView == null)
				return;

			AdornmentsHost host = _ImageAdornment.TextView.GetAdornmentsHost();
			if (host != null)
				host.RemoveAdornment(_ImageAdornment);

			// Clearing the reference makes a later Hide a no-op until Draw adds a new adornment.
			_ImageAdornment = null;
		}
		private void AddImageAdornment(TextView view, Point point, Bitmap bitmap, Size size)
		{
			if (view == null || bitmap == null)
				return;

			AdornmentsHost host = view.GetAdornmentsHost();
			if (host == null)
				return;

			// The adornment API takes the platform drawing types, so the System.Drawing image,
			// point and size are converted here.
			Image thisImage = Image.ConvertFrom(bitmap);
			DevExpress.ZenmeRix.Platform.Drawing.Point thisPoint = DevExpress.ZenmeRix.Platform.Drawing.Point.ConvertFrom(point);
			DevExpress.ZenmeRix.Platform.Drawing.Size thisSize = new DevExpress.ZenmeRix.Platform.Drawing.Size(size.Width, size.Height);

			_ImageAdornment = new ImageAdornment(view, thisImage, thisPoint, false, thisSize);
			host.AddAdornment(_ImageAdornment);
		}

		#region properties
		public int RegionCount
		{
			get
			{
				return this._Regions.Count;
			}
		}

		public int MaxValue
		{
			get
			{
				return this._MaxValue;
			}
			set
			{
				this.SetMaxValue(value);
			}
		}

		public Bitmap Picture
		{
			get
			{
				return this._Picture;
			}
			set
			{
				if(this._Picture == value)
					return;
				
				this._Picture = value;
			}
		}

		public Point DisplayPoint
		{
			get
			{
				return this._DisplayPoint;
			}
			set
			{
				this._DisplayPoint = value;
			}
		}

		public Size ImageSize
		{
			get
			{
				return this._ImageSize;
			}
			set
			{
				this._ImageSize = value;
			}
		}
		public Rectangle Bounds
		{
			get
			{
				return this._Bounds;
			}
			set
			{
				if(this._Bounds == value)
					return;
				
				this._Bounds = value;
			}
		}

		public int Step
		{
			get
			{
				return this._Step;
			}
			set
			{
				this.SetStep(value);
			}
		}
		#endregion
	}
}
