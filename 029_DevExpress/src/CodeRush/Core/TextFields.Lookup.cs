namespace DevExpress.CodeRush.Core {
	public partial class TextFields {
		/// <summary>The field of the document that is active now (its LastActiveField), or null.</summary>
		public TextField GetActiveField() {
			foreach (TextField field in _Fields)
				if (field.Document != null && field.Document.LastActiveField == field)
					return field;
			return null;
		}

		/// <summary>The field added last, or null when there is none.</summary>
		public TextField Last {
			get { return _Fields.Count == 0 ? null : (TextField)_Fields[_Fields.Count - 1]; }
		}
	}
}
