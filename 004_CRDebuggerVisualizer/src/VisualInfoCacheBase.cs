/*
 * Answers the editor's layout queries by combining the visual infos that the subclass returns on
 * each call.
 */
using System.Collections.Generic;

using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
	abstract class VisualInfoCacheBase : IVisualInfoCache
	{
		public abstract IEnumerable<ElementVisualInfo> GetVisualInfos();

		#region IVisualInfoCache Members

		/// <summary>
		/// ORs together the intersection flags of all infos, visible or not, starting from None.
		/// </summary>
		public Intersection ContainsHorizontalAdornments(TextView view, int line, int startColumnOffset, int endColumnOffset)
		{
			Intersection result = Intersection.None;
			foreach (ElementVisualInfo info in GetVisualInfos())
				result |= info.IntersectsWithHorizontalRange(view, line, startColumnOffset, endColumnOffset);
			return result;
		}

		/// <summary>
		/// Takes each component's maximum over the visible infos, starting from Empty: one info
		/// with top space 4 and bottom space 2 and another with top space 1 and bottom space 6 give
		/// top 4 and bottom 6.
		/// </summary>
		public LineTransformation GetLineTransformation(int line)
		{
			LineTransformation lineTransformation = LineTransformation.Empty;
			foreach (ElementVisualInfo info in GetVisualInfos())
			{
				if (!info.IsVisible)
					continue;
				LineTransformation infoTransformation = info.GetLineTransformation(line);
				if (infoTransformation.BottomSpace > lineTransformation.BottomSpace
					|| infoTransformation.TopSpace > lineTransformation.TopSpace
					|| infoTransformation.VerticalScale > lineTransformation.VerticalScale
					|| infoTransformation.Right > lineTransformation.Right)
					lineTransformation = new LineTransformation(
						System.Math.Max(lineTransformation.TopSpace, infoTransformation.TopSpace),
						System.Math.Max(lineTransformation.BottomSpace, infoTransformation.BottomSpace),
						System.Math.Max(lineTransformation.VerticalScale, infoTransformation.VerticalScale),
						System.Math.Max(lineTransformation.Right, infoTransformation.Right));
			}
			return lineTransformation;
		}

		#endregion IVisualInfoCache Members
	}
}
