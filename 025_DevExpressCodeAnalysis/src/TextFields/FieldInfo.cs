using System;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.TextFields {
	/// <summary>
	/// A text field that a change left in a document: the span the user types into, with what runs when the field is
	/// activated, validated, accepted (the user commits it) and deactivated (the user leaves it).
	/// </summary>
	public class FieldInfo {
		public FieldInfo(SyntaxAnnotation annotation, string toolTip) {
			Annotation = annotation;
			ToolTip = toolTip;
		}
		public SyntaxAnnotation Annotation { get; }
		public string ToolTip { get; }
		public DocumentId DocumentId { get; set; }
		public string FilePath { get; set; }
		public TextSpan Span { get; set; }
		public Action<FieldInfoEventArgs> Activate { get; set; }
		public Action<FieldInfoEventArgs> Accept { get; set; }
		public Action<FieldInfoEventArgs> Deactivate { get; set; }
		public Func<FieldInfoEventArgs, Task<bool>> Validate { get; set; }
	}
}
