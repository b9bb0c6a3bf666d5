/*
 * Supplies the default relevant node types for duplicate detection from one shared static
 * vector-data instance, and builds vector spaces whose data function creates a fresh vector-data
 * object on each call.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	using System.Collections.Generic;
	public class DefaultRelevantNodeTypes : IRelevantNodeTypes {
		static private readonly LanguageElementDuplicateCodeVectorData _DuplicateCodeVectorData = new LanguageElementDuplicateCodeVectorData();

		public DuplicateCodeVectorSpace CreateVectorSpace() {
			DuplicateCodeVectorSpace result = new DuplicateCodeVectorSpace();
			result.SetDataFunction(() => new LanguageElementDuplicateCodeVectorData());
			return result;
		}

		public IEnumerable<LanguageElementType> GetRelevantNodeTypes() {
			return _DuplicateCodeVectorData.GetRelevantNodeTypes();
		}
	}
}
