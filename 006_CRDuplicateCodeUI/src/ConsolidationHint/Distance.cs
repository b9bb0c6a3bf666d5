/*
 * Static, settable layout metrics used to size and place the shapes. The static constructor
 * assigns the base values first and then computes MinClassWidth and MinClassWidthHavingCodeBlocks
 * from ClassInnerHorizontal, so that order matters; those two are fixed at that point, and
 * changing ClassInnerLeft or ClassInnerRight later does not update them. The three read-only
 * properties, by contrast, are recomputed on every read.
 */
using System.Diagnostics.CodeAnalysis;

namespace Refactor_Consolidation.ConsolidationHint {
	public static class Distance {
		static Distance() {
			CodePreviewWidth = 68;
			CodePreviewHeight = 29;
			ClassInnerLeft = 4;
			ClassInnerRight = 4;
			ClassInnerTop = 4;
			ClassInnerBottom = 4;
			CodeLineSeparator = 5;
			CodeSampleSeparator = 5;
			CodeTop = 8;
			CodeLeft = 8;
			CrossOutOverhang = 3;
			DocumentBorder = 10;
			HorizontalSpaceBetweenClasses = 8;
			InheritanceArrowHeight = 11;
			InheritanceArrowWidth = 12;
			InheritanceDropOutAdjust = 6;
			VerticalSpaceBetweenClasses = 21;
			VerticalSpaceBetweenProjects = 16;
			SingleInheritanceRowSpacing = 30;
			MultipleInheritanceRowSpacing = 44;
			VerticalConnectionDrop = 30;
			ProjectCornerRadius = 5;
			// These three are floats because they serve as DrawString coordinates and are compared
			// with or added to measured text sizes.
			SolutionNameDropDown = 2.0f;
			SolutionNameLeftMargin = 2.0f;
			ReferenceAssembliesPullUp = 3.0f;
			CrossIndent = 3;
			ShadowOffset = 4;
			MinClassWidth = ClassInnerHorizontal;
			// With defaults this is 68 + 8 = 76, wide enough for the longest code line ClassShape
			// draws, which is 64 long and starts 8 in, so it ends at 72.
			MinClassWidthHavingCodeBlocks = CodePreviewWidth + ClassInnerHorizontal;
		}

		public static int CodePreviewHeight { get; set; }
		public static int CodePreviewWidth { get; set; }
		public static int CodeLineSeparator { get; set; }
		public static int CodeSampleSeparator { get; set; }
		public static int CodeTop { get; set; }
		public static int CodeLeft { get; set; }
		public static int CrossIndent { get; set; }
		public static int CrossOutOverhang { get; set; }
		public static int DocumentBorder { get; set; }
		public static int HorizontalSpaceBetweenClasses { get; set; }
		public static int InheritanceArrowHeight { get; set; }
		public static int InheritanceArrowWidth { get; set; }
		public static int InheritanceDropOutAdjust { get; set; }
		public static int ProjectCornerRadius { get; set; }
		public static float ReferenceAssembliesPullUp { get; set; }
		public static float SolutionNameDropDown { get; set; }
		public static float SolutionNameLeftMargin { get; set; }
		public static int VerticalConnectionDrop { get; set; }
		public static int VerticalSpaceBetweenClasses { get; set; }
		public static int VerticalSpaceBetweenProjects { get; set; }
		public static int SingleInheritanceRowSpacing { get; set; }
		public static int MultipleInheritanceRowSpacing { get; set; }
		public static int ClassInnerLeft { get; set; }
		public static int ClassInnerRight { get; set; }
		public static int ClassInnerTop { get; set; }
		public static int ClassInnerBottom { get; set; }
		public static int ShadowOffset { get; set; }
		public static int MinClassWidth { get; set; }
		public static int MinClassWidthHavingCodeBlocks { get; set; }

		/// <summary>
		/// Offset of the fifth code line from a block's top, 8 + 5*4 = 28 with defaults, since
		/// ClassShape draws five lines CodeLineSeparator apart starting at CodeTop.
		/// </summary>
		public static int CodeSampleHeight {
			get { return CodeTop + CodeLineSeparator * 4; }
		}
		public static int ClassInnerHorizontal {
			get { return ClassInnerLeft + ClassInnerRight; }
		}
		public static int ClassInnerVertical {
			get { return ClassInnerTop + ClassInnerBottom; }
		}
	}
}
