/*
 * Describes the side that supplies a caching service. It gives the cache folder path, a table on
 * request by name, and the indexes and connections for a given owner service.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace CR_ImportNamespace.Caching {
    public interface ICachingServiceHost : IDisposable {
        string GetCacheLocationPath();
        ICachedTable RequestTable(ICachingService owner, string name);
        IEnumerable<ICachedIndex> RequestIndexes(ICachingService owner);
        IEnumerable<ICachedConnection> RequestConnections(ICachingService owner);
        ICachingService CacheService { get; }
    }
}
