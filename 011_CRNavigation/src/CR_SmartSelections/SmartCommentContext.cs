/*
 * A plain mutable holder of four auto-properties, with no logic or validation.
 */
namespace CR_SmartSelections {
	class SmartCommentContext {
		public bool SupportsMultiLineComments { get; set; }
		public string Suffix { get; set; }
		public string Prefix { get; set; }
		public bool IsCommented { get; set; }
	}
}
