using DevExpress.CodeRush.Foundation.References;
using DevExpress.CodeRush.Platform.Collections;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Navigation {
	/// <summary>What every listed place holds: where it is, its line and the properties the search attached.</summary>
	public abstract class LocationInfoBase : ILocationInfo {
		public string ProjectName { get; protected set; }
		public string FolderPath { get; protected set; }
		public string FilePath { get; protected set; }
		public string NamespaceName { get; protected set; }
		public string TypeName { get; protected set; }
		public string MemberName { get; protected set; }
		public int Line { get; protected set; }
		public int Column { get; protected set; }
		public string LineText { get; protected set; }
		public LocationProperties Properties { get; } = new LocationProperties();
		IPropertyCollection ILocationInfo.Properties => Properties;

		/// <summary>Sets the line (1-based), column (1-based) and line text of the span's start in the text.</summary>
		protected void SetLine(SourceText text, TextSpan span) {
			if (text == null || span.Start > text.Length)
				return;
			TextLine line = text.Lines.GetLineFromPosition(span.Start);
			Line = line.LineNumber + 1;
			Column = span.Start - line.Start + 1;
			LineText = line.ToString();
		}
	}
}
