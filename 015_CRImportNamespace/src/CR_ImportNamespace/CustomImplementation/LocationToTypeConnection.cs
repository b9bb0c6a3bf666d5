/*
 * Connects a location table (primary) to a type table whose QualifiedNamesRecord rows refer back
 * through LocationKey. Type records whose location key matches a removed or updated location are
 * dropped, and a type record's location is looked up under a read lock.
 */
using System.Collections.Generic;
using CR_ImportNamespace.Caching;

namespace CR_ImportNamespace.CustomImplementation
{
	public class LocationToTypeConnection : CachedConnectionBase
	{
		public LocationToTypeConnection(ICachingService owner, string locationTable, string typeTable)
			: base(owner, locationTable, typeTable) {
		}

		protected override bool RecordShouldBeRemoved(IRecord secondaryRecord, IEnumerable<ICachedRecord> primaryRecordsRorRemove)
		{
			// Every secondary record is assumed to be a QualifiedNamesRecord; any other type
			// throws InvalidCastException.
			QualifiedNamesRecord qualifiedNamesRecord = (QualifiedNamesRecord)secondaryRecord;
			foreach (ICachedRecord activeRecord in primaryRecordsRorRemove)
				if (qualifiedNamesRecord.LocationKey == activeRecord.Key)
					return true;
			return false;
		}

		public override bool RemoveOnPrimaryRecordUpdate
		{
			get
			{
				return true;
			}
		}

		public override ICachedRecord FindPrimaryRecordSync(ICachedRecord secondaryRecord)
		{
			ICachedTable primaryTable = PrimaryTable;
			try
			{
				// The read lock is taken before the lookup and released in finally even if the
				// cast or lookup throws.
				primaryTable.BeginRead();

				QualifiedNamesRecord qualifiedNamesRecord = (QualifiedNamesRecord)secondaryRecord;
				return (ICachedRecord)PrimaryTable.GetRecord(qualifiedNamesRecord.LocationKey);
			}
			finally
			{
				primaryTable.EndRead();
			}
		}
	}
}
