/*
 * Declares the callback for a table's UpdatedRecord event; despite the singular name, it receives
 * a sequence of records.
 */
using System.Collections.Generic;

namespace CR_ImportNamespace.Caching {
    public delegate void UpdatedRecordEventHandler(ICachedTable sender, IEnumerable<ICachedRecord> records);
}
