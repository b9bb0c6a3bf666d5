/*
 * Four internal one-bit flags, packed in a byte, that describe a line's region state.
 */
using System;

namespace DevExpress.CodeRush.Core {
  [Flags]
  internal enum LineStateFlags : byte {
      InCollapsedRegion = 1 << 0,
      InRegion = 1 << 1,
      StartsRegion = 1 << 2,
      EndsRegion = 1 << 3,
    }
}
