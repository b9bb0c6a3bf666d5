using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Collections.Generic;

// Merge explained:
// Two values are merged if they are shown on a same line. Maximum span indicates
// the region in a file covered by this value and values merged with it. (Ex. if value is evaluated 
// to Rectangle, the maximum span would be [Rectangle.X=123] if it was evaluated like this. 
// Rectangle is PreferredSpan and [X=123] is MaxSpan.
// This is done to prevent simple values overlap at ends of complex values.
// Example on line: Rectangle r=new Rectangle(1,1,2,2) will result in maximum span: [r=Rectangle.X=1]

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
    /// <summary>
    /// Base location plus a list of values merged onto the same line. MaxSpan and MaxLineSpan widen
    /// the safe span by merged values, never narrow it.
    /// </summary>
    public abstract class ValueLocation : ElementLocation, IMergeableValueLocation
    {
        /// <summary>
        /// preferredBinding is the span the value itself is shown for; safeBinding is the starting
        /// point for the widened max span.
        /// </summary>
        ITrackingSpan preferredBinding, safeBinding;
        List<IValueLocation> mergedValues;

        public abstract ISymbol ReferencedVariable { get; }

        public ValueLocation(ITrackingSpan binding, ITrackingSpan preferredBinding, ITrackingSpan safeBinding)
            : base(binding)
        {
            this.preferredBinding = preferredBinding;
            this.safeBinding = safeBinding;
        }

        public TextSpan PreferredSpan
        {
            get { return preferredBinding.Span; }
        }

        public LinePositionSpan PreferredLineSpan
        {
            get { return preferredBinding.LineSpan; }
        }


        public TextSpan MaxSpan
        {
            get
            {
				// If value has no merged values, simply return it's span.
				if (mergedValues == null || mergedValues.Count == 0)
					return safeBinding.Span;

				// Only merged values starting on the same line as the start, or ending on the same
				// line as the end, can widen the span. Values on other lines are ignored.
				LinePosition start = safeBinding.LineSpan.Start;
				LinePosition end = safeBinding.LineSpan.End;
				int spanStart = safeBinding.Span.Start;
				int spanEnd = safeBinding.Span.End;

				// Calculate values max span
				foreach (IValueLocation mergedValue in mergedValues)
				{
					// Recursive: a merged value reports its own widened span, so merged chains
					// widen transitively.
					LinePositionSpan lineSpan = mergedValue.MaxLineSpan;
					// Preserver absolute positions too
					if (lineSpan.Start.Line == start.Line)
						if(lineSpan.Start.Character < start.Character)
						{
							// Absolute offsets are taken from the same merged value as the line
							// position, so both spans stay consistent. Example: safe span chars
							// 10-20 and merged span chars 4-12 on the same line give start char 4.
							start = lineSpan.Start;
							spanStart = mergedValue.MaxSpan.Start;
						}
					if (lineSpan.End.Line == end.Line)
						if (lineSpan.End.Character > end.Character)
						{
							end = lineSpan.End;
							spanEnd = mergedValue.MaxSpan.End;
						}
				}

				return new TextSpan(spanStart, spanEnd - spanStart);
			}
        }

        public LinePositionSpan MaxLineSpan
        {
            get
            {
				// If value has no merged values, simply return it's line span.
					if (mergedValues == null || mergedValues.Count == 0)
					return safeBinding.LineSpan;

				LinePosition start = safeBinding.LineSpan.Start;
				LinePosition end = safeBinding.LineSpan.End;

				// Calculate values max span
				foreach (IValueLocation mergedValue in mergedValues)
				{
					LinePositionSpan lineSpan = mergedValue.MaxLineSpan;
					if (lineSpan.Start.Line == start.Line)
						if (lineSpan.Start.Character < start.Character)
							start = lineSpan.Start;
					if (lineSpan.End.Line == end.Line)
						if (lineSpan.End.Character > end.Character)
							end = lineSpan.End;
				}

				return new LinePositionSpan(start, end);
			}
        }

        /// <summary>
        /// Null is ignored. Duplicates are not checked, so merging the same value twice is harmless
        /// to the result but grows the list.
        /// </summary>
        public void Merge(IValueLocation other)
        {
            if (other == null)
                return;

            if(mergedValues == null)
                mergedValues = new List<IValueLocation>();
            mergedValues.Add(other);
        }

        public void ClearMergedLocations()
        {
            mergedValues?.Clear();
        }
    }
}
