namespace DevExpress.CodeRush.Foundation.CodeCompletion {
	public partial interface ICompletionSession {
		/// <summary>Commits the selected entry of the selected list (052's session commits the IDE's).</summary>
		void Commit();
	}
}
