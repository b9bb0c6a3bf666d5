/*
 * Defines an engine that parses a given TextDocument on request.
 */
namespace DevExpress.CodeRush.Core {

	public interface IIncrementalParserEngine {
		void ParseDocument(TextDocument document);
	}
}
