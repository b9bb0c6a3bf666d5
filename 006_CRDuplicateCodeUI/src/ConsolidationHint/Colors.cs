/*
 * Holds the shared static color palette that the shapes' Draw and DrawBackground methods read. The
 * static constructor gives every property a default on first use of the class; because the setters
 * are public, assigning a property changes the color of everything drawn afterwards, in every
 * diagram.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace Refactor_Consolidation.ConsolidationHint {
	public class Colors {
		public static Color InheritanceLines { get; set; }
		public static Color SolutionEdge { get; set; }
		public static Color SolutionName { get; set; }
		public static Color ReferencedAssembliesText { get; set; }
		public static Color SourceClassName { get; set; }
		public static Color TargetClassName { get; set; }
		public static Color ReferencedClassName { get; set; }
		public static Color SourceClassCodeLines { get; set; }
		public static Color TargetClassCodeLines { get; set; }
		public static Color ClassBackground { get; set; }
		public static Color ClassBorder { get; set; }
		public static Color ReferencedClassBorder { get; set; }
		public static Color ProjectBackground { get; set; }
		public static Color SourceProjectBorder { get; set; }
		public static Color TargetProjectBorder { get; set; }
		public static Color SourceProjectName { get; set; }
		public static Color TargetProjectName { get; set; }
		public static Color Shadow { get; set; }
		public static Color CrossOut { get; set; }
		public static Color SampleOverflowText { get; set; }

		static Colors() {
			SolutionEdge = Color.FromArgb(255, 214, 221);
			SolutionName = Color.FromArgb(202, 145, 155);
			ReferencedAssembliesText = Color.FromArgb(167, 167, 167);
			InheritanceLines = Color.FromArgb(162, 166, 250);
			TargetClassName = Color.FromArgb(75, 74, 250);
			ReferencedClassName = Color.FromArgb(162, 162, 162);
			SourceClassName = Color.FromArgb(132, 133, 249);
			ClassBorder = Color.FromArgb(132, 133, 249);
			ReferencedClassBorder = Color.FromArgb(190, 190, 190);
			TargetClassCodeLines = Color.FromArgb(9, 223, 74);
			// SourceClassCodeLines colors every crossed-out sample block, while
			// TargetClassCodeLines is used only for the first block of a target class.
			SourceClassCodeLines = Color.DarkGray;
			ClassBackground = Color.White;
			ProjectBackground = Color.FromArgb(255, 245, 228);
			SourceProjectBorder = Color.FromArgb(248, 205, 140);
			TargetProjectBorder = Color.FromArgb(241, 179, 81);
			SourceProjectName = Color.FromArgb(218, 174, 104);
			TargetProjectName = Color.FromArgb(214, 130, 0);
			// These two use the four-argument overload, whose first value is alpha, so the
			// cross-out and the shadows are partly transparent and let what lies beneath show
			// through.
			CrossOut = Color.FromArgb(154, 255, 0, 0);
			Shadow = Color.FromArgb(37, 0, 0, 0);
			SampleOverflowText = Color.FromArgb(143, 144, 255);
		}
	}
}
