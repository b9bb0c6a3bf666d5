/*
 * Byte-sized flags; Implicit and ReturnValue combine to the value 3.
 */
using System;
namespace DevExpress.CodeRush.StructuralParser {
  [Flags]
  enum LocalDeclarationFlags : byte {
    None = 0,
    Implicit = 1,
    ReturnValue = 2
  }
}
