namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// The errors a generated parser reports: a syntax error by its number (a language's table
	/// gives the text), or a message of its own, each at a line and column, into the error list
	/// the parse writes to.
	/// </summary>
	public abstract class ParserErrorsBase {
		ErrorList _Errors = new ErrorList();

		/// <summary>The text of syntax error number n.</summary>
		protected abstract string GetSyntaxErrorText(int n);

		public void SynErr(int line, int col, int n) {
			Errors.Add(new Error(line, col, GetSyntaxErrorText(n)));
		}
		public void SemErr(int line, int col, string message) {
			Errors.Add(new Error(line, col, message));
		}

		/// <summary>The list the errors go to; a parse points it at its context's errors.</summary>
		public ErrorList Errors {
			get { return _Errors; }
			set { _Errors = value ?? new ErrorList(); }
		}
		public int Count { get { return _Errors.Count; } }
	}
}
