/*
 * Declares the callback for a table's RemovedRecords event, which receives the table and the
 * removed records.
 */
using System.Collections.Generic;

namespace CR_ImportNamespace.Caching {
    public delegate void RemovedRecordsEventHandler(ICachedTable sender, IEnumerable<ICachedRecord> records);
}
