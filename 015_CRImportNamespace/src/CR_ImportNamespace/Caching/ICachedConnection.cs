/*
 * Describes a disposable link between a primary and a secondary cached table. It can remove the
 * records connected to given primary records and find the primary record for a secondary one;
 * ICachingService.FindConnection returns these.
 */
using System;
using System.Collections.Generic;

namespace CR_ImportNamespace.Caching {
    public interface ICachedConnection : IDisposable {
        ICachedTable PrimaryTable { get; }
        ICachedTable SecondaryTable { get; }
        bool RemoveOnPrimaryRecordUpdate { get; }
        void RemoveConnectedRecords(IEnumerable<ICachedRecord> primaryRecords);
        ICachedRecord FindPrimaryRecordSync(ICachedRecord secondaryRecord);


    }
}
