namespace DevExpress.CodeRush.Foundation.SmartSemicolon {
	/// <summary>Places a typed semicolon where the statement ends: true when it did (and the editor must not insert it).</summary>
	public interface ISmartSemicolonService {
		bool Execute();
	}
}
