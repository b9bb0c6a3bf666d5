/*
 * Dictionary mapping each document to its document history slice.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace SolnoLia {
  public class RangeCollectionDictionary : Dictionary<IDocument, DocumentHistorySlice> { }
}
