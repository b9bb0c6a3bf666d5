namespace DevExpress.CodeRush.Core {
	public partial class TextFields {
		/// <summary>The field of the document that is active now (its LastActiveField), or null.</summary>
		public TextField GetActiveField() {
			foreach (TextField field in _Fields)
				if (field.Document != null && field.Document.LastActiveField == field)
					return field;
			return null;
		}
	}
}
