namespace DevExpress.CodeRush.Core {
	public partial class TextFields {
		/// <summary>The field added last, or null when there is none.</summary>
		public TextField Last {
			get { return _Fields.Count == 0 ? null : (TextField)_Fields[_Fields.Count - 1]; }
		}
	}
}
