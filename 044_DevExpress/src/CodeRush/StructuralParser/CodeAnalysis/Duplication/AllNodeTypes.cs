/*
 * Creates a vector space whose data objects have a component for every LanguageElementType, and
 * reports every enum value as relevant.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class AllNodeTypes : IRelevantNodeTypes {
        public DuplicateCodeVectorSpace CreateVectorSpace() {
            DuplicateCodeVectorSpace result = new DuplicateCodeVectorSpace();
            // The function builds a new data object each time it runs, so vectors created from
            // this space don't share their values.
            result.SetDataFunction(() => {
                return new AllLanguageElementDuplicateCodeVectorData();
            });
            return result;
        }

        public IEnumerable<LanguageElementType> GetRelevantNodeTypes() {
            return (LanguageElementType[])Enum.GetValues(typeof(LanguageElementType));
        }
    }
}
